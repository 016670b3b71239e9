/*
 * Holds one measurement condition plus 24 speech points of four values each, 130 sixteen-bit
 * values per record. The default, read and write paths all use the same count of 24.
 */
using NoahFrameworkUtility;

namespace Audiogram100 {
public class TSpeechSRTAudiogram
{
    public TMeasCond MeasCond;
    public TSpeechPoint[] Curve;

    public TSpeechSRTAudiogram()
    {
        MeasCond = new TMeasCond();
        Curve = new TSpeechPoint[24];
        for (int i = 0; i < 24; i++)
        {
            Curve[i] = new TSpeechPoint();
        }
    }

    public TSpeechSRTAudiogram(BlobReader br)
    {
        MeasCond = new TMeasCond(br);
        Curve = new TSpeechPoint[24];
        for (int i = 0; i < 24; i++)
        {
            Curve[i] = new TSpeechPoint(br);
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
