// Stand-in for the product's client API of the business server (Privevex.Noah.BusinessAPI): the
// user logged in to this client.
namespace Privevex.Noah.BusinessAPI
{
    using System.Linq;
    using NoahSystemCS_SharedLib;

    /// <summary>The user logged in to a client.</summary>
    public class UserInfo
    {
        public int UserID { get; set; }
        public string Name { get; set; }
        public string Initials { get; set; }
    }

    public partial class BusinessAPI
    {
        /// <summary>The logged in user; null before a login.</summary>
        public UserInfo CurrentUser { get; private set; }

        /// <summary>Logs the server's user with that id in to this client.</summary>
        public void SetCurrentUserID(int userID)
        {
            CheckConnected();
            Noah4User user = NoahServer.Instance.Users.FirstOrDefault(u => u.ID == userID);
            CurrentUser = user == null ? null : new UserInfo { UserID = user.ID, Name = user.Name, Initials = user.Initials };
        }

        public void LogoffCurrentUserID()
        {
            CurrentUser = null;
        }
    }
}
