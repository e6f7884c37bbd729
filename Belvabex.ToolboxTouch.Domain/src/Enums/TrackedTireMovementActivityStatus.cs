/*
 * Where a tracked tyre is and what is done to it. Stock states run 0 to 8, and activities use
 * separate codes from 21 upward, with gaps between them.
 */
namespace Belvabex.ToolboxTouch.Domain.Enums
{
    public enum TrackedTireMovementActivityStatus
    {
        InStock = 0,
        AtRetreadShop = 1,
        OnVehicle = 2,
        Scrapped = 3,
        WaitingRepair = 4,
        WaitingRegrooving = 5,
        PendingDecision = 6,
        NewPurchase = 7,
        Consignment = 8,
        Mounting = 21,
        Inspection = 23,
        Demount = 24,
        Rotate = 25,
        Retread = 31,
        Repair =34,
        Regroove = 35
    }
}
