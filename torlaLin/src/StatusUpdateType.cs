/*
 * Names status update kinds as ints 0 through 17, plus two negative markers: Mixed at -2 and
 * Undefined at -1. Only the number crosses COM as a plain int, so casting StatusType_Shipped gives
 * 11, and renumbering a member changes what the other side receives.
 */
namespace torlaLin
{
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.CompilerServices;


    public enum StatusUpdateType
    {
        StatusType_Mixed = -(2),

        StatusType_Undefined = -(1),

        StatusType_Transmitted = 0,

        StatusType_Order_Received = 1,

        StatusType_Accepted = 2,

        StatusType_Declined = 3,

        StatusType_Manufacturer_Request = 4,

        StatusType_Modified = 5,

        StatusType_Canceled = 6,

        StatusType_Production_Status = 7,

        StatusType_Back_Order = 8,

        StatusType_Back_Order_Fulfilled = 9,

        StatusType_Received_Product = 10,

        StatusType_Shipped = 11,

        StatusType_Partial_Shipped = 12,

        StatusType_Memo_Update = 13,

        StatusType_Order_Placed_Via_Printer = 14,

        StatusType_Request_Cancel = 15,

        StatusType_Transmission_Issue = 16,

        StatusType_Modification_Request = 17,
    }
}
