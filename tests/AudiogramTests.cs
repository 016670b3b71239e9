/*
 * Encodes audiogram sessions of format 100 and 200 to their byte blobs and parses them back,
 * checking that the fields that were set survive the trip. Each test starts from a fresh session,
 * sets a few curve points or notes, and reads them from the parsed copy. The format-200 test also
 * compares blobs: first a blob with itself, then with an edited, re-encoded copy.
 */
using Audiogram100;
using Xunit;

public class AudiogramTests
{
    [Fact]
    public void Format100RoundTripKeepsTonePoints()
    {
        TAudioSession100 session = new TAudioSession100();
        session.ToneTHRAudiogram[0].Curve[0].Freq1 = 1000;
        session.ToneTHRAudiogram[0].Curve[0].Intensity1 = 35;
        session.ToneTHRAudiogram[1].Curve[3].Freq1 = 4000;
        session.ToneTHRAudiogram[1].Curve[3].Intensity1 = 60;

        TAudioSession100 parsed = ParseAudiogramActionData100.ParseData(ParseAudiogramActionData100.EncodeData(session));

        Assert.Equal(1000, parsed.ToneTHRAudiogram[0].Curve[0].Freq1);
        Assert.Equal(35, parsed.ToneTHRAudiogram[0].Curve[0].Intensity1);
        Assert.Equal(4000, parsed.ToneTHRAudiogram[1].Curve[3].Freq1);
        Assert.Equal(60, parsed.ToneTHRAudiogram[1].Curve[3].Intensity1);
    }

    [Fact]
    public void Format200ParsesEncodedSessionAndComparesBlobs()
    {
        Audiogram200.TAudioSession200 session = new Audiogram200.TAudioSession200();
        session.ToneTHRAudiogram[2].Curve[1].Intensity1 = 45;
        session.ToneNotes.DateOfLastCalibration.DateAndTime[0] = 2024;
        byte[] blob = Audiogram200.ParseAudiogramActionData200.EncodeData(session);

        Audiogram200.TAudioSession200 parsed = Audiogram200.ParseAudiogramActionData200.ParseData(blob);
        Assert.Equal(45, parsed.ToneTHRAudiogram[2].Curve[1].Intensity1);
        // A blob compared with itself yields no differences. After the intensity goes from 45 to
        // 50 and the session is encoded again, the comparison must list at least one difference.
        Assert.Empty(Audiogram200.ParseAudiogramActionData200.CompareAudiogramBlobs(blob, blob));

        parsed.ToneTHRAudiogram[2].Curve[1].Intensity1 = 50;
        byte[] changed = Audiogram200.ParseAudiogramActionData200.EncodeData(parsed);
        Assert.NotEmpty(Audiogram200.ParseAudiogramActionData200.CompareAudiogramBlobs(blob, changed));
    }

    [Fact]
    public void Format200RoundTripKeepsMeasurementNotes()
    {
        Audiogram200.TAudioSession200 session = new Audiogram200.TAudioSession200();
        session.ToneNotes.MakeModel = new string('M', 50);
        session.ToneNotes.SerialNo = "SN-7";

        Audiogram200.TAudioSession200 parsed = Audiogram200.ParseAudiogramActionData200.ParseData(Audiogram200.ParseAudiogramActionData200.EncodeData(session));

        // Fifty characters go in and 41 come out: the encoded make-and-model field holds at most
        // 41, and longer text is cut to that length without an error.
        Assert.Equal(new string('M', 41), parsed.ToneNotes.MakeModel);
        Assert.Equal("SN-7", parsed.ToneNotes.SerialNo);
    }
}
