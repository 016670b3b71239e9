using System.Configuration;

namespace BusinessSystemControlsLibrary.Properties
{
    /// <summary>
    /// The library's settings; a program's config file sets them in its section
    /// applicationSettings/BusinessSystemControlsLibrary.Properties.Settings.
    /// </summary>
    public sealed class Settings : ApplicationSettingsBase
    {
        private static readonly Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        /// <summary>The news server, where the news page of each language is found.</summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue("http://localhost/NoahNews/")]
        public string NoahNewsUrl
        {
            get { return (string)this["NoahNewsUrl"]; }
        }
    }
}
