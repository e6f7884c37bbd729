/*
 * Backs the settings screen: it fills bindable properties from the account service's current user,
 * lets the user change them through toggles, a theme switch and search-list pickers, and saves
 * them by copying every on-screen value back into that user object in SaveAsync. Setup runs in
 * three stages: the constructor sets synchronous values, commands and messenger subscriptions,
 * Prepare stores the navigation parameter, and Initialize(string) loads languages, fleets, labels
 * and theme. Several setters and picker handlers start a save directly, so changing a property can
 * also store it. Picks made on the shared search screen come back as SearchOptionSelectedMessage
 * and are routed by the AdditionalKey that the Get*List builders put on each entry. Probe and
 * dongle readings arrive as BluetoothMessageReceived, and the messenger tokens are static, so at
 * most one subscription per message type stays live: the one made by the most recently constructed
 * page.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using Belvabex.Common.App.Core.Utilities.Dialogs;
using Belvabex.ToolboxTouch.Domain.Interfaces.Platform;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Model;
using Belvabex.Common.App.Core.Messages;
using Belvabex.Common.App.Core.Enums;
using Belvabex.Common.App.Core.ViewModels;
using System.Linq;
using Belvabex.ToolboxTouch.App.Core.Messages;
using System.Linq.Expressions;
using Belvabex.Common.App.Core.Utilities;
using MvvmCross;
using Belvabex.ToolboxTouch.Domain.Helpers;
using Belvabex.ToolboxTouch.Domain;
using System.Text.RegularExpressions;
using Belvabex.Common.App.Core;
using Belvabex.ToolboxTouch.App.Core.ViewModels.UsbDongle;
using Belvabex.ToolboxTouch.App.Core.ViewModels.Selection;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels
{
    public class SettingsPageViewModel : BaseViewModel, IMvxViewModel<string>
    {
        /// <summary>
        /// Built by the container when the field initializers run, before the constructor body, so
        /// the constructor's SetDongleSelectionDefaultValues can already read its
        /// IsLdlDongleAttached. Its service events are attached in ViewAppeared and released in
        /// ViewDisappeared.
        /// </summary>
        public LdlDongleConnectionViewModel LdlDongleConnectionViewModel { get; } = Mvx.IoCConstruct<LdlDongleConnectionViewModel>();
        public SteDongleConnectionViewModel SteDongleConnectionViewModel { get; } = Mvx.IoCConstruct<SteDongleConnectionViewModel>();
        private readonly IPlatformService _platformService;
        private readonly IAccountService _accountService;
        private readonly IMasterService _masterService;
        private readonly IMvxMessenger _messenger;
        private readonly ISessionService _sessionService;
        private readonly IFleetService _fleetService;
        private readonly IUntrackedInspectionService _untrackedInspectionService;
        private readonly IVehicleService _vehicleService;
        private readonly IScrappedInspectionService _scrappedInspectionService;
        private readonly ITrackedTireService _trackedTireService;
        private readonly IMvxNavigationService _navigationService;
        private readonly IBluetoothService _bluetoothService;
        private readonly IDownSyncService _downSyncService;
        private readonly IAnalyticsService _analyticsService;
        private readonly IUnSyncPhotoService unSyncPhotoService;
        /// <summary>
        /// The user object read from the account service in the constructor. SaveAsync and
        /// SaveUserThemeAsync write the on-screen values into this object before passing it to
        /// SaveUserAsync. SaveAsync also stores it in DownloadedDataHelper.UserInfo, which
        /// Initialize reads for the theme.
        /// </summary>
        private User _user;
        /// <summary>
        /// True means the light theme. It is read from the global theme once, at construction.
        /// Initialize later reassigns the global theme from the downloaded user info but leaves
        /// this field unchanged.
        /// </summary>
        private bool _selectedTheme = ApplicationHelper.SelectedTheme == ApplicationHelper.ApplicationTheme.Light;
        public Action<object> StartingSideSelectedAction { get; private set; }
        public event ChangePivotEventhandler onIndexChanged;
        /// <summary>
        /// Carries a pivot name; ChangePivotItem is the only raiser here and passes "About".
        /// </summary>
        public delegate void ChangePivotEventhandler(string index);
        public event EventHandler onLoaded;
        public event EventHandler onThemeChanged;
        public event EventHandler onLanguageChanged;
        public event EventHandler onProbeDeviceSelected;
        public event EventHandler TireMatricsDeviceSelected;
        /// <summary>
        /// Raised by CheckForUnsyncedData when the device is online and nothing is waiting to
        /// upload. UnsubscribeshowLanguageListEvent clears every handler.
        /// </summary>
        public event EventHandler showLanguageListEvent;
        public IMvxCommand SearchCommand { get; set; }
        public IMvxAsyncCommand TermsAndConditionsCommand { get; private set; }
        public IMvxAsyncCommand PrivacyPolicyCommand { get; private set; }
        public MvxCommand TMBluetoothDongleSelectionCommand { get; private set; }
        public MvxCommand UsbDongleSelectionCommand { get; private set; }
        public IMvxCommand NavigateToProbeInformationPageCommand { get; private set; }
        private MvxCommand _bluetoothConnectCommand;
        private MvxCommand _bluetoothLEConnectCommand;

        protected static MvxSubscriptionToken _searchToken;
        protected static MvxSubscriptionToken bluetoothtoken;
        protected static MvxSubscriptionToken changePivottoken;
        public Action<object> TyreDirectionSelectedAction { get; private set; }
        public Action<object> ReadDirectionSelectedAction { get; private set; }
        public Action<object> LanguageSelectedAction { get; private set; }
        private bool _valvecap;
        private IReadOnlyCollection<Fleet> _fleets;
        private IReadOnlyCollection<Depot> _depots;
        private bool _isOnline;
        private bool _intellitireSettingsVisibility;
        private bool _extensionValve;
        private bool _activatekPaConverstion;
        private List<SearchViewHelper> languageItems;
        private string lightThemeString;
        private string darkThemeString;
        /// <summary>
        /// Gate for LanguageSelectionChange. Initialize(string) sets it to true at its start and
        /// back to false after all its loads finish.
        /// </summary>
        private bool IsFirstLoad;
        private Fleet _defaultFleet;
        private Depot _exclusiveLocation;
        private bool _isExclusiveLocationVisible;
        private string _selectedThemeString;
        public MvxAsyncCommand SaveCommand { get; set; }
        public MvxAsyncCommand RefreshCommand { get; set; }
        public string BackButtonPage { get; set; }
        /// <summary>
        /// Last saved values. The ValveCap, ExtensionValve and ActivatekPaConverstion setters
        /// compare against them to decide whether to save on Android. SaveAsync and
        /// SaveUserThemeAsync compare OriginalTheme and OriginalLanguage against _user to decide
        /// whether to raise the theme and language events.
        /// </summary>
        public string OriginalTheme { get; set; }
        public string OriginalLanguage { get; set; }
        public bool OriginalValveCap { get; set; }
        public bool OriginalExtnValve { get; set; }
        /// <summary>
        /// Set by Prepare and passed to Initialize(string), which stores it in BackButtonPage for
        /// DoGoBack.
        /// </summary>
        string prepareParameter { get; set; }

        [Obsolete("This field only using by UWP. We need to remove this after UWP decommission")]
        public bool OriginalActivatekPaConverstion { get; set; }
        public bool OriginalUserQRCode { get; set; }
        public bool OriginalUserRFID { get; set; }
        public bool OriginalTPMSModule { get; set; }
        /// <summary>
        /// Set by LanguageSelectionChange, cleared by SaveAsync once the language resources are
        /// downloaded, and reset at the start of Initialize(string).
        /// </summary>
        public bool IsLanguageChanged { get; set; } = false;
        public int ReadRTD { get; set; }
        public int ReadPressure { get; set; }

        /// <summary>
        /// Filled by Initialize from GetFleetsAsync and null until then. GetFleetList and the
        /// DEFAULTFLEET branch of OnSelectedMessage both read it.
        /// </summary>
        public IReadOnlyCollection<Fleet> Fleets
        {
            get { return _fleets; }
            set { SetProperty(ref _fleets, value); }
        }

        /// <summary>
        /// Replaced as a whole by ReloadLocationsForFleet. The EXCLUSIVELOCATION branch looks the
        /// chosen Id up here, so the list must belong to the current fleet.
        /// </summary>
        public IReadOnlyCollection<Depot> Depots
        {
            get { return _depots; }
            set { SetProperty(ref _depots, value); }
        }

        public bool ValveCap
        {
            get
            {
                return _valvecap;
            }
            set
            {
                _valvecap = value;
                // On Android each change away from the last saved value saves at once.
                if (_valvecap != OriginalValveCap && ApplicationHelper.SelectedPlatform == ApplicationHelper.ApplicationPlatform.Android)
                {
                    // The baseline is moved to the new value before the save starts, so setting
                    // the same value again finds no difference and does not save a second time.
                    OriginalValveCap = _valvecap;
                    SaveCommand.Execute();
                }
                // On platforms other than Android nothing is saved here; the value reaches storage
                // only when a later SaveAsync copies ValveCap into _user.
                RaisePropertyChanged("ValveCap");
            }
        }
        public bool IsOnline
        {
            get
            {
                return _isOnline;
            }
            set
            {
                _isOnline = value;
                RaisePropertyChanged("IsOnline");
            }
        }

        /// <summary>
        /// Only LoadTabVisibility sets it, and it starts false, so the tab stays hidden unless the
        /// user's role grants the feature.
        /// </summary>
        public bool IntellitireSettingsVisibility
        {
            get { return _intellitireSettingsVisibility; }
            private set
            {
                _intellitireSettingsVisibility = value;
                RaisePropertyChanged("IntellitireSettingsVisibility");
            }
        }

        public bool ExtensionValve
        {
            get { return _extensionValve; }
            set
            {
                _extensionValve = value;
                // Same rule as ValveCap: on Android, any change away from the last saved value
                // saves at once; on other platforms the value waits for the next SaveAsync.
                if (_extensionValve != OriginalExtnValve && ApplicationHelper.SelectedPlatform == ApplicationHelper.ApplicationPlatform.Android)
                {
                    OriginalExtnValve = _extensionValve;
                    SaveCommand.Execute();
                }
                this.RaisePropertyChanged("ExtensionValve");
            }
        }

        [Obsolete("This property only using by UWP. We need to remove this after UWP decommission")]
        public bool ActivatekPaConverstion
        {
            get
            {
                return _activatekPaConverstion;
            }
            set
            {
                _activatekPaConverstion = value;
                // SaveAsync does not copy this value into _user. It stores it under the
                // "KPAConversion" session key and in DownloadedDataHelper.
                if (_activatekPaConverstion != OriginalActivatekPaConverstion && ApplicationHelper.SelectedPlatform == ApplicationHelper.ApplicationPlatform.Android)
                {
                    OriginalActivatekPaConverstion = _activatekPaConverstion;
                    SaveCommand.Execute();
                }
                this.RaisePropertyChanged("ActivatekPaConverstion");
            }
        }

        public List<SearchViewHelper> LanguageItems
        {
            get { return languageItems; }
            set
            {
                languageItems = value;
                RaisePropertyChanged("LanguageItems");
            }
        }

        /// <summary>
        /// Changing fleet always clears ExclusiveLocation and reloads Depots, even when the same
        /// fleet is set again.
        /// </summary>
        public Fleet DefaultFleet
        {
            get { return _defaultFleet; }
            set
            {
                // The two calls below run after SetProperty whether or not the value changed.
                // Setting the same fleet again still clears the chosen location and reloads the
                // depots.
                SetProperty(ref _defaultFleet, value);
                HandleDefaultFleetChangesOnExclusiveLocation();
                ReloadLocationsForFleet();
            }
        }

        public Depot ExclusiveLocation
        {
            get { return _exclusiveLocation; }
            set { SetProperty(ref _exclusiveLocation, value); }
        }

        public bool IsExclusiveLocationVisible
        {
            get { return _isExclusiveLocationVisible; }
            set { SetProperty(ref _isExclusiveLocationVisible, value); }
        }

        /// <summary>
        /// true means Light. iOS saves the whole user through SaveAsync; Android saves only the
        /// theme.
        /// </summary>
        public bool SelectedTheme
        {
            get
            {
                return _selectedTheme;
            }

            set
            {
                _selectedTheme = value;
                // The global theme is switched before saving, so the rest of the app sees the new
                // theme even if the save fails.
                ApplicationHelper.SelectedTheme = value ? ApplicationHelper.ApplicationTheme.Light : ApplicationHelper.ApplicationTheme.Dark;

                if (ApplicationHelper.SelectedPlatform == ApplicationHelper.ApplicationPlatform.iOS)
                {
                    // The switch reads the global theme assigned just above, so it follows the new
                    // value: true picks the light label, false the dark one.
                    switch (ApplicationHelper.SelectedTheme)
                    {
                        case ApplicationHelper.ApplicationTheme.Light:
                            SelectedThemeString = lightThemeString;
                            break;
                        case ApplicationHelper.ApplicationTheme.Dark:
                            SelectedThemeString = darkThemeString;
                            break;
                        default:
                            break;
                    }
                    // On iOS the general save runs, which copies every on-screen setting into
                    // _user, not just the theme.
                    SaveCommand.Execute();
                }
                else if (ApplicationHelper.SelectedPlatform == ApplicationHelper.ApplicationPlatform.Android)
                {
                    // The discard starts the theme save without waiting for it. The setter raises
                    // its notification before the save completes, and SaveUserThemeAsync catches
                    // its own errors.
                    _ = SaveUserThemeAsync(ApplicationHelper.SelectedTheme);
                }
                RaisePropertyChanged("SelectedTheme");
            }
        }

        public string SelectedThemeString
        {
            get => _selectedThemeString;
            set { _selectedThemeString = value; RaisePropertyChanged("SelectedThemeString"); }
        }

        private string _pressureUnit;
        public string PressureUnit
        {
            get { return _pressureUnit; }
            set { _pressureUnit = value; RaisePropertyChanged("PressureUnit"); }
        }

        private string _readDirection;
        public string SelectedReadDirection
        {
            get { return _readDirection; }
            set { _readDirection = value; RaisePropertyChanged("SelectedReadDirection"); }
        }

        private string _readDirectionString;
        public string SelectedReadDirectionString
        {
            get { return _readDirectionString; }
            set { _readDirectionString = value; RaisePropertyChanged("SelectedReadDirectionString"); }
        }


        private string _startingSide;
        public string SelectedStartingSide
        {
            get { return _startingSide; }
            set { _startingSide = value; RaisePropertyChanged("SelectedStartingSide"); }
        }

        private string _startingSideString;
        public string SelectedStartingSideString
        {
            get { return _startingSideString; }
            set { _startingSideString = value; RaisePropertyChanged("SelectedStartingSideString"); }
        }

        private string _tyreDirection;
        public string SelectedTyreDirection
        {
            get { return _tyreDirection; }
            set { _tyreDirection = value; RaisePropertyChanged("SelectedTyreDirection"); }
        }

        private string _tyreDirectionString;
        public string SelectedTyreDirectionString
        {
            get { return _tyreDirectionString; }
            set { _tyreDirectionString = value; RaisePropertyChanged("SelectedTyreDirectionString"); }
        }

        private bool _useQRCode;
        public bool UseQRCode
        {
            get { return _useQRCode; }
            set
            {
                _useQRCode = value;
                RaisePropertyChanged("UseQRCode");
                // Guards against saving during construction and initialization; the save is
                // fire-and-forget.
                if (InitializeTask?.IsCompleted ?? false)
                {
                    SaveCommand.ExecuteAsync();
                }
            }
        }

        /// <summary>
        /// Nullable, and copied unchanged into _user.IsTrackByHours by SaveAsync, so a null here
        /// stays null in storage.
        /// </summary>
        private bool? _IsTrackedByHours;
        public bool? IsTrackedByHours
        {
            get { return _IsTrackedByHours; }
            set { _IsTrackedByHours = value; RaisePropertyChanged("IsTrackedByHours"); }
        }

        private bool _useRFID;
        public bool UseRFID
        {
            get { return _useRFID; }
            set { _useRFID = value; RaisePropertyChanged("UseRFID"); }
        }

        private bool _tpmsModule;
        public bool TPMSModule
        {
            get { return _tpmsModule; }
            set { _tpmsModule = value; RaisePropertyChanged("TPMSModule"); }
        }

        private List<string> _bluetoothDevicesName = new List<string>();
        public List<string> BluetoothDevicesName
        {
            get { return _bluetoothDevicesName; }
            set { _bluetoothDevicesName = value; RaisePropertyChanged("BluetoothDevicesName"); }
        }

        private List<string> _bluetoothLEDevicesName = new List<string>();
        public List<string> BluetoothLEDevicesName
        {
            get { return _bluetoothLEDevicesName; }
            set { _bluetoothLEDevicesName = value; RaisePropertyChanged("BluetoothLEDevicesName"); }
        }

        private string _selectedBluetoothDevice;
        public string SelectedBluetoothDevice
        {
            get { return _selectedBluetoothDevice; }
            set { _selectedBluetoothDevice = value; RaisePropertyChanged("SelectedBluetoothDevice"); }
        }

        /// <summary>
        /// async void: Depots is replaced when the lookup completes, so a quick second fleet change
        /// can be overwritten by the earlier, slower response.
        /// </summary>
        public async void ReloadLocationsForFleet()
        {
            if (DefaultFleet == null)
            {
                // An empty list rather than null, so GetLocationsList can still build a list that
                // holds only its "PleaseSelect" row.
                Depots = new List<Depot>();
            }
            else
            {
                Depots = await _fleetService.GetDepotsAsync(DefaultFleet.Id);
            }
        }

        private string _selectedBluetoothDongle;
        public string SelectedBluetoothDongle
        {
            get { return _selectedBluetoothDongle; }
            set { _selectedBluetoothDongle = value; RaisePropertyChanged("SelectedBluetoothDongle"); }
        }

        private string _searchTerm;

        public string SearchTerm
        {
            get { return _searchTerm; }
            private set
            {
                _searchTerm = value;
                RaisePropertyChanged("SearchTerm");
            }
        }

        private List<string> _filterBluetoothDevice = new List<string>();

        public List<string> FilterBluetoothDevice
        {
            get { return _filterBluetoothDevice; }
            set { _filterBluetoothDevice = value; RaisePropertyChanged("FilterBluetoothDevice"); }
        }

        /// <summary>
        /// Localized labels loaded in the constructor. They are separate from
        /// tyreDirectionInnerString and tyreDirectionOuterString, which are loaded later in
        /// Initialize.
        /// </summary>
        public string InnerFirst { get; set; }
        public string OuterFirst { get; set; }
        private string _bluetoothStateColor;
        public string BluetoothStateColor
        {
            get { return _bluetoothStateColor; }
            set { _bluetoothStateColor = value; RaisePropertyChanged("BluetoothStateColor"); }
        }
        private string _bluetoothLEStateColor;
        public string BluetoothLEStateColor
        {
            get { return _bluetoothLEStateColor; }
            set { _bluetoothLEStateColor = value; RaisePropertyChanged("BluetoothLEStateColor"); }
        }
        private bool _deviceSelectionEnabled;
        public bool DeviceSelectionEnabled
        {
            get { return _deviceSelectionEnabled; }
            set { _deviceSelectionEnabled = value; RaisePropertyChanged("DeviceSelectionEnabled"); }
        }

        public MvxCommand BluetoothConnectCommand
        {
            get { return _bluetoothConnectCommand; }
            // The setter raises a change notification, so views bound before the constructor
            // assigns the command still pick up the instance.
            private set
            {
                _bluetoothConnectCommand = value;
                RaisePropertyChanged("BluetoothConnectCommand");
            }
        }
        public MvxCommand BluetoothLEConnectCommand
        {
            get { return _bluetoothLEConnectCommand; }
            private set
            {
                _bluetoothLEConnectCommand = value;
                RaisePropertyChanged("BluetoothLEConnectCommand");
            }
        }
        /// <summary>
        /// Last tread depth reading, parsed from a probe or dongle message by
        /// BluetoothMessageReceivedHandler. The constructor starts it at null.
        /// </summary>
        private double? _treadDepth;
        public double? TreadDepth
        {
            get { return _treadDepth; }
            set { _treadDepth = value; RaisePropertyChanged("TreadDepth"); }
        }

        /// <summary>
        /// Last pressure reading, filled the same way from messages that start with 'P'. The
        /// constructor starts it at null.
        /// </summary>
        private double? _pressure;
        public double? Pressure
        {
            get { return _pressure; }
            set { _pressure = value; RaisePropertyChanged("Pressure"); }
        }

        /// <summary>
        /// BluetoothMessageReceivedHandler sets this after a pressure reading so tread depth is
        /// next; the constructor starts it false.
        /// </summary>
        private bool _isFocusedRTD;
        public bool IsFocusedRTD
        {
            get
            {
                return _isFocusedRTD;
            }
            set
            {
                _isFocusedRTD = value;
                RaisePropertyChanged("IsFocusedRTD");
            }
        }
        private bool _isFocusedPressure;
        public bool IsFocusedPressure
        {
            get
            {
                return _isFocusedPressure;
            }
            set
            {
                _isFocusedPressure = value;
                RaisePropertyChanged("IsFocusedPressure");
            }
        }

        private bool _bluetoothConnected;
        public bool BluetoothConnected
        {
            get { return _bluetoothConnected; }
            set { _bluetoothConnected = value; RaisePropertyChanged("BluetoothConnected"); }
        }

        private bool _bluetoothLEConnected;
        public bool BluetoothLEConnected
        {
            get { return _bluetoothLEConnected; }
            set { _bluetoothLEConnected = value; RaisePropertyChanged("BluetoothLEConnected"); }
        }

        private bool _isPrivacyPolicyLinkEnable;
        public bool IsPrivacyPolicyLinkEnable
        {
            // The terms and privacy commands set this false while navigating to block repeated
            // taps. ViewAppeared sets it true again.
            get => _isPrivacyPolicyLinkEnable;
            set
            {
                _isPrivacyPolicyLinkEnable = value;
                RaisePropertyChanged(() => IsPrivacyPolicyLinkEnable);
            }
        }

        private bool _isTermsAndConditionsLinkEnable;
        public bool IsTermsAndConditionsLinkEnable
        {
            get => _isTermsAndConditionsLinkEnable;
            set
            {
                _isTermsAndConditionsLinkEnable = value;
                RaisePropertyChanged(() => IsTermsAndConditionsLinkEnable);
            }
        }

        /// <summary>
        /// The four flags below are maintained together by HandleTMBluetoothDongleSelection and
        /// HandleUsbDongleSelection; the Bluetooth and USB flags are never both set by them.
        /// </summary>
        private bool isTMBluetoothDongleSelected;
        public bool IsTMBluetoothDongleSelected
        {
            get => isTMBluetoothDongleSelected;
            set
            {
                isTMBluetoothDongleSelected = value;
                RaisePropertyChanged("IsTMBluetoothDongleSelected");
            }
        }
        private bool isUsbDongleSelected;
        public bool IsUsbDongleSelected
        {
            get => isUsbDongleSelected;
            set
            {
                isUsbDongleSelected = value;
                RaisePropertyChanged("IsUsbDongleSelected");
            }
        }
        private bool isSteSensorSelected;
        public bool IsSteSensorSelected
        {
            get => isSteSensorSelected;
            set
            {
                isSteSensorSelected = value;
                RaisePropertyChanged("IsSteSensorSelected");
            }
        }
        private bool isSigfoxSensorSelected;
        public bool IsSigfoxSensorSelected
        {
            get => isSigfoxSensorSelected;
            set
            {
                isSigfoxSensorSelected = value;
                RaisePropertyChanged("IsSigfoxSensorSelected");
            }
        }

        /// <summary>
        /// Localized option labels, loaded in Initialize. Until then they are null, so any option
        /// list built earlier carries null Values.
        /// </summary>
        private string startingSideLeftString;
        private string startingSideRightString;
        private string readDirectionAnticlockwiseString;
        private string readDirectionClockwiseString;
        private string tyreDirectionInnerString;
        private string tyreDirectionOuterString;
        /// <summary>
        /// Filled from GetLanguagesAsync in Initialize. While it is null, GetLanguageList returns
        /// its built-in list.
        /// </summary>
        private List<Languages> LanguageList;
        private string _selectedLanguageCode;
        private string _selectedLanguageDisplay;

        /// <summary>
        /// Called from OnSelectedMessage before SelectedLanguageCode is assigned there, so the key
        /// is copied from the parameter first. Marks the change so SaveAsync downloads language
        /// resources.
        /// </summary>
        private async void LanguageSelectionChange(object parameter)
        {
            // During the first load the selection is ignored completely: IsLanguageChanged is not
            // set and no save runs.
            if (!IsFirstLoad)
            {
                if (parameter != null)
                {
                    // The parameter must be a SearchViewHelper; any other object makes the cast
                    // throw.
                    var selectedLanguage = (SearchViewHelper)parameter;
                    SelectedLanguageCode = selectedLanguage.Key;
                }
                IsLanguageChanged = true;
                SaveCommand.Execute();
            }
        }

        private string _MasterSyncMessage;

        /// <summary>
        /// These labels are resolved from ResourceLoader on every read. SaveAsync raises change
        /// notifications for three of them after a language change, so bindings fetch the text in
        /// the new language.
        /// </summary>
        public string ProbeInformationText { get { return ResourceLoader.GetString("ProbeInformation"); } }
        public string TermsAndConditionsText { get { return ResourceLoader.GetString("lblTermAndCondition"); } }
        public string PrivacyPolicyText { get { return ResourceLoader.GetString("lblPrivacyPolicy"); } }
        public string LegalText { get { return ResourceLoader.GetString("LabelText_Legal"); } }

        /// <summary>
        /// Only synchronous values are seeded here. Lookups that need awaiting are done in
        /// Initialize or in the async void helpers started at the end: ConfigureBluetooth reads the
        /// current connection and SetDongleSelectionDefaultValues restores the dongle mode.
        /// </summary>
        public SettingsPageViewModel(IResourceLoader resourceLoader,
                                     IPlatformService platformService,
                                     IMasterService masterService,
                                     ISessionService sessionService,
                                     IFleetService fleetService,
                                     IAccountService accountService,
                                     IMvxMessenger messenger,
                                     IUntrackedInspectionService untrackedInspectionService,
                                     IScrappedInspectionService scrappedInspectionsService,
                                     ITrackedTireService trackedTireService,
                                     IVehicleService vehicleService,
                                     IMvxNavigationService navigationService,
                                     IBluetoothService bluetoothService,
                                     IDownSyncService downSyncService,
                                     IAnalyticsService analyticsService,
                                     IUnSyncPhotoService unSyncPhotoService)
        {
            ResourceLoader = resourceLoader;
            _platformService = platformService;
            _accountService = accountService;
            _masterService = masterService;
            _sessionService = sessionService;
            _fleetService = fleetService;
            _scrappedInspectionService = scrappedInspectionsService;
            _vehicleService = vehicleService;
            _trackedTireService = trackedTireService;
            _untrackedInspectionService = untrackedInspectionService;
            _messenger = messenger;
            _navigationService = navigationService;
            _bluetoothService = bluetoothService;
            _downSyncService = downSyncService;
            _analyticsService = analyticsService;
            this.unSyncPhotoService = unSyncPhotoService;
            // Each action wraps a private handler. OnSelectedMessage calls them after storing a
            // selection, and the starting-side, tyre-direction and read-direction handlers all end
            // in a full save.
            StartingSideSelectedAction = new Action<object>(StartingSideSelectedChange);
            TyreDirectionSelectedAction = new Action<object>(TyreDirectionSelectedChange);
            ReadDirectionSelectedAction = new Action<object>(ReadDirectionSelectedChange);
            LanguageSelectedAction = new Action<object>(LanguageSelectionChange);

            InnerFirst = ResourceLoader.GetString("TyreDirectionInner");
            OuterFirst = ResourceLoader.GetString("TyreDirectionOuter");

            // Read once. Later code works on this object, while LoadTabVisibility reads
            // CurrentUser again for the role.
            _user = _accountService.CurrentUser;

            GoBackCommand = new MvxCommand(DoGoBack);
            // Must be created before the ValveCap, ExtensionValve and UseQRCode assignments
            // further down, because their setters can call SaveCommand; moving them above this
            // line would dereference a null command.
            SaveCommand = new MvxAsyncCommand(SaveAsync);
            RefreshCommand = new MvxAsyncCommand(RefreshMasterData);
            BluetoothConnectCommand = new MvxCommand(BluetoothConnectAsync);
            ShowBluetoothDevicesCommand = new MvxCommand(ShowBluetoothDevices);
            TMBluetoothDongleSelectionCommand = new MvxCommand(HandleTMBluetoothDongleSelection);
            UsbDongleSelectionCommand = new MvxCommand(HandleUsbDongleSelection);
            NavigateToProbeInformationPageCommand = new MvxAsyncCommand(NavigateToProbeInformationPage);
            TermsAndConditionsCommand = new MvxAsyncCommand(GoTermsAndConditionsPage);
            PrivacyPolicyCommand = new MvxAsyncCommand(GoPrivacyPolicyPage);
            // Tokens are static so a new instance can drop the previous instance's subscription;
            // only one handler per message type stays live.
            if (bluetoothtoken != null)
            {
                messenger.Unsubscribe<BluetoothMessageReceived>(bluetoothtoken);
                bluetoothtoken = null;
            }
            // After the block above the token is always null, so this subscribes on every
            // construction.
            if (bluetoothtoken == null)
            {
                bluetoothtoken = _messenger.Subscribe<BluetoothMessageReceived>(BluetoothMessageReceivedHandler);
            }
            if (changePivottoken != null)
            {
                messenger.Unsubscribe<NavigationActionMessage>(changePivottoken);
                changePivottoken = null;
            }
            if (changePivottoken == null)
            {
                changePivottoken = _messenger.Subscribe<NavigationActionMessage>(ChangePivotItem);
            }

            // Seeded so that SaveAsync writes the current language code back unchanged when the
            // user never opens the language list.
            SelectedLanguageCode = _user.LanguageCode;
            // Enum.GetName turns the stored byte into a member name such as "Clockwise", and
            // SaveAsync turns it back with Enum.Parse. The stored value must name a defined
            // member, otherwise GetName gives null and the later parse fails.
            SelectedReadDirection = Enum.GetName(typeof(ReadDirection), _user.ReadDirection);
            SelectedTyreDirection = Enum.GetName(typeof(TyreDirection), _user.TyreDirection);
            // Uses the tyreDirection strings before Initialize loads them, so Value is null here;
            // FirstOrDefault throws if the stored value names neither option.
            SelectedTyreDirectionString = GetTireDirectionList().Where(a => a.Key == SelectedTyreDirection).FirstOrDefault().Value;
            // Only the key is set here; SelectedStartingSideString is filled in Initialize, once
            // the labels are loaded.
            SelectedStartingSide = Enum.GetName(typeof(StartingSide), _user.StartingSide);

            OriginalTheme = _user.AppTheme;
            OriginalLanguage = _user.LanguageCode;
            OriginalValveCap = _user.ValveCap;
            OriginalExtnValve = _user.ExtensionValve;
            // Read from the DownloadedDataHelper singleton rather than _user, which matches where
            // SaveAsync writes it.
            OriginalActivatekPaConverstion = DownloadedDataHelper.GetInstance().IsKPAConvActivated;
            OriginalUserQRCode = _user.UseQRCode;
            OriginalUserRFID = _user.UseRFID;
            OriginalTPMSModule = _user.TPMSModule;

            // The command parameter is the list name, for example "LANGUAGES" or "DEFAULTFLEET",
            // which is passed to the string overload of GoSearchCommand.
            SearchCommand = new MvxCommand<string>((param) =>
            {
                GoSearchCommand(param);
            });

            // Same single-subscriber rule for search results, so one selection is not handled by
            // two settings pages.
            if (_searchToken != null)
            {
                _messenger.Unsubscribe<SearchOptionSelectedMessage>(_searchToken);
                _searchToken = null;
            }
            if (_searchToken == null)
            {
                _searchToken = _messenger.Subscribe<SearchOptionSelectedMessage>(OnSelectedMessage);
            }

            // These setters run in the constructor, before Initialize; values equal to the
            // Original* fields set above, so the Android save branches do not run here.
            ValveCap = _user.ValveCap;
            ExtensionValve = _user.ExtensionValve;
            // UseQRCode saves only once InitializeTask has completed, so this assignment does not
            // save.
            UseQRCode = _user.UseQRCode;
            UseRFID = _user.UseRFID;
            TPMSModule = _user.TPMSModule;
            IsTrackedByHours = _user.IsTrackByHours;
            TreadDepth = null;
            Pressure = null;
            IsFocusedRTD = false;
            IsFocusedPressure = false;
            Title = ResourceLoader.GetString("lblSetting");

            // Reads the service's current connection, so the page shows a probe that is already
            // connected when it opens.
            ConfigureBluetooth();
            // Async void; the stored dongle choice can be applied after the constructor returns.
            SetDongleSelectionDefaultValues();
        }

        /// <summary>
        /// Unsubscribes before subscribing because several instances share the service; this keeps
        /// a single handler from this instance.
        /// </summary>
        private void ConfigureBluetooth()
        {
            // Name is null when no device is connected, which leaves the label empty.
            SelectedBluetoothDevice = _bluetoothService.ConnectedDevice?.Name;
            BluetoothConnected = _bluetoothService.IsDeviceConnected;
            UnsuscribeFromBluetoothConnectionEvents();
            SubscribeToBluetoothConnectionEvents();
        }
        private void SubscribeToBluetoothConnectionEvents()
        {
            _bluetoothService.DidConnectToDevice += OnBluetoothDeviceConnected;
            _bluetoothService.DidDisconnectFromDevice += OnBluetoothDeviceDisconnected;
        }

        private void UnsuscribeFromBluetoothConnectionEvents()
        {
            _bluetoothService.DidConnectToDevice -= OnBluetoothDeviceConnected;
            _bluetoothService.DidDisconnectFromDevice -= OnBluetoothDeviceDisconnected;
        }

        /// <summary>
        /// The event's string argument becomes the device label. The connected flag is read again
        /// from the service rather than assumed true.
        /// </summary>
        private void OnBluetoothDeviceConnected(object sender, string device)
        {
            SelectedBluetoothDevice = device;
            BluetoothConnected = _bluetoothService.IsDeviceConnected;
        }
        private void OnBluetoothDeviceDisconnected(object sender, string e)
        {
            // On disconnect the label is cleared and the flag read again from the service.
            SelectedBluetoothDevice = null;
            BluetoothConnected = _bluetoothService.IsDeviceConnected;
        }

        private void ShowBluetoothDevices()
        {
            // The returned navigation task is not awaited.
            _navigationService.Navigate<BluetoothSelectionViewModel>();
        }

        /// <summary>
        /// Drops every handler so the view can re-subscribe without duplicates.
        /// </summary>
        public void UnsubscribeshowLanguageListEvent()
        {
            if (this.showLanguageListEvent != null)
                this.showLanguageListEvent = null;
        }

        private async void SetDefaultFleet()
        {
            if (_user.DefaultFleet != null)
            {
                // The result is assigned as it comes; a null fleet goes through the DefaultFleet
                // setter, which clears the location and hides its row.
                var fleet = await _fleetService.GetFleetByIdAsync(_user.DefaultFleet.Value);
                DefaultFleet = fleet;
            }
        }

        private async void SetExclusiveLocation()
        {
            if (_user.ExclusiveLocation != null)
            {
                // The location is fetched by Id directly, without checking it against Depots.
                var depot = await _fleetService.GetFleetDepotsByIdAsync(_user.ExclusiveLocation.Value);
                ExclusiveLocation = depot;
            }
        }


        /// <summary>
        /// Runs on every appearance. It re-enables the legal links disabled by their commands and
        /// attaches the dongle events that ViewDisappeared detaches.
        /// </summary>
        public override void ViewAppeared()
        {
            base.ViewAppeared();
            IsPrivacyPolicyLinkEnable = true;
            IsTermsAndConditionsLinkEnable = true;

            // The children's own service events are attached by the two calls below; this call
            // attaches this page to the children's attach-status events.
            SubscribeToUsbDongleServiceEvents();
            LdlDongleConnectionViewModel.SubscribeToAllLdlServiceEvents();
            SteDongleConnectionViewModel.SubscribeToAllSteServiceEvents();
        }

        public override void ViewDisappeared()
        {
            base.ViewDisappeared();

            LdlDongleConnectionViewModel.UnsubscribeToAllLdlServiceEvents();
            SteDongleConnectionViewModel.UnsubscribeToAllSteServiceEvents();
            UnsubscribeToUsbDongleServiceEvents();
        }

        /// <summary>
        /// Android only; unsubscribes first so repeated ViewAppeared calls do not attach the
        /// handler twice.
        /// </summary>
        public void SubscribeToUsbDongleServiceEvents()
        {
            if (ApplicationHelper.SelectedPlatform == ApplicationHelper.ApplicationPlatform.Android)
            {
                UnsubscribeToUsbDongleServiceEvents();
                // One shared handler for both dongle types, because HandleUsbDongleSelection reads
                // the attach state of both children.
                LdlDongleConnectionViewModel.DongleAttachedStatusChanged += DongleAttachedStatusChanged;
                SteDongleConnectionViewModel.DongleAttachedStatusChanged += DongleAttachedStatusChanged;
            }
        }

        public void UnsubscribeToUsbDongleServiceEvents()
        {
            if (ApplicationHelper.SelectedPlatform == ApplicationHelper.ApplicationPlatform.Android)
            {
                LdlDongleConnectionViewModel.DongleAttachedStatusChanged -= DongleAttachedStatusChanged;
                SteDongleConnectionViewModel.DongleAttachedStatusChanged -= DongleAttachedStatusChanged;
            }
        }

        /// <summary>
        /// isAttached is ignored; HandleUsbDongleSelection reads the state of both dongles again
        /// instead.
        /// </summary>
        private void DongleAttachedStatusChanged(object sender, bool isAttached)
        {
            HandleUsbDongleSelection();
        }

        /// <summary>
        /// Opening the language list is refused while offline or while unsynced work exists,
        /// because a language change refreshes master data.
        /// </summary>
        public async void GoSearchCommand(string param)
        {
            // ToUpper throws if param is null.
            if (param.ToUpper() == "LANGUAGES" && await CheckForUnsyncedData() == true)
                return;

            // SourceList never returns null; unknown sources give an empty list.
            var sourceList = SourceList(param);
            if (sourceList == null) return;
            if (ApplicationHelper.SelectedPlatform == ApplicationHelper.ApplicationPlatform.iOS)
            {
                // iOS receives only the list. Other platforms receive the list together with param
                // as PageType, so the search screen knows which list it shows.
                await _navigationService.Navigate<SearchViewModel, List<SearchViewHelper>>(sourceList);
            }
            else
            {
                var bundle = new SearchViewWithPageTypeHelper();
                bundle.SearchViewHelperList = sourceList;
                bundle.PageType = param;
                await _navigationService.Navigate<SearchWithAddViewModel, SearchViewWithPageTypeHelper>(bundle);
            }
        }

        /// <summary>
        /// The link is disabled while navigating to stop double taps. It is re-enabled on failure
        /// or in ViewAppeared on return.
        /// </summary>
        private async Task GoTermsAndConditionsPage()
        {
            if (IsTermsAndConditionsLinkEnable)
            {
                IsTermsAndConditionsLinkEnable = false;
                // The network is checked only after the link is disabled, so a second tap during
                // the check is refused.
                if (!await _platformService.IsConnectedToNetwork())
                {
                    await Belvabex.Common.App.Core.Utilities.Dialogs.UserDialogs.ShowMessageAsync(ResourceLoader.GetString("InternetConnetionRequired"), "Not Connected");
                    IsTermsAndConditionsLinkEnable = true;
                    return;
                }
                // The link stays disabled after a successful navigation; ViewAppeared enables it
                // again when this page comes back.
                await _navigationService.Navigate<LegalDocumentPageViewModel, LegalDocument>(LegalDocument.TermsAndConditions);
            }
        }

        private async Task GoPrivacyPolicyPage()
        {
            // Same double-tap guard and network check as the terms page, with its own flag.
            if (IsPrivacyPolicyLinkEnable)
            {
                IsPrivacyPolicyLinkEnable = false;
                if (!await _platformService.IsConnectedToNetwork())
                {
                    await Belvabex.Common.App.Core.Utilities.Dialogs.UserDialogs.ShowMessageAsync(ResourceLoader.GetString("InternetConnetionRequired"), "Not Connected");
                    IsPrivacyPolicyLinkEnable = true;
                    return;
                }
                await _navigationService.Navigate<LegalDocumentPageViewModel, LegalDocument>(LegalDocument.PrivacyPolicy);
            }
        }

        /// <summary>
        /// Unlike the string overload, iOS and all other non-Android platforms use SearchViewModel;
        /// navigation is not awaited. ToList throws on a null array before the null check.
        /// </summary>
        public void GoSearchCommand(SearchViewHelper[] sourceList)
        {
            // A non-null array gives a non-null list, so the following null check never returns
            // early.
            var searchList = sourceList.ToList();

            if (searchList == null) return;
            if (ApplicationHelper.SelectedPlatform != ApplicationHelper.ApplicationPlatform.Android)
            {
                _navigationService.Navigate<SearchViewModel, List<SearchViewHelper>>(searchList);
            }
            else
            {
                var bundle = new SearchViewWithPageTypeHelper();
                bundle.SearchViewHelperList = searchList;
                // PageType is the fixed value "Setting" here, not a list name as in the string
                // overload.
                bundle.PageType = "Setting";
                _navigationService.Navigate<SearchWithAddViewModel, SearchViewWithPageTypeHelper>(bundle);
            }
        }
        /// <summary>
        /// async void message handler. Each selected item carries its list type in AdditionalKey,
        /// set by the matching Get*List builder.
        /// </summary>
        public async void OnSelectedMessage(SearchOptionSelectedMessage selectedMessage)
        {
            // Fleet and location entries carry Key string.Empty, not null, so they pass this
            // check; only a null Helper or a null Key is dropped.
            if (selectedMessage.Helper != null && selectedMessage.Helper.Key != null)
            {
                // Upper-casing lets "DefaultFleet" and "DEFAULTFLEET" match the same case. A null
                // AdditionalKey gives null and matches no case, so that selection is ignored.
                switch (selectedMessage.Helper.AdditionalKey?.ToUpper())
                {
                    case "LANGUAGES":
                        // The action runs before the two assignments below. It copies the key
                        // itself and, once the first load is over, starts the save.
                        LanguageSelectedAction(selectedMessage.Helper);
                        SelectedLanguageCode = selectedMessage.Helper.Key;
                        SelectedLanguageDisplay = selectedMessage.Helper.Value;
                        break;

                    case "STARTINGSIDE":
                        SelectedStartingSide = selectedMessage.Helper.Key;
                        SelectedStartingSideString = selectedMessage.Helper.Value;
                        // Lets the property-changed notifications reach the view before the save
                        // reads the Selected* values.
                        await Task.Delay(50);
                        this.StartingSideSelectedAction(null);
                        break;

                    case "TIREDIRECTION":
                        SelectedTyreDirection = selectedMessage.Helper.Key;
                        SelectedTyreDirectionString = selectedMessage.Helper.Value;
                        await Task.Delay(50);
                        this.TyreDirectionSelectedAction(null);
                        break;

                    case "READDIRECTION":
                        SelectedReadDirection = selectedMessage.Helper.Key;
                        SelectedReadDirectionString = selectedMessage.Helper.Value;
                        await Task.Delay(50);
                        this.ReadDirectionSelectedAction(null);
                        break;

                    case "SELECTPROBE":
                        SelectedBluetoothDevice = selectedMessage.Helper.Value;
                        // Only the label is stored; the view handles the probe through the event,
                        // raised with null sender and args.
                        this.onProbeDeviceSelected?.Invoke(null, null);
                        break;

                    case "SELECTDONGLE":
                        SelectedBluetoothDongle = selectedMessage.Helper.Value;
                        // Only the dongle label is stored and the event raised; no save runs here.
                        this.TireMatricsDeviceSelected?.Invoke(null, EventArgs.Empty);
                        break;
                    case "DEFAULTFLEET":
                        // The "PleaseSelect" entry has Id 0 and matches no fleet, so choosing it
                        // clears DefaultFleet to null.
                        DefaultFleet = this.Fleets.FirstOrDefault(x => x.Id == selectedMessage.Helper.Id);
                        // Awaited directly instead of going through SaveCommand, so the handler
                        // continues only after the save finishes.
                        await SaveAsync();
                        break;
                    case "EXCLUSIVELOCATION":
                        // The "PleaseSelect" entry has Id 0 as well, so choosing it clears the
                        // location.
                        ExclusiveLocation = Depots.FirstOrDefault(x => x.Id == selectedMessage.Helper.Id);
                        await SaveAsync();
                        break;
                }
            }
        }

        /// <summary>
        /// Matching is done on the upper-cased name, but the name as given is passed to the
        /// builders as AdditionalKey. OnSelectedMessage upper-cases it again, so the caller's
        /// casing does not matter.
        /// </summary>
        public List<SearchViewHelper> SourceList(string source)
        {
            // Returned only from the default case, so an unknown list name gives an empty list
            // rather than null.
            var sourceList = new List<SearchViewHelper>();
            switch (source.ToUpper())
            {
                case "LANGUAGES":
                    return GetLanguageList();

                case "STARTINGSIDE":
                    return GetStartingSideList(source);

                case "TIREDIRECTION":
                    return GetTireDirectionList();

                case "READDIRECTION":
                    return GetReadDirectionList(source);

                case "DEFAULTFLEET":
                    return GetFleetList(source);

                case "EXCLUSIVELOCATION":
                    return GetLocationsList(source);

                default:
                    return sourceList;
            }
        }

        private List<SearchViewHelper> GetLocationsList(string source)
        {
            // Key is left empty; callers match locations and fleets by Id, not by Key.
            var fleets = Depots.Select(d => new SearchViewHelper()
            {
                Id = d.Id,
                Value = d.DisplayName,
                Key = string.Empty,
                AdditionalKey = source
            }).ToList();

            // Position 0 is always the "none" choice, with Id 0 so it matches no real item.
            fleets.Insert(0, new SearchViewHelper()
            {
                Id = 0,
                Value = this["PleaseSelect"],
                Key = string.Empty,
                AdditionalKey = source
            });
            return fleets;
        }

        /// <summary>
        /// Same shape as the location list. Example: fleets with Ids 7 and 9 give [0
        /// "PleaseSelect", 7, 9], and choosing row 0 sets DefaultFleet to null.
        /// </summary>
        private List<SearchViewHelper> GetFleetList(string source)
        {
            var fleets = Fleets.Select(f => new SearchViewHelper()
            {
                Id = f.Id,
                Value = f.Name,
                Key = string.Empty,
                AdditionalKey = source
            }).ToList();

            fleets.Insert(0, new SearchViewHelper()
            {
                Id = 0,
                Value = this["PleaseSelect"],
                Key = string.Empty,
                AdditionalKey = source
            });
            return fleets;
        }

        private List<SearchViewHelper> GetStartingSideList(string source)
        {
            return new List<SearchViewHelper>()
            {
                new SearchViewHelper()
                {
                    // Id -1 marks fixed choices that are matched by Key, which must equal an enum
                    // member name for SaveAsync's Enum.Parse.
                    Id = -1,
                    Key = "Left",
                    Value = startingSideLeftString,
                    AdditionalKey = source
                },
                new SearchViewHelper()
                {
                    Id = -1,
                    Key = "Right",
                    Value = startingSideRightString,
                    AdditionalKey = source
                }
            };
        }

        private List<SearchViewHelper> GetTireDirectionList()
        {
            return new List<SearchViewHelper>()
            {
                new SearchViewHelper()
                {
                    // Always tagged TIREDIRECTION regardless of the requested source, so the
                    // constructor lookup can use it.
                    Id = -1,
                    Key = "InnerFirst",
                    Value = tyreDirectionInnerString,
                    AdditionalKey = "TIREDIRECTION"
                },
                new SearchViewHelper()
                {
                    Id = -1,
                    Key = "OuterFirst",
                    Value = tyreDirectionOuterString,
                    AdditionalKey = "TIREDIRECTION"
                }
            };
        }

        /// <summary>
        /// Keys "Anticlockwise" and "Clockwise" must match ReadDirection member names. Initialize
        /// maps stored value 0 to the anticlockwise label.
        /// </summary>
        private List<SearchViewHelper> GetReadDirectionList(string source)
        {
            return new List<SearchViewHelper>()
            {
                new SearchViewHelper()
                {
                    Id = -1,
                    Key = "Anticlockwise",
                    Value = readDirectionAnticlockwiseString,
                    AdditionalKey = source
                },
                new SearchViewHelper()
                {
                    Id = -1,
                    Key = "Clockwise",
                    Value = readDirectionClockwiseString,
                    AdditionalKey = source
                }
            };
        }

        /// <summary>
        /// Uses the downloaded list when present, otherwise a built-in list. Built-in entries have
        /// no AdditionalKey, so OnSelectedMessage ignores their selection.
        /// </summary>
        private List<SearchViewHelper> GetLanguageList()
        {
            var list = new List<SearchViewHelper>();
            if (LanguageList != null)
            {
                // Each downloaded language is tagged "LANGUAGES", so OnSelectedMessage sends its
                // selection to the language branch.
                foreach (var lang in LanguageList)
                {
                    list.Add(new SearchViewHelper()
                    {
                        Id = -1,
                        Key = lang.Code,
                        Value = lang.Name,
                        AdditionalKey = "LANGUAGES"
                    });
                }
            }
            else
            {
                // Fallback entries, each keyed by a culture code with its display name as Value.
                list.Add(new SearchViewHelper() { Id = -1, Key = "ar-EG", Value = "Arabic - Eygpt" });
                list.Add(new SearchViewHelper() { Id = -1, Key = "ar-JO", Value = "Arabic - Jordan" });
                list.Add(new SearchViewHelper() { Id = -1, Key = "id", Value = "Bahasa Indonesia" });
                list.Add(new SearchViewHelper() { Id = -1, Key = "cs-CZ", Value = "Čeština - Česká republika" });
                list.Add(new SearchViewHelper() { Id = -1, Key = "zh-CN", Value = "Chinese - China" });
                list.Add(new SearchViewHelper() { Id = -1, Key = "zh-HK", Value = "Chinese - Hong Kong" });
                list.Add(new SearchViewHelper() { Id = -1, Key = "zh-SG", Value = "Chinese - Singapore" });
                list.Add(new SearchViewHelper() { Id = -1, Key = "zh-TW", Value = "Chinese - Taiwan" });
                list.Add(new SearchViewHelper() { Id = -1, Key = "zh-CNT", Value = "Chinese - Traditional" });
                list.Add(new SearchViewHelper() { Id = -1, Key = "da-DK", Value = "Danish - Denmark" });
                list.Add(new SearchViewHelper() { Id = -1, Key = "de", Value = "Deutsch" });
                list.Add(new SearchViewHelper() { Id = -1, Key = "en-AU", Value = "English - Australia" });
                list.Add(new SearchViewHelper() { Id = -1, Key = "en-CA", Value = "English - Canada" });
                list.Add(new SearchViewHelper() { Id = -1, Key = "en-IN", Value = "English - India" });
                list.Add(new SearchViewHelper() { Id = -1, Key = "en-NZ", Value = "English - New Zealand" });
                list.Add(new SearchViewHelper() { Id = -1, Key = "en-PH", Value = "English - Philippines" });
                list.Add(new SearchViewHelper() { Id = -1, Key = "en-ZA", Value = "English - South Africa" });
                list.Add(new SearchViewHelper() { Id = -1, Key = "en-GB", Value = "English - UK" });
                list.Add(new SearchViewHelper() { Id = -1, Key = "en-US", Value = "English - United States" });
                list.Add(new SearchViewHelper() { Id = -1, Key = "es-AR", Value = "Español - Argentina" });
                list.Add(new SearchViewHelper() { Id = -1, Key = "es-CL", Value = "Español - Chile" });
                list.Add(new SearchViewHelper() { Id = -1, Key = "es-CO", Value = "Español - Colombia" });
                list.Add(new SearchViewHelper() { Id = -1, Key = "es-CR", Value = "Español - Costa Rica" });
                list.Add(new SearchViewHelper() { Id = -1, Key = "es", Value = "Español - España" });
                list.Add(new SearchViewHelper() { Id = -1, Key = "es-MX", Value = "Español - México" });
                list.Add(new SearchViewHelper() { Id = -1, Key = "es-VE", Value = "Español - Venezuela" });
                list.Add(new SearchViewHelper() { Id = -1, Key = "fi-FI", Value = "Finnish - Finland" });
                list.Add(new SearchViewHelper() { Id = -1, Key = "fr", Value = "Français" });
                list.Add(new SearchViewHelper() { Id = -1, Key = "it", Value = "Italiano" });
                list.Add(new SearchViewHelper() { Id = -1, Key = "lo-LA", Value = "Lao(Lao P.D.R)" });
                list.Add(new SearchViewHelper() { Id = -1, Key = "hu-HU", Value = "Magyar - Magyarország" });
                list.Add(new SearchViewHelper() { Id = -1, Key = "my-MM", Value = "Myanmar" });
                list.Add(new SearchViewHelper() { Id = -1, Key = "nl-NL", Value = "Nederlands" });
                list.Add(new SearchViewHelper() { Id = -1, Key = "pl-PL", Value = "Polish - Poland" });
                list.Add(new SearchViewHelper() { Id = -1, Key = "pt", Value = "Português" });
                list.Add(new SearchViewHelper() { Id = -1, Key = "pt-BR", Value = "Português - Brasil" });
                list.Add(new SearchViewHelper() { Id = -1, Key = "ro-RO", Value = "Romanian" });
                list.Add(new SearchViewHelper() { Id = -1, Key = "ru", Value = "Russian" });
                list.Add(new SearchViewHelper() { Id = -1, Key = "sv-SE", Value = "Swedish" });
                list.Add(new SearchViewHelper() { Id = -1, Key = "th", Value = "Thai" });
                list.Add(new SearchViewHelper() { Id = -1, Key = "vi", Value = "Vietnamese" });
                list.Add(new SearchViewHelper() { Id = -1, Key = "km-KH", Value = "ភាសាខ្មែរ" });
                list.Add(new SearchViewHelper() { Id = -1, Key = "ko", Value = "한국어" });
                list.Add(new SearchViewHelper() { Id = -1, Key = "ja", Value = "日本語" });



            }

            return list;
        }

        /// <summary>
        /// Only the About header is handled; other headers are ignored.
        /// </summary>
        private void ChangePivotItem(NavigationActionMessage obj)
        {
            // The comparison is exact and case-sensitive; a header in any other casing is ignored.
            if (obj.Header == "SETTING_ABOUT_PIVOTITEM")
            {
                onIndexChanged?.Invoke("About");
            }
        }

        private void BluetoothMessageReceivedHandler(BluetoothMessageReceived obj)
        {
            // The first character selects the reading: 'T' for tread depth, 'P' for pressure.
            // Other prefixes are ignored, and an empty message fails at the index.
            if (obj.Message.ToCharArray()[0] == 'T')
            {
                // Every character other than digits and dots is removed before parsing with the
                // invariant culture, so '.' is the decimal separator on any device locale.
                // Example: "T12.5" gives "12.5" and then 12.5.
                TreadDepth = Convert.ToDouble(Regex.Replace(obj.Message, "[^0-9.]", ""), CultureInfo.InvariantCulture);
                // After a tread depth reading, focus moves to pressure, and after pressure back to
                // tread depth, so readings alternate.
                IsFocusedPressure = true;
                // The sound plays on a pool thread and is not awaited, so the handler returns at
                // once.
                Task.Run(async () => await _platformService.PlaySound("rtd.wav", 1));
            }
            else if (obj.Message.ToCharArray()[0] == 'P')
            {
                Pressure = Convert.ToDouble(Regex.Replace(obj.Message, "[^0-9.]", ""), CultureInfo.InvariantCulture);
                IsFocusedRTD = true;
                // Pressure mirrors the tread depth branch, with its own sound and focus moved back
                // to tread depth.
                Task.Run(async () => await _platformService.PlaySound("pressure.wav", 1));
            }
        }

        private void StartingSideSelectedChange(object parameter)
        {
            // The parameter is ignored; the full save copies every setting, including the new
            // starting side.
            SaveCommand.Execute();
        }

        /// <summary>
        /// Only disconnects; when no device is connected it just resets the flag. Connecting is
        /// done from the device list.
        /// </summary>
        private void BluetoothConnectAsync()
        {
            if (_bluetoothService.IsDeviceConnected)
            {
                // Not awaited; BluetoothConnected is updated later by the disconnect event
                // handler.
                _bluetoothService.DisconnectDeviceAsync();
            }
            else
            {
                BluetoothConnected = false;
            }
        }

        /// <summary>
        /// Forwards dongle readings through the same message path as Bluetooth probes.
        /// </summary>
        public void DongleValueUpdated(string message)
        {
            // Published through the messenger, so it is handled by whichever instance holds the
            // static subscription, not necessarily this one.
            _messenger.Publish(new BluetoothMessageReceived(this) { Message = message });
        }

        /// <summary>
        /// The settings tab is shown only if the role lists this feature key (case-insensitive);
        /// without a role or a matching feature it keeps its current value.
        /// </summary>
        private async Task LoadTabVisibility()
        {
            if (_accountService.CurrentUser.RoleId != null)
            {
                // RoleId is checked for null above, so .Value is safe to read here.
                var permissionFeatures = await _accountService.GetUserRoleFeatureByRoleIdAsync(_accountService.CurrentUser.RoleId.Value);
                if (permissionFeatures != null)
                {
                    // Both sides are lower-cased for the comparison, and the first matching
                    // feature wins.
                    var intellitireSettingsTabFeature = permissionFeatures.Where(a => a.Key.ToLower() == "FleetTracker.TireDB.FitAndRem.View".ToLower()).FirstOrDefault();
                    if (intellitireSettingsTabFeature != null)
                    {
                        IntellitireSettingsVisibility = intellitireSettingsTabFeature.IsAllowed;
                    }
                }
            }
        }

        public void Prepare(string parameter)
        {
            // MvvmCross calls Prepare before Initialize, so the parameter is ready when Initialize
            // passes it on.
            prepareParameter = parameter;
        }

        /// <summary>
        /// Prepare() stores the parameter before this runs; the inner overload is not awaited, so
        /// base.Initialize() can complete before loading does.
        /// </summary>
        public override async Task Initialize()
        {
            // The returned work is not awaited; base.Initialize runs while languages and fleets
            // are still loading.
            Initialize(prepareParameter);
            await base.Initialize();
        }

        /// <summary>
        /// Runs as async void from Initialize(), so Initialize() returns before this finishes;
        /// callers must wait for onLoaded, not the returned task. IsFirstLoad stays true until the
        /// end, which keeps language selection from saving while the screen fills.
        /// </summary>
        public async void Initialize(string parameter)
        {
            // While true, LanguageSelectionChange ignores selections, so setting
            // SelectedLanguageDisplay below cannot trigger a save.
            IsFirstLoad = true;
            // Set before the first await so the page shows as busy during loading; it is cleared
            // at the end, before onLoaded.
            IsLoading = true;
            IsLanguageChanged = false;

            // Not awaited (async void); DefaultFleet may be assigned after this method finishes,
            // and its setter clears ExclusiveLocation and reloads Depots.
            SetDefaultFleet();
            await LoadTabVisibility();
            try
            {
                LanguageList = await _masterService.GetLanguagesAsync();
                // Built from the downloaded list, or from the built-in list if GetLanguagesAsync
                // returned null.
                LanguageItems = GetLanguageList();
                // FirstOrDefault returns null when the user's code is not in the list, and .Value
                // then throws; the catch only logs it and leaves SelectedLanguageDisplay unset.
                SelectedLanguageDisplay = GetLanguageList().Where(a => a.Key == _user.LanguageCode).FirstOrDefault().Value;
            }
            catch (Exception ex)
            {
                _analyticsService.TrackError(ex);

            }
            // Read by DoGoBack, where "10" sends the user back to the fleets page.
            BackButtonPage = parameter;
            // An empty or missing AppTheme falls back to Light; any value other than "LIGHT" (any
            // case) is Dark.
            ApplicationHelper.SelectedTheme = (DownloadedDataHelper.GetInstance().UserInfo == null || string.IsNullOrEmpty(DownloadedDataHelper.GetInstance().UserInfo.AppTheme) || DownloadedDataHelper.GetInstance().UserInfo.AppTheme.ToUpper() == "LIGHT")
                    ? ApplicationHelper.ApplicationTheme.Light
                    : ApplicationHelper.ApplicationTheme.Dark;

            // On Android this setter calls SaveAsync when the value differs from
            // OriginalActivatekPaConverstion, which was read from the same source in the
            // constructor.
            ActivatekPaConverstion = DownloadedDataHelper.GetInstance().IsKPAConvActivated;
            // Loaded only after the awaits above; lists and labels that need these strings must be
            // built after this point.
            lightThemeString = this["ThemeLight"];
            darkThemeString = this["ThemeDark"];
            startingSideLeftString = this["StatingSideLeft"];
            startingSideRightString = this["StatingSideRight"];
            tyreDirectionInnerString = this["TyreDirectionInner"];
            tyreDirectionOuterString = this["TyreDirectionOuter"];
            readDirectionClockwiseString = this["ReadDirectionClockwise"];
            readDirectionAnticlockwiseString = this["ReadDirectionAnticlockwise"];
            // The enum member name is used as display text.
            PressureUnit = Enum.GetName(typeof(PressureUnit), _user.PressureUnit);
            SelectedReadDirection = Enum.GetName(typeof(ReadDirection), _user.ReadDirection);
            // Relies on enum value 0 being the first option; any non-zero value maps to the second
            // string.
            SelectedReadDirectionString = _user.ReadDirection == 0 ? readDirectionAnticlockwiseString : readDirectionClockwiseString;
            SelectedTyreDirection = Enum.GetName(typeof(TyreDirection), _user.TyreDirection);
            SelectedTyreDirectionString = _user.TyreDirection == 0 ? tyreDirectionInnerString : tyreDirectionOuterString;
            SelectedStartingSide = Enum.GetName(typeof(StartingSide), _user.StartingSide);
            SelectedStartingSideString = _user.StartingSide == 0 ? startingSideLeftString : startingSideRightString;
            // Awaited so that Fleets is filled before onLoaded fires; the DEFAULTFLEET picker
            // reads it.
            Fleets = await _fleetService.GetFleetsAsync();

            if (ApplicationHelper.SelectedPlatform == ApplicationHelper.ApplicationPlatform.iOS)
            {
                SelectedThemeString = ApplicationHelper.SelectedTheme == ApplicationHelper.ApplicationTheme.Light
                    ? lightThemeString : darkThemeString;
                // On iOS OriginalTheme holds the localized label, not the stored AppTheme value.
                OriginalTheme = SelectedThemeString;
            }
            else
            {
                // Reads the _selectedTheme field set at construction, not
                // ApplicationHelper.SelectedTheme assigned above, so the two can disagree.
                if (SelectedTheme)
                {
                    OriginalTheme = lightThemeString;
                    SelectedThemeString = lightThemeString;
                }
                else
                {
                    OriginalTheme = darkThemeString;
                    SelectedThemeString = darkThemeString;
                }
            }
            // Runs after the fleet lookup is only started; if SetDefaultFleet's DefaultFleet
            // assignment lands later, its setter clears the location set here.
            SetExclusiveLocation();
            // Cleared only after every awaited load above, so selections made while loading are
            // not saved.
            IsFirstLoad = false;
            IsLoading = false;
            // Tells the view that the labels, lists and theme strings are filled in.
            InvokeLoadedEvent();
        }

        public void InvokeLoadedEvent()
        {
            // Null sender and args; public so other code can raise the loaded signal again.
            this.onLoaded?.Invoke(null, null);
        }

        private void TyreDirectionSelectedChange(object parameter)
        {
            // Parameter ignored, as for the starting side; the full save picks up
            // SelectedTyreDirection.
            SaveCommand.Execute();
        }

        private void ReadDirectionSelectedChange(object parameter)
        {
            // Parameter ignored; the full save parses SelectedReadDirection back into the user's
            // byte field.
            SaveCommand.Execute();
        }

        public string SelectedLanguageCode
        {
            get { return _selectedLanguageCode; }
            // A plain setter with no save; saves come from LanguageSelectionChange and SaveAsync.
            set
            {
                _selectedLanguageCode = value;
                RaisePropertyChanged("SelectedLanguageCode");
            }
        }

        public string SelectedLanguageDisplay
        {
            get { return _selectedLanguageDisplay; }
            set
            {
                _selectedLanguageDisplay = value;
                RaisePropertyChanged("SelectedLanguageDisplay");
            }
        }

        public string MasterSyncMessage
        {
            get { return _MasterSyncMessage; }
            set
            {
                _MasterSyncMessage = value;
                RaisePropertyChanged("MasterSyncMessage");
            }
        }

        public string VersionNumber
        {
            // Computed on each read: the localized label, a space, then the platform's version
            // number.
            get { return this["VersionTextBlock"] + " " + _platformService.GetVersionNumber(); }
        }

        public string BuildNumber
        {
            get { return _platformService.GetBuildNumber(); }
        }

        public IMvxCommand ShowBluetoothDevicesCommand { get; set; }

        /// <summary>
        /// Unsubscribes but leaves the static tokens set, so the next constructor's Unsubscribe
        /// call is given a token that is already released.
        /// </summary>
        private void DoGoBack()
        {
            if (bluetoothtoken != null)
            {
                _messenger.Unsubscribe<BluetoothMessageReceived>(bluetoothtoken);
            }
            if (_searchToken != null)
            {
                _messenger.Unsubscribe<SearchOptionSelectedMessage>(_searchToken);
            }
            // Detaches the connect and disconnect handlers that ConfigureBluetooth attached.
            UnsuscribeFromBluetoothConnectionEvents();
            // "10" is the page parameter that sends the user back to the fleets page instead of
            // just closing.
            if (BackButtonPage == "10")
            {
                // Navigation to the fleets page is not awaited, so Close is requested while that
                // navigation may still be running.
                _navigationService.Navigate<FleetsPageViewModel, string>("NAVIGATE_TO_FLEET_AS_FLEET");
                _navigationService.Close(this);
            }
            else
            {
                _navigationService.Close(this);
            }
        }

        /// <summary>
        /// Android theme path: saves the user without copying other fields and raises
        /// onThemeChanged only when the stored AppTheme differs from OriginalTheme.
        /// </summary>
        private async Task SaveUserThemeAsync(ApplicationHelper.ApplicationTheme applicationTheme)
        {
            // Set before the label changes so the page shows as busy for the whole save.
            IsLoading = true;
            try
            {
                // The label changes before the save, so it shows the new theme even if the save
                // fails.
                SelectedThemeString = applicationTheme == ApplicationHelper.ApplicationTheme.Dark ? darkThemeString : lightThemeString;
                // The enum's ToString gives the member name. Example: switching to dark stores
                // "Dark"; if OriginalTheme differs, onThemeChanged fires and OriginalTheme becomes
                // "Dark", so switching back to light fires it again.
                _user.AppTheme = applicationTheme.ToString();
                if (await _accountService.SaveUserAsync(_user))
                {
                    if (!_user.AppTheme.Equals(OriginalTheme, StringComparison.OrdinalIgnoreCase))
                    {
                        onThemeChanged?.Invoke(null, null);
                        OriginalTheme = _user.AppTheme;
                    }
                }
            }
            catch (Exception ex)
            {
                _analyticsService.TrackError(ex);

            }
            finally
            {
                // Short delay before clearing the busy state.
                await Task.Delay(50);
                IsLoading = false;
            }
        }

        /// <summary>
        /// Copies every on-screen setting into _user and saves it; the byte casts assume the
        /// Selected* strings are valid enum names, or Enum.Parse throws before the try block.
        /// </summary>
        private async Task SaveAsync()
        {
            // Set before the enum parsing, so a parse failure leaves the page busy.
            IsLoading = true;

            // Enum.Parse is case-sensitive by default. "Right" must match the member name exactly,
            // and its value is then stored as a byte.
            _user.StartingSide = (byte)Enum.Parse(typeof(StartingSide), SelectedStartingSide);
            _user.TyreDirection = (byte)Enum.Parse(typeof(TyreDirection), SelectedTyreDirection);
            _user.ReadDirection = (byte)Enum.Parse(typeof(ReadDirection), SelectedReadDirection);
            _user.LanguageCode = SelectedLanguageCode;
            _user.ExtensionValve = ExtensionValve;
            _user.ValveCap = ValveCap;
            _user.UseQRCode = UseQRCode;
            _user.UseRFID = UseRFID;
            _user.TPMSModule = TPMSModule;
            _user.IsTrackByHours = IsTrackedByHours;
            // When no fleet or location is chosen, null is stored for the Id.
            _user.DefaultFleet = DefaultFleet?.Id;
            _user.ExclusiveLocation = ExclusiveLocation?.Id;

            try
            {

                // Session and helper caches below are updated only when the save succeeds; on
                // failure _user already holds the new values.
                if (await _accountService.SaveUserAsync(_user))
                {
                    // Language resources are downloaded once per change; the flag is reset so a
                    // later unrelated save does not repeat the download.
                    if (IsLanguageChanged)
                    {
                        // IsLanguageChanged is true inside this block, so the download is always
                        // told a change happened.
                        await _masterService.DownloadResourceDataLanguageChanged(IsLanguageChanged);
                        IsLanguageChanged = false;
                    }

                    // Runs on every successful save, not only after a language change.
                    await ResourceLoader.RefreshResourceData(SelectedLanguageCode);

                    // Master data is refreshed only when the language really changed and the
                    // device is online; an offline change keeps OriginalLanguage, so the next
                    // online save retries.
                    if (this._user.LanguageCode != OriginalLanguage && await _platformService.IsConnectedToNetwork())
                        await DoRefreshMasterAsync();

                    // The kPa flag is kept in the session and the helper, not in the user object.
                    await _sessionService.Set<bool>("KPAConversion", ActivatekPaConverstion);
                    // The session's default depot follows the chosen location; a cleared location
                    // writes null.
                    await _sessionService.Set<int?>("DEFAULT_DEPOT_ID", _user.ExclusiveLocation);
                    DownloadedDataHelper.GetInstance().IsKPAConvActivated = ActivatekPaConverstion;
                    // Replacing the helper's user lets the next Initialize read the theme the user
                    // just saved.
                    DownloadedDataHelper.GetInstance().UserInfo = _user;
                    // The saved user is also cached in the session under the account service's
                    // key.
                    await _sessionService.Set<User>("AccountService_UserInfo", DownloadedDataHelper.GetInstance().UserInfo);
                    // Cleared before the language and theme events so the page can redraw without
                    // the busy state.
                    IsLoading = false;
                    // OriginalLanguage is updated only inside this block, so onLanguageChanged
                    // fires once per change.
                    if (this._user.LanguageCode != OriginalLanguage && await _platformService.IsConnectedToNetwork())
                    {
                        onLanguageChanged?.Invoke(null, null);
                        OriginalLanguage = _user.LanguageCode;
                        // These labels are resolved from ResourceLoader, which was just refreshed,
                        // so the notifications make the view show them in the new language.
                        await RaisePropertyChanged("LegalText");
                        await RaisePropertyChanged("TermsAndConditionsText");
                        await RaisePropertyChanged("PrivacyPolicyText");
                    }

                    // Android saves themes through SaveUserThemeAsync, so this path skips it to
                    // avoid raising onThemeChanged twice.
                    if (!string.IsNullOrEmpty(_user.AppTheme) && !_user.AppTheme.Equals(OriginalTheme, StringComparison.OrdinalIgnoreCase) && ApplicationHelper.SelectedPlatform != ApplicationHelper.ApplicationPlatform.Android)
                    {
                        onThemeChanged?.Invoke(null, null);
                        OriginalTheme = _user.AppTheme;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, including a parse or resource error, is shown as the
                // connection-required message.
                await UserDialogs.ShowMessageAsync("", this["InternetConnetionRequired"]);
                _analyticsService.TrackError(ex);

            }
            finally
            {
                // Clears the busy state on every path, including when SaveUserAsync returns false.
                IsLoading = false;
            }
        }

        /// <summary>
        /// On confirmation a download error, which DoRefreshMasterAsync rethrows, is shown to the
        /// user as the error-downloading message.
        /// </summary>
        public async Task RefreshMasterData()
        {
            // The busy state is shown only on Android, both here and where it is cleared at the
            // end.
            if (ApplicationHelper.SelectedPlatform == ApplicationHelper.ApplicationPlatform.Android)
            {
                IsLoading = true;
            }
            if (await _platformService.IsConnectedToNetwork())
            {
                var Dialogbuttons = new Dictionary<DialogResponse, string>();
                var yesText = ResourceLoader.GetString("RefreshMasterDataTextBlock");
                // The dialog uses the localized refresh and cancel labels instead of the default
                // button text.
                Dialogbuttons.Add(DialogResponse.Ok, yesText);
                var noText = ResourceLoader.GetString("Cancel");
                Dialogbuttons.Add(DialogResponse.Cancel, noText);

                var result = await UserDialogs.ShowMessageAsync(ResourceLoader.GetString("ConfirmRefreshMasterData"), ResourceLoader.GetString("RefreshMasterDataTextBlock"), DialogButton.OkCancel, Dialogbuttons);
                // Cancel skips the refresh; on Android the busy state is still cleared below.
                if (result.Response == DialogResponse.Ok)
                {
                    try
                    {
                        await DoRefreshMasterAsync();
                    }
                    catch (Exception)
                    {
                        // DoRefreshMasterAsync has tracked the error and set MasterSyncMessage.
                        await UserDialogs.ShowMessageAsync(MasterSyncMessage, "");
                    }
                    // Cleared after a confirmed refresh, whether it succeeded or failed.
                    IsLoading = false;
                }
            }
            if (ApplicationHelper.SelectedPlatform == ApplicationHelper.ApplicationPlatform.Android)
            {
                IsLoading = false;
            }

        }

        /// <summary>
        /// Handler is attached only for the sync; if the sync throws, it is not detached and stays
        /// on the service.
        /// </summary>
        public async Task DoRefreshMasterAsync()
        {
            IsLoading = true;

            if (await _platformService.IsConnectedToNetwork())
            {
                try
                {
                    IsSyncLoading = true;
                    // Attached only for this sync, so the service's progress text reaches
                    // SyncLoadingText while it runs.
                    _downSyncService.LoadingTextUpdated += OnDownSyncLoadingTextUpdated;
                    await _downSyncService.SyncMasterDatas(true);
                    _downSyncService.LoadingTextUpdated -= OnDownSyncLoadingTextUpdated;
                    IsSyncLoading = false;
                    UserDialogs.HideBusyIndicator();
                    // Cleared here and again in finally, so the busy state ends whether the sync
                    // succeeds or fails.
                    IsLoading = false;
                }
                catch (Exception ex)
                {
                    IsSyncLoading = false;
                    MasterSyncMessage = this["ErrorDownloadingContents"];
                    _analyticsService.TrackError(ex);

                    // Rethrown after recording the message so the caller sees the failure; finally
                    // still clears the busy state.
                    throw;

                }
                finally
                {
                    IsLoading = false;
                    UserDialogs.HideBusyIndicator();
                }
            }
            else
            {
                // When offline, the method shows a message instead of throwing, so
                // RefreshMasterData's catch does not run.
                await Belvabex.Common.App.Core.Utilities.Dialogs.UserDialogs.ShowMessageAsync("", this["InternetConnetionRequired"]);
            }
            // Clears the busy state for the offline path, which has no finally.
            IsLoading = false;

        }

        /// <summary>
        /// Returns true to block: offline counts as blocked. When nothing is pending, it raises
        /// showLanguageListEvent and returns false, so the caller then opens the list.
        /// </summary>
        public async Task<bool> CheckForUnsyncedData()
        {
            if (ApplicationHelper.SelectedPlatform == ApplicationHelper.ApplicationPlatform.Android)
            {
                IsLoading = true;
            }
            // Starts false, and is set true both when uploads are pending and when the device is
            // offline.
            bool isAnyUnsyncData = false;
            if (await _platformService.IsConnectedToNetwork())
            {
                if (await CheckForUnsyncDataAsync())
                {
                    isAnyUnsyncData = true;
                    if (ApplicationHelper.SelectedPlatform == ApplicationHelper.ApplicationPlatform.Android)
                    {
                        IsLoading = false;

                    }
                    // On platforms other than Android the text goes in the title, and on Android
                    // in the message body.
                    if (ApplicationHelper.SelectedPlatform != ApplicationHelper.ApplicationPlatform.Android)
                    {
                        // Message and title are swapped between Android and other platforms so the
                        // text shows in the same place.
                        await UserDialogs.ShowMessageAsync("", ResourceLoader.GetString("UpSyncRequiredBeforeRefresh"));
                    }
                    else
                    {
                        await UserDialogs.ShowMessageAsync(ResourceLoader.GetString("UpSyncRequiredBeforeRefresh"), "");
                    }
                }
                else
                {
                    if (ApplicationHelper.SelectedPlatform == ApplicationHelper.ApplicationPlatform.Android)
                    {
                        IsLoading = false;

                    }
                    // Raised before returning false, so handlers run before GoSearchCommand
                    // continues to open the list.
                    showLanguageListEvent?.Invoke(null, null);
                }
            }
            else
            {
                isAnyUnsyncData = true;
                if (ApplicationHelper.SelectedPlatform == ApplicationHelper.ApplicationPlatform.Android)
                {
                    IsLoading = false;

                }
                await UserDialogs.ShowMessageAsync(this["InternetConnetionRequired"], "");
            }
            return isAnyUnsyncData;
        }
        /// <summary>
        /// Stops at the first service reporting pending uploads; later checks are skipped. Offline
        /// it returns false, so callers must check the network themselves.
        /// </summary>
        public async Task<bool> CheckForUnsyncDataAsync()
        {
            bool isAnyUnsyncData = false;
            if (await _platformService.IsConnectedToNetwork())
            {
                // Each flag carries the previous result forward, and a service is queried only
                // while nothing is pending yet. Example: fleets false, untracked inspections true,
                // so vehicles, sensor mapping, scrapped inspections, tracked tires and photos are
                // never queried and the result is true.
                var isAnyUnsyncFleetData = await _fleetService.IsSyncUpRequiredAsync();
                if (!isAnyUnsyncFleetData)
                    isAnyUnsyncFleetData = await _untrackedInspectionService.IsSyncUpRequiredAsync();

                var isAnyUnSyncVehicleData = isAnyUnsyncFleetData;
                if (!isAnyUnSyncVehicleData)
                    isAnyUnSyncVehicleData = await _vehicleService.IsSyncUpRequiredAsync();

                var isAnyUnsyncTirematericsVehicleData = isAnyUnSyncVehicleData;
                if (!isAnyUnsyncTirematericsVehicleData)
                    isAnyUnsyncTirematericsVehicleData = await _vehicleService.IsTirematicsSensorMappingSyncUpRequiredAsync();

                var isAnyUnsyncScrappedInspectionData = isAnyUnsyncTirematericsVehicleData;
                if (!isAnyUnsyncScrappedInspectionData)
                    isAnyUnsyncScrappedInspectionData = await _scrappedInspectionService.IsSyncUpRequiredAsync();

                var isAnyUnsyncTrackedTireData = isAnyUnsyncScrappedInspectionData;
                if (!isAnyUnsyncTrackedTireData)
                    isAnyUnsyncTrackedTireData = await _trackedTireService.IsSyncUpRequiredAsync();

                var isAnyUnsyncTireCaptureData = isAnyUnsyncTrackedTireData;
                if (!isAnyUnsyncTireCaptureData)
                    isAnyUnsyncTireCaptureData = await unSyncPhotoService.IsSyncUpRequiredAsync();

                isAnyUnsyncData = isAnyUnsyncTireCaptureData;

            }

            return isAnyUnsyncData;
        }

        /// <summary>
        /// With no stored choice the Bluetooth dongle is the default. async void from the
        /// constructor, so the choice may apply after construction.
        /// </summary>
        private async void SetDongleSelectionDefaultValues()
        {
            // The key is checked without awaiting before it is read with an await; with no key,
            // the Bluetooth dongle is chosen.
            if (_sessionService.ContainsKey<bool>("IsTMBluetoothDongleSelected"))
            {
                var isTMBluetoothDongleSelected = await _sessionService.Get<bool>("IsTMBluetoothDongleSelected");
                if (isTMBluetoothDongleSelected)
                {
                    HandleTMBluetoothDongleSelection();
                }
                else
                {
                    HandleUsbDongleSelection();
                }
            }
            else
            {
                HandleTMBluetoothDongleSelection();
            }
        }

        /// <summary>
        /// The Bluetooth dongle and USB options are exclusive, and the choice is kept in the
        /// session for the next visit; the Set call is not awaited.
        /// </summary>
        private void HandleTMBluetoothDongleSelection()
        {
            IsTMBluetoothDongleSelected = true;
            IsUsbDongleSelected = false;
            IsSigfoxSensorSelected = false;
            IsSteSensorSelected = false;
            _sessionService.Set<bool>("IsTMBluetoothDongleSelected", IsTMBluetoothDongleSelected);
        }

        /// <summary>
        /// Sensor flags follow which USB dongles are attached at this moment;
        /// DongleAttachedStatusChanged calls this again on attach or detach, and that also forces
        /// USB mode.
        /// </summary>
        private void HandleUsbDongleSelection()
        {
            IsUsbDongleSelected = true;
            IsTMBluetoothDongleSelected = false;
            // True only while that dongle is attached; a detached dongle leaves its sensor
            // unselected even in USB mode.
            IsSigfoxSensorSelected = LdlDongleConnectionViewModel.IsLdlDongleAttached;
            IsSteSensorSelected = SteDongleConnectionViewModel.IsSteDongleAttached;
            _sessionService.Set<bool>("IsTMBluetoothDongleSelected", IsTMBluetoothDongleSelected);
        }

        private void OnDownSyncLoadingTextUpdated(object sender, string e)
        {
            // The progress text from the down-sync service becomes the loading text shown during
            // the master data sync.
            SyncLoadingText = e;
        }

        private async Task NavigateToProbeInformationPage()
        {
            // Awaited, so the command's task ends only when the navigation completes.
            await _navigationService.Navigate<ProbeInformationViewModel>();
        }

        /// <summary>
        /// A location belongs to a fleet, so any fleet change drops it; the location row is shown
        /// only while a fleet is set.
        /// </summary>
        private void HandleDefaultFleetChangesOnExclusiveLocation()
        {
            ExclusiveLocation = null;
            // Reads the field rather than the property; DefaultFleet's setter has already stored
            // the new value when this runs.
            IsExclusiveLocationVisible = _defaultFleet != null;
        }
    }
}
