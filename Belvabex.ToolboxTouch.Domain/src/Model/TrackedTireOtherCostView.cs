/*
 * Read-only display shape of an other-cost entry, with its currency and service type names already
 * joined in.
 */
using Belvabex.ToolboxTouch.Domain.Validation;
using System;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class TrackedTireOtherCostView : ValidatableBindableBase
    {
        public int Id { get; set; }
        public DateTime OtherCostDateTime { get; set; }
        public string Description { get; set; }
        public double? Cost { get; set; }
        public string CurrencyCode { get; set; }
        public string CurrencySymbol { get; set; }
        public byte? ServiceType { get; set; }
        public string ServiceTypeName { get; set; }

        /// <summary>
        /// Puts CurrencyCode straight after the number with no space, e.g. Cost 12.5 and code EUR
        /// give "12.5EUR"; the result is null when no cost is set.
        /// </summary>
        public string CostText
        {
            get
            {
                if (Cost.HasValue)
                {
                    return $"{Cost.Value}{CurrencyCode}";
                }

                return null;
            }
        }
    }
}
