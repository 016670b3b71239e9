using System.Collections.Generic;

namespace BusinessSystemPrintLibrary
{
    /// <summary>
    /// The regions (LCIDs) for which the speech report is drawn as a table and as a chart. The
    /// product's list of speech table regions is not in the files: none is named here, so every
    /// region gets the chart.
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
            get { return new SpeechReportType { SupportedLCIDs = new List<int> { 1030, 1031, 1033, 1034, 1035, 1036, 1038, 1040, 1041, 1043, 1044, 1045, 1046, 1049, 1053, 2052, 2055, 2057, 2070, 3081, 4105, 5129 } }; }
        }
    }
}
