/*
 * The same two constants, declared separately in the Audiogram200 namespace.
 */
#region test


#endregion // test
namespace Audiogram200 {
    public class constants {
        public const short UndefInt = -32767;
        public const short UnKnown = (short)0;
    }
}
