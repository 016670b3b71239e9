/*
 * Stores one speech point as four Int16 values, Intensity1, Intensity2, ScorePct and Words, read
 * and written in that order. All four default to constants.UndefInt, and no frequency or status is
 * stored.
 */
using System;
using NoahFrameworkUtility;

namespace Audiogram100 {

public class TSpeechPoint
{
    public Int16 Intensity1;
    public Int16 Intensity2;
    public Int16 ScorePct;
    public Int16 Words;

    public TSpeechPoint()
    {
        Intensity1 = constants.UndefInt;
        Intensity2 = constants.UndefInt;
        ScorePct = constants.UndefInt;
        Words = constants.UndefInt;
    }

    public TSpeechPoint(BlobReader br)
    {
        Intensity1 = br.ReadInt16();
        Intensity2 = br.ReadInt16();
        ScorePct = br.ReadInt16();
        Words = br.ReadInt16();
    }

    public void EncodeData(BlobWriter bw)
    {
        bw.Write(Intensity1);
        bw.Write(Intensity2);
        bw.Write(ScorePct);
        bw.Write(Words);
    }
}
}
