/*
 * Values 0 to 3, each with a resource code and a one-letter Code. WithVehicles uses the resource
 * code OriginalEquipment and Code W, so its display key differs from its name.
 */
using Belvabex.ToolboxTouch.Domain.Attributes;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    public enum PurchaseCategory
    {
        [Description(ResourceCode = "NewPurchase", Code = "N")]
        NewPurchase = 0,

        [Description(ResourceCode = "OriginalEquipment", Code = "W")]
        WithVehicles = 1,

        [Description(ResourceCode = "PurchaseCategoryUsedTires", Code = "U")]
        UsedTires = 2,

        [Description(ResourceCode = "PurchaseCategoryTestTires", Code = "T")]
        TestTires = 3
    }
}
