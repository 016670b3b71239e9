/*
 * Holds one set of measurement conditions and moves it to and from a binary blob. Most settings
 * are kept as pairs of fields. The BlobReader constructor and EncodeData walk the same fixed
 * sequence: 35 Int16 values followed by four strings, each read or written with a length of 16.
 * The two methods must stay in step field for field, since any change to one shifts everything
 * after it. Compare checks two instances and collects one text line per differing field, so an
 * instance can be encoded, decoded into a second one and checked against the first.
 */
using System;
using NoahFrameworkUtility;

namespace Audiogram200
{
    /// <summary>
    /// Every field is public and unvalidated, and each enum field travels through the blob as a
    /// single Int16.
    /// </summary>
    public class TMeasCond
    {
        /// <summary>
        /// Paired settings end in 1 and 2, and the two are always adjacent in the blob with slot 1
        /// first.
        /// </summary>
        public TSignalType SignalType1;
        public TSignalType SignalType2;
        public Int16 WarbleModFreq1;
        public Int16 WarbleModFreq2;
        public Int16 WarbleModSize1;
        public Int16 WarbleModSize2;
        public TAUXParm AUXParm1;
        public TAUXParm AUXParm2;
        public TSignalOutput SignalOutput1;
        public TSignalOutput SignalOutput2;
        public TPresentType PresentType1;
        public TPresentType PresentType2;
        public Int16 PulseModFreq1;
        public Int16 PulseModFreq2;
        public Int16 PulseDutyCycle1;
        public Int16 PulseDutyCycle2;
        public Int16 AMModSize1;
        public Int16 AMModSize2;
        public Int16 FMModSize1;
        public Int16 FMModSize2;
        public Int16 OnTime1;
        public Int16 OnTime2;
        public Int16 OffTime1;
        public Int16 OffTime2;
        public Int16 SiSiParm1;
        public Int16 SiSiParm2;
        public TTransType TransType1;
        public TTransType TransType2;
        public TTransCalStand TransCalStand1;
        public TTransCalStand TransCalStand2;
        public TdBWeighting dBWeighting1;
        public TdBWeighting dBWeighting2;
        public THICondition Condition1;
        public THICondition Condition2;
        /// <summary>
        /// SpeechThresType is the only setting without a second slot; it is the 35th and last
        /// Int16, just before the strings.
        /// </summary>
        public TSpeechThresholdType SpeechThresType;
        /// <summary>
        /// The four strings follow all numeric fields in the blob, and each is passed a length of
        /// 16 on both read and write.
        /// </summary>
        public string TransDescr;
        public string HIDescr;
        public string AUXParmDescr;
        public string WordListName;

        /// <summary>
        /// Fills every field with fixed literal values instead of reading anything. In several
        /// pairs the two slots get different values, such as SignalType1 st_PN against SignalType2
        /// st_SN or TransType1 tt_B71 against tt_Beoton. After an encode and decode, a swap of slot
        /// 1 and slot 2 in those pairs would show up in Compare. Pairs that share a value, such as
        /// the fields set to 123, would not reveal such a swap.
        /// </summary>
        public TMeasCond()
        {

            SignalType1 = TSignalType.st_PN;
            SignalType2 = TSignalType.st_SN;
            WarbleModFreq1 = 100;
            WarbleModFreq2 = 100;
            WarbleModSize1 = 200;
            WarbleModSize2 = 200;
            AUXParm1 = TAUXParm.ta_SpondaicWords;
            AUXParm2 = TAUXParm.ta_SentenceMaterial;
            SignalOutput1 = TSignalOutput.so_ACR;
            SignalOutput2 = TSignalOutput.so_IPL;
            PresentType1 = TPresentType.pt_AM;
            PresentType2 = TPresentType.pt_FM;
            PulseModFreq1 = 300;
            PulseModFreq2 = 300;
            PulseDutyCycle1 = 400;
            PulseDutyCycle2 = 400;
            AMModSize1 = 123;
            AMModSize2 = 123;
            FMModSize1 = 123;
            FMModSize2 = 123;
            OnTime1 = 123;
            OnTime2 = 123;
            OffTime1 = 123;
            OffTime2 = 123;
            SiSiParm1 = 123;
            SiSiParm2 = 123;
            TransType1 = TTransType.tt_B71;
            TransType2 = TTransType.tt_Beoton;
            TransCalStand1 = TTransCalStand.tc_ANSIS36_FFEQ;
            TransCalStand2 = TTransCalStand.tc_ISO226;
            dBWeighting1 = TdBWeighting.dw_CSL;
            dBWeighting2 = TdBWeighting.dw_CSL;
            Condition1 = THICondition.hc_Aided2;
            Condition2 = THICondition.hc_UnAided;
            SpeechThresType = TSpeechThresholdType.th_SDT;
            TransDescr = "Test1";
            HIDescr = "Test2";
            AUXParmDescr = "Test3";
            WordListName = "Test4";
        }

