using System;
using Privevex.Noah.NoahWebIntegrationGUIStart;

namespace Examples
{
    /// <summary>017: the extension host's part: starts the web integration service, waits for Enter, stops it.</summary>
    public static class WebIntegrationExample
    {
        public static void Run()
        {
            NoahWSIGUIStartManager manager = new NoahWSIGUIStartManager();
            manager.Start();
            Console.WriteLine("Web integration service started; press Enter to stop.");
            Console.ReadLine();
            manager.Stop();
        }
    }
}
