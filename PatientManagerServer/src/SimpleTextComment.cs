using System;
using System.Text;

namespace PatientManagerServer
{
    /// <summary>
    /// A patient comment of format 1: plain text, kept as UTF-16 bytes.
    /// </summary>
    public class SimpleTextComment
    {
        public SimpleTextComment(byte[] comment)
        {
            Comments = Encoding.Unicode.GetString(comment);
        }

        public string Comments { get; private set; }
    }
}
