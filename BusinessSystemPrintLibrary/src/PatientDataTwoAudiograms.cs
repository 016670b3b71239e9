/*
 * Prints one report with the left ear's tone threshold tables first and the right ear's after. It
 * calls AddToneThresholds twice with an output filter: the left pass takes so_ACL and so_BCL, the
 * right pass takes so_ACR and so_BCR, and curves of any other output are left out.
 */
using System.Windows.Controls;
using Audiogram200;
using BusinessSystemExternalControlsLibrary;

namespace BusinessSystemPrintLibrary
{
    /// <summary>
    /// Prints the separate report: the left and the right ear's tone thresholds one after the other.
    /// </summary>
    public class PatientDataTwoAudiograms
    {
        public void Print(int regionID, Patient patient, string userName, Privevex.Noah.BusinessAPI.Action audiogramAction, ref PrintDialog printDialog, string comment, ref PrintCfgManager printCfgManager)
        {
            ReportDocument report = new ReportDocument("Audiogram", printCfgManager.ReportText, patient, userName, comment);
            report.AddToneThresholds(audiogramAction, output => output == TSignalOutput.so_ACL || output == TSignalOutput.so_BCL);
            report.AddToneThresholds(audiogramAction, output => output == TSignalOutput.so_ACR || output == TSignalOutput.so_BCR);
            report.Print(printDialog, patient.LastName);
        }
    }
}
