/*
 * Drives a tabbed fleet profile screen whose tabs are general data, depots, contacts, new tyres,
 * retreads, vehicle layouts, vehicles, activities and maintenance policies. Initialize reads the
 * fleet id and the target tab, works out which tabs the user's role may see and which edits are
 * allowed, then sets SelectedTab. Setting SelectedTab runs LoadTabSelection, which loads most tabs
 * once, tracked in isTabsLoadedColl, and publishes a PageDetailMessage for the header. Header
 * actions arrive as PageActionMessage through static, instance-shared messenger subscriptions and
 * lead to add or edit pages, a fleet refresh or an upload; on return the affected list is
 * reloaded. IsDataRefreshed decides whether the fleet must be downloaded again before use.
 */
using MvvmCross.Navigation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Belvabex.Common.App.Core;
using Belvabex.Common.App.Core.ViewModels;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Model;
using MvvmCross.Base;
using MvvmCross.Commands;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using System.Net;
using Belvabex.ToolboxTouch.Domain;
using Belvabex.ToolboxTouch.App.Core.ViewModels.NavigationArgs;
using Belvabex.Common.App.Core.ViewModels.NavigationArgs;
using Belvabex.Common.App.Core.ViewModels.NavigationArgs.Policies;
using Belvabex.ToolboxTouch.App.Core.Messages;
using Belvabex.Common.App.Core.Messages;
using Belvabex.ToolboxTouch.Domain.Exceptions;
using System.Globalization;
using Belvabex.ToolboxTouch.Domain.Interfaces.Platform;
using Belvabex.Common.App.Core.Utilities;
using Belvabex.Common.App.Core.Dialogs;
using Belvabex.Common.App.Core.Utilities.Dialogs;
using System.Net.Http;
using Xamarin.Essentials;
using Belvabex.ToolboxTouch.App.Core.Helper;
using Belvabex.ToolboxTouch.App.Core.ModelExtensionMethods;
using Belvabex.ToolboxTouch.App.Core.PresentationHint;
using Belvabex.ToolboxTouch.Domain.Enums;
using Belvabex.ToolboxTouch.Domain.Helpers;
using Belvabex.ToolboxTouch.Domain.Model.Interfaces.Tires;
using Belvabex.Common.App.Core.ModelExtensionMethods;
using Belvabex.Common.App.Core.ViewModels.Policy;
using Belvabex.Common.App.Core.ViewModels.Profile;
using Belvabex.ToolboxTouch.Domain.Data;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels
{
    public class FleetViewPageViewModel : BaseViewModel
    {
        /// <summary>
        /// Main data source for the fleet, its depots, contacts, tyres, retreads, layouts, visits,
        /// policies and photos, and the first service asked whether local changes are waiting to be
        /// uploaded.
        /// </summary>
        private readonly IFleetService _fleetService;
        private readonly IVehicleService _vehicleService;
        // Account
        private readonly IAccountService _accountService;
        // MasterData
        private readonly IMasterService _masterService;
        /// <summary>
        /// This service and the scrapped-inspection and tracked-tyre services are used only by
        /// CheckForUnsyncDataAsync, to decide whether local changes must be uploaded before a fleet
        /// download.
        /// </summary>
        private readonly IUntrackedInspectionService _untrackedInspectionService;
        private readonly IScrappedInspectionService _scrappedInspectionService;
        /// <summary>
        /// Used only by DoDownloadFleetFromServer: its SyncFleet call pulls the fleet from the
        /// server and its LoadingTextUpdated event feeds SyncLoadingText while that runs.
        /// </summary>
        private readonly IDownSyncService _downSyncService;
        private readonly ITrackedTireService _trackedTireService;
        /// <summary>
        /// Used only on iOS, where GoSearchCommand puts the search list under a fixed key for the
        /// search-with-add page to read.
        /// </summary>
        private readonly ISessionService _sessionService;
        private readonly IMvxNavigationService navigationService;
        private readonly IDialogManager _dialogManager;
        /// <summary>
        /// Not readonly, but only assigned in the constructor; it both publishes PageDetailMessage
        /// and holds the static subscriptions below.
        /// </summary>
        private IMvxMessenger _messenger;
        private readonly IAnalyticsService analyticsService;
        /// <summary>
        /// Last service asked in the CheckForUnsyncDataAsync chain, for photos not yet uploaded.
        /// </summary>
        private readonly IUnSyncPhotoService unSyncPhotoService;
        private readonly IPlatformService platformService;
        /// <summary>
        /// Answers the per-fleet edit questions that LoadFleetPermissionSettings copies into the
        /// can* flags.
        /// </summary>
        private readonly IRoleFeaturePermissionService roleFeaturePermissionService;

        public string SearchVehiclePlaceholder => ResourceLoader.GetString("SearchVehicleId");

        /// <summary>
        /// Raised by LoadTabSelection with the tab's position from tabIndexDict and its name, so a
        /// platform view can move its tab control to match.
        /// </summary>
        public delegate void SelectedIndexEventChanged(int index, string tab);
        public event SelectedIndexEventChanged OnSelectedIndexChanged;

        /// <summary>
        /// Unfiltered vehicle list in the order the service returns it; FilterVehicles always
        /// starts from this copy. It stays null until LoadVehicles has run once.
        /// </summary>
        protected List<VehicleListItem> masterVehicles;

        /// <summary>
        /// Position names built by ConvertContactPositionfromEnumToList; LoadContacts matches each
        /// contact's PositionId against their Ids.
        /// </summary>
        private IReadOnlyCollection<ContactPositions> contactPositions;

        /// <summary>
        /// Fleet id that every tab loader and the download use. It is set by both Initialize
        /// overloads and by the REFRESHFLEET action, not by assigning Fleet.
        /// </summary>
        private int fleetId;
        private int fleetContactId;

        /// <summary>
        /// Written by CheckForUnsyncDataAsync only while online, so an offline check leaves the
        /// previous answer in place; DoDownloadFleetFromServer resets it to false when no Fleet is
        /// loaded.
        /// </summary>
        private bool isSyncUpRequired;

        /// <summary>
        /// Kept false while the iOS search page is open, so ViewDisappearing does not drop the
        /// search subscription that the search page's result needs.
        /// </summary>
        private bool _isAllowToUnsubscribeSearchOptionMessage = true;

        /// <summary>
        /// Static, so one token of each kind is shared by every instance of this view model. The
        /// constructor and SubscribeSearchOptionMessage drop any earlier subscription before making
        /// a new one, so only the latest subscriber gets the message. Holding the token is what
        /// keeps an MvvmCross messenger subscription alive.
        /// </summary>
        protected static MvxSubscriptionToken _searchToken;
        protected static MvxSubscriptionToken _valueaddupdateToken;
        protected static MvxSubscriptionToken _token;

        /// <summary>
        /// All six flags start false and are set only by LoadFleetPermissionSettings, which skips
        /// them while Fleet is null; until then every action guarded by a flag shows the
        /// no-permission dialog.
        /// </summary>
        private bool canEditFleetGeneral;
        private bool canAddEditFleetLocation;
        private bool canAddEditVehicleConfiguration;
        private bool canAddVehicle;
        private bool canEditVehicle;
        private bool canAddEditMaintenancePolicy;
        #region Commands

        #region Lazy
        /// <summary>
        /// Built in the constructor as an MvxCommand&lt;string&gt;; its parameter is the search
        /// page key, such as "VEHICLES", passed on to GoSearchCommand.
        /// </summary>
        public IMvxCommand SearchCommand { get; set; }

        /// <summary>
        /// Raised with null sender and null args by InvokeOnLoaded, at the end of the NavigateFor
        /// branch of Initialize.
        /// </summary>
        public event EventHandler onloaded;
        public bool IsLoaded { get; private set; }
        public event EventHandler onValuesloaded;
        /// <summary>
        /// Raised by InvokeRotateEvent, which platform views call on rotation.
        /// </summary>
        public event EventHandler onScreenRotated;
        /// <summary>
        /// Raised after LoadContacts finishes, and by RefreshContact while the contacts tab is
        /// selected.
        /// </summary>
        public event EventHandler onContactsLoaded;
        /// <summary>
        /// The navigation commands below are created once in the constructor and wrap the
        /// NavigateTo methods of the same topic.
        /// </summary>
        public IMvxAsyncCommand<VehicleListItem> VehicleNavigationCommand { get; private set; }

        public IMvxAsyncCommand<FleetVehicleType> FleetVehicleTypeNavigationCommand { get; private set; }
        public IMvxAsyncCommand<FleetVisit> ActivityNavigationCommand { get; private set; }
        public IMvxAsyncCommand<ProfileMaintenancePolicyViewModel> MaintenancePolicyDetailNavigationCommand { get; private set; }
        public IMvxAsyncCommand<Depot> DepotsNavigationCommand { get; private set; }
        public IMvxCommand<FleetNewTire> FleetNewTireNavigationCommand { get; private set; }
        public IMvxCommand<FleetRetread> FleetRetreadNavigationCommand { get; private set; }
        public IMvxCommand<FleetContact> FleetContactNavigationCommand { get; private set; }
        #endregion

        #endregion

        #region Visibility

        /// <summary>
        /// Set only by LoadTabVisibility from the role's features; they gate both the tab loading
        /// in LoadTabSelection and the tab order kept in tabIndexDict.
        /// </summary>
        public bool GeneralVisibility { get; set; }
        public bool DepotVisibility { get; set; }
        public bool ContactVisibility { get; set; }
        public bool NewTiresVisibility { get; set; }
        public bool RetreadsVisibility { get; set; }
        public bool VehicleLayoutVisibility { get; set; }
        public bool VehicleVisibility { get; set; }
        public bool ActivityVisibility { get; set; }
        public bool MaintenencaPolicyVisibility { get; set; }
        #endregion

        /// <summary>
        /// Maps a tab's position to its name for the visible tabs only, with keys counted up from
        /// 0. For example, with General and Contacts hidden and the rest visible it holds 0 DEPOTS,
        /// 1 NEWTYRES, 2 RETREADS, 3 LAYOUTS, 4 VEHICLES, 5 ACTIVITIES, 6 POLICIES. It is never
        /// cleared, so entries added by the first LoadTabVisibility call stay for the instance's
        /// life.
        /// </summary>
        public Dictionary<int, string> tabIndexDict = new Dictionary<int, string>();

        private int _selectedTabIndex;
        /// <summary>
        /// On iOS, setting the index also loads the selected tab. Elsewhere only the change is
        /// raised, and loading is driven by SelectedTab.
        /// </summary>
        public int SelectedTabIndex
        {
            get { return _selectedTabIndex; }
            set
            {
                // No equality check, so every assignment raises the change event, and on iOS
                // reloads the tab.
                _selectedTabIndex = value;

                // LoadTabSelection reads SelectedTab, not this index, so it loads whichever tab
                // name is current.
                if (ApplicationHelper.SelectedPlatform == ApplicationHelper.ApplicationPlatform.iOS)
                {
                    LoadTabSelection();
                }
                RaisePropertyChanged("SelectedTabIndex");
            }
        }

        /// <summary>
        /// Static, so the last tab picked survives into the next instance;
        /// DoDownloadFleetFromServer passes it to MainPageViewModel after a download.
        /// </summary>
        public static string LastSelectedLab = null;
        private string _selectedTab;
        public string SelectedTab
        {
            get { return _selectedTab; }
            set
            {
                _selectedTab = value;
                LastSelectedLab = _selectedTab;

                // LoadTabSelection is async void, so the setter returns and raises the change
                // event before the tab's data has arrived.
                LoadTabSelection();

                RaisePropertyChanged("SelectedTab");
            }
        }

        /// <summary>
        /// Presence of a tab name means its data has been loaded; Initialize removes an entry to
        /// force a reload. VEHICLES and POLICIES are never recorded, so those tabs reload on every
        /// selection.
        /// </summary>
        private Dictionary<string, bool> isTabsLoadedColl = new Dictionary<string, bool>();

        #region Properties

        /// <summary>
        /// Null until LoadNewTyres runs; HasNewTires and EmptyNewTiresText read it directly.
        /// </summary>
        private List<FleetNewTire> fleetNewTires;
        public List<FleetNewTire> FleetNewTires
        {
            get { return fleetNewTires; }
            private set { this.SetProperty(ref fleetNewTires, value); }
        }

        private List<FleetRetread> fleetRetreads;
        public List<FleetRetread> FleetRetreads
        {
            get { return fleetRetreads; }
            private set { this.SetProperty(ref fleetRetreads, value); }
        }

        private List<FleetVehicleType> fleetVehicleTypes = new List<FleetVehicleType>();
        public List<FleetVehicleType> FleetVehicleTypes
        {
            get { return fleetVehicleTypes; }
            private set { this.SetProperty(ref fleetVehicleTypes, value); }
        }

        private Fleet fleet;
        public Fleet Fleet
        {
            get { return fleet; }
            private set { this.SetProperty(ref fleet, value); }
        }

        /// <summary>
        /// Set to null in the constructor and by DoGoBack, and to a list by LoadContacts and
        /// DoDownloadFleetFromServer.
        /// </summary>
        private List<Belvabex.ToolboxTouch.Domain.Model.FleetContact> contacts;
        public List<Belvabex.ToolboxTouch.Domain.Model.FleetContact> Contacts
        {
            get { return contacts; }
            set { this.SetProperty(ref contacts, value); }
        }

        /// <summary>
        /// Observable copy of Contacts for list views. LoadContacts swaps in a new instance, unlike
        /// the vehicle collection, which is edited in place.
        /// </summary>
        private MvxObservableCollection<Belvabex.ToolboxTouch.Domain.Model.FleetContact> contactsColl =
            new MvxObservableCollection<Belvabex.ToolboxTouch.Domain.Model.FleetContact>();

        public MvxObservableCollection<Belvabex.ToolboxTouch.Domain.Model.FleetContact> ContactsColl
        {
            // A null backing field yields a new, empty collection on each read; it is not stored,
            // so items added to it are lost.
            get
            {
                if (contactsColl == null)
                    return new MvxObservableCollection<FleetContact>();
                return contactsColl;
            }
            private set { this.SetProperty(ref contactsColl, value); }
        }

        private IReadOnlyCollection<Depot> depots;
        public IReadOnlyCollection<Depot> Depots
        {
            get { return depots; }
            private set { this.SetProperty(ref depots, value); }
        }

        /// <summary>
        /// This instance is kept for the whole page: LoadVehicles and FilterVehicles clear and
        /// refill it rather than replacing it.
        /// </summary>
        private MvxObservableCollection<VehicleListItem> vehiclesColl = new MvxObservableCollection<VehicleListItem>();

        public MvxObservableCollection<VehicleListItem> VehiclesColl
        {
            get
            {
                if (vehiclesColl == null)
                    return new MvxObservableCollection<VehicleListItem>();
                return vehiclesColl;
            }
            private set { this.SetProperty(ref vehiclesColl, value); }
        }

        private string vehicleSearchText;
        public string VehicleSearchText
        {
            get
            {
                return vehicleSearchText;
            }
            set
            {
                // FilterVehicles runs on every assignment, even when SetProperty finds the value
                // unchanged.
                this.SetProperty(ref vehicleSearchText, value);
                FilterVehicles(value);
            }
        }

        /// <summary>
        /// Raised by hand at the end of FilterVehicles, since it is computed and has no setter of
        /// its own.
        /// </summary>
        public bool HasVehicles => VehiclesColl.Count > 0;
        /// <summary>
        /// Returns NoVehicles when VehiclesColl is empty and NoVehiclesFound when it has items; the
        /// same rule repeats for the other tabs below, each on its own list.
        /// </summary>
        public string EmptyVehiclesText
        {
            get
            {
                if (VehiclesColl.Any() == false)
                {
                    return ResourceLoader.GetString("NoVehicles");
                }

                return ResourceLoader.GetString("NoVehiclesFound");
            }
        }

        public bool HasActivities => FleetVisits.Count > 0;
        public string EmptyActivitiesText
        {
            get
            {
                if (FleetVisits.Any() == false)
                {
                    return ResourceLoader.GetString("NoActivities");
                }

                return ResourceLoader.GetString("NoActivitiesFound");
            }
        }

        public bool HasNewTires => FleetNewTires.Count > 0;
        public string EmptyNewTiresText
        {
            get
            {
                if (FleetNewTires.Any() == false)
                {
                    return ResourceLoader.GetString("NoFleetNewTires");
                }

                return ResourceLoader.GetString("NoFleetNewTiresFound");
            }
        }

        public bool HasRetreads => FleetRetreads.Count > 0;
        public string EmptyRetreadsText
        {
            get
            {
                if (FleetRetreads.Any() == false)
                {
                    return ResourceLoader.GetString("NoFleetRetreads");
                }

                return ResourceLoader.GetString("NoFleetRetreadsFound");
            }
        }

        public bool HasVehicleTypes => FleetVehicleTypes.Count > 0;
        public string EmptyVehicleTypesText
        {
            get
            {
                if (FleetVehicleTypes.Any() == false)
                {
                    return ResourceLoader.GetString("NoVehicleTypes");
                }

                return ResourceLoader.GetString("NoVehicleTypesFound");
            }
        }

        public bool HasDepots => Depots.Count > 0;
        public string EmptyDepotsText
        {
            get
            {
                if (Depots.Any() == false)
                {
                    return ResourceLoader.GetString("NoDepots");
                }

                return ResourceLoader.GetString("NoDepotsFound");
            }
        }

        public bool HasContacts => Contacts.Count > 0;
        public string EmptyContactsText
        {
            get
            {
                if (Contacts.Any() == false)
                {
                    return ResourceLoader.GetString("NoContacts");
                }

                return ResourceLoader.GetString("NoContactsFound");
            }
        }

        /// <summary>
        /// A plain auto-property: LoadMaintenancePolicies replaces it with a sorted list and raises
        /// its change event by hand.
        /// </summary>
        public List<ProfileMaintenancePolicyViewModel> FleetMaintenanceVehiclePolicy { get; set; } = new List<ProfileMaintenancePolicyViewModel>();

        private List<FleetVisit> fleetVisits;
        public List<FleetVisit> FleetVisits
        {
            get { return fleetVisits; }
            private set { this.SetProperty(ref fleetVisits, value); }
        }

        private bool isContractedFleet;
        public bool IsContractedFleet
        {
            get { return isContractedFleet; }
            set { this.SetProperty(ref isContractedFleet, value); }
        }

        /// <summary>
        /// Lookup whose positions equal their Ids, 0 to 3, so a fleet's FinancialCondition value
        /// indexes it directly; a value of 2 selects the entry built from the "OK" resource.
        /// </summary>
        private List<Belvabex.ToolboxTouch.Domain.Model.FinancialCondition> financialCondition;
        private string financialConditionString;
        public string FinancialConditionString
        {
            get { return financialConditionString; }
            set { this.SetProperty(ref financialConditionString, value); }
        }

        private string accountManagerFullName;
        public string AccountManagerFullName
        {
            get { return accountManagerFullName; }
            set { this.SetProperty(ref accountManagerFullName, value); }
        }

        private string accountManagerFEFullName;
        public string AccountManagerFEFullName
        {
            get { return accountManagerFEFullName; }
            set { this.SetProperty(ref accountManagerFEFullName, value); }
        }

        /// <summary>
        /// Filled by PopulateFleetModels after a download and then handed to the
        /// DownloadedDataHelper instance as Savedfleets.
        /// </summary>
        private List<FleetModel> FleetModelList { get; set; }
        #endregion

        /// <summary>
        /// Stores the services, builds the navigation commands, fills the financial condition list
        /// and replaces the static page-action and value-update subscriptions with ones bound to
        /// this instance.
        /// </summary>
        public FleetViewPageViewModel(IResourceLoader resourceLoader, IMvxMessenger messenger, IFleetService fleetService, IVehicleService vehicleService, IAccountService accountService, IMasterService masterService
            , IUntrackedInspectionService untrackedInspectionService, IScrappedInspectionService scrappedInspectionService, ITrackedTireService trackedTireService
            , IDownSyncService downSyncService, ISessionService sessionService, IMvxNavigationService navigationService, IDialogManager dialogManager, IAnalyticsService analyticsService
            , IUnSyncPhotoService unSyncPhotoService, IPlatformService platformService, IRoleFeaturePermissionService roleFeaturePermissionService)
        {
            _trackedTireService = trackedTireService;
            _fleetService = fleetService;
            _vehicleService = vehicleService;
            _accountService = accountService;
            _masterService = masterService;
            _untrackedInspectionService = untrackedInspectionService;
            _scrappedInspectionService = scrappedInspectionService;
            _sessionService = sessionService;
            this.navigationService = navigationService;
            _downSyncService = downSyncService;
            // Must be assigned before PopulateFinancialCondition runs below, since that method
            // reads resource strings through it.
            ResourceLoader = resourceLoader;
            _dialogManager = dialogManager;
            _messenger = messenger;
            this.analyticsService = analyticsService;
            this.unSyncPhotoService = unSyncPhotoService;
            this.platformService = platformService;
            this.roleFeaturePermissionService = roleFeaturePermissionService;

            MaintenancePolicyDetailNavigationCommand = new MvxAsyncCommand<ProfileMaintenancePolicyViewModel>(NavigateToMaintenancePolicyDetail);

            FleetContactNavigationCommand = new MvxCommand<FleetContact>(NavigateToFleetContact);

            FleetNewTireNavigationCommand = new MvxCommand<FleetNewTire>(NavigateToNewTireItem);

            DepotsNavigationCommand = new MvxAsyncCommand<Depot>(NavigateToDepotsItem);

            FleetRetreadNavigationCommand = new MvxCommand<FleetRetread>(NavigateToRetreadItem);

            ActivityNavigationCommand = new MvxAsyncCommand<FleetVisit>(NavigateToActivityCommandItem);

            VehicleNavigationCommand = new MvxAsyncCommand<VehicleListItem>(NavigateToVehicleItem);

            FleetVehicleTypeNavigationCommand = new MvxAsyncCommand<FleetVehicleType>(NavigateToVehicleTypeItem);

            Contacts = null;
            PopulateFinancialCondition();

            // The string parameter is the search page key, for example "VEHICLES".
            SearchCommand = new MvxCommand<string>((param) =>
            {
                GoSearchCommand(param);
            });

            // Any subscription left by an earlier instance is removed first, so page actions reach
            // only this newest view model; after this block the token is always null, so the
            // subscribe below always runs.
            if (_token != null)
            {
                _messenger.Unsubscribe<PageActionMessage>(_token);
                _token = null;
            }

            if (_token == null)
                _token = _messenger.Subscribe<PageActionMessage>(OnSelectedMessage);

            // Same replace-then-subscribe order for the value-update message, which this instance
            // uses to reload contacts.
            if (_valueaddupdateToken != null)
            {
                _messenger.Unsubscribe<ValueAddorUpdatedMessage>(_valueaddupdateToken);
                _valueaddupdateToken = null;
            }

            if (_valueaddupdateToken == null)
                _valueaddupdateToken = _messenger.Subscribe<ValueAddorUpdatedMessage>(OnValAddUpdateMessage);
        }

        /// <summary>
        /// Raises onScreenRotated with a null sender and null args.
        /// </summary>
        public void InvokeRotateEvent()
        {
            this.onScreenRotated?.Invoke(null, null);
        }

        #region Message
        /// <summary>
        /// Unsubscribes first, so at most one search subscription exists and the null check below
        /// always passes.
        /// </summary>
        private void SubscribeSearchOptionMessage()
        {
            UnsubscribeSearchOptionMessage();

            if (_searchToken == null)
            {
                _searchToken = _messenger.Subscribe<SearchOptionSelectedMessage>(OnSelectedMessage);
            }
        }

        /// <summary>
        /// Called after a vehicle result is handled, on iOS when the page disappears, and before
        /// each new subscription.
        /// </summary>
        private void UnsubscribeSearchOptionMessage()
        {
            if (_searchToken != null)
            {
                _messenger.Unsubscribe<SearchOptionSelectedMessage>(_searchToken);
                _searchToken = null;
            }
        }

        /// <summary>
        /// The flag goes back to true on every appearance, including the return from the search
        /// page, so the next disappearance unsubscribes.
        /// </summary>
        public override void ViewAppearing()
        {
            base.ViewAppearing();
            _isAllowToUnsubscribeSearchOptionMessage = true;
        }

        /// <summary>
        /// Only iOS unsubscribes here. The other platforms' search flow does not subscribe at all.
        /// </summary>
        public override void ViewDisappearing()
        {
            base.ViewDisappearing();

            if (_isAllowToUnsubscribeSearchOptionMessage && ApplicationHelper.SelectedPlatform == ApplicationHelper.ApplicationPlatform.iOS)
            {
                UnsubscribeSearchOptionMessage();
            }
        }
        #endregion

        #region Navigate Command
        /// <summary>
        /// Other platforms open a plain search page with the list. iOS stores the list and the page
        /// type in the session under a fixed key, then opens the search-with-add page, which reads
        /// that key. On iOS the subscription is made before navigating, so the selected result is
        /// not missed.
        /// </summary>
        public async void GoSearchCommand(string param)
        {
            // SourceList builds entries only for "VEHICLES"; any other key gives an empty list,
            // which is still passed to the search page.
            var sourceList = SourceList(param);
            if (sourceList == null)
                return;

            if (ApplicationHelper.SelectedPlatform != ApplicationHelper.ApplicationPlatform.iOS)
            {
                await this.navigationService.Navigate<SearchViewModel, List<SearchViewHelper>>(sourceList);
            }
            else
            {
                var searchViewWithPageTypeHelper = new SearchViewWithPageTypeHelper();
                searchViewWithPageTypeHelper.SearchViewHelperList = sourceList;
                searchViewWithPageTypeHelper.PageType = param;

                // The same key is passed to the search-with-add page below, which reads the stored
                // list and page type from the session.
                await _sessionService.Set<SearchViewWithPageTypeHelper>("SEARCH_VEHICLE_KEY", searchViewWithPageTypeHelper);

                SubscribeSearchOptionMessage();
                // Keeps ViewDisappearing from dropping the subscription while the search page
                // covers this one; ViewAppearing sets it back.
                _isAllowToUnsubscribeSearchOptionMessage = false;
                await this.navigationService.Navigate<SearchWithAddViewModel, string>("SEARCH_VEHICLE_KEY");
            }
        }

        /// <summary>
        /// Builds one ContactPositions per enum member, in the order EnumHelper returns them, with
        /// Ids counted from 1 by the pre-increment; the third member gets Id 3. Each name is the
        /// resource text for that member's resource code. If anything throws, the error is tracked
        /// and the previous contactPositions stays.
        /// </summary>
        private void ConvertContactPositionfromEnumToList()
        {
            try
            {
                ContactPositionEnum[] contactpositionenumarray = EnumHelper.GetEnumArrayNoOrder<ContactPositionEnum>();
                int pos = 0;
                string positionvalue = "";
                List<ContactPositions> contacts = new List<ContactPositions>();
                foreach (ContactPositionEnum position in contactpositionenumarray)
                {
                    positionvalue = ResourceLoader.GetString(EnumHelper.GetResourceCode(position));
                    contacts.Add(new ContactPositions(++pos, positionvalue));
                }
                contactPositions = contacts;
            }
            catch (Exception ex)
            {
                analyticsService.TrackError(ex);
            }
        }

        /// <summary>
        /// Handles the search result on iOS. The key is compared in upper case and only "VEHICLES"
        /// is handled. The vehicle is looked up by Id in VehiclesColl, the list now shown and
        /// possibly filtered. A match opens the vehicle editor, which checks canEditVehicle, and
        /// only then is the subscription dropped; a result with no match leaves it in place.
        /// </summary>
        public async void OnSelectedMessage(SearchOptionSelectedMessage selectedMessage)
        {
            if (selectedMessage.Helper != null && selectedMessage.Helper.Key != null)
            {
                if (selectedMessage.Helper.Key.ToUpper() == "VEHICLES")
                {
                    VehicleListItem selectedResult = VehiclesColl?.Where(a => a.Id == selectedMessage.Helper.Id)
                        .FirstOrDefault();

                    if (selectedResult != null)
                    {
                        await NavigateToVehicleItem(selectedResult);
                        UnsubscribeSearchOptionMessage();
                    }
                }
            }
        }

        /// <summary>
        /// Only messages from the fleet contact details page trigger a reload; this is how the
        /// contacts tab catches up after NavigateToAddContact, which does not reload itself.
        /// </summary>
        public async void OnValAddUpdateMessage(ValueAddorUpdatedMessage valAddUpdateMessage)
        {
            if (valAddUpdateMessage.BasePage == NavigationPageName.FleetContactDetails)
            {
                await LoadContacts();
            }
        }

        /// <summary>
        /// Clears the cached fleet data, opens the fleet list, then clears the navigation stack
        /// with a presentation hint. Navigating first and clearing after leaves the fleet list page
        /// showing.
        /// </summary>
        private async Task DoGoBack()
        {
            Fleet = null;
            Contacts = null;
            Depots = null;
            FleetNewTires = null;
            FleetRetreads = null;
            await this.navigationService.Navigate<FleetsPageViewModel, string>("NAVIGATE_TO_FLEET_AS_FLEET", null);

            // Request the clear navigation stack presentation hint
            await this.navigationService.ChangePresentation(new ClearNavigationStackPresentationHint());

        }

        /// <summary>
        /// Sends the tab header with the fleet's display name; with no Fleet the name is null.
        /// </summary>
        public void PublishPageDetailMessage(string header)
        {
            _messenger.Publish(new PageDetailMessage(this, header, Fleet?.GetDisplayName()));
        }

        /// <summary>
        /// Dispatches header actions by name; the tab names match those in tabIndexDict, plus
        /// REFRESHFLEET and UPLOADFLEET, and any other header does nothing. When the message
        /// carries a fleet, Fleet is first reloaded from the service by that fleet's Id, but
        /// fleetId is left alone except in REFRESHFLEET. Several targets are async void and run on
        /// without being awaited.
        /// </summary>
        protected async void OnSelectedMessage(PageActionMessage obj)
        {
            if (obj.FleetObj != null)
            {
                Fleet = await _fleetService.GetFleetByIdAsync(obj.FleetObj.Id);
            }
            switch (obj.Header)
            {
                case "GENERAL":
                    NavigateToDetail();
                    break;
                case "DEPOTS":
                    NavigateToAddDepots();
                    break;
                case "CONTACTS":
                    NavigateToAddContact();
                    break;
                case "NEWTYRES":
                    NavigateToAddNewTire();
                    break;
                case "RETREADS":
                    await NavigateToAddRetread();
                    break;
                case "LAYOUTS":
                    NavigateToAddVehicleType();
                    break;
                case "VEHICLES":
                    await NavigateToAddVehicle();
                    break;
                case "ACTIVITIES":
                    NavigateToAddActivity();
                    break;
                case "POLICIES":
                    await NavigateToAddPolicy(Fleet);
                    break;
                case "REFRESHFLEET":
                    // Taken from Fleet so the download targets the fleet this page shows.
                    fleetId = Fleet.Id;
                    await DoDownloadFleetFromServer();
                    break;
                case "UPLOADFLEET":
                    UploadUnSyncDataToServer();
                    break;
            }
        }

        /// <summary>
        /// After the details page returns an edited fleet, Initialize runs again with an empty
        /// NavigateFor and that fleet. The empty target selects the first visible tab and, when
        /// General is visible, removes its loaded mark so LoadGeneral runs on the returned data.
        /// </summary>
        private async void NavigateToDetail()
        {
            if (!canEditFleetGeneral)
            {
                await DisplayNoPermissionDialog();
                return;
            }

            var returnedResult = await this.navigationService.Navigate<FleetDetailsPageViewModel, Fleet, Fleet>
                (Fleet);

            if (returnedResult != null)
            {
                PageNavigationParameter viewModelParameters = new PageNavigationParameter();
                viewModelParameters.FleetObj = returnedResult;
                viewModelParameters.Parameters.Add("FleetId", returnedResult.Id.ToString());
                viewModelParameters.Parameters.Add("NavigateFor", "");
                await Initialize(viewModelParameters);
            }
        }

        /// <summary>
        /// Does nothing, with no dialog, when offline or while a load is running. The contacts list
        /// is not reloaded here; OnValAddUpdateMessage does that when the details page reports a
        /// change.
        /// </summary>
        private async void NavigateToAddContact()
        {
            if (await platformService.IsConnectedToNetwork() && !this.IsLoading)
            {
                var contactArgs = new FleetContactDetailsArgs() { Fleet = this.Fleet };
                await this.navigationService.Navigate<FleetContactDetailsPageViewModel, FleetContactDetailsArgs>(contactArgs);
            }
        }

        /// <summary>
        /// The contact's Id travels in the args' FleetId property. The navigation task is not
        /// awaited and no reload follows.
        /// </summary>
        public void NavigateToFleetContact(Belvabex.ToolboxTouch.Domain.Model.FleetContact fleetContact)
        {
            var contactArgs = new FleetContactDetailsArgs() { FleetId = fleetContact.Id };
            this.navigationService.Navigate<FleetContactDetailsPageViewModel, FleetContactDetailsArgs>(contactArgs);
        }

        public async Task NavigateToMaintenancePolicyDetail(ProfileMaintenancePolicyViewModel policyViewModel)
        {
            // A null policy, for example when NavigateToAddPolicy finds no match, does nothing.
            if (policyViewModel != null)
            {
                var args = new MaintenancePolicyNavigationArgs(policyViewModel);
                await this.navigationService.Navigate<MaintenancePolicyDetailPageViewModel, MaintenancePolicyNavigationArgs>(args);
            }
        }

        /// <summary>
        /// The target page gets a comma-separated string: for fleet 42 it is
        /// "FleetId,42,NAVIGATE_TO_FLEET_AS_FLEET". The new-tyre list is reloaded whatever the page
        /// returns, unlike retreads, which reload only on a returned item.
        /// </summary>
        private async void NavigateToAddNewTire()
        {
            var args = new RegisterNewTirePageArgs()
            {
                OldNavigationParameter = "FleetId," + Fleet.Id + ",NAVIGATE_TO_FLEET_AS_FLEET"
            };

            var returnedResult = await this.navigationService.Navigate<RegisterNewTirePageViewModel, RegisterNewTirePageArgs, FleetNewTire>(args);
            await LoadNewTyres();
        }

        /// <summary>
        /// Same string form, keyed by FleetNewTireId for an existing tyre; the list is again
        /// reloaded regardless of the result.
        /// </summary>
        private async void NavigateToNewTireItem(FleetNewTire fleetNewTire)
        {
            var args = new RegisterNewTirePageArgs()
            {
                OldNavigationParameter = "FleetNewTireId," + fleetNewTire.Id + ",NAVIGATE_TO_FLEET_AS_FLEET"
            };
            var returnedResult = await this.navigationService.Navigate<RegisterNewTirePageViewModel, RegisterNewTirePageArgs, FleetNewTire>(args);
            await LoadNewTyres();
        }

        /// <summary>
        /// The permission check comes first and shows a dialog. Being offline or already loading
        /// then does nothing without a message. Depots reload only when the register page returns a
        /// depot.
        /// </summary>
        private async void NavigateToAddDepots()
        {
            if (!canAddEditFleetLocation)
            {
                await DisplayNoPermissionDialog();
                return;
            }

            if (await platformService.IsConnectedToNetwork() && !this.IsLoading)
            {
                var returnedResult = await this.navigationService.Navigate<RegisterDepotsPageViewModel, string, Depot>("FleetId," + Fleet.Id);
                if (returnedResult != null)
                {
                    await LoadDepots();
                }
            }
        }

        /// <summary>
        /// Here the network check comes first and shows its own dialog, before the permission
        /// check. The page gets "DepotId,&lt;id&gt;", for example "DepotId,7", and depots reload
        /// only when a depot is returned.
        /// </summary>
        private async Task NavigateToDepotsItem(Depot depot)
        {
            if (!(await platformService.IsConnectedToNetwork()))
            {
                await DisplayNoInternetConnectionDialog();
                return;
            }

            if (!canAddEditFleetLocation)
            {
                await DisplayNoPermissionDialog();
                return;
            }

            var returnedResult = await this.navigationService.Navigate<RegisterDepotsPageViewModel, string, Depot>("DepotId," + depot.Id);
            if (returnedResult != null)
            {
                await LoadDepots();
            }
        }

        /// <summary>
        /// The fleet id is passed twice, in the legacy string and in FleetId. Retreads reload only
        /// when the page returns a retread, so a cancelled page leaves the list as it was.
        /// </summary>
        private async Task NavigateToAddRetread()
        {
            var args = new RegisterRetreadPageArgs()
            {
                OldNavigationParameter = "FleetId," + this.Fleet.Id + ",NAVIGATE_TO_FLEET_AS_FLEET",
                FleetId = this.Fleet.Id
            };
            var returnedResult = await this.navigationService.Navigate<RegisterRetreadPageViewModel, RegisterRetreadPageArgs, FleetRetread>(args);
            if (returnedResult != null)
            {
                await LoadRetreads();
            }
        }

        /// <summary>
        /// Edits an existing retread, passing its id in both the string and FleetRetreadId; the
        /// reload again depends on a returned item.
        /// </summary>
        private async void NavigateToRetreadItem(FleetRetread fleetRetread)
        {
            var args = new RegisterRetreadPageArgs()
            {
                OldNavigationParameter = "FleetRetreadId," + fleetRetread.Id + ",NAVIGATE_TO_FLEET_AS_FLEET",
                FleetRetreadId = fleetRetread.Id
            };
            var returnedResult = await this.navigationService.Navigate<RegisterRetreadPageViewModel, RegisterRetreadPageArgs, FleetRetread>(args);
            if (returnedResult != null)
            {
                await LoadRetreads();
            }
        }

        /// <summary>
        /// Opening the layout page with the fleet and no layout id means a new layout. Layouts
        /// reload after return whatever the result.
        /// </summary>
        private async void NavigateToAddVehicleType()
        {
            if (!canAddEditVehicleConfiguration)
            {
                await DisplayNoPermissionDialog();
                return;
            }

            await this.navigationService.Navigate<FleetVehicleDetailsPageViewModel,
            FleetVehicleDetailsPageViewModelArgs, FleetVehicleDetailsPageViewModelReturnArgs>
            (new FleetVehicleDetailsPageViewModelArgs(this.Fleet, null, false));
            await LoadLayouts();
        }

        /// <summary>
        /// For an existing layout the fleet is passed as null and the layout id identifies the
        /// record; a null item does nothing after the permission check.
        /// </summary>
        private async Task NavigateToVehicleTypeItem(FleetVehicleType fleetVehicle)
        {
            if (!canAddEditVehicleConfiguration)
            {
                await DisplayNoPermissionDialog();
                return;
            }

            if (fleetVehicle != null)
            {
                await this.navigationService.Navigate<FleetVehicleDetailsPageViewModel,
                    FleetVehicleDetailsPageViewModelArgs, FleetVehicleDetailsPageViewModelReturnArgs>
                    (new FleetVehicleDetailsPageViewModelArgs(null, fleetVehicle.Id, false));
                await LoadLayouts();
            }

        }

        /// <summary>
        /// Both dialogs take a resource key; the OK dialog finishes when the user closes it.
        /// </summary>
        private async Task DisplayNoInternetConnectionDialog()
        {
            var okDialog = new OkDialog(_dialogManager, ResourceLoader, "InternetConnetionRequired");
            await okDialog.ExecuteAsync();
        }

        private async Task DisplayNoPermissionDialog()
        {
            var okDialog = new OkDialog(_dialogManager, ResourceLoader, "NoPermissionForUser");
            await okDialog.ExecuteAsync();
        }

        /// <summary>
        /// The vehicle list is always reloaded on return. On iOS that also clears any search
        /// text.
        /// </summary>
        private async Task NavigateToAddVehicle()
        {
            if (!canAddVehicle)
            {
                await DisplayNoPermissionDialog();
                return;
            }

            var registerVehicleArgs = new RegisterVehicleArgs(RegistrationType.AddNewForFleet, Fleet.Id);

            await this.navigationService.Navigate<AddVehicleRegistrationPageViewModel, RegisterVehicleArgs, Vehicle>(registerVehicleArgs);
            await LoadVehicles();
        }

        /// <summary>
        /// The parameter is typed object: anything that is not a VehicleListItem is ignored after
        /// the permission check. The edit args carry zeros for the fleet-related values and pass
        /// the vehicle's Id and Number.
        /// </summary>
        private async Task NavigateToVehicleItem(object parameter)
        {
            if (!canEditVehicle)
            {
                await DisplayNoPermissionDialog();
                return;
            }

            VehicleListItem selectedVehicle = parameter as VehicleListItem;
            if (selectedVehicle != null)
            {
                var registerVehicleArgs = new RegisterVehicleArgs(RegistrationType.ForEdit, 0, 0, selectedVehicle.Id, selectedVehicle.Number, false);

                await this.navigationService.Navigate<EditVehicleRegistrationPageViewModel, RegisterVehicleArgs, Vehicle>(registerVehicleArgs);
                await LoadVehicles();
            }
        }

        /// <summary>
        /// New activities are tied to the current fleet by FleetId, and the activity list always
        /// reloads on return.
        /// </summary>
        private async void NavigateToAddActivity()
        {
            var args = new FleetVisitDetailsArgs()
            {
                FleetId = this.Fleet.Id
            };
            await this.navigationService.Navigate<FleetVisitDetailsPageViewModel, FleetVisitDetailsArgs, FleetVisit>(args);
            await LoadActivities();
        }

        /// <summary>
        /// A null activity shows the no-connection dialog only when offline; when online it does
        /// nothing.
        /// </summary>
        private async Task NavigateToActivityCommandItem(FleetVisit activity)
        {
            if (activity != null)
            {
                var args = new FleetVisitDetailsArgs()
                {
                    FleetVisitId = activity.Id
                };
                await this.navigationService.Navigate<FleetVisitDetailsPageViewModel, FleetVisitDetailsArgs, FleetVisit>(args);
                await LoadActivities();
            }
            else if (!await platformService.IsConnectedToNetwork())
            {
                await DisplayNoInternetConnectionDialog();
            }
        }

        /// <summary>
        /// After the add page closes, policies reload first, so that a policy just created can be
        /// found. If the page returned a FleetVehicleDefaultId, the policy with that Id opens in
        /// its detail page; with no match the null result is ignored there.
        /// </summary>
        private async Task NavigateToAddPolicy(Fleet fleet)
        {
            if (!canAddEditMaintenancePolicy)
            {
                await DisplayNoPermissionDialog();
                return;
            }

            var returnedResult = await this.navigationService.Navigate<AddMaintenancePolicyDetailsPageViewModel, AddPolicyNavigationArgs, PolicyNavigationReturnArgs>
             (new AddPolicyNavigationArgs(fleet.Id, null));

            var returnArgs = returnedResult;
            await LoadMaintenancePolicies();
            if (returnArgs?.FleetVehicleDefaultId != null)
            {
                await NavigateToMaintenancePolicyDetail(FleetMaintenanceVehiclePolicy.Where(f => f.Policy.Id == returnArgs.FleetVehicleDefaultId).FirstOrDefault());
            }
        }
        #endregion

        #region Initialize
        /// <summary>
        /// Convert.ToInt32 turns a null string into 0 and throws FormatException on text that is
        /// not a number. The freshness check runs before Fleet is fetched, so it sees whatever
        /// Fleet held before.
        /// </summary>
        public async Task Initialize(string navigationParameter)
        {
            fleetId = Convert.ToInt32(navigationParameter);
            await IsDataRefreshed();
            Fleet = await _fleetService.GetFleetByIdAsync(fleetId);
        }

        /// <summary>
        /// Ids 0 to 3 must stay equal to list positions, because LoadGeneral and SetFleetProfile
        /// index this list by the fleet's value.
        /// </summary>
        public void PopulateFinancialCondition()
        {
            financialCondition = new List<Belvabex.ToolboxTouch.Domain.Model.FinancialCondition> {
                new Belvabex.ToolboxTouch.Domain.Model.FinancialCondition() { Id = 0, Condition = ResourceLoader.GetString("Unknown") },
                new Belvabex.ToolboxTouch.Domain.Model.FinancialCondition() { Id = 1, Condition = ResourceLoader.GetString("Poor") },
                new Belvabex.ToolboxTouch.Domain.Model.FinancialCondition() { Id = 2, Condition = ResourceLoader.GetString("OK") },
                new Belvabex.ToolboxTouch.Domain.Model.FinancialCondition() { Id = 3, Condition = ResourceLoader.GetString("VeryGood") }
            };
        }

        /// <summary>
        /// Sets the tab visibility flags from the role's features and builds tabIndexDict in the
        /// fixed tab order. Nothing happens when the current user has no RoleId or no feature list
        /// comes back; an empty list makes every tab visible. Feature keys are matched without
        /// regard to case. Any exception is tracked, and flags set before it keep their new values.
        /// </summary>
        public async Task LoadTabVisibility()
        {
            try
            {
                if (_accountService.CurrentUser.RoleId != null)
                {
                    var features = await _accountService.GetUserRoleFeatureByRoleIdAsync((_accountService.CurrentUser.RoleId).Value);
                    if (features != null)
                    {
                        if (features.Count > 0)
                        {
                            // Each flag takes the IsAllowed of the first feature whose key matches
                            // the dotted name, in lower case.
                            GeneralVisibility = (features.FirstOrDefault(a =>
                                                    a.Key.ToLower() == "FleetProfile.General.View".ToLower())?.IsAllowed).Value;

                            DepotVisibility = (features.FirstOrDefault(a =>
                                                    a.Key.ToLower() == "FleetProfile.Location.View".ToLower())?.IsAllowed).Value;

                            ContactVisibility = (features.FirstOrDefault(a =>
                                                    a.Key.ToLower() == "FleetProfile.Contact.View".ToLower())?.IsAllowed).Value;

                            NewTiresVisibility = (features.FirstOrDefault(a =>
                                                    a.Key.ToLower() == "FleetProfile.Tire.NewTire.View".ToLower())?.IsAllowed).Value;

                            RetreadsVisibility = (features.FirstOrDefault(a =>
                                                    a.Key.ToLower() == "FleetProfile.Tire.Retread.View".ToLower())?.IsAllowed).Value;

                            VehicleLayoutVisibility = (features.FirstOrDefault(a =>
                                                    a.Key.ToLower() == "FleetProfile.Vehicle.VehicleLayout.View".ToLower())?.IsAllowed).Value;

                            VehicleVisibility = (features.FirstOrDefault(a =>
                                                    a.Key.ToLower() == "FleetProfile.Vehicle.View".ToLower())?.IsAllowed).Value;

                            ActivityVisibility = (features.FirstOrDefault(a =>
                                                    a.Key.ToLower() == "FleetProfile.Activity.View".ToLower())?.IsAllowed).Value;
                        }
                        else
                        {
                            GeneralVisibility = true;
                            DepotVisibility = true;
                            ContactVisibility = true;
                            NewTiresVisibility = true;
                            RetreadsVisibility = true;
                            VehicleLayoutVisibility = true;
                            VehicleVisibility = true;
                            ActivityVisibility = true;
                        }

                        // No Mapping Permission Yet.
                        MaintenencaPolicyVisibility = true;

                        // Keys advance only for visible tabs, so they are consecutive. The
                        // ContainsKey checks mean a second call adds nothing once the positions
                        // are taken.
                        var key = 0;

                        if (GeneralVisibility && !tabIndexDict.ContainsKey(key))
                        {
                            tabIndexDict.Add(key, "GENERAL");
                            key++;
                        }

                        if (DepotVisibility && !tabIndexDict.ContainsKey(key))
                        {
                            tabIndexDict.Add(key, "DEPOTS");
                            key++;
                        }

                        if (ContactVisibility && !tabIndexDict.ContainsKey(key))
                        {
                            tabIndexDict.Add(key, "CONTACTS");
                            key++;
                        }

                        if (NewTiresVisibility && !tabIndexDict.ContainsKey(key))
                        {
                            tabIndexDict.Add(key, "NEWTYRES");
                            key++;
                        }

                        if (RetreadsVisibility && !tabIndexDict.ContainsKey(key))
                        {
                            tabIndexDict.Add(key, "RETREADS");
                            key++;
                        }

                        if (VehicleLayoutVisibility && !tabIndexDict.ContainsKey(key))
                        {
                            tabIndexDict.Add(key, "LAYOUTS");
                            key++;
                        }

                        if (VehicleVisibility && !tabIndexDict.ContainsKey(key))
                        {
                            tabIndexDict.Add(key, "VEHICLES");
                            key++;
                        }

                        if (ActivityVisibility && !tabIndexDict.ContainsKey(key))
                        {
                            tabIndexDict.Add(key, "ACTIVITIES");
                            key++;
                        }

                        // POLICIES comes after the last visible tab.
                        if (!tabIndexDict.ContainsKey(key))
                        {
                            tabIndexDict.Add(key, "POLICIES");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                analyticsService.TrackError(ex);
            }
        }

        /// <summary>
        /// Skipped while Fleet is null, so in that case the flags keep their earlier values, false
        /// on a fresh instance.
        /// </summary>
        private async Task LoadFleetPermissionSettings()
        {
            if (Fleet == null)
            {
                return;
            }
            canEditFleetGeneral = await roleFeaturePermissionService.CanEditFleetProfileGeneral(Fleet);
            canAddEditFleetLocation = await roleFeaturePermissionService.CanEditFleetLocation(Fleet);
            canAddEditVehicleConfiguration = await roleFeaturePermissionService.CanAddEditVehicleConfiguration(Fleet);
            canAddVehicle = await roleFeaturePermissionService.CanAddVehicle(Fleet);
            canEditVehicle = await roleFeaturePermissionService.CanEditVehicle(Fleet);
            canAddEditMaintenancePolicy = await roleFeaturePermissionService.CanAddEditMaintenancePolicy(Fleet);
        }

        /// <summary>
        /// Runs only when the parameter's string form has a NavigateFor entry; otherwise it goes
        /// straight to the tab index and the freshness check. In that branch it sets the fleet id
        /// and Fleet, records the fleet for analytics, loads tab visibility, then permissions, then
        /// picks the tab. Permissions need Fleet, so a parameter without FleetObj leaves them unset
        /// unless the tab is GENERAL, which fetches Fleet afterwards.
        /// </summary>
        public async Task Initialize(PageNavigationParameter navigationParameter)
        {
            IsLoading = true;

            if (navigationParameter.ToString().Contains("NavigateFor"))
            {
                // The parameter goes through its string form and back through
                // PageNavigationParameter's conversion; both the NavigateFor and the FleetId
                // entries must then be present. int.Parse throws on a FleetId that is not a
                // number.
                var args = (PageNavigationParameter)(navigationParameter.ToString());
                var navigationPage = args.Parameters["NavigateFor"];
                fleetId = int.Parse(args.Parameters["FleetId"]);

                Fleet = navigationParameter.FleetObj;

                if (Fleet != null)
                {
                    analyticsService.SetLastSelectedFleet(Fleet);
                }
                else
                {
                    // Without a full fleet object, analytics still gets the fleet through the
                    // abridged record fetched by id.
                    var fleetAbridge = await _fleetService.GetAbridgedFleetByIdAsync(fleetId);
                    analyticsService.SetLastSelectedFleet(fleetAbridge);
                }

                await LoadTabVisibility();
                await LoadFleetPermissionSettings();

                // Each named tab has its loaded mark removed, so selecting it reloads its data;
                // VEHICLES has no mark because it reloads every time anyway.
                switch (navigationPage.ToUpper())
                {
                    case "GENERAL":
                        isTabsLoadedColl.Remove("GENERAL");
                        // Fleet is fetched again before selecting General, so LoadGeneral formats
                        // the stored record rather than the one passed in.
                        Fleet = await _fleetService.GetFleetByIdAsync(fleetId);

                        SelectedTab = "GENERAL";
                        break;
                    case "DEPOTS":
                        isTabsLoadedColl.Remove("DEPOTS");
                        SelectedTab = "DEPOTS";
                        break;
                    case "CONTACTS":
                        isTabsLoadedColl.Remove("CONTACTS");
                        SelectedTab = "CONTACTS";
                        break;
                    case "NEWTYRES":
                        isTabsLoadedColl.Remove("NEWTYRES");
                        SelectedTab = "NEWTYRES";
                        break;
                    case "RETREADS":
                        isTabsLoadedColl.Remove("RETREADS");
                        SelectedTab = "RETREADS";
                        break;
                    case "LAYOUTS":
                        isTabsLoadedColl.Remove("LAYOUTS");
                        SelectedTab = "LAYOUTS";
                        break;
                    case "VEHICLES":
                        SelectedTab = "VEHICLES";
                        break;
                    case "ACTIVITIES":
                        isTabsLoadedColl.Remove("ACTIVITIES");
                        SelectedTab = "ACTIVITIES";
                        break;
                    case "POLICIES":
                        isTabsLoadedColl.Remove("POLICIES");
                        SelectedTab = "POLICIES";
                        break;
                    // An empty target picks the first visible tab in display order. When none of
                    // these flags is set, no tab is chosen here; POLICIES is never picked.
                    case "":
                        if (GeneralVisibility)
                        {
                            isTabsLoadedColl.Remove("GENERAL");
                            SelectedTab = "GENERAL";
                        }
                        else if (DepotVisibility)
                        {
                            isTabsLoadedColl.Remove("DEPOTS");
                            SelectedTab = "DEPOTS";
                        }
                        else if (ContactVisibility)
                        {
                            isTabsLoadedColl.Remove("CONTACTS");
                            SelectedTab = "CONTACTS";
                        }
                        else if (NewTiresVisibility)
                        {
                            isTabsLoadedColl.Remove("NEWTYRES");
                            SelectedTab = "NEWTYRES";
                        }
                        else if (RetreadsVisibility)
                        {
                            isTabsLoadedColl.Remove("RETREADS");
                            SelectedTab = "RETREADS";
                        }
                        else if (VehicleLayoutVisibility)
                        {
                            isTabsLoadedColl.Remove("LAYOUTS");
                            SelectedTab = "LAYOUTS";
                        }
                        else if (VehicleVisibility)
                        {
                            SelectedTab = "VEHICLES";
                        }
                        else if (ActivityVisibility)
                        {
                            isTabsLoadedColl.Remove("ACTIVITIES");
                            SelectedTab = "ACTIVITIES";
                        }
                        break;
                    default:
                        break;
                }

                // SelectedTab persists on the instance, so this fallback applies only when no tab
                // was ever chosen; an unknown name is then stored as given and loads nothing.
                if (string.IsNullOrEmpty(SelectedTab))
                {
                    SelectedTab = navigationPage;
                }
                InvokeOnLoaded();
            }

            // FirstOrDefault on key-value pairs returns a default pair with Key 0 when there is no
            // match, so a hidden or unknown tab maps to index 0. On iOS this assignment runs
            // LoadTabSelection once more.
            SelectedTabIndex = tabIndexDict.Where(a => a.Value.ToUpper() == SelectedTab.ToUpper()).FirstOrDefault().Key;

            // On iOS, the loading indicator is cleared before the freshness check, which may
            // show a dialog.
            if (!string.IsNullOrEmpty(SelectedTab) && ApplicationHelper.SelectedPlatform == ApplicationHelper.ApplicationPlatform.iOS)
            {
                NavigationHelper.IsBackNavigation = false;

                IsLoading = false;
            }

            // Runs after the tab has started loading and may show the refresh dialog, start a
            // download or leave the page.
            await IsDataRefreshed();

            IsLoading = false;
        }

        /// <summary>
        /// IsLoaded lets views that attach after the event tell that loading has already happened.
        /// </summary>
        private void InvokeOnLoaded()
        {
            IsLoaded = true;
            this.onloaded?.Invoke(null, null);
        }

        /// <summary>
        /// Re-raises onContactsLoaded without fetching, so views can redraw the contact list they
        /// hold.
        /// </summary>
        public void RefreshContact()
        {
            if (SelectedTab.ToUpper() == "CONTACTS")
            {
                onContactsLoaded?.Invoke(null, null);
            }
        }

        /// <summary>
        /// When the fleet was never downloaded, the user is asked to refresh: Refresh while online
        /// downloads, Refresh while offline shows a dialog and leaves, and Cancel leaves. When it
        /// was downloaded but is stale, the user is asked to sync: Sync offline leaves, and Sync
        /// online opens the sync page first if local changes wait, then downloads. Cancel on the
        /// stale prompt keeps the page open. A missing refresh log produces no prompt.
        /// </summary>
        private async Task IsDataRefreshed()
        {
            var hasDownloadedFleet = await _vehicleService.HasDownloadedFleet(fleetId);

            // Either the local store lacks the fleet or the fleet record itself says its data was
            // not downloaded; a null Fleet does not count as not downloaded.
            if (!hasDownloadedFleet || Fleet?.HasDownloadedData == false)
            {
                var dialogOption = new Dictionary<DialogResponse, string>()
                {
                    { DialogResponse.Ok, ResourceLoader.GetString("Refresh") },
                    { DialogResponse.Cancel, ResourceLoader.GetString("Cancel") }
                };

                var result = await _dialogManager.ShowMessageAsync(ResourceLoader.GetString("OneTimeFleetRefreshMessage"), ResourceLoader.GetString("Refresh"), DialogButton.OkCancel, dialogOption);

                if (result.Response == DialogResponse.Ok &&
                    !(await platformService.IsConnectedToNetwork()))
                {
                    await DisplayNoInternetConnectionDialog();
                    await DoGoBack();
                }
                else if (result.Response == DialogResponse.Ok)
                {
                    await DoDownloadFleetFromServer();
                }
                else
                {
                    await DoGoBack();
                }
            }
            else
            {
                var dataRefreshLog = await _vehicleService.GetDataRefreshLog(fleetId);
                // Data counts as stale once its last download is more than 23 hours old. With the
                // clock at 12:00 UTC the threshold is 13:00 UTC the day before, so a download at
                // 12:30 that day prompts and one at 13:30 does not.
                DateTime lastUploadTime = DateTime.UtcNow.AddHours(-23);
                if (dataRefreshLog != null && dataRefreshLog.LastDownload < lastUploadTime)
                {
                    var dialogOption = new Dictionary<DialogResponse, string>()
                    {
                        { DialogResponse.Ok, ResourceLoader.GetString("Sync") },
                        { DialogResponse.Cancel, ResourceLoader.GetString("Cancel") }
                    };
                    var result = await _dialogManager.ShowMessageAsync(ResourceLoader.GetString("NoRecentSyncWarning"), ResourceLoader.GetString("RefreshData"), DialogButton.OkCancel, dialogOption);
                    if (result.Response == DialogResponse.Ok && !(await platformService.IsConnectedToNetwork()))
                    {
                        await DisplayNoInternetConnectionDialog();
                        await DoGoBack();
                    }
                    else if (result.Response == DialogResponse.Ok)
                    {
                        await CheckForUnsyncDataAsync();
                        if (isSyncUpRequired)
                        {
                            // The sync page is awaited, so the download below starts only after it
                            // closes; the bool it returns is not used.
                            await navigationService.Navigate<SyncPageViewModel, bool, bool>(true);
                        }

                        await DoDownloadFleetFromServer();
                    }
                }
            }
        }

        /// <summary>
        /// Each service is asked only while all earlier ones answered false, through the
        /// short-circuit ||, so the first true ends the chain. Offline nothing is asked and
        /// isSyncUpRequired keeps its earlier value.
        /// </summary>
        public async Task CheckForUnsyncDataAsync()
        {
            if (await platformService.IsConnectedToNetwork())
            {
                var fleetSyncUpRequired = await _fleetService.IsSyncUpRequiredAsync();
                var inspectionSyncUpRequired = fleetSyncUpRequired || await _untrackedInspectionService.IsSyncUpRequiredAsync();
                var vehicleSyncUpRequired = inspectionSyncUpRequired || await _vehicleService.IsSyncUpRequiredAsync();
                var tirematicsSyncUpRequired = vehicleSyncUpRequired || await _vehicleService.IsTirematicsSensorMappingSyncUpRequiredAsync();
                var scrappedSyncUpRequired = tirematicsSyncUpRequired || await _scrappedInspectionService.IsSyncUpRequiredAsync();
                var trackedTyreSyncUpRequired = scrappedSyncUpRequired || await _trackedTireService.IsSyncUpRequiredAsync();
                var photosSyncUpRequired = trackedTyreSyncUpRequired || await unSyncPhotoService.IsSyncUpRequiredAsync();

                isSyncUpRequired = photosSyncUpRequired;
            }
        }

        /// <summary>
        /// The unsynced check is repeated online so that the answer used here is fresh: pending
        /// changes open the sync page, none gives a "nothing to upload" message, and offline shows
        /// the no-connection dialog.
        /// </summary>
        private async void UploadUnSyncDataToServer()
        {
            await CheckForUnsyncDataAsync();

            if (await platformService.IsConnectedToNetwork())
            {
                if (isSyncUpRequired)
                {
                    await DoNavigateToSyncCommand();
                }
                else
                {
                    await UserDialogs.ShowMessageAsync(string.Empty, ResourceLoader.GetString("NoDataToUpload"));
                }
            }
            else
            {
                await DisplayNoInternetConnectionDialog();
            }
        }

        private async Task DoNavigateToSyncCommand()
        {
            await this.navigationService.Navigate<SyncPageViewModel>();
        }

        /// <summary>
        /// Local changes must be uploaded before a download. With a Fleet loaded the unsynced check
        /// runs, and any pending change blocks the download with a message. Otherwise the fleet is
        /// synced, Fleet, fleet models, photo and contacts are reloaded, and the app returns to the
        /// main page on the last selected tab. Errors are sorted into unauthorized, proxy
        /// authentication, and others; unauthorized logs the user out, others may leave the page.
        /// </summary>
        private async Task DoDownloadFleetFromServer()
        {
            if (Fleet != null)
            {
                await CheckForUnsyncDataAsync();
            }
            else
            {
                // With no Fleet the unsynced check is skipped and the download goes ahead without
                // it.
                isSyncUpRequired = false;
            }

            if (await platformService.IsConnectedToNetwork())
            {
                if (isSyncUpRequired)
                {
                    // Other platforms show the message as content, iOS as the title. The text is
                    // the same.
                    if (ApplicationHelper.SelectedPlatform != ApplicationHelper.ApplicationPlatform.iOS)
                    {
                        await UserDialogs.ShowMessageAsync(string.Empty, ResourceLoader.GetString("UpSyncRequiredBeforeRefresh"));
                    }
                    else
                    {
                        await UserDialogs.ShowMessageAsync(ResourceLoader.GetString("UpSyncRequiredBeforeRefresh"), string.Empty);
                    }
                }
                else
                {
                    var isUnauthorized = false;
                    var isHttpAuthenticationRequried = false;
                    var isHttpNotFound = false;
                    IsLoading = true;
                    try
                    {
                        this.IsSyncLoading = true;
                        // The handler is attached just around SyncFleet, so progress text from the
                        // sync reaches SyncLoadingText only during this call.
                        _downSyncService.LoadingTextUpdated += OnDownSyncLoadingTextUpdated;

                        await _downSyncService.SyncFleet(fleetId);

                        _downSyncService.LoadingTextUpdated -= OnDownSyncLoadingTextUpdated;

                        Fleet = await _fleetService.GetFleetByIdAsync(fleetId);
                        await PopulateFleetModels();
                        // The refreshed abridged fleet list is shared through the
                        // DownloadedDataHelper instance for other pages to read.
                        DownloadedDataHelper.GetInstance().Savedfleets = FleetModelList;
                        //Update Image
                        var photos = await _fleetService.GetPhotos(PhotoUploadTable.Fleet.ToString(), Fleet.Id);
                        // The first stored photo, if any, becomes the fleet image; with no photos
                        // the image already on the record stays.
                        if (photos.Count > 0)
                        {
                            Fleet.Image = photos.FirstOrDefault().ImagePath;
                        }

                        Contacts = await _fleetService.GetFleetContactsAsync(Fleet.Id);
                        if (Contacts != null && Contacts.Any())
                        {
                            try
                            {
                                foreach (var fleetContact in Contacts)
                                {
                                    // The picture is blanked before its fetch, and here only the
                                    // contact id is passed, unlike LoadContacts, which also passes
                                    // PhotoPath. A failure stops the loop and is tracked, leaving
                                    // the remaining contacts undecorated.
                                    fleetContact.ContactPicture = string.Empty;
                                    fleetContact.ContactPicture = await _fleetService.GetFleetContactPhotoAysnc(fleetContact.Id);

                                    fleetContact.FleetDepotName = await _fleetService.GetFleetContactDepotName(
                                        fleetContact.FleetDepotId);
                                }
                            }
                            catch (Exception ex)
                            {
                                analyticsService.TrackError(ex);
                            }
                        }

                        this.IsSyncLoading = false;
                        // LastSelectedLab tells the main page which fleet tab to show after the
                        // download.
                        await this.navigationService.Navigate<MainPageViewModel, string>(LastSelectedLab);
                    }
                    catch (UnauthorizedAccessException uaEx)
                    {
                        // Each handler ends the sync indicator itself, since the success path does
                        // so only after its last step.
                        if (this.IsSyncLoading)
                        {
                            this.IsSyncLoading = false;
                        }
                        isUnauthorized = true;

                        await _dialogManager.ShowMessageAsync(ResourceLoader.GetString("Internet"), "");
                        analyticsService.TrackError(uaEx);
                    }
                    catch (HttpRequestException httpEx)
                    {
                        if (this.IsSyncLoading)
                        {
                            this.IsSyncLoading = false;
                        }

                        // A proxy authentication failure is recognised only by "407" in the
                        // exception message; any other HTTP error and any unexpected exception are
                        // handled as a server that cannot be reached.
                        if (httpEx.Message.Contains("407"))
                        {
                            isHttpAuthenticationRequried = true;
                        }
                        else
                        {
                            isHttpNotFound = true;
                        }
                        analyticsService.TrackError(httpEx);
                    }
                    catch (Exception ex)
                    {
                        if (this.IsSyncLoading)
                        {
                            this.IsSyncLoading = false;
                        }
                        isHttpNotFound = true;
                        analyticsService.TrackError(ex);
                    }

                    // An unauthorized answer ends the session: warning, logout, then the login
                    // page.
                    if (isUnauthorized)
                    {
                        await UserDialogs.ShowMessageAsync(ResourceLoader.GetString("UnauthorizedAccess"), ResourceLoader.GetString("Warning"));
                        await _accountService.Logout();
                        await this.navigationService.Navigate<LoginPageViewModel>();
                    }
                    else
                    {
                        if (isHttpAuthenticationRequried)
                        {
                            await UserDialogs.ShowMessageAsync("Proxy Authentication Required", ResourceLoader.GetString("Warning"));
                        }
                        else if (isHttpNotFound)
                        {
                            // Whichever button is pressed, the user is sent back to the fleet
                            // list.
                            var response = await UserDialogs.ShowMessageAsync("Connection with the server could not be established", ResourceLoader.GetString("Warning"),
                                   DialogButton.OkCancel, new Dictionary<DialogResponse, string>() { { DialogResponse.Ok, ResourceLoader.GetString("OK") }, { DialogResponse.Cancel, ResourceLoader.GetString("Cancel") } });

                            if (response.Response == DialogResponse.Ok)
                            {
                                await DoGoBack();
                            }
                            else
                            {
                                await DoGoBack();
                            }
                        }

                        // Runs after a successful download, after the main page was opened, and
                        // after a failed one, rebuilding Fleet and the decorated lists from local
                        // data.
                        await SetFleetProfile();
                    }

                    IsLoading = false;
                }
            }
            else
            {
                await DisplayNoInternetConnectionDialog();
            }
        }

        /// <summary>
        /// Forwards each progress string from the down-sync service to the bound sync loading text.
        /// </summary>
        private void OnDownSyncLoadingTextUpdated(object sender, string e)
        {
            SyncLoadingText = e;
        }

        /// <summary>
        /// The list is reused and cleared, not replaced, so a null result from the service leaves
        /// it empty.
        /// </summary>
        private async Task PopulateFleetModels()
        {
            CreateOrClearFleetModelList();

            var fleetAbridgedModels = await _fleetService.GetAllAbridgedFleetsAsync();
            if (fleetAbridgedModels != null)
            {
                foreach (var item in fleetAbridgedModels)
                {
                    FleetModelList.Add(new FleetModel(item));
                }
            }
        }

        private void CreateOrClearFleetModelList()
        {
            if (FleetModelList == null)
            {
                FleetModelList = new List<FleetModel>();
            }
            else
            {
                FleetModelList.Clear();
            }
        }

        /// <summary>
        /// Returns the billing type's name, or "-" when the id is null or no billing type is found;
        /// GetPurchasingRouteName below follows the same rule.
        /// </summary>
        private async Task<string> GetBillingTypeName(int? billingTypeId)
        {
            BillingType billingType = null;

            if (billingTypeId.HasValue)
            {
                billingType = await _masterService.GetBillingTypeAsync(billingTypeId.Value);
            }

            return billingType?.Name ?? "-";
        }

        private async Task<string> GetPurchasingRouteName(int? purchasingRouteId)
        {
            PurchasingRoute purchasingRoute = null;

            if (purchasingRouteId.HasValue)
            {
                purchasingRoute = await _masterService.GetPurchasingRouteAsync(purchasingRouteId.Value);
            }

            return purchasingRoute?.Name ?? "-";
        }

        /// <summary>
        /// Loads the selected tab's data if its flag allows it, then publishes the header. Most
        /// tabs load only the first time, because the loaded mark is added before the await, so a
        /// second selection during the load does not start another. The mark stays even when
        /// loading fails. VEHICLES and POLICIES reload every time, and POLICIES is not gated by its
        /// visibility flag. It is async void, so callers cannot wait for it.
        /// </summary>
        private async void LoadTabSelection()
        {
            // Tab names are compared in upper case, so "vehicles" and "VEHICLES" select the same
            // case; SelectedTab must not be null here.
            switch (SelectedTab.ToUpper())
            {
                case "GENERAL":
                    if (GeneralVisibility)
                    {
                        if (!isTabsLoadedColl.ContainsKey("GENERAL"))
                        {
                            isTabsLoadedColl.Add("GENERAL", true);
                            await LoadGeneral();
                        }
                        PublishPageDetailMessage("GENERAL");
                    }
                    break;
                case "DEPOTS":
                    if (DepotVisibility)
                    {
                        if (!isTabsLoadedColl.ContainsKey("DEPOTS"))
                        {
                            isTabsLoadedColl.Add("DEPOTS", true);
                            await LoadDepots();
                        }
                        PublishPageDetailMessage("DEPOTS");
                    }
                    break;
                case "CONTACTS":
                    if (ContactVisibility)
                    {
                        if (!isTabsLoadedColl.ContainsKey("CONTACTS"))
                        {
                            isTabsLoadedColl.Add("CONTACTS", true);
                            ConvertContactPositionfromEnumToList();
                            await LoadContacts();
                        }
                        PublishPageDetailMessage("CONTACTS");
                    }
                    break;
                case "NEWTYRES":
                    if (NewTiresVisibility)
                    {
                        if (!isTabsLoadedColl.ContainsKey("NEWTYRES"))
                        {
                            isTabsLoadedColl.Add("NEWTYRES", true);
                            await LoadNewTyres();
                        }
                        PublishPageDetailMessage("NEWTYRES");
                    }
                    break;
                case "RETREADS":
                    if (RetreadsVisibility)
                    {
                        if (!isTabsLoadedColl.ContainsKey("RETREADS"))
                        {
                            isTabsLoadedColl.Add("RETREADS", true);
                            await LoadRetreads();
                        }
                        PublishPageDetailMessage("RETREADS");
                    }
                    break;
                case "LAYOUTS":
                    if (VehicleLayoutVisibility)
                    {
                        if (!isTabsLoadedColl.ContainsKey("LAYOUTS"))
                        {
                            isTabsLoadedColl.Add("LAYOUTS", true);
                            await LoadLayouts();
                        }
                        PublishPageDetailMessage("LAYOUTS");
                    }
                    break;
                case "VEHICLES":
                    if (VehicleVisibility)
                    {
                        await LoadVehicles();
                        PublishPageDetailMessage("VEHICLES");
                    }
                    break;
                case "ACTIVITIES":
                    if (ActivityVisibility)
                    {
                        if (!isTabsLoadedColl.ContainsKey("ACTIVITIES"))
                        {
                            isTabsLoadedColl.Add("ACTIVITIES", true);
                            await LoadActivities();
                        }
                        PublishPageDetailMessage("ACTIVITIES");
                    }
                    break;
                case "POLICIES":
                    await LoadMaintenancePolicies();
                    PublishPageDetailMessage("POLICIES");
                    break;
                default:
                    break;
            }

            // Recorded for every selection, visible or not, so other pages can come back to this
            // tab.
            NavigationHelper.LastSelectedFleetTab = this.SelectedTab;

            // Hidden tabs are not in tabIndexDict, so no index change is raised for them.
            if (tabIndexDict.Where(a => a.Value.ToUpper() == SelectedTab.ToUpper()).Count() > 0)
            {
                var selectedkey = tabIndexDict.Where(a => a.Value.ToUpper() == SelectedTab.ToUpper()).FirstOrDefault().Key;
                if (this.OnSelectedIndexChanged != null)
                    this.OnSelectedIndexChanged(selectedkey, this.SelectedTab);
            }
        }

        /// <summary>
        /// Product names and fitment text for all tyres are filled in at once by Task.WhenAll, and
        /// the list is assigned only afterwards, so bound views see finished items.
        /// </summary>
        private async Task LoadNewTyres()
        {
            IsLoading = true;

            var newTyres = await _fleetService.GetFleetNewTiresWithoutUnknownCasingAsync(fleetId);
            if (newTyres != null && newTyres.Count > 0)
            {
                await Task.WhenAll(newTyres.Select(fnt => PopulateFleetNewTireProductInfo(fnt)));
            }
            FleetNewTires = newTyres;

            IsLoading = false;
        }

        /// <summary>
        /// Formats the general tab from the current Fleet. Percentages get a "%" suffix, so a
        /// RetreadCocRatio of 35 shows "35%"; null values show "-". Country is set only when the id
        /// is at least 0 and a country is found. The FE account manager is matched
        /// case-insensitively by user name, full name or name with company, and the raw stored
        /// value is shown when nothing matches. Nothing is loaded when Fleet is null.
        /// </summary>
        private async Task LoadGeneral()
        {
            IsLoading = true;
            if (Fleet != null)
            {
                var operatingSegment = await _masterService.GetOperatingSegmentAsync(Fleet.OperatingSegmentId);
                var accountManagerFE = await _masterService.GetUserLocallyAsync(false);

                if (Fleet.RetreadCocRatio != null)
                {
                    Fleet.RetreadCocRatioString = Fleet.RetreadCocRatio.Value.ToString() + "%";
                }
                else
                {
                    Fleet.RetreadCocRatioString = "-";
                }

                if (Fleet.RetreadBdgShare != null)
                {
                    Fleet.RetreadBdgShareString = Fleet.RetreadBdgShare.Value.ToString() + "%";
                }
                else
                {
                    Fleet.RetreadBdgShareString = "-";
                }

                if (Fleet.NewTireBsShare != null)
                {
                    Fleet.NewTireBsShareString = Fleet.NewTireBsShare.Value.ToString() + "%";
                }
                else
                {
                    Fleet.NewTireBsShareString = "-";
                }
                Fleet.BillingTypeDescription = await GetBillingTypeName(Fleet.BillingTypeId);
                Fleet.PurchasingRouteDescription = await GetPurchasingRouteName(Fleet.PurchasingRouteId);
                if (operatingSegment != null)
                {
                    Fleet.OperatingSegmentDescription = operatingSegment.Name;
                }
                else
                {
                    Fleet.OperatingSegmentDescription = "-";
                }

                TransportType transportType;
                if (Fleet.TransportTypeId.HasValue)
                {
                    transportType = await _masterService.GetTransportTypeAsync(Fleet.TransportTypeId.Value);
                    Fleet.TranportTypeDescription = transportType?.Name ?? "-";
                }
                else
                {
                    Fleet.TranportTypeDescription = "-";
                }

                if (Fleet.CountryId >= 0)
                {
                    var country = await _masterService.GetCountryAsync(Fleet.CountryId);

                    if (country != null)
                    {
                        Fleet.CountryString = country.Name;
                    }
                }

                if (Fleet.FinancialCondition != null && Fleet.FinancialCondition >= 0)
                {
                    // The fleet's value indexes financialCondition directly, relying on Ids
                    // equalling list positions 0 to 3.
                    FinancialConditionString = financialCondition[Fleet.FinancialCondition.Value].Condition;
                }

                // Names come from the GetAccountManagersName extension on the fleet's manager
                // list.
                AccountManagerFullName = Fleet.FleetAccountManagers.GetAccountManagersName();

                if (Fleet.AccountManagerFE != null)
                {
                    var defaultAccountManager = accountManagerFE.Where(x => x.UserName.ToLower() == Fleet.AccountManagerFE.ToLower()
                        || x.FullName.ToLower() == Fleet.AccountManagerFE.ToLower() || x.FullNameWithCompany.ToLower() == Fleet.AccountManagerFE.ToLower()).FirstOrDefault();

                    if (defaultAccountManager != null)
                    {
                        AccountManagerFEFullName = defaultAccountManager.FullNameWithCompany;
                    }
                    else
                    {
                        AccountManagerFEFullName = Fleet.AccountManagerFE;
                    }
                }
            }

            IsLoading = false;
        }

        /// <summary>
        /// Fetches Fleet first when it is missing, so later depot actions, which read Fleet.Id,
        /// have a fleet to use.
        /// </summary>
        private async Task LoadDepots()
        {
            IsLoading = true;

            if (Fleet == null)
            {
                Fleet = await _fleetService.GetFleetByIdAsync(fleetId);
            }

            Depots = await _fleetService.GetDepotsAsync(fleetId);

            IsLoading = false;
        }

        /// <summary>
        /// Fetches the contacts, rebuilds the position names, then fills in each contact's picture,
        /// depot name and position text. Contacts and the observable copy are replaced only after
        /// every contact is done; an exception is tracked and leaves the earlier lists. An empty or
        /// null result sets both lists to empty. All properties are then re-announced and
        /// onContactsLoaded is raised.
        /// </summary>
        private async Task LoadContacts()
        {
            IsLoading = true;
            var tempContactsList = await _fleetService.GetFleetContactsAsync(this.fleetId);
            ConvertContactPositionfromEnumToList();

            if (tempContactsList != null && tempContactsList.Any())
            {
                try
                {
                    foreach (var fleetContact in tempContactsList)
                    {
                        fleetContact.ContactPicture = await _fleetService.GetFleetContactPhotoAysnc(fleetContact.Id, fleetContact.PhotoPath);

                        fleetContact.FleetDepotName = await _fleetService.GetFleetContactDepotName(
                            fleetContact.FleetDepotId);

                        if (fleetContact.PositionId != null)
                        {
                            // A PositionId with no matching Id leaves the contact's Position as it
                            // was.
                            var contactPosition = contactPositions.Where(a => a.Id == fleetContact.PositionId).FirstOrDefault();
                            if (contactPosition != null)
                                fleetContact.Position = contactPosition.Position;
                        }
                    }


                    Contacts = tempContactsList;
                    // The old collection is emptied before the new one replaces it, so views still
                    // bound to the old instance also see the change.
                    ContactsColl.Clear();

                    MvxObservableCollection<FleetContact> itemsSource = new MvxObservableCollection<FleetContact>();
                    itemsSource.AddRange(Contacts);
                    ContactsColl = itemsSource;
                }
                catch (Exception ex)
                {
                    analyticsService.TrackError(ex);
                }
                finally
                {
                    // The temporary list is released once it has been used.
                    tempContactsList = null;
                }
            }
            else
            {
                Contacts = new List<FleetContact>();
                ContactsColl = new MvxObservableCollection<FleetContact>();
            }

            this.RaiseAllPropertiesChanged();
            onContactsLoaded?.Invoke(null, null);
            IsLoading = false;
        }

        /// <summary>
        /// Same order as new tyres: product details are filled concurrently, then the list is
        /// assigned.
        /// </summary>
        private async Task LoadRetreads()
        {
            IsLoading = true;

            var retreads = await _fleetService.GetFleetRetreadsAsync(fleetId);
            if (retreads != null && retreads.Count > 0)
            {
                await Task.WhenAll(retreads.Select(fr => PopulateRetreadProductInfo(fr)));
            }

            FleetRetreads = retreads;

            IsLoading = false;
        }

        /// <summary>
        /// Layouts are shown sorted by vehicle type name.
        /// </summary>
        private async Task LoadLayouts()
        {
            IsLoading = true;

            var vehicleTypes = await _fleetService.GetFleetVehicleTypesAsync(this.fleetId);

            this.FleetVehicleTypes = vehicleTypes.OrderBy(x => x.VehicleTypeName).ToList();

            IsLoading = false;
        }

        /// <summary>
        /// Protected, so derived view models can refresh the vehicle tab. It runs on every vehicle
        /// tab selection and after the add and edit vehicle pages close.
        /// </summary>
        protected async Task LoadVehicles()
        {
            IsLoading = true;
            // The list is cleared after the fetch and refilled in the same step, so overlapping
            // loads each leave one full list.
            // masterVehicles keeps the unsorted copy that filtering starts from.
            masterVehicles = (await _vehicleService.GetVehicleListItemsByFleetAsync(fleetId)).ToList();

            VehiclesColl.Clear();
            // The shown list is sorted by Number, while masterVehicles keeps service order.
            VehiclesColl.AddRange(
                masterVehicles.OrderBy(v => v.Number));

            // On iOS a leftover search text is cleared, and that setter refills the list from
            // masterVehicles in service order, not sorted by number.
            if (ApplicationHelper.SelectedPlatform == ApplicationHelper.ApplicationPlatform.iOS && !string.IsNullOrEmpty(this.VehicleSearchText))
            {
                this.VehicleSearchText = string.Empty;
            }
            IsLoading = false;
        }

        /// <summary>
        /// Loads the fleet's visits and sets their status text, deadline text and assignee names. A
        /// null or empty result leaves FleetVisits unchanged. Name lookups happen online and only
        /// for visits without a name; each failure is tracked and the loop moves on.
        /// </summary>
        private async Task LoadActivities()
        {
            IsLoading = true;

            var fleetVisits = await _fleetService.GetFleetVisitsByIdAsync(this.fleetId);
            // LINQ OrderBy is stable, so sorting by date descending and then by status gives
            // visits grouped by status in ascending order, newest first within each group.
            fleetVisits = fleetVisits.OrderByDescending(x => x.CreatedDateTime).ToList().OrderBy(x => x.FleetVisitStatus).ToList();

            if (fleetVisits != null && fleetVisits.Any())
            {
                foreach (var fleetVisit in fleetVisits)
                {
                    if (fleetVisit.FleetVisitStatus != null)
                    {
                        fleetVisit.FleetVisitStatusString = ResourceLoader.GetString(EnumHelper.GetResourceCode((FleetVisitStatus)fleetVisit.FleetVisitStatus.Value));
                    }

                    if (fleetVisit.Deadline != null)
                    {
                        if (fleetVisit.Deadline != null)
                        {
                            DateTime due = (DateTime)fleetVisit.Deadline;
                            // The "d" format is the short date pattern of the current user's
                            // language culture.
                            fleetVisit.DeadlineText = due.ToString("d", new CultureInfo(_accountService.CurrentUser.LanguageCode));
                        }
                    }

                    try
                    {
                        if (await platformService.IsConnectedToNetwork() &&
                            string.IsNullOrEmpty(fleetVisit.AssignedToFullName))
                        {
                            fleetVisit.AssignedToFullName =
                                await _accountService.GetUserFullNameOnlineAsync(fleetVisit.AssignedTo);
                        }
                    }
                    catch (Exception ex)
                    {
                        analyticsService.TrackError(ex);
                    }
                }
                FleetVisits = fleetVisits;
            }

            IsLoading = false;
        }

        /// <summary>
        /// Clears and refills the list, then replaces it with a copy sorted by policy name; the
        /// change event is raised by hand because the property is a plain auto-property.
        /// </summary>
        private async Task LoadMaintenancePolicies()
        {
            IsLoading = true;

            var policyViewModels = await CreatePolicyViewModels();

            FleetMaintenanceVehiclePolicy.Clear();
            FleetMaintenanceVehiclePolicy.AddRange(policyViewModels);
            FleetMaintenanceVehiclePolicy = FleetMaintenanceVehiclePolicy.OrderBy(p => p.Name).ToList();

            this.RaisePropertyChanged("FleetMaintenanceVehiclePolicy");

            IsLoading = false;
        }

        /// <summary>
        /// The Select is deferred, so the view models are created when the caller enumerates the
        /// result, in AddRange.
        /// </summary>
        private async Task<IEnumerable<ProfileMaintenancePolicyViewModel>> CreatePolicyViewModels()
        {
            var policies = await _fleetService.GetAllPoliciesByFleet(fleetId);
            return policies.Select(policy => new ProfileMaintenancePolicyViewModel(policy, ResourceLoader));
        }

        /// <summary>
        /// Builds search entries only for "VEHICLES", from the vehicle list as shown, so an active
        /// filter limits what can be searched. The upper-case key is what OnSelectedMessage checks
        /// when the result comes back.
        /// </summary>
        private List<SearchViewHelper> SourceList(string source)
        {
            List<SearchViewHelper> sourceList = new List<SearchViewHelper>();

            switch (source.ToUpper())
            {
                case "VEHICLES":
                    if (VehiclesColl != null)
                    {
                        foreach (VehicleListItem vehicle in VehiclesColl)
                        {
                            sourceList.Add(new SearchViewHelper { Id = vehicle.Id, Value = vehicle.Number, Key = source.ToUpper() });
                        }
                    }
                    break;
            }
            return sourceList;
        }

        /// <summary>
        /// Reloads Fleet from local data and formats its general fields, then re-fills details on
        /// the tyre, retread, contact and visit lists already in memory. Unlike LoadGeneral it does
        /// not set the transport type, and it matches the FE account manager case-sensitively,
        /// giving null when none matches. Visit names are fetched here without a network check. Any
        /// exception ends the method and is tracked.
        /// </summary>
        private async Task SetFleetProfile()
        {
            try
            {
                Fleet = await _fleetService.GetFleetByIdAsync(fleetId);

                if (Fleet != null)
                {
                    // The photo fetched here is not stored anywhere.
                    if (fleetContactId > 0)
                    {
                        await _fleetService.GetFleetContactPhotoAysnc(fleetContactId);
                    }

                    var operatingSegment = await _masterService.GetOperatingSegmentAsync(Fleet.OperatingSegmentId);
                    var accountManagerFE = await _masterService.GetUserLocallyAsync(false);

                    if (Fleet.RetreadCocRatio != null)
                    {
                        Fleet.RetreadCocRatioString = Fleet.RetreadCocRatio.Value.ToString() + "%";
                    }
                    else
                    {
                        Fleet.RetreadCocRatioString = "-";
                    }

                    if (Fleet.RetreadBdgShare != null)
                    {
                        Fleet.RetreadBdgShareString = Fleet.RetreadBdgShare.Value.ToString() + "%";
                    }
                    else
                    {
                        Fleet.RetreadBdgShareString = "-";
                    }
                    if (Fleet.NewTireBsShare != null)
                    {
                        Fleet.NewTireBsShareString = Fleet.NewTireBsShare.Value.ToString() + "%";
                    }
                    else
                    {
                        Fleet.NewTireBsShareString = "-";
                    }
                    Fleet.BillingTypeDescription = await GetBillingTypeName(Fleet.BillingTypeId);
                    Fleet.PurchasingRouteDescription = await GetPurchasingRouteName(Fleet.PurchasingRouteId);
                    if (operatingSegment != null)
                    {
                        Fleet.OperatingSegmentDescription = operatingSegment.Name;
                    }
                    else
                    {
                        Fleet.OperatingSegmentDescription = "-";
                    }

                    if (Fleet.CountryId >= 0)
                    {
                        var country = await _masterService.GetCountryAsync(Fleet.CountryId);

                        Fleet.CountryString = country.Name;
                    }

                    if (Fleet.FinancialCondition != null && Fleet.FinancialCondition >= 0)
                    {
                        FinancialConditionString = financialCondition[Fleet.FinancialCondition.Value].Condition;
                    }

                    AccountManagerFEFullName = string.Empty;
                    if (!string.IsNullOrEmpty(Fleet.AccountManagerFE))
                    {
                        if (accountManagerFE != null && accountManagerFE.Any())
                        {
                            var defaultAccountManager = accountManagerFE
                                .FirstOrDefault(x => x.UserName == Fleet.AccountManagerFE
                                                 || x.FullName == Fleet.AccountManagerFE || x.FullNameWithCompany == Fleet.AccountManagerFE);
                            AccountManagerFEFullName = defaultAccountManager?.FullNameWithCompany;
                        }
                    }

                    // Product names and fitment text are filled again on items loaded earlier,
                    // concurrently as in the loaders.
                    if (FleetNewTires != null && FleetNewTires.Count > 0)
                    {
                        await Task.WhenAll(FleetNewTires.Select(fnt => PopulateFleetNewTireProductInfo(fnt)));
                    }

                    if (FleetRetreads != null && FleetRetreads.Count > 0)
                    {
                        await Task.WhenAll(FleetRetreads.Select(fr => PopulateRetreadProductInfo(fr)));
                    }

                    if (Contacts != null && Contacts.Any())
                    {
                        try
                        {
                            foreach (var fleetContact in Contacts)
                            {
                                fleetContact.ContactPicture = await _fleetService.GetFleetContactPhotoAysnc(fleetContact.Id, fleetContact.PhotoPath);

                                fleetContact.FleetDepotName = await _fleetService.GetFleetContactDepotName(
                                    fleetContact.FleetDepotId);
                            }
                        }
                        catch (Exception ex)
                        {
                            analyticsService.TrackError(ex);
                        }
                    }

                    if (FleetVisits != null && FleetVisits.Any())
                    {
                        foreach (var fleetVisit in FleetVisits)
                        {
                            if (fleetVisit.FleetVisitStatus != null)
                            {
                                fleetVisit.FleetVisitStatusString = ResourceLoader.GetString(EnumHelper.GetResourceCode((FleetVisitStatus)fleetVisit.FleetVisitStatus.Value));
                            }

                            try
                            {
                                fleetVisit.AssignedToFullName =
                                    await _accountService.GetUserFullNameOnlineAsync(fleetVisit.AssignedTo);
                            }
                            catch (Exception ex)
                            {
                                analyticsService.TrackError(ex);
                            }
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                analyticsService.TrackError(ex);
            }
        }

        /// <summary>
        /// Looks up the new-tyre product, then its size, brand and pattern names, each set only
        /// when found. With no product the names stay as they were, but fitment and yearly purchase
        /// text are still built.
        /// </summary>
        private async Task PopulateFleetNewTireProductInfo(FleetNewTire tireProductInfo)
        {
            var product = await _masterService.GetNewTireProductAsync(tireProductInfo.NewTireProductId);
            if (product != null)
            {
                var size = await _masterService.GetSizeAsync(product.SizeId);
                if (size != null)
                {
                    tireProductInfo.Size = size.Name;
                }

                var brand = await _masterService.GetNewTireBrandAsync(product.BrandId);
                if (brand != null)
                {
                    tireProductInfo.BrandName = brand.Name;
                }

                var pattern = await _masterService.GetNewTirePatternAsync(product.PatternId);
                if (pattern != null)
                {
                    tireProductInfo.PatternName = pattern.Name;
                }
            }

            PopulateTireProductInfo(tireProductInfo);
        }

        /// <summary>
        /// Same steps as for new tyres, but through the retread product, brand and pattern lookups.
        /// </summary>
        private async Task PopulateRetreadProductInfo(FleetRetread tireProductInfo)
        {
            var product = await _masterService.GetRetreadProductByIdAsync(tireProductInfo.RetreadProductId);
            if (product != null)
            {
                var size = await _masterService.GetSizeAsync(product.SizeId);
                if (size != null)
                {
                    tireProductInfo.Size = size.Name;
                }

                var brand = await _masterService.GetRetreadBrandAsync(product.BrandId);
                if (brand != null)
                {
                    tireProductInfo.BrandName = brand.Name;
                }

                var pattern = await _masterService.GetRetreadPatternAsync(product.PatternId);
                if (pattern != null)
                {
                    tireProductInfo.PatternName = pattern.Name;
                }
            }

            PopulateTireProductInfo(tireProductInfo);
        }

        /// <summary>
        /// Adds a "Name | " piece for each fitment flag to the existing FitmentString, then cuts
        /// the last two characters. With front and trailer set and an empty start, "Steer | Trailer
        /// | " becomes "Steer | Trailer ", with a trailing space. A null YearlyPurchase shows as 0
        /// pieces per year; 12 shows as "12" followed by the pieces-per-year text.
        /// </summary>
        private void PopulateTireProductInfo(ITireProductInfo tireProduct)
        {
            if (tireProduct.FitmentFront)
            {
                tireProduct.FitmentString += string.Format("{0} | ", ResourceLoader.GetString("Steer"));
            }

            if (tireProduct.FitmentDrive)
            {
                tireProduct.FitmentString += string.Format("{0} | ", ResourceLoader.GetString("Drive"));
            }

            if (tireProduct.FitmentTrailer)
            {
                tireProduct.FitmentString += string.Format("{0} | ", ResourceLoader.GetString("Trailer"));
            }

            if (tireProduct.FitmentFreeRolling)
            {
                tireProduct.FitmentString += string.Format("{0} | ", ResourceLoader.GetString("FreeRolling"));
            }

            // The cut runs only when something other than whitespace was added or was already
            // there.
            if (!string.IsNullOrWhiteSpace(tireProduct.FitmentString) && tireProduct.FitmentString.Length > 0)
            {
                tireProduct.FitmentString = tireProduct.FitmentString.Substring(0, tireProduct.FitmentString.Length - 2);
            }

            if (tireProduct.YearlyPurchase != null)
            {
                tireProduct.YearlyPurchaseString = string.Format("{0} {1}", tireProduct.YearlyPurchase.ToString(), ResourceLoader.GetString("PiecesPerYear"));

            }
            else
            {
                tireProduct.YearlyPurchaseString = string.Format("0 {0}", ResourceLoader.GetString("PiecesPerYear"));
            }
        }
        #endregion

        /// <summary>
        /// Rebuilds VehiclesColl from masterVehicles. Empty text restores the full list in service
        /// order, not the Number order LoadVehicles shows. Other text keeps vehicles whose Number
        /// matches per TextMatchHelper; without AsOrdered, PLINQ does not promise to keep their
        /// source order. The computed vehicle properties are re-announced at the end.
        /// </summary>
        private void FilterVehicles(string text)
        {
            VehiclesColl.Clear();

            if (string.IsNullOrEmpty(text))
            {
                VehiclesColl.AddRange(masterVehicles);
            }
            else
            {
                var filteredVehicles =
                    masterVehicles
                        .Where(vehicle => TextMatchHelper.DoesTextMatch(vehicle.Number, text))
                        .AsParallel();

                VehiclesColl.AddRange(filteredVehicles);
            }

            RaisePropertyChanged("HasVehicles");
            RaisePropertyChanged("EmptyVehiclesText");
        }
    }
}
