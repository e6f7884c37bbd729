/*
 * Builds the casing-details card for one tracked tire. Initialize stores the tire and looks up the
 * casing product name and the depot name through the fleet service. LoadCasingDetails then writes
 * the latest retread DOT and the OTD onto that same tire object and picks the notes. Labels are
 * resolved from resources on every read. The ID and DOT properties read straight from the stored
 * tire, so they show the retread values only once Initialize has finished. Before that, the tire
 * is null and the ID properties return null.
 */
using System.Threading.Tasks;
using Belvabex.Common.App.Core.ViewModels.Interfaces;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Model;
using System.Linq;
using Belvabex.ToolboxTouch.App.Core.Helper;
using Belvabex.ToolboxTouch.Domain.Model.Interfaces;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels
{
    public class TrackerTireCardCasingDetailsModel : IListItem
    {
        private readonly IResourceLoader ResourceLoader;
        private readonly ITrackedTireService trackedTireService;
        private readonly IFleetService fleetService;
        private readonly IDotHelper dotHelper;

        public TrackerTireCardCasingDetailsModel(IResourceLoader resourceLoader, ITrackedTireService trackedTireService, IFleetService fleetService, IDotHelper dotHelper)
        {
            ResourceLoader = resourceLoader;
            this.trackedTireService = trackedTireService;
            this.fleetService = fleetService;
            this.dotHelper = dotHelper;
        }

        public string MainText => null;

        /// <summary>
        /// Set only by Initialize. Every derived property reads it with null-conditional access, so
        /// bindings evaluated before initialization get null instead of throwing.
        /// </summary>
        private TrackedTire TrackedTire { get; set; }

        public string Label_PrimaryId => ResourceLoader.GetString("PrimaryId");

        public string Label_SecondaryId => ResourceLoader.GetString("SecondaryId");

        public string Label_Casing => ResourceLoader.GetString("Casing");

        public string Label_Location => ResourceLoader.GetString("Depot");

        public string Label_NewTireDot => ResourceLoader.GetString("NewTireDot");

        public string Label_RetreadDot => ResourceLoader.GetString("RetreadDot");

        public string Label_Notes => ResourceLoader.GetString("Notes");

        public string Casing { get; private set; }

        public string Location { get; private set; }

        public string Notes { get; private set; }

        public string PrimaryId => TrackedTire?.TireNumber;

        public string SecondaryId => TrackedTire?.SecondaryId;

        /// <summary>
        /// Week and year are passed separately, and the DOT helper decides how to format them when
        /// either is missing.
        /// </summary>
        public string NewTireDot => dotHelper.GetDisplayStringForDateParts(TrackedTire?.DOTWeek, TrackedTire?.DOTYear);

        /// <summary>
        /// Reads the LastRetread fields that LoadCasingDetails overwrites from the newest retread
        /// history, so the value depends on initialization having completed.
        /// </summary>
        public string RetreadDot => dotHelper.GetDisplayStringForDateParts(TrackedTire?.LastRetreadDOTWeek, TrackedTire?.LastRetreadDOTYear);

        /// <summary>
        /// trackedTire must not be null, because its FleetNewTireId and FleetDepotId are read
        /// directly. A product or depot that is not found leaves Casing or Location null rather
        /// than failing. The lookups are awaited one after another, so casing details load only
        /// after both names are set.
        /// </summary>
        public async Task Initialize(TrackedTire trackedTire)
        {
            TrackedTire = trackedTire;

            var fleetNewTire = await fleetService.GetFleetNewTireByIdAsync(TrackedTire.FleetNewTireId);
            Casing = fleetNewTire?.ProductName;

            var depot = await fleetService.GetDepotAsync(TrackedTire.FleetDepotId);
            Location = depot?.Name;

            await LoadCasingDetails();
        }

        /// <summary>
        /// Changes the shared TrackedTire instance in place (LastRetreadDOTWeek/Year and OTD), so
        /// any other holder of the same object sees these values afterwards.
        /// </summary>
        private async Task LoadCasingDetails()
        {
            // Get Retread History
            var retreadHistory = (await trackedTireService.GetTrackedTireRetreadHistoriesByTrackedTireIdAsync(TrackedTire.Id))
                .OrderByDescending(a => a.LastUpdateDateTime)
                .FirstOrDefault();

            // The history entry with the latest LastUpdateDateTime wins. For example, with entries
            // updated on two different days, the later one supplies the DOT week and year.
            if (retreadHistory != null)
            {
                // Setting Tracked Tire LastRetreadDot properties.
                TrackedTire.LastRetreadDOTWeek = retreadHistory.DOTWeek;
                TrackedTire.LastRetreadDOTYear = retreadHistory.DOTYear;

                // For tires purchased as new, OTD keeps whatever value it already had, even when
                // retread history exists.
                if (!TrackedTire.IsPurchasedAsNewTire)
                {
                    // A FleetRetreadId of zero is handled as having no retread product, so OTD
                    // comes from the new tire product instead.
                    if (retreadHistory.FleetRetreadId == 0)
                    {
                        var newTireProduct = await fleetService.GetNewTireProductByFleetNewTireIdAsync(TrackedTire.FleetNewTireId);
                        TrackedTire.OTD = newTireProduct?.OTD;
                    }
                    else
                    {
                        var retreadProduct = await fleetService.GetRetreadProductByFleetRetreadIdAsync(retreadHistory.FleetRetreadId);
                        TrackedTire.OTD = retreadProduct?.OTD;
                    }
                }
            }
            else
            {
                // With no retread history, OTD always comes from the new tire product, whether or
                // not the tire was purchased as new.
                var newTireProduct = await fleetService.GetNewTireProductByFleetNewTireIdAsync(TrackedTire.FleetNewTireId);
                TrackedTire.OTD = newTireProduct?.OTD;
            }

            // Getting Latest Tracked Tire Inspection Record.
            var trackedTireInspection = await trackedTireService.GetTrackedTireInspectionByTrackedTireId(TrackedTire.Id);

            if (trackedTireInspection != null)
            {
                // If the latest inspection has an odometer reading id, its inspection comment is
                // shown; otherwise the fitment comment is shown. Notes stays null when there is no
                // inspection record.
                Notes = (trackedTireInspection.LastInspectionOdometerReadingId != null) ? trackedTireInspection.LastInspectionComment : trackedTireInspection.FitmentComment;
            }
        }
    }
}