        /// <summary>
        /// Decodes an instance starting at the reader's current position, consuming 35 Int16 values
        /// and then four strings in sequence. Each enum field is cast straight from its Int16 with
        /// no range check, so a number that matches no defined member is kept as a bare value
        /// rather than rejected.
        /// </summary>
        public TMeasCond(BlobReader br)
        {
            // Read order here is the wire layout: each line has a counterpart at the same position
            // in EncodeData, and inserting or moving one changes where all later fields are read
            // from.
            SignalType1 = (TSignalType)br.ReadInt16();
            SignalType2 = (TSignalType)br.ReadInt16();
            // Numeric fields are stored as plain Int16, so a value such as 200 comes back as 200
            // after a round trip.
            WarbleModFreq1 = br.ReadInt16();
            WarbleModFreq2 = br.ReadInt16();
            WarbleModSize1 = br.ReadInt16();
            WarbleModSize2 = br.ReadInt16();
            AUXParm1 = (TAUXParm)br.ReadInt16();
            AUXParm2 = (TAUXParm)br.ReadInt16();
            SignalOutput1 = (TSignalOutput)br.ReadInt16();
            SignalOutput2 = (TSignalOutput)br.ReadInt16();
            PresentType1 = (TPresentType)br.ReadInt16();
            PresentType2 = (TPresentType)br.ReadInt16();
            PulseModFreq1 = br.ReadInt16();
            PulseModFreq2 = br.ReadInt16();
            PulseDutyCycle1 = br.ReadInt16();
            PulseDutyCycle2 = br.ReadInt16();
            AMModSize1 = br.ReadInt16();
            AMModSize2 = br.ReadInt16();
            FMModSize1 = br.ReadInt16();
            FMModSize2 = br.ReadInt16();
            OnTime1 = br.ReadInt16();
            OnTime2 = br.ReadInt16();
            OffTime1 = br.ReadInt16();
            OffTime2 = br.ReadInt16();
            SiSiParm1 = br.ReadInt16();
            SiSiParm2 = br.ReadInt16();
            TransType1 = (TTransType)br.ReadInt16();
            TransType2 = (TTransType)br.ReadInt16();
            TransCalStand1 = (TTransCalStand)br.ReadInt16();
            TransCalStand2 = (TTransCalStand)br.ReadInt16();
            dBWeighting1 = (TdBWeighting)br.ReadInt16();
            dBWeighting2 = (TdBWeighting)br.ReadInt16();
            Condition1 = (THICondition)br.ReadInt16();
            Condition2 = (THICondition)br.ReadInt16();
            SpeechThresType = (TSpeechThresholdType)br.ReadInt16();
            // The 16 passed here must match the 16 passed to WriteStringWCharsWithLen for the same
            // field in EncodeData.
            TransDescr = br.ReadStringWCharsWithLen(16);
            HIDescr = br.ReadStringWCharsWithLen(16);
            AUXParmDescr = br.ReadStringWCharsWithLen(16);
            WordListName = br.ReadStringWCharsWithLen(16);
        }

        /// <summary>
        /// Writes the fields in exactly the order the BlobReader constructor reads them, with enum
        /// fields narrowed by an explicit Int16 cast. Nothing is checked first, so each string
        /// field is handed to WriteStringWCharsWithLen as it stands.
        /// </summary>
        public void EncodeData(BlobWriter bw)
        {
            bw.Write((Int16)SignalType1);
            bw.Write((Int16)SignalType2);
            bw.Write(WarbleModFreq1);
            bw.Write(WarbleModFreq2);
            bw.Write(WarbleModSize1);
            bw.Write(WarbleModSize2);
            bw.Write((Int16)AUXParm1);
            bw.Write((Int16)AUXParm2);
            bw.Write((Int16)SignalOutput1);
            bw.Write((Int16)SignalOutput2);
            bw.Write((Int16)PresentType1);
            bw.Write((Int16)PresentType2);
            bw.Write(PulseModFreq1);
            bw.Write(PulseModFreq2);
            bw.Write(PulseDutyCycle1);
            bw.Write(PulseDutyCycle2);
            bw.Write(AMModSize1);
            bw.Write(AMModSize2);
            bw.Write(FMModSize1);
            bw.Write(FMModSize2);
            bw.Write(OnTime1);
            bw.Write(OnTime2);
            bw.Write(OffTime1);
            bw.Write(OffTime2);
            bw.Write(SiSiParm1);
            bw.Write(SiSiParm2);
            bw.Write((Int16)TransType1);
            bw.Write((Int16)TransType2);
            bw.Write((Int16)TransCalStand1);
            bw.Write((Int16)TransCalStand2);
            bw.Write((Int16)dBWeighting1);
            bw.Write((Int16)dBWeighting2);
            bw.Write((Int16)Condition1);
            bw.Write((Int16)Condition2);
            bw.Write((Int16)SpeechThresType);
            bw.WriteStringWCharsWithLen(TransDescr, 16);
            bw.WriteStringWCharsWithLen(HIDescr, 16);
            bw.WriteStringWCharsWithLen(AUXParmDescr, 16);
            bw.WriteStringWCharsWithLen(WordListName, 16);
        }

