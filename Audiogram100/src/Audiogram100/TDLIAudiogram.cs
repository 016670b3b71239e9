/*
 * Pairs one measurement condition with a fixed curve of 24 DLI points, handled condition first and
 * then points 0 to 23. Each record spans 34 + 24 × 6 = 178 sixteen-bit values.
 */
using NoahFrameworkUtility;

namespace Audiogram100 {
public class TDLIAudiogram
{
    public TMeasCond MeasCond;
    public TDLIPoint[] Curve;

    public TDLIAudiogram()
    {
        MeasCond = new TMeasCond();
        Curve = new TDLIPoint[24];
        for (int i = 0; i < 24; i++)
        {
            Curve[i] = new TDLIPoint();
        }
    }

    public TDLIAudiogram(BlobReader br)
    {
        MeasCond = new TMeasCond(br);
        Curve = new TDLIPoint[24];
        for (int i = 0; i < 24; i++)
        {
            Curve[i] = new TDLIPoint(br);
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
