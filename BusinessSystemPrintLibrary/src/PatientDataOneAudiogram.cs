using System.Windows.Controls;
using BusinessSystemExternalControlsLibrary;

namespace BusinessSystemPrintLibrary
{
    /// <summary>
    /// Prints the binaural report: both ears' tone thresholds of the audiogram action in one report.
    /// </summary>
    public class PatientDataOneAudiogram
    {
        public void Print(int regionID, Patient patient, string userName, Privevex.Noah.BusinessAPI.Action audiogramAction, ref PrintDialog printDialog, string comment, ref PrintCfgManager printCfgManager)
        {
            ReportDocument report = new ReportDocument("Audiogram", printCfgManager.ReportText, patient, userName, comment);
            report.AddToneThresholds(audiogramAction, output => true);
            report.Print(printDialog, patient.LastName);
        }
    }
}
