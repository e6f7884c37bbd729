/*
 * Shows and manages the vehicles of one depot: it resolves the depot from a navigation parameter,
 * loads its fleet, depot inspections and vehicles, then filters, searches, registers, edits,
 * deletes and opens them for inspection. Vehicle data moves through three layers: MasterVehicles
 * holds what the vehicle service returns, Vehicles holds the working list (the depot's own
 * vehicles, or a search and day filter over MasterVehicles), and VehiclesColl holds the subset on
 * screen, which DisplayedVehicles turns into list items. Text search refills VehiclesColl from
 * Vehicles, while the day filter rebuilds Vehicles itself and then refills VehiclesColl. Messenger
 * subscriptions for page actions and search selections use static tokens, so one subscription of
 * each kind exists across all instances. The selected depot and the search-restore state are also
 * static and outlive a single instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Belvabex.ToolboxTouch.Domain.Helpers;
using Belvabex.ToolboxTouch.Domain.Model;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.Common.App.Core.ViewModels;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using MvvmCross.Commands;
using Belvabex.Common.App.Core.Utilities.Dialogs;
using Belvabex.Common.App.Core;
using Belvabex.Common.App.Core.Messages;
using MvvmCross;
using MvvmCross.Plugin.Messenger;
using Belvabex.ToolboxTouch.App.Core.ViewModels.YardCheck.Vehicles;
using Belvabex.ToolboxTouch.App.Core.ViewModels.UntrackedInspections;
using Belvabex.ToolboxTouch.App.Core.ViewModels.NavigationArgs.UntrackedInspection;
using Belvabex.ToolboxTouch.App.Core.Messages;
using Belvabex.ToolboxTouch.App.Core.Helper;
using Belvabex.ToolboxTouch.App.Core.ModelExtensionMethods;
using Belvabex.Common.App.Core.ViewModels.Interfaces;
using Belvabex.Common.App.Core.Utilities;
using FluentValidation;
using Belvabex.Common.App.Core.ViewModels.NavigationArgs;
using Belvabex.ToolboxTouch.Domain;
using Belvabex.ToolboxTouch.Domain.Enums;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels
{
    public class VehiclesPageViewModel : BaseViewModel
    {
        #region Variables
        /// <summary>
        /// Static, so every instance shares this token; SubscribePageActionMessage drops any
        /// existing subscription before making a new one, so the most recent subscriber receives
        /// page actions.
        /// </summary>
        protected static MvxSubscriptionToken token;
        /// <summary>
        /// Static token for the search selection subscription used by the iOS search flow; it
        /// follows the same replace-then-subscribe pattern as token.
        /// </summary>
        protected static MvxSubscriptionToken _vehicleSearchToken;
        public event ViewChanged onViewRequest;
        /// <summary>
        /// Raised with a null sender and null arguments after each day filter change, so handlers
        /// cannot rely on either.
        /// </summary>
        public event EventHandler onVehicleListChanged;
        private readonly IMvxMessenger _searchmessenger;
        private readonly IVehicleService _vehicleService;
        private readonly IFleetService _fleetService;
        private readonly IUntrackedInspectionService _untrackedInspectionService;
        private readonly ISessionService _sessionService;
        private readonly IAnalyticsService analyticsService;
        private readonly IMvxNavigationService navigationService;
        #endregion

        public VehiclesPageViewModel(IMvxMessenger messenger,
            ISessionService sessionService,
            IResourceLoader resourceLoader,
            IVehicleService vehicleService,
            IFleetService fleetService,
            IUntrackedInspectionService untrackedInspectionService,
            IAnalyticsService analyticsService,
            IMvxNavigationService navigationService)
        {
            _searchmessenger = messenger;
            ResourceLoader = resourceLoader;
            _vehicleService = vehicleService;
            _fleetService = fleetService;
            _sessionService = sessionService;
            _untrackedInspectionService = untrackedInspectionService;
            this.analyticsService = analyticsService;
            this.navigationService = navigationService;
            IsBottomAppBarVisible = false;
            // Views that call a plain delegate reach the same navigation logic as
            // VehicleNavigationCommand through this action.
            VehicleNavigationAction = NavigateToItemAsync;
            NoOfDayCheckBoxAction = new MvxCommand(NoOfCheckBoxActionAsync);
            AddVehicleCommand = new MvxAsyncCommand(NavigateToAddVehicle);
            // The report command is enabled only while CanOpen holds; the UntrackedInspections
            // setter re-evaluates it.
            openReportCommand = new MvxCommand(OpenReportFlyout, CanOpen);
            DeleteVehicleCommand = new MvxAsyncCommand(DeleteVehicle);
            EditVehicleCommand = new MvxAsyncCommand(NavigateToEditVehicle);
            VehicleNavigationCommand = new MvxAsyncCommand<object>(NavigateToItem);
            SearchCommand = new MvxAsyncCommand<string>(GoSearchCommand);
        }

        #region Fields
        private List<Vehicle> _vehicles = new List<Vehicle>();
        private IReadOnlyCollection<Vehicle> _mastervehicles;
        private string _searchTerm;
        private int _searchNoOfDays;
        private string _searchTermTemp;
        private int _noOfDays;
        private bool _isCheckNoOfDays;

        private MvxObservableCollection<Vehicle> _vehiclesColl = new MvxObservableCollection<Vehicle>();
        private MvxObservableCollection<IListItem> displayedVehicles = new MvxObservableCollection<IListItem>();

        private DateTime _dateFrom = DateTime.Today;
        private DateTime _dateTo = DateTime.Today;
        private List<UntrackedInspection> _untrackedInspections;
        private UntrackedInspection _selectedDate;
        private bool _isReportPopupOpened;

        private UntrackedInspection _untrackedInspection;
        private string _selectedIndex;
        private string _selectedDepotName;

        /// <summary>
        /// Static, so the depot selected by one instance stays in place for the next until an
        /// Initialize method replaces it.
        /// </summary>
        private static Depot _selectedDepot;
        private Fleet _selectedFleet;
        #endregion

        #region Commands
        public IMvxAsyncCommand<string> SearchCommand { get; set; }
        public IMvxCommand NoOfDayCheckBoxAction { get; set; }
        public IMvxAsyncCommand AddVehicleCommand { get; set; }
        public IMvxCommand openReportCommand { get; set; }
        public IMvxAsyncCommand<object> VehicleNavigationCommand { get; set; }
        public IMvxAsyncCommand DeleteVehicleCommand { get; set; }
        public IMvxAsyncCommand EditVehicleCommand { get; set; }
        #endregion

        #region Actions
        public Action<object> VehicleNavigationAction { get; private set; }
        #endregion

        #region Properties
        public string LastSeenOn => ResourceLoader.GetString("LastSeenOn");
        public string SearchVehiclePlaceholder => ResourceLoader.GetString("SearchVehicleId");
        /// <summary>
        /// When the depot has vehicles but none pass the filter, the "found" text is shown; when
        /// the working list is empty, the plain "no vehicles" text is shown.
        /// </summary>
        public string EmptyVehiclesText => Vehicles.Any() ? ResourceLoader.GetString("NoVehiclesFound") : ResourceLoader.GetString("NoVehicles");
        public bool HasVehicles => Vehicles.Count > 0;

        private bool CanOpen()
        {
            // Requires at least one depot inspection, which OpenReportFlyout relies on when it
            // reads the first one.
            return this._vehicles != null && this.UntrackedInspections != null && this.UntrackedInspections.Any();
        }

        private bool _isBottomAppBarVisible;
        public bool IsBottomAppBarVisible
        {
            get { return _isBottomAppBarVisible; }
            private set { SetProperty(ref _isBottomAppBarVisible, value); }
        }

        /// <summary>
        /// Static restore state: together with PreviousSearchTerm and IsNavigateTo it lets
        /// BindDataSource put back an earlier result list after returning from a page this one
        /// opened.
        /// </summary>
        [RestorableState]
        public static List<Vehicle> PreviousResults { get; private set; }

        [RestorableState]
        public IReadOnlyCollection<Vehicle> MasterVehicles
        {
            // A null backing field yields a fresh empty list on each read, so anything added to
            // that returned list is not kept.
            get => _mastervehicles ?? new List<Vehicle>();
            private set => SetProperty(ref _mastervehicles, value);
        }

        [RestorableState]
        public List<Vehicle> Vehicles
        {
            get => _vehicles ?? new List<Vehicle>();
            private set => SetProperty(ref _vehicles, value);
        }

        public MvxObservableCollection<Vehicle> VehiclesColl
        {
            get => _vehiclesColl ?? new MvxObservableCollection<Vehicle>();
            protected set
            {
                SetProperty(ref _vehiclesColl, value);
                // The list items are projected from VehiclesColl, so replacing the collection also
                // announces a change to DisplayedVehicles.
                RaisePropertyChanged(nameof(DisplayedVehicles));
            }
        }

        public MvxObservableCollection<IListItem> DisplayedVehicles
        {
            get
            {
                // OfType drops any projection that is null or not an IListItem, so the displayed
                // list can be shorter than VehiclesColl.
                List<IListItem> listItemsList = VehiclesColl
                                        .Select(v => v.ToListItem())
                                        .OfType<IListItem>()
                                        .ToList();

                // The same collection instance is cleared and refilled on every read, so bound
                // views keep one collection; each read of this property rebuilds it.
                this.displayedVehicles.Clear();
                this.displayedVehicles.AddRange(listItemsList);

                return displayedVehicles;
            }
        }

        [RestorableState]
        public static string PreviousSearchTerm { get; private set; }

        public string SearchTerm
        {
            get { return _searchTerm; }
            private set { SetProperty(ref _searchTerm, value); }
        }

        public int SearchNoOfDays
        {
            get { return _searchNoOfDays; }
            private set { SetProperty(ref _searchNoOfDays, value); }
        }

        public string SearchTermTemp
        {
            get { return _searchTermTemp; }
            private set { SetProperty(ref _searchTermTemp, value); }
        }

        /// <summary>
        /// Sets the "not inspected in the last N days" filter. On Android the value goes straight
        /// to the filter and the backing field is not updated. On other platforms it is stored and
        /// announced first; a negative value only resets SearchNoOfDays to 0 and leaves the list
        /// unchanged, and any exception while filtering retries with 999 days.
        /// </summary>
        public int NoOfDays
        {
            get { return _noOfDays; }
            set
            {
                if(ApplicationHelper.SelectedPlatform == ApplicationHelper.ApplicationPlatform.Android)
                {
                    if (int.TryParse(value.ToString(), out _))
                        NoOfDaysValueChangedEvent(value);
                    else
                        NoOfDaysValueChangedEvent(999);
                }
                else
                {
                    _noOfDays = Convert.ToInt32(value);
                    RaisePropertyChanged(nameof(NoOfDays));

                    try
                    {
                        // For example, NoOfDays = 7 keeps vehicles that were last inspected more
                        // than seven days ago or never inspected.
                        if (_noOfDays >= 0)
                            NoOfDaysValueChangedEvent(value);
                        else
                            SearchNoOfDays = 0;
                    }
                    catch (Exception)
                    {
                        NoOfDaysValueChangedEvent(999);
                    }
                    
                }
                
                
            }
        }

        public bool IsCheckNoOfDays
        {
            get { return _isCheckNoOfDays; }
            set
            {
                SetProperty(ref _isCheckNoOfDays, value);
                // Unchecking resets the day filter to 0, which GetSearchFilter treats as no day
                // limit, so only the search term remains in effect.
                if (!value)
                    NoOfDaysValueChangedEvent(0);
            }
        }

        public string BackgroundViewText => EmptyVehiclesText;

        public DateTime DateFrom
        {
            get { return _dateFrom; }
            set { SetProperty(ref _dateFrom, value); }
        }

        public DateTime DateTo
        {
            get { return _dateTo; }
            set { SetProperty(ref _dateTo, value); }
        }

        public List<UntrackedInspection> UntrackedInspections
        {
            get { return _untrackedInspections; }
            set
            {
                // The report command's enabled state depends on this list, so it is re-evaluated
                // whenever the list is replaced.
                SetProperty(ref _untrackedInspections, value);
                openReportCommand?.RaiseCanExecuteChanged();
            }
        }

        public UntrackedInspection SelectedDate
        {
            get => _selectedDate;
            set => SetProperty(ref _selectedDate, value);
        }
        
        public bool IsReportPopupOpened
        {
            get { return _isReportPopupOpened; }
            set { SetProperty(ref _isReportPopupOpened, value); }
        }

        [RestorableState]
        public UntrackedInspection UntrackedInspection
        {
            get { return _untrackedInspection; }
            private set { SetProperty(ref _untrackedInspection, value); }
        }

        public string SelectedIndex
        {
            get { return _selectedIndex; }
            set { SetProperty(ref _selectedIndex, value); }
        }

        public string SelectedDepotName
        {
            get { return _selectedDepotName; }
            set { SetProperty(ref _selectedDepotName, value); }
        }

        [RestorableState]
        public static bool IsNavigateTo { get; private set; }

        private ICollection<FleetVehicleTypeCategoryViewModel> _masterRootCategories;
        private ICollection<FleetVehicleTypeCategoryViewModel> _rootCategories;

        public ICollection<FleetVehicleTypeCategoryViewModel> MasterRootCategories
        {
            get => _masterRootCategories;
            private set => SetProperty(ref _masterRootCategories, value);
        }

        public ICollection<FleetVehicleTypeCategoryViewModel> RootCategories
        {
            get => _rootCategories;
            private set => SetProperty(ref _rootCategories, value);
        }
        public List<FleetVehicleType> FleetVehicleTypes { get; set; }

        private VehicleViewModel _selectedItem;
        public VehicleViewModel SelectedItem
        {
            get => _selectedItem;
            set
            {
                // The bottom app bar is visible exactly while a vehicle is selected; it carries
                // the edit and delete actions that read SelectedItem.
                SetProperty(ref _selectedItem, value);
                if(_selectedItem != null)
                {
                    IsBottomAppBarVisible = true;
                    return;
                }
                IsBottomAppBarVisible = false;
            }
        }

        private List<string> _filterVehicleList = new List<string>();
        public List<string> FilterVehicleList
        {
            get => _filterVehicleList;
            set => SetProperty(ref _filterVehicleList, value);
        }

        string vehicleSearchText;
        public string VehicleSearchText
        {
            get => vehicleSearchText;
            set
            {
                SetProperty(ref vehicleSearchText, value);
                // Also copied into SearchTerm so that a later day filter uses the same text.
                SearchTerm = value;
                // Filters only the on-screen collection; Vehicles is left unchanged, so clearing
                // the text brings every vehicle in the working list back.
                FilterVehicles(value);
                RaisePropertyChanged(nameof(BackgroundViewText));
                RaisePropertyChanged(nameof(DisplayedVehicles));
            }
        }
        #endregion


        /// <summary>
        /// Rebuilds VehiclesColl from Vehicles: null or empty text restores the full working list,
        /// and any other text keeps the vehicles that TextMatchHelper accepts, in their existing
        /// order.
        /// </summary>
        private void FilterVehicles(string text)
        {
            VehiclesColl.Clear();

            if (!string.IsNullOrEmpty(text))
            {
                var filteredAndOrderedVehicles = Vehicles.Where(vehicle => TextMatchHelper.DoesTextMatch(vehicle, text));
                VehiclesColl.AddRange(filteredAndOrderedVehicles);
            }
            else
            {
                VehiclesColl.AddRange(Vehicles);
            }
        }

        #region Methods

        /// <summary>
        /// The source name decides what is searched; multi-select is enabled only for "DEPOTS",
        /// compared case-insensitively.
        /// </summary>
        async Task GoSearchCommand(string param)
        {
            bool multiSelect = param.ToUpper() == "DEPOTS" ? true : false;
            var searchViewHelpers = SourceList(param);
            if (searchViewHelpers == null)
                return;

            // Outside iOS the helper list is passed directly to the search page. On iOS it is
            // stored in the session under a key and only the key is passed; the selection then
            // comes back through SearchOptionSelectedMessage.
            if (ApplicationHelper.SelectedPlatform != ApplicationHelper.ApplicationPlatform.iOS)
            {
                await this.navigationService.Navigate<SearchViewModel, List<SearchViewHelper>>(searchViewHelpers);
            }
            else
            {
                // Must happen before navigating so that OnSelectedMessage is listening when the
                // search page publishes a selection.
                SubscribeTheSearchOptionSelectedMessage();

                var pagewithsearchtype = new SearchViewWithPageTypeHelper
                {
                    SearchViewHelperList = searchViewHelpers,
                    PageType = param,
                    MultiSelect = multiSelect
                };

                await _sessionService.Set("SEARCH_VEHICLE_KEY", pagewithsearchtype);
                await this.navigationService.Navigate<SearchWithAddViewModel, string>("SEARCH_VEHICLE_KEY");
            }
            
        }


        /// <summary>
        /// Builds search entries only for "VEHICLES" (any case); any other source gives an empty
        /// list, never null. Needs _selectedFleet and _selectedDepot to be set.
        /// </summary>
        public List<SearchViewHelper> SourceList(string source)
        {
            var returnList = new List<SearchViewHelper>();

            if (source.ToUpper() == "VEHICLES")
            {
                foreach (var veh in Vehicles)
                {
                    returnList.Add(new SearchViewHelper { Id = veh.Id, Value = veh.Number, Key = "VEHICLES" });
                }

                // Travel-enabled fleets can also search vehicles from other depots: every
                // MasterVehicles entry whose DepotId differs from the current depot is appended
                // after the depot's own vehicles.
                if (this._selectedFleet.IsVehicleTravel)
                {
                    var filteredMasterVehicles = MasterVehicles.Where(v => v.DepotId != _selectedDepot.Id);
                    returnList.AddRange(filteredMasterVehicles.Select(v => new SearchViewHelper { Id = v.Id, Value = v.Number, Key = "VEHICLES" }));
                }
            }

            return returnList;
        }


        protected void OnActionMessage(PageActionMessage pageDetail)
        {
            // A page action with this header behaves like the add-vehicle button.
            if (pageDetail.Header == "ADDINSERVICEINSPECTION")
            {
                AddVehicleCommand.Execute();
            }
        }

        /// <summary>
        /// Replaces the contents of VehiclesColl with Vehicles but keeps the same instance, so
        /// bindings and the CollectionChanged handler stay attached.
        /// </summary>
        private void UpdateVehicleCollection()
        {
            if (VehiclesColl.Any())
            {
                VehiclesColl.Clear();
            }
            VehiclesColl.AddRange(Vehicles);
        }

        /// <summary>
        /// Filters MasterVehicles, not the depot list, by a case-insensitive substring of Number;
        /// vehicles without a Number are left out. A positive day count also keeps only vehicles
        /// last inspected before now minus that many days, or never inspected. For example, with 3
        /// days a vehicle inspected 5 days ago stays and one inspected yesterday is dropped.
        /// </summary>
        private List<Vehicle> GetSearchFilter(string searchTerm, int NoOfDays)
        {
            var vehicles = MasterVehicles
                .Where(x => x.Number != null && x.Number.ToLower().Contains(searchTerm.ToLower()));

            if (NoOfDays > 0)
                vehicles = vehicles.Where(x => x.LastInspectionDateTime < DateTime.Now.AddDays(-NoOfDays) || x.LastInspectionDateTime == null);

            return vehicles.ToList();
        }

        /// <summary>
        /// The order matters: the list is rebuilt first, then the day count is recorded, then
        /// listeners are told that the list changed.
        /// </summary>
        private void NoOfDaysValueChangedEvent(int noOfDays)
        {
            FilterByDays(noOfDays);
            SearchNoOfDays = noOfDays;
            onVehicleListChanged?.Invoke(null, null);
        }

        private void FilterByDays(int noOFdays)
        {
            // An empty search term matches every numbered vehicle, so only the day limit applies.
            var searchViewHelperObjs = GetSearchFilter(string.IsNullOrEmpty(SearchTerm) ? string.Empty : SearchTerm.ToLower(), noOFdays);

            if (searchViewHelperObjs != null)
                Vehicles = searchViewHelperObjs;
            else
                Vehicles = new List<Vehicle>();
            // Vehicles has just been replaced, so the visible collection is refilled to match.
            UpdateVehicleCollection();
        }

        private void OpenReportFlyout()
        {
            // Opens the report flyout and preselects an inspection date.
            this.IsReportPopupOpened = true;
            // All items in a group share the same InspectionDateTime, so the result is the first
            // inspection in list order; the command's CanOpen check ensures the list is not empty.
            UntrackedInspection selectedItem = this.UntrackedInspections.GroupBy(n => n.InspectionDateTime)
                .Select(g => g.OrderByDescending(t => t.InspectionDateTime).First()).FirstOrDefault();
            this.SelectedIndex = selectedItem.FormattedInspectionDateTime;
        }

        /// <summary>
        /// Accepts either a Depot or a value whose text is a navigation parameter. Text is read as
        /// a parameter holding "DepotId", or else as a plain depot id. This overload does not load
        /// vehicles. Because it is async void, callers cannot await it, and errors are only
        /// reported to analytics.
        /// </summary>
        public async void Initialize(object pageNavigationParameter)
        {
            try
            {
                IsLoading = true;

                if (pageNavigationParameter.GetType() == typeof(Depot))
                {
                    _selectedDepot = pageNavigationParameter as Depot;
                }
                else
                {
                    Depot selectedDepot = null;
                    if (pageNavigationParameter != null && !string.IsNullOrWhiteSpace(pageNavigationParameter.ToString()))
                    {
                        // Converted from the parameter's text, so the text must be in a form
                        // PageNavigationParameter accepts.
                        PageNavigationParameter navigationParameter = pageNavigationParameter.ToString();

                        if (navigationParameter != null && navigationParameter.Parameters.ContainsKey("DepotId"))
                            selectedDepot = await _fleetService.GetDepotAsync(Convert.ToInt32(navigationParameter.Parameters["DepotId"]));
                        else
                            selectedDepot = await _fleetService.GetDepotAsync(Convert.ToInt32(navigationParameter));
                    }

                    // If no depot can be resolved, the user is sent to the fleets page; the static
                    // _selectedDepot is then left as it was.
                    if (selectedDepot == null)
                        await this.navigationService.Navigate<FleetsPageViewModel, string>(string.Empty);
                    else
                        _selectedDepot = selectedDepot;
                }

                PreviousSearchTerm = null;
                // Fleet, depot inspections and the restore state all depend on _selectedDepot, so
                // it must be resolved before this point.
                SelectedDepotName = _selectedDepot.DisplayName;
                this._selectedFleet = await _fleetService.GetFleetByIdAsync(_selectedDepot.FleetId);
                UntrackedInspection = new UntrackedInspection();

                BindDataSource();
                // Recorded in NavigationHelper so that other pages can return to this depot view.
                NavigationHelper.LastSelectedDepot = _selectedDepot;
                NavigationHelper.LastSelectedFleetId = _selectedDepot.FleetId;
                NavigationHelper.LastSelectedView = "VEHICLEDETAILS";

                // On back navigation, the in-service inspection page header is restored with the
                // last selected vehicle's number.
                if (((PageNavigationParameter)pageNavigationParameter).Parameters.ContainsKey("IsBackNavigation"))
                {
                    this._searchmessenger.Publish(new NavigationActionMessage(this, "INSERVICEINSPECTION"));
                    this._searchmessenger.Publish(new PageDetailMessage(this, "INSERVICEINSPECTION", NavigationHelper.LastSelectedVehicle.Number));
                }

                return;
            }
            catch (Exception ex)
            {
                analyticsService.TrackError(ex);
            }
            finally
            {
                IsLoading = false;
            }
        }

        /// <summary>
        /// Vehicles are loaded and the collection-change handler is hooked only when the parameters
        /// contain "FleetId"; "DepotId" must then be present as well. Without "FleetId" no depot is
        /// resolved, and the user is sent to the fleets page.
        /// </summary>
        public async Task Initialize(PageNavigationParameter pageNavigationParameter)
        {
            try
            {
                IsLoading = true;

                Depot selectedDepot = null;
                if (pageNavigationParameter.Parameters.ContainsKey("FleetId"))
                {
                    int depotId = Convert.ToInt32(pageNavigationParameter.Parameters["DepotId"]);
                    int fleetId = Convert.ToInt32(pageNavigationParameter.Parameters["FleetId"]);

                    selectedDepot = await _fleetService.GetDepotAsync(depotId);

                    UntrackedInspection = new UntrackedInspection();

                    // Fills MasterVehicles, Vehicles and VehiclesColl before the handler below is
                    // attached, so this first fill raises no handler notifications.
                    await LoadVehicles(depotId, fleetId);

                    // Keeps BackgroundViewText and DisplayedVehicles in step with every later
                    // change to VehiclesColl.
                    VehiclesColl.CollectionChanged += VehiclesColl_CollectionChanged;
                }

                if (selectedDepot == null)
                    await this.navigationService.Navigate<FleetsPageViewModel, string>(string.Empty);
                else
                {
                    _selectedDepot = selectedDepot;
                    this._selectedFleet = await _fleetService.GetFleetByIdAsync(selectedDepot.FleetId);
                }

                // Clearing the search text runs FilterVehicles with null, which shows every
                // vehicle of the depot.
                VehicleSearchText = null;
                PreviousSearchTerm = null;

                BindDataSource();
                SelectedDepotName = _selectedDepot.DisplayName;

                NavigationHelper.LastSelectedDepot = _selectedDepot;
                NavigationHelper.LastSelectedFleetId = _selectedDepot.FleetId;
                NavigationHelper.LastSelectedView = "VEHICLEDETAILS";

                if (pageNavigationParameter.Parameters.ContainsKey("IsBackNavigation"))
                {
                    // On back navigation, the header is restored with the depot name rather than a
                    // vehicle number.
                    this._searchmessenger.Publish(new PageDetailMessage(this, "INSERVICEINSPECTION", NavigationHelper.LastSelectedDepot?.DisplayName));
                }

                return;
            }
            catch (Exception ex)
            {
                analyticsService.TrackError(ex);
            }
            finally
            {
                IsLoading = false;
            }
        }

        public override void ViewAppeared()
        {
            base.ViewAppeared();
            // Page actions are handled only while this view is visible; ViewDisappeared removes
            // the subscription.
            SubscribePageActionMessage();
        }

        public override void ViewDisappeared()
        {
            base.ViewDisappeared();
            UnsubscribePageActionMessage();
        }

        private async Task LoadVehicles(int depotId, int fleetId)
        {
            // The service decides, from the fleet's travel setting, which vehicles MasterVehicles
            // contains.
            this.MasterVehicles = await _vehicleService.GetVehiclesBasedOnFleetVehicleTravellingStatus(fleetId, depotId);

            // The working list holds only this depot's vehicles, most recently inspected first;
            // vehicles never inspected (null date) sort last.
            this.Vehicles = MasterVehicles.Where(v => v.DepotId == depotId).OrderByDescending(x => x.LastInspectionDateTime).ToList();

            if (VehiclesColl.Any())
            {
                VehiclesColl.Clear();
            }

            VehiclesColl.AddRange(Vehicles);
        }

        /// <summary>
        /// Any add, remove or clear on VehiclesColl refreshes the empty-state text and the
        /// displayed list items.
        /// </summary>
        private void VehiclesColl_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            RaisePropertyChanged(nameof(BackgroundViewText));
            RaisePropertyChanged(nameof(DisplayedVehicles));
        }

        private void NoOfCheckBoxActionAsync()
        {
        }

        /// <summary>
        /// NavigateToItemAsync is async void, so this task completes when that method reaches its
        /// first await, not when navigation finishes.
        /// </summary>
        public async Task NavigateToItem(object parameter)
        {
            NavigateToItemAsync(parameter);
        }

        /// <summary>
        /// IsNavigateTo is set before the type check, so it is true even when nothing is opened.
        /// A RegisterVehicleViewModel leads to registration, a vehicle to its inspection summary;
        /// anything else (null among them) opens nothing.
        /// </summary>
        private async void NavigateToItemAsync(object parameter)
        {
            try
            {
                IsNavigateTo = true;

                if (parameter is RegisterVehicleViewModel) // add vehicle
                {
                    // Returns false after offering to inspect an existing vehicle with the same
                    // number, and in that case no registration form opens.
                    var isVehicleRegistered = await CanVehicleBeRegistered();
                    if (isVehicleRegistered)
                        await NavigateToRegisterNewVehicle();
                }
                else if (parameter is Vehicle vehicle) // inspect vehicle
                {
                    await this.navigationService.Navigate<UntrackedInspectionVehicleSummaryViewModel, UntrackedInspectionVehicleSummaryArgs, int>(new UntrackedInspectionVehicleSummaryArgs(vehicle.Id, vehicle.IsTirematicsEquipped));
                }
            }
            catch (Exception ex)
            {
                analyticsService.TrackError(ex);
                // The exception message is shown to the user after it is reported to analytics.
                await UserDialogs.ShowMessageAsync(ex.Message, "Navigate from VehiclePage to Inspection Page");
            }
        }


        /// <summary>
        /// The form is prefilled with the current search text. The vehicle returned is passed to
        /// NavigateToItem, which opens it; a cancelled registration returns null and opens nothing.
        /// </summary>
        private async Task NavigateToRegisterNewVehicle()
        {
            // The new registration is bound to the current depot, and the typed search text
            // becomes the proposed vehicle number.
            RegisterVehicleArgs args = new RegisterVehicleArgs(RegistrationType.ForDepot, 0, _selectedDepot.Id, 0, this.VehicleSearchText);

            // ExecuteSynchronously runs the continuation on the thread that completed the
            // navigation result; the inner async lambda is not awaited by the outer await.
            await this.navigationService.Navigate<AddVehicleRegistrationPageViewModel, RegisterVehicleArgs, Vehicle>(args).ContinueWith(
                    async (vehicleResult) => { await this.NavigateToItem(vehicleResult.Result); }, TaskContinuationOptions.ExecuteSynchronously);

            // Subscribes to page actions again, because the subscription was dropped when this
            // view disappeared during registration.
            SubscribePageActionMessage();
        }

        private async Task NavigateToAddVehicle()
        {
            if (_selectedDepot != null)
            {
                IsNavigateTo = true;
                RegisterVehicleArgs args = new RegisterVehicleArgs(RegistrationType.ForDepot, 0, _selectedDepot.Id);

                await this.navigationService.Navigate<AddVehicleRegistrationPageViewModel, RegisterVehicleArgs, Vehicle>(args);
                // Reloads from the service after the registration page closes, so a newly added
                // vehicle appears in the list.
                await LoadVehicles(_selectedDepot.Id, _selectedDepot.FleetId);
                SubscribePageActionMessage();
            }
        }

        private async Task NavigateToEditVehicle()
        {
            // Requires a selected vehicle; the vehicle is fetched again from the service so the
            // edit form receives its stored id and name.
            var vehicle = await _vehicleService.GetVehicleAsync(SelectedItem.Id);

            IsNavigateTo = true;
            RegisterVehicleArgs args = new RegisterVehicleArgs(RegistrationType.ForEdit, 0, 0, vehicle.Id, vehicle.Name);
            await this.navigationService.Navigate<EditVehicleRegistrationPageViewModel, RegisterVehicleArgs>(args);
        }

        /// <summary>
        /// Starts loading depot inspections, then restores PreviousResults if a search was active
        /// and this page had navigated away; otherwise it drops a stale previous search term. It
        /// always clears IsLoading when it finishes.
        /// </summary>
        private void BindDataSource()
        {
            try
            {
                BindInspectionDate();

                if (PreviousSearchTerm != null && IsNavigateTo)
                {
                    // Restores the results that were shown before navigating, and resets
                    // IsNavigateTo so that the next binding does not restore them again.
                    Vehicles = PreviousResults;
                    UpdateVehicleCollection();
                    IsNavigateTo = false;
                }
                else
                {
                    if (PreviousSearchTerm != null && !IsNavigateTo)
                    {
                        PreviousSearchTerm = null;
                    }
                }
                
                return;
            }
            catch (Exception ex)
            {
                analyticsService.TrackError(ex);
            }
            finally
            {
                IsLoading = false;
            }
        }

        private async Task BindInspectionDate()
        {
            // Replacing the list through the property also re-evaluates whether the report command
            // can run.
            this.UntrackedInspections = await _untrackedInspectionService.GetDepotInspectionAsync(_selectedDepot.Id);
        }

        /// <summary>
        /// Only vehicles with a negative Id and no inspection categories can be deleted. An Id of
        /// zero or more shows the delete error with the vehicle number. Existing categories show an
        /// explanatory error instead.
        /// </summary>
        private async Task DeleteVehicle()
        {
            if(SelectedItem == null)
            {
                return;
            }

            if (SelectedItem.Id >= 0)
            {
                await UserDialogs.ShowMessageAsync(SelectedItem.Number, ResourceLoader.GetString("ErrorVehicleDelete"));
                return;
            }

            var untrackedInspectionCategories = await _untrackedInspectionService.GetInspectionCategoriesAsync(SelectedItem.Id);
            if (untrackedInspectionCategories != null && untrackedInspectionCategories.Any())
            {
                await UserDialogs.ShowMessageAsync(ResourceLoader.GetString("ErrorVehicleDeleteMessage"), ResourceLoader.GetString("ErrorVehicleDelete"));
                return;
            }

            var isDeleted = await _vehicleService.DeleteVehicleAsync(SelectedItem.Id);
            if (isDeleted)
            {
                await UserDialogs.ShowMessageAsync(SelectedItem.Number, ResourceLoader.GetString("VehicleDeleteSuccessful"));
                // After a successful delete, depot inspections and the vehicle lists are reloaded,
                // then the selection is cleared, which also hides the bottom app bar.
                BindDataSource();
                await LoadVehicles(_selectedDepot.Id, _selectedDepot.FleetId);
                SelectedItem = null;
            }
            else
            {
                await UserDialogs.ShowMessageAsync(ResourceLoader.GetString("ErrorVehicleDeletingMessage"), ResourceLoader.GetString("ErrorVehicleDeleting"));
            }
        }


        /// <summary>
        /// Handles a selection from the iOS search page. Only vehicle entries with a non-blank
        /// value are acted on. Travel-enabled fleets look the vehicle up in MasterVehicles, so
        /// vehicles of other depots listed by SourceList can be found; other fleets look only in
        /// the depot list. An id that is not found gives null, and nothing is opened.
        /// </summary>
        public void OnSelectedMessage(SearchOptionSelectedMessage selectedMessage)
        {
            if (!string.IsNullOrWhiteSpace(selectedMessage.Helper?.Value))
            {
                if (selectedMessage.Helper?.Key == "VEHICLES")
                {
                    Vehicle vehicle = null;
                    if(_selectedFleet.IsVehicleTravel)
                        vehicle = MasterVehicles.FirstOrDefault(v => v.Id == selectedMessage.Helper.Id);
                    else
                        vehicle = Vehicles.FirstOrDefault(v => v.Id == selectedMessage.Helper.Id);

                    this.NavigateToItemAsync(vehicle);
                }
            }
        }

        /// <summary>
        /// Checks the typed text against every MasterVehicles number, ignoring case. In a
        /// travel-enabled fleet any match blocks registration. Otherwise a match blocks only when
        /// it belongs to the current depot; for example, the same number in another depot still
        /// allows registration here.
        /// </summary>
        private async Task<bool> CanVehicleBeRegistered()
        {
            var result = true;

            var vehiclesWithEnteredText = MasterVehicles.Where(vehicle => vehicle.Number.Equals(VehicleSearchText, StringComparison.OrdinalIgnoreCase));
            if (vehiclesWithEnteredText.Any())
            {
                var registeredVehicle = vehiclesWithEnteredText.FirstOrDefault(v => v.DepotId == _selectedDepot.Id);
                if (_selectedFleet.IsVehicleTravel)
                {
                    // For travel-enabled fleets the first match is offered for inspection,
                    // whichever depot it belongs to.
                    await PresentVehicleAlreadyRegisteredMessage(vehiclesWithEnteredText.First());
                    result = false;
                }
                else if (registeredVehicle != null)
                {
                    await PresentVehicleAlreadyRegisteredMessage(registeredVehicle);
                    result = false;
                }
            }

            return result;
        }

        /// <summary>
        /// Tells the user the number is already registered; choosing "Inspect" opens that vehicle
        /// instead of the registration form.
        /// </summary>
        private async Task PresentVehicleAlreadyRegisteredMessage(Vehicle vehicle)
        {
            var button = new Dictionary<DialogResponse, string>()
            {
                { DialogResponse.No, ResourceLoader.GetString("Cancel") },
                { DialogResponse.Yes, ResourceLoader.GetString("Inspect") }
            };

            var resultDialog = await UserDialogs.ShowMessageAsync(ResourceLoader.GetString("EnterADifferentVehicle"), ResourceLoader.GetString("VehicleAlreadyRegistered"), DialogButton.YesNo, button);
            if (resultDialog.Response == DialogResponse.Yes)
            {
                await NavigateToItem(vehicle);
            }
        }

        /// <summary>
        /// Removes any subscription held through the shared static token before subscribing this
        /// instance, so only one search-selection handler is active at a time.
        /// </summary>
        private void SubscribeTheSearchOptionSelectedMessage()
        {
            this.UnsubscribeTheSearchOptionSelectedMessage();
            if (_vehicleSearchToken == null)
                _vehicleSearchToken = _searchmessenger.Subscribe<SearchOptionSelectedMessage>(this.OnSelectedMessage);
        }


        private void UnsubscribeTheSearchOptionSelectedMessage()
        {
            if (_vehicleSearchToken != null)
            {
                _searchmessenger.Unsubscribe<SearchOptionSelectedMessage>(_vehicleSearchToken);
                // Disposing the token as well as unsubscribing, then setting it to null, lets the
                // next subscribe call create a new subscription.
                _vehicleSearchToken.Dispose();
                _vehicleSearchToken = null;
            }
        }

        /// <summary>
        /// Uses the same replace-then-subscribe pattern as the search subscription, so the page
        /// action handler of the most recently shown instance is the one that runs.
        /// </summary>
        private void SubscribePageActionMessage()
        {
            this.UnsubscribePageActionMessage();
            if (token == null)
                token = _searchmessenger.Subscribe<PageActionMessage>(this.OnActionMessage);
        }

        private void UnsubscribePageActionMessage()
        {
            if (token != null)
            {
                _searchmessenger.Unsubscribe<PageActionMessage>(token);
                token.Dispose();
                token = null;
            }
        }
        #endregion        
    }
}
