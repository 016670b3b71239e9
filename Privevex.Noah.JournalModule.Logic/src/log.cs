namespace Privevex.Noah.JournalModule.Logic.log
{
    /// <summary>
    /// The product's logger as this part's files reach it (log.log)
    /// </summary>
    public class log : log4net.log
    {
    }
}
