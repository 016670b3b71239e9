using System;
using System.Globalization;
using System.IO;
using BusinessSystemControlsLibrary.Properties;
using NoahSystemCS_SharedLib;

namespace BusinessSystemControlsLibrary.Implementation
{
    /// <summary>
    /// Where the news page of a language is found: on the news server named by the setting
    /// NoahNewsUrl, and as the file installed beside the program when the server can't be reached.
    /// </summary>
    public class NoahNewsAddress
    {
        private readonly string _fileName;

        public NoahNewsAddress(int languageID)
        {
            string cultureName;
            try
            {
                cultureName = new CultureInfo(languageID).Name;
            }
            catch (ArgumentException)
            {
                cultureName = string.Empty;
            }

            _fileName = string.IsNullOrEmpty(cultureName)
                ? NoahNewsFileNameConstants.ENGLISH_UNITED_STATES
                : string.Format(NoahNewsFileNameConstants.FILE_NAME_FORMAT, cultureName);
        }

        public string LiveNewsUrl
        {
            get { return Settings.Default.NoahNewsUrl.TrimEnd('/') + "/" + _fileName; }
        }

        public string OfflineNewsPath
        {
            get { return Path.Combine(Util.GetNoah4InstallationPath(), _fileName); }
        }
    }
}
