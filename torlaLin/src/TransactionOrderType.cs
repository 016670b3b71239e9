/*
 * Names order kinds as ints. Return is 1 and Repair is 2 regardless of declaration order, because
 * only the explicit numbers cross COM.
 */
namespace torlaLin
{
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.CompilerServices;


    public enum TransactionOrderType
    {
        OrderType_Undefined = -(1),

        OrderType_Order = 0,

        OrderType_Repair = 2,

        OrderTypee_Return = 1,

        OrderType_Warranty_Purchase = 3,

        OrderType_Warranty_Extension = 4,

        OrderType_Warranty_Assignment = 5,
    }
}
