using System.Configuration;

namespace CommonUtil
{
    /// <summary>
    /// The ProcentageSettings section of the server's configuration file, e.g.
    /// &lt;ProcentageSettings value="80" link="http://..." /&gt;: the values that the [value] and [link]
    /// placeholders of the system messages' texts stand for.
    /// </summary>
    public class AppConfigProcentage : ConfigurationSection
    {
        [ConfigurationProperty("value", DefaultValue = "")]
        public string Value
        {
            get { return (string)this["value"]; }
        }

        [ConfigurationProperty("link", DefaultValue = "")]
        public string Link
        {
            get { return (string)this["link"]; }
        }
    }
}
