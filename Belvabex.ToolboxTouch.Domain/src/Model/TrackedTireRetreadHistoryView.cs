/*
 * Read-only display shape of a retread history entry, with currency and product names already
 * joined in and two derived text properties.
 */
using Belvabex.ToolboxTouch.Domain.Validation;
using System;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class TrackedTireRetreadHistoryView : ValidatableBindableBase
    {
        public int Id { get; set; }
        public DateTime RetreadDateTime { get; set; }
        public byte? Life { get; set; }
        public string RetreadProductName { get; set; }
        public double? Cost { get; set; }
        public string CurrencyCode { get; set; }
        public string CurrencySymbol { get; set; }
        public int? DOTYear { get; set; }
        public int? DOTWeek { get; set; }

        /// <summary>
        /// The number is followed directly by CurrencyCode with no separator; the result is null
        /// when Cost is unset.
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

        /// <summary>
        /// Both parts are needed: the week padded to two digits, then the last two digits of the
        /// year. For example, week 7 of 2023 gives "0723", and the result is null if either part is
        /// missing.
        /// </summary>
        public string DisplayDOT
        {
            get
            {
                if (DOTWeek != null && DOTYear != null)
                {
                    return $"{DOTWeek.Value.ToString("D2")}{(DOTYear.Value % 100).ToString("D2")}";
                }

                return null;
            }
        }
    }
}
