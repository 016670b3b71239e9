/*
 * Prints the speech audiogram as a graph: a 300 by 300 canvas with a gray frame and one black
 * polyline, added to a standard report and printed under the patient's last name.
 */
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using BusinessSystemExternalControlsLibrary;

namespace BusinessSystemPrintLibrary
{
    /// <summary>
    /// Prints the speech report as a graph: score (0-100 %) over presentation level (0-120 dB).
    /// </summary>
    public class PatientDataSpeechGraph
    {
        private const double GraphSize = 300;

        public void Print(int regionID, Patient patient, string userName, Privevex.Noah.BusinessAPI.Action audiogramAction, ref PrintDialog printDialog, string comment, ref PrintCfgManager printCfgManager)
        {
            ReportDocument report = new ReportDocument("Speech audiogram", printCfgManager.ReportText, patient, userName, comment);
            Canvas graph = new Canvas { Width = GraphSize, Height = GraphSize };
            graph.Children.Add(new Rectangle { Width = GraphSize, Height = GraphSize, Stroke = Brushes.Gray });
            Polyline curve = new Polyline { Stroke = Brushes.Black, StrokeThickness = 1.5 };
            // GetSpeechPoints merges every speech curve, so all their points form one line, sorted
            // by level so it runs left to right.
            foreach (var point in report.GetSpeechPoints(audiogramAction).OrderBy(p => p.Intensity1))
            {
                // Level 0-120 dB maps to x and score 0-100 % maps to y, measured up from the
                // bottom. For example, 60 dB at 80 % plots at (150, 60).
                curve.Points.Add(new System.Windows.Point(point.Intensity1 * GraphSize / 120, GraphSize - point.ScorePct * GraphSize / 100));
            }
            graph.Children.Add(curve);
            report.AddElement(graph);
            report.Print(printDialog, patient.LastName);
        }
    }
}
