using System;

namespace NoahDataInterfaces
{
    /// <summary>
    /// Configuration data that does not have the structure it should.
    /// </summary>
    public class Noah_E_InvalidConfigStructureException : Exception
    {
    }
}
