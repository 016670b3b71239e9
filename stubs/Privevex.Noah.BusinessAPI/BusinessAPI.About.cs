// Stand-in for the product's client API of the business server (Privevex.Noah.BusinessAPI): the
// properties of the installed Noah system that the About window shows.
namespace Privevex.Noah.BusinessAPI
{
    using System.Diagnostics;
    using System.Reflection;

    /// <summary>The properties of the installed Noah system.</summary>
    public class NoahProperties
    {
        /// <summary>The version of the Noah client: the file version of this client API.</summary>
        public FileVersionInfo ClientVersion { get; set; }
    }

    public partial class BusinessAPI
    {
        public static NoahProperties GetNoahProperties()
        {
            return new NoahProperties { ClientVersion = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location) };
        }
    }
}
