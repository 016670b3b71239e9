using System;
using System.IO;
using System.Net;
using System.Text;

namespace BusinessSystemControlsLibrary.Implementation
{
    /// <summary>Fetches the live news page; null when it can't be had or isn't a news page.</summary>
    public class NoahNewsWebRequest
    {
        private const int REQUEST_TIMEOUT_MILLISECONDS = 10000;

        public Stream RequestStream(string url, string identifier)
        {
            try
            {
                WebRequest request = WebRequest.Create(url);
                request.Timeout = REQUEST_TIMEOUT_MILLISECONDS;

                using (WebResponse response = request.GetResponse())
                using (Stream responseStream = response.GetResponseStream())
                {
                    MemoryStream contents = new MemoryStream();
                    responseStream.CopyTo(contents);

                    // A page without the news identifier (a proxy's or a login page) is no news.
                    if (!Encoding.UTF8.GetString(contents.ToArray()).Contains(identifier))
                    {
                        log4net.Log.Error("BusinessSystemControlsLibrary.Implementation.NoahNewsWebRequest.RequestStream(): no news page at " + url);
                        return null;
                    }

                    contents.Position = 0;
                    return contents;
                }
            }
            catch (Exception e)
            {
                log4net.Log.Error("BusinessSystemControlsLibrary.Implementation.NoahNewsWebRequest.RequestStream(): " + e.Message);
                return null;
            }
        }
    }
}
