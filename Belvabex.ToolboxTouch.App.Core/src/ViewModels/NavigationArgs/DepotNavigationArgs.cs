/*
 * Describes which module a depot page is opened for, and whether that page may rotate to
 * landscape. It can only be built through the static factories, so each module gets a fixed
 * pairing of fleet or depot id and landscape flag. Each factory sets exactly one of FleetId and
 * DepotId and leaves the other null.
 */
using Belvabex.ToolboxTouch.Domain.Enums;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels.NavigationArgs
{
    public class DepotNavigationArgs
    {
        private DepotNavigationArgs(int? fleetId, int? depotId, Module module, bool isAllowLandscapeMode)
        {
            this.DepotId = depotId;
            this.FleetId = fleetId;
            this.Module = module;
            this.IsAllowLandscapeMode = isAllowLandscapeMode;
        }

        public int? FleetId { get; private set; }
        public int? DepotId { get; private set; }
        public Module Module { get; private set; }
        public bool IsAllowLandscapeMode { get; private set; }

        /// <summary>
        /// This is the only member settable after construction; no factory sets it, so it starts
        /// false.
        /// </summary>
        public bool IsNavigateFromSameModule { get; set; }

        /// <summary>
        /// This is the only factory that allows landscape mode.
        /// </summary>
        public static DepotNavigationArgs ForUntrachedInspection(int fleetId)
        {
            return new DepotNavigationArgs(fleetId, null, Module.UntrackedInspection, true);
        }

        public static DepotNavigationArgs ForScrappedInspection(int depotId)
        {
            return new DepotNavigationArgs(null, depotId, Module.ScrappedInspection, false);
        }

        /// <summary>
        /// Same module as ForScrappedInspection, but keyed by fleet id instead of depot id.
        /// </summary>
        public static DepotNavigationArgs ForScrappedInspectionFromFleetPage(int fleetId)
        {
            return new DepotNavigationArgs(fleetId, null, Module.ScrappedInspection, false);
        }

        public static DepotNavigationArgs ForYardCheck(int depotId)
        {
            return new DepotNavigationArgs(null, depotId, Module.YardCheck, false);
        }

        public static DepotNavigationArgs ForTracker(int depotId)
        {
            return new DepotNavigationArgs(null, depotId, Module.Tracker, false);
        }
    }
}
