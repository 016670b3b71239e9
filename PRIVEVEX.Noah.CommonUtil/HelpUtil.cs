using System.Diagnostics;
using System.IO;

namespace PRIVEVEX.Noah.CommonUtil
{
    /// <summary>
    /// The help topics of the programs.
    /// </summary>
    public enum HelpTextID
    {
        Journal,
        Noah_4_Business
    }

    /// <summary>
    /// Opens a program's help file.
    /// </summary>
    public static class HelpUtil
    {
        /// <summary>
        /// Opens the help file fileName in folder for the topic; false when there is no such file.
        /// </summary>
        public static bool ShowHelp(HelpTextID topic, string folder, string fileName)
        {
            string path = Path.Combine(folder, fileName);
            if (!File.Exists(path))
            {
                return false;
            }
            Process.Start(path);
            return true;
        }
    }
}
