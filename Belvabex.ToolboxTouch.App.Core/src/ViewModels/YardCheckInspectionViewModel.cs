/*
 * Runs a yard-check tire inspection screen that walks through a vehicle's axles one side at a
 * time, taking pressure and tread-depth readings that are typed in or received from a Bluetooth
 * probe. Cell view models for each axle are split into parallel left and right holder lists.
 * Initialize loads an axle, builds the save logic and the performance-tracking handler, and may
 * fill pressures from Tirematics sensor data. CurrentAxle, CurrentAxleIndex and IsLeftSide are
 * shared state that navigation, probe handlers and focus changes all read and move. Cell
 * PropertyChanged handlers are hooked when holders are built and unhooked only when the view
 * finishes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Belvabex.Common.App.Core.Messages;
using Belvabex.Common.App.Core.Utilities.Dialogs;
using Belvabex.Common.App.Core.Utilities;
using Belvabex.ToolboxTouch.App.Core.Factory.InspectionDetail.Interfaces;
using Belvabex.ToolboxTouch.App.Core.Factory.InspectionDetail.Results;
using Belvabex.ToolboxTouch.App.Core.Helper.PressureInfo.Factory;
using Belvabex.ToolboxTouch.App.Core.Models;
using Belvabex.ToolboxTouch.App.Core.Models.Conditions;
using Belvabex.ToolboxTouch.App.Core.ModelExtensionMethods;
using Belvabex.ToolboxTouch.App.Core.ViewModels.Bluetooth;
using Belvabex.ToolboxTouch.App.Core.ViewModels.NavigationArgs;
using Belvabex.ToolboxTouch.App.Core.ViewModels.Tirematics;
using Belvabex.ToolboxTouch.App.Core.ViewModels.YardCheck.Inspections.Logic.Handling;
using Belvabex.ToolboxTouch.App.Core.ViewModels.YardCheck.Inspections.Logic.Save;
using Belvabex.ToolboxTouch.App.Core.ViewModels.YardCheck.Inspections.Logic.Save.Interface;
using Belvabex.ToolboxTouch.Domain.Enums;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services.Formatting;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services.PerformanceTracking;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services.UnitConverter;
using Belvabex.ToolboxTouch.Domain.Model;
using MvvmCross;
using MvvmCross.Navigation;
using Xamarin.Essentials;
using AxleHolder = Belvabex.ToolboxTouch.App.Core.ViewModels.AxleHolder;
using Module = Belvabex.ToolboxTouch.Domain.Enums.Module;
using Belvabex.ToolboxTouch.Domain.Interfaces.Platform;
using Belvabex.Common.App.Core.ViewModels;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels
{
    /// <summary>
    /// Keeps one AxleHolder per axle per side and moves focus between inputs, either when the user
    /// navigates or automatically as probe readings fill fields, asking the view to animate when
    /// the next axle should be shown.
    /// </summary>
    public class YardCheckInspectionViewModel : BaseYardCheckInspectionViewModel
    {
        /// <summary>
        /// Character limit passed to the input dialog for the vehicle-level note; tire notes go
        /// through each cell's own command instead.
        /// </summary>
        private const int MAXIMUM_NOTE_LENGTH = 300;

        /// <summary>
        /// Resolved from the MvvmCross container when the instance is built; its events are
        /// attached in ViewCreated and detached in ViewDestroy.
        /// </summary>
        public BluetoothConnectionViewModel BluetoothConnectionViewModel { get; } =
            Mvx.IoCConstruct<BluetoothConnectionViewModel>();

        /// <summary>
        /// Filled in step with RightAxleItems, one holder per axle result, so the same index names
        /// the same axle on both sides.
        /// </summary>
        public List<AxleHolder> LeftAxleItems { get; set; } = new List<AxleHolder>();

        /// <summary>
        /// Same length and order as LeftAxleItems; a side with no wheels of its own reuses that
        /// axle's center cells.
        /// </summary>
        public List<AxleHolder> RightAxleItems { get; set; } = new List<AxleHolder>();

        /// <summary>
        /// Raised to ask the view to move to the next axle; the args carry the pending probe
        /// reading or a request to focus the first open input.
        /// </summary>
        public event EventHandler RequestAnimateAxleForward;

        /// <summary>
        /// Raised to ask the view to move back one axle, with args asking it to focus the last open
        /// input there.
        /// </summary>
        public event EventHandler RequestAnimateAxleBackward;

        private readonly IPerformanceTrackingService performanceTrackingService;
        private readonly IDialogManager dialogManager;
        private readonly IVehicleService vehicleService;
        private readonly ITirematicsService tirematicsService;
        private readonly IPressureUnitConverterService pressureUnitConverterService;
        private readonly IAnalyticsService analyticsService;
        /// <summary>
        /// Replaced with the handler's save logic after each performance-tracking call, so
        /// SaveInspection uses whatever the handler currently holds.
        /// </summary>
        protected IYardCheckSaveLogic saveLogic;
        protected PerformanceTrackingHandler performanceTrackingHandler;
        private bool hasPerformanceTrackingOdometerReading;
        /// <summary>
        /// Index into LeftAxleItems or RightAxleItems, depending on IsLeftSide.
        /// </summary>
        private int currentAxleIndex;
        private AxleHolder currentAxle;
        private InspectionDetailCellViewModel currentInspectionDetail;

        public YardCheckInspectionViewModel(IResourceLoader resourceLoader,
            IMvxNavigationService navigationService,
            IFleetService fleetService,
            IVehicleLayoutUserControlViewModel vehicleLayoutViewModel,
            IUntrackedInspectionService untrackedInspectionService,
            IPlatformService platformService,
            IInspectionDetailCellViewModelFactory inspectionDetailCellViewModelFactory,
            ITreadDepthFormatService treadDepthFormatService,
            IPressureFormatService pressureFormatService,
            IPerformanceTrackingService performanceTrackingService,
            IDialogManager dialogManager,
            IVehicleService vehicleService, IAccountService accountService,
            ITirematicsService tirematicsService,
            IPressureUnitConverterService pressureUnitConverterService, IAnalyticsService analyticsService) :
            base(resourceLoader, navigationService, fleetService, vehicleLayoutViewModel, untrackedInspectionService,
                platformService, inspectionDetailCellViewModelFactory, treadDepthFormatService, pressureFormatService,
                accountService)
        {
            this.performanceTrackingService = performanceTrackingService;
            this.dialogManager = dialogManager;
            this.vehicleService = vehicleService;
            this.tirematicsService = tirematicsService;
            this.pressureUnitConverterService = pressureUnitConverterService;
            this.analyticsService = analyticsService;
        }

        public override bool HasPerformanceTrackingOdometerReading
        {
            get => hasPerformanceTrackingOdometerReading;
            set => SetProperty(ref hasPerformanceTrackingOdometerReading, value);
        }

        public async override Task Initialize()
        {
            // Base initialization runs first, so the fields this method reads are in place before
            // the first axle is loaded.
            await base.Initialize();
            // Loads the axle at the starting index (0, left side) so CurrentAxle and
            // CurrentInspectionDetail are set before probe readings or dialogs need them.
            SetItemsForAxle(CurrentAxleIndex);
            saveLogic = new YardCheckSaveLogic(untrackedInspectionService, selectedInspection, AllInspections(), platformService, vehicleService);
            // The handler gets the AllInspections method itself rather than a result, so it can
            // query the current cells whenever it runs.
            performanceTrackingHandler = new PerformanceTrackingHandler(performanceTrackingService, resourceLoader, dialogManager, navigationService, this, AllInspections, saveLogic);

            // Performance tracking is checked before Tirematics pressures are added, and it swaps
            // saveLogic for the handler's version.
            await CheckForPerformanceTracking();
            await AugmentWithTirematicsPressures();
        }

        public override void ViewCreated()
        {
            base.ViewCreated();
            // Probe events are attached only once the view exists; every call adds handlers again,
            // so each call must be paired with StopListeningForBluetoothEvents.
            ListenForBluetoothEvents();
        }

        /// <summary>
        /// Detaches from the probe, and from every cell's PropertyChanged when the view is finishing.
        /// Otherwise the cells and the probe view model would keep this instance alive and keep
        /// calling into it.
        /// </summary>
        public override void ViewDestroy(bool viewFinishing = true)
        {
            base.ViewDestroy(viewFinishing);
            // Probe handlers are removed on every destroy, but cell handlers only when finishing,
            // because a view that is not finishing keeps the same cells.
            StopListeningForBluetoothEvents();
            if (viewFinishing)
            {
                foreach (var inspection in AllInspections())
                {
                    UnhookConditionChangedForInspection(inspection);
                }
            }
        }

        public int CurrentAxleIndex
        {
            get => currentAxleIndex;
            set => SetProperty(ref currentAxleIndex, value);
        }

        /// <summary>
        /// True only when every cell on both sides has a valid pressure and a valid tread depth;
        /// with no cells it is true. Bindings learn of changes from
        /// OnInspectionDetailPropertyChanged.
        /// </summary>
        public bool IsValidForSave =>
            AllInspections().All(inspection =>
                inspection.GetIsValidPressure() && inspection.GetIsValidTreadDepth());

        public bool IsLeftSide
        {
            get => isLeftSide;
            set => SetProperty(ref isLeftSide, value);
        }


        /// <summary>
        /// Starts true, so the first axle shown is left index 0.
        /// </summary>
        private bool isLeftSide = true;

        /// <summary>
        /// Navigation runs as a ring: with 3 axles the next order is L0, L1, L2, R2, R1, R0 and
        /// then back to L0. IsFirstPosition marks L0 and IsLastPosition marks R0.
        /// </summary>
        public bool IsFirstPosition => IsLeftSide && CurrentAxleIndex == 0; //position on left side of vehicle panel
        public bool IsLastPosition => !IsLeftSide && CurrentAxleIndex == 0; //position on right side of vehicle panel


        public AxleHolder CurrentAxle
        {
            get => currentAxle;
            set
            {
                SetProperty(ref currentAxle, value);
                // Also raises AxleNumber so bindings that derive an axle number from CurrentAxle
                // refresh together with it.
                this.RaisePropertyChanged("AxleNumber");
            }
        }

        /// <summary>
        /// Null until a current cell has been chosen.
        /// </summary>
        public override string CurrentPosition => CurrentInspectionDetail?.MountingPositionLabel;

        public InspectionDetailCellViewModel CurrentInspectionDetail
        {
            get => currentInspectionDetail;
            set
            {
                // The cell losing current status has its condition applied to its wheel on the
                // layout, because focused or current cells skip that in
                // OnInspectionDetailPropertyChanged.
                if (currentInspectionDetail != null)
                {
                    currentInspectionDetail.IsCurrentInspection = false;
                    ApplyConditionOrResetWheelPosition(currentInspectionDetail);
                }

                SetProperty(ref currentInspectionDetail, value);
                // The setter dereferences the new value, so callers must pass a cell, not null.
                currentInspectionDetail.IsCurrentInspection = true;
                VehicleLayoutViewModel.SetWheelPositionToFocused(
                    currentInspectionDetail.MountingPosition.MountingPositionCode);
                // Delegates are assigned rather than added, so selecting the same cell again does
                // not stack handlers.
                value.MoveCursorToPreviousInput = RequestMoveCursorToPreviousInput;
                value.MoveCursorToNextInput = RequestMoveCursorToNextInput;
            }
        }

        public void SetFocusOnLastAvailableInput()
        {
            // Searches backward from the NextAxle end for the last input still open on the current
            // axle; nothing is focused when none is open.
            var nextPosition = currentAxle.PreviousAvailableInputPosition(WheelPositionInputPosition.NextAxle);
            if (nextPosition != null)
            {
                SetFocusOnInputForCurrentAxle(nextPosition);
            }
        }

        public void SetFocusOnFirstAvailableInput()
        {
            // Searches forward from the PreviousAxle start for the first open input on the current
            // axle.
            var nextPosition = currentAxle.NextAvailableInputPosition(WheelPositionInputPosition.PreviousAxle);

            if (nextPosition != null)
            {
                SetFocusOnInputForCurrentAxle(nextPosition);
            }
        }

        public void LoadPreviousAxlesItems()
        {
            // GetPreviousAxleIndex may flip IsLeftSide, so it runs before the side is read in
            // SetItemsForAxle; the true flag makes the first cell of the new axle current.
            CurrentAxleIndex = GetPreviousAxleIndex();
            SetItemsForAxle(CurrentAxleIndex, true);
        }

        public void LoadNextAxlesItems()
        {
            // GetNextAxleIndex may flip IsLeftSide; by default the last cell of the new axle
            // becomes current.
            CurrentAxleIndex = GetNextAxleIndex();
            SetItemsForAxle(CurrentAxleIndex);
        }

        public void LoadCurrentAxlesItems()
        {
            SetItemsForAxle(CurrentAxleIndex);
        }

        public void ListenForBluetoothEvents()
        {
            // Turns on all probe event streams, then routes pressure, tread depth and next-axle
            // messages to this view model.
            BluetoothConnectionViewModel.SubscribeToAllBluetoothEvents();
            BluetoothConnectionViewModel.PressureReceived += OnBluetoothPressureReceived;
            BluetoothConnectionViewModel.TreadDepthReceived += OnBluetoothTreadDepthReceived;
            BluetoothConnectionViewModel.NextMessageReceived += OnBluetoothNextMessageReceived;
        }

        public void StopListeningForBluetoothEvents()
        {
            BluetoothConnectionViewModel.UnsubscribeFromAllBluetoothEvents();
            BluetoothConnectionViewModel.PressureReceived -= OnBluetoothPressureReceived;
            BluetoothConnectionViewModel.TreadDepthReceived -= OnBluetoothTreadDepthReceived;
            BluetoothConnectionViewModel.NextMessageReceived -= OnBluetoothNextMessageReceived;
        }

        public override void ToggleVehicleLayoutRotation()
        {
            // Switches between portrait and a landscape orientation; the landscape side comes from
            // the side the current axle is on.
            VehicleLayoutViewModel.LayoutDisplayOrientation =
                VehicleLayoutViewModel.LayoutDisplayOrientation == VehicleLayoutDisplayOrientation.Portrait
                    ? GetCurrentHorizontalDisplayVehicleOrientation()
                    : VehicleLayoutDisplayOrientation.Portrait;
        }

        public override void ClearInputFocuses()
        {
            // Clears both focus flags on every cell. Each change also triggers
            // OnInspectionDetailPropertyChanged, which applies conditions to cells that lost
            // focus.
            foreach (var inspection in AllInspections())
            {
                inspection.IsFocusedPressure = false;
                inspection.IsFocusedTreadDepth = false;
            }
        }

        public override void SetSelectedMountingPosition(string mountingPositionCode)
        {
            // Resolves the tapped wheel by its mounting position code and loads that wheel's axle
            // and side.
            var inspectionDetail = InspectionDetailFor(mountingPositionCode);
            // A center cell shared by both lists is found in LeftAxleItems first, so it counts as
            // left.
            IsLeftSide = IsLeftSideInspectionDetail(inspectionDetail);
            CurrentAxleIndex = GetIndexForCurrentSide(inspectionDetail);
            SetItemsForAxle(CurrentAxleIndex);
            // Runs after SetItemsForAxle, which had already made the axle's last cell current, so
            // the tapped wheel takes over as current.
            CurrentInspectionDetail = inspectionDetail;
        }

        public void HandleVehicleControlMessage(VehicleControlMessage message)
        {
            SetSelectedMountingPosition(message.MountingPositionCode);
        }

        /// <summary>
        /// Yields left holders' cells, then right holders' cells; the result is lazy and reflects
        /// the lists at the time it is enumerated.
        /// </summary>
        protected override IEnumerable<InspectionDetailCellViewModel> AllInspections()
        {
            return LeftAxleItems.Concat(RightAxleItems).SelectMany(a => a.Inspections);
        }

        /// <summary>
        /// Builds one left and one right holder for each axle result, then hooks PropertyChanged on
        /// every resulting cell.
        /// </summary>
        protected override void HandleViewModelCreationResults(IEnumerable<AxleViewModelCreationResult> results)
        {
            foreach (var result in results)
            {
                var inspectionDetailCellViewModels = result.ViewModels.ToList();
                var mountingPositions = inspectionDetailCellViewModels.Select(vm => vm.MountingPosition).ToList();
                // Left cells are reversed from the result's order, while right and center cells
                // keep it.
                var mountingPositionsInConfigurationOrderForLeftSide = inspectionDetailCellViewModels.Where(vm => vm.MountingPosition.IsLeftAxle((mountingPositions))).Reverse().ToList();
                var mountingPositionsInConfigurationOrderForRightSide = inspectionDetailCellViewModels.Where(vm => vm.MountingPosition.IsRightAxle((mountingPositions))).ToList();
                var mountingPositionsInConfigurationOrderForCenter = inspectionDetailCellViewModels.Where(vm => vm.MountingPosition.IsCenterAxle((mountingPositions))).ToList();
                // All cells of an axle share one standard, so it is taken from the first cell.
                var vehicleStandard = inspectionDetailCellViewModels.FirstOrDefault().Standard;
                // An axle with no left-side wheels, such as a single center wheel, gives its left
                // holder the center cells instead, so no holder is empty for that reason.
                LeftAxleItems.Add(AxleHolder.Create(result.VehicleLayoutAxle, vehicleStandard, (mountingPositionsInConfigurationOrderForLeftSide.Count() == 0 ?  mountingPositionsInConfigurationOrderForCenter : mountingPositionsInConfigurationOrderForLeftSide) ));
                RightAxleItems.Add(AxleHolder.Create(result.VehicleLayoutAxle, vehicleStandard, (mountingPositionsInConfigurationOrderForRightSide.Count() == 0 ? mountingPositionsInConfigurationOrderForCenter : mountingPositionsInConfigurationOrderForRightSide) ));
            }

            // Hooking happens after both lists are filled, so every cell present is subscribed.
            foreach (var inspection in AllInspections())
            {
                HookConditionChangedForInspection(inspection);
            }
        }

        protected override async Task ModifyNotes()
        {
            var dialogResult = await GetModifyNotesPrompt();

            // Vehicle edits the inspection-wide comment; the tire options hand off to that tire's
            // own notes command; Cancel does nothing.
            if (dialogResult.Response == DialogResponse.Vehicle)
            {
                var input = await UserDialogs.ShowInputDialogAsync(resourceLoader.GetString("Notes"),
                    selectedInspection.Comment, resourceLoader.GetString("Save"), resourceLoader.GetString("Cancel"),
                    MAXIMUM_NOTE_LENGTH);

                // The comment is only replaced on Confirm, so cancelling keeps the old text.
                if (input.Response == DialogResponse.Confirm)
                {
                    selectedInspection.Comment = input.Input;
                }
            }
            else if (dialogResult.Response == DialogResponse.OuterTire)
            {
                await CurrentAxle.OuterTire.ModifyNotesCommand.ExecuteAsync(null);
            }
            else if (dialogResult.Response == DialogResponse.InnerTire)
            {
                await CurrentAxle.InnerTire.ModifyNotesCommand.ExecuteAsync(null);
            }
        }

        protected override async Task TakePerformanceTrackingOdometerReading()
        {
            await performanceTrackingHandler.TakePerformanceTrackingOdometerReading();
            // Re-read after the odometer reading, since the handler owns the save logic that
            // reflects the tracking state.
            saveLogic = performanceTrackingHandler.GetYardCheckSaveLogic();
        }

        protected async Task CheckForPerformanceTracking()
        {
            await performanceTrackingHandler.CheckForPerformanceTracking();
            // Same reassignment as after the odometer reading, done here during Initialize.
            saveLogic = performanceTrackingHandler.GetYardCheckSaveLogic();
        }

        protected override async Task TakePhoto()
        {
            // Dismisses the keyboard before any dialog or camera opens.
            OnRequestKeyboardDismissalRequested();
            // A dual axle asks which tire to photograph; a single-wheel axle goes straight to the
            // outer tire's camera.
            if (CurrentAxle.InnerTire != null)
            {
                var dialogResult = await PresentDialogToDetermineWhichMountingPositionToPhotograph();
                if (dialogResult.Response == DialogResponse.InnerTire)
                {
                    await CurrentAxle.InnerTire.LaunchCameraCommand.ExecuteAsync();
                }
                else if (dialogResult.Response == DialogResponse.OuterTire)
                {
                    await CurrentAxle.OuterTire.LaunchCameraCommand.ExecuteAsync();
                }
            }
            else
            {
                await CurrentAxle.OuterTire.LaunchCameraCommand.ExecuteAsync();
            }
        }

        protected override async Task SaveInspection()
        {
            // The screen closes only on success; a failed save leaves it open with all entries
            // intact.
            var success = await saveLogic.SaveInspection();
            if (success)
            {
                await navigationService.Close(this, new YardCheckInspectionResult()
                {
                    IsNewInspectionCompleted = isNewInspection
                });
            }
        }

        protected override async Task GoBack()
        {
            // Read once so the same value picks the message and also takes part in
            // InspectionHasChanged.
            var performanceTrackingHasChanged = PerformanceTrackingHasChanged;
            // A confirmation is shown only when a cell is dirty or a tracked odometer reading was
            // taken; otherwise the screen closes straight away.
            if (InspectionHasChanged)
            {
                var dictionary = new Dictionary<DialogResponse, string>();
                dictionary.Add(DialogResponse.Cancel, resourceLoader.GetString("Cancel"));
                dictionary.Add(DialogResponse.Confirm, resourceLoader.GetString("Confirm"));
                var message = !performanceTrackingHasChanged
                    ? resourceLoader.GetString("ConfirmCancelInspectionMessage")
                    : resourceLoader.GetString("ConfirmCancelPerformanceTrackingInspectionMessage");
                var isOkToGoBack = await dialogManager.ShowMessageAsync(message, resourceLoader.GetString("CancelInspectionMessage"),
                    DialogButton.ConfirmCancel, dictionary);
                if (isOkToGoBack.Response == DialogResponse.Confirm)
                {
                    await navigationService.Close(this);
                }
            }
            else
            {
                await navigationService.Close(this);
            }
        }

        protected override VehicleLayoutDisplayOrientation GetCurrentHorizontalDisplayVehicleOrientation()
        {
            // LandscapeRight when the current holder is found in RightAxleItems, otherwise
            // LandscapeLeft.
            if (RightAxleItems.Contains(CurrentAxle))
            {
                return VehicleLayoutDisplayOrientation.LandscapeRight;
            }

            return VehicleLayoutDisplayOrientation.LandscapeLeft;
        }

        public void ApplyPressureReadingToAvailableWheelPositionOnAxle(double incomingPressureValue)
        {
            // On a complete axle the reading is not stored here; it only peeks at the next axle in
            // ring order and, if that axle lacks an outer or inner pressure, asks the view to move
            // forward with the reading in the args.
            if (currentAxle.AreAxleTreadDepthsAndPressuresComplete())
            {
                // Peeks only: the index is not changed and the side is restored.
                var nextAxle = IncrementAxleForAutoAdvancement();
                // If the next axle is incomplete go to it, otherwise do nothing
                if (!nextAxle.IsOuterPressureDone() || !nextAxle.IsInnerPressureDone())
                {
                    platformService.PlaySound("bluetooth-next-axle.wav");
                    RequestAnimateAxleForward(this, new PressureAppliedToNextAxleEventArgs(incomingPressureValue));
                }
            }
            else if (currentAxle.OuterTire.NeedsPressure())
            {
                // Fill order on a dual axle with nothing entered: the first reading goes to the
                // outer tire and focus moves to the inner; the second goes to the inner and focus
                // moves to the first missing tread depth.
                currentAxle.OuterTire.Pressure = incomingPressureValue;
                PlayProbeFeedbackSound(currentAxle.OuterTire.PressureCondition);
                if (!CurrentAxle.IsInnerPressureDone())
                {
                    CurrentInspectionDetail = CurrentAxle.InnerTire;
                }
            }
            else if (currentAxle.InnerTire?.NeedsPressure() ?? false)
            {
                // When the axle is incomplete but both pressures are already present, the reading
                // is dropped.
                currentAxle.InnerTire.Pressure = incomingPressureValue;
                PlayProbeFeedbackSound(currentAxle.InnerTire.PressureCondition);
                if (!CurrentAxle.IsOuterTreadDepthDone())
                {
                    CurrentInspectionDetail = CurrentAxle.OuterTire;
                }
                else if (!CurrentAxle.IsInnerTreadDepthDone())
                {
                    CurrentInspectionDetail = CurrentAxle.InnerTire;
                }
            }
        }

        public void ApplyTreadDepthReadingToAvailableWheelPositionOnAxle(double incomingTreadDepthValue)
        {
            // Same peek-and-animate rule as for pressure, but the next axle is checked for missing
            // tread depths.
            if (currentAxle.AreAxleTreadDepthsAndPressuresComplete())
            {
                var nextAxle = IncrementAxleForAutoAdvancement();
                // If the next axle is incomplete go to it, otherwise do nothing
                if (!nextAxle.IsOuterTreadDepthDone() || !nextAxle.IsInnerTreadDepthDone())
                {
                    platformService.PlaySound("bluetooth-next-axle.wav");
                    RequestAnimateAxleForward(this, new TreadDepthAppliedToNextAxleEventArgs(incomingTreadDepthValue));
                }
            }
            else if (!currentAxle.OuterTire.TreadDepth.HasValue)
            {
                // Outer tread depth fills first; then focus moves to the inner tire if its tread
                // depth is missing.
                currentAxle.OuterTire.TreadDepth = incomingTreadDepthValue;
                PlayProbeFeedbackSound(currentAxle.OuterTire.TreadDepthCondition);
                if (!CurrentAxle.IsInnerTreadDepthDone())
                {
                    CurrentInspectionDetail = CurrentAxle.InnerTire;
                }
            }
            else if (currentAxle.InnerTire != null)
            {
                // On a single-wheel axle whose outer tread depth is set but which is not complete,
                // the reading is dropped.
                if (!currentAxle.InnerTire.TreadDepth.HasValue)
                {
                    // After the inner tread depth, focus moves to a missing outer pressure first,
                    // then to a missing inner pressure.
                    currentAxle.InnerTire.TreadDepth = incomingTreadDepthValue;
                    PlayProbeFeedbackSound(currentAxle.InnerTire.TreadDepthCondition);
                    if (!CurrentAxle.IsOuterPressureDone())
                    {
                        CurrentInspectionDetail = CurrentAxle.OuterTire;
                    }
                    else if (!CurrentAxle.IsInnerPressureDone())
                    {
                        CurrentInspectionDetail = CurrentAxle.InnerTire;
                    }
                }
            }
        }

        protected void OnBluetoothTreadDepthReceived(object sender, double incomingProbeValue)
        {
            // Readings that arrive before any axle is loaded are ignored.
            if (currentAxle == null)
            {
                return;
            }

            // Tread depth is passed through the format service before use; pressure readings are
            // not.
            incomingProbeValue = treadDepthFormatService.GetFormattedTreadDepth(incomingProbeValue).Value;

            // A focused tread-depth field takes the reading directly; otherwise it is auto-filled
            // only when the inspection group needs a pull point check.
            var firstInspectionFocusedOnTreadDepth = currentAxle.Inspections.FirstOrDefault(i => i.IsFocusedTreadDepth);
            if (firstInspectionFocusedOnTreadDepth != null)
            {
                firstInspectionFocusedOnTreadDepth.TreadDepth = incomingProbeValue;
                PlayProbeFeedbackSound(firstInspectionFocusedOnTreadDepth.TreadDepthCondition);
            }
            else if (selectedInspectionGroup.PullPointCheckNeeded)
            {
                // Auto-fill fills the next empty tread-depth field or may request moving to the
                // next axle.
                ApplyTreadDepthReadingToAvailableWheelPositionOnAxle(incomingProbeValue);
            }

            DismissKeyboardIfAFieldHasFocus();
        }

        private void OnBluetoothPressureReceived(object sender, double incomingProbeValue)
        {
            if (currentAxle == null)
            {
                return;
            }

            // Same routing as for tread depth: a focused pressure field first, else auto-fill when
            // the group needs a pressure check.
            var firstInspectionFocusedOnPressure = currentAxle.Inspections.FirstOrDefault(i => i.IsFocusedPressure);
            if (firstInspectionFocusedOnPressure != null)
            {
                firstInspectionFocusedOnPressure.Pressure = incomingProbeValue;
                PlayProbeFeedbackSound(firstInspectionFocusedOnPressure.PressureCondition);
            }
            else if (selectedInspectionGroup.PressureCheckNeeded)
            {
                ApplyPressureReadingToAvailableWheelPositionOnAxle(incomingProbeValue);
            }

            DismissKeyboardIfAFieldHasFocus();
        }

        private void PlayProbeFeedbackSound(InspectionCondition resultingCondition)
        {
            // On dual axles the inner and outer tires are compared after each reading, choosing
            // the tread-depth or pressure check to match the reading.
            if (currentAxle.InnerTire != null)
            {
                // An exact type comparison, so any condition whose runtime type is not
                // TreadDepthCondition goes to the pressure comparison.
                if (resultingCondition.GetType() == typeof(TreadDepthCondition))
                {
                    CheckTreadDepthMismatch(currentAxle.InnerTire, currentAxle.OuterTire);
                }

                else
                {
                    CheckPressureMismatch(currentAxle.InnerTire, currentAxle.OuterTire);
                }
            }

            // Any critical condition gives the bad sound; zero gives the good sound.
            var sound = resultingCondition.CriticalConditionCount > 0 ? "bluetooth-bad.wav" : "bluetooth-good.wav";
            platformService.PlaySound(sound);
        }

        private void OnBluetoothNextMessageReceived(object sender, EventArgs e)
        {
            // A next message from the probe always requests a forward move, whether or not the
            // current axle is complete.
            RequestAnimateAxleForward(this, EventArgs.Empty);
            platformService.PlaySound("bluetooth-next-axle.wav");
        }

        /// <summary>
        /// The default path; the current cell becomes the axle's last cell.
        /// </summary>
        private void SetItemsForAxle(int newIndex)
        {
            SetItemsForAxle(newIndex, false);
        }
        
        private void SetItemsForAxle(int newIndex, bool isNavigatingBack)
        {
            // Cleared first so that, if loading fails, only the fallback cells are shown.
            DisplayedInspections.Clear();
            try
            {
                // An index that is out of range for the chosen side throws and lands in the
                // fallback below.
                var newAxle = IsLeftSide ? LeftAxleItems[newIndex] : RightAxleItems[newIndex];
                CurrentAxle = newAxle;
                // For example, a standard pressure of 100 and a minimum of 90 gives "100/90"; when
                // no pressure info is found the text becomes "100/".
                PressureValue = FormatPressureAndMinPsi(newAxle);
                // Null when the standard has no pull point, so the pull point field is left empty.
                PullPointValue = newAxle.Standard.Pullpoint.HasValue ? newAxle.Standard.Pullpoint.Value.ToString() : null;
                DisplayedInspections.AddRange(newAxle.Inspections);
                ClearAndRedrawVehicleLayout();
            }
            catch (Exception)
            {
                // Fallback: resets to left index 0 and shows the cells of the first left holder
                // that has any.
                var firstLeftAxleWithInspections = LeftAxleItems.FirstOrDefault(d => d.Inspections.Any());
                if (firstLeftAxleWithInspections != null)
                {
                    CurrentAxleIndex = 0;
                    IsLeftSide = true;
                    DisplayedInspections.AddRange(firstLeftAxleWithInspections.Inspections);
                }
            }
            // Both steps run on success and on fallback, so the current cell and the highlighted
            // axle follow CurrentAxle.
            UpdateCurrentInspectionDetailForCurrentAxle(isNavigatingBack);
            VehicleLayoutViewModel.SetCurrentSelectedAxle(CurrentAxle.Axle.AxleNumber);
        }

        /// <summary>
        /// Maps the focused cell and field to an input position; any focused cell other than the
        /// outer tire counts as the inner one.
        /// </summary>
        private WheelPositionInputPosition GetCurrentWheelPositionInputPosition()
        {
            // Assumes a cell is focused; both cursor-move callers return early when none is.
            var inspectionCellFocused = currentAxle.Inspections.FirstOrDefault(i =>
                i.IsFocusedPressure || i.IsFocusedTreadDepth);
            if (inspectionCellFocused == currentAxle.OuterTire)
            {
                return inspectionCellFocused.IsFocusedTreadDepth
                    ? WheelPositionInputPosition.OuterTreadDepth
                    : WheelPositionInputPosition.OuterPressure;
            }

            return inspectionCellFocused.IsFocusedTreadDepth
                ? WheelPositionInputPosition.InnerTreadDepth
                : WheelPositionInputPosition.InnerPressure;
        }

        /// <summary>
        /// Called through the delegate that the CurrentInspectionDetail setter installs on each
        /// selected cell.
        /// </summary>
        private void RequestMoveCursorToNextInput(object sender, EventArgs e)
        {
            var inspectionCellFocused = currentAxle.Inspections.FirstOrDefault(i =>
                i.IsFocusedPressure || i.IsFocusedTreadDepth);

            if (inspectionCellFocused == null)
            {
                return;
            }

            // The NextAxle result means no open input remains after the focused one on this axle.
            var nextPosition = currentAxle.NextAvailableInputPosition(GetCurrentWheelPositionInputPosition());
            // Instead of focusing here, the view is asked to move forward, and the args tell it to
            // focus the first open input on arrival.
            if (nextPosition == WheelPositionInputPosition.NextAxle)
            {
                RequestAnimateAxleForward(this, new SetFocusOnFirstAvailableInputEventArgs());
            }
            else
            {
                SetFocusOnInputForCurrentAxle(nextPosition);
            }
        }

        private void RequestMoveCursorToPreviousInput(object sender, EventArgs e)
        {
            var inspectionCellFocused = currentAxle.Inspections.FirstOrDefault(i =>
                i.IsFocusedPressure || i.IsFocusedTreadDepth);

            if (inspectionCellFocused == null)
            {
                return;
            }

            // PreviousAxle means nothing open remains before the focused input, so the view is
            // asked to go back and focus the last open input there.
            var nextPosition = currentAxle.PreviousAvailableInputPosition(GetCurrentWheelPositionInputPosition());
            if (nextPosition == WheelPositionInputPosition.PreviousAxle)
            {
                RequestAnimateAxleBackward(this, new SetFocusOnLastAvailableInputEventArgs());
            }
            else
            {
                SetFocusOnInputForCurrentAxle(nextPosition);
            }
        }

        /// <summary>
        /// Null does nothing, and so do the NextAxle and PreviousAxle values, which no case
        /// matches; focus is raised only when the cell has a handler attached.
        /// </summary>
        private void SetFocusOnInputForCurrentAxle(WheelPositionInputPosition? nextPosition)
        {
            if (nextPosition.HasValue)
            {
                switch (nextPosition)
                {
                    case WheelPositionInputPosition.OuterPressure:
                        currentAxle.OuterTire.SetFocusOnPressure?.Invoke(this, EventArgs.Empty);
                        break;
                    case WheelPositionInputPosition.InnerPressure:
                        currentAxle.InnerTire.SetFocusOnPressure?.Invoke(this, EventArgs.Empty);
                        break;
                    case WheelPositionInputPosition.OuterTreadDepth:
                        currentAxle.OuterTire.SetFocusOnTreadDepth?.Invoke(this,
                            EventArgs.Empty);
                        break;
                    case WheelPositionInputPosition.InnerTreadDepth:
                        currentAxle.InnerTire.SetFocusOnTreadDepth?.Invoke(this, EventArgs.Empty);
                        break;
                }
            }
        }

        private int GetPreviousAxleIndex()
        {
            // Walks the ring backward: L0 crosses to the right side at the same index, and the
            // last right index crosses back to the left side.
            if (IsLeftSide)
            {
                if (IsFirstPosition)
                {
                    IsLeftSide = false;
                    return CurrentAxleIndex;
                }

                return CurrentAxleIndex - 1;
            }

            // With 3 axles, R2 goes back to L2; other right-side indices go back by counting up,
            // for example R0 to R1.
            if (CurrentAxleIndex == RightAxleItems.Count - 1)
            {
                IsLeftSide = true;
                return CurrentAxleIndex;
            }

            return CurrentAxleIndex + 1;
        }

        private int GetNextAxleIndex()
        {
            // Walks the ring forward: the last left index crosses to the right side at the same
            // index, and R0 wraps to L0.
            if (IsLeftSide)
            {
                if (CurrentAxleIndex == LeftAxleItems.Count - 1)
                {
                    IsLeftSide = false;
                    return CurrentAxleIndex;
                }

                return CurrentAxleIndex + 1;
            }

            // IsLastPosition means right side at index 0, the end of the ring.
            if (IsLastPosition)
            {
                IsLeftSide = true;
                return CurrentAxleIndex;
            }

            return CurrentAxleIndex - 1;
        }

        /// <summary>
        /// Reads the next holder in ring order without moving to it.
        /// </summary>
        private AxleHolder IncrementAxleForAutoAdvancement()
        {
            // GetNextAxleIndex can flip IsLeftSide, so the side is saved here and restored below;
            // with 3 axles on L2 this returns RightAxleItems[2] and stays on the left.
            var currentSide = IsLeftSide;
            var nextIndex = GetNextAxleIndex();
            var nextAxle = IsLeftSide ? LeftAxleItems[nextIndex] : RightAxleItems[nextIndex];
            IsLeftSide = currentSide;
            return nextAxle;
        }

        /// <summary>
        /// Dismisses the keyboard only while a field on the current axle is focused, so that a
        /// probe reading is not followed by stale typing.
        /// </summary>
        private void DismissKeyboardIfAFieldHasFocus()
        {
            var inspectionCellFocused = currentAxle.Inspections.FirstOrDefault(i =>
                i.IsFocusedPressure || i.IsFocusedTreadDepth);
            if (inspectionCellFocused != null)
            {
                OnRequestKeyboardDismissalRequested();
            }
        }

        /// <summary>
        /// Only called for dual axles, where InnerTire is set.
        /// </summary>
        private async Task<DialogResult> PresentDialogToDetermineWhichMountingPositionToPhotograph()
        {
            var dictionary = new Dictionary<DialogResponse, string>()
            {
                {DialogResponse.InnerTire, CurrentAxle.InnerTire.MountingPositionLabel},
                {DialogResponse.OuterTire, CurrentAxle.OuterTire.MountingPositionLabel},
                {DialogResponse.Cancel, resourceLoader.GetString("Cancel")}
            };
            var result =
                await UserDialogs.ShowMessageAsync(resourceLoader.GetString("SelectPhotoAddEdit"), null, DialogButton.DualWheelAxisTireSelection,
                    dictionary); 
            return result;
        }

        /// <summary>
        /// Offers Vehicle, inner, outer and Cancel on dual axles, and only Vehicle, outer and
        /// Cancel on single-wheel axles.
        /// </summary>
        private async Task<DialogResult> GetModifyNotesPrompt()
        {
            // Null tire labels are replaced so the dialog never receives a null label.
            if (CurrentAxle.InnerTire != null)
            {
                var dictionary = new Dictionary<DialogResponse, string>()
                {
                    {DialogResponse.Vehicle, resourceLoader.GetString("Vehicle")},
                    {DialogResponse.InnerTire, CurrentAxle.InnerTire.MountingPositionLabel ?? ""},
                    {DialogResponse.OuterTire, CurrentAxle.OuterTire.MountingPositionLabel ?? ""},
                    {DialogResponse.Cancel, resourceLoader.GetString("Cancel")}
                };
                var result = await UserDialogs.ShowMessageAsync(resourceLoader.GetString("SelectVehicleOrWheelPosition"), null,
                    DialogButton.DualWheelAxisTireSelectionWithVehicle, dictionary);
                return result;
            }

            var dictionaryForVehicleAndOuterOption = new Dictionary<DialogResponse, string>()
            {
                {DialogResponse.Vehicle, resourceLoader.GetString("Vehicle")},
                {DialogResponse.OuterTire, CurrentAxle.OuterTire.MountingPositionLabel ?? ""},
                {DialogResponse.Cancel, resourceLoader.GetString("Cancel")}
            };
            var threeOptionVehicleAndOuterResult = await UserDialogs.ShowMessageAsync(resourceLoader.GetString("SelectVehicleOrWheelPosition"), null,
                DialogButton.SingleWheelWithTireSelection, dictionaryForVehicleAndOuterOption);

            return threeOptionVehicleAndOuterResult;
        }

        /// <summary>
        /// Going back makes the first cell current; any other move makes the last cell current.
        /// </summary>
        private void UpdateCurrentInspectionDetailForCurrentAxle(bool isNavigatingBack)
        {
            CurrentInspectionDetail = isNavigatingBack
                ? CurrentAxle.Inspections.FirstOrDefault()
                : CurrentAxle.Inspections.LastOrDefault();
        }

        /// <summary>
        /// True when any cell is dirty or a tracked odometer reading was taken.
        /// </summary>
        private bool InspectionHasChanged => InspectionDetailHasChanged || PerformanceTrackingHasChanged;

        private bool InspectionDetailHasChanged => AllInspections().Any(detail => detail.IsDirty);

        /// <summary>
        /// An odometer reading counts only while the user may access performance tracking.
        /// </summary>
        private bool PerformanceTrackingHasChanged => CanAccessPerformanceTracking && HasPerformanceTrackingOdometerReading;

        private void OnInspectionDetailPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var inspectionDetailCellViewModel = sender as InspectionDetailCellViewModel;

            // Focus changes are run on the main thread: gaining focus makes a cell current, and
            // losing focus applies the condition of a cell that is not current.
            if ((e.PropertyName == "IsFocusedPressure") || (e.PropertyName == "IsFocusedTreadDepth"))
            {
                if (sender is InspectionDetailCellViewModel inspectionDetail)
                {
                    // The true argument is passed through to InvokeOnMainThread.
                    InvokeOnMainThread(() =>
                    {
                        if (inspectionDetail.IsFocusedPressure || inspectionDetail.IsFocusedTreadDepth)
                        {
                            CurrentInspectionDetail = inspectionDetail;
                        }
                        else
                        {
                            // The current cell keeps its focused look; its condition is applied
                            // when another cell replaces it.
                            if (inspectionDetail != CurrentInspectionDetail)
                            {
                                ApplyConditionOrResetWheelPosition(inspectionDetail);
                            }
                        }
                    }, true);
                }
            }
            else if ((e.PropertyName == "Damage") || (e.PropertyName == "PressureCondition") ||
                     (e.PropertyName == "TreadDepthCondition"))
            {
                // Condition or damage changes redraw the wheel only for cells that are neither
                // current nor focused.
                if (sender is InspectionDetailCellViewModel inspectionDetail)
                {
                    // This early return also skips the IsValidForSave notification at the end.
                    if (inspectionDetail == CurrentInspectionDetail || inspectionDetail.IsFocusedPressure ||
                        inspectionDetail.IsFocusedTreadDepth)
                    {
                        return;
                    }

                    InvokeOnMainThread(() =>
                    {
                        ApplyConditionOrResetWheelPosition(inspectionDetail);
                    }, true);
                }
            }
            else if (inspectionDetailCellViewModel.DualPosition != null && e.PropertyName == "Pressure")
            {
                // A pressure change on a cell that has a dual partner runs the mismatch check
                // between the pair.
                CheckPressureMismatch((InspectionDetailCellViewModel) sender, inspectionDetailCellViewModel.DualPosition);
            }
            else if (inspectionDetailCellViewModel.DualPosition != null && e.PropertyName == "TreadDepth")
            {
                // The same pairing check for tread depth.
                CheckTreadDepthMismatch((InspectionDetailCellViewModel) sender, inspectionDetailCellViewModel.DualPosition);
            }

            // Raised after every other handled change, since a pressure or tread-depth edit can
            // change validity.
            this.RaisePropertyChanged("IsValidForSave");
        }

        /// <summary>
        /// Side is decided by whether any left holder contains the cell.
        /// </summary>
        private bool IsLeftSideInspectionDetail(InspectionDetailCellViewModel inspectionDetail)
        {
            return LeftAxleItems.Any(holder =>
                holder.Inspections.Contains(inspectionDetail));
        }

        /// <summary>
        /// FindIndex returns -1 when the cell is not on the chosen side.
        /// </summary>
        private int GetIndexForCurrentSide(InspectionDetailCellViewModel inspectionDetail)
        {
            return IsLeftSide
                ? LeftAxleItems.FindIndex(axle => axle.Inspections.Contains(inspectionDetail))
                : RightAxleItems.FindIndex(axle => axle.Inspections.Contains(inspectionDetail));
        }

        /// <summary>
        /// Pairs with HookConditionChangedForInspection; ViewDestroy calls it for every cell when
        /// finishing.
        /// </summary>
        private void UnhookConditionChangedForInspection(InspectionDetailCellViewModel detail)
        {
            detail.PropertyChanged -= OnInspectionDetailPropertyChanged;
        }

        /// <summary>
        /// Updates the layout only when its orientation differs from the current axle's side, so
        /// moving along one side causes no redraw.
        /// </summary>
        private void ClearAndRedrawVehicleLayout()
        {
            InvokeOnMainThread(() =>
            {
                var correctDisplayOrientation = GetCurrentHorizontalDisplayVehicleOrientation();
                
                // Portrait differs from both landscape values, so a portrait layout is also
                // switched to landscape here.
                if (VehicleLayoutViewModel.LayoutDisplayOrientation != correctDisplayOrientation)
                {
                    VehicleLayoutViewModel.LayoutDisplayOrientation = correctDisplayOrientation;
                    OnClearAndRedawLayoutImageEventRequested();
                }
            }, true);
        }

        /// <summary>
        /// Subscribes the cell to OnInspectionDetailPropertyChanged; called once per cell yielded
        /// by AllInspections in HandleViewModelCreationResults.
        /// </summary>
        private void HookConditionChangedForInspection(InspectionDetailCellViewModel detail)
        {
            detail.PropertyChanged += OnInspectionDetailPropertyChanged;
        }

        /// <summary>
        /// First cell whose mounting position code matches, or null when none matches.
        /// </summary>
        private InspectionDetailCellViewModel InspectionDetailFor(string mountingPositionCode)
        {
            return AllInspections().FirstOrDefault(i =>
                i.MountingPosition.MountingPositionCode == mountingPositionCode);
        }

        protected string FormatPressureAndMinPsi(AxleHolder holder)
        {
            // Combines the base defaults with the holder's standard to find the minimum pressure;
            // the result may be null.
            var pressureInfo = new PressureInfoFactory().Get(defaults, holder.Standard);
            return $"{holder.Standard.Pressure}/{pressureInfo?.MinPSI}";
        }

        private async Task AugmentWithTirematicsPressures()
        {
            // Only Tirematics-equipped vehicles are handled; others keep their existing pressures.
            if (Vehicle.IsTirematicsEquipped)
            {
                var tirematicsDownloader = new TirematicsDownloader(
                    tirematicsService,
                    analyticsService,
                    dialogManager,
                    vehicleService,
                    platformService,
                    resourceLoader,
                    Vehicle,
                    Module.YardCheck);
                // Sensor data is downloaded first, so the per-cell mapping lookups below can read
                // it.
                await tirematicsDownloader.DownloadTirematicsSensorData();
                // Looks up all cells at the same time and completes when every lookup has
                // finished.
                await Task.WhenAll(AllInspections().Select(x => SetTirematicsPressureOnInspection(x)));
            }
        }

        private async Task SetTirematicsPressureOnInspection(InspectionDetailCellViewModel inspection)
        {
            var tirematicsMapping = await
                tirematicsService.GetTirematicsSensorPositionMappingByVehicleAndMountingPosition(Vehicle.Id,
                    inspection.MountingPosition.MountingPositionCode);
            // A mapping that fails the checks leaves the cell's pressure unchanged.
            if (IsValidPressureFromTirematics(inspection, tirematicsMapping))
            {
                // Sensor pressure arrives in bar and is converted to the current user's pressure
                // unit before it is applied.
                var convertedPressure =
                    pressureUnitConverterService.ConvertFromBar(tirematicsMapping.Pressure,
                        (PressureUnit) accountService.CurrentUser.PressureUnit);
                inspection.SetTirematicsPressure(convertedPressure);
            }
        }

        /// <summary>
        /// Accepts a sensor reading only when a mapping exists, it has a timestamp, it was taken
        /// less than 24 hours before now in UTC, and it is newer than the inspection's last update.
        /// For example, a reading taken 3 hours ago, on an inspection last updated yesterday, is
        /// used; one taken 30 hours ago is not.
        /// </summary>
        private bool IsValidPressureFromTirematics(InspectionDetailCellViewModel inspection, TirematicsSensorPositionMapping tirematicsPressure)
        {
            return tirematicsPressure != null &&
                   tirematicsPressure.LastInspectionDateTime.HasValue &&
                   DateTime.UtcNow.Subtract(tirematicsPressure.LastInspectionDateTime.Value).TotalHours < 24 &&
                   tirematicsPressure.LastInspectionDateTime.Value > selectedInspection.LastUpdatedDateTime;
        }
    }
}
