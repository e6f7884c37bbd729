using Belvabex.ToolboxTouch.Domain.Attributes;

namespace Belvabex.ToolboxTouch.Domain.Enums
{
    /// <summary>
    /// Job position of a fleet contact, listed in declaration order with ids from 1; the
    /// description gives the resource key of its text.
    /// </summary>
    public enum ContactPositionEnum
    {
        [Description(ResourceCode = "ContactPositionOwner")]
        Owner = 1,

        [Description(ResourceCode = "ContactPositionFleetManager")]
        FleetManager = 2,

        [Description(ResourceCode = "ContactPositionPurchasingManager")]
        PurchasingManager = 3,

        [Description(ResourceCode = "ContactPositionMaintenanceManager")]
        MaintenanceManager = 4,

        [Description(ResourceCode = "ContactPositionDriver")]
        Driver = 5,

        [Description(ResourceCode = "ContactPositionOther")]
        Other = 6
    }
}
