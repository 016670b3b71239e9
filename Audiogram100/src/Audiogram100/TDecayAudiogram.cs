/*
 * Holds one measurement condition followed by 50 decay points. Each record spans 34 + 50 × 6 = 334
 * sixteen-bit values, and both constructors and EncodeData use the same count of 50.
 */
using NoahFrameworkUtility;

namespace Audiogram100 {
public class TDecayAudiogram
{
    public TMeasCond MeasCond;
    public TDecayPoint[] Curve;

    public TDecayAudiogram()
    {
        MeasCond = new TMeasCond();
        Curve = new TDecayPoint[50];
        for (int i = 0; i < 50; i++)
        {
            Curve[i] = new TDecayPoint();
        }
    }

    public TDecayAudiogram(BlobReader br)
    {
        MeasCond = new TMeasCond(br);
        Curve = new TDecayPoint[50];
        for (int i = 0; i < 50; i++)
        {
            Curve[i] = new TDecayPoint(br);
        }
    }

    public void EncodeData(BlobWriter bw)
    {
        MeasCond.EncodeData(bw);
        for (int i = 0; i < 50; i++)
        {
            Curve[i].EncodeData(bw);
        }
    }
}
}