        /// <summary>
        /// Compares this instance with tMeasCond and appends one line to sc for each differing
        /// field. Each line is CurveTypeAndNumber, a dot and a field label, then this instance's
        /// value and the other's, separated by spaces. Enum values print through ToString, so a
        /// defined member shows by name. With prefix "X" and AMModSize1 of 123 here and 5 there,
        /// the line reads "X.AMModSize1 123 5". Fields are checked in alphabetical order of name,
        /// ignoring case, not in wire order; tMeasCond and sc must both be non-null.
        /// </summary>
        internal void Compare(TMeasCond tMeasCond, string CurveTypeAndNumber, ref System.Collections.Specialized.StringCollection sc)
        {
            if (AMModSize1 != tMeasCond.AMModSize1)
                sc.Add(CurveTypeAndNumber + ".AMModSize1 " + AMModSize1 + " " + tMeasCond.AMModSize1);
            if (AMModSize2 != tMeasCond.AMModSize2)
                sc.Add(CurveTypeAndNumber + ".AMModSize2 " + AMModSize2 + " " + tMeasCond.AMModSize2);
            if (AUXParm1 != tMeasCond.AUXParm1)
                sc.Add(CurveTypeAndNumber + ".AUXParm1 " + AUXParm1 + " " + tMeasCond.AUXParm1);
            if (AUXParm2 != tMeasCond.AUXParm2)
                sc.Add(CurveTypeAndNumber + ".AUXPart " + AUXParm2 + " " + tMeasCond.AUXParm2);
            // String fields are compared by value, so null and an empty string count as different,
            // and a null prints as nothing in the added line.
            if (AUXParmDescr != tMeasCond.AUXParmDescr)
                sc.Add(CurveTypeAndNumber + ".AUXParmDescr " + AUXParmDescr + " " + tMeasCond.AUXParmDescr);
            if (Condition1 != tMeasCond.Condition1)
                sc.Add(CurveTypeAndNumber + ".Condition1 " + Condition1 + " " + tMeasCond.Condition1);
            if (Condition2 != tMeasCond.Condition2)
                sc.Add(CurveTypeAndNumber + ".Condition2 " + Condition2 + " " + tMeasCond.Condition2);
            if (dBWeighting1 != tMeasCond.dBWeighting1)
                sc.Add(CurveTypeAndNumber + ".dBWeighting1 " + dBWeighting1 + " " + tMeasCond.dBWeighting1);
            if (dBWeighting2 != tMeasCond.dBWeighting2)
                sc.Add(CurveTypeAndNumber + ".dBWeighting2 " + dBWeighting2 + " " + tMeasCond.dBWeighting2);
            if (FMModSize1 != tMeasCond.FMModSize1)
                sc.Add(CurveTypeAndNumber + ".FMModSize1 " + FMModSize1 + " " + tMeasCond.FMModSize1);
            if (FMModSize2 != tMeasCond.FMModSize2)
                sc.Add(CurveTypeAndNumber + ".FMModSize2 " + FMModSize2 + " " + tMeasCond.FMModSize2);
            if (HIDescr != tMeasCond.HIDescr)
                sc.Add(CurveTypeAndNumber + ".HIDescr " + HIDescr + " " + tMeasCond.HIDescr);
            if (OffTime1 != tMeasCond.OffTime1)
                sc.Add(CurveTypeAndNumber + ".OffTime1 " + OffTime1 + " " + tMeasCond.OffTime1);
            if (OffTime2 != tMeasCond.OffTime2)
                sc.Add(CurveTypeAndNumber + ".OffTime2 " + OffTime2 + " " + tMeasCond.OffTime2);
            if (OnTime1 != tMeasCond.OnTime1)
                sc.Add(CurveTypeAndNumber + ".OnTime1 " + OnTime1 + " " + tMeasCond.OnTime1);
            if (OnTime2 != tMeasCond.OnTime2)
                sc.Add(CurveTypeAndNumber + ".OnTime2 " + OnTime2 + " " + tMeasCond.OnTime2);
            if (PresentType1 != tMeasCond.PresentType1)
                sc.Add(CurveTypeAndNumber + ".PresentType1 " + PresentType1 + " " + tMeasCond.PresentType1);
            if (PresentType2 != tMeasCond.PresentType2)
                sc.Add(CurveTypeAndNumber + ".PresentType2 " + PresentType2 + " " + tMeasCond.PresentType2);
            if (PulseDutyCycle1 != tMeasCond.PulseDutyCycle1)
                sc.Add(CurveTypeAndNumber + ".PulseDutyCycle1 " + PulseDutyCycle1 + " " + tMeasCond.PulseDutyCycle1);
            if (PulseDutyCycle2 != tMeasCond.PulseDutyCycle2)
                sc.Add(CurveTypeAndNumber + ".PulseDutyCycle2 " + PulseDutyCycle2 + " " + tMeasCond.PulseDutyCycle2);
            if (PulseModFreq1 != tMeasCond.PulseModFreq1)
                sc.Add(CurveTypeAndNumber + ".PulseModFreq1 " + PulseModFreq1 + " " + tMeasCond.PulseModFreq1);
            if (PulseModFreq2 != tMeasCond.PulseModFreq2)
                sc.Add(CurveTypeAndNumber + ".PulseModFreq2 " + PulseModFreq2 + " " + tMeasCond.PulseModFreq2);
            if (SignalOutput1 != tMeasCond.SignalOutput1)
                sc.Add(CurveTypeAndNumber + ".SignalOutput1 " + SignalOutput1 + " " + tMeasCond.SignalOutput1);
            if (SignalOutput2 != tMeasCond.SignalOutput2)
                sc.Add(CurveTypeAndNumber + ".SignalOutput2 " + SignalOutput2 + " " + tMeasCond.SignalOutput2);
            if (SignalType1 != tMeasCond.SignalType1)
                sc.Add(CurveTypeAndNumber + ".SignalType1 " + SignalType1 + " " + tMeasCond.SignalType1);
            if (SignalType2 != tMeasCond.SignalType2)
                sc.Add(CurveTypeAndNumber + ".SignalType2 " + SignalType2 + " " + tMeasCond.SignalType2);
            if (SiSiParm1 != tMeasCond.SiSiParm1)
                sc.Add(CurveTypeAndNumber + ".SiSiParm1 " + SiSiParm1 + " " + tMeasCond.SiSiParm1);
            if (SiSiParm2 != tMeasCond.SiSiParm2)
                sc.Add(CurveTypeAndNumber + ".SiSiPart " + SiSiParm2 + " " + tMeasCond.SiSiParm2);
            if (SpeechThresType != tMeasCond.SpeechThresType)
                sc.Add(CurveTypeAndNumber + ".SpeechThresType " + SpeechThresType + " " + tMeasCond.SpeechThresType);
            if (TransCalStand1 != tMeasCond.TransCalStand1)
                sc.Add(CurveTypeAndNumber + ".TransCalStand1 " + TransCalStand1 + " " + tMeasCond.TransCalStand1);
            if (TransCalStand2 != tMeasCond.TransCalStand2)
                sc.Add(CurveTypeAndNumber + ".TransCalStand2 " + TransCalStand2 + " " + tMeasCond.TransCalStand2);
            if (TransDescr != tMeasCond.TransDescr)
                sc.Add(CurveTypeAndNumber + ".TransDescr " + TransDescr + " " + tMeasCond.TransDescr);
            if (TransType1 != tMeasCond.TransType1)
                sc.Add(CurveTypeAndNumber + ".TransType1 " + TransType1 + " " + tMeasCond.TransType1);
            if (TransType2 != tMeasCond.TransType2)
                sc.Add(CurveTypeAndNumber + ".TransType2 " + TransType2 + " " + tMeasCond.TransType2);
            if (WarbleModFreq1 != tMeasCond.WarbleModFreq1)
                sc.Add(CurveTypeAndNumber + ".WarbleModFreq1 " + WarbleModFreq1 + " " + tMeasCond.WarbleModFreq1);
            if (WarbleModFreq2 != tMeasCond.WarbleModFreq2)
                sc.Add(CurveTypeAndNumber + ".WarbleModFreq2 " + WarbleModFreq2 + " " + tMeasCond.WarbleModFreq2);
            if (WarbleModSize1 != tMeasCond.WarbleModSize1)
                sc.Add(CurveTypeAndNumber + ".WarbleModSize1 " + WarbleModSize1 + " " + tMeasCond.WarbleModSize1);
            if (WarbleModSize2 != tMeasCond.WarbleModSize2)
                sc.Add(CurveTypeAndNumber + ".WarbleModSize2 " + WarbleModSize2 + " " + tMeasCond.WarbleModSize2);
            if (WordListName != tMeasCond.WordListName)
                sc.Add(CurveTypeAndNumber + ".WordListName " + WordListName + " " + tMeasCond.WordListName);
        }
    }
}
