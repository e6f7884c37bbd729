/*
 * A read-only variant of the yard check inspection view model, which hands all of its dependencies
 * to the base class. It turns off performance tracking and fixes the horizontal layout
 * orientation. Each cell view model built for the axles is marked read-only before being appended
 * to DisplayedInspections, and AllInspections returns that same list.
 */
using System.Collections.Generic;
using System.Linq;
using Belvabex.Common.App.Core.ViewModels;
using Belvabex.ToolboxTouch.App.Core.Factory.InspectionDetail.Interfaces;
using Belvabex.ToolboxTouch.App.Core.Factory.InspectionDetail.Results;
using Belvabex.ToolboxTouch.Domain.Enums;
using Belvabex.ToolboxTouch.Domain.Interfaces.Platform;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services.Formatting;

using MvvmCross.Navigation;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels
{
    public class ReadOnlyYardCheckInspectionViewModel
        : BaseYardCheckInspectionViewModel
    {
        public ReadOnlyYardCheckInspectionViewModel(
            IResourceLoader resourceLoader,
            IMvxNavigationService navigationService,
            IFleetService fleetService,
            IVehicleLayoutUserControlViewModel vehicleLayoutViewModel,
            IUntrackedInspectionService untrackedInspectionService,
            IPlatformService platformService,
            IInspectionDetailCellViewModelFactory inspectionDetailCellViewModelFactory,
            ITreadDepthFormatService treadDepthFormatService,
            IPressureFormatService pressureFormatService,
            IAccountService accountService)
            : base(resourceLoader, navigationService, fleetService, vehicleLayoutViewModel,
                   untrackedInspectionService, platformService, inspectionDetailCellViewModelFactory,
                   treadDepthFormatService, pressureFormatService, accountService)
        {
        }

        public override bool CanAccessPerformanceTracking => false;

        /// <summary>
        /// Returns the DisplayedInspections instance itself, so items appended later by
        /// HandleViewModelCreationResults also appear here.
        /// </summary>
        protected override IEnumerable<InspectionDetailCellViewModel> AllInspections()
        {
            return DisplayedInspections;
        }

        protected override VehicleLayoutDisplayOrientation GetCurrentHorizontalDisplayVehicleOrientation()
        {
            // Returns LandscapeRight on every call, regardless of what the base implementation
            // would choose.
            return VehicleLayoutDisplayOrientation.LandscapeRight;
        }

        protected override void HandleViewModelCreationResults(IEnumerable<AxleViewModelCreationResult> results)
        {
            // Flattens the per-axle results into one list, which List.ForEach requires; for
            // example, results holding 2 and 4 view models give 6 items.
            var items = results.SelectMany(r => r.ViewModels).ToList();
            items.ForEach(vm =>
            {
                vm.SetReadOnlyState();
            });
            // Appends rather than replaces, so repeated calls accumulate cells; each cell is
            // already read-only when it is added.
            DisplayedInspections.AddRange(items);
        }
    }
}
