/*
 * Holds the retread history of one tracked tire for display as a list item. The history is loaded
 * through the tracked tire service and kept newest first, and Initialize must be awaited before
 * RetreadHistories holds any entries.
 */
using Belvabex.Common.App.Core.ViewModels;
using Belvabex.Common.App.Core.ViewModels.Interfaces;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Model;
using MvvmCross.Base;
using MvvmCross.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels.Tracker.Inspection
{
    public class TrackerRetreadHistoryCollectionModel : IListItem
    {
        public readonly IResourceLoader ResourceLoader;
        private readonly ITrackedTireService trackedTireService;
        private readonly IFleetService fleetService;

        public TrackerRetreadHistoryCollectionModel(IResourceLoader resourceLoader, ITrackedTireService trackedTireService, IFleetService fleetService)
        {
            ResourceLoader = resourceLoader;
            this.trackedTireService = trackedTireService;
            this.fleetService = fleetService;
            // Starts empty so bindings read an empty list, not null, before Initialize runs.
            RetreadHistories = new List<TrackedTireRetreadHistoryView>();
        }

        public string MainText => "-";

        public List<TrackedTireRetreadHistoryView> RetreadHistories { get; private set; }

        public async Task Initialize(TrackedTire trackedTire)
        {
            var retreadHistories = await trackedTireService.GetRetreadHistoryViewsByTrackedTireIdAsync(trackedTire.Id);
            // Sorts by retread date descending, so the latest retread comes first; ToList builds a
            // new list that replaces the old one, so calling Initialize again reloads rather than
            // appends.
            RetreadHistories = retreadHistories.OrderByDescending(x => x.RetreadDateTime).ToList();
        }

    }
}
