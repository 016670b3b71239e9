/*
 * Runs the example named by the first command-line argument and returns 0 after it. A missing or
 * unknown part prints the usage line and returns 1.
 */
using System;

namespace Examples
{
    /// <summary>
    /// mono Examples.exe &lt;part&gt; [arguments]: runs the short example of that part.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            switch (args.Length > 0 ? args[0] : "")
            {
                case "006": TorlaLinExample.Run(); return 0;
                case "009": JournalResourcesExample.Run(); return 0;
                // Without a second argument, the database folder is a NoahCfgDatabase folder under
                // the temp path.
                case "012": ConfigDatabaseExample.Run(args.Length > 1 ? args[1] : System.IO.Path.Combine(System.IO.Path.GetTempPath(), "NoahCfgDatabase")); return 0;
                // Both parts run the same host example.
                case "013": case "015": ConsoleHostExample.Run(); return 0;
                case "014": NetworkVerificationExample.Run(args.Length > 1 ? args[1] : "127.0.0.1"); return 0;
                case "017": WebIntegrationExample.Run(); return 0;
                case "020": UserAdministrationExample.Run(); return 0;
                default:
                    Console.WriteLine("usage: Examples.exe <part> [arguments], the parts and their arguments in README.md");
                    return 1;
            }
        }
    }
}
