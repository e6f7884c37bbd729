/*
 * A list row for one vehicle in untracked inspections. Its texts come from the vehicle list item,
 * while warning and critical counts and layout button colors are derived from the inspection using
 * the condition lookups. The counts stay 0 and the layout keeps its colors until SetConditionCount
 * and SetInspectionStatusColor are called. Both calls do nothing when the lookups carry no
 * standards.
 */
using Belvabex.Common.App.Core.ViewModels;
using Belvabex.Common.App.Core.ViewModels.Interfaces;
using Belvabex.ToolboxTouch.App.Core.ModelExtensionMethods;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Model;
using System.Collections.Generic;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels.UntrackedInspections
{
    public class UntrackedInspectionVehicleViewModel : IListItem
    {
        private readonly IResourceLoader resourceLoader;
        private readonly UntrackedInspection inspection;
        private readonly VehicleConditionLookups vehicleConditionLookups;

        public UntrackedInspectionVehicleViewModel(
            IResourceLoader resourceLoader,
            UntrackedInspectionVehicleListItem vehicle,
            UntrackedInspection inspection,
            VehicleConditionLookups vehicleConditionLookups,
            IVehicleLayoutUserControlViewModel vehicleLayoutViewModel,
            IEnumerable<VehicleLayoutMountingPosition> mountingPositions)
        {
            this.resourceLoader = resourceLoader;
            Vehicle = vehicle;
            this.inspection = inspection;
            this.vehicleConditionLookups = vehicleConditionLookups;
            VehicleLayoutViewModel = vehicleLayoutViewModel;
            VehicleLayoutMountingPositions = mountingPositions;
        }

        public UntrackedInspectionVehicleListItem Vehicle { get; }

        public IVehicleLayoutUserControlViewModel VehicleLayoutViewModel { get; }
        
        public string MainText => Vehicle.Number;

        /// <summary>
        /// String concatenation turns a null maker or model name into an empty string, leaving just
        /// the separating space.
        /// </summary>
        public string SecondaryText => Vehicle.MakerName + " " + Vehicle.ModelName;

        /// <summary>
        /// A colon and a space are appended so the date text can follow directly.
        /// </summary>
        public string LastSeen => resourceLoader.GetString("LastSeenOn") + ": ";

        public string LastInspectionDateTime => Vehicle.LastInspectionDateTimeText;

        public bool HasInspection => inspection != null;

        /// <summary>
        /// This guards both update methods, since counts and colors need the standards in the
        /// lookups.
        /// </summary>
        public bool HasStandards => vehicleConditionLookups.Standards != null;

        public int WarningCount { get; private set; }

        public int CriticalCount { get; private set; }

        public string CriticalLabel => "\uF06A";
        
        public string WarningLabel => "\uF071";

        /// <summary>
        /// The same positions feed both the condition counts and the color calculation.
        /// </summary>
        public IEnumerable<VehicleLayoutMountingPosition> VehicleLayoutMountingPositions { get; private set; }

        public void SetConditionCount()
        {
            // Without standards, both counts keep their previous values, which is 0 unless set
            // earlier.
            if (!HasStandards) return;

            WarningCount = inspection.GetInServiceTireWarningConditionCountAsync(
                vehicleConditionLookups,
                VehicleLayoutMountingPositions);
            CriticalCount = inspection.GetInServiceTireCriticalConditionCountAsync(
                vehicleConditionLookups,
                VehicleLayoutMountingPositions);
        }

        public void SetInspectionStatusColor()
        {
            if (!HasStandards) return;

            // The colors go to the layout view model given at construction, so the row's layout
            // shows the inspection status.
            var colors = inspection.GetInServiceTireInspectionStatusColorsAsync(
                vehicleConditionLookups,
                VehicleLayoutMountingPositions);

            VehicleLayoutViewModel.UpdateButtonsBackground(colors);
        }
    }
}
