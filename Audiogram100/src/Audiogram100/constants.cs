/*
 * Shared constants; the default constructors set their Int16 fields to UndefInt.
 */
#region test


#endregion

namespace Audiogram100 {
    public class constants {
        public const short UndefInt = -32767;
        public const short UnKnown = (short)0;
    } // constants
}
