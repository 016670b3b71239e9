/*
 * Holds one measurement condition plus a single speech point, 38 sixteen-bit values per record. It
 * has the same layout as TSpeechMCLAudiogram, and the session keeps twelve of each.
 */
using NoahFrameworkUtility;

namespace Audiogram100 {
public class TSpeechUCLAudiogram
{
    public TMeasCond MeasCond;
    public TSpeechPoint[] Curve;

    public TSpeechUCLAudiogram()
    {
        MeasCond = new TMeasCond();
        Curve = new TSpeechPoint[1];
        for (int i = 0; i < 1; i++)
        {
            Curve[i] = new TSpeechPoint();
        }
    }

    public TSpeechUCLAudiogram(BlobReader br)
    {
        MeasCond = new TMeasCond(br);
        Curve = new TSpeechPoint[1];
        for (int i = 0; i < 1; i++)
        {
            Curve[i] = new TSpeechPoint(br);
        }
    }

    public void EncodeData(BlobWriter bw)
    {
        MeasCond.EncodeData(bw);
        for (int i = 0; i < 1; i++)
        {
            Curve[i].EncodeData(bw);
        }
    }
}
}
