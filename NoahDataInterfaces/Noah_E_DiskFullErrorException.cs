using System;

namespace NoahDataInterfaces
{
    /// <summary>
    /// The disk of the database is full.
    /// </summary>
    public class Noah_E_DiskFullErrorException : Exception
    {
    }
}
