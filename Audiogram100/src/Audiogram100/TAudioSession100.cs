/*
 * Holds thirteen arrays of audiogram records plus trailing extension bytes, and moves them to and
 * from a blob stream in one fixed sequence. The stream carries no counts or tags, only records
 * back to back, so the reader constructor and EncodeData must visit the arrays in the same order
 * with the same counts. Whatever bytes remain after the last fixed record are kept as they are in
 * extensiondata and appended again on encode. This lets unrecognised trailing content survive a
 * parse and encode round trip.
 */
using NoahFrameworkUtility;

namespace Audiogram100 {
public class TAudioSession100
{
    /// <summary>
    /// Each array holds six records of 34 condition values plus 24 tone points of five values, so
    /// 154 values per record. Together with the MCL and UCL arrays these take 3 × 6 × 154 = 2772
    /// sixteen-bit values.
    /// </summary>
    public TToneTHRAudiogram[] ToneTHRAudiogram;
    public TToneMCLAudiogram[] ToneMCLAudiogram;
    public TToneUCLAudiogram[] ToneUCLAudiogram;
    public TABLBAudiogram[] ABLBAudiogram;
    public TStengerAudiogram[] StengerAudiogram;
    public TDLIAudiogram[] DLIAudiogram;
    public TDLFAudiogram[] DLFAudiogram;
    public TSiSiAudiogram[] SiSiAudiogram;
    public TDecayAudiogram[] DecayAudiogram;
    public TSpeechDLAudiogram[] SpeechDLAudiogram;
    public TSpeechSRTAudiogram[] SpeechSRTAudiogram;
    public TSpeechMCLAudiogram[] SpeechMCLAudiogram;
    public TSpeechUCLAudiogram[] SpeechUCLAudiogram;
    /// <summary>
    /// This is null when nothing follows the fixed records. Otherwise it holds the raw tail, which
    /// is written back after SpeechUCLAudiogram.
    /// </summary>
    public byte[] extensiondata;

    /// <summary>
    /// Builds a session with every array at its encoded length and every slot filled with a default
    /// record. EncodeData can therefore run at once and emits only the fixed-size image, with no
    /// extension bytes.
    /// </summary>
    public TAudioSession100()
    {
        ToneTHRAudiogram = new TToneTHRAudiogram[6];
        for (int i = 0; i < 6; i++)
        {
            ToneTHRAudiogram[i] = new TToneTHRAudiogram();
        }
        ToneMCLAudiogram = new TToneMCLAudiogram[6];
        for (int i = 0; i < 6; i++)
        {
            ToneMCLAudiogram[i] = new TToneMCLAudiogram();
        }
        ToneUCLAudiogram = new TToneUCLAudiogram[6];
        for (int i = 0; i < 6; i++)
        {
            ToneUCLAudiogram[i] = new TToneUCLAudiogram();
        }
        // ABLB and Stenger use single-element arrays, and index 0 is the only record read or
        // written for them.
        ABLBAudiogram = new TABLBAudiogram[1];
        ABLBAudiogram[0] = new TABLBAudiogram();
        StengerAudiogram = new TStengerAudiogram[1];
        StengerAudiogram[0] = new TStengerAudiogram();
        // DLI, DLF, SiSi and Decay each keep two records, while the four speech arrays below keep
        // twelve.
        DLIAudiogram = new TDLIAudiogram[2];
        for (int i = 0; i < 2; i++)
        {
            DLIAudiogram[i] = new TDLIAudiogram();
        }
        DLFAudiogram = new TDLFAudiogram[2];
        for (int i = 0; i < 2; i++)
        {
            DLFAudiogram[i] = new TDLFAudiogram();
        }
        SiSiAudiogram = new TSiSiAudiogram[2];
        for (int i = 0; i < 2; i++)
        {
            SiSiAudiogram[i] = new TSiSiAudiogram();
        }
        DecayAudiogram = new TDecayAudiogram[2];
        for (int i = 0; i < 2; i++)
        {
            DecayAudiogram[i] = new TDecayAudiogram();
        }
        SpeechDLAudiogram = new TSpeechDLAudiogram[12];
        for (int i = 0; i < 12; i++)
        {
            SpeechDLAudiogram[i] = new TSpeechDLAudiogram();
        }
        SpeechSRTAudiogram = new TSpeechSRTAudiogram[12];
        for (int i = 0; i < 12; i++)
        {
            SpeechSRTAudiogram[i] = new TSpeechSRTAudiogram();
        }
        SpeechMCLAudiogram = new TSpeechMCLAudiogram[12];
        for (int i = 0; i < 12; i++)
        {
            SpeechMCLAudiogram[i] = new TSpeechMCLAudiogram();
        }
        SpeechUCLAudiogram = new TSpeechUCLAudiogram[12];
        for (int i = 0; i < 12; i++)
        {
            SpeechUCLAudiogram[i] = new TSpeechUCLAudiogram();
        }
        extensiondata = null;
    }

