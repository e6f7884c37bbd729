namespace Belvabex.ToolboxTouch.Domain.Helpers
{
    /// <summary>
    /// Tracked tyre statuses as stored in TrackedTire.Status; the numbers are those of Model.TrackedTireStatus (INSTOCK and OnInventory are InStock, Removed is Scrapped, PENDINGSCAN is PendingDecision, SPARE is NewPurchase, INSPECTED is Consignment).
    /// </summary>
    public enum TireStatus
    {
        INSTOCK = 0,
        OnInventory = 0,
        OnVehicle = 2,
        Removed = 3,
        PENDINGSCAN = 6,
        SPARE = 7,
        INSPECTED = 8
    }
}
