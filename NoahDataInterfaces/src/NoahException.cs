namespace NoahDataInterfaces
{
    using System;

    /// <summary>
    /// An error that the business server reports with one of its codes, e.g. a licence refusal.
    /// </summary>
    public class NoahException : Exception
    {
        public NoahException(NoahExceptionType error, string message)
            : base(message)
        {
            Error = error;
        }

        public NoahExceptionType Error { get; private set; }
    }
}
