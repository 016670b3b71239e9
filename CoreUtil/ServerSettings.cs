using System;
using System.IO;

namespace CoreUtil
{
    /// <summary>
    /// The Noah server's settings: where its databases are kept.
    /// </summary>
    public class ServerSettings
    {
        private static readonly ServerSettings instance = new ServerSettings();

        public static ServerSettings Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// The folder of the server's databases; by default PRIVEVEX/Noah/Database in the common application data.
        /// </summary>
        public string NoahDatabaseFolder { get; set; }

        /// <summary>
        /// True when the server answers the clients' discovery broadcast (a standalone installation).
        /// </summary>
        public bool BroadCastEnabled { get; set; }

        private ServerSettings()
        {
            NoahDatabaseFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                                              Path.Combine("PRIVEVEX", Path.Combine("Noah", "Database")));
        }

        /// <summary>
        /// Gets the folder of the server's databases, creating it when it is missing.
        /// </summary>
        public string GetNoahDatabaseFolder()
        {
            Directory.CreateDirectory(NoahDatabaseFolder);
            return NoahDatabaseFolder;
        }
    }
}
