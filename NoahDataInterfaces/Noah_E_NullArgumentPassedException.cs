using System;

namespace NoahDataInterfaces
{
    /// <summary>
    /// A request that was given null where it needs a value.
    /// </summary>
    public class Noah_E_NullArgumentPassedException : Exception
    {
        public Noah_E_NullArgumentPassedException(string message) : base(message)
        {
        }
    }
}
