using System;
using JournalResources;

namespace Examples
{
    /// <summary>009: the journal's texts and toolbar bitmap paths.</summary>
    public static class JournalResourcesExample
    {
        public static void Run()
        {
            Console.WriteLine("jmAddNew: " + JournalGUIRes.jmAddNew);
            Console.WriteLine("btnAttach: " + Hints.btnAttach);
        }
    }
}
