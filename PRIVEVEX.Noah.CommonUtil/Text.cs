using System;
using System.Globalization;
using System.Resources;
using System.Threading;

namespace PRIVEVEX.Noah.CommonUtil
{
    /// <summary>
    /// The product's texts, looked up by name in the resource Texts for the current UI culture.
    /// An error text is kept as "ID|Type|Text".
    /// </summary>
    public static class Text
    {
        private static readonly ResourceManager texts = new ResourceManager("PRIVEVEX.Noah.CommonUtil.Texts", typeof(Text).Assembly);

        /// <summary>
        /// The text called name; the name itself when there is none.
        /// </summary>
        public static string Get(string name)
        {
            return texts.GetString(name) ?? name;
        }

        /// <summary>
        /// Reads the texts from now on in the language with that LCID (the thread's UI culture).
        /// </summary>
        public static void SetLanguage(int languageID)
        {
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(languageID);
        }

        /// <summary>
        /// Opens the help of the topic, the file named after it (topic.chm) beside the program.
        /// </summary>
        public static void LoadHelpText(HelpTextID topic)
        {
            HelpUtil.ShowHelp(topic, AppDomain.CurrentDomain.BaseDirectory, topic + ".chm");
        }

        /// <summary>
        /// The error called name: its id, type and text (null when there is none); the id is
        /// handed to errorLog.
        /// </summary>
        public static void GetError(string name, out int id, out string type, out string text, Action<int> errorLog)
        {
            string[] parts = (texts.GetString(name) ?? string.Empty).Split(new[] { '|' }, 3);
            id = 0;
            type = null;
            text = null;
            if (parts.Length < 3)
            {
                return;
            }
            id = Int32.Parse(parts[0]);
            type = parts[1];
            text = parts[2];
            if (errorLog != null)
            {
                errorLog(id);
            }
        }
    }
}
