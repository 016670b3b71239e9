using System.Collections.Generic;

namespace BusinessSystemPrintLibrary
{
    /// <summary>
    /// The regions (LCIDs) for which the speech report is drawn as a table and as a chart. The
    /// product's lists of regions are not in the files: none is named here, so every region gets
    /// the chart (the report is a table only for a region in the table's list).
    /// </summary>
    public static class AudiogramChartControl
    {
        public class SpeechReportType
        {
            public List<int> SupportedLCIDs { get; set; }
        }

        public static SpeechReportType SpeechAudioTable
        {
            get { return new SpeechReportType { SupportedLCIDs = new List<int>() }; }
        }

        public static SpeechReportType SpeechChart
        {
            get { return new SpeechReportType { SupportedLCIDs = new List<int>() }; }
        }
    }
}
