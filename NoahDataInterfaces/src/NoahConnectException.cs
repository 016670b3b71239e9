namespace NoahDataInterfaces
{
    using System;

    /// <summary>
    /// A connection to the business server that cannot go on as it is, e.g. because a client or
    /// module update is waiting.
    /// </summary>
    public class NoahConnectException : Exception
    {
        public NoahConnectException(NoahExceptionType noahError, string message)
            : base(message)
        {
            NoahError = noahError;
        }

        public NoahExceptionType NoahError { get; private set; }
    }
}
