/*
 * Loads the service (other cost) history of one tracked tire, sorts it newest first and fills in
 * each entry's translated service type name from the resource loader. Until Initialize has been
 * awaited, ServiceHistories is an empty list.
 */
using Belvabex.Common.App.Core.ViewModels.Interfaces;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels.Tracker.Inspection
{
    public class TrackerServiceHistoryCollectionModel : IListItem
    {
        public readonly IResourceLoader ResourceLoader;
        private readonly ITrackedTireService trackedTireService;

        public TrackerServiceHistoryCollectionModel(IResourceLoader resourceLoader, ITrackedTireService trackedTireService)
        {
            ResourceLoader = resourceLoader;
            this.trackedTireService = trackedTireService;
            ServiceHistories = new List<TrackedTireOtherCostView>();
        }

        public string MainText => "-";

        public List<TrackedTireOtherCostView> ServiceHistories { get; private set; }

        public async Task Initialize(int trackedTireId)
        {
            var serviceHistories = await trackedTireService.GetOtherCostViewsByTrackedTireIdAsync(trackedTireId);
            // Replaces the list on each call, so calling Initialize again reloads rather than
            // appends.
            ServiceHistories = serviceHistories.OrderByDescending(x => x.OtherCostDateTime).ToList();

            // translate
            foreach (var serviceHistory in ServiceHistories)
            {
                // Turns the stored service type into its ServiceType member name, which is then
                // used as the resource key; Enum.Parse throws if that string is neither a member
                // name nor a number.
                var serviceTypeKey = ((ServiceType) Enum.Parse(typeof(ServiceType), serviceHistory.ServiceType.ToString())).ToString();
                serviceHistory.ServiceTypeName = ResourceLoader.GetString(serviceTypeKey);
            }
        }

    }
}
