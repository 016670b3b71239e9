// Stand-in for the business server: its message commands. The system messages live in the server's
// store (Messages) and go out as copies, as they would over the wire.
namespace Privevex.Noah.BusinessAPI
{
    using System.Linq;
    using NoahSystemCS_SharedLib;

    public partial class NoahServer
    {
        partial void AddMessageCommands()
        {
            Add(Noah4SystemCommandEnum.GetAllMessages, data => Messages.Select(m => new Noah4Message
            {
                ID = m.ID,
                ReportDateTime = m.ReportDateTime,
                MessageID = m.MessageID,
                ShortMessageID = m.ShortMessageID,
                MessageGroup = m.MessageGroup,
                Severity = m.Severity
            }).ToList());
            Add(Noah4SystemCommandEnum.DeleteMessage, data => Messages.RemoveAll(m => m.ID == (int)data));
        }
    }
}
