using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

using Audiogram200;

namespace BusinessSystemControlsLibrary.Converters
{
    /// <summary>
    /// The tone thresholds of a decoded audiogram session (LatestAudiogramActionTAudioSession200), one line
    /// per measured curve: its signal output (the ear) and each point's frequency and level (a format 100
    /// session has no audiograms past its six). The session's parts are fields, which a binding path can't reach.
    /// </summary>
    [ValueConversion(typeof(TAudioSession200), typeof(List<String>))]
    public class ToneThresholdsConverter : IValueConverter
    {
        public Object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            TAudioSession200 session = value as TAudioSession200;

            if (session == null)
                return null;

            List<String> lines = new List<String>();

            foreach (TToneTHRAudiogram audiogram in session.ToneTHRAudiogram.Where(a => a != null))
            {
                List<String> points = audiogram.Curve.Where(p => p.Freq1 > 0).Select(p => p.Freq1 + " Hz " + p.Intensity1 + " dB").ToList();

                if (points.Count > 0)
                    lines.Add(audiogram.MeasCond.SignalOutput1 + ": " + String.Join(", ", points));
            }

            return lines;
        }

        public Object ConvertBack(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