    /// <summary>
    /// Reads the records in exactly the order EncodeData writes them. The fixed part totals 9736
    /// sixteen-bit values, for example 6 × 154 for ToneTHRAudiogram, 994 for the ABLB record, 2 ×
    /// 334 for DecayAudiogram and 12 × 38 for SpeechMCLAudiogram.
    /// </summary>
    public TAudioSession100(BlobReader br)
    {
        ToneTHRAudiogram = new TToneTHRAudiogram[6];
        for (int i = 0; i < 6; i++)
        {
            ToneTHRAudiogram[i] = new TToneTHRAudiogram(br);
        }
        ToneMCLAudiogram = new TToneMCLAudiogram[6];
        for (int i = 0; i < 6; i++)
        {
            ToneMCLAudiogram[i] = new TToneMCLAudiogram(br);
        }
        ToneUCLAudiogram = new TToneUCLAudiogram[6];
        for (int i = 0; i < 6; i++)
        {
            ToneUCLAudiogram[i] = new TToneUCLAudiogram(br);
        }
        ABLBAudiogram = new TABLBAudiogram[1];
        ABLBAudiogram[0] = new TABLBAudiogram(br);
        StengerAudiogram = new TStengerAudiogram[1];
        StengerAudiogram[0] = new TStengerAudiogram(br);
        DLIAudiogram = new TDLIAudiogram[2];
        for (int i = 0; i < 2; i++)
        {
            DLIAudiogram[i] = new TDLIAudiogram(br);
        }
        DLFAudiogram = new TDLFAudiogram[2];
        for (int i = 0; i < 2; i++)
        {
            DLFAudiogram[i] = new TDLFAudiogram(br);
        }
        SiSiAudiogram = new TSiSiAudiogram[2];
        for (int i = 0; i < 2; i++)
        {
            SiSiAudiogram[i] = new TSiSiAudiogram(br);
        }
        DecayAudiogram = new TDecayAudiogram[2];
        for (int i = 0; i < 2; i++)
        {
            DecayAudiogram[i] = new TDecayAudiogram(br);
        }
        SpeechDLAudiogram = new TSpeechDLAudiogram[12];
        for (int i = 0; i < 12; i++)
        {
            this.SpeechDLAudiogram[i] = new TSpeechDLAudiogram(br);
        }
        SpeechSRTAudiogram = new TSpeechSRTAudiogram[12];
        for (int i = 0; i < 12; i++)
        {
            SpeechSRTAudiogram[i] = new TSpeechSRTAudiogram(br);
        }
        SpeechMCLAudiogram = new TSpeechMCLAudiogram[12];
        for (int i = 0; i < 12; i++)
        {
            SpeechMCLAudiogram[i] = new TSpeechMCLAudiogram(br);
        }
        SpeechUCLAudiogram = new TSpeechUCLAudiogram[12];
        for (int i = 0; i < 12; i++)
        {
            SpeechUCLAudiogram[i] = new TSpeechUCLAudiogram(br);
        }

        // ahora la informacion extendida
        long l = br.BaseStream.Length - br.BaseStream.Position;
        // l is the number of bytes left after the fixed records. If the stream holds the fixed
        // part plus 10 bytes, l = 10 and extensiondata gets those 10 bytes. If l = 0,
        // extensiondata stays null rather than becoming an empty array.
        if (l > 0)
        {
            extensiondata = br.ReadBytes((int)l);
        }
        else
        {
            extensiondata = null;
        }
    }

    /// <summary>
    /// Writes the arrays in the same order and with the same fixed counts the reader uses. Each
    /// array must still hold at least that many non-null entries; any entries beyond the count are
    /// not written.
    /// </summary>
    public void EncodeData(BlobWriter bw)
    {
        for (int i = 0; i < 6; i++)
        {
            ToneTHRAudiogram[i].EncodeData(bw);
        }
        for (int i = 0; i < 6; i++)
        {
            ToneMCLAudiogram[i].EncodeData(bw);
        }
        for (int i = 0; i < 6; i++)
        {
            ToneUCLAudiogram[i].EncodeData(bw);
        }
        ABLBAudiogram[0].EncodeData(bw);
        StengerAudiogram[0].EncodeData(bw);
        for (int i = 0; i < 2; i++)
        {
            DLIAudiogram[i].EncodeData(bw);
        }
        for (int i = 0; i < 2; i++)
        {
            DLFAudiogram[i].EncodeData(bw);
        }
        for (int i = 0; i < 2; i++)
        {
            SiSiAudiogram[i].EncodeData(bw);
        }
        for (int i = 0; i < 2; i++)
        {
            DecayAudiogram[i].EncodeData(bw);
        }
        for (int i = 0; i < 12; i++)
        {
            SpeechDLAudiogram[i].EncodeData(bw);
        }
        for (int i = 0; i < 12; i++)
        {
            SpeechSRTAudiogram[i].EncodeData(bw);
        }
        for (int i = 0; i < 12; i++)
        {
            SpeechMCLAudiogram[i].EncodeData(bw);
        }
        for (int i = 0; i < 12; i++)
        {
            SpeechUCLAudiogram[i].EncodeData(bw);
        }

        // ahora los datos adicionales
        if (extensiondata != null)
        {
            bw.Write(extensiondata);
        }
    }
}
}
