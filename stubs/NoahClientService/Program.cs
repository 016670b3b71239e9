// Stand-in for the process of the local Noah client service (a Windows service of the Noah client, not
// in the files): Noah4.exe starts only while a process named NoahClientService runs. The service's API
// is the stand-in stubs/Privevex.Noah.ClientIF, which works in the calling program, so this process does
// no work of its own: it runs until it is stopped (Ctrl+C, or its console closed).
namespace NoahClientService
{
    using System.Threading;

    internal static class Program
    {
        private static void Main()
        {
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
