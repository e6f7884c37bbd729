/*
 * Base screen model for a yard-check inspection of one vehicle within one inspection group.
 * Prepare stores the vehicle and group from the navigation arguments, and Initialize, which needs
 * those values, runs under a busy indicator. Initialize loads the fleet vehicle type, draws the
 * wheel layout, builds the inspection cells through a factory and checks role access. Subclasses
 * supply the layout orientation, absorb the per-axle creation results and return every cell. The
 * base then colors each wheel position by status and links dual tires so their pressures and tread
 * depths are compared both ways. ViewAppearing raises OnLoaded only after initialization finishes,
 * and editing commands are enabled only for YardCheckInspectionViewModel instances.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Belvabex.Common.App.Core;
using Belvabex.Common.App.Core.ModelExtensionMethods;
using Belvabex.Common.App.Core.Models;
using Belvabex.Common.App.Core.Utilities.Dialogs;
using Belvabex.Common.App.Core.ViewModels;
using Belvabex.Common.App.Core.ViewModels.Interfaces;
using Belvabex.ToolboxTouch.App.Core.Command.YardCheck;
using Belvabex.ToolboxTouch.App.Core.Factory.InspectionDetail;
using Belvabex.ToolboxTouch.App.Core.Factory.InspectionDetail.Interfaces;
using Belvabex.ToolboxTouch.App.Core.Factory.InspectionDetail.Results;
using Belvabex.ToolboxTouch.App.Core.ViewModels.Interfaces;
using Belvabex.ToolboxTouch.App.Core.ViewModels.NavigationArgs;
using Belvabex.ToolboxTouch.Domain.Enums;
using Belvabex.ToolboxTouch.Domain.Interfaces.Platform;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services.Formatting;
using Belvabex.ToolboxTouch.Domain.Model;
using Belvabex.ToolboxTouch.Domain.Model.Interfaces;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels
{
    public abstract partial class BaseYardCheckInspectionViewModel :
        MvxViewModel<YardCheckInspectionArgs, YardCheckInspectionResult>,
        IVehicleLayoutChooserViewModel,
        IBaseYardCheckInspectionViewModel
    {
        protected readonly IResourceLoader resourceLoader;
        protected readonly IMvxNavigationService navigationService;
        protected readonly IFleetService fleetService;
        protected readonly IUntrackedInspectionService untrackedInspectionService;
        protected readonly IInspectionDetailCellViewModelFactory inspectionDetailCellViewModelFactory;
        protected readonly IPlatformService platformService;
        protected readonly ITreadDepthFormatService treadDepthFormatService;
        protected readonly IPressureFormatService pressureFormatService;
        protected readonly IAccountService accountService;
        /// <summary>
        /// Set in Prepare and read by CreateViewModels and GetFleetId, so both depend on Prepare
        /// having run first.
        /// </summary>
        protected UntrackedVehicleInspectionGroup selectedInspectionGroup;
        private Vehicle vehicle;
        /// <summary>
        /// Filled by SetVehicleType; its VehicleLayoutId decides which layout Initialize draws.
        /// </summary>
        private FleetVehicleType fleetVehicleType;
        /// <summary>
        /// First holds the saved inspection from the service lookup. CreateViewModels then replaces
        /// it with the first creation result's inspection, or null when there are no results.
        /// </summary>
        protected UntrackedInspection selectedInspection;
        /// <summary>
        /// Only ever set to true in this class, when the lookup finds no saved inspection for the
        /// vehicle and group.
        /// </summary>
        protected bool isNewInspection;
        protected bool canAccessPerformanceTracking;
        /// <summary>
        /// Taken from the first creation result; null when the factory returns no results.
        /// </summary>
        protected IVehicleDefaults defaults;
        /// <summary>
        /// Observable so that bound views are notified when cells are added or removed.
        /// </summary>
        public MvxObservableCollection<InspectionDetailCellViewModel> DisplayedInspections { get; set; } = new MvxObservableCollection<InspectionDetailCellViewModel>();

        private string pullPointValue;
        private string pressureValue;

        public BaseYardCheckInspectionViewModel(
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
        {
            this.resourceLoader = resourceLoader;
            this.navigationService = navigationService;
            this.fleetService = fleetService;
            this.untrackedInspectionService = untrackedInspectionService;
            this.platformService = platformService;
            this.inspectionDetailCellViewModelFactory = inspectionDetailCellViewModelFactory;
            this.treadDepthFormatService = treadDepthFormatService;
            this.pressureFormatService = pressureFormatService;
            this.accountService = accountService;

            VehicleLayoutViewModel = vehicleLayoutViewModel;

            // GoBack has no can-execute condition, while every edit command below is gated on
            // IsEditable, so in read-only subclasses those commands report that they cannot
            // execute.
            GoBackCommand = new YardCheckTrackedMvxAsyncCommand(GoBack);
            SaveInspectionCommand = new YardCheckTrackedMvxAsyncCommand(SaveInspection, () => IsEditable);
            ModifyNotesCommand = new YardCheckTrackedMvxAsyncCommand(ModifyNotes, () => IsEditable);
            TakePhotoCommand = new YardCheckTrackedMvxAsyncCommand(TakePhoto, () => IsEditable);
            PerformanceTrackingOdometerCommand = new YardCheckTrackedMvxAsyncCommand(TakePerformanceTrackingOdometerReading,  () => IsEditable);
        }

        /// <summary>
        /// Recomputed on every read, so the label follows the current unit string from the format
        /// service.
        /// </summary>
        public string PullPointLabelText =>
            resourceLoader.GetString("PullPointTextBlock") + " (" + treadDepthFormatService.GetTreadDepthUnitString() + ")";

        public string PullPointValue
        {
            get => pullPointValue;
            set => SetProperty(ref pullPointValue, value);
        }

        /// <summary>
        /// The resource key is the name of the user's preferred pressure unit enum value, and the
        /// localized text is uppercased.
        /// </summary>
        public string PressureLabelText =>
            resourceLoader.GetString(pressureFormatService.GetPressureUnitByUserPreference().ToString()).ToUpper();

        public string PressureValue
        {
            get => pressureValue;
            set => SetProperty(ref pressureValue, value);
        }

        public string CloseButtonText => resourceLoader.GetString("Close");

        public IVehicleLayoutUserControlViewModel VehicleLayoutViewModel { get; }

        public IMvxCommand GoBackCommand { get; set; }
        public IMvxCommand SaveInspectionCommand { get; set; }
        public IMvxCommand ModifyNotesCommand { get; set; }
        public IMvxCommand TakePhotoCommand { get; set; }
        public IMvxAsyncCommand PerformanceTrackingOdometerCommand { get; set; }
        public event EventHandler OnLoaded;
        public event EventHandler ClearAndRedrawLayoutImageEvent;
        public event EventHandler RequestKeyboardDismissal;

        public Vehicle Vehicle
        {
            get => vehicle;
            set => SetProperty(ref vehicle, value);
        }

        public virtual bool HasPerformanceTrackingOdometerReading { get; set; }

        public virtual bool CanAccessPerformanceTracking
        {
            get => canAccessPerformanceTracking;
            set => SetProperty(ref canAccessPerformanceTracking, value);
        }

        /// <summary>
        /// Both raisers do nothing when no handler is attached.
        /// </summary>
        protected void OnClearAndRedawLayoutImageEventRequested()
        {
            ClearAndRedrawLayoutImageEvent?.Invoke(this, EventArgs.Empty);
        }
        protected void OnRequestKeyboardDismissalRequested()
        {
            RequestKeyboardDismissal?.Invoke(this, EventArgs.Empty);
        }
        /// <summary>
        /// Stores the inputs that Initialize and GetFleetId later read; it must run before
        /// Initialize.
        /// </summary>
        public override void Prepare(YardCheckInspectionArgs parameter)
        {
            Vehicle = parameter.Vehicle;
            selectedInspectionGroup = parameter.InspectionGroup;
        }
        /// <summary>
        /// The busy indicator is shown first and hidden at the end, also when an awaited step
        /// throws.
        /// </summary>
        public override async Task Initialize()
        {
            UserDialogs.ShowBusyIndicator(resourceLoader.GetString("Loading"));
            try
            {
            await base.Initialize();

            // Must come before RedrawLayoutAsync because the layout id is read from the fleet
            // vehicle type loaded here.
            await SetVehicleType();

            VehicleLayoutViewModel.TextSize = VehicleLayoutButtonTextSize.Small;
            // The orientation comes from the subclass through the abstract
            // GetCurrentHorizontalDisplayVehicleOrientation.
            VehicleLayoutViewModel.LayoutDisplayOrientation = GetCurrentHorizontalDisplayVehicleOrientation();
            await VehicleLayoutViewModel.RedrawLayoutAsync(fleetVehicleType.VehicleLayoutId);
            VehicleLayoutViewModel.SetDefaults(new VehicleLayoutControlColorScheme
            {
                DefaultTextColor = "#808080",
                DefaultBorderColor = "#808080",
                DefaultBackGroundColor = "#FFFFFF",
                FocusedBackGroundColor = "#64A3D3",
                FocusedBorderColor = "#64A3D3",
                FocusedTextColor = "#FFFFFF",
                ConditionTextColor = "#FFFFFF",
                CompleteInspectionColor = "#00801A",
                WarningConditionBackgroundColor = "#FF8B03",
                CriticalConditionBackgroundColor = "#CF3135"
            });

            // Runs after the layout is drawn, because ApplyConditionsTo writes each wheel
            // position's condition into the layout view model.
            await CreateViewModels();

            // Sets the property through SetProperty, so bound views update when access is granted.
            CanAccessPerformanceTracking = await accountService.CanAccessRoleFeature("FleetAudit.YardCheck.PerformanceTracking.View");
            }
            finally
            {
                UserDialogs.HideBusyIndicator();
            }
        }

        public override async void ViewAppearing()
        {
            base.ViewAppearing();
            // Waits for Initialize to finish so that OnLoaded handlers see the populated cells and
            // the drawn layout.
            await InitializeTask?.TaskCompleted;
            OnLoaded?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// A type check, not a flag: it is true for YardCheckInspectionViewModel and anything
        /// derived from it, and false for any other subclass.
        /// </summary>
        public bool IsEditable => this is YardCheckInspectionViewModel;

        private async Task CreateViewModels()
        {

            selectedInspection = await untrackedInspectionService.GetVehicleInspectionByGroup(Vehicle.Id, selectedInspectionGroup.Id);

            if (selectedInspection == null)
            {
                isNewInspection = true;
            }

            // The factory receives this view model along with the vehicle and group, and returns a
            // creator whose CreateViewModels yields one result per axle.
            var factory = await inspectionDetailCellViewModelFactory.GetViewModelCreator(Vehicle, selectedInspectionGroup, this);
            var results = await factory.CreateViewModels();
            selectedInspection = results.FirstOrDefault()?.Inspection;
            defaults = results.FirstOrDefault()?.Defaults;
            // Subclasses store the results here, before conditions are applied, because
            // AllInspections reads from what they stored.
            HandleViewModelCreationResults(results);

            // ToList takes a snapshot, so each cell is processed once even if applying conditions
            // changes the underlying collections.
            AllInspections().ToList().ForEach(ApplyConditionsTo);
        }

        protected void ApplyConditionsTo(InspectionDetailCellViewModel detail)
        {
            // Every cell gets its status written to the layout, whether or not it has a dual
            // partner.
            ApplyConditionOrResetWheelPosition(detail);

            // A partner is found by matching this cell's CodeDual against the other cells' codes.
            // Cells with a null mounting position never match, but detail's own MountingPosition
            // must be non-null.
            var dualPosition = AllInspections()
                .FirstOrDefault(d => d.MountingPosition?.MountingPositionCode == detail.MountingPosition.CodeDual);
            var isSteerAxle = detail.VehicleLayoutAxle.IsSteerAxle();
            // Steer-axle cells never get a dual partner, so no mismatch checks run for them.
            if (dualPosition != null && !isSteerAxle)
            {
                detail.DualPosition = dualPosition;
                // Because each member of a pair is processed in turn, a linked pair is
                // cross-checked from both sides.
                CheckPressureMismatch(detail, dualPosition);
                CheckTreadDepthMismatch(detail, dualPosition);
            }
        }

        protected void ApplyConditionOrResetWheelPosition(InspectionDetailCellViewModel inspectionDetail)
        {
            VehicleLayoutViewModel.SetConditionForWheelPosition(
                inspectionDetail.MountingPosition.MountingPositionCode, inspectionDetail.GetInspectionStatus());
        }

        protected void CheckPressureMismatch(InspectionDetailCellViewModel sender, InspectionDetailCellViewModel dualPosition)
        {
            // Each side receives the other's current pressure, so either value can be compared
            // against its partner.
            sender.ApplyDualPressure(dualPosition.InspectionDetail.Pressure);
            dualPosition.ApplyDualPressure(sender.InspectionDetail.Pressure);
        }

        protected void CheckTreadDepthMismatch(InspectionDetailCellViewModel sender, InspectionDetailCellViewModel dualPosition)
        {
            // RTD1 is the tread-depth value exchanged between the dual partners.
            sender.ApplyDualTreadDepth(dualPosition.InspectionDetail.RTD1);
            dualPosition.ApplyDualTreadDepth(sender.InspectionDetail.RTD1);
        }

        public async Task<int> GetFleetId()
        {
            // Looks up the depot of the selected group and returns its fleet id; this requires
            // Prepare to have set the group.
            var relatedFleetDepot = await fleetService.GetDepotAsync(selectedInspectionGroup.FleetDepotId);
            return relatedFleetDepot.FleetId;
        }

        protected virtual async Task GoBack() => await navigationService.Close(this);

        protected abstract VehicleLayoutDisplayOrientation GetCurrentHorizontalDisplayVehicleOrientation();

        /// <summary>
        /// Implementations must make AllInspections reflect these results, since CreateViewModels
        /// calls it right after.
        /// </summary>
        protected abstract void HandleViewModelCreationResults(IEnumerable<AxleViewModelCreationResult> results);

        protected abstract IEnumerable<InspectionDetailCellViewModel> AllInspections();

        private async Task SetVehicleType()
        {
            fleetVehicleType = await fleetService.GetFleetVehicleTypeAsync(Vehicle.FleetVehicleTypeId);
        }
    }
}
