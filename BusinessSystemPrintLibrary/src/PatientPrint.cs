/*
 * Prints a patient data report: the standard header, then a field and value table of the address
 * and contact fields.
 */
using System.Windows.Controls;
using BusinessSystemExternalControlsLibrary;

namespace BusinessSystemPrintLibrary
{
    /// <summary>
    /// Prints a patient's demographic data.
    /// </summary>
    public class PatientPrint
    {
        public void Print(Patient patient, ref PrintDialog printDialog)
        {
            // Null report text, user name and comment leave out the custom text, the user and date
            // line, and the comment line.
            ReportDocument report = new ReportDocument("Patient data", null, patient, null, null);
            // string.Join treats null parts as empty but keeps the separators, so Address1 "A"
            // with two null lines gives "A" followed by two spaces.
            report.AddTable(new[] { "Field", "Value" }, new[]
            {
                new[] { "Address", string.Join(" ", patient.Address1, patient.Address2, patient.Address3) },
                new[] { "Zip code, city", string.Join(" ", patient.ZipCode, patient.City) },
                new[] { "Country", patient.Country },
                new[] { "Telephone", patient.HomeTelephone },
                new[] { "Work telephone", patient.WorkTelephone },
                new[] { "Mobile telephone", patient.MobileTelephone },
                new[] { "E-mail", patient.EMail },
                new[] { "Insurance", patient.Insurance1 },
                new[] { "Physician", patient.Physician },
                new[] { "Referral", patient.Referral }
            });
            report.Print(printDialog, patient.LastName);
        }
    }
}
