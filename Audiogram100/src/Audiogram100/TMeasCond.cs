/*
 * Stores the measurement settings that open each audiogram record, as 34 fields paired into a 1
 * and a 2 variant of each setting. The reader constructor takes them as consecutive 16-bit values
 * and casts the enum-typed ones from Int16. EncodeData writes them back in identical order, with
 * the enum values cast to Int16. Each record constructor reads a condition before its curve, so
 * any change to this field list or its order changes the size of every record and the whole
 * session layout.
 */
using System;
using NoahFrameworkUtility;

namespace Audiogram100 {

public class TMeasCond
{
    /// <summary>
    /// The enum-typed fields are cast from Int16 with no range check. A number with no named member
    /// is therefore kept as it is and written back unchanged.
    /// </summary>
    public TSignal SignalType1;
    public TSignal SignalType2;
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
    public TdbWeighting dBWeighting1;
    public TdbWeighting dBWeighting2;
    public TCondition Condition1;
    public TCondition Condition2;

    /// <summary>
    /// In the default state, the sixteen enum fields take their No* member and the eighteen Int16
    /// fields take constants.UndefInt, so a fresh condition still encodes as a full 34 values.
    /// </summary>
    public TMeasCond()
    {
        SignalType1 = TSignal.NoSignal;
        SignalType2 = TSignal.NoSignal;
        WarbleModFreq1 = constants.UndefInt;
        WarbleModFreq2 = constants.UndefInt;
        WarbleModSize1 = constants.UndefInt;
        WarbleModSize2 = constants.UndefInt;
        AUXParm1 = TAUXParm.NoAUXParm;
        AUXParm2 = TAUXParm.NoAUXParm;
        SignalOutput1 = TSignalOutput.NoSignalOutput;
        SignalOutput2 = TSignalOutput.NoSignalOutput;
        PresentType1 = TPresentType.NoPresentType;
        PresentType2 = TPresentType.NoPresentType;
        PulseModFreq1 = constants.UndefInt;
        PulseModFreq2 = constants.UndefInt;
        PulseDutyCycle1 = constants.UndefInt;
        PulseDutyCycle2 = constants.UndefInt;
        AMModSize1 = constants.UndefInt;
        AMModSize2 = constants.UndefInt;
        FMModSize1 = constants.UndefInt;
        FMModSize2 = constants.UndefInt;
        OnTime1 = constants.UndefInt;
        OnTime2 = constants.UndefInt;
        OffTime1 = constants.UndefInt;
        OffTime2 = constants.UndefInt;
        SiSiParm1 = constants.UndefInt;
        SiSiParm2 = constants.UndefInt;
        TransType1 = TTransType.NoTransType;
        TransType2 = TTransType.NoTransType;
        TransCalStand1 = TTransCalStand.NoTransCalStand;
        TransCalStand2 = TTransCalStand.NoTransCalStand;
        dBWeighting1 = TdbWeighting.NodBWeighting;
        dBWeighting2 = TdbWeighting.NodBWeighting;
        Condition1 = TCondition.NoCondition;
        Condition2 = TCondition.NoCondition;
    }

    /// <summary>
    /// Reads the 34 values strictly in declaration order, with both variants of each setting
    /// adjacent. The reader must already be positioned at the start of a condition.
    /// </summary>
    public TMeasCond(BlobReader br)
    {
        SignalType1 = (TSignal)br.ReadInt16();
        SignalType2 = (TSignal)br.ReadInt16();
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
        // SiSiParm1 and SiSiParm2 are values 25 and 26 of the 34, counting from 1, after the
        // twelve warble, AUX, output, presentation, pulse, AM, FM and on/off pairs.
        SiSiParm1 = br.ReadInt16();
        SiSiParm2 = br.ReadInt16();
        TransType1 = (TTransType)br.ReadInt16();
        TransType2 = (TTransType)br.ReadInt16();
        TransCalStand1 = (TTransCalStand)br.ReadInt16();
        TransCalStand2 = (TTransCalStand)br.ReadInt16();
        dBWeighting1 = (TdbWeighting)br.ReadInt16();
        dBWeighting2 = (TdbWeighting)br.ReadInt16();
        // Condition1 and Condition2 are values 33 and 34, the last of the condition; the owning
        // record's curve points start right after them.
        Condition1 = (TCondition)br.ReadInt16();
        Condition2 = (TCondition)br.ReadInt16();
    }

    /// <summary>
    /// Mirrors the reader constructor field for field. Sixteen enum fields are cast to Int16 and
    /// eighteen Int16 fields are written directly, so a change to either method alone misaligns
    /// every later record.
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
    }
}
}
