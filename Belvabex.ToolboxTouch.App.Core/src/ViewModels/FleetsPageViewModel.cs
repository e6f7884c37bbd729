/*
 * Runs the fleet selection page. It loads the fleet list, caching it on DownloadedDataHelper's
 * shared instance, builds the favourite items, and then builds every fleet and location item in
 * the background, filling the bound FleetItems collection from those lists. The favourites/all
 * toggle and the typed basic search both fill FleetItems through FilterFleets, and the advanced
 * form fills it through FilterAdvancedSearch; both wait on buildFleetItemsTask so AllFleetItems is
 * complete before it is queried, except when Initialize asks FilterFleets not to. Messenger
 * messages about added and removed favourites keep FavouriteFleetItems and each item's
 * UserFavourite in step. MvvmCross calls Prepare before Initialize, and the stored parameter later
 * decides which page NavigateToItem opens; the hamburger commands for download, upload and logout
 * first check for unsynced data.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Belvabex.Common.App.Core;
using Belvabex.Common.App.Core.Utilities;
using Belvabex.Common.App.Core.ViewModels;
using Belvabex.ToolboxTouch.App.Core.Factory.Fleets;
using Belvabex.ToolboxTouch.App.Core.Helper;
using Belvabex.ToolboxTouch.App.Core.Messages;
using Belvabex.ToolboxTouch.App.Core.PresentationHint;
using Belvabex.ToolboxTouch.App.Core.ViewModels.Fleets;
using Belvabex.ToolboxTouch.App.Core.ViewModels.Fleets.Locations;
using Belvabex.ToolboxTouch.App.Core.ViewModels.Fleets.Search;
using Belvabex.ToolboxTouch.App.Core.ViewModels.NavigationArgs;
using Belvabex.ToolboxTouch.Domain;
using Belvabex.ToolboxTouch.Domain.Data;
using Belvabex.ToolboxTouch.Domain.Enums;
using Belvabex.ToolboxTouch.Domain.Enums.Permissions;
using Belvabex.ToolboxTouch.Domain.Helpers;
using Belvabex.ToolboxTouch.Domain.Interfaces.Platform;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services.Permissions;
using Belvabex.ToolboxTouch.Domain.Model;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels
{
    /// <summary>
    /// The ViewModel that represents a page displaying all fleets
    /// </summary>
    public class FleetsPageViewModel : BaseViewModel, IMvxViewModel<string>
    {   /// <summary>
        /// The position of the local fleet type option in the advanced search
        /// selection box
        /// </summary>
        const int FLEET_TYPE_LOCAL_INDEX = 0;
        /// <summary>
        /// The position of the national fleet type option in the advanced search
        /// selection box
        /// </summary>
        const int FLEET_TYPE_NATIONAL_INDEX = 1;
        /// <summary>
        /// The position of the all fleet type option in the advanced search
        /// selection box
        /// </summary>
        const int FLEET_TYPE_ALL_INDEX = 2;

        /// <summary>
        /// Copied from the Prepare parameter when Initialize runs. NavigateToItem compares it
        /// against three fixed strings; if it is null, blank or any other value, choosing a fleet
        /// only stores SELECTED_FLEET_ID and opens no page.
        /// </summary>
        private string _navigationParameter;

        /// <summary>
        /// All services arrive through the constructor and are never reassigned, so every method
        /// sees the same instances for the life of the view model.
        /// </summary>
        private readonly IAccountService _accountService;
        private readonly IFleetService _fleetService;
        private readonly IMasterService _masterService;
        private readonly IPlatformService _platformService;
        private readonly ISessionService _sessionService;
        private readonly IDownSyncService _downSyncService;
        private readonly IMvxNavigationService _navigationService;
        private readonly IAnalyticsService analyticsService;
        private readonly IFleetItemFactory fleetItemFactory;
        private readonly IDialogManager dialogManager;
        private readonly IPermissionProvider permissionService;
        private readonly IUpSyncService upSyncService;
        private readonly IMvxMessenger _messenger;
        private readonly IModuleManager moduleManager;
        /// <summary>
        /// These tokens are static, so all instances share them. Each new instance's constructor
        /// unsubscribes the previous token before subscribing, which leaves the favourite messages
        /// going to the most recently constructed page only. Holding the token in a field keeps the
        /// messenger's subscription alive.
        /// </summary>
        protected static MvxSubscriptionToken removeFavouriteToken, addFavouriteToken;

        /// <summary>
        /// The cancellation source of the advanced search in progress
        /// </summary>
        private CancellationTokenSource advSearchCancelToken;

        /// <summary>
        /// The TaskDebouncer to regulate search delays based on typing
        /// </summary>
        private readonly TaskDebouncer fleetSearchDebouncer = new TaskDebouncer(650);

        /// <summary>
        /// A list of cancellation tokens corresponding to the searches initiated in progress
        /// that can be used to cancel searches that are not immediately fulfilled
        /// </summary>
        private List<CancellationTokenSource> fleetSearchTokenSources
            = new List<CancellationTokenSource>();

        /// <summary>
        /// A in memory list of all generated <see cref="FleetItemViewModel" />
        /// </summary>
        private List<FleetItemViewModel> AllFleetItems =
            new List<FleetItemViewModel>();

        /// <summary>
        /// A in memory list of all generated <see cref="FleetItemViewModel" />
        /// that only contains favourites
        /// </summary>
        private List<FleetItemViewModel> FavouriteFleetItems =
            new List<FleetItemViewModel>();

        /// <summary>
        /// Gets or sets the task used to build fleetitems from requested fleets.
        /// In cases where we need the item list to be populated, use this task
        /// to await for its completion before proceeding with logic
        /// </summary>
        protected MvxNotifyTask buildFleetItemsTask;

        /// <summary>
        /// The command that starts building the fleet items.
        /// </summary>
        private IMvxCommand buildFleetItemsCommand;

        /// <summary>
        /// Gets or sets the flat list of <see cref="FleetItemViewModel" /> that we
        /// bind to the UI
        /// </summary>
        public MvxObservableCollection<FleetItemViewModel> FleetItems { get; } =
            new MvxObservableCollection<FleetItemViewModel>();

        /// <summary>
        /// gesture picker onclick command of My fleet
        /// </summary>
        public IMvxAsyncCommand MyFleetsButtonCommand { get; set; }

        /// <summary>
        /// gesture picker onclick command of All fleet
        /// </summary>
        public IMvxAsyncCommand AllFleetButtonCommand { get; set; }

        /// <summary>
        /// gesture picker onclick command of logout
        /// </summary>
        public IMvxCommand HamburgerLogoutCommand { set; get; }

        /// <summary>
        /// gesture picker onclick command of setting
        /// </summary>
        public IMvxCommand HamburgerSettingNavigation { get; set; }

        /// <summary>
        /// gesture picker onclick command of home
        /// </summary>
        public IMvxCommand HamburgerHomeNavigation { get; set; }

        /// <summary>
        /// gesture picker onclick command of support
        /// </summary>
        public IMvxCommand HamburgerSupportCommand { get; set; }

        #region Commands and actions

        /// <summary>
        /// Gets the command to execute the action associated with navigating to a fleet item
        /// </summary>
        public IMvxAsyncCommand<object> FleetNavigationCommand { get; private set; }

        /// <summary>
        /// Gets or sets the command to execute the action associated with opening a map search
        /// </summary>
        public IMvxAsyncCommand OpenFleetSearchMapCommand { get; set; }

        /// <summary>
        /// Gets the command to execute an advance search
        /// </summary>
        public IMvxAsyncCommand AdvancedSearchCommand { get; private set; }

        /// <summary>
        /// Gets the command to collapse the advance search form
        /// </summary>
        public IMvxCommand CloseAdvancedSearchCommand { get; private set; }

        /// <summary>
        /// Gets the command to toggle showing/hiding advance search form
        /// </summary>
        public IMvxCommand ShowAdvancedSearchCommand { get; private set; }

        /// <summary>
        /// gesture picker onclick command of MasterDownload
        /// </summary>
        public IMvxAsyncCommand HamburgerMasterDownloadCommand { get; set; }

        /// <summary>
        /// gesture picker onclick command of upload all
        /// </summary>
        public IMvxAsyncCommand HamburgerUploadAllCommand { get; set; }

        #endregion

        #region Events

        /// <summary>
        /// Raised with a null sender and null arguments by DoHamburgerSupportCommand, and only on
        /// Windows, where the view handles composing the message instead of the platform service.
        /// </summary>
        public event EventHandler onComposeEmailRequest;

        /// <summary>
        /// Requests Keyboard dismissal
        /// </summary>
        public event EventHandler RequestKeyboardDismissal;
        #endregion

        #region Properties

        /// <summary>
        /// A public field rather than a property, so assigning it never raises a change
        /// notification; bindings read it once.
        /// </summary>
        public string HamburgerMenuIcon = "\uF0C9";

        private string _hamburgerFullName;
        private string _hamburgerLocation;
        private string _hamburgerImage;

        /// <summary>
        /// Gets or sets the hamburger full name
        /// </summary>
        public string HamburgerFullName
        {
            get { return _hamburgerFullName; }
            set { SetProperty(ref _hamburgerFullName, value); }
        }

        /// <summary>
        /// Gets or sets the hamburger location
        /// </summary>
        public string HamburgerLocation
        {
            get { return _hamburgerLocation; }
            set { SetProperty(ref _hamburgerLocation, value); }
        }

        /// <summary>
        /// Gets or sets the hamburger image
        /// </summary>
        public string HamburgerImage
        {
            get { return _hamburgerImage; }
            set { SetProperty(ref _hamburgerImage, value); }
        }

        /// <summary>
        /// DoAllFleetAsync sets this to true and DoMyFleetsAsync sets it to false. When the search
        /// text is empty, FilterFleets reads it to choose between all fleet rows and favourites,
        /// and CanRemoveFavoriteInCurrentList requires it to be false.
        /// </summary>
        public bool IsAllFleetsSelected
        {
            get { return _IsAllFleetsSelected; }
            set { SetProperty(ref _IsAllFleetsSelected, value); }
        }

        /// <summary>
        /// Set to true when the user lacks fleet visibility, when the fleet list is empty, or when
        /// it holds 50 or more fleets. Each toggle first resets it to false before those checks.
        /// </summary>
        public bool IsGridHidden
        {
            get { return _IsGridHidden; }
            set { SetProperty(ref _IsGridHidden, value); }
        }

        /// <summary>
        /// Computed on every read from the backing field and IsSearching. For example, a hidden
        /// grid while a basic search is active gives false, and a hidden grid with no search gives
        /// true.
        /// </summary>
        public bool IsGridHiddenAndNotSearching => _IsGridHidden && !IsSearching;

        /// <summary>
        /// LoadTabVisibility is the only writer. It starts false and stays false when the user has
        /// no RoleId or the feature list comes back null, so both toggles then hide the grid.
        /// </summary>
        public bool FleetsVisibility
        {
            get { return _fleetsVisibility; }
            private set { SetProperty(ref _fleetsVisibility, value); }
        }

        /// <summary>
        /// Each text property below is looked up through ResourceLoader on every read and stores
        /// nothing.
        /// </summary>
        public string SearchFleetsPlaceholder
        {
            get { return ResourceLoader.GetString("FleetSearchPrompt"); }
        }

        /// <summary>
        /// Get the fleets page title text
        /// </summary>
        public string TitleText
        {
            get { return ResourceLoader.GetString("SelectFleet"); }
        }

        /// <summary>
        /// Gets the all fleets toggle text
        /// </summary>
        public string AllFleetsToggleText
        {
            get { return ResourceLoader.GetString("AllFleets"); }
        }

        /// <summary>
        /// Gets the favorites toggle text
        /// </summary>
        public string FavoritesToggleText
        {
            get { return ResourceLoader.GetString("Favourites"); }
        }

        public string LoadingIndicatorText
        {
            get { return ResourceLoader.GetString("Loading"); }
        }

        /// <summary>
        /// Gets the local fleet type text
        /// </summary>
        public string LocalFleetTypeText
        {
            get { return ResourceLoader.GetString("AdvancedSearchLocal"); }
        }

        /// <summary>
        /// Gets the national fleet type text
        /// </summary>
        public string NationalFleetTypeText
        {
            get { return ResourceLoader.GetString("AdvancedSearchNational"); }
        }

        /// <summary>
        /// Gets the all fleet type text
        /// </summary>
        public string AllFleetTypeText
        {
            get { return ResourceLoader.GetString("All"); }
        }

        /// <summary>
        /// Gets the text for the name advanced search input label
        /// </summary>
        public string NameAdvancedSearchLabel
        {
            get { return ResourceLoader.GetString("Name"); }
        }

        /// <summary>
        /// Gets the name advanced search input placeholder text
        /// </summary>
        public string NameAdvancedSearchPlaceholder
        {
            get { return ResourceLoader.GetString("NameAdvancedSearchPlaceholder"); }
        }

        /// <summary>
        /// Gets the advanced search button display text
        /// </summary>
        public string AdvancedSearchButtonText
        {
            get { return ResourceLoader.GetString("AdvancedSearch"); }
        }

        /// <summary>
        /// Gets the perform search button text
        /// </summary>
        public string PerformSearchButtonText
        {
            get { return ResourceLoader.GetString("Search"); }
        }

        /// <summary>
        /// Gets the clear advanced search button text
        /// </summary>
        public string ClearButtonText
        {
            get { return ResourceLoader.GetString("Close"); }
        }

        /// <summary>
        /// Gets the text for the address advanced search input label
        /// </summary>
        public string AddressAdvancedSearchLabel
        {
            get { return ResourceLoader.GetString("Address"); }
        }

        /// <summary>
        /// Gets the text for the city advanced search input label
        /// </summary>
        public string CityAdvancedSearchLabel
        {
            get { return ResourceLoader.GetString("City"); }
        }

        /// <summary>
        /// Gets the text for the state/province advanced search input label
        /// </summary>
        public string StateAdvancedSearchLabel
        {
            get { return ResourceLoader.GetString("StateProvince"); }
        }

        /// <summary>
        /// Gets the entire list of fleets (Unfiltered)
        /// </summary>
        public List<FleetModel> Fleets
        {
            // Initialize assigns the cached list itself, not a copy, so any change made through
            // Fleets also changes the DownloadedDataHelper cache.
            get { return _fleets; }
            private set { SetProperty(ref _fleets, value); }
        }

        /// <summary>
        /// Gets or sets the in memory flat list of filtered fleets (Filtered based on current user)
        /// </summary>
        public IReadOnlyCollection<FleetModel> MasterFleets
        {
            // DoAllFleetAsync writes this from Fleets, and MyFleetsAsync writes it from the fleets
            // behind FleetItems. The photo loaders reassign a new list copy so that SetProperty
            // sees a different reference and raises a change.
            get { return _masterfleets; }
            private set { SetProperty(ref _masterfleets, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [should show loading indicator on fleets table].
        /// Used to update UI whenever there are searches being ongoing to notify the user
        /// </summary>
        public bool ShouldShowLoadingIndicatorOnFleetsTable
        {
            get { return shouldShowLoadingIndicatorOnFleetsTable; }
            set { SetProperty(ref shouldShowLoadingIndicatorOnFleetsTable, value); }
        }

        /// <summary>
        /// Gets or sets the basic filter text. Triggers an exec of DoBasicSearch(text)
        /// </summary>
        public string BasicSearchText
        {
            get { return basicSearchText; }
            set
            {
                // The search below runs on every assignment, even when SetProperty leaves the
                // value unchanged. The returned task is discarded, so the setter returns before
                // filtering finishes. Assigning an empty string, as CloseAdvancedSearch does,
                // reloads the all or favourites view.
                SetProperty(ref basicSearchText, value);
                _ = DoBasicSearch(basicSearchText);
            }
        }

        /// <summary>
        /// Gets or sets the selected fleet type index.
        /// Defaults to 2, corresponding to --ALL--
        /// </summary>
        public int SelectedFleetTypeIndex
        {
            get { return selectedFleetTypeIndex; }
            set { SetProperty(ref selectedFleetTypeIndex, value); }
        }

        /// <summary>
        /// Gets or sets the name advanced search text input
        /// </summary>
        public string NameAdvancedSearchText
        {
            get { return nameAdvancedSearchText; }
            set { SetProperty(ref nameAdvancedSearchText, value); }
        }

        /// <summary>
        /// Gets or sets the address advanced search text input
        /// </summary>
        public string AddressAdvancedSearchText
        {
            get { return addressAdvancedSearchText; }
            set { SetProperty(ref addressAdvancedSearchText, value); }
        }

        /// <summary>
        /// Gets or sets the city advanced search text input
        /// </summary>
        public string CityAdvancedSearchText
        {
            get { return cityAdvancedSearchText; }
            set { SetProperty(ref cityAdvancedSearchText, value); }
        }

        /// <summary>
        /// Gets or sets the state advanced search text input
        /// </summary>
        public string StateAdvancedSearchText
        {
            get { return stateAdvancedSearchText; }
            set { SetProperty(ref stateAdvancedSearchText, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the fleets page is currently loading results from a basic search
        /// </summary>
        public bool IsBasicSearching
        {
            get { return isBasicSearching; }
            set
            {
                // IsSearching has no backing field, so a change here must raise IsSearching by
                // hand for bindings to update.
                SetProperty(ref isBasicSearching, value);
                RaisePropertyChanged(() => IsSearching);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the fleets page is currently loading results from an advanced search
        /// </summary>
        public bool IsAdvancedSearching
        {
            get { return isAdvancedSearching; }
            set
            {
                // IsSearching is raised by hand for the same reason as in IsBasicSearching.
                SetProperty(ref isAdvancedSearching, value);
                RaisePropertyChanged(() => IsSearching);
            }
        }

        /// <summary>
        /// Gets a value indicating whether the fleets page is currently searching
        /// </summary>
        public bool IsSearching
        {
            // True while either search mode is on. Initialize skips its initial FilterFleets call
            // when this is true.
            get { return IsBasicSearching || IsAdvancedSearching; }
        }
        #endregion

        #region Contructor and Initialization

        /// <summary>
        /// Only stores the services and creates the commands; loading waits for Initialize.
        /// HamburgerLogoutCommand's CanExecute comes from CanLogOut, and the favourite
        /// subscriptions are made here, so messages can arrive before any items are built.
        /// </summary>
        public FleetsPageViewModel(
        IMvxMessenger messenger,
        ISessionService sessionService,
        IPlatformService platformService,
        IAccountService accountService,
        IResourceLoader resourceLoader,
        IFleetService fleetService,
        IMasterService masterService,
        IDownSyncService downSyncService,
        IMvxNavigationService navigationService,
        IAnalyticsService analyticsService,
        IFleetItemFactory fleetItemFactory,
        IDialogManager dialogManager,
        IPermissionProvider permissionService,
        IUpSyncService upSyncService,
        IModuleManager moduleManager
        )
        {
            //Assign private fields
            _accountService = accountService;
            _sessionService = sessionService;
            _fleetService = fleetService;
            _platformService = platformService;
            _masterService = masterService;
            _downSyncService = downSyncService;
            ResourceLoader = resourceLoader;
            _messenger = messenger;
            _navigationService = navigationService;
            this.analyticsService = analyticsService;
            this.fleetItemFactory = fleetItemFactory;
            this.dialogManager = dialogManager;
            this.permissionService = permissionService;
            this.upSyncService = upSyncService;
            this.moduleManager = moduleManager;

            // Initialize commands
            FleetNavigationCommand = new MvxAsyncCommand<object>(NavigateToFleetsItem);
            MyFleetsButtonCommand = new MvxAsyncCommand(DoMyFleetsAsync);
            AllFleetButtonCommand = new MvxAsyncCommand(DoAllFleetAsync);
            GoBackCommand = new MvxCommand(GoBack);
            ShowAdvancedSearchCommand = new MvxCommand(ShowAdvancedSearch);
            AdvancedSearchCommand = new MvxAsyncCommand(DoAdvancedSearch);
            CloseAdvancedSearchCommand = new MvxCommand(CloseAdvancedSearch);
            HamburgerLogoutCommand = new MvxAsyncCommand(Logout, CanLogOut);
            HamburgerSettingNavigation = new MvxCommand(DoHamburgerSettingNavigation);
            HamburgerHomeNavigation = new MvxCommand(DoHamburgerHomeNavigation);
            HamburgerSupportCommand = new MvxCommand(DoHamburgerSupportCommand);
            OpenFleetSearchMapCommand = new MvxAsyncCommand(DoOpenFleetSearchMap);
            // Each execution replaces buildFleetItemsTask with a new MvxNotifyTask wrapping
            // BuildFleetItems. Later awaits of buildFleetItemsTask.TaskCompleted therefore wait
            // for the most recent build.
            buildFleetItemsCommand = new MvxCommand(() => buildFleetItemsTask = MvxNotifyTask.Create(BuildFleetItems));
            HamburgerMasterDownloadCommand = new MvxAsyncCommand(PerformMasterDataDownload);
            HamburgerUploadAllCommand = new MvxAsyncCommand(PerformUploadAll);


            // Removal is subscribed first and addition second. Each call drops the token left by
            // an earlier instance before subscribing again.
            SubscribeToUserFavouriteRemovedMessage();
            SubscribeToUserFavouriteAddedMessage();
        }

        /// <summary>
        /// Drops any subscription held in the shared static token, then subscribes this instance.
        /// Without the unsubscribe, every page ever constructed would keep reacting to the same
        /// message.
        /// </summary>
        private void SubscribeToUserFavouriteAddedMessage()
        {
            if (addFavouriteToken != null)
            {
                _messenger.Unsubscribe<UserFavouriteAddedMessage>(addFavouriteToken);
                addFavouriteToken = null;
            }
            addFavouriteToken = _messenger.Subscribe<UserFavouriteAddedMessage>(HandleUserFavouriteAdded);
        }

        private void SubscribeToUserFavouriteRemovedMessage()
        {
            if (removeFavouriteToken != null)
            {
                _messenger.Unsubscribe<UserFavouriteRemovedMessage>(removeFavouriteToken);
                removeFavouriteToken = null;
            }
            // The handler wraps the async method in a lambda so that its wait for the item build
            // is awaited inside the callback.
            removeFavouriteToken = _messenger.Subscribe<UserFavouriteRemovedMessage>(async (ufrm) => await HandleUserFavouriteRemoved(ufrm));
        }

        private void ShowAdvancedSearch()
        {
            // Writes the backing field directly, bypassing the setter, so no basic search is
            // started and no property change is raised for the text.
            basicSearchText = null;
            IsAdvancedSearching = true;
            IsBasicSearching = false;
            // Empties the visible list so nothing shows until DoAdvancedSearch fills it.
            FleetItems.Clear();
        }


        private void CloseAdvancedSearch()
        {
            // Stops a running advanced filter; the filter's enumeration throws
            // OperationCanceledException, which FilterAdvancedSearch swallows.
            advSearchCancelToken?.Cancel();
            RequestKeyboardDismissal?.Invoke(this, EventArgs.Empty);

            //reset advanced search filters
            SelectedFleetTypeIndex = FLEET_TYPE_ALL_INDEX;
            NameAdvancedSearchText = null;
            AddressAdvancedSearchText = null;
            CityAdvancedSearchText = null;
            StateAdvancedSearchText = null;
            // IsAdvancedSearching is cleared before BasicSearchText is assigned, so the search
            // that the assignment starts sees plain list mode and reloads all or favourite rows.
            IsAdvancedSearching = false;
            BasicSearchText = string.Empty;
        }

        private async Task DoAdvancedSearch()
        {
            RequestKeyboardDismissal?.Invoke(this, EventArgs.Empty);
            // A fresh source is created for every search and kept in the field, so
            // CloseAdvancedSearch cancels the latest one.
            advSearchCancelToken = new CancellationTokenSource();
            ShouldShowLoadingIndicatorOnFleetsTable = true;
            FleetItems.Clear();


            // The four text fields go in as typed, possibly null, and the fleet type dropdown
            // becomes a nullable flag: true, false or null for all.
            await FilterAdvancedSearch(
                NameAdvancedSearchText,
                AddressAdvancedSearchText,
                CityAdvancedSearchText,
                StateAdvancedSearchText,
                IsFleetTypeContractedFleet());
        }

        private async Task FilterAdvancedSearch(
            string name,
            string address,
            string city,
            string state,
            bool? isContractedFleet)
        {
            try
            {
                // Waits until BuildFleetItems has finished appending, so the filter sees every
                // fleet and location item, not a partial list.
                await buildFleetItemsTask.TaskCompleted;

                ShouldShowLoadingIndicatorOnFleetsTable = true;
                FleetItems.Clear();
                var token = advSearchCancelToken.Token;

                // This PLINQ query is deferred, so nothing is matched yet. Matching runs when
                // AddRange enumerates it, and that is where cancellation can throw.
                var queriedItems = AllFleetItems
                    .AsParallel()
                    .WithCancellation(token)
                    .Where(item => item.IsAdvancedMatch(
                            name,
                            address,
                            city,
                            state,
                            isContractedFleet));

                token.ThrowIfCancellationRequested();

                // Ordering a parallel query still yields results in sorted order when enumerated;
                // for example, items named Beta and Alpha come out as Alpha, Beta.
                queriedItems = queriedItems
                    .AsParallel()
                    .WithCancellation(token)
                    .OrderBy(item => item.PrimaryName);

                token.ThrowIfCancellationRequested();

                if (!token.IsCancellationRequested)
                {
                    // Enumerating here runs both the filter and the sort. A cancel during this
                    // step raises OperationCanceledException, which the catch below absorbs, so
                    // FleetItems keeps whatever was added.
                    FleetItems.AddRange(queriedItems);
                }

                ShouldShowLoadingIndicatorOnFleetsTable = false;
            }
            catch (OperationCanceledException) { }

        }

        /// <summary>
        /// Returns a boolean indicating whether the "Fleet Type" dropdown is currently set to "Contracted". A null return value indicates "All"
        /// </summary>
        /// <returns> True indicates "Contracted". False indicates "Non-Contracted". Null indicates "All" </returns>
        private bool? IsFleetTypeContractedFleet()
        {
            // Index 0 maps to false, index 1 maps to true, and index 2 or any other index falls
            // through to null, meaning no fleet type filter.
            if (SelectedFleetTypeIndex == FLEET_TYPE_LOCAL_INDEX)
            {
                return false;
            }
            else if (SelectedFleetTypeIndex == FLEET_TYPE_NATIONAL_INDEX)
            {
                return true;
            }

            return null;
        }

        private void HandleUserFavouriteAdded(UserFavouriteAddedMessage message)
        {
            // ToString("D") gives the enum's integer value as decimal text, so Component must hold
            // that number as a string. Any component other than fleet or depot is ignored.
            if (message.AddedUserFavourite.Component == CodeNamespaceValues.Fleet.ToString("D"))
            {
                AddFleetToFavouriteItems(message);
            }
            else if (message.AddedUserFavourite.Component == CodeNamespaceValues.Depot.ToString("D"))
            {
                AddDepotToFavouriteItems(message);
            }
        }

        /// <summary>
        /// Add Depot to favourite item
        /// </summary>
        /// <param name="message"></param>
        private void AddDepotToFavouriteItems(UserFavouriteAddedMessage message)
        {
            // Only location items are considered, and each one matches when its Depot Id equals
            // the favourite's Value. A location whose Depot is null yields a null Id and never
            // matches.
            FleetItemViewModel target =
                AllFleetItems.Where(f => f is LocationItemViewModel).Where(item =>
                {
                    if (item is LocationItemViewModel locationItem)
                    {
                        return locationItem.Depot?.Id == message.AddedUserFavourite.Value;
                    }
                    return false;
                })
                .FirstOrDefault();
            if (target == null)
            {
                // When no built item matches, for example because the build has not finished, the
                // message is dropped and nothing is added.
                return;
            }
            // The same item object now sits in both AllFleetItems and FavouriteFleetItems. The add
            // is not checked for an existing entry, so a repeated message adds the item again.
            target.UserFavourite = message.AddedUserFavourite;
            FavouriteFleetItems.Add(target);
        }

        /// <summary>
        /// Add Fleet to favourite items
        /// </summary>
        /// <param name="message"></param>
        private void AddFleetToFavouriteItems(UserFavouriteAddedMessage message)
        {
            // Takes the first item in build order whose FleetModel Id equals the favourite's
            // Value. Location items also carry a FleetModel, so the first match may be a location
            // row for that fleet.
            FleetItemViewModel target =
                AllFleetItems.FirstOrDefault(item => item.FleetModel.Id == message.AddedUserFavourite.Value);
            if (target == null)
            {
                return;
            }
            target.UserFavourite = message.AddedUserFavourite;
            FavouriteFleetItems.Add(target);
        }

        private async Task HandleUserFavouriteRemoved(UserFavouriteRemovedMessage message)
        {
            // Displayed rows are pruned only when the page is showing the plain favourites list;
            // in any other view the row is left in place.
            if (CanRemoveFavoriteInCurrentList)
            {
                RemoveFavouriteFromDisplayedFleets(message.RemovedUserFavourite);
            }

            RemoveFavouriteFromFavouriteItems(message.RemovedUserFavourite);

            // This runs last because it may wait for the item build; the two list removals above
            // happen without waiting.
            await ClearUserFavoriteFromFleetItem(message.RemovedUserFavourite);
        }

        /// <summary>
        /// Clear User Favorite from fleet item
        /// </summary>
        /// <param name="removedUserFavourite"></param>
        private async Task ClearUserFavoriteFromFleetItem(UserFavourite removedUserFavourite)
        {
            // buildFleetItemsTask is null until Initialize executes the build command, and a
            // message can arrive before that.
            if (buildFleetItemsTask != null)
            {
                await buildFleetItemsTask.TaskCompleted;
            }
            // Matches by the favourite's own Id, not by fleet or depot Id, and clears only the
            // first item holding it.
            var allFleetItem =
                AllFleetItems.FirstOrDefault(item => item.UserFavourite?.Id == removedUserFavourite.Id);
            if (allFleetItem != null)
            {
                allFleetItem.UserFavourite = null;
            }
        }

        /// <summary>
        /// Remove Favourite in Favourite List
        /// </summary>
        /// <param name="removedUserFavourite"></param>
        private void RemoveFavouriteFromFavouriteItems(UserFavourite removedUserFavourite)
        {
            // Matches on the favourite record's Id; if no favourite item carries it, the list
            // stays unchanged.
            var compareItem =
              FavouriteFleetItems.FirstOrDefault(item => item.UserFavourite?.Id == removedUserFavourite.Id);

            if (compareItem != null)
            {
                FavouriteFleetItems.Remove(compareItem);
            }
        }

        private bool CanRemoveFavoriteInCurrentList
        {
            // True only when the favourites toggle is active, the basic text is null or empty, and
            // the advanced form is closed. In that state FleetItems is filled from
            // FavouriteFleetItems alone, so removing the row keeps both lists in step.
            get
            {
                return !IsAllFleetsSelected && string.IsNullOrEmpty(BasicSearchText) && IsAdvancedSearching == false;
            }
        }

        private void RemoveFavouriteFromDisplayedFleets(UserFavourite userFavourite)
        {
            FleetItemViewModel compareItem =
              FleetItems.FirstOrDefault(item => item.UserFavourite?.Id == userFavourite.Id);

            if (compareItem != null)
            {
                FleetItems.Remove(compareItem);
            }
        }
        private async Task LoadTabVisibility()
        {
            // Without a RoleId nothing is queried and FleetsVisibility keeps its previous value,
            // false by default.
            if (_accountService.CurrentUser.RoleId.HasValue)
            {
                var feature = await _accountService.GetUserRoleFeatureByRoleIdAsync(_accountService.CurrentUser.RoleId.Value);
                // This Select is not materialized, so the uppercase conversion runs again each
                // time Contains is called inside the Any below.
                var profileFeatures = new[] {
                    "FleetProfile.General.View",
                    "FleetProfile.Location.View",
                    "FleetProfile.Contact.View",
                    "FleetProfile.Tire.NewTire.View",
                    "FleetProfile.Tire.Retread.View",
                    "FleetProfile.Vehicle.VehicleLayout.View",
                    "FleetProfile.Vehicle.View",
                    "FleetProfile.Activity.View" }.Select(f => f.ToUpper());


                if (feature != null)
                {
                    // Keys are uppercased on both sides, so the match ignores case. For example,
                    // an allowed key fleetprofile.general.view counts as a profile feature.
                    var isFleetAllowed = feature.Any(fl => fl.IsAllowed && fl.Key.ToUpper() == RoleFeatureConstants.Search_Criteria_Fleet_View.ToUpper());
                    var hasProfileTabsAllowed = feature.Any(fl => fl.IsAllowed && profileFeatures.Contains(fl.Key.ToUpper()));

                    // Both conditions are needed: the fleet search feature alone, without at least
                    // one allowed profile tab, still hides the fleets.
                    FleetsVisibility = isFleetAllowed && hasProfileTabsAllowed;
                }
            }
        }

        private async Task CheckForUnsyncDataAsync()
        {
            // Refreshes the flag that download, upload and logout read right after awaiting this.
            IsSyncUpRequired = await upSyncService.CheckForUnsyncDataAsync();
        }

        /// <summary>
        /// The steps run in order: check for unsynced data, then for a connection. Any pending
        /// upload blocks the download with a message. IsSyncLoading stops a second download from
        /// starting while one runs. On success the cache is cleared and a fresh fleets page
        /// replaces the whole navigation stack.
        /// </summary>
        private async Task PerformMasterDataDownload()
        {
            await CheckForUnsyncDataAsync();
            var isConn = await _platformService.IsConnectedToNetwork();
            if (isConn)
            {
                if (IsSyncUpRequired)
                {
                    // The two platforms receive the message text in different argument positions
                    // of ShowMessageAsync, with an empty string in the other position.
                    if (ApplicationHelper.SelectedPlatform != ApplicationHelper.ApplicationPlatform.Windows)
                    {
                        await dialogManager.ShowMessageAsync("", ResourceLoader.GetString("UpSyncRequiredBeforeRefresh"));
                    }
                    else
                    {
                        await dialogManager.ShowMessageAsync(ResourceLoader.GetString("UpSyncRequiredBeforeRefresh"), "");
                    }
                    return;
                }

                if (IsSyncLoading == false)
                {
                    try
                    {
                        IsSyncLoading = true;

                        // The handler is attached only for the download, so progress text reaches
                        // SyncLoadingText through OnDownSyncLoadingTextUpdated.
                        _downSyncService.LoadingTextUpdated += OnDownSyncLoadingTextUpdated;
                        await _downSyncService.DownloadMasterAndFleetData();
                        _downSyncService.LoadingTextUpdated -= OnDownSyncLoadingTextUpdated;
                        IsSyncLoading = false;

                        //reset the cache so that the fleet page will call the db
                        DownloadedDataHelper.GetInstance().Savedfleets = null;
                        await _navigationService.Navigate<FleetsPageViewModel, string>("NAVIGATE_TO_FLEET_AS_FLEET");
                        _navigationService.ChangePresentation(new ClearNavigationStackPresentationHint());
                    }
                    catch (Exception)
                    {
                        // Any failure during the download or navigation ends the loading state and
                        // shows the connection message, whatever the actual cause.
                        IsSyncLoading = false;

                        await dialogManager?.ShowMessageAsync("",
                            ResourceLoader.GetString("InternetConnetionRequired"));
                    }
                }
            }
            else
            {
                await dialogManager?.ShowMessageAsync("", ResourceLoader.GetString("InternetConnetionRequired"));
            }

        }

        private async Task PerformUploadAll()
        {
            // The unsynced check runs before the connection check. The sync page opens only when
            // there is something to upload and the device is online; otherwise one of two messages
            // is shown.
            await CheckForUnsyncDataAsync();
            if (await _platformService.IsConnectedToNetwork())
            {
                if (IsSyncUpRequired)
                {
                    await DoNavigateToSyncCommand();
                }
                else
                {
                    await dialogManager?.ShowMessageAsync("", ResourceLoader.GetString("NoDataToUpload"));
                }
            }
            else
            {
                await dialogManager?.ShowMessageAsync("", ResourceLoader.GetString("InternetConnetionRequired"));
            }
        }

        private async Task DoNavigateToSyncCommand()
        {
            await _navigationService.Navigate<SyncPageViewModel>();
        }

        /// <summary>
        /// Forwards each progress string from the down-sync service straight to SyncLoadingText.
        /// </summary>
        private void OnDownSyncLoadingTextUpdated(object sender, string e)
        { SyncLoadingText = e; }

        private void DoHamburgerSupportCommand()
        {
            // On platforms other than Windows the platform service composes the email with a fixed
            // recipient and an empty second argument. On Windows the event is raised instead.
            if (ApplicationHelper.SelectedPlatform != ApplicationHelper.ApplicationPlatform.Windows)
            {
                _platformService.ComposeEmail("support@fleetapp.example", string.Empty);
            }
            else
            {
                onComposeEmailRequest?.Invoke(null, null);
            }
        }

        private bool CanLogOut()
        {
            // Serves as the logout command's CanExecute: logout is enabled only while a current
            // user exists.
            return _accountService.CurrentUser != null;
        }

        private async Task Logout()
        {
            // Three outcomes follow. With no unsynced data, the user is logged out, modules are
            // reset and the login page opens. With unsynced data and a connection, the user may
            // choose to upload first. With unsynced data and no connection, only a notice is shown
            // and the user stays logged in.
            await CheckForUnsyncDataAsync();
            if (IsSyncUpRequired == false)
            {
                await _accountService.Logout();
                moduleManager.ResetModuleManager();
                await _navigationService.Navigate<LoginPageViewModel>();
            }
            else
            {
                var isConn = await _platformService.IsConnectedToNetwork();
                if (isConn)
                {
                    // The OK button label joins two resource strings with " & ".
                    var btnUpload = ResourceLoader.GetString("lblUpload") + " & " + ResourceLoader.GetString("Logout");
                    var btnCancel = ResourceLoader.GetString("Cancel");

                    var responses = new Dictionary<DialogResponse, string>()
                    {
                        { DialogResponse.Ok, btnUpload },
                        { DialogResponse.Cancel, btnCancel }
                    };

                    var result = await dialogManager?.ShowMessageAsync(
                        ResourceLoader.GetString("UpSyncRequiredBeforeLogout"),
                        string.Empty, DialogButton.OkCancel, responses
                    );

                    if (result.Response == DialogResponse.Ok)
                    {
                        // Stores a LogOut flag in the session before opening the sync page;
                        // nothing in this class reads that flag back. Choosing Cancel does
                        // nothing.
                        await _sessionService.Set("LogOut", true);
                        await _navigationService.Navigate<SyncPageViewModel>();
                    }
                }
                else
                {
                    // The offline dialog offers a single OK button, and its result is not used.
                    var btnCancel = ResourceLoader.GetString("OK");
                    var responses = new Dictionary<DialogResponse, string>()
                    {
                        { DialogResponse.Ok, btnCancel }
                    };

                    await dialogManager?.ShowMessageAsync(
                    ResourceLoader.GetString("LogoutNotAvailableWhileOffline"),
                    string.Empty, DialogButton.Ok, responses);
                }
            }
        }

        private async Task GetUserInfo()
        {
            // When there is no current user, the header fields keep their old values, but local
            // photos are still loaded below.
            User currentuser = _accountService.CurrentUser;
            if (currentuser != null)
            {
                HamburgerFullName = currentuser.FullName;
                HamburgerLocation = await _masterService.GetCompanyNameByCompanyId(currentuser.CompanyId);
                HamburgerImage = await _accountService.GetUserPhoto(currentuser.UserName);
            }
            await LoadPhotofromLocal();
        }

        private void GoBack()
        {
            // Backs GoBackCommand, which the constructor assigns to the base class property.
            _navigationService.Close(this);
        }

        private void DoHamburgerHomeNavigation()
        {
            // Passes a fixed string parameter to the home page. The returned task is not awaited,
            // so the command returns before navigation completes.
            _navigationService.Navigate<HomePageViewModel, string>("CHANGE_FLEET_HAMBURGER");
        }

        private void DoHamburgerSettingNavigation()
        {
            // Passes the fixed string "10" to the settings page; the returned task is not awaited.
            _navigationService.Navigate<SettingsPageViewModel, string>("10");
        }

        private async Task DoAllFleetAsync()
        {
            IsLoading = true;
            // Only switching from favourites to all does the setup below, and only once Fleets is
            // loaded. FilterFleets still runs in either case.
            if (!IsAllFleetsSelected && this.Fleets != null)
            {
                IsAllFleetsSelected = true;
                IsGridHidden = false;

                // Returns with IsAllFleetsSelected already true but without calling FilterFleets,
                // so FleetItems keeps its previous rows and the grid stays hidden.
                if (FleetsVisibility == false)
                {
                    IsGridHidden = true;
                    IsLoading = false;
                    return;
                }

                // iOS takes every fleet; other platforms take the first 50. For example, 120
                // fleets on Android give 50 in MasterFleets and hide the grid, while 30 fleets
                // give 30 with the grid shown.
                if (ApplicationHelper.SelectedPlatform == ApplicationHelper.ApplicationPlatform.iOS)
                {
                    MasterFleets = this.Fleets.ToList();
                }
                else
                {
                    MasterFleets = this.Fleets.Take(50).ToList();
                };

                if (MasterFleets.Count == 0)
                {
                    IsGridHidden = true;
                }
                else if (MasterFleets.Count >= 50)
                {
                    IsGridHidden = true;
                }
                await LoadPhotofromLocal();
            }
            await FilterFleets();
            IsLoading = false;
        }

        private async Task DoMyFleetsAsync()
        {
            IsLoading = true;

            // Acts only when switching from all to favourites. The order matters: FilterFleets
            // must fill FleetItems with favourites before MyFleetsAsync derives MasterFleets from
            // it.
            if (IsAllFleetsSelected)
            {
                IsAllFleetsSelected = false;
                await FilterFleets();
                MyFleetsAsync();
                await LoadPhotofromLocal();
            }
            IsLoading = false;
        }
        private void MyFleetsAsync()
        {
            // Runs synchronously. It rebuilds MasterFleets from whatever FleetItems holds at that
            // moment, so callers run FilterFleets first.
            IsGridHidden = false;
            if (FleetsVisibility == false)
            {
                IsGridHidden = true;
                return;
            }

            // Filter Fleets for current user based on Fleets loaded in App
            MasterFleets = FleetItems
                .ToList()
                .Select(x => x.FleetModel)
                .GroupBy(x => x.Id)
                .Select(x => x.FirstOrDefault()).ToList();

            if (MasterFleets.Count == 0)
            {
                IsGridHidden = true;
                return;
            }
            else if (MasterFleets.Count >= 50)
            {
                IsGridHidden = true;
            }
        }

        /// <summary>
        /// Expects a FleetModel. The cast below sits outside the try, so any other argument throws.
        /// Nothing is downloaded when an upload is pending or the device is offline; a message is
        /// shown instead.
        /// </summary>
        public async Task DoDownloadFleetsAsync(object DownloadParameter)
        {
            IsLoading = true;
            await CheckForUnsyncDataAsync();

            var isConn = await _platformService.IsConnectedToNetwork();
            if (isConn)
            {
                if (IsSyncUpRequired)
                {
                    if (ApplicationHelper.SelectedPlatform != ApplicationHelper.ApplicationPlatform.Windows)
                    {
                        await dialogManager.ShowMessageAsync("", ResourceLoader.GetString("UpSyncRequiredBeforeRefresh"));
                    }
                    else
                    {
                        await dialogManager.ShowMessageAsync(ResourceLoader.GetString("UpSyncRequiredBeforeRefresh"), "");
                    }
                }
                else
                {
                    dialogManager.ShowBusyIndicator(((FleetModel)DownloadParameter).Name, "Downloading", false);

                    // The collection always holds exactly the one fleet passed in, so the loop
                    // body runs once.
                    ObservableCollection<FleetModel> fleets = new ObservableCollection<FleetModel>();

                    fleets.Add((FleetModel)DownloadParameter);

                    try
                    {
                        foreach (FleetModel fleet in fleets)
                        {
                            // Fetches the full fleet record; its Id is what the sync call and the
                            // photo lookup use.
                            Fleet fleetData = await _fleetService.GetFleetByIdAsync(fleet.Id);

                            IsSyncLoading = true;

                            _downSyncService.LoadingTextUpdated += OnDownSyncLoadingTextUpdated;
                            await _downSyncService.SyncFleet(fleetData.Id);
                            _downSyncService.LoadingTextUpdated -= OnDownSyncLoadingTextUpdated;


                            var photos = await _fleetService.GetPhotos(PhotoUploadTable.Fleet.ToString(), fleetData.Id);
                            if (photos.Count > 0)
                            {
                                // Takes the first stored photo's path; when no photos exist, the
                                // model's Image is left as it was.
                                fleet.Image = photos.FirstOrDefault()?.ImagePath;
                            }

                            IsSyncLoading = false;
                        }
                    }
                    catch (Exception ex)
                    {
                        IsSyncLoading = false;
                        await dialogManager?.ShowMessageAsync("",
                            ResourceLoader.GetString("InternetConnetionRequired"));

                        analyticsService?.TrackError(ex);
                    }
                    finally
                    {
                        // Runs after success or failure. It refreshes the photo of every fleet in
                        // MasterFleets and reassigns a copy so that bindings update.
                        if (MasterFleets != null && MasterFleets.Any())
                        {
                            var tempList = MasterFleets.ToList();
                            foreach (FleetModel fleet in tempList)
                            {
                                var photos = await _fleetService.GetPhotos(PhotoUploadTable.Fleet.ToString(), fleet.Id);
                                if (photos.Count > 0)
                                {
                                    fleet.Image = photos.FirstOrDefault().ImagePath;
                                }
                            }
                            MasterFleets = tempList;
                        }

                        IsLoading = false;
                    }
                }
            }
            else
            {
                await dialogManager?.ShowMessageAsync("", ResourceLoader.GetString("InternetConnetionRequired"));
            }
            // Also ends loading for the offline and pending-upload paths, which never reach the
            // finally block above.
            IsLoading = false;
        }

        private async Task NavigateToFleetsItem(object parameter)
        {
            // Delegates to NavigateToItem, which is also used by the map search result.
            await NavigateToItem(parameter);
        }

        private async Task NavigateToItem(object parameter)
        {
            FleetModel fleet = null;

            // Handle commands from fleet/depot search results
            if (parameter is FleetModel fleetModel)
            {
                fleet = fleetModel;
            }
            // Handle commands from fleet list navigation
            else if (parameter is LocationItemViewModel selectedLocationItem)
            {
                // Set the default depot
                await _sessionService.Set("DEFAULT_DEPOT_ID",
                    selectedLocationItem.Depot.Id);

                // Prefers the matching model from Fleets, which is the cached list, by the depot's
                // FleetId, and falls back to the item's own FleetModel when none is found.
                fleet = this.Fleets.FirstOrDefault(f =>
                   f.Id == selectedLocationItem.Depot.FleetId)
                   ?? selectedLocationItem.FleetModel;
            }
            // Handle commands from search results list
            else if (parameter is FleetItemViewModel selectedFleetItem)
            {
                fleet = selectedFleetItem.FleetModel;
            }

            // Navigate to proper view based on navigation parameter,
            // which should be set to "NAVIGATE_TO_FLEET_AS_FLEET" by
            // default
            if (fleet != null)
            {
                // Stored before the parameter check, so it is set even when no page is opened.
                await _sessionService.Set("SELECTED_FLEET_ID", fleet.Id);

                if (!string.IsNullOrWhiteSpace(_navigationParameter))
                {
                    if (_navigationParameter.Equals("NAVIGATE_TO_FLEET_AS_FLEET"))
                    {
                        // Clears Image on the model object itself, so the same instance held
                        // elsewhere loses its image too.
                        fleet.Image = string.Empty;
                        await _navigationService.Navigate<MainPageViewModel, FleetModel>(fleet);
                    }
                    else if (_navigationParameter.Equals("NAVIGATE_TO_FLEET_FOR_QUICK_CHECK"))
                    {
                        // Both depot branches open the same depots page and differ only in how the
                        // navigation arguments are built from the fleet Id.
                        var depotNavigationArgs = DepotNavigationArgs.ForUntrachedInspection(fleet.Id);
                        await _navigationService.Navigate<DepotsPageViewModel, DepotNavigationArgs>(depotNavigationArgs);
                    }
                    else if (_navigationParameter.Equals("NAVIGATE_TO_FLEET_FOR_SCRAPPED_INSPECTION"))
                    {
                        var depotNavigationArgs = DepotNavigationArgs.ForScrappedInspectionFromFleetPage(fleet.Id);
                        await _navigationService.Navigate<DepotsPageViewModel, DepotNavigationArgs>(depotNavigationArgs);
                    }
                }
            }
        }

        private async Task DoBasicSearch(string text)
        {
            // Empty text switches basic search off, so FilterFleets falls back to the all or
            // favourites view.
            ShouldShowLoadingIndicatorOnFleetsTable = true;
            IsBasicSearching = !string.IsNullOrEmpty(text);
            FleetItems.Clear();

            // Every source created by earlier calls is cancelled, so a filter still running stops
            // at its next token check. For example, typing "a" then "ab" cancels the "a" search.
            foreach (var cancels in fleetSearchTokenSources)
            {
                cancels.Cancel();
            }

            CancellationTokenSource searchTokenSource = new CancellationTokenSource();
            fleetSearchTokenSources.Add(searchTokenSource);

            // The filter is handed to a debouncer built with 650, so typing quickly does not start
            // a full filter for every key press.
            await fleetSearchDebouncer.Debounce(async () =>
            {
                try
                {
                    // Cancellation is the normal way a superseded search ends, so the exception is
                    // swallowed here.
                    await FilterFleets(text, token: searchTokenSource.Token);
                }
                catch (OperationCanceledException) { }
            });
        }

        /// <summary>
        /// Filter fleet items
        /// </summary>
        /// <param name="text"></param>
        /// <param name="token"></param>
        /// <param name="doAwaitBuildFleetItems"></param>
        /// <returns></returns>
        protected Task FilterFleets(
            string text = null,
            CancellationToken token = default,
            bool doAwaitBuildFleetItems = true
            )
        {
            // Runs on the thread pool. Locking FleetItems serializes the clear-and-fill steps
            // between overlapping calls.
            return Task.Run(async () =>
            {
                ShouldShowLoadingIndicatorOnFleetsTable = true;
                lock (FleetItems)
                {
                    FleetItems.Clear();
                }

                // Initialize passes false. With the favourites toggle, rows come from
                // FavouriteFleetItems, which is already built, so the page need not wait for the
                // full build.
                if (doAwaitBuildFleetItems && buildFleetItemsTask != null)
                {
                    await buildFleetItemsTask.TaskCompleted;
                }

                lock (FleetItems)
                {
                    // Cleared again inside the lock because another call may have added rows while
                    // this one waited for the build.
                    FleetItems.Clear();
                    IEnumerable<FleetItemViewModel> queriedItems = Enumerable.Empty<FleetItemViewModel>();

                    // Empty text shows all fleet rows or favourites, depending on the toggle. Any
                    // other text is matched against every item, location rows included.
                    if (string.IsNullOrEmpty(text))
                    {
                        if (IsAllFleetsSelected)
                        {
                            queriedItems = DisplayAllFleets(token);
                        }
                        else
                        {
                            queriedItems = DisplayMyFleetItems();
                        }
                    }
                    else
                    {
                        queriedItems = AllFleetItems
                            .Where(item =>
                            {
                                token.ThrowIfCancellationRequested();
                                return item.IsMatch(text);
                            });
                    }

                    // Callers other than DoBasicSearch pass the default token, which never
                    // cancels. A cancelled token throws out of Task.Run to the awaiting caller.
                    token.ThrowIfCancellationRequested();
                    queriedItems = queriedItems.OrderBy(item => item.PrimaryName);
                    token.ThrowIfCancellationRequested();

                    if (!token.IsCancellationRequested)
                    {
                        // The filter and sort are deferred and run here during enumeration, which
                        // is also where the token checks inside the Where clauses fire.
                        FleetItems.AddRange(queriedItems);
                    }
                }

                ShouldShowLoadingIndicatorOnFleetsTable = false;
            });
        }

        private IEnumerable<FleetItemViewModel> DisplayMyFleetItems()
        {
            // Returns the live favourites list itself, not a copy; FilterFleets enumerates it
            // while adding to FleetItems.
            return FavouriteFleetItems;
        }

        private IEnumerable<FleetItemViewModel> DisplayAllFleets(CancellationToken token = default)
        {
            return AllFleetItems.Where(item =>
            {
                token.ThrowIfCancellationRequested();
                // Location rows are excluded, so the all view lists only fleet-level rows, while
                // text search also returns depots.
                return !(item is LocationItemViewModel);
            });
        }

        private async Task DoOpenFleetSearchMap()
        {
            // If permission is not granted, a rationale prompt may come first, then one request.
            // If the status is still not granted afterwards, the settings prompt is shown and the
            // map does not open.
            var status = await permissionService.CheckPermissionStatus(ToolboxPermission.LocationWhenInUse);

            if (status != ToolboxPermissionStatus.Granted)
            {
                if (await permissionService.ShouldShowRequestPermissionRationaleAsync())
                {
                    await PromptAndOpenLocationPermissionSettings();
                }

                status = await permissionService.RequestPermission(ToolboxPermission.LocationWhenInUse);
            }

            if (status == ToolboxPermissionStatus.Granted)
            {
                // Needs buildFleetItemsTask, so it assumes Initialize has run. When the build is
                // still going, the loading indicator shows while waiting, followed by a 500 ms
                // pause before the map opens.
                if (buildFleetItemsTask.IsNotCompleted)
                {
                    IsLoading = true;
                    await buildFleetItemsTask.TaskCompleted;
                    IsLoading = false;
                    await Task.Delay(500);
                }
                await OpenMapSearch();
            }
            else
            {
                await PromptAndOpenLocationPermissionSettings();
            }
        }

        private async Task PromptAndOpenLocationPermissionSettings()
        {
            var result = await PromptToOpenSettingsForLocationPermissions();
            // Only Continue opens settings; Cancel or any other response does
            // nothing.
            if (result.Response == DialogResponse.Continue)
            {
                _platformService.OpenPlatformSettingsPageForApp();
            }
        }

        private async Task<DialogResult> PromptToOpenSettingsForLocationPermissions()
        {
            // Only Continue and Cancel are offered; the caller acts only on Continue.
            var responses = new Dictionary<DialogResponse, string>
            {
                { DialogResponse.Continue, ResourceLoader.GetString("Continue") },
                { DialogResponse.Cancel, ResourceLoader.GetString("Cancel") },
            };

            var actionPromptTitle = ResourceLoader.GetString("LocationPermissionsRequired");
            var actionPrompt = ResourceLoader.GetString("PermissionsForFleetsNearbyRequired");

            // The prompt text is passed before the title, in ShowMessageAsync's argument order.
            var result = await dialogManager.ShowMessageAsync(
                        actionPrompt, actionPromptTitle,
                        DialogButton.ContinueCancel,
                        responses);

            return result;
        }

        private async Task OpenMapSearch()
        {
            // The map page returns the chosen location item, or null when it closes without a
            // choice, in which case nothing further happens.
            var selectedLocation = await _navigationService
                .Navigate<FleetSearchMapViewModel, FleetSearchMapNavigationArgs, LocationItemViewModel>
                (new FleetSearchMapNavigationArgs());

            if (selectedLocation != null)
            {
                if (ApplicationHelper.SelectedPlatform == ApplicationHelper.ApplicationPlatform.iOS)
                {
                    // On iOS there is a 250 ms pause after the map page closes before the next
                    // navigation starts.
                    await Task.Delay(250);
                }

                await NavigateToItem(selectedLocation);
            }
        }

        /// <summary>
        /// Loads the Photo from OS Local path
        /// </summary>
        /// <returns>The photofrom local.</returns>
        private async Task LoadPhotofromLocal()
        {
            // Skipped entirely on iOS.
            if (ApplicationHelper.SelectedPlatform == ApplicationHelper.ApplicationPlatform.iOS)
            {
                return;
            }
            try
            {

                // The photo found for each fleet is written onto the model, then the copied list
                // is reassigned. If any lookup throws, the loop stops, MasterFleets is not
                // reassigned, and the error goes to analytics.
                if (MasterFleets != null && MasterFleets.Any())
                {
                    var tempList = MasterFleets.ToList();
                    foreach (FleetModel fleets in tempList)
                    {
                        var success = await _fleetService.GetPhotos(PhotoUploadTable.Fleet.ToString(), fleets.Id);
                        if (success.Count > 0)
                        {
                            fleets.Image = success.FirstOrDefault().ImagePath;
                        }
                    }
                    MasterFleets = tempList;
                }
            }
            catch (Exception e)
            {
                analyticsService?.TrackError(e);
            }
        }

        #endregion

        #region IMvxViewModelBase implementation
        /// <summary>
        /// Initialize the view model. Called by MvvmCross
        /// </summary>
        /// <returns></returns>
        public override async Task Initialize()
        {
            await base.Initialize();
            // MvvmCross calls Prepare before Initialize, so prepareParameter already holds the
            // navigation argument here.
            await Initialize(prepareParameter);
        }

        /// <summary>
        /// Initialize the view model. Called by MvvmCross
        /// </summary>
        /// <param name="navigationParameter">Navigation parameter.</param>
        /// <returns></returns>
        public async Task Initialize(string navigationParameter)
        {
            // The order matters. The visibility check comes before the lists are filled.
            // Favourites are built and awaited before the full build starts without awaiting.
            // FilterFleets fills FleetItems before MyFleetsAsync derives MasterFleets from it. The
            // session cleanup runs alongside all this and is awaited at the end.
            IsLoading = true;
            ShouldShowLoadingIndicatorOnFleetsTable = true;

            await GetUserInfo();

            await LoadTabVisibility();

            // Start clearing the cached session data now and await it at the end
            var clearDefaultDepotFromCache = ClearCachedDataInSessionService();

            _navigationParameter = navigationParameter;

            // The cache is empty on first use and after a master download clears it. Otherwise the
            // earlier list is reused without querying the fleet service.
            if (DownloadedDataHelper.GetInstance().Savedfleets == null)
            {
                var abridgedFleetList = await _fleetService.GetAllAbridgedFleetsAsync();

                DownloadedDataHelper.GetInstance().Savedfleets =
                    abridgedFleetList.Select(af => new FleetModel(af)).ToList();
            }

            this.Fleets = DownloadedDataHelper.GetInstance().Savedfleets;

            // Favourites are ready before the first filter, which lets that filter skip waiting
            // for the full item build.
            await BuildFavouriteFleetItems();

            // Starts BuildFleetItems and stores its task without awaiting it. Filters and handlers
            // that need AllFleetItems await buildFleetItemsTask instead.
            buildFleetItemsCommand.Execute();

            // When a search mode is already on, the initial favourites fill is skipped so the
            // search results are not replaced.
            if (IsSearching == false)
            {
                await FilterFleets(doAwaitBuildFleetItems: false);
            }

            if (this.Fleets != null)
            {
                MyFleetsAsync();
            }

            try
            {
                // A second pass over the user header. Its errors are reported to analytics instead
                // of aborting initialization.
                await GetUserInfo();
            }
            catch (Exception ex)
            {
                analyticsService?.TrackError(ex);
            }
            await clearDefaultDepotFromCache;

            IsLoading = false;
            ShouldShowLoadingIndicatorOnFleetsTable = false;
        }

        /// <summary>
        /// AllFleetItems is replaced by an empty list after this, so the built items are released.
        /// </summary>
        public override void ViewDestroy(bool viewFinishing = true)
        {
            // The visible rows are cleared as well. FavouriteFleetItems is kept, so the favourites
            // view still has data if the instance is reused.
            base.ViewDestroy(viewFinishing);
            AllFleetItems.Clear();
            AllFleetItems = new List<FleetItemViewModel>();
            FleetItems.Clear();
        }
        #endregion

        /// <summary>
        /// Reloads the fleet items from the database and list of fleets
        /// </summary>
        /// <returns></returns>
        protected async Task BuildFleetItems()
        {
            // Cleared before the rebuild, and items are appended in place. Readers during the
            // build would see a partial list, which is why filters await buildFleetItemsTask.
            AllFleetItems.Clear();
            await Task.Run(async () =>
            {
                // The fleet service's item data is fetched on the thread pool and turned into view
                // models by the factory.
                var fleetItems = await _fleetService.BuildItemList();
                AllFleetItems.AddRange(fleetItemFactory.BuildFleetItems(fleetItems));
                fleetItems.Clear();
                fleetItems = null;
            });
        }

        private async Task BuildFavouriteFleetItems()
        {
            // Cleared and refilled the same way as BuildFleetItems, from the fleet service's
            // favourite list.
            FavouriteFleetItems.Clear();
            await Task.Run(async () =>
            {
                var fleetItems = await _fleetService.BuildFavouriteItemList();
                FavouriteFleetItems.AddRange(fleetItemFactory.BuildFleetItems(fleetItems));
                fleetItems.Clear();
                fleetItems = null;
            });
        }

        private async Task ClearCachedDataInSessionService()
        {
            // NavigateToItem sets DEFAULT_DEPOT_ID again when a location row is picked, so each
            // visit to this page starts without one.
            await _sessionService.Remove("DEFAULT_DEPOT_ID");
            await _sessionService.Remove("UNTRACKED_INSPECTION_GROUP_SYNC_UPDATED_ID");
        }

        #region Member Variables
        /// <summary>
        /// The fleets we are showing in this viewmodel
        /// </summary>
        private List<FleetModel> _fleets;

        /// <summary>
        /// The fleets the current user has access
        /// </summary>
        private IReadOnlyCollection<FleetModel> _masterfleets;

        /// <summary>
        /// Sets and notifies observers when all fleets are selected instead of favourites
        /// </summary>
        private bool _IsAllFleetsSelected;
        /// <summary>
        /// Sets and notifies observers when the fleets are not all loaded to show/hide left side bar
        /// </summary>
        private bool _IsGridHidden;

        private bool _fleetsVisibility;

        /// <summary>
        /// Meaningful only right after CheckForUnsyncDataAsync, which every reader awaits first.
        /// </summary>
        private bool IsSyncUpRequired;

        private bool shouldShowLoadingIndicatorOnFleetsTable;

        private string basicSearchText;

        private string nameAdvancedSearchText;

        private string addressAdvancedSearchText;

        private string cityAdvancedSearchText;

        private string stateAdvancedSearchText;

        private bool isBasicSearching;

        private bool isAdvancedSearching;

        /// <summary>
        /// Defaults to the all option, the same value CloseAdvancedSearch restores, so
        /// IsFleetTypeContractedFleet returns null.
        /// </summary>
        private int selectedFleetTypeIndex = FLEET_TYPE_ALL_INDEX;

        /// <summary>
        /// Holds the Prepare argument until Initialize passes it on.
        /// </summary>
        private string prepareParameter;
        #endregion


        public void Prepare(string parameter)
        {
            // Only stores the argument. Initialize later copies it into _navigationParameter, so a
            // value set after Initialize has no effect.
            prepareParameter = parameter;
        }
    }
}
