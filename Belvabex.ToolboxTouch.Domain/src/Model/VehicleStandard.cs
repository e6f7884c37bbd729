/*
 * Per-axle pressure and pull-point standard for one individual vehicle, with audit fields and a UI
 * region. Values may be null when no standard is set.
 */
using Belvabex.ToolboxTouch.Domain.Model.Interfaces;
using Belvabex.ToolboxTouch.Domain.Validation;
using System;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class VehicleStandard : ValidatableBindableBase, IVehicleStandard
    {
        private bool allowRetread;
        public string IdTemp { get; set; }
        public int IndividualVehicleId { get; set; }
        public string AxleCode { get; set; }
        public double? Pressure { get; set; }
        public double? Pullpoint { get; set; }
        public bool IsUpdated { get; set; }

        public string CreatedBy { get; set; }
        public DateTime CreatedDateTime { get; set; }
        public string LastUpdateBy { get; set; }
        public DateTime LastUpdateDateTime { get; set; }

        #region UI

        // used to highlight input error
        [SQLite.Ignore]
        public bool HasPressureError { get; set; } = false;

        // used to highlight input error
        [SQLite.Ignore]
        public bool HasPullPointError { get; set; } = false;

        /// <summary>
        /// Unlike the two error flags, these UI properties carry no Ignore attribute, so SQLite
        /// mapping treats them as columns too.
        /// </summary>
        public double? MinPSI { get; set; }

        /// <summary>
        /// This is the only property here that uses the base class's SetProperty; every other
        /// property is a plain auto-property.
        /// </summary>
        public bool AllowRetread 
        {
            get => allowRetread;
            set => SetProperty(ref allowRetread, value);
        }

        /// <summary>
        /// Hold the entered text next to the nullable numeric Pressure and Pullpoint.
        /// </summary>
        public string StrPressure { get; set; }
        public string StrPullpoint { get; set; }

        #endregion UI

    }
}
