/*
 * Lists the vehicles of one depot, or of every depot in the fleet when its vehicles travel, so the
 * user can pick one to inspect, register or edit. Prepare stores the depot id. Initialize loads
 * the depot, fleet, damages, country, permissions, master vehicles, layout data and tirematics
 * settings. ViewAppearing waits for that work, then either builds one TrackerVehicleViewModel per
 * master vehicle or refreshes only the last selected one. The sorted rows live in allVehicles, and
 * FilterVehicles projects them through the filters, search text and paging into Vehicles.
 * LoadTirematics fetches one page of TPMS data, merges it into matching rows, re-sorts them and
 * filters again.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Belvabex.Common.App.Core.Models;
using Belvabex.Common.App.Core.Utilities;
using Belvabex.Common.App.Core.ViewModels;
using Belvabex.Common.App.Core.ViewModels.Interfaces;
using Belvabex.Common.App.Core.ViewModels.NavigationArgs;
using Belvabex.Common.App.Core.ViewModels.Selection;
using Belvabex.ToolboxTouch.App.Core.Command;
using Belvabex.ToolboxTouch.App.Core.Helper;
using Belvabex.ToolboxTouch.App.Core.Services;
using Belvabex.ToolboxTouch.App.Core.ViewModels.NavigationArgs;
using Belvabex.ToolboxTouch.App.Core.ViewModels.NavigationArgs.Tracker;
using Belvabex.ToolboxTouch.App.Core.ViewModels.VehicleLayouts;
using Belvabex.ToolboxTouch.App.Core.ViewModels.YardCheck.Vehicles;
using Belvabex.ToolboxTouch.Domain.Interfaces.Platform;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Model;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels.Tracker.Inspection
{
    [SuppressMessage("Disable", "RCS1163:Unused parameter.", Justification = "For `CancellationToken cancellationToken` used when debounced from text changed, CA1801: Remove unused method parameters", Scope = "member", Target = "~M:Belvabex.ToolboxTouch.App.Core.ViewModels.Tracker.Inspection.TrackerVehiclesViewModel.LoadTirematics(System.Threading.CancellationToken)~System.Threading.Tasks.Task")]
    public class TrackerVehiclesViewModel : BaseVehiclesViewModel, IMvxViewModel<DepotNavigationArgs>
    {
        private readonly IMasterService masterService;
        private readonly IAccountService accountService;
        private readonly IMvxMessenger messenger;
        private readonly IInspectionService inspectionService;
        private readonly ITirematicsService tirematicsService;
        private readonly IPlatformService platformService;
        private readonly IMaintenancePolicyService maintenancePolicyService;
        private readonly ITrackerService trackerService;
        /// <summary>
        /// Used both as the page size in the tirematics request and as the number of rows shown per
        /// page, so with CurrentVehiclePage 3 up to 75 rows are listed.
        /// </summary>
        private const int VEHICLE_PAGE_SIZE = 25;
        /// <summary>
        /// Passed to TaskDebouncer as its delay for the LoadTirematics calls triggered by search
        /// text changes.
        /// </summary>
        private const int SEARCH_DEBOUNCE_MILLISECONDS = 1000;
        private readonly TaskDebouncer SearchDebouncer;

        /// <summary>
        /// Raised at the start of every NavigateToVehicle call, before the tapped row's type is
        /// checked.
        /// </summary>
        public event EventHandler OnVehicleCellTapped;

        /// <summary>
        /// Raised when the user answers anything other than Yes in the vehicle-already-registered
        /// dialog.
        /// </summary>
        public event EventHandler OnRegistrationCancelledTapped;

        /// <summary>
        /// Set when navigating to an inspection. ViewAppearing uses a positive value to refresh
        /// only that vehicle's row instead of rebuilding the list.
        /// </summary>
        protected int lastSelectedVehicleId;

        private string vehiclesSearchText;

        private bool isFilterByUnknownTire;
        private bool isFilterByTPMS;
        private bool isFilterByOverdue;
        private bool isFilterPaneVisible;
        /// <summary>
        /// Source vehicles for the rows. It is replaced as a whole collection rather than mutated,
        /// so the setter runs each time.
        /// </summary>
        private IReadOnlyCollection<Vehicle> masterVehicles;
        private bool isTirematicsEnabled;
        private bool isTirematicsDownloading;
        /// <summary>
        /// Loaded once in Initialize and handed to every TrackerVehicleViewModel.
        /// </summary>
        private List<Damage> Damages;
        /// <summary>
        /// Taken from the user's country, and null when no country is returned.
        /// </summary>
        byte? preferredMountingPositionDesc;
        /// <summary>
        /// Holds the mounting positions and axles for the layouts of MasterVehicles.
        /// IsNewVehicleLayout reads mountingPositions to decide whether they must be reloaded.
        /// </summary>
        List<VehicleLayoutMountingPosition> mountingPositions;
        List<VehicleLayoutAxle> layoutAxles;
        /// <summary>
        /// Recreated by InitializeLayoutModelBuilder whenever the layout data is reloaded.
        /// </summary>
        VehicleLayoutViewModelBuilder viewModelBuilder;

        public IMvxAsyncCommand SyncCommand { get; private set; }

        public IMvxCommand FilterCommand { get; private set; }

        /// <summary>
        /// Depot ids sent with each tirematics request. Initialize only appends to this list and
        /// never clears it.
        /// </summary>
        private List<int> FleetDepotIds { get; set; }

        /// <summary>
        /// One-based page number. FilterVehicles(true) resets it to 1 and LoadMoreVehicles
        /// increments it.
        /// </summary>
        private int CurrentVehiclePage { get; set; }

        /// <summary>
        /// When TrackerService is registered as a Singleton using DIExtensions.RegisterLazySingletonType, ViewModel navigation will not work.
        /// When TrackerService is registered as a Singleton using MvxSingleton, ViewModel navigation requires explicit define the TrackerService in the ViewModels constructor.
        /// </summary>
        public TrackerVehiclesViewModel(
            IMasterService masterService,
            IAccountService accountService,
            IMvxNavigationService navigationService,
            IResourceLoader resourceLoader,
            IVehicleService vehicleService,
            IFleetService fleetService,
            IDialogManager dialogManager,
            IAnalyticsService analyticsService,
            ISelectableObjectFactory selectableObjectFactory,
            IMvxMessenger messenger,
            IInspectionService inspectionService,
            ITirematicsService tirematicsService,
            IPlatformService platformService,
            IMaintenancePolicyService maintenancePolicyService,
            ITrackerService trackerService,
            IRoleFeaturePermissionService roleFeaturePermissionService)
            : base(navigationService, resourceLoader, vehicleService, fleetService, dialogManager, analyticsService, selectableObjectFactory, roleFeaturePermissionService)
        {
            this.masterService = masterService;
            this.accountService = accountService;
            this.messenger = messenger;
            this.inspectionService = inspectionService;
            this.tirematicsService = tirematicsService;
            this.platformService = platformService;
            this.maintenancePolicyService = maintenancePolicyService;
            this.trackerService = trackerService;
            VehicleSelectedCommand = new TrackerTrackedMvxAsyncCommand<IListItem>(NavigateToVehicle);
            SyncCommand = new TrackerTrackedMvxAsyncCommand(SyncAndDownloadFleet);
            FilterCommand = new TrackerTrackedMvxCommand(DoFilterCommand);
            FleetDepotIds = new List<int>();
            // Created once per view model, so successive search text changes all go through the
            // same debouncer.
            SearchDebouncer = new TaskDebouncer(SEARCH_DEBOUNCE_MILLISECONDS);
        }

        public string VehiclesSearchText
        {
            get => vehiclesSearchText;
            set
            {
                // Only a real change filters again, and that filtering resets paging to the first
                // page. Empty text still filters locally but sends no tirematics request.
                if (SetProperty(ref vehiclesSearchText, value))
                {
                    FilterVehicles(true);
                    if (!string.IsNullOrEmpty(VehiclesSearchText))
                    {
                        SearchDebouncer.Debounce(LoadTirematics);
                    }
                }
            }
        }

        public bool IsFilterByUnknownTire
        {
            get => isFilterByUnknownTire;
            set
            {
                if (SetProperty(ref isFilterByUnknownTire, value))
                {
                    FilterVehicles(true);
                    // AreFiltersApplied is computed from the three filter flags, so it has to be
                    // notified explicitly.
                    RaisePropertyChanged(nameof(AreFiltersApplied));
                }
            }
        }

        public bool IsFilterByTPMS
        {
            get => isFilterByTPMS;
            set
            {
                if (SetProperty(ref isFilterByTPMS, value))
                {
                    FilterVehicles(true);
                    RaisePropertyChanged(nameof(AreFiltersApplied));
                }
            }
        }

        public bool IsFilterByOverdue
        {
            get => isFilterByOverdue;
            set
            {
                if (SetProperty(ref isFilterByOverdue, value))
                {
                    FilterVehicles(true);
                    RaisePropertyChanged(nameof(AreFiltersApplied));
                }
            }
        }

        public bool IsFilterPaneVisible
        {
            get => isFilterPaneVisible;
            set => SetProperty(ref isFilterPaneVisible, value);
        }

        private IReadOnlyCollection<Vehicle> MasterVehicles
        {
            get => masterVehicles;
            set
            {
                SetProperty(ref masterVehicles, value);
                // HasUnsyncedChanges is derived from this collection, so it is notified after
                // every assignment, even when SetProperty reports no change.
                RaisePropertyChanged(nameof(HasUnsyncedChanges));
            }
        }

        public bool IsTirematicsEnabled
        {
            get => isTirematicsEnabled;
            protected set => SetProperty(ref isTirematicsEnabled, value);
        }

        public bool IsTirematicsDownloading
        {
            get => isTirematicsDownloading;
            protected set => SetProperty(ref isTirematicsDownloading, value);
        }

        public bool HasUnsyncedChanges
        {
            get
            {
                if (MasterVehicles == null)
                {
                    return false;
                }

                // Before Initialize has assigned the list this yields false. Afterwards it is true
                // as soon as one vehicle has IsUpdated set.
                return MasterVehicles.Any(x => x.IsUpdated);
            }
        }

        public bool AreFiltersApplied => IsFilterByTPMS || IsFilterByUnknownTire || IsFilterByOverdue;

        public bool NoVehicles
        {
            get
            {
                if (HasSearchText && canRegisterNewVehicle)
                {
                    // While searching with register permission, the first row is the register
                    // option. One row or fewer therefore means no vehicles were found.
                    return Vehicles.Count <= 1;
                }

                return Vehicles.Count < 1;
            }
        }

        private bool HasSearchText => !string.IsNullOrEmpty(VehiclesSearchText);

        /// <summary>
        /// allVehicles holds IListItem values, and OfType keeps only the tracker rows.
        /// </summary>
        private IEnumerable<TrackerVehicleViewModel> AllVehicles => allVehicles.OfType<TrackerVehicleViewModel>();

        public string EmptyVehiclesText => ResourceLoader.GetString("NoVehiclesFound");

        public string SearchVehiclePlaceholder => ResourceLoader.GetString("SearchVehicleId");

        public string TirematicsEquippedLabel => ResourceLoader.GetString("TirematicsEquip");

        public string HasUnknownTiresLabel => ResourceLoader.GetString("HasUnknownTires");

        public string OverdueLabel => ResourceLoader.GetString("Overdue");

        public string CancelLabel => ResourceLoader.GetString("Cancel");

        public string LoadMoreText => ResourceLoader.GetString("LoadMore");

        public string DownloadIcon => "\uf019";

        public void Prepare(DepotNavigationArgs parameter)
        {
            // DepotId must have a value. Reading Value on an empty nullable throws.
            selectedDepotId = parameter.DepotId.Value;
        }

        public async override Task Initialize()
        {
            await base.Initialize();

            // The depot is loaded first because the fleet id, the title and the non-travel
            // tirematics flag all come from it.
            Depot depot = await fleetService.GetDepotAsync(selectedDepotId);
            selectedFleetId = depot.FleetId;
            Title = depot.DisplayName;

            currentFleet = await fleetService.GetFleetByIdAsync(selectedFleetId);
            CurrentVehiclePage = 1;
            Damages = await masterService.GetDamagesAsync();
            Country country = await accountService.GetUserCountryAsync();
            preferredMountingPositionDesc = country?.PreferredMountingPositionDesc;

            // Both permissions are evaluated against currentFleet, so the fleet must already be
            // loaded.
            canRegisterNewVehicle = await axi.CanAddVehicle(currentFleet);
            canEditVehicle = await axi.CanEditVehicle(currentFleet);
            // MasterVehicles must be assigned before InitializeLayoutModelBuilder, which queries
            // layouts for exactly these vehicles.
            MasterVehicles = await vehicleService.GetVehiclesBasedOnFleetVehicleTravellingStatus(selectedFleetId, selectedDepotId);
            await InitializeLayoutModelBuilder();
            // When vehicles travel, tirematics is enabled if any depot in the fleet uses TPMS, and
            // requests cover all of those depots.
            if (currentFleet.IsVehicleTravel)
            {
                IReadOnlyCollection<Depot> allDepotsForFleet = await fleetService.GetDepotsAsync(selectedFleetId);
                FleetDepotIds.AddRange(allDepotsForFleet.Select(d => d.Id));
                IsTirematicsEnabled = allDepotsForFleet.Any(d => d.FleetIsUsingTPMS);
            }
            else
            {
                FleetDepotIds.Add(selectedDepotId);
                IsTirematicsEnabled = depot.FleetIsUsingTPMS;
            }
        }

        private async Task InitializeLayoutModelBuilder()
        {
            mountingPositions = await masterService.GetVehicleLayoutMountingPositionsForVehicles(MasterVehicles);
            layoutAxles = await masterService.GetVehicleLayoutAxlesForVehicles(MasterVehicles);
            viewModelBuilder = new VehicleLayoutViewModelBuilder(masterService, accountService, messenger, mountingPositions, layoutAxles, preferredMountingPositionDesc);
        }

        public async override void ViewAppearing()
        {
            base.ViewAppearing();
            try
            {
                IsLoading = true;
                // Waits for Initialize because the rows need MasterVehicles, viewModelBuilder,
                // Damages and the permission flags.
                await InitializeTask.TaskCompleted;

                // On a return from a detail page, rows already exist, so only the last selected
                // vehicle is reloaded from storage. If its row is gone, the early return skips
                // filtering, but the finally block still runs.
                if (allVehicles.Any() && lastSelectedVehicleId > 0)
                {
                    TrackerVehicleViewModel trackerViewModel = AllVehicles.FirstOrDefault(x => x.Vehicle.Id == lastSelectedVehicleId);
                    if (trackerViewModel is null)
                    {
                        return;
                    }

                    List<TrackedTireInspection> trackedTireInspections = await inspectionService.GetTrackedTireInspectionsByIndividualVehicleIdAsync(lastSelectedVehicleId);
                    trackerViewModel.UpdateInspections(trackedTireInspections);
                    Vehicle vehicle = await vehicleService.GetVehicleAsync(lastSelectedVehicleId);
                    trackerViewModel.Vehicle.LastInspectionDateTime = vehicle.LastInspectionDateTime;
                    trackerViewModel.Vehicle.LastInspectionDateTimeText = vehicle.LastInspectionDateTimeText;
                    trackerViewModel.Vehicle.HasMaintenancePolicy = vehicle.HasMaintenancePolicy;
                    await trackerViewModel.RaisePropertyChanged("LastInspectionDateValue");
                    await trackerViewModel.RaisePropertyChanged("HasMaintenancePolicy");
                    // Re-sorting is needed because fresh inspections can change the counts that
                    // ApplyVehiclesPrioritySorting orders by.
                    allVehicles = ApplyVehiclesPrioritySorting(AllVehicles).OfType<IListItem>().ToList();
                    // Started without being awaited. It filters again on its own once data
                    // arrives, while the FilterVehicles call below shows the current rows right
                    // away.
                    LoadTirematics(CancellationToken.None).GetAwaiter();
                }
                else
                {
                    await PopulateVehicles();
                }

                // Passing false keeps CurrentVehiclePage, so the pages already loaded stay
                // visible.
                FilterVehicles(false);
                IsSearchFocused = false; // Don't focus on keyboard when opening vehicle screen
            }
            finally
            {
                IsLoading = false;
                // Inside finally, so the sensor sync message check also runs after the early
                // return or an exception.
                await DisplaySensorSyncMessageIfNeeded();
            }
        }

        public override void ViewDisappearing()
        {
            // Hides the snackbar that DisplaySensorSyncMessageIfNeeded may have shown, before the
            // base class handles the disappearance.
            trackerService.HideSensorSyncMessageSnackbar();
            base.ViewDisappearing();
        }

        private async Task PopulateVehicles()
        {
            // Creates one row per master vehicle concurrently through Task.WhenAll, then orders
            // them by priority.
            IOrderedEnumerable<TrackerVehicleViewModel> orderedTrackerVehicleViewModels = ApplyVehiclesPrioritySorting(
                (await Task.WhenAll(MasterVehicles.Select(async vehicle => await CreateTrackerVehicleViewModelFromVehicle(vehicle)))));
            // Clears and refills in place, so the same allVehicles list instance is kept.
            allVehicles.Clear();
            allVehicles.AddRange(orderedTrackerVehicleViewModels);
            LoadTirematics(CancellationToken.None).GetAwaiter();
        }

        private async Task AddNewlyRegisteredVehicle(Vehicle vehicle)
        {
            // The master list must contain the vehicle before
            // PopulateSingleTrackerVehicleViewModel looks it up. mountingPositions still reflects
            // the old layouts at this point, so the check below detects a layout not seen before.
            await AddSingleVehicleToMasterList(vehicle);
            if (IsNewVehicleLayout(vehicle.VehicleLayoutId))
            {
                await InitializeLayoutModelBuilder();
            }
            // The new row is appended at the end without re-sorting.
            await PopulateSingleTrackerVehicleViewModel(vehicle);
        }

        private async Task PopulateSingleTrackerVehicleViewModel(Vehicle vehicle)
        {
            // Uses the copy fetched with its layout by AddSingleVehicleToMasterList, not the
            // vehicle passed in.
            Vehicle vehicleFromMaster = MasterVehicles.FirstOrDefault(x => x.Id == vehicle.Id);
            allVehicles.Add(
                await CreateTrackerVehicleViewModelFromVehicle(vehicleFromMaster));
        }

        private async Task AddSingleVehicleToMasterList(Vehicle vehicle)
        {
            // Copies into a new list and reassigns it, so the MasterVehicles setter raises both
            // notifications.
            List<Vehicle> vehicleList = MasterVehicles.ToList();
            var newMasterVehicle = await vehicleService.GetVehicleWithLayoutAsync(vehicle.Id, selectedFleetId);
            vehicleList.Add(newMasterVehicle);
            MasterVehicles = vehicleList;
        }

        private async Task<TrackerVehicleViewModel> CreateTrackerVehicleViewModelFromVehicle(Vehicle vehicle)
        {
            // Each row receives only the mounting positions and axles whose VehicleLayoutId equals
            // its own vehicle's.
            return await TrackerVehicleViewModel.Create(ResourceLoader, viewModelBuilder, vehicle, inspectionService, maintenancePolicyService, Damages,
                mountingPositions.Where(mp => mp.VehicleLayoutId == vehicle.VehicleLayoutId).ToList(), layoutAxles.Where(mp => mp.VehicleLayoutId == vehicle.VehicleLayoutId).ToList());
        }

        private bool IsNewVehicleLayout(int vehicleLayoutId)
        {
            // True when no loaded mounting position belongs to this layout id.
            return !mountingPositions.Any(x => x.VehicleLayoutId == vehicleLayoutId);
        }

        private async Task LoadTirematics(CancellationToken cancellationToken)
        {
            // Does nothing when tirematics is disabled or the device is offline. Otherwise it
            // requests page CurrentVehiclePage for FleetDepotIds filtered by the current search
            // text.
            if (IsTirematicsEnabled && await platformService.IsConnectedToNetwork())
            {
                try
                {
                    var request = new TirematicsVehicleListSearchRequest(VEHICLE_PAGE_SIZE, CurrentVehiclePage, FleetDepotIds, VehiclesSearchText);
                    IsTirematicsDownloading = true;
                    List<TirematicsVehicleEntity> tireStatistics = await tirematicsService.GetTirematicsVehicleList(request);
                    if (tireStatistics != null && tireStatistics.Any())
                    {
                        foreach (TirematicsVehicleEntity tmVehicle in tireStatistics)
                        {
                            // Matches on the vehicle id as a string. Entries with no loaded row
                            // are ignored.
                            TrackerVehicleViewModel trackerViewModel = AllVehicles.FirstOrDefault(v => v.Vehicle.Id.ToString() == tmVehicle.VehicleId);
                            trackerViewModel?.SetTirematicsData(tmVehicle);
                        }

                        // Replaces allVehicles with a newly sorted list, because tirematics data
                        // can change the priority counts.
                        allVehicles = ApplyVehiclesPrioritySorting(AllVehicles).OfType<IListItem>().ToList();

                        // With a cancelled token the data stays merged and sorted, but the visible
                        // list is not filtered again.
                        if (!cancellationToken.IsCancellationRequested)
                        {
                            FilterVehicles(false);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Errors are recorded rather than rethrown, and the downloading flag is always
                    // cleared in finally.
                    analyticsService.TrackError(ex);
                }
                finally
                {
                    IsTirematicsDownloading = false;
                }
            }
        }

        private IOrderedEnumerable<TrackerVehicleViewModel> ApplyVehiclesPrioritySorting(IEnumerable<TrackerVehicleViewModel> trackerVehicleViewModels)
        {
            // Orders by CriticalCount, WarningCount and HasInfoCount, all descending, then by
            // MainText ascending. For example, a row with 2 critical issues comes before a row
            // with 1 critical and 5 warnings.
            return trackerVehicleViewModels.OrderByDescending(v => v.CriticalCount).ThenByDescending(v => v.WarningCount).ThenByDescending(v => v.HasInfoCount).ThenBy(v => v.MainText);
        }

        private async Task NavigateToVehicle(IListItem selectedVehicle)
        {
            OnVehicleCellTapped?.Invoke(this, EventArgs.Empty);

            if (selectedVehicle is RegisterVehicleViewModel)
            {
                if (await CanVehicleBeRegistered())
                {
                    await NavigateToRegisterNewVehicle();
                }
            }
            else if (selectedVehicle is TrackerVehicleViewModel trackerVehicle)
            {
                // A vehicle without a maintenance policy is not opened for inspection. The user is
                // offered the edit flow to apply one instead.
                if (trackerVehicle.Vehicle.HasMaintenancePolicy)
                {
                    await NavigateToVehicleInspection(trackerVehicle.Vehicle, false);
                }
                else
                {
                    await NavigateToEditVehicle(trackerVehicle.Vehicle);
                }
            }
            else if (selectedVehicle is LoadMoreVehiclesViewModel)
            {
                await LoadMoreVehicles();
            }
        }

        private async Task<bool> CanVehicleBeRegistered()
        {
            bool canRegister = true;
            // Only exact, case-insensitive number matches count. In a travelling fleet any match
            // blocks registration. Otherwise only a match in the selected depot blocks it, so
            // "ab12" is still allowed when "AB12" exists only in another depot.
            IEnumerable<TrackerVehicleViewModel> matchingVehicles = AllVehicles.Where(vehicle => vehicle.Vehicle.Number.Equals(VehiclesSearchText, StringComparison.OrdinalIgnoreCase));
            if (matchingVehicles.Any())
            {
                TrackerVehicleViewModel matchingVehicle = matchingVehicles.FirstOrDefault(v => v.Vehicle.DepotId.Equals(selectedDepotId));
                if (currentFleet.IsVehicleTravel)
                {
                    await PresentVehicleAlreadyRegisteredMessage(matchingVehicles.First().Vehicle);
                    canRegister = false;
                }
                else if (matchingVehicle != null)
                {
                    await PresentVehicleAlreadyRegisteredMessage(matchingVehicle.Vehicle);
                    canRegister = false;
                }
            }

            return canRegister;
        }

        private async Task PresentVehicleAlreadyRegisteredMessage(Vehicle vehicle)
        {
            DialogResult result = await VehicleAlreadyRegisteredMessage();
            if (result.Response == DialogResponse.Yes)
            {
                await NavigateToVehicleInspection(vehicle, false);
            }
            else
            {
                OnRegistrationCancelledTapped?.Invoke(this, EventArgs.Empty);
            }
        }

        private async Task NavigateToRegisterNewVehicle()
        {
            // The vehicle id is 0 because the vehicle does not exist yet, and the current search
            // text is passed as its number.
            var navArgs = new RegisterVehicleArgs(RegistrationType.ForDepot, currentFleet.Id, selectedDepotId, 0, VehiclesSearchText);
            Vehicle newVehicle = await navigationService.Navigate<AddVehicleRegistrationPageViewModel, RegisterVehicleArgs, Vehicle>(navArgs);
            // A null result means no vehicle came back from the registration page, and nothing
            // changes.
            if (newVehicle != null)
            {
                await AddNewlyRegisteredVehicle(newVehicle);
                // True requests the 500 ms delay before opening the inspection.
                await NavigateToVehicleInspection(newVehicle, true);
            }
        }

        private async Task NavigateToEditVehicle(Vehicle vehicle)
        {
            var messageDictionary = new Dictionary<DialogResponse, string>
            {
                { DialogResponse.Ok, ResourceLoader.GetString("ApplyPolicy")},
                { DialogResponse.Cancel, ResourceLoader.GetString("Cancel") }
            };
            // The policy dialog comes before the permission check, so a user without edit
            // permission sees both dialogs.
            var result = await dialogManager.ShowMessageAsync(ResourceLoader.GetString("VehicleCannotBeInspectedWithoutAPolicy"),
                                                              ResourceLoader.GetString("VehicleNeedsPolicy"), DialogButton.OkCancel, messageDictionary);
            if (result.Response != DialogResponse.Ok)
            {
                return;
            }

            if (!canEditVehicle)
            {
                await DisplayNoPermissionDialog();
                return;
            }

            Vehicle editVehicle = await navigationService.Navigate<EditVehicleRegistrationPageViewModel, RegisterVehicleArgs, Vehicle>(
                new RegisterVehicleArgs(RegistrationType.ForEdit, currentFleet.Id, selectedDepotId, vehicle.Id, vehicle.Number));
            if (editVehicle != null)
            {
                await NavigateToVehicleInspection(editVehicle, true);
            }
        }

        private async Task NavigateToVehicleInspection(Vehicle vehicle, bool needsDelayForViewRedraw)
        {
            // If the search text was not empty, clearing it runs the setter, which filters again
            // and resets paging to page 1.
            VehiclesSearchText = string.Empty;
            analyticsService.SetLastSelectedVehicle(vehicle);
            lastSelectedVehicleId = vehicle.Id;
            if (needsDelayForViewRedraw)
            {
                // Only the registration and edit flows pass true here. Both return from another
                // page first.
                await Task.Delay(500);
            }
            var args = new TrackerVehicleDetailNavigationArgs(vehicle.Id);
            await navigationService.Navigate<TrackerVehicleDetailViewModel, TrackerVehicleDetailNavigationArgs>(args);
        }

        private async Task LoadMoreVehicles()
        {
            // The next page is requested from tirematics first, then the list grows to
            // VEHICLE_PAGE_SIZE times the page number.
            CurrentVehiclePage++;
            await LoadTirematics(CancellationToken.None);
            FilterVehicles(false);
        }

        private void FilterVehicles(bool resetCurrentPage)
        {
            if (resetCurrentPage)
            {
                CurrentVehiclePage = 1;
            }

            // Rebuilds Vehicles from scratch on every call. Each active filter narrows the
            // previous result, so all of them must hold.
            Vehicles.Clear();
            IEnumerable<TrackerVehicleViewModel> trackerVehicles = AllVehicles;
            if (IsFilterByTPMS)
            {
                trackerVehicles = trackerVehicles.Where(v => v.Vehicle.IsTirematicsEquipped);
            }

            if (IsFilterByUnknownTire)
            {
                trackerVehicles = trackerVehicles.Where(v => v.Vehicle.HasUnknownTiresMounted);
            }

            if (IsFilterByOverdue)
            {
                // A vehicle is overdue when its threshold is positive and either it was never
                // inspected or more days have passed since its last inspection than the threshold.
                // With a threshold of 30, an inspection 45 days before today counts and one 20
                // days before does not.
                trackerVehicles = trackerVehicles.Where(v => v.Vehicle.NoOfDaysVehicleNotSeen > 0
                                                                && (!v.Vehicle.LastInspectionDateTime.HasValue
                                                                    || (double?)v.Vehicle.NoOfDaysVehicleNotSeen < (DateTime.Today - v.Vehicle.LastInspectionDateTime.Value).TotalDays));
            }

            if (HasSearchText)
            {
                // While searching, every loaded vehicle whose number contains the text is
                // eligible, regardless of depot. Without search text only the selected depot's
                // vehicles are listed.
                trackerVehicles = trackerVehicles.Where(vehicle => vehicle.Vehicle.Number.IndexOf(VehiclesSearchText, StringComparison.OrdinalIgnoreCase) >= 0);
                if (canRegisterNewVehicle)
                {
                    // The register option is inserted at the top, which is why NoVehicles allows
                    // for one extra row.
                    Vehicles.Insert(0, GetRegisterNewVehicleOption(VehiclesSearchText));
                }
            }
            else
            {
                trackerVehicles = trackerVehicles.Where(x => x.Vehicle.DepotId == selectedDepotId);
            }

            // Shows the first VEHICLE_PAGE_SIZE times CurrentVehiclePage matches, for example 50
            // on page 2.
            Vehicles.AddRange(trackerVehicles.Take(VEHICLE_PAGE_SIZE * CurrentVehiclePage));
            // Any match not yet added means more remain, so a load-more row is appended at the
            // end.
            if (trackerVehicles.Except(Vehicles).Any())
            {
                Vehicles.Add(new LoadMoreVehiclesViewModel(LoadMoreText));
            }

            RaisePropertyChanged(nameof(Vehicles));
            RaisePropertyChanged(nameof(NoVehicles));
        }

        private async Task SyncAndDownloadFleet()
        {
            // Passes this view model and the fleet id to the tracker service, which performs the
            // sync.
            await trackerService.SyncAndDownloadFleet(this, selectedFleetId);
        }

        private void DoFilterCommand()
        {
            // Each filter command toggles the pane's visibility.
            IsFilterPaneVisible = !IsFilterPaneVisible;
        }

        public void HideFilterPane()
        {
            IsFilterPaneVisible = false;
        }

        private async Task DisplaySensorSyncMessageIfNeeded()
        {
            await trackerService.DisplaySensorSyncMessageIfNeeded(this, selectedFleetId);
        }
    }
}
