/*
 * Holds one measurement condition followed by a fixed curve of 192 tone points, read and written
 * in that order. A record spans 34 + 192 × 5 = 994 sixteen-bit values.
 */
using NoahFrameworkUtility;

namespace Audiogram100 {
public class TABLBAudiogram
{
    public TMeasCond MeasCond;
    public TTonePoint[] Curve;

    public TABLBAudiogram()
    {
        MeasCond = new TMeasCond();
        Curve = new TTonePoint[192];
        for (int i = 0; i < 192; i++)
        {
            Curve[i] = new TTonePoint();
        }
    }

    public TABLBAudiogram(BlobReader br)
    {
        MeasCond = new TMeasCond(br);
        Curve = new TTonePoint[192];
        for (int i = 0; i < 192; i++)
        {
            Curve[i] = new TTonePoint(br);
        }
    }

    public void EncodeData(BlobWriter bw)
    {
        MeasCond.EncodeData(bw);
        for (int i = 0; i < 192; i++)
        {
            Curve[i].EncodeData(bw);
        }
    }
}
}
