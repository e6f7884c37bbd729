/*
 * Sets the display text for a vehicle's last inspection. When a date exists, the text is a short
 * date in the user's language; otherwise it is a localized never-seen text. Under the yard check
 * application, a vehicle with no date keeps whatever text it already had.
 */
using System.Globalization;
using Belvabex.ToolboxTouch.Domain.Helpers;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services.Vehicles;
using Belvabex.ToolboxTouch.Domain.Model;
using Belvabex.ToolboxTouch.Domain.Model.Interfaces;

namespace Belvabex.ToolboxTouch.Services.Vehicles
{
    public class VehicleLastInspectionDatePopulator : IVehicleLastInspectionDatePopulator
    {
        /// <summary>
        /// Loaded from resources once at construction and reused for every vehicle.
        /// </summary>
        private readonly string neverSeenText;

        public VehicleLastInspectionDatePopulator(IResourceLoader resourceLoader)
        {
            neverSeenText = resourceLoader.GetString("NeverSeen");
        }

        public void SetLastInspectionDateTimeText(User user, ILastInspectionDateTime vehicle)
        {
            if (vehicle.LastInspectionDateTime.HasValue)
            {
                // An unrecognised LanguageCode makes the CultureInfo constructor throw.
                var culture = new CultureInfo(user.LanguageCode);
                vehicle.LastInspectionDateTimeText = vehicle.LastInspectionDateTime.Value.ToString("d", culture);
                return;
            }

            // Yard check with no date leaves LastInspectionDateTimeText unchanged.
            if (ApplicationHelper.SelectedApplication != ApplicationHelper.Applications.YardCheck)
            {
                vehicle.LastInspectionDateTimeText = neverSeenText;
            }
        }
    }
}
