/*
 * Holds one measurement condition followed by 24 SiSi points of seven values each. A record spans
 * 34 + 24 × 7 = 202 sixteen-bit values, handled condition first and then points 0 to 23.
 */
using NoahFrameworkUtility;

namespace Audiogram100 {
public class TSiSiAudiogram
{
    public TMeasCond MeasCond;
    public TSiSiPoint[] Curve;

    public TSiSiAudiogram()
    {
        MeasCond = new TMeasCond();
        Curve = new TSiSiPoint[24];
        for (int i = 0; i < 24; i++)
        {
            Curve[i] = new TSiSiPoint();
        }
    }

    public TSiSiAudiogram(BlobReader br)
    {
        MeasCond = new TMeasCond(br);
        Curve = new TSiSiPoint[24];
        for (int i = 0; i < 24; i++)
        {
            Curve[i] = new TSiSiPoint(br);
        }
    }

    public void EncodeData(BlobWriter bw)
    {
        MeasCond.EncodeData(bw);
        for (int i = 0; i < 24; i++)
        {
            Curve[i].EncodeData(bw);
        }
    }
}
}
