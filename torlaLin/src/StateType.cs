/*
 * Names the state values as ints from -1 (undefined) to 4 (cancelled), each set explicitly.
 */
namespace torlaLin
{
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.CompilerServices;


    public enum StateType
    {
        StateType_Undefined = -(1),

        StateType_Draft = 0,

        StateType_Closed = 1,

        StateType_Queued = 2,

        StateType_Open = 3,

        StateType_Cancelled = 4,
    }
}
