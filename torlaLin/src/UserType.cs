/*
 * Names user kinds as ints from -1 (undefined) through 2, each set explicitly.
 */
namespace torlaLin
{
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.CompilerServices;


    public enum UserType
    {
        UserType_Undefined = -(1),

        UserType_Traditional = 0,

        UserTypee_Transitional = 1,

        UserTypee_Electronic = 2,
    }
}
