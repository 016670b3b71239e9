// A patient as the business server hands it to its clients; the business API's Patient adds the
// patient's sessions.
namespace Privevex.Noah.Common
{
    public class Patient
    {
        public int ID { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }
    }
}
