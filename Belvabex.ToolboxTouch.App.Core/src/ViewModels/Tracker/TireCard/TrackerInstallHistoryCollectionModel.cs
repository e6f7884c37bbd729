/*
 * Loads the fitment history rows for one tracked tire, newest first, and fills in the display
 * fields on each row. The mounting position description is chosen by the user's country
 * preference, and each row gets a localized inspection type name. FitmentHistories is an empty
 * list until Initialize completes, and it is then replaced with the sorted rows.
 */
using Belvabex.Common.App.Core.ViewModels.Interfaces;
using Belvabex.ToolboxTouch.Domain.Enums;
using Belvabex.ToolboxTouch.Domain.Helpers;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels.Tracker.TireCard
{
    public class TrackerInstallHistoryCollectionModel : IListItem
    {
        public readonly IResourceLoader ResourceLoader;
        private readonly IAccountService accountService;
        private readonly ITrackedTireService trackedTireService;

        public TrackerInstallHistoryCollectionModel(
            IResourceLoader resourceLoader,
            IAccountService accountService,
            ITrackedTireService trackedTireService)
        {
            ResourceLoader = resourceLoader;
            this.accountService = accountService;
            this.trackedTireService = trackedTireService;
            // Starts empty so bindings see a non-null list before Initialize runs.
            FitmentHistories = new List<TrackedTireFitmentHistoryView>();
        }

        public string MainText => string.Empty;

        public List<TrackedTireFitmentHistoryView> FitmentHistories { get; private set; }

        public async Task Initialize(int trackedTireId)
        {
            var country = await accountService.GetUserCountryAsync();
            // A null country gives a null preference, which selects the regular description below.
            var prefMP = country?.PreferredMountingPositionDesc;
            var fitmentHistories = await trackedTireService.GetFitmentHistoryViewsByTrackedTireIdAsync(trackedTireId);

            // Sorts by LastInspectionDateTime, newest first.
            FitmentHistories = fitmentHistories
                .OrderByDescending(x => x.LastInspectionDateTime)
                .ToList();

            foreach (var inspection in FitmentHistories)
            {   
                if (prefMP != null && prefMP == (byte)MountingPositionDesc.US)
                {
                    // Choosing to do this conversion here rather than in the service layer.
                    // Rather than have several OM classes with a property like:
                    //
                    // string DisplayMPDescription => {
                    //   Country == US
                    //    ? USMP.Description
                    //    : MP.Description
                    // };
                    //
                    // we're converting the US description to the regular description here, to the DisplayMPDescription.
                    inspection.DisplayMountingPositionDescription = inspection.USMountingPositionDescription;
                }
                else
                {
                    inspection.DisplayMountingPositionDescription = inspection.MountingPositionDescription;
                }

                // Type 99 uses the "Fitment" resource key directly; any other value is parsed into
                // InspectionType, and that enum name becomes the resource key.
                if (inspection.InspectionType == 99)
                {
                    inspection.InspectionTypeName = ResourceLoader.GetString("Fitment");
                }
                else
                {
                    // Enum.Parse on a number with no defined name returns that number, so for
                    // example a value of 5 would look up the key "5".
                    inspection.InspectionTypeName = ResourceLoader
                        .GetString(((InspectionType)Enum.Parse(typeof(InspectionType), inspection.InspectionType.ToString())).ToString());
                }               
            }
        }
    }
}
