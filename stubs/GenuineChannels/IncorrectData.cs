// Stand-in for the Genuine Channels remoting library, which is not served: only the exception type
// that the project catches, raised when client and server do not read each other's data.
namespace Belikov.GenuineChannels.GenuineExceptions
{
    using System;

    public class IncorrectData : Exception
    {
    }
}
