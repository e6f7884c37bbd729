/*
 * Runs the fleet screen: a side menu of modules (Profile, In Service, Out Service, Tracker, Yard
 * Check) beside one child view model per tab, and it decides which child is shown and initialised.
 * MvvmCross first calls one of the Prepare overloads, with a fleet or a back-navigation string,
 * and then Initialize, which loads the user header, resolves the fleet id and title, and calls
 * CompleteInitialize. That hands the fleet id to the location view models and starts
 * NavigateOnStartup. Child pages report their current header as a PageDetailMessage on the
 * messenger. OnSelectedMessage turns that header into toolbar visibility flags and forwards it to
 * the view through onNavigationMessage, while onViewChanged tells the view which sub-page to show.
 * The static fleet, selected module name and subscription tokens are shared by every instance, so
 * a newly built instance picks up the last fleet and module.
 */
using MvvmCross;
using MvvmCross.ViewModels;
using System.Threading.Tasks;
using MvvmCross.Commands;
using System;
using Belvabex.Common.App.Core;
using Belvabex.Common.App.Core.Utilities;
using Belvabex.Common.App.Core.ViewModels;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Model;
using MvvmCross.Plugin.Messenger;
using Belvabex.ToolboxTouch.Domain.Interfaces.Platform;
using Belvabex.ToolboxTouch.App.Core.Messages;
using System.Collections.Generic;
using Belvabex.ToolboxTouch.App.Core.ViewModels.NavigationArgs;
using System.Linq;
using Belvabex.ToolboxTouch.Domain.Helpers;
using MvvmCross.Navigation;
using Belvabex.ToolboxTouch.Domain.Enums;
using Belvabex.ToolboxTouch.Domain;
using System.Collections.ObjectModel;
using Belvabex.ToolboxTouch.App.Core.Models;
using Belvabex.ToolboxTouch.App.Core.Helper;
using Belvabex.Common.App.Core.ModelExtensionMethods;
using Module = Belvabex.ToolboxTouch.App.Core.Models.Module;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels
{
    /// <summary>
    /// Implements IMvxViewModel for both FleetModel and string, which supplies the two Prepare
    /// overloads. Each stores its argument so that Initialize can act on it afterwards.
    /// </summary>
    public class MainPageViewModel : BaseViewModel, IMvxViewModel<FleetModel>, IMvxViewModel<string>
    {
        readonly IMvxMessenger _messenger;
        readonly IFleetService _fleetService;
        readonly IMasterService _masterService;
        readonly IPlatformService _platformService;
        public string HamburgerMenuIcon = "\uF0C9";
        readonly IDialogManager dialogManager;
        readonly ISessionService _sessionService;
        readonly IAccountService _accountService;
        readonly IMvxNavigationService navigationService;
        readonly IAnalyticsService analyticsService;
        readonly IUpSyncService upSyncService;

        readonly IModuleManager _moduleManager;
        /// <summary>
        /// Back-navigation target stored by Prepare(string): a tab index as digits, or a view name.
        /// Initialize replays it through Initialize(string).
        /// </summary>
        string backNavigation;
        /// <summary>
        /// Fleet stored by Prepare(FleetModel) and consumed by Initialize, which passes it to
        /// Initialize(FleetModel).
        /// </summary>
        FleetModel fleetModel;
        /// <summary>
        /// Fleet id handed to every child view model. It comes from the prepared fleet or, on back
        /// navigation, from the static _fleetModelObj.
        /// </summary>
        int _fleetId;
        /// <summary>
        /// Static, so it outlives this instance. Initialize(string) uses it to recover the fleet id
        /// and title when back navigation brings no fleet with it. The upload, refresh,
        /// sensor-mapping and add messages also carry it as FleetObj.
        /// </summary>
        static FleetModel _fleetModelObj;
        public bool isBackNavigation;
        /// <summary>
        /// Cache behind TabTitles. It is filled on the first read and then reused for the lifetime
        /// of this instance.
        /// </summary>
        Dictionary<string, string> tabTitles;
        public MainPageViewModel(IMvxMessenger messenger, IPlatformService platformService, IResourceLoader resourceLoader,
            ISessionService sessionService, IFleetService fleetService, IAccountService accountService,
            IMasterService masterService, IMvxNavigationService navigationService, IDialogManager dialogManager,
            IAnalyticsService analyticsService, IUpSyncService upSyncService,
            IModuleManager moduleManager)
        {
            // Any exception thrown during construction is reported to analytics and swallowed.
            // Members assigned after the failing step are then left unset.
            try
            {
                this._messenger = messenger;
                this._platformService = platformService;
                this.ResourceLoader = resourceLoader;
                this._sessionService = sessionService;
                this._fleetService = fleetService;
                this._accountService = accountService;
                this._masterService = masterService;
                this.navigationService = navigationService;
                this.dialogManager = dialogManager;
                this.analyticsService = analyticsService;
                this.upSyncService = upSyncService;
                _moduleManager = moduleManager;
                // Commands are wired first. LoadModuleInformation fills ModuleInfo from the module
                // manager, and later module switching iterates that collection.
                WireCommands();
                LoadModuleInformation();
                // IoCConstruct builds a new instance of each child with its dependencies resolved
                // from the container. These tab view models are therefore owned by this instance
                // and not shared with other screens.
                GeneralViewModel = Mvx.IoCConstruct<FleetViewPageViewModel>();
                InserviceViewModel = Mvx.IoCConstruct<DepotsPageViewModel>();
                VehiclesPageViewModel = Mvx.IoCConstruct<VehiclesPageViewModel>();
                TrackerHomeViewModel = Mvx.IoCConstruct<TrackerHomeViewModel>();
                YardCheckLocationsViewModel = Mvx.IoCConstruct<YardCheckLocationsViewModel>();
                ScrappedInspectionLocationsViewModel = Mvx.IoCConstruct<ScrappedInspectionLocationsViewModel>();
                // Subscribed once the tab view models exist: the header messages act on them.
                SubscribeToMessages();
            }
            catch (Exception ex)
            {
                // Only the error is recorded here. The constructor still returns normally, so the
                // view model is created even when setup failed part-way.
                this.analyticsService.TrackError(ex);
            }
        }

        #region Commands

        /// <summary>
        /// Binds every command to its handler. Logout is the only one with a CanExecute predicate.
        /// </summary>
        private void WireCommands()
        {
            GoHomeCommand = new MvxAsyncCommand(GoHome);
            GoBackCommand = new MvxAsyncCommand(GoBack);
            AddCommand = new MvxAsyncCommand(NavigateToAdd);
            GoToTMSensorMappingCommand = new MvxCommand(NavigateToTMsensorMapping);
            // Logout can run only while the account service has a current user, as CanLogOut
            // checks.
            HamburgerLogoutCommand = new MvxAsyncCommand(Logout, CanLogOut);
            HamburgerSettingNavigation = new MvxAsyncCommand(DoHamburgerSettingNavigation);
            HamburgerRefreshFleet = new MvxCommand(DoHamburgerRefreshFleet);
            HamburgerUploadFleet = new MvxCommand(DoHamburgerUploadFleet);
            HamburgerHomeNavigation = new MvxAsyncCommand(DoHamburgerHomeNavigation);
            HamburgerSupportCommand = new MvxCommand(DoHamburgerSupportCommand);

        }
        #region "All Commands"

        #region "Commands on NavBar"

        public IMvxCommand GoToAddContactCommand { get; set; }
        public IMvxAsyncCommand AddCommand { get; set; }
        public IMvxCommand GoToTMSensorMappingCommand { get; set; }
        #endregion
        #region "Commands on Hamburger"
        public IMvxCommand HamburgerLogoutCommand { get; set; }
        public IMvxAsyncCommand HamburgerSettingNavigation { get; set; }
        public IMvxAsyncCommand HamburgerHomeNavigation { get; set; }
        public IMvxCommand HamburgerRefreshFleet { get; set; }
        public IMvxCommand HamburgerUploadFleet { get; set; }
        public IMvxCommand HamburgerSupportCommand { get; set; }
        #endregion
        #region "Commands on Footbar"
        public IMvxAsyncCommand GoHomeCommand { get; set; }
        #endregion
        #endregion

        #endregion

        #region Properties
        /// <summary>
        /// The child view models are exposed as properties so that each tab's view can bind to its
        /// own content, while this class drives their Prepare and Initialize calls.
        /// </summary>
        public VehiclesPageViewModel VehiclesPageViewModel { get; set; }
        public FleetViewPageViewModel GeneralViewModel { get; set; }
        public DepotsPageViewModel InserviceViewModel { get; set; }
        public TrackerHomeViewModel TrackerHomeViewModel { get; set; }

        public YardCheckLocationsViewModel YardCheckLocationsViewModel { get; set; }

        public ScrappedInspectionLocationsViewModel ScrappedInspectionLocationsViewModel { get; set; }

        /// <summary>
        /// Upper-cased header of the page currently shown, for example "POLICIES". NavigateToAdd
        /// switches on it to decide which add action to publish.
        /// </summary>
        public string SelectedHeader { get; set; }

        string _hamburgerFullName;
        public string HamburgerFullName
        {
            get { return this._hamburgerFullName; }
            set
            {
                SetProperty(ref this._hamburgerFullName, value);
            }
        }
        string _hamburgerLocation;
        public string HamburgerLocation
        {
            get { return this._hamburgerLocation; }
            set
            {
                SetProperty(ref this._hamburgerLocation, value);
            }
        }
        string _hamburgerImage;
        public string HamburgerImage
        {
            get { return this._hamburgerImage; }
            set
            {
                SetProperty(ref this._hamburgerImage, value);
            }
        }

        bool _addVisibility;
        public bool AddVisibility
        {
            get
            {
                return this._addVisibility;
            }
            set
            {
                SetProperty(ref this._addVisibility, value);
            }
        }

        bool _tirematicsVisibility;
        public bool TirematicsVisibility
        {
            get
            {
                return this._tirematicsVisibility;
            }
            set
            {
                SetProperty(ref this._tirematicsVisibility, value);
            }
        }

        bool _editVisibility;
        public bool EditVisibility
        {
            get
            {
                return this._editVisibility;
            }
            set
            {
                SetProperty(ref this._editVisibility, value);
            }
        }

        string _moduleName;
        public string ModuleName
        {
            get { return _moduleName; }
            set { SetProperty(ref this._moduleName, value); }
        }

        /// <summary>
        /// Sub-page target inside the current module, such as "VEHICLES" for Profile.
        /// NavigateToProfile passes it on as NavigateFor, and OnMainViewLoadedMessage replays it
        /// once the view reports it has loaded.
        /// </summary>
        string _navigateto;
        public string navigateto
        {
            get { return this._navigateto; }
            set
            {
                SetProperty(ref this._navigateto, value);
            }
        }

        string _pageTitleFull;
        public string PageTitleFull
        {
            get { return _pageTitleFull; }
            set { SetProperty(ref this._pageTitleFull, value); }
        }

        #endregion

        /// <summary>
        /// Menu entries bound by the view. Navigate and NavigateOnStartup put the same Module
        /// objects into a new collection and assign it, so SetProperty raises a change and the
        /// highlight is redrawn.
        /// </summary>
        ObservableCollection<Module> _moduleInfo;
        public ObservableCollection<Module> ModuleInfo
        {
            get { return _moduleInfo; }
            set { SetProperty(ref _moduleInfo, value); }
        }
        /// <summary>
        /// Module whose startup type NavigateOnStartup checks before navigating.
        /// Initialize(FleetModel) sets it to "Profile", and Initialize(string) sets it to the last
        /// selected module.
        /// </summary>
        private string _navigateOnStartupModule;

        #region Events

        /// <summary>
        /// Raised on Android in place of the platform email composer. The sender and args are both
        /// null, so the Android view handles composing the email itself.
        /// </summary>
        public event EventHandler onComposeEmailRequest;

        public delegate void ViewChangeEventHandler(string viewName);
        /// <summary>
        /// Tells the view which named sub-page to show, for example "INSERVICEDEPOTS" or "TRACKER".
        /// </summary>
        public event ViewChangeEventHandler onViewChanged;
        public event ViewChangeEventHandler onViewRemovedRequest;

        public event ViewChanged onViewRequest;

        public delegate void NavigationMessageHandler(PageDetailMessage pageDetailMessage);
        /// <summary>
        /// Forwards page headers straight to the view, both those received from the messenger and
        /// those this class builds during module switching.
        /// </summary>
        public event NavigationMessageHandler onNavigationMessage;

        /// <summary>
        /// Hides every toolbar action so that each new header starts from nothing shown.
        /// TrackerHomeViewModel must already exist, because its refresh flag is cleared here too.
        /// </summary>
        void ResetVisibility()
        {
            AddVisibility = false;
            EditVisibility = false;
            TirematicsVisibility = false;
            TrackerHomeViewModel.IsFleetRefreshVisible = false;
        }

        /// <summary>
        /// Runs when the view publishes NavigationActionMessage. A pending navigateto of
        /// INSERVICEINSPECTION or INSPECTIONVEHICLEDETAILS, in any letter case, is forwarded to the
        /// view. Any other target and the message's own content are ignored.
        /// </summary>
        protected void OnMainViewLoadedMessage(NavigationActionMessage navigationMessage)
        {
            if (!string.IsNullOrEmpty(navigateto))
            {
                switch (navigateto.ToUpper())
                {
                    case "INSERVICEINSPECTION":
                        onViewChanged?.Invoke("INSERVICEINSPECTION");
                        break;
                    case "INSPECTIONVEHICLEDETAILS":
                        onViewChanged?.Invoke("INSPECTIONVEHICLEDETAILS");
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Static so that a new instance can unsubscribe the handler registered by a previous one.
        /// The static reference also keeps the token alive, and MvvmCross needs the token held to
        /// keep the subscription active.
        /// </summary>
        protected static MvxSubscriptionToken token;
        protected static MvxSubscriptionToken loadtoken;
        /// <summary>
        /// Handles headers from the child pages. This is async void because messenger handlers
        /// return void. The header is upper-cased before matching, for example "InspectionDetail"
        /// becomes "INSPECTIONDETAIL", which shows Add and shows Tirematics only when
        /// TirematicsEquipped is true. An empty Title keeps the current page title.
        /// </summary>
        protected async void OnSelectedMessage(PageDetailMessage pageDetail)
        {
            ResetVisibility();
            SelectedHeader = pageDetail.Header.ToUpper();
            if (!string.IsNullOrEmpty(pageDetail.Title))
            {
                PageTitleFull = pageDetail.Title;
            }
            // GENERAL shows Edit instead of Add. DEPOTINSERVICEINSPECTION leaves everything
            // hidden. Any header not listed, such as "DEPOTS" or "CONTACTS", falls to default and
            // shows Add.
            switch (pageDetail.Header.ToUpper())
            {
                case "GENERAL":
                    EditVisibility = true;
                    break;
                case "POLICIES":
                    AddVisibility = true;
                    break;
                case "DEPOTSITEM":
                    AddVisibility = true;
                    break;
                case "OUTSERVICEINSPECTION":
                    AddVisibility = true;
                    break;
                case "INSERVICEINSPECTION":
                    AddVisibility = true;
                    break;
                case "INSPECTIONDETAIL":
                    AddVisibility = true;
                    bool IsTMAllowed = pageDetail.TirematicsEquipped;
                    TirematicsVisibility = IsTMAllowed;
                    break;
                case "TRACKEDTIREGROUP":
                    // Because this branch awaits the role-feature lookup, onNavigationMessage for
                    // TRACKEDTIREGROUP fires only after that lookup completes. The refresh flag is
                    // already visible before then.
                    TrackerHomeViewModel.IsFleetRefreshVisible = true;

                    var featureList = await _accountService.GetUserRoleFeatureByRoleIdAsync(_accountService.CurrentUser.RoleId.Value);

                    var fleetTrackerAccess = featureList.Where(a => a.Key == "FleetTracker.TireDB.TireDB.View").FirstOrDefault().IsAllowed;

                    var fitAndRemAccess = featureList.Where(a => a.Key == "FleetTracker.TireDB.FitAndRem.View").FirstOrDefault().IsAllowed;

                    break;
                case "DEPOTINSERVICEINSPECTION":
                    break;
                default:
                    AddVisibility = true;
                    break;
            }
            // Runs after the visibility flags are set, so the view sees the header and its toolbar
            // state together.
            onNavigationMessage?.Invoke(pageDetail);
        }

        #endregion

        /// <summary>
        /// Stores the current user in the shared DownloadedDataHelper even when it is null. The
        /// menu name, company name and photo are filled only for a non-null user, and the two
        /// lookups run one after the other.
        /// </summary>
        async Task GetUserInfo()
        {
            User user = _accountService.CurrentUser;
            DownloadedDataHelper.GetInstance().UserInfo = user;
            if (user != null)
            {
                HamburgerFullName = user.FullName;
                HamburgerLocation = await _masterService.GetCompanyNameByCompanyId(user.CompanyId);
                HamburgerImage = await _accountService.GetUserPhoto(user.UserName);
            }
        }

        /// <summary>
        /// Clears both the local target and the shared NavigationHelper.LastSelectedView, so the
        /// next module opens at its default page instead of a restored one.
        /// </summary>
        public void ResetNavigateInfo()
        {
            navigateto = string.Empty;
            NavigationHelper.LastSelectedView = string.Empty;
        }

        /// <summary>
        /// Static record of the last module picked. It survives this instance so that back
        /// navigation can reopen the same module.
        /// </summary>
        static string _selectedmoduleName;
        const string SELECTED_HIGHLIGHT_COLOR = "#d54642";

        /// <summary>
        /// Called by the view when a menu entry is picked. isSameModule is computed before
        /// _selectedmoduleName is overwritten. For example, a second tap on "In Service" yields
        /// true, which reaches the depots page as IsNavigateFromSameModule.
        /// </summary>
        public async void Navigate(string module)
        {
            var isSameModule = _selectedmoduleName == module;
            _selectedmoduleName = module;
            ModuleName = module;
            // Prefers the freshly fetched fleet when it has a name. Otherwise it falls back to the
            // static fleet model; if both are missing, the title is left as it was.
            if (fleetObj != null && !string.IsNullOrEmpty(fleetObj.Name))
            {
                PageTitleFull = fleetObj.GetDisplayName();
            }
            else if (_fleetModelObj != null)
            {
                PageTitleFull = _fleetModelObj.GetDisplayName();
            }
            // Every entry is reset to grey with its plain icon, and then the chosen one gets the
            // highlight colour, IsActive and the selected icon. "Yard Check" has no icon case, so
            // only its colour changes.
            var newModules = new ObservableCollection<Module>();
            foreach (var module1 in ModuleInfo)
            {
                module1.ColorName = "#868686";
                switch (module1.ModuleName)
            {
                case "In Service":
                        module1.DisplayedImage = "InserviceIcon";
                        break;
                case "Profile":
                        module1.DisplayedImage = "ProfileIcon";
                        break;
                case "Out Service":
                        module1.DisplayedImage = "OOSTAIcon";
                        break;
                case "Tracker":
                        module1.DisplayedImage = "TrackerIcon";
                        break;
                default:
                    break;
            }
                if (ModuleName == module1.ModuleName)
                {
                    module1.ColorName = SELECTED_HIGHLIGHT_COLOR;
                    module1.IsActive = true;
                    switch (ModuleName)
                    {
                        case "In Service":
                            module1.DisplayedImage = "InserviceSelectedIcon";
                            break;
                        case "Profile":
                            module1.DisplayedImage = "ProfileSelectedIcon";
                            break;
                        case "Out Service":
                            module1.DisplayedImage = "OOSTASelectedIcon";
                            break;
                        case "Tracker":
                            module1.DisplayedImage = "TrackerSelectedIcon";
                            break;
            }
                }
                newModules.Add(module1);
            }
            this.ModuleInfo = newModules;

            // Clears the toolbar flags before the new module reports its own header.
            ResetVisibility();

            // A module without a startup type gets no navigation. Its menu highlight is still
            // updated above.
            if (_moduleManager.GetModuleStartupType(module) != null)
            {
                SelectedHeader = module.ToUpper();
                switch (module)
                {
                    case "In Service":
                        var viewModelType = _moduleManager.GetModuleStartupType("In Service");
                        // The header "IN SERVICE" goes straight to the view.
                        // DEPOTINSERVICEINSPECTION is published through the messenger, so it comes
                        // back through OnSelectedMessage and leaves all toolbar actions hidden.
                        await NavigateToDepotsPage(_fleetId, Domain.Enums.Module.InService, isSameModule);
                        onNavigationMessage?.Invoke(new PageDetailMessage(this, "IN SERVICE"));
                        _messenger.Publish(new PageDetailMessage(this, "DEPOTINSERVICEINSPECTION"));
                        break;
                    case "Profile":
                        // iOS opens the profile without resolving a sub-tab. Other platforms
                        // normalise navigateto to one of eight tab names, and any other value
                        // becomes GENERAL: "vehicles" becomes "VEHICLES", while "POLICIES" becomes
                        // "GENERAL". A null navigateto stays null and reaches the profile as an
                        // empty NavigateFor.
                        if (ApplicationHelper.SelectedPlatform == ApplicationHelper.ApplicationPlatform.iOS)
                        {
                            await NavigateToProfile();
                        }
                        else
                        {
                            if (navigateto != null)
                            {
                                switch (navigateto.ToUpper())
                                {
                                    case "GENERAL":
                                    case "DEPOTS":
                                    case "CONTACTS":
                                    case "NEWTYRES":
                                    case "RETREADS":
                                    case "LAYOUTS":
                                    case "VEHICLES":
                                    case "ACTIVITIES":
                                        navigateto = navigateto.ToUpper();
                                        break;
                                    default:
                                        navigateto = "GENERAL";
                                        break;
                                }
                            }
                            await NavigateToProfile();
                            onNavigationMessage?.Invoke(new PageDetailMessage(this, "GENERAL"));
                        }
                        break;
                    case "Out Service":
                        // Only iOS initialises the shared depots view model here. Other platforms
                        // just receive the "OUT SERVICE" header.
                        if (ApplicationHelper.SelectedPlatform == ApplicationHelper.ApplicationPlatform.iOS)
                        {
                            await NavigateToDepotsPage(_fleetId, Domain.Enums.Module.OutService, isSameModule);
                        }
                        onNavigationMessage?.Invoke(new PageDetailMessage(this, "OUT SERVICE"));
                        break;
                    case "Tracker":
                            // The tracker is initialised for the current fleet before its header
                            // reaches the view.
                            await TrackerHomeViewModel.Initialize(_fleetId);
                            onNavigationMessage?.Invoke(
                                new PageDetailMessage(this, "TRACKEDTIREGROUP"));
                        break;
                    case "Yard Check":
                        await YardCheckLocationsViewModel.Initialize();
                        onNavigationMessage?.Invoke(
                            new PageDetailMessage(this, "YARD CHECK"));
                        break;
                    default:
                        break;
                }

                // Re-raises every property so that bindings pick up the new module, title and
                // visibility state in one pass.
                await RaiseAllPropertiesChanged();
            }
            return;
        }

        /// <summary>
        /// Started from CompleteInitialize without being awaited. It decides whether to navigate
        /// from _navigateOnStartupModule but picks the highlight and the branch from
        /// _selectedmoduleName. Both Initialize overloads set these two fields together.
        /// </summary>
        async void NavigateOnStartup()
        {
            // ModuleInfo is still null when the constructor's load returned nothing, so it is
            // reloaded before iterating.
            if (ModuleInfo == null)
                LoadModuleInformation();
            var viewModelType =
                _moduleManager.GetModuleStartupType(_navigateOnStartupModule);
            if (viewModelType != null)
            {
                var NewModules = new ObservableCollection<Module>();
                foreach (var module in ModuleInfo)
                {
                    module.ColorName = "#868686";
                    switch (module.ModuleName)
                    {
                        case "In Service":
                            module.DisplayedImage = "InserviceIcon";
                            break;
                        case "Profile":
                            module.DisplayedImage = "ProfileIcon";
                            break;
                        case "Out Service":
                            module.DisplayedImage = "OOSTAIcon";
                            break;
                        case "Tracker":
                            module.DisplayedImage = "TrackerIcon";
                            break;
                        default:
                            break;
                    }
                    // Unlike Navigate, this path recolours the selected entry and swaps its icon
                    // but does not set IsActive.
                    if (_selectedmoduleName == module.ModuleName)
                    {
                        module.ColorName = SELECTED_HIGHLIGHT_COLOR;
                        switch (_selectedmoduleName)
                        {
                            case "In Service":
                                module.DisplayedImage = "InserviceSelectedIcon";
                                break;
                            case "Profile":
                                module.DisplayedImage = "ProfileSelectedIcon";
                                break;
                            case "Out Service":
                                module.DisplayedImage = "OOSTASelectedIcon";
                                break;
                            case "Tracker":
                                module.DisplayedImage = "TrackerSelectedIcon";
                                break;
                            default:
                                break;
                        }

                    }
                    NewModules.Add(module);
                }
                this.ModuleInfo = NewModules;
                switch (_selectedmoduleName)
                {
                    // Restores the last sub-page, or clears the target, and then opens the depots
                    // list through the string overload with navigateFor
                    // NAVIGATE_TO_FLEET_FOR_QUICK_CHECK and page "DEPOT".
                    case "In Service":
                        if (!string.IsNullOrEmpty(NavigationHelper.LastSelectedView))
                        {
                            navigateto = NavigationHelper.LastSelectedView;
                        }
                        else
                        {
                            navigateto = string.Empty;
                        }

                        await NavigateToDepotsPage(_fleetId, "NAVIGATE_TO_FLEET_FOR_QUICK_CHECK", "DEPOT");
                        break;
                    case "Profile":
                        await NavigateToProfile();
                        break;
                    case "Out Service":
                        // Android always reopens Out Service at its default page. Other platforms
                        // restore the last selected view first.
                        if (ApplicationHelper.SelectedPlatform != ApplicationHelper.ApplicationPlatform.Android)
                        {
                            if (!string.IsNullOrEmpty(NavigationHelper.LastSelectedView))
                                navigateto = NavigationHelper.LastSelectedView;
                            else
                                navigateto = string.Empty;
                        }
                        else
                        {
                            navigateto = string.Empty;
                        }

                        await NavigateToDepotsPage(_fleetId, "NAVIGATE_TO_FLEET_FOR_SCRAPPED_INSPECTION", "DEPOT");
                        break;
                    case "Tracker":
                        if (!string.IsNullOrEmpty(NavigationHelper.LastSelectedView))
                        {
                            navigateto = NavigationHelper.LastSelectedView;
                        }

                        // The header is sent before the tracker loads. The TRACKER view change is
                        // raised only when no last view exists; otherwise navigateto keeps the
                        // restored target.
                        onNavigationMessage?.Invoke(new PageDetailMessage(this, "TRACKEDTIREGROUP"));
                        await TrackerHomeViewModel.Initialize(_fleetId);

                        if (string.IsNullOrEmpty(NavigationHelper.LastSelectedView))
                        {
                            onViewChanged?.Invoke("TRACKER");
                        }
                        break;
                    case "Yard Check":
                        if (!string.IsNullOrEmpty(NavigationHelper.LastSelectedView))
                        {
                            navigateto = NavigationHelper.LastSelectedView;
                        }

                        // Yard Check is not initialised here. It relies on the fleet id that
                        // CompleteInitialize passed to it just before.
                        onViewChanged?.Invoke("YARD CHECK");
                        onNavigationMessage?.Invoke(new PageDetailMessage(this, "YARD CHECK"));
                        break;
                    default:
                        break;
                }
            }

            return;
        }

        /// <summary>
        /// When the module manager returns null, ModuleInfo keeps its previous value, which may
        /// itself be null.
        /// </summary>
        void LoadModuleInformation()
        {
            var modules = _moduleManager.GetModulesForSplitView();
            if (modules != null)
            {
                this.ModuleInfo = new ObservableCollection<Module>(modules);
            }
        }

        /// <summary>
        /// Drops any subscription left by an earlier instance and then subscribes this instance, so
        /// each static token refers to one live handler. After the unsubscribe, the null check that
        /// follows is always true.
        /// </summary>
        void SubscribeToMessages()
        {
            if (token != null)
            {
                _messenger.Unsubscribe<PageDetailMessage>(token);
                token = null;
            }
            if (token == null)
            {
                token = _messenger.Subscribe<PageDetailMessage>(OnSelectedMessage);
            }

            if (loadtoken != null)
            {
                _messenger.Unsubscribe<NavigationActionMessage>(loadtoken);
                loadtoken = null;
            }
            if (loadtoken == null)
            {
                loadtoken = _messenger.Subscribe<NavigationActionMessage>(OnMainViewLoadedMessage);
            }
        }

        #region Private Methods

        void DoHamburgerSupportCommand()
        {
            // Non-Android platforms compose the email through the platform service with an empty
            // body. Android raises onComposeEmailRequest instead.
            if (ApplicationHelper.SelectedPlatform != ApplicationHelper.ApplicationPlatform.Android)
            {
                _platformService.ComposeEmail("support@helpdesk.example", string.Empty);
            }
            else
            {
                onComposeEmailRequest?.Invoke(null, null);
            }
        }

        /// <summary>
        /// Upload and refresh publish a PageActionMessage with the static fleet. The work itself is
        /// left to whichever subscriber handles the header.
        /// </summary>
        void DoHamburgerUploadFleet()
        {
            PageActionMessage msg = new PageActionMessage(this, "UPLOADFLEET")
            {
                FleetObj = _fleetModelObj
            };
            _messenger.Publish(msg);
        }

        void DoHamburgerRefreshFleet()
        {
            PageActionMessage msg = new PageActionMessage(this, "REFRESHFLEET")
            {
                FleetObj = _fleetModelObj
            };
            _messenger.Publish(msg);
        }

        bool CanLogOut()
        {
            return _accountService.CurrentUser != null;
        }

        /// <summary>
        /// Has three outcomes. With no unsynced data, it logs out, resets the module manager and
        /// opens the login page. With unsynced data while online, it asks the user; Yes stores the
        /// session flag "LogOut" as true and opens the sync page, and Cancel does nothing. With
        /// unsynced data while offline, it only shows a notice and the user stays signed in.
        /// </summary>
        async Task Logout()
        {
            var unSyncChanges = await upSyncService.CheckForUnsyncDataAsync();
            if (!unSyncChanges)
            {
                await _accountService.Logout();
                // Module state is cleared after the account logout and before the login page
                // opens, so the next sign-in rebuilds it.
                _moduleManager.ResetModuleManager();
                await navigationService.Navigate<LoginPageViewModel>();
            }
            else if (await _platformService.IsConnectedToNetwork())
            {
                var buttonLabels = new Dictionary<DialogResponse, string>
                {
                    {DialogResponse.Yes, ResourceLoader.GetString("lblUpload") + " & " + ResourceLoader.GetString("Logout")},
                    {DialogResponse.No, ResourceLoader.GetString("Cancel")}
                };

                var dialogResult = await dialogManager.ShowMessageAsync(ResourceLoader.GetString("UpSyncRequiredBeforeLogout"), string.Empty,
                    DialogButton.YesNo, buttonLabels);
                if (dialogResult.Response == DialogResponse.Yes)
                {
                    await _sessionService.Set<bool>("LogOut", true);
                    await navigationService.Navigate<SyncPageViewModel>();
                }
            }
            else
            {
                var buttonLabels = new Dictionary<DialogResponse, string>
                {
                    {DialogResponse.Ok, ResourceLoader.GetString("OK")}
                };
                var dialogResult = await dialogManager.ShowMessageAsync(ResourceLoader.GetString("LogoutNotAvailableWhileOffline"), string.Empty,
                    DialogButton.Ok, buttonLabels);
            }
        }

        /// <summary>
        /// Unsubscribes the header handler so this instance stops reacting to page headers once
        /// home is shown. The load-message subscription is kept.
        /// </summary>
        async Task DoHamburgerHomeNavigation()
        {
            if (token != null)
            {
                _messenger.Unsubscribe<PageDetailMessage>(token);
                token = null;
            }
            await navigationService.Navigate<HomePageViewModel>();
        }

        async Task DoHamburgerSettingNavigation()
        {
            // The settings page receives the last selected view, for example to come back to it
            // later.
            await navigationService.Navigate<SettingsPageViewModel, string>(NavigationHelper.LastSelectedView);
        }
        void NavigateToTMsensorMapping()
        {
            // Uses the object-initialiser Header instead of the constructor header argument. The
            // resulting message carries the same two values as the upload and refresh messages.
            PageActionMessage msg = new PageActionMessage(this)
            {
                FleetObj = _fleetModelObj,
                Header = "TMSENSORMAPPING"
            };
            _messenger.Publish(msg);
        }

        /// <summary>
        /// MvvmCross calls this after Prepare. The user header loads first. The fleet path runs
        /// when Prepare(FleetModel) supplied a fleet, and the back-navigation path runs when
        /// Prepare(string) supplied text. If both are set, both run in that order, and
        /// base.Initialize runs last.
        /// </summary>
        public override async Task Initialize()
        {
            await GetUserInfo();

            if (fleetModel != null)
            {
                await Initialize(fleetModel);
            }
            if (!string.IsNullOrEmpty(backNavigation))
            {
                await Initialize(backNavigation);
            }
            await base.Initialize();
        }

        /// <summary>
        /// Maps the current header to an add action. Only DEPOTS, CONTACTS and POLICIES need a
        /// network. For example, POLICIES while offline fails the check and shows the
        /// MaintenancePolicyCreatedOffline text. An unlisted header leaves msg.Header unset, and
        /// because it needs no network it is published that way.
        /// </summary>
        async Task NavigateToAdd()
        {
            var IsInternetConnectionRequired = false;
            PageActionMessage msg = new PageActionMessage(this) { FleetObj = _fleetModelObj };
            var dialogMessageKey = "InternetConnetionRequired";
            switch (SelectedHeader)
            {
                case "GENERAL":
                    msg.Header = "GENERAL";
                    break;
                case "DEPOTS":
                    IsInternetConnectionRequired = true;
                    msg.Header = "DEPOTS";
                    break;
                case "CONTACTS":
                    IsInternetConnectionRequired = true;
                    msg.Header = "CONTACTS";
                    break;
                case "NEWTYRES":
                    msg.Header = "NEWTYRES";
                    break;
                case "RETREADS":
                    msg.Header = "RETREADS";
                    break;
                case "LAYOUTS":
                    msg.Header = "LAYOUTS";
                    break;
                case "VEHICLES":
                    msg.Header = "VEHICLES";
                    break;
                case "ACTIVITIES":
                    msg.Header = "ACTIVITIES";
                    break;
                case "POLICIES":
                    IsInternetConnectionRequired = true;
                    msg.Header = "POLICIES";
                    dialogMessageKey = "MaintenancePolicyCreatedOffline";
                    break;
                case "INSERVICEINSPECTION":
                    msg.Header = "ADDINSERVICEINSPECTION";
                    break;
                case "OUTSERVICEINSPECTION":
                    msg.Header = "ADDOUTSERVICEINSPECTION";
                    break;
                case "INSPECTIONDETAIL":
                    msg.Header = "ADDINSPECTION";
                    break;
                case "FITMENTANDREMOVAL":
                    msg.Header = "FITMENTANDREMOVALVEHICLE";
                    break;
                case "TRACKEDTIREGROUP":
                    msg.Header = "TRACKEDTIREGROUPREFRESH";
                    break;
                default:
                    break;
            }

            if (await CanExecuteNavigateToAdd(IsInternetConnectionRequired, msg.Header))
            {
                _messenger.Publish(msg);
            }
            else
            {
                await dialogManager.ShowMessageAsync(ResourceLoader.GetString(dialogMessageKey),
                    string.Empty);
            }
        }

        /// <summary>
        /// Returns true at once when no connection is needed. Otherwise it needs both an active
        /// network and a non-empty header: DEPOTS while online returns true, and DEPOTS while
        /// offline returns false.
        /// </summary>
        private async Task<bool> CanExecuteNavigateToAdd(bool requiresConnectionToProceed, string messageHeader)
        {
            if (!requiresConnectionToProceed)
                return true;

            var isConnectionRequired = requiresConnectionToProceed;

            // From this point the variable holds the result of the network check, not the original
            // requirement.
            if (isConnectionRequired)
                isConnectionRequired = await _platformService.IsConnectedToNetwork();

            if (isConnectionRequired && !string.IsNullOrEmpty(messageHeader))
                return true;

            return false;
        }

        async Task GoBack()
        {
            // Closes this view model, returning to whatever screen opened it.
            await navigationService.Close(this);
        }

        async Task GoHome()
        {
            // The home page receives "CHANGE_FLEET_HAMBURGER" as its navigation parameter.
            await navigationService.Navigate<HomePageViewModel, string>("CHANGE_FLEET_HAMBURGER");
        }

        /// <summary>
        /// In Service builds untracked-inspection args, and every other module builds
        /// scrapped-inspection args, both for the same fleet. The one InserviceViewModel instance
        /// serves both modules and is re-prepared and re-initialised on each call. The same-module
        /// flag is only ever set to true here.
        /// </summary>
        async Task NavigateToDepotsPage(int fleetId, Domain.Enums.Module module, bool isSameModule)
        {
            DepotNavigationArgs navArgs =
                module == Domain.Enums.Module.InService
                    ? DepotNavigationArgs.ForUntrachedInspection(fleetId)
                    : DepotNavigationArgs.ForScrappedInspectionFromFleetPage(fleetId);

            if (isSameModule)
            {
                navArgs.IsNavigateFromSameModule = true;
            }

            InserviceViewModel.Prepare(navArgs);

            await InserviceViewModel.Initialize();
        }

        /// <summary>
        /// "VEHICLEDETAILS" needs a remembered depot: it opens the vehicles list from Home with the
        /// depot and fleet ids and IsBackNavigation "true", using the depot name as title. "DEPOT"
        /// picks the module from navigateFor. NAVIGATE_TO_FLEET_FOR_QUICK_CHECK gives In Service,
        /// which publishes DEPOTINSERVICEINSPECTION, initialises depots and raises INSERVICEDEPOTS.
        /// On Android the scrapped case raises only OUTSERVICEDEPOTS. Any other page value does
        /// nothing.
        /// </summary>
        protected async Task NavigateToDepotsPage(int fleetId, string navigateFor, string deepnavigatioPage)
        {
            Domain.Enums.Module module;
            switch (deepnavigatioPage.ToUpper())
            {
                case "VEHICLEDETAILS":
                    if (NavigationHelper.LastSelectedDepot != null)
                    {
                        var parameters = new PageNavigationParameter
                        {
                            From = Domain.Model.NavigationPageName.Home,
                            To = Domain.Model.NavigationPageName.Vehicles,
                            Parameters = new Dictionary<string, string>()
                            {
                                {"DepotId", NavigationHelper.LastSelectedDepot.Id.ToString()},
                                {"FleetId", NavigationHelper.LastSelectedFleetId.ToString()},
                                {"IsBackNavigation", "true"}
                            }
                        };
                        _messenger.Publish(new PageDetailMessage(this, "INSERVICEINSPECTION",
                            NavigationHelper.LastSelectedDepot.DisplayName));
                        await VehiclesPageViewModel.Initialize(parameters);
                        onViewChanged?.Invoke("INSERVICEINSPECTION");
                    }
                    break;
                case "DEPOT":
                    module = navigateFor.ToUpper() == "NAVIGATE_TO_FLEET_FOR_SCRAPPED_INSPECTION" ? Domain.Enums.Module.OutService : Domain.Enums.Module.InService;

                    if (navigateFor.ToUpper() != "NAVIGATE_TO_FLEET_FOR_SCRAPPED_INSPECTION")
                    {
                        _messenger.Publish(new PageDetailMessage(this, "DEPOTINSERVICEINSPECTION"));
                    }

                    if (module == Domain.Enums.Module.InService || (ApplicationHelper.SelectedPlatform == ApplicationHelper.ApplicationPlatform.iOS && module == Domain.Enums.Module.OutService))
                    {
                        await NavigateToDepotsPage(fleetId, module, true);
                    }

                    if (navigateFor.ToUpper() == "NAVIGATE_TO_FLEET_FOR_SCRAPPED_INSPECTION")
                    {
                        onViewChanged?.Invoke("OUTSERVICEDEPOTS");
                    }
                    else
                    {
                        onViewChanged?.Invoke("INSERVICEDEPOTS");
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Entry point for a freshly chosen fleet. It stores the fleet statically and always starts
        /// on Profile by setting both module fields. It then fetches the full fleet record for the
        /// title before CompleteInitialize starts navigation. A null fleet throws at fleet.Id, and
        /// that exception is tracked and swallowed.
        /// </summary>
        public async Task Initialize(FleetModel fleet)
        {
			IsLoading = true;
            try
            {
				_fleetModelObj = fleet;
                _selectedmoduleName = _navigateOnStartupModule = "Profile";
                _fleetId = fleet.Id;

                fleetObj = await _fleetService.GetFleetByIdAsync(fleet.Id);
                PageTitleFull = fleetObj?.GetDisplayName();
                await Task.Delay(100);
                CompleteInitialize();
            }
            catch (Exception ex)
            {
                analyticsService.TrackError(ex);
            }
            finally
            {
                // IsLoading is cleared here on every platform except Android.
                if (ApplicationHelper.SelectedPlatform != ApplicationHelper.ApplicationPlatform.Android)
                IsLoading = false;
            }

        }
        /// <summary>
        /// Resumes the last module after returning from another page, and marks back navigation in
        /// the shared NavigationHelper. Digits are read as a tab index, so "2" becomes
        /// GeneralViewModel.tabIndexDict[2]; an index missing from that dictionary throws. Any
        /// other text is used directly as the target.
        /// </summary>
        public async Task Initialize(string backNavigation)
        {
            NavigationHelper.IsBackNavigation = true;
            ModuleName = _navigateOnStartupModule = _selectedmoduleName;
            if (int.TryParse(backNavigation, out int result))
            {
                navigateto = GeneralViewModel.tabIndexDict[result];
            }
            else
            {
                navigateto = backNavigation;
            }
            // The fleet is fetched again only when no title exists yet. The fetched name is
            // preferred, with the static model as the fallback. On iOS, a title that already
            // exists is refreshed from this instance's fleetObj.
            if (_fleetModelObj != null)
            {
                _fleetId = _fleetModelObj.Id;
                if (string.IsNullOrEmpty(PageTitleFull))
                {
                    fleetObj = await _fleetService.GetFleetByIdAsync(_fleetId);
                    if (!string.IsNullOrEmpty(fleetObj.Name))
                    {
                        PageTitleFull = fleetObj.GetDisplayName();
                    }
                    else
                    {
                        PageTitleFull = _fleetModelObj.GetDisplayName();
                    }
        }
                else if (ApplicationHelper.SelectedPlatform == ApplicationHelper.ApplicationPlatform.iOS)
                {
                    PageTitleFull = fleetObj.GetDisplayName();
                }
            }

            CompleteInitialize();
        }

        /// <summary>
        /// Gives the location view models the fleet id before NavigateOnStartup, which is not
        /// awaited, so this method returns before navigation finishes.
        /// </summary>
        private void CompleteInitialize()
        {
            YardCheckLocationsViewModel.SetFleetId(_fleetId);
            ScrappedInspectionLocationsViewModel.SetFleetId(_fleetId);

            NavigateOnStartup();
        }

        /// <summary>
        /// Full domain fleet fetched from the fleet service. It stays null until one of the
        /// Initialize overloads loads it.
        /// </summary>
        Domain.Model.Fleet fleetObj;
        /// <summary>
        /// Passes the fleet, its id and the sub-page target to the profile view model. A null or
        /// empty target is sent as an empty NavigateFor.
        /// </summary>
        private async Task NavigateToProfile()
        {
            string nf = navigateto;
            if (string.IsNullOrEmpty(nf))
                nf = "";
            var parameters = new PageNavigationParameter()
            {
                FleetObj = fleetObj
            };
            parameters.Parameters.Add("FleetId", _fleetId.ToString());
            parameters.Parameters.Add("NavigateFor", nf);
            await GeneralViewModel.Initialize(parameters);
        }

        public void InvokeViewRemoveRequestEvent()
        {
            // Asks the view to remove the inspection vehicle details page.
            onViewRemovedRequest?.Invoke("INSPECTIONVEHICLEDETAILS");
        }

        /// <summary>
        /// Keys match the ModuleName strings that Navigate switches on, so the view can look up a
        /// localised title for each menu entry.
        /// </summary>
        public Dictionary<string, string> TabTitles
        {
            get
            {
                if (tabTitles == null)
                {
                    tabTitles = new Dictionary<string, string> {
                        { "Profile", ResourceLoader.GetString("NavFleetProfile")},
                        { "In Service", ResourceLoader.GetString("NavQuickChecksOnVehicle") },
                        { "Out Service", ResourceLoader.GetString("NavQuickChecksScraps") },
                        { "Tracker", ResourceLoader.GetString("NavTracker") },
                        { "Yard Check", ResourceLoader.GetString("YardCheck") }
                    };
                }

                return tabTitles;
            }
        }

        public void Prepare(FleetModel parameter)
        {
            // Stored only. Initialize acts on it afterwards.
            fleetModel = parameter;
        }

        public void Prepare(string parameter)
        {
            // Stored only. Initialize replays it through Initialize(string).
            backNavigation = parameter;
        }

        #endregion
    }
}
