/*
 * Records a fleet's purchase of retreads: which fleet retread item, how many, when, an optional
 * amount, and a last-update time.
 */
namespace Belvabex.ToolboxTouch.Domain.Model
{
    using System;

    using Belvabex.ToolboxTouch.Domain.Validation;

    public class FleetPurchaseRetread : ValidatableBindableBase
    {
        public int Id { get; set; }

        public int FleetId { get; set; }

        public DateTime PurchaseDateTime { get; set; }

        public int FleetRetreadId { get; set; }

        public int Quantity { get; set; }

        /// <summary>
        /// Nullable, so a purchase can have no amount recorded.
        /// </summary>
        public int? Amount { get; set; }

        public DateTime LastUpdateDateTime { get; set; }
    }

}
