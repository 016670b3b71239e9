/*
 * Encodes and decodes a block of measurement notes in one fixed order: two strings, a nested
 * date-and-time record, then two more strings. Each string is read and written with a length of
 * 41. TNOAHDateAndTime stores a UInt16 length and 25 UInt16 slots, then a second length and 7
 * slots, and always moves every slot. Both types have Compare methods that append a text line to a
 * StringCollection for each mismatch. TMeasurementNotes.Compare checks the date first, so its
 * lines come before those for the strings.
 */
using System;
using NoahFrameworkUtility;

namespace Audiogram200
{
    public class TNOAHDateAndTime
    {
        public UInt16 LenDateAndTime;
        /// <summary>
        /// Both arrays are allocated at their fixed sizes before any constructor body runs, so each
        /// constructor can fill them by index.
        /// </summary>
        public UInt16[] DateAndTime = new UInt16[25];
        public UInt16 lenTimeDifferential;
        public UInt16[] timeDifferential = new UInt16[7];

        public TNOAHDateAndTime()
        {
            LenDateAndTime = 0;
            for (int i = 0; i < 25; i++)
            {
                DateAndTime[i] = 0;
            }
            lenTimeDifferential = 0;
            for (int i = 0; i < 7; i++)
            {
                timeDifferential[i] = 0;
            }
        }

        /// <summary>
        /// Reads both length fields and all 32 slots in sequence. The lengths are only stored and
        /// never bound the loops, so the blob must always carry the full 25 and 7 elements.
        /// </summary>
        public TNOAHDateAndTime(BlobReader br)
        {
            LenDateAndTime = br.ReadUInt16();
            for (int i = 0; i < 25; i++)
                DateAndTime[i] = br.ReadUInt16();

            lenTimeDifferential = br.ReadUInt16();
            for (int i = 0;  i < 7; i++)
                timeDifferential[i] = br.ReadUInt16();
            return;
        }

        public void EncodeData(BlobWriter bw)
        {
            bw.Write(LenDateAndTime);
            for (int i = 0; i < 25; i++)
                bw.Write(DateAndTime[i]);
            bw.Write(lenTimeDifferential);
            for (int i = 0; i < 7; i++)
                bw.Write(timeDifferential[i]);
        }

        /// <summary>
        /// Labels are hard-coded under TMeasurementNotes.DateOfLastCalibration, so every mismatch
        /// found here is reported under that path.
        /// </summary>
        internal void Compare(TNOAHDateAndTime tNOAHDateAndTime, ref System.Collections.Specialized.StringCollection sc)
        {
            if (LenDateAndTime != tNOAHDateAndTime.LenDateAndTime)
                sc.Add("TMeasurementNotes.DateOfLastCalibration.LenDateAndTime " + LenDateAndTime + " " + tNOAHDateAndTime.LenDateAndTime);
            CompareArray("TMeasurementNotes.DateOfLastCalibration.DateAndTime ", tNOAHDateAndTime.DateAndTime, DateAndTime, ref sc);
            if (lenTimeDifferential != tNOAHDateAndTime.lenTimeDifferential)
                sc.Add("TMeasurementNotes.DateOfLastCalibration.lenTimeDifferential " +
                    lenTimeDifferential + " " + tNOAHDateAndTime.lenTimeDifferential);

            CompareArray("TMeasurementNotes.DateOfLastCalibration.TimeDifferential ",
                tNOAHDateAndTime.timeDifferential, timeDifferential, ref sc);
            return;
        }

        /// <summary>
        /// Builds one string per array by appending each element's decimal text with no separator.
        /// It walks arr1 and reads arr2 at the same index, so arr2 must be at least as long as
        /// arr1. For {3,0} against {3,5}, the strings are "30" and "35", and the added line is str
        /// followed by "3035". Compare passes the other object's array as arr1, so its digits come
        /// first, unlike the single-field lines.
        /// </summary>
        internal void CompareArray(string str, UInt16 [] arr1, UInt16 [] arr2, ref System.Collections.Specialized.StringCollection sc)
        {
            int i = 0;
            string str1 = "";
            string str2 = "";
            foreach (UInt16 ss in arr1)
            {
                UInt16 ch = ss;
                str1 += Convert.ToString(ch);
                str2 += Convert.ToString(arr2[i]);
                i++;
            }
            if(str1 != str2)
                sc.Add(str + str1 + str2);
            return;
        }
    }


    public class TMeasurementNotes
    {
        public string MakeModel;
        public string SerialNo;
        public TNOAHDateAndTime DateOfLastCalibration;
        public string TestMethod;
        public string TestReliability;

        public TMeasurementNotes()
        {
            MakeModel = "MakeModel";
            SerialNo = "SerialNo";
            DateOfLastCalibration = new TNOAHDateAndTime();
            TestMethod = "TestMethod";
            TestReliability = "TestReliability";
        }

        /// <summary>
        /// Consumes MakeModel and SerialNo, then the nested date record, then TestMethod and
        /// TestReliability. EncodeData writes the same sequence with the same 41, and changing the
        /// order on one side alone shifts every later field.
        /// </summary>
        public TMeasurementNotes(BlobReader br)
        {
            MakeModel = br.ReadStringWCharsWithLen(41);
            SerialNo = br.ReadStringWCharsWithLen(41);
            DateOfLastCalibration = new TNOAHDateAndTime(br);
            TestMethod = br.ReadStringWCharsWithLen(41);
            TestReliability = br.ReadStringWCharsWithLen(41);
       }

        public void EncodeData(BlobWriter bw)
        {
            bw.WriteStringWCharsWithLen(MakeModel, 41);
            bw.WriteStringWCharsWithLen(SerialNo, 41);
            DateOfLastCalibration.EncodeData(bw);
            bw.WriteStringWCharsWithLen(TestMethod, 41);
            bw.WriteStringWCharsWithLen(TestReliability, 41);
        }

        internal void Compare(TMeasurementNotes tMeasurementNotes, ref System.Collections.Specialized.StringCollection sc)
        {
            DateOfLastCalibration.Compare(tMeasurementNotes.DateOfLastCalibration, ref sc);

            if (MakeModel != tMeasurementNotes.MakeModel)
                sc.Add("TMeasurementNotes.MakeModel " + MakeModel + " " + tMeasurementNotes.MakeModel);
            if (SerialNo != tMeasurementNotes.SerialNo)
                sc.Add("TMeasurementNotes.SerialNo " + SerialNo + " " + tMeasurementNotes.SerialNo);
            if (TestMethod != tMeasurementNotes.TestMethod)
                sc.Add("TMeasurementNotes.TestMethod " + TestMethod + " " + tMeasurementNotes.TestMethod);
            if (TestReliability != tMeasurementNotes.TestReliability)
                sc.Add("TMeasurementNotes.TestReliability " + TestReliability + " " + tMeasurementNotes.TestReliability);

            return;
        }
    }
}
