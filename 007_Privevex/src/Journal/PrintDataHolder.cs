using Privevex.Velnelin.JournalModule;
using Privevex.Velnelin.JournalModule.Logic;
using Privevex.Velnelin.JournalModule.UI;
using System.Windows;

namespace Journal
{
    public class PrintDataHolder
    {
        public static string FirstName { get; set; }

        public static string LastName { get; set; }

        public static string Address { get; set; }

        public static string PatientNo { get; set; }

        public static string DOB { get; set; }

        public static string DOE { get; set; }

        public static string Subject { get; set; }

        public static string Attachements { get; set; }
    }
}
