/*
 * Pairs one measurement condition with a fixed curve of 24 DLF points. Reading, writing and the
 * default constructor all handle the condition first, then points 0 to 23, giving 34 + 24 × 6 =
 * 178 sixteen-bit values per record.
 */
using NoahFrameworkUtility;

namespace Audiogram100 {
public class TDLFAudiogram
{
    public TMeasCond MeasCond;
    public TDLFPoint[] Curve;

    public TDLFAudiogram()
    {
        MeasCond = new TMeasCond();
        Curve = new TDLFPoint[24];
        for (int i = 0; i < 24; i++)
        {
            Curve[i] = new TDLFPoint();
        }
    }

    public TDLFAudiogram(BlobReader br)
    {
        MeasCond = new TMeasCond(br);
        Curve = new TDLFPoint[24];
        for (int i = 0; i < 24; i++)
        {
            Curve[i] = new TDLFPoint(br);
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
