using System;

namespace CommonUtil
{
    /// <summary>
    /// The reply of a business server to the UDP discovery broadcast (port 8300): the server's
    /// identifying GUID, its name and its Noah version, sent binary-serialized.
    /// </summary>
    [Serializable]
    public class Payload
    {
        public string Guid { get; set; }

        public string ServerName { get; set; }

        public string NoahVersion { get; set; }
    }
}
