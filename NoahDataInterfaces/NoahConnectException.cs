using System;

namespace NoahDataInterfaces
{
    /// <summary>
    /// Thrown when a client can't connect to the business server; the message carries the client
    /// and server versions when they don't match. NoahError tells why the connection can't go on,
    /// e.g. a client or module update waiting on the server.
    /// </summary>
    [Serializable]
    public class NoahConnectException : Exception
    {
        public NoahConnectException(string message)
            : base(message)
        {
        }

        public NoahConnectException(NoahExceptionType noahError, string message)
            : base(message)
        {
            NoahError = noahError;
        }

        public NoahExceptionType NoahError { get; private set; }
    }
}
