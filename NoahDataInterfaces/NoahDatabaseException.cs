using System;
using NOAHErrorLib;

namespace NoahDataInterfaces
{
    /// <summary>
    /// A database request that failed with one of the NOAHErrorType errors.
    /// </summary>
    public class NoahDatabaseException : Exception
    {
        public NoahDatabaseException(NOAHErrorType error) : base(error.ToString())
        {
        }
    }
}
