/*
 * Holds the state and commands for a screen that records one tire position's untracked inspection:
 * pressure, four tread-depth readings, casing and retread choice, damage, valve-cap flags, sensors
 * and suggested services. The constructor stores its services, builds every command, and
 * subscribes to messenger messages for vehicle control, Bluetooth LE, tire registration and RFID.
 * It also wires pressure, tread-depth and "next" events from its own Bluetooth connection view
 * model. Property setters push edits into UntrackedInspectionDetail and raise change notifications
 * for dependent Show* properties so bound views re-evaluate visibility. Several plain events carry
 * UI requests such as focus, lock and load changes out to the view.
 */
using Belvabex.Common.App.Core.Messages;
using Belvabex.Common.App.Core.Utilities;
using Belvabex.Common.App.Core.ViewModels;
using Belvabex.Common.App.Core.ViewModels.Selection;
using Belvabex.ToolboxTouch.App.Core.Messages;
using Belvabex.ToolboxTouch.App.Core.Models.Conditions;
using Belvabex.ToolboxTouch.App.Core.Resources;
using Belvabex.ToolboxTouch.App.Core.ViewModels.Bluetooth;
using Belvabex.ToolboxTouch.App.Core.ViewModels.NavigationArgs;
using Belvabex.ToolboxTouch.App.Core.ViewModels.NavigationArgs.UntrackedInspection;
using Belvabex.ToolboxTouch.App.Core.ViewModels.Tirematics;
using Belvabex.ToolboxTouch.App.Core.ViewModels.UsbDongle;
using Belvabex.ToolboxTouch.Domain.Data;
using Belvabex.ToolboxTouch.Domain.Helpers;
using Belvabex.ToolboxTouch.Domain.Interfaces.Platform;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services.Formatting;
using Belvabex.ToolboxTouch.Domain.Model;
using Belvabex.ToolboxTouch.Domain.Model.Interfaces;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using Xamarin.Essentials;
using static Belvabex.ToolboxTouch.Domain.Helpers.ApplicationHelper;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels.UntrackedInspections
{
    public partial class UntrackedInspectionDetailsViewModel : BaseViewModel
                                                       , IMvxViewModel<UntrackedInspectionDetailsArgs>
    {
        /// <summary>
        /// Upper bound for note length; the serial number limit beside it is public so code outside
        /// this class can read the same limit.
        /// </summary>
        private const int MAXIMUM_NOTE_LENGTH = 300;
        public const int MAXIMUM_SERIAL_NUMBER_LENGTH = 50;
        private readonly IFleetService _fleetService;
        private readonly IUntrackedInspectionService _untrackedInspectionService;
        private readonly IVehicleService _vehicleService;
        private readonly IAccountService _accountService;
        private readonly IMasterService _masterService;
        private readonly IPlatformService _platformService;
        private readonly IMvxNavigationService navigationService;
        private readonly IPressureFormatService _pressureFormatService;
        private readonly ITreadDepthFormatService _treadDepthFormatService;
        private readonly ISelectableObjectFactory selectableObjectFactory;
        private readonly IAnalyticsService analyticsService;
        private readonly ITirematicsService tirematicsService;
        private readonly IDialogManager dialogManager;
        /// <summary>
        /// Built once in the constructor from the signed-in user's language code and kept for the
        /// instance's lifetime, so a later language change is not picked up by an existing
        /// instance.
        /// </summary>
        private readonly CultureInfo _userCultureInfo;
        private readonly Domain.Interfaces.Services.IMaintenancePolicyService maintenancePolicyService;
        private IMvxMessenger _messenger;
        //Local fields
        protected static MvxSubscriptionToken token;
        /// <summary>
        /// These subscription tokens are static, so every instance shares them: constructing a new
        /// instance unsubscribes the previous instance's handlers and subscribes its own, leaving
        /// only the newest instance receiving these messages. Keeping the token in a field also
        /// matters because the MvvmCross messenger drops a subscription once its token is
        /// collected.
        /// </summary>
        protected static MvxSubscriptionToken bluetoothtoken;
        protected static MvxSubscriptionToken bluetoothLEtoken;
        protected static MvxSubscriptionToken registerNewTiretoken;
        protected static MvxSubscriptionToken RFIDtoken;
        /// <summary>
        /// Combined with isShowInspectionDetailsEdit and the multiple-position flag to decide which
        /// layout and buttons the Show* properties expose.
        /// </summary>
        private bool isLandscape;
        private bool isShowInspectionDetailsEdit;
        private string pullPointValue;
        private string targetValue;
        private bool _isShowInspectionDetails;
        private bool _isNewUntrackedInspection;
        private bool _isFromRegister;

        //multiple MP update properties
        private bool _isMultiplePosition;
        private bool _isFromOdometer;

        //RFID properties
        private bool _useRFID;

        //vehicle layout background image
        private byte[] _currentPositionImage;

        //pressure properites
        private bool? _inAccessibleValve;
        private bool _isPressureEnabled;
        private bool _pressureLock;
        private bool _isSensorEnabled = true;
        private bool? _isTireMaticsEquippedVehicle;
        private bool _isFocusedRTD1;
        private bool _isFocusedRTD2;
        private bool _isFocusedRTD3;
        private bool _isFocusedRTD4;
        private bool _isFocusedPressure;
        private bool _IsMobileSource;
        private bool _isVehicleOnly = true;
        private bool _isVehicleInfoOnly = true;
        /// <summary>
        /// Hex colour string for the vehicle layout background, starting as black until something
        /// assigns another value.
        /// </summary>
        private string _VehicleLayoutMPBackgroundBrush = "#000000";
        private string _previousPosition;
        private string _currentPosition;
        private string _currentPositionCode;
        private string _currentPositionCodeDescription;
        private string _nextPosition;
        private string _strPressure;
        private string _strRTD1;
        private string _strRTD2;
        private string _strRTD3;
        private string _strRTD4;
        private string _strLife;
        private bool _isShowPressureProgressRing;
        private bool _isShowPressureRefresh;

        //Request for retread CodeBlock
        private bool _isRetreadOn;
        private bool _isMissingValveCap;
        private bool _isValveCapReplace;
        private bool _isMissingExtValve;
        private bool _isExtValveReplace;
        private bool _isNoDateVisible;

        //Untracked InspectionDetailDict
        private Dictionary<string, UntrackedInspectionDetail> _untrackedInspectionDetailDict = new();

        //Untracked Inspection Casing Removed Dict
        private Dictionary<string, int> _untrackedInspectionRemovedCasingDict = new();
        /// <summary>
        /// Selection and lookup state for the position being inspected: chosen depot, vehicle,
        /// mounting positions, casing, retread, damage, sensor and suggested services, plus the
        /// lists they are picked from.
        /// </summary>
        private bool _isDuplicate;
        private bool _isMultipleMountingPositionSelected;
        private bool _isDDopen;
        private string _mountingPositionDescription;
        private int _selectedDepotId;
        private List<string> _selectedMountingPositions;
        private int _selectMountingPositionCount;
        private string _selectedVehicleNumber;
        private List<FleetNewTire> _fleetNewTires;
        private List<FleetRetread> _fleetRetreads;
        private IReadOnlyCollection<Damage> _damages;
        private List<SensorData> _sensorDatas;
        private List<SensorData> _sensorsList;
        private string _selectedsensorDataId;
        private Damage _selectedDamage;
        private int _selectedDamageId;
        private int _selectedCasingId;
        private FleetNewTire selectedCasing;
        private string selectedCasingProductName;
        private string _selectedRetreadProductName;
        private FleetRetread _selectedRetread;
        private int _selectedRetreadId;
        private Domain.Model.UntrackedInspection _untrackedInspectionProp;
        private UntrackedInspectionDetail _untrackedInspectionDetail;
        private bool _isExtValveRequired;
        private int _newTireId;
        private int _newRetreadId;
        private IReadOnlyCollection<Domain.Enums.SuggestedServices> _suggestedServices;
        private string _selectedSuggestedServices;
        private IReadOnlyCollection<SuggestedService> _suggestedServiceList;
        private string _selectedDamageDisplayName;
        public bool isSave;
        /// <summary>
        /// Private sensor view model, set up by InitializeTirematicsSensorGeneralViewModel during
        /// construction, before any messenger subscription is made.
        /// </summary>
        private TirematicsSensorGeneralViewModel TirematicsSensorGeneralViewModel { get; set; }
        /// <summary>
        /// Each connection view model is built through the MvvmCross container as a field
        /// initialiser, so it already exists when the constructor body subscribes to its events,
        /// and every instance of this class gets its own.
        /// </summary>
        public BluetoothConnectionViewModel BluetoothConnectionViewModel { get; } = Mvx.IoCConstruct<BluetoothConnectionViewModel>();
        public LdlDongleConnectionViewModel LdlDongleConnectionViewModel { get; } = Mvx.IoCConstruct<LdlDongleConnectionViewModel>();
        public SteDongleConnectionViewModel SteDongleConnectionViewModel { get; } = Mvx.IoCConstruct<SteDongleConnectionViewModel>();
        /// <summary>
        /// Two layout view models are injected separately so the large and small vehicle layouts
        /// can be driven independently; ShowLargeVehicleLayout decides which one the view shows.
        /// </summary>
        public IVehicleLayoutUserControlViewModel LargeVehicleLayoutViewModel { get; private set; }
        public IVehicleLayoutUserControlViewModel SmallVehicleLayoutViewModel { get; private set; }

        /// <summary>
        /// Raised with a null sender and the new flag value by both IsShowInspectionDetailsEdit and
        /// IsMultipleMountingPositionSelected, so a handler cannot tell from the arguments which of
        /// the two changed.
        /// </summary>
        public event EventHandler<bool> OnIsShowInspectionDetailsEditPropertyChanged;

        public event EventHandler RequestKeyboardDismissal;

        /// <summary>
        /// Switches the screen between single-position and multi-position entry; many Show*
        /// properties depend on it, which is why the setter refreshes them together.
        /// </summary>
        public bool IsMultipleMountingPositionSelected
        {
            get { return _isMultipleMountingPositionSelected; }
            set
            {
                // SetProperty returns false when the value is unchanged, so the dependent
                // notifications and the event below fire only on a real change, e.g. setting true
                // twice raises them once.
                if (SetProperty(ref _isMultipleMountingPositionSelected, value))
                {
                    RaisePropertyChanged(nameof(CurrentSelectedPosition));
                    RaisePropertyChanged(nameof(ShowConfirm));
                    RaisePropertyChanged(nameof(ShowPreviousNextPositionButton));
                    RaisePropertyChanged(nameof(ShowSerialLayout));
                    RaisePropertyChanged(nameof(ShowPressureBtn));
                    RaisePropertyChanged(nameof(ShowPressureRefresh));
                    RaisePropertyChanged(nameof(ShowExtValve));
                    RaisePropertyChanged(nameof(ShowVehicleInfoGroup));
                    RaisePropertyChanged(nameof(HideSpareTire));
                    // The event passes the new value rather than the edit flag, so a handler sees
                    // true whenever multiple positions become selected.
                    OnIsShowInspectionDetailsEditPropertyChanged?.Invoke(null, _isMultipleMountingPositionSelected);
                }
            }
        }

        public string PullPointValue
        {
            get { return pullPointValue; }
            set { SetProperty(ref pullPointValue, value); }
        }

        public string TargetValue
        {
            get { return targetValue; }
            set { SetProperty(ref targetValue, value); }
        }

        /// <summary>
        /// A shortcut for external dependencies to drive the vehicle layout
        /// </summary>
        Vehicle Vehicle { get; set; }

        string countryTreadDepthUnit;
        public string CountryTreadDepthUnit
        {
            get { return countryTreadDepthUnit; }
            private set { SetProperty(ref countryTreadDepthUnit, value); }
        }

        string countryPressureUnit;
        public string CountryPressureUnit
        {
            get { return countryPressureUnit; }
            private set { SetProperty(ref countryPressureUnit, value); }
        }

        TreadDepthUnit userTreadDepthUnit;
        public TreadDepthUnit UserTreadDepthUnit
        {
            get { return userTreadDepthUnit; }
            private set { SetProperty(ref userTreadDepthUnit, value); }
        }

        PressureUnit userPressureUnit;
        public PressureUnit UserPressureUnit
        {
            get { return userPressureUnit; }
            private set { SetProperty(ref userPressureUnit, value); }
        }

        /// <summary>
        /// Prefers the retread name and falls back to the casing name: with a retread name of "   "
        /// or null and a casing name of "X", the collapsed view shows "X".
        /// </summary>
        public string SelectedCasingValueForCollapsedView =>
            string.IsNullOrWhiteSpace(SelectedRetreadProductName) ? SelectedCasingProductName : SelectedRetreadProductName;

        /// <summary>
        /// Condition objects for the four tread-depth readings, pressure and damage; their setters
        /// are private, so only this class replaces them.
        /// </summary>
        public TreadDepthCondition TreadDepthConditionRTD1 { get; private set; }
        public TreadDepthCondition TreadDepthConditionRTD2 { get; private set; }
        public TreadDepthCondition TreadDepthConditionRTD3 { get; private set; }
        public TreadDepthCondition TreadDepthConditionRTD4 { get; private set; }
        public PressureCondition PressureCondition { get; private set; }
        public DamageCondition DamageCondition { get; private set; }

        /// <summary>
        /// Vehicle standards and defaults kept with the nullable preferred mounting-position
        /// description for use when the layout and positions are built.
        /// </summary>
        IEnumerable<IVehicleStandard> vehicleStandards;
        IVehicleDefaults vehicleDefaults;
        byte? _preferredMountingPositionDesc;

        private int VehicleLayoutId { get; set; }

        public event EventHandler onRTDFocusGet;

        public event EventHandler onMultiplePositionSelected;

        /// <summary>
        /// Unlike the SetProperty-based setters, this one raises a change notification on every
        /// assignment, even when the value is unchanged.
        /// </summary>
        public bool IsShowInspectionDetails
        {
            get { return _isShowInspectionDetails; }
            set
            {
                _isShowInspectionDetails = value;
                RaisePropertyChanged(() => IsShowInspectionDetails);
            }
        }

        public bool IsShowInspectionDetailsEdit
        {
            get { return isShowInspectionDetailsEdit; }
            set
            {
                // When the edit flag actually changes, the confirm button, previous/next buttons
                // and the large layout are re-evaluated, because their visibility depends on it.
                if (SetProperty(ref isShowInspectionDetailsEdit, value))
                {
                    RaisePropertyChanged(nameof(ShowConfirm));
                    RaisePropertyChanged(nameof(ShowPreviousNextPositionButton));
                    RaisePropertyChanged(nameof(ShowLargeVehicleLayout));
                    OnIsShowInspectionDetailsEditPropertyChanged?.Invoke(null, isShowInspectionDetailsEdit);

                }
            }
        }

        /// <summary>
        /// Orientation flag set from the view; a change re-evaluates the large layout and
        /// spare-tire visibility, which depend on available space.
        /// </summary>
        public bool IsLandscape
        {
            get { return isLandscape; }
            set
            {
                if (SetProperty(ref isLandscape, value))
                {
                    RaisePropertyChanged(nameof(ShowLargeVehicleLayout));
                    RaisePropertyChanged(nameof(HideSpareTire));
                }
            }
        }
        
        public event EventHandler onPrevLastPosUpdated;

        public bool IsNewUntrackedInspection
        {
            get { return _isNewUntrackedInspection; }
            set
            {
                _isNewUntrackedInspection = value;
                RaisePropertyChanged(() => IsNewUntrackedInspection);
            }
        }

        /// <summary>
        /// The setter raises no change notification, so bindings only see the value that was
        /// present when they first read it.
        /// </summary>
        public bool IsFromRegister
        {
            get { return _isFromRegister; }
            set
            {
                _isFromRegister = value;
            }
        }

        public bool IsMultiplePosition
        {
            get { return _isMultiplePosition; }
            set
            {
                _isMultiplePosition = value;
                RaisePropertyChanged(() => IsMultiplePosition);
            }
        }

        public bool IsFromOdometer
        {
            get { return _isFromOdometer; }
            set
            {
                _isFromOdometer = value;
                RaisePropertyChanged(() => IsFromOdometer);
            }
        }

        public bool UseRFID
        {
            get { return _useRFID; }
            set
            {
                _useRFID = value;
                RaisePropertyChanged(() => UseRFID);
            }
        }

        //vehicle Layout background image
        public byte[] CurrentPositionImage
        {
            get { return _currentPositionImage; }
            set
            {
                _currentPositionImage = value;
                RaisePropertyChanged(nameof(CurrentPositionImage));
            }
        }

        //pressure properites
        public bool? InAccessibleValve
        {
            get { return _inAccessibleValve; }
            // A value of true clears the recorded pressure and the pressure text and marks the
            // detail inaccessible; false and null both take the else branch, mark the detail
            // accessible and re-enable pressure entry. In both branches the pressure field's
            // enabled state is left alone while the detail's PressureLock is set.
            set
            {
                _inAccessibleValve = value;
                if (_inAccessibleValve != null && _inAccessibleValve.Value == true)
                {
                    if (UntrackedInspectionDetail != null)
                    {
                        // Pressure is cleared together with the flag, so a detail never keeps a
                        // pressure reading while flagged as having an inaccessible valve.
                        UntrackedInspectionDetail.Pressure = null;
                        StrPressure = string.Empty;
                        UntrackedInspectionDetail.InAccessibleValve = true;
                    }

                    // This check uses the same null check as above, so setting this property
                    // before a detail is loaded leaves the pressure field as it is.
                    if (UntrackedInspectionDetail != null && UntrackedInspectionDetail.PressureLock == false)
                    {
                        IsPressureEnabled = false;
                    }
                }
                else
                {
                    // Reaching here with null also writes false into the detail, so clearing the
                    // checkbox and resetting it to null have the same effect on stored data.
                    if (UntrackedInspectionDetail != null)
                    {
                        UntrackedInspectionDetail.InAccessibleValve = false;
                    }

                    if (UntrackedInspectionDetail != null && UntrackedInspectionDetail.PressureLock == false)
                    {
                        IsPressureEnabled = true;
                    }
                }

                // The notification is raised even when the value did not change, so bound controls
                // always refresh after an assignment.
                RaisePropertyChanged(nameof(InAccessibleValve));
            }
        }

        /// <summary>
        /// Toggled by InAccessibleValve when the detail's pressure lock is off; the view binds to
        /// it to enable or disable pressure entry.
        /// </summary>
        public bool IsPressureEnabled
        {
            get { return _isPressureEnabled; }
            set
            {
                _isPressureEnabled = value;
                RaisePropertyChanged(() => IsPressureEnabled);
            }
        }

        public bool PressureLock
        {
            get { return _pressureLock; }
            // Writes the lock straight into UntrackedInspectionDetail, so a detail must be loaded
            // before this is set, then tells listeners through onPressureLockUpdated with null
            // sender and arguments.
            set
            {
                _pressureLock = value;
                // Keeping the detail's PressureLock in step matters because InAccessibleValve
                // reads the lock from the detail, not from this field, when deciding whether to
                // change IsPressureEnabled.
                UntrackedInspectionDetail.PressureLock = _pressureLock;
                if (onPressureLockUpdated != null)
                {
                    onPressureLockUpdated.Invoke(null, null);
                }

                RaisePropertyChanged(() => PressureLock);
            }
        }

        public event EventHandler onLoaded;

        public event EventHandler onRTDFocusUpdated;

        public event EventHandler onSensorLockUpdated;

        public event EventHandler onPressureLockUpdated;

        public event EventHandler onNoDataSaveClicked;

        /// <summary>
        /// Starts true; every assignment, even of the same value, raises onSensorLockUpdated before
        /// the property notification.
        /// </summary>
        public bool IsSensorEnabled
        {
            get { return _isSensorEnabled; }
            set
            {
                _isSensorEnabled = value;
                if (onSensorLockUpdated != null)
                {
                    onSensorLockUpdated.Invoke(null, null);
                }

                RaisePropertyChanged(() => IsSensorEnabled);
            }
        }

        /// <summary>
        /// Nullable so the equipped state can stay undecided; any change re-evaluates the pressure
        /// button and pressure refresh visibility.
        /// </summary>
        public bool? IsTireMaticsEquippedVehicle
        {
            get { return _isTireMaticsEquippedVehicle; }
            set
            {
                if (SetProperty(ref _isTireMaticsEquippedVehicle, value))
                {
                    RaisePropertyChanged(nameof(ShowPressureBtn));
                    RaisePropertyChanged(nameof(ShowPressureRefresh));
                }
            }
        }

        /// <summary>
        /// onRTDFocusUpdated fires only when focus is gained, never when it is lost, so setting
        /// false just updates the bound value.
        /// </summary>
        public bool IsFocusedRTD1
        {
            get { return _isFocusedRTD1; }
            set
            {
                _isFocusedRTD1 = value;
                if (value && onRTDFocusUpdated != null)
                {
                    onRTDFocusUpdated.Invoke(null, null);
                }

                RaisePropertyChanged(() => IsFocusedRTD1);
            }
        }

        /// <summary>
        /// Same focus rule as IsFocusedRTD1, sharing the one onRTDFocusUpdated event, so a listener
        /// cannot tell from the event which tread-depth field gained focus.
        /// </summary>
        public bool IsFocusedRTD2
        {
            get { return _isFocusedRTD2; }
            set
            {
                _isFocusedRTD2 = value;
                if (value && onRTDFocusUpdated != null)
                {
                    onRTDFocusUpdated.Invoke(null, null);
                }

                RaisePropertyChanged(() => IsFocusedRTD2);
            }
        }

        string serialNumber;
        public string SerialNumber
        {
            get
            {
                return serialNumber;
            }
            set
            {
                // The backing field only notifies on change, but the line below copies the value
                // into the detail on every assignment, so a detail must be loaded before the
                // serial number is set.
                SetProperty(ref serialNumber, value);
                UntrackedInspectionDetail.SerialNumber = value;
            }
        }

        bool hasComment;
        public bool HasComment
        {
            get
            {
                return hasComment;
            }
            set
            {
                SetProperty(ref hasComment, value);
            }
        }

        bool hasPhoto;
        public bool HasPhoto
        {
            get
            {
                return hasPhoto;
            }
            set
            {
                SetProperty(ref hasPhoto, value);
            }
        }

        bool showCasingLayout = false;
        /// <summary>
        /// Starts collapsed; the retread and serial layouts are shown or hidden relative to it.
        /// </summary>
        public bool ShowCasingLayout
        {
            get
            {
                return showCasingLayout;
            }
            set
            {

                // Dependent properties are refreshed only when SetProperty reports a real change.
                if (SetProperty(ref showCasingLayout, value))
                {
                    // update dependencies as needed
                    RaisePropertyChanged(nameof(ShowRetreadLayout));
                    RaisePropertyChanged(nameof(ShowSerialLayout));
                }
            }

        }


        /// <summary>
        /// Per-instance flags describing how the screen was opened and whether loading failed,
        /// along with the navigation arguments it was given.
        /// </summary>
        private bool isErrorOccured = false;
        private bool isEditInspection = false;
        private bool isNewInspection = false;
        private UntrackedInspectionDetailsArgs navigationArgs;

        public event EventHandler OnVehicleLayoutLoaded;

        /// <summary>
        /// Both layout view models are resolved through the same interface type, so the container
        /// must hand out a separate instance for each parameter for the large and small layouts to
        /// stay independent.
        /// </summary>
        public UntrackedInspectionDetailsViewModel(IResourceLoader resourceLoader,
             IFleetService fleetService,
             IUntrackedInspectionService untrackedInspectionService,
             IVehicleService vehicleService,
             IAccountService accountService,
             IMasterService masterService,
             IMvxMessenger messenger,
             IPlatformService platformService,
             IMvxNavigationService navigationService,
             IPressureFormatService pressureFormatService,
             ITreadDepthFormatService treadDepthFormatService,
             ISelectableObjectFactory selectableObjectFactory,
             IAnalyticsService analyticsService,
             ITirematicsService tirematicsService,
             IDialogManager dialogManager,
             IVehicleLayoutUserControlViewModel largeVehicleLayoutViewModel,
             IVehicleLayoutUserControlViewModel smallVehicleLayoutViewModel,
             Domain.Interfaces.Services.IMaintenancePolicyService maintenancePolicyService)
        {
            // Every dependency is stored before any command is built or any subscription made,
            // because the handlers reached from those calls rely on these fields.
            ResourceLoader = resourceLoader;
            _fleetService = fleetService;
            _untrackedInspectionService = untrackedInspectionService;
            _accountService = accountService;
            _vehicleService = vehicleService;
            _masterService = masterService;
            _messenger = messenger;
            _platformService = platformService;
            _pressureFormatService = pressureFormatService;
            _treadDepthFormatService = treadDepthFormatService;
            this.selectableObjectFactory = selectableObjectFactory;
            this.navigationService = navigationService;
            this.analyticsService = analyticsService;
            this.tirematicsService = tirematicsService;
            this.dialogManager = dialogManager;
            LargeVehicleLayoutViewModel = largeVehicleLayoutViewModel;
            SmallVehicleLayoutViewModel = smallVehicleLayoutViewModel;
            this.maintenancePolicyService = maintenancePolicyService;
            //Command objects initialization
            GoBackCommand = new MvxAsyncCommand(DoGoBack);
            // Commands only wrap handler methods here; none runs until the view invokes it, so
            // building them first in any order is harmless.
            SaveInspectionCommand = new MvxCommand(SaveInspection);
            ModifyNotesCommand = new MvxAsyncCommand(HandleModifyNotesCommand);
            AddCommand = new MvxAsyncCommand(AddInspectionCommand);
            DamageSelectedCommand = new MvxCommand(DoDamageSelectedCommand);
            ScanRFIDCommand = new MvxCommand(DoScanRFIDCommand);
            MoveNextCommand = new MvxCommand(DoMoveNextCommand);
            MovePreviousCommand = new MvxCommand(DoMovePreviousCommand);
            ShowDetailsCommand = new MvxCommand(DoShowDetailsCommand);
            SensorLockCommand = new MvxCommand(DoSensorLockCommand);
            PressureLockCommand = new MvxCommand(DoPressureLockCommand);
            SelectCasingCommand = new MvxAsyncCommand(SelectCasing);
            SelectRetreadProductCommand = new MvxAsyncCommand(SelectRetreadProduct);
            SelectSuggestedServicesCommand = new MvxAsyncCommand(SelectSuggestedServices);
            // A lambda is used because ToggleMultipleSelection is called without arguments and its
            // result, if any, is ignored.
            MultipleSelectionCommand = new MvxCommand(() => ToggleMultipleSelection());
            ShowConditionsCommand = new MvxAsyncCommand(ShowConditions);
            SensorSearchCommand = new MvxAsyncCommand(HandleSensorSearchCommand);
            ReadPressureValueFromLdlCommand = new MvxAsyncCommand(ReadPressureValueFromLdl);
            TakePhotoCommand = new MvxAsyncCommand(HandleTakePhotoCommand);
            ToggleShowCasingLayoutCommand = new MvxCommand(ToggleShowCasingLayout);
            MissingValveCapCommand = new MvxCommand(HandleMissingValveCapCommand);
            ReplacedValveCapCommand = new MvxCommand(HandleReplacedValveCapCommand);
            MissingExtValveCapCommand = new MvxCommand(HandleMissingExtValveCapCommand);
            ReplacedExtValveCapCommand = new MvxCommand(HandleReplacedExtValveCapCommand);
            // CultureInfo throws when the language code is null or not a recognised culture name,
            // so construction requires a signed-in user with a valid language code.
            _userCultureInfo = new CultureInfo(_accountService.CurrentUser.LanguageCode);

            // Runs before the subscriptions so the sensor view model already exists when the first
            // message handler can fire.
            InitializeTirematicsSensorGeneralViewModel();

            // A token left by an earlier instance is removed first, so that instance's handler
            // stops receiving VehicleControlMessage before this instance subscribes.
            if (token is not null)
            {
                _messenger.Unsubscribe<VehicleControlMessage>(token);
                token = null;
            }

            // After the block above the token is always null here, so this subscription is made on
            // every construction.
            if (token == null)
            {
                token = _messenger.Subscribe<VehicleControlMessage>(MountingPositionSelectedAsync);
            }

            // Same replace-then-subscribe pattern for Bluetooth LE messages, so only the newest
            // instance handles them.
            if (bluetoothLEtoken is not null)
            {
                _messenger.Unsubscribe<BluetoothLEMessageReceived>(bluetoothLEtoken);
                bluetoothLEtoken = null;
            }

            if (bluetoothLEtoken == null)
            {
                bluetoothLEtoken = _messenger.Subscribe<BluetoothLEMessageReceived>(BluetoothLEMessageReceivedHandler);
            }


            //New tire/casing selection
            if (registerNewTiretoken is not null)
            {
                _messenger.Unsubscribe<RegisterTireMessage>(registerNewTiretoken);
                registerNewTiretoken = null;
            }

            // Registration messages from the tire registration flow reach RegisterNewTireHandler
            // on the newest instance only.
            if (registerNewTiretoken == null)
            {
                registerNewTiretoken = _messenger.Subscribe<RegisterTireMessage>(RegisterNewTireHandler);
            }

            //RFID
            if (RFIDtoken is not null)
            {
                // An RFID subscription left by an earlier instance is removed so a scanned tag is
                // handled once, by this instance.
                _messenger.Unsubscribe<RFIDMessage>(RFIDtoken);
                RFIDtoken = null;
            }

            if (RFIDtoken == null)
            {
                RFIDtoken = _messenger.Subscribe<RFIDMessage>(RFIDSelectedAsync);
            }

            // Each new instance starts from a non-duplicate state regardless of what an earlier
            // screen left behind.
            IsDuplicate = false;

            // The damage selection callback is wired only on iOS; on other platforms
            // DamageSelectedAction keeps whatever value it already had.
            if (ApplicationHelper.SelectedPlatform == ApplicationPlatform.iOS)
            {
                DamageSelectedAction = DamageSelectedIndexChange;
            }

            // Bluetooth events are subscribed before the handlers below are attached; the
            // selection page is allowed to run in landscape.
            BluetoothConnectionViewModel.SubscribeToAllBluetoothEvents();
            BluetoothConnectionViewModel.IsAllowSelectionPageLandscapeMode = true;
            // Incoming pressure, tread-depth and "next" messages from the Bluetooth connection are
            // routed into this screen's entry fields.
            BluetoothConnectionViewModel.PressureReceived += OnBluetoothPressureReceived;
            BluetoothConnectionViewModel.TreadDepthReceived += OnBluetoothTreadDepthReceived;
            BluetoothConnectionViewModel.NextMessageReceived += OnBluetoothNextMessageReceived;
        }
    }
}
