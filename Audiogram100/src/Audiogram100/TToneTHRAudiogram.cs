/*
 * Holds one measurement condition plus 24 tone points, giving 154 sixteen-bit values per record.
 * These six records are the first thing in the session stream.
 */
using NoahFrameworkUtility;

namespace Audiogram100 {
public class TToneTHRAudiogram
{
    public TMeasCond MeasCond;
    public TTonePoint[] Curve;

    public TToneTHRAudiogram()
    {
        MeasCond = new TMeasCond();
        Curve = new TTonePoint[24];
        for (int i = 0; i < 24; i++)
        {
            Curve[i] = new TTonePoint();
        }
    }

    public TToneTHRAudiogram(BlobReader br)
    {
        MeasCond = new TMeasCond(br);
        Curve = new TTonePoint[24];
        for (int i = 0; i < 24; i++)
        {
            Curve[i] = new TTonePoint(br);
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
