namespace NoahDataInterfaces
{
    using System;

    /// <summary>
    /// The HIPAA activity log of the business server could not be written.
    /// </summary>
    public class NoahHIPAALogException : Exception
    {
    }
}
