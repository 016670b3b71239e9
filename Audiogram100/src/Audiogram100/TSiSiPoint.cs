/*
 * Stores one SiSi curve point as seven Int16 values: two Freq/Intensity pairs, ModSize, NOFHits
 * and NOFIncrements, read and written in declaration order. It has no Status field, and the
 * default constructor sets all seven to constants.UndefInt.
 */
using System;
using NoahFrameworkUtility;

namespace Audiogram100 {

public class TSiSiPoint
{
    public Int16 Freq1;
    public Int16 Intensity1;
    public Int16 Freq2;
    public Int16 Intensity2;
    public Int16 ModSize;
    public Int16 NOFHits;
    public Int16 NOFIncrements;

    public TSiSiPoint()
    {
        Freq1 = constants.UndefInt;
        Intensity1 = constants.UndefInt;
        Freq2 = constants.UndefInt;
        Intensity2 = constants.UndefInt;
        ModSize = constants.UndefInt;
        NOFHits = constants.UndefInt;
        NOFIncrements = constants.UndefInt;
    }

    /// <summary>
    /// Reads exactly seven values, so the next point starts seven 16-bit positions after this one
    /// began. The two counts are taken as raw Int16 values with no check against each other.
    /// </summary>
    public TSiSiPoint(BlobReader br)
    {
        Freq1 = br.ReadInt16();
        Intensity1 = br.ReadInt16();
        Freq2 = br.ReadInt16();
        Intensity2 = br.ReadInt16();
        ModSize = br.ReadInt16();
        NOFHits = br.ReadInt16();
        NOFIncrements = br.ReadInt16();
    }

    public void EncodeData(BlobWriter bw)
    {
        bw.Write(Freq1);
        bw.Write(Intensity1);
        bw.Write(Freq2);
        bw.Write(Intensity2);
        bw.Write(ModSize);
        bw.Write(NOFHits);
        bw.Write(NOFIncrements);
    }
}
}
