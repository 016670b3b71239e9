/*
 * Stores one decay point as six Int16 values: two Freq/Intensity pairs, then StartTimeSec and
 * EndTimeSec, read and written in that order. The default constructor sets all six to
 * constants.UndefInt.
 */
using System;
using NoahFrameworkUtility;

namespace Audiogram100 {

public class TDecayPoint
{
    public Int16 Freq1;
    public Int16 Intensity1;
    public Int16 Freq2;
    public Int16 Intensity2;
    public Int16 StartTimeSec;
    public Int16 EndTimeSec;

    public TDecayPoint()
    {
        Freq1 = constants.UndefInt;
        Intensity1 = constants.UndefInt;
        Freq2 = constants.UndefInt;
        Intensity2 = constants.UndefInt;
        StartTimeSec = constants.UndefInt;
        EndTimeSec = constants.UndefInt;
    }

    public TDecayPoint(BlobReader br)
    {
        Freq1 = br.ReadInt16();
        Intensity1 = br.ReadInt16();
        Freq2 = br.ReadInt16();
        Intensity2 = br.ReadInt16();
        // The two time fields come last. Reordering these reads without matching the writes in
        // EncodeData would shift every later value in the session stream.
        StartTimeSec = br.ReadInt16();
        EndTimeSec = br.ReadInt16();
    }

    public void EncodeData(BlobWriter bw)
    {
        bw.Write(Freq1);
        bw.Write(Intensity1);
        bw.Write(Freq2);
        bw.Write(Intensity2);
        bw.Write(StartTimeSec);
        bw.Write(EndTimeSec);
    }
}
}
