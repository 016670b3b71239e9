namespace Privevex.Noah.JournalModule.Logic
{
    /// <summary>
    /// The patient's gender as the host keeps it
    /// </summary>
    public enum EnumSex : short
    {
        Unknown = 0,
        Male = 1,
        Female = 2
    }
}
