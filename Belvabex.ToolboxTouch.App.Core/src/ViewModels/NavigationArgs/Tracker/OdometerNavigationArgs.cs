/*
 * Describes how an odometer screen should open: either to record a new reading or to edit an
 * existing one. The private constructor is reached only through two factories. ForCreate leaves
 * OdometerId null and may pass a date, while ForEdit passes an id and no date, so a null
 * OdometerId marks a new reading.
 */
using System;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels.NavigationArgs.Tracker
{
    public class OdometerNavigationArgs
    {
        public int? OdometerId { get; }
        public int IndividualVehicleId { get; }
        public DateTime? OdometerDate { get; }
        public bool ShowDateSection { get; }
        public bool  IsAllowLandscapeMode { get; private set; }

        private OdometerNavigationArgs(
            int individualVehicleId, 
            int? odometerId = null, 
            DateTime? odometerDate = null, 
            bool showDateSection = false,
            bool isAllowLandscapeMode = false)
        {
            // Zero is rejected as an odometer id. ForEdit(5, 0) therefore throws
            // ArgumentOutOfRangeException, while ForCreate never does because its id is null.
            if (odometerId.HasValue && odometerId.Value == 0)
            {
                throw new ArgumentOutOfRangeException(nameof(odometerId));
            }

            IndividualVehicleId = individualVehicleId;
            OdometerId = odometerId;
            OdometerDate = odometerDate;
            ShowDateSection = showDateSection;
            IsAllowLandscapeMode = isAllowLandscapeMode;
        }

        public static OdometerNavigationArgs ForCreate(
            int individualVehicleId, 
            DateTime? odometerDate = null, 
            bool showDateSection = false,
            bool isAllowLandscapeMode = false)
        {
            return new OdometerNavigationArgs(individualVehicleId, null, odometerDate, showDateSection, isAllowLandscapeMode);
        }
        public static OdometerNavigationArgs ForEdit(
            int individualVehicleId, 
            int odometerId,
            bool showDateSection = false,
            bool isAllowLandscapeMode = false)
        {
            return new OdometerNavigationArgs(individualVehicleId, odometerId, null, showDateSection, isAllowLandscapeMode);
        }
    }
}
