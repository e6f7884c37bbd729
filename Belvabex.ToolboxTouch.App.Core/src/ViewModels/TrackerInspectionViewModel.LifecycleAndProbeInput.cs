/*
 * Holds the inspection screen's per-tire input state: valve access, valve cap, tire temperature,
 * notes, and probe-fed pressure and tread depth. Most setters write through to
 * TrackedTireInspection, either to its fitment fields or to its last-inspection fields depending
 * on IsFitmentInspection. They then raise notifications for the values derived from them. The view
 * lifecycle controls the subscriptions: ViewCreated and ViewDestroy attach and detach all of
 * BluetoothConnectionViewModel's Bluetooth events, while ViewAppearing and ViewDisappearing add
 * and remove this screen's probe handlers and messenger subscriptions. Probe readings arrive as
 * events, fill FitmentPressure, FitmentRTD1 or FitmentRTD2, play a feedback sound and move focus
 * between the two tread depth fields. Changes to the watched input properties call
 * UpdateNavigationCapabilities.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Globalization;
using Belvabex.Common.App.Core;
using Belvabex.Common.App.Core.Messages;
using Belvabex.Common.App.Core.Utilities;
using Belvabex.Common.App.Core.ViewModels;
using Belvabex.ToolboxTouch.App.Core.Command;
using Belvabex.ToolboxTouch.App.Core.Messages;
using Belvabex.ToolboxTouch.App.Core.ViewModels.Bluetooth;
using Belvabex.ToolboxTouch.App.Core.ViewModels.NavigationArgs.Tracker;
using Belvabex.ToolboxTouch.App.Core.ViewModels.Tirematics;
using Belvabex.ToolboxTouch.Domain.Data;
using Belvabex.ToolboxTouch.Domain.Enums;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services.Formatting;
using Belvabex.ToolboxTouch.Domain.Interfaces.Platform;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services.UnitConverter;
using Belvabex.ToolboxTouch.Domain.Model;
using Belvabex.ToolboxTouch.App.Core.Utilities;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using Belvabex.Common.App.Core.ViewModels.Selection;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels
{
    public partial class TrackerInspectionViewModel : BaseViewModel, Interfaces.IMismatchInspection, Common.App.Core.ViewModels.Interfaces.IVehicleLayoutChooserViewModel, IHasValveCap, IMvxViewModel<TrackerInspectionNavigationArgs>
    {
        #region Injected Services
        readonly IBluetoothService bluetoothService;
        #endregion

        #region Fields

        bool _isSensorEnabled = true;

        private bool _inaccessibleValve;
        /// <summary>
        /// The backing field is what the getter returns. The setter also copies the value to the
        /// fitment or last-inspection field of TrackedTireInspection; when no inspection is loaded,
        /// only the local field changes.
        /// </summary>
        public bool InaccessibleValve
        {
            get
            {
                return _inaccessibleValve;
            }
            set
            {
                _inaccessibleValve = value;

                if (TrackedTireInspection != null)
                {
                    if (IsFitmentInspection)
                        TrackedTireInspection.FitmentInaccessibleValve = value;
                    else
                        TrackedTireInspection.LastInspectionInaccessibleValve = value;
                }

                // Runs after the field is stored so HandleInaccessibleValve sees the new value;
                // marking the valve inaccessible clears the TPMS pressure.
                HandleInaccessibleValve();

                // The pressure field's enabled state and its lock icon depend on valve access.
                // Raising RaiseCanExecuteChanged makes the UI re-ask IsPressureUnlockable for
                // PressureLockCommand. The InaccessibleValve notification also reaches
                // WatchForDirtyChanges.
                RaisePropertyChanged(nameof(InaccessibleValve));
                RaisePropertyChanged(nameof(IsPressureTextFieldEnabled));
                RaisePropertyChanged(nameof(PressureLockIcon));
                PressureLockCommand.RaiseCanExecuteChanged();
            }
        }


        private Domain.Enums.VehicleLayoutDisplayOrientation currentVehicleGraphicOrientation = default(Domain.Enums.VehicleLayoutDisplayOrientation);
        public Domain.Enums.VehicleLayoutDisplayOrientation CurrentVehicleGraphicOrientation
        {
            get
            {
                return currentVehicleGraphicOrientation;
            }
            set
            {
                // The layout view model is updated before SetProperty, so it receives the
                // orientation even when the value is unchanged and SetProperty raises no
                // notification.
                VehicleLayoutViewModel.LayoutDisplayOrientation = value;
                SetProperty(ref currentVehicleGraphicOrientation, value);
            }
        }

        private bool hasPressureMismatch;
        public bool HasPressureMismatch
        {
            get
            {
                return hasPressureMismatch;
            }
            set
            {
                SetProperty(ref hasPressureMismatch, value);
            }
        }

        public bool? IsCapPresent
        {
            // With no tracked inspection the cap is reported as present (true), whichever
            // inspection mode is active.
            get => IsFitmentInspection
                ? TrackedTireInspection?.FitmentIsCapPresent ?? true
                : TrackedTireInspection?.LastInspectionIsCapPresent ?? true;
            set
            {
                // The fitment field takes value.Value, while the last-inspection field takes the
                // nullable value as given.
                if (IsFitmentInspection)
                    TrackedTireInspection.FitmentIsCapPresent = value.Value;
                else
                    TrackedTireInspection.LastInspectionIsCapPresent = value;

                // Both cap flags are in the WatchForDirtyChanges list, so these notifications also
                // refresh the navigation capabilities.
                RaisePropertyChanged(nameof(IsMissingValveCap));
                RaisePropertyChanged(nameof(IsReplacedValveCap));
            }
        }

        public bool? IsReplace
        {
            // With no tracked inspection, IsReplace defaults to false.
            get => IsFitmentInspection
                ? TrackedTireInspection?.FitmentIsReplace ?? false
                : TrackedTireInspection?.LastInspectionIsReplace ?? false;
            set
            {
                if (IsFitmentInspection)
                    TrackedTireInspection.FitmentIsReplace = value.Value;
                else
                    TrackedTireInspection.LastInspectionIsReplace = value;

                RaisePropertyChanged(nameof(IsMissingValveCap));
                RaisePropertyChanged(nameof(IsReplacedValveCap));
            }
        }

        /// <summary>
        /// Reports false when ValveCapCondition is null.
        /// </summary>
        public bool IsMissingValveCap => ValveCapCondition?.HasMissingOrReplacedValveCap() ?? false;
        public bool IsReplacedValveCap => IsReplace.Value;
        public string NotesDateTime
        {
            // Picks the date shown beside the notes. For a mounted tire, a note typed in this
            // session shows the current time; otherwise the last inspection date is used, falling
            // back to the tire's creation time. Without an inspection, or for an unmounted tire,
            // the current time is used.
            get
            {
                DateTime dateTime;
                if (TrackedTireInspection != null && IsMounted)
                {
                    if (!String.IsNullOrEmpty(NotesNewNoteContent))
                        dateTime = DateTime.Now;
                    else if (TrackedTireInspection.LastInspectionDate != null)
                        dateTime = TrackedTireInspection.LastInspectionDate.Value;
                    else
                        dateTime = TrackedTireInspection.CreatedDateTime;
                }
                else
                {
                    dateTime = DateTime.Now;
                }

                // "d" is the short date pattern of the user's culture, so the same date is ordered
                // differently for different locales.
                return dateTime.ToString("d", UserCultureInfo);
            }
        }

        TireTemperature inspectionTemperature;
        public TireTemperature InspectionTemperature
        {
            get
            {
                return inspectionTemperature;
            }
            set
            {
                // The enum is also stored on TrackedTireInspection as its integer value.
                // Notifications for the Cool and Hot flags follow so their bindings update.
                SetProperty(ref inspectionTemperature, value);
                TrackedTireInspection.TireTemperature = (int)value;
                RaisePropertyChanged(nameof(IsTireTemperatureCool));
                RaisePropertyChanged(nameof(IsTireTemperatureHot));
            }
        }

        /// <summary>
        /// Cool is only reported for a tire that is mounted or was mounted during this inspection;
        /// Hot is reported regardless of mounting.
        /// </summary>
        public bool IsTireTemperatureCool => (IsMounted || TireWasMountedDuringTheCurrentInspection) && InspectionTemperature == TireTemperature.Cool;
        public bool IsTireTemperatureHot => InspectionTemperature == TireTemperature.Hot;

        public string NotesContent
        {
            get
            {
                // A note typed in this session takes precedence; otherwise the existing comment
                // from GetComment is shown.
                return String.IsNullOrEmpty(NotesNewNoteContent) ? GetComment() : NotesNewNoteContent;
            }
        }

        string notesNewNoteContent;

        protected string NotesNewNoteContent
        {
            set
            {
                // SetProperty raises NotesNewNoteContent, which WatchForDirtyChanges tracks; the
                // date and content notifications follow because both read this field.
                SetProperty(ref notesNewNoteContent, value);

                RaisePropertyChanged(nameof(HasComments));
                RaisePropertyChanged(nameof(NotesDateTime));
                RaisePropertyChanged(nameof(NotesContent));
            }
            get { return notesNewNoteContent; }
        }

        /// <summary>
        /// Reflects only the note typed in this session, not any existing comment returned by
        /// GetComment.
        /// </summary>
        public bool HasComments => !String.IsNullOrEmpty(NotesNewNoteContent);

        /// <summary>
        /// A tire counts as the spare only when its position code is exactly "SP".
        /// </summary>
        public bool IsSpareTire => CurrentPositionCode == "SP";

        bool isPressureFromTirematics;
        public bool IsPressureFromTirematics
        {
            get
            {
                return isPressureFromTirematics;
            }
            set
            {
                SetProperty(ref isPressureFromTirematics, value);
            }
        }

        double? pullPointValue;
        public double? PullPointValue
        {
            get
            {
                return pullPointValue;
            }
            set
            {
                SetProperty(ref pullPointValue, value);
            }
        }

        string pressureTypeValue;
        public string PressureTypeValue
        {
            get
            {
                return pressureTypeValue;
            }
            set
            {
                SetProperty(ref pressureTypeValue, value);
            }
        }

        CultureInfo userCultureInfo;
        public CultureInfo UserCultureInfo
        {
            get
            {
                return userCultureInfo;
            }
            set
            {
                SetProperty(ref userCultureInfo, value);
            }
        }

        #endregion

        /// <summary>
        /// Stores the injected services, creates the child view models and commands, and subscribes
        /// the view model to its own PropertyChanged.
        /// </summary>
        public TrackerInspectionViewModel(IPlatformService platformService,
                                          IInspectionService inspectionService,
                                          IResourceLoader resourceLoader,
                                          IMvxMessenger messenger,
                                          IVehicleService vehicleService,
                                          IMasterService masterService,
                                          IFleetService fleetService,
                                          IVehicleLayoutUserControlViewModel vehicleLayoutViewModel,
                                          ITrackedTireService trackedTireService,
                                          IAccountService accountService,
                                          IMvxNavigationService navigationService,
                                          IPressureFormatService pressureFormatService,
                                          ITreadDepthFormatService treadDepthFormatService,
                                          IMaintenancePolicyService maintenancePolicyService,
                                          ISelectableObjectFactory selectableObjectFactory,
                                          IBluetoothService bluetoothService,
                                          IAnalyticsService analyticsService,
                                          IDialogManager dialogManager,
                                          IUnknownTireService unknownTireService,
                                          ITireMoveService tireMoveService,
                                          IPressureUnitConverterService pressureUnitConverterService,
                                          ITreadDepthUnitConverterService treadDepthUnitConverterService,
                                          ITirematicsService tirematicsService,
                                          IMediaService mediaService)
        {
            ResourceLoader = resourceLoader;
            _vehicleService = vehicleService;
            _masterService = masterService;
            _fleetService = fleetService;
            _inspectionService = inspectionService;
            VehicleLayoutViewModel = vehicleLayoutViewModel;
            _trackedTireService = trackedTireService;
            _accountService = accountService;
            _messenger = messenger;
            _platformService = platformService;

            this.pressureFormatService = pressureFormatService;
            this.treadDepthFormatService = treadDepthFormatService;
            _maintenancePolicyService = maintenancePolicyService;
            this.selectableObjectFactory = selectableObjectFactory;
            this.dialogManager = dialogManager;
            this.unknownTireService = unknownTireService;
            this.tireMoveService = tireMoveService;
            this.navigationService = navigationService;
            this.analyticsService = analyticsService;
            this.pressureUnitConverterService = pressureUnitConverterService;
            this.treadDepthUnitConverterService = treadDepthUnitConverterService;
            this.tirematicsService = tirematicsService;
            this.mediaService = mediaService;
            // Both child view models are built here rather than injected; the bluetoothService
            // parameter is handed straight to BluetoothConnectionViewModel.
            BluetoothConnectionViewModel = new BluetoothConnectionViewModel(bluetoothService, _platformService, navigationService, ResourceLoader, analyticsService, dialogManager, _accountService, pressureUnitConverterService, treadDepthUnitConverterService);
            TirematicsSensorGeneralViewModel = new TirematicsSensorGeneralViewModel(tirematicsService, _vehicleService, _accountService, dialogManager, resourceLoader, selectableObjectFactory);

            // Guards are lambdas evaluated whenever CanExecute is asked. Navigation and save
            // depend on IsNavigationAllowed, data entry on CanInputValues, scanning on the tire
            // being known, and sensor search on both IsSensorEnabled and CanInputValues.
            GoBackCommand = new TrackerTrackedMvxAsyncCommand(DoGoBackCommand);
            MoveNextCommand = new TrackerTrackedMvxAsyncCommand(DoMoveNextCommand, () => IsNavigationAllowed);
            MovePreviousCommand = new TrackerTrackedMvxAsyncCommand(DoMovePreviousCommand, () => IsNavigationAllowed);
            SaveCommand = new TrackerTrackedMvxAsyncCommand(DoMasterSaveCommand, () => IsNavigationAllowed);

            ScanCommand = new TrackerTrackedMvxAsyncCommand(DoScanCommand, () => !IsCurrentTireUnknown);
            ClearTireIdCommand = new TrackerTrackedMvxAsyncCommand(DoClearTireIdCommand);
            SensorLockCommand = new TrackerTrackedMvxCommand(DoSensorLockCommand);
            PressureLockCommand = new TrackerTrackedMvxCommand(DoPressureLockCommand, () => IsPressureUnlockable);
            TireIdFieldTapped = new TrackerTrackedMvxAsyncCommand(DoTireIdFieldTapped, CanExecuteTapTireIdCommand);
            DemountToggleCommand = new TrackerTrackedMvxAsyncCommand(DoDemountToggleCommand);
            LaunchCameraCommand = new TrackerTrackedMvxAsyncCommand(NavigateToTrackedTireInspectionPhotoPage, () => CanInputValues);
            ModifyCommentsCommand = new TrackerTrackedMvxAsyncCommand(DoModifyComments, () => CanInputValues);
            ShowConditionsCommand = new TrackerTrackedMvxAsyncCommand(DoShowConditions, () => CanInputValues);
            SensorSearchCommand = new TrackerTrackedMvxAsyncCommand(DoSensorSearchCommand, () => IsSensorEnabled && CanInputValues);        
            MissingValveCapCommand = new TrackerTrackedMvxCommand(DoMissingValveCapCommand, () => CanInputValues);
            ValveCapReplacedCommand = new TrackerTrackedMvxCommand(DoValveCapReplacedCommand, () => CanInputValues);
            ToggleTireTemperatureCommand = new TrackerTrackedMvxCommand(DoToggleTireTemperature, () => CanInputValues);

            VehicleLayoutViewModel.TextSize = VehicleLayoutButtonTextSize.Small;

            // The culture is read once at construction; NotesDateTime formats with it.
            UserCultureInfo = _accountService.CurrentUserCultureInfo;

            // Both collections start empty, never null.
            SessionInspections = new HashSet<string>();
            SensorDatas = new List<SensorData>();

            // Subscribing to its own PropertyChanged lets any raise of a watched property name
            // call UpdateNavigationCapabilities.
            PropertyChanged += WatchForDirtyChanges;

            ConfigureValidationRules();
        }

        #region Commands
        public IMvxAsyncCommand ClearTireIdCommand { get; }
        /// <summary>
        /// new hides the base class GoBackCommand so this screen binds to its own DoGoBackCommand.
        /// </summary>
        public new IMvxAsyncCommand GoBackCommand { get; }

        public IMvxAsyncCommand MovePreviousCommand { get; }
        public IMvxAsyncCommand MoveNextCommand { get; }
        public IMvxAsyncCommand ScanCommand { get; }
        public IMvxAsyncCommand SaveCommand { get; }
        public IMvxCommand MissingValveCapCommand { get; }
        public IMvxCommand ValveCapReplacedCommand { get; }
        public IMvxCommand ToggleTireTemperatureCommand { get; }

        #endregion

        #region IViewModel Implementation

        /// <summary>
        /// Paired with ViewDestroy, so the connection view model's Bluetooth events stay attached
        /// for the whole life of the view.
        /// </summary>
        public override void ViewCreated()
        {
            base.ViewCreated();
            BluetoothConnectionViewModel.SubscribeToAllBluetoothEvents();
        }

        /// <summary>
        /// Paired with ViewDisappearing. Removing the handlers on each disappearance keeps a hidden
        /// screen from reacting to probe input. It also keeps the handlers from being added twice
        /// when the screen reappears, which would otherwise process every reading twice.
        /// </summary>
        public override void ViewAppearing()
        {
            base.ViewAppearing();

            SubscribeToBluetoothEvents();

            HookMessageHandlers();
        }

        public override void ViewDisappearing()
        {
            base.ViewDisappearing();

            UnsubscribeFromBluetoothEvents();
            UnhookMessageHandlers();
        }

        public override void ViewDestroy(bool viewFinishing = true)
        {
            base.ViewDestroy(viewFinishing);
            BluetoothConnectionViewModel.UnsubscribeFromAllBluetoothEvents();
        }
        #endregion

        public void Prepare(TrackerInspectionNavigationArgs navigationArgs)
        {
            // In the MvvmCross lifecycle Prepare runs before Initialize, so these values are ready
            // when LoadEverythingAsync runs.
            _individualVehicleId = navigationArgs.IndividualVehicleId;
            requestedMountingPositionCodeNavigationArg = navigationArgs.MountingPositionCode;
            
            // A null or empty position code means the inspection walks every wheel position
            // instead of one requested position.
            IsInspectingAllWheelPositions = String.IsNullOrEmpty(navigationArgs.MountingPositionCode);
        }

        #region Initialization
        /// <summary>
        /// Loads the vehicle, its layout, the odometer reading for today and the first position;
        /// LoadEverythingAsync reports any failure to analytics and leaves the screen open.
        /// </summary>
        public override async Task Initialize()
        {
            // The base initialization completes before the vehicle data is loaded.
            await base.Initialize();

            await LoadEverythingAsync();
        }

        #endregion

        #region Listen for dirty changes
        void WatchForDirtyChanges(object sender, PropertyChangedEventArgs e)
        {
            // Only the listed input properties call UpdateNavigationCapabilities; every other
            // property name is ignored.
            switch (e.PropertyName)
            {
                case nameof(FitmentPressure):
                case nameof(SelectedDamage):
                case nameof(FitmentRTD1):
                case nameof(FitmentRTD2):
                case nameof(TrackedTireFullName):
                case nameof(IsMissingValveCap):
                case nameof(IsReplacedValveCap):
                case nameof(IsDemount):
                case nameof(HasInspectionPhotos):
                case nameof(InaccessibleValve):
                case nameof(NotesNewNoteContent):
                case nameof(InspectionTemperature):
                    UpdateNavigationCapabilities();
                    break;
                default:
                    break;
            }
        }

        #endregion

        #region Message handling

        void UnhookMessageHandlers()
        {
            // Each token is unsubscribed, disposed and cleared. The null checks make a second
            // call, or a call before hooking, do nothing.
            if (vehicleControlToken != null)
            {
                _messenger.Unsubscribe<VehicleControlMessage>(vehicleControlToken);
                vehicleControlToken.Dispose();
                vehicleControlToken = null;
            }
            if (bluetoothLEtoken != null)
            {
                _messenger.Unsubscribe<BluetoothLEMessageReceived>(bluetoothLEtoken);
                bluetoothLEtoken.Dispose();
                bluetoothLEtoken = null;
            }
        }

        void HookMessageHandlers()
        {
            // Vehicle layout messages are delivered on the main thread because they change the
            // selected position. Bluetooth LE messages use plain Subscribe, so they run on
            // whatever thread the messenger delivers on.
            vehicleControlToken = _messenger.SubscribeOnMainThread<VehicleControlMessage>(async message =>
            {
                await MountingPositionSelectedAsync(message);
            });
            bluetoothLEtoken = _messenger.Subscribe<BluetoothLEMessageReceived>(async message =>
            {
                await BluetoothLEMessageReceivedHandler(message);
            });
        }
        #endregion

        #region Bluetooth events

        void SubscribeToBluetoothEvents()
        {
            BluetoothConnectionViewModel.TreadDepthReceived += ProcessTreadDepthProbeInput;
            BluetoothConnectionViewModel.PressureReceived += ProcessPressureProbeInput;
            BluetoothConnectionViewModel.NextMessageReceived += ProcessNextProbeInput;
        }

        void UnsubscribeFromBluetoothEvents()
        {
            BluetoothConnectionViewModel.TreadDepthReceived -= ProcessTreadDepthProbeInput;
            BluetoothConnectionViewModel.PressureReceived -= ProcessPressureProbeInput;
            BluetoothConnectionViewModel.NextMessageReceived -= ProcessNextProbeInput;
        }

        /// <summary>
        /// The probe's next button marks the session as probe-driven and clears tread depth focus.
        /// It only advances when MoveNextCommand's guard allows it. The sound is played right after
        /// the move is queued on the main thread, not after the move finishes.
        /// </summary>
        void ProcessNextProbeInput(object sender, EventArgs e)
        {
            IsUsingProbe = true;
            IsFocusedRTD1 = false;
            IsFocusedRTD2 = false;
            if (MoveNextCommand.CanExecute())
            {
                InvokeOnMainThread(async () => await DoMoveNextCommand());
                _platformService.PlaySound("bluetooth-next-axle.wav", 1);
            }
        }

        void ProcessPressureProbeInput(object sender, double probeValue)
        {
            IsUsingProbe = true;
            // The reading is dropped when the pressure field is disabled or when no tire is
            // selected or mounted. The feedback sound is chosen from PressureCondition after the
            // new value is set.
            if (IsPressureTextFieldEnabled && TireHasBeenSelectedOrTireAlreadyMounted())
            {
                FitmentPressure = probeValue;
                PlayProbeFeedbackSound(PressureCondition);

                IsFocusedRTD1 = false;
                IsFocusedRTD2 = false;
            }
        }

        void ProcessTreadDepthProbeInput(object sender, double probeValue)
        {
            IsUsingProbe = true;
            // Readings are routed by focus: RTD2 when it is focused, otherwise RTD1 when it is
            // focused or empty. For example, with both depths filled and neither focused, the
            // reading is dropped.
            if (TireHasBeenSelectedOrTireAlreadyMounted())
            {
                if (IsFocusedRTD2)
                    ProcessRtd2ScanMessageAsync(probeValue);
                else if (IsFocusedRTD1 || !FitmentRTD1.HasValue)
                    ProcessRtd1ScanMessageAsync(probeValue);
            }
        }

        void ProcessRtd1ScanMessageAsync(double probeValue)
        {

            FitmentRTD1 = probeValue;
            // Relies on setting FitmentRTD1 having refreshed Errors. A value with a validation
            // message plays the bad sound instead of the condition sound.
            if (String.IsNullOrEmpty(Errors[nameof(FitmentRTD1)]))
                PlayProbeFeedbackSound(TreadDepthConditionRtd1);
            else
                _platformService.PlaySound("bluetooth-bad.wav", 1);

            IsFocusedRTD1 = false;

            // Focus moves to RTD2 only while it is empty. Traced from two empty fields: the first
            // reading fills RTD1 and focuses RTD2, and the second fills RTD2.
            IsFocusedRTD2 = !FitmentRTD2.HasValue;
        }

        void ProcessRtd2ScanMessageAsync(double probeValue)
        {
            // Mirrors the RTD1 path, checking the validation message for FitmentRTD2 before
            // choosing the sound.
            FitmentRTD2 = probeValue;
            if (String.IsNullOrEmpty(Errors[nameof(FitmentRTD2)]))
                PlayProbeFeedbackSound(TreadDepthConditionRtd2);
            else
                _platformService.PlaySound("bluetooth-bad.wav", 1);

            // Returns focus to RTD1 only if it is still empty; otherwise both fields end up
            // unfocused.
            IsFocusedRTD1 = !FitmentRTD1.HasValue;

            IsFocusedRTD2 = false;
        }

        #endregion

        /// <summary>
        /// Tapping the tire ID needs either a known tire or a selected one, and the inspection must
        /// be editable.
        /// </summary>
        bool CanExecuteTapTireIdCommand() => (!IsCurrentTireUnknown || SelectedTire != null) && IsEditingVehicleInspection();
        /// <summary>
        /// Editable when the inspection has no tracked tire ID yet (0), when the tire was mounted
        /// during this inspection, or when IsShowEdit is set. A null inspection fails the first
        /// test because null does not equal 0.
        /// </summary>
        bool IsEditingVehicleInspection() => TrackedTireInspection?.TrackedTireId == 0
                                         || TireWasMountedDuringTheCurrentInspection
                                         || IsShowEdit;

        /// <summary>
        /// True only for an updated inspection that is either a fitment or belongs to the currently
        /// selected odometer reading. A null inspection yields false.
        /// </summary>
        bool IsEditMode => TrackedTireInspection?.IsUpdated == true &&
                           (IsFitmentInspection || SelectedOdometerReading?.Id == TrackedTireInspection.LastInspectionOdometerReadingId);

        /// <summary>
        /// Acts only when the valve becomes inaccessible; clearing the flag does not restore the
        /// removed TPMS pressure.
        /// </summary>
        void HandleInaccessibleValve()
        {
            if (InaccessibleValve)
            {
                ResetPressureFromTPMS();
            }
        }
    }
}
