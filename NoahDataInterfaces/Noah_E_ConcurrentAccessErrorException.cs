using System;

namespace NoahDataInterfaces
{
    /// <summary>
    /// Another user changed the same data at the same time.
    /// </summary>
    public class Noah_E_ConcurrentAccessErrorException : Exception
    {
    }
}
