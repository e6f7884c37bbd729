/*
 * Start-tracking data filled with empty defaults: an odometer reading dated today, an active tire
 * with an empty new-tire record, and an empty permitted size. These members are therefore
 * non-null, where the base constructor would leave them null.
 */
using System;
using Belvabex.ToolboxTouch.Domain.Model;
using Belvabex.ToolboxTouch.Domain.PerformanceTracking.Model;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels.YardCheck.PerformanceTracking.Args
{
    public class DefaultStartPerformanceTrackingData : StartPerformanceTrackingData
    {
        public DefaultStartPerformanceTrackingData() : base(null, null, null)
        {
            CurrentOdometerReading = new PerformanceTrackingOdometerReading
            {
                OdometerDate = DateTime.Today
            };

            TrackingTire = new PerformanceTrackingTire
            {
                FleetNewTire = new FleetNewTire(),
                IsActive = true
            };

            PermittedTireSize = new Size();
        }
    }
}
