/*
 * Turns a byte array into a TAudioSession100 by handing a reader over the bytes to the session
 * constructor. It turns a session back into bytes by letting the session write into a fresh memory
 * stream. Both paths trace any exception and rethrow it with its original stack.
 */
using System;
using System.Diagnostics;
using System.IO;
using NoahFrameworkUtility;

namespace Audiogram100
{

public class ParseAudiogramActionData100
{
    public static TAudioSession100 ParseData(Byte[] _data)
    {
        try
        {
            using (MemoryStream mem = new MemoryStream(_data))
            {
                using (BlobReader br = new BlobReader(mem))
                {
                    return new TAudioSession100(br);
                }
            }
        }
        catch (Exception e)
        {
            Trace.WriteLine(e);
            throw;
        }
    }

    public static Byte[] EncodeData(TAudioSession100 _data)
    {
        try
        {
            using (MemoryStream mem = new MemoryStream())
            {
                using (BlobWriter bw = new BlobWriter(mem))
                {
                    _data.EncodeData(bw);
                }
                // This runs after the writer's using block ends, so anything the writer buffered
                // has reached the stream. MemoryStream.ToArray still works if disposing the writer
                // closed the stream.
                return mem.ToArray();
            }
        }
        catch (Exception e)
        {
            Trace.WriteLine(e);
            throw;
        }
    }
}
}
