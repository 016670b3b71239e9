/*
 * Converts between byte arrays and XML. It loads bytes into an XmlDocument or an XDocument, and
 * turns a string or bool into bytes.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace CommonControlsLibrary.Implementation
{
    public static class ObjectConverter
    {
        /// <summary>
        /// Converts byte array into Xml document
        /// </summary>
        /// <param name="data">Byte array</param>
        /// <returns>XmlDocument</returns>
        public static XmlDocument GetXmlDocument(byte[] data)
        {
            // Null or empty input returns null instead of an empty document.
            if (data != null && data.Length > 0)
            {
                XmlDocument document = new XmlDocument();
                // A null XmlResolver keeps the loader from fetching external DTDs or entities
                // referenced by the data.
                document.XmlResolver = null;
               
                     MemoryStream Xmlstream = new MemoryStream(data);
                     document.Load(Xmlstream);
               
                return document;
            }
            return null;
        }

        public static XDocument GetXDocument(byte[] byteArray)
        {
            return XDocument.Parse(ByteArrayToStr(byteArray));
        }

        private static string ByteArrayToStr(byte[] byteArray)
        {
            // UTF-8 is the fallback encoding. With detection on, a byte-order mark for another
            // Unicode encoding takes precedence, and any mark is removed before XDocument.Parse
            // sees the text.
            using (StreamReader reader = new StreamReader(new MemoryStream(byteArray), Encoding.UTF8, true))
            {
                return reader.ReadToEnd();
            }
        }

        public static byte[] ConvertToByeArray(string strXmlData)
        {
            return Encoding.UTF8.GetBytes(strXmlData);
        }

        public static byte[] ConvertToByeArray(bool value)
        {
            // Returns a single byte: 1 for true, 0 for false.
            return BitConverter.GetBytes(value);
        }
    }
}
