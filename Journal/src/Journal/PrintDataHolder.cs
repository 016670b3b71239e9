/*
 * Keeps patient details for printing in static properties, so there is one copy for the whole
 * process. Any assignment replaces the value for every reader, and Gender is kept as a short code
 * rather than text.
 */
using Privevex.Noah.JournalModule;
using Privevex.Noah.JournalModule.Logic;
using Privevex.Noah.JournalModule.UI;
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

        public static short Gender { get; set; }
    }
}
