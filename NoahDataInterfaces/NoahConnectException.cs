using System;

namespace NoahDataInterfaces
{
    /// <summary>
    /// Thrown when a client can't connect to the business server; the message carries the client
    /// and server versions when they don't match.
    /// </summary>
    [Serializable]
    public class NoahConnectException : Exception
    {
        public NoahConnectException(string message)
            : base(message)
        {
        }
    }
}
