/*
 * Records a fleet's purchase of a service, named by free text, with its revenue, purchase time and
 * last-update time.
 */
namespace Belvabex.ToolboxTouch.Domain.Model
{
    using System;

    using Belvabex.ToolboxTouch.Domain.Validation;

    public class FleetPurchaseService: ValidatableBindableBase
    {
        public int Id { get; set; }

        public int FleetId { get; set; }

        public DateTime PurchaseDateTime { get; set; }

        public string Service { get; set; }

        /// <summary>
        /// Decimal, unlike the int amounts on the tire purchases, so fractional values are kept.
        /// </summary>
        public decimal Revenue { get; set; }

        public DateTime LastUpdateDateTime { get; set; }
    }
}
