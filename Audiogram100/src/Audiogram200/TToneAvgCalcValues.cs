/*
 * Holds four TToneAvg values, two per ear, and carries each through a blob as a UInt16. Decoding
 * reinterprets the UInt16 as Int16 before the enum cast, and encoding reverses both steps. In an
 * unchecked context, a stored 65535 therefore becomes -1 and is written back as 65535.
 */
using System;
using NoahFrameworkUtility;

namespace Audiogram200
{
    public class TToneAvgCalcValues
    {
        public TToneAvg LeftEar1;
        public TToneAvg LeftEar2;
        public TToneAvg RightEar1;
        public TToneAvg RightEar2;
        public TToneAvgCalcValues()
        {
            LeftEar1 = TToneAvg.pta_16000;
            LeftEar2 = TToneAvg.pta_8000;
            RightEar1 = TToneAvg.pta_500;
            RightEar2 = TToneAvg.pta_4000;

        }

        public TToneAvgCalcValues(BlobReader br)
        {
            LeftEar1 = (TToneAvg)(Int16)br.ReadUInt16();
            LeftEar2 = (TToneAvg)(Int16)br.ReadUInt16();
            RightEar1 = (TToneAvg)(Int16)br.ReadUInt16();
            RightEar2 = (TToneAvg)(Int16)br.ReadUInt16();
        }

        public void EncodeData(BlobWriter bw)
        {
            bw.Write((UInt16)(Int16)LeftEar1);
            bw.Write((UInt16)(Int16)LeftEar2);
            bw.Write((UInt16)(Int16)RightEar1);
            bw.Write((UInt16)(Int16)RightEar2);
        }

        /// <summary>
        /// Appends "TToneAvgCalcValues.&lt;field&gt; &lt;this&gt; &lt;other&gt;" to sc for each of
        /// the four fields that differ; tToneAvgCalcValues must not be null.
        /// </summary>
        internal void Compare(TToneAvgCalcValues tToneAvgCalcValues, ref System.Collections.Specialized.StringCollection sc)
        {
            if (LeftEar1 != tToneAvgCalcValues.LeftEar1)
                sc.Add("TToneAvgCalcValues.LeftEar1 " + LeftEar1 + " " + tToneAvgCalcValues.LeftEar1);
            if (LeftEar2 != tToneAvgCalcValues.LeftEar2)
                sc.Add("TToneAvgCalcValues.LeftEar2 " + LeftEar2 + " " + tToneAvgCalcValues.LeftEar2);
            if (RightEar1 != tToneAvgCalcValues.RightEar1)
                sc.Add("TToneAvgCalcValues.RightEar1 " + RightEar1 + " " + tToneAvgCalcValues.RightEar1);
            if (RightEar2 != tToneAvgCalcValues.RightEar2)
                sc.Add("TToneAvgCalcValues.RightEar2 " + RightEar2 + " " + tToneAvgCalcValues.RightEar2);
            return;
        }
    }
}
