/*
 * Prints the speech audiogram as a two-column table under the standard report header. It has one
 * row per speech point of all the action's speech curves, in their stored order, such as "65 dB"
 * and "90 %".
 */
using System.Linq;
using System.Windows.Controls;
using BusinessSystemExternalControlsLibrary;

namespace BusinessSystemPrintLibrary
{
    /// <summary>
    /// Prints the speech report as a table of presentation levels and scores.
    /// </summary>
    public class PatientDataSpeechTable
    {
        public void Print(int regionID, Patient patient, string userName, Privevex.Noah.BusinessAPI.Action audiogramAction, ref PrintDialog printDialog, string comment, ref PrintCfgManager printCfgManager)
        {
            ReportDocument report = new ReportDocument("Speech audiogram", printCfgManager.ReportText, patient, userName, comment);
            report.AddTable(new[] { "Level", "Score" }, report.GetSpeechPoints(audiogramAction).Select(p => new[] { p.Intensity1 + " dB", p.ScorePct + " %" }));
            report.Print(printDialog, patient.LastName);
        }
    }
}
