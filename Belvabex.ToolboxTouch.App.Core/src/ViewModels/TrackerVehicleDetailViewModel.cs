/*
 * Shows one tracked vehicle: its odometer reading, its information, the tire inspection for each
 * mounting position and, when sensors are fitted, the sensor readings and tasks. Prepare stores
 * the vehicle id and Initialize loads the reference data once. Each ViewAppeared then rebuilds the
 * per-position inspection models through RefreshVehicleInfo, colours them and starts a sensor
 * download that runs on its own. When a position model reports a task change through
 * SendTaskDetails, a one-second timer counts down an undo window shown in a snackbar. When the
 * countdown ends, the task detail is sent to the tirematics service, unless the user undoes it
 * first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Belvabex.Common.App.Core.Utilities;
using Belvabex.Common.App.Core.ViewModels;
using Belvabex.Common.App.Core.ViewModels.Interfaces;
using Belvabex.Common.App.Core.ViewModels.Selection;
using Belvabex.ToolboxTouch.App.Core.Command;
using Belvabex.ToolboxTouch.App.Core.Helper;
using Belvabex.ToolboxTouch.App.Core.Services;
using Belvabex.ToolboxTouch.App.Core.Utilities;
using Belvabex.ToolboxTouch.App.Core.ViewModels.Selection.Models;
using Belvabex.ToolboxTouch.App.Core.ViewModels.Tirematics;
using Belvabex.ToolboxTouch.App.Core.ViewModels.Tracker.Inspection;
using Belvabex.ToolboxTouch.Domain;
using Belvabex.ToolboxTouch.Domain.Enums;
using Belvabex.ToolboxTouch.Domain.Helpers;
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
    /// <summary>
    /// MvvmCross calls Prepare with the navigation arguments before Initialize, so the vehicle id
    /// is set before any loading.
    /// </summary>
    public class TrackerVehicleDetailViewModel : BaseViewModel
       , IMvxViewModel<NavigationArgs.Tracker.TrackerVehicleDetailNavigationArgs>
    {

        #region Private variables

        /// <summary>
        /// Length of the undo window in timer ticks; one tick is one second because the timer
        /// interval is 1000 ms.
        /// </summary>
        private const int TASK_CANCEL_TIME = 5; //In seconds
        readonly IVehicleService _vehicleService;
        readonly IMasterService _masterService;
        readonly IFleetService _fleetService;
        readonly IInspectionService _inspectionService;
        readonly ITrackedTireService _trackedTireService;
        readonly IAccountService _accountService;
        readonly IAnalyticsService _analyticsService;
        readonly IMvxNavigationService navigationService;
        readonly IMaintenancePolicyService _maintenancePolicyService;
        readonly IDialogManager dialogManager;
        readonly IPlatformService platformService;
        readonly ITirematicsService tirematicsService;
        readonly IPressureFormatService pressureFormatService;
        readonly IAlertMessageService alertMessageService;
        readonly ITrackerService trackerService;
        /// <summary>
        /// Counts down the undo window; it is created stopped, and only SendTaskDetails starts it.
        /// </summary>
        System.Timers.Timer UpdateTaskCancellationTimer;
        readonly TirematicsSensorGeneralViewModel TirematicsSensorGeneralViewModel = null;
        /// <summary>
        /// The localized undo label, shared by the snackbar text and its action button.
        /// </summary>
        readonly string UndoTaskText = null;
        /// <summary>
        /// The vehicle id from the navigation arguments, used by every service call and every
        /// navigation that targets this vehicle.
        /// </summary>
        private int _individualVehicleId;
        private List<PositionTaskDetailViewModel> tirematicsSensorModels;
        private Vehicle _selectedVehicle;
        private string _selectedVehicleNumberText;
        /// <summary>
        /// The user country's raw preference, later cast to PreferredMountingPosDesc to choose
        /// which description is shown for each position.
        /// </summary>
        private byte? _preferredMountingPositionDesc;
        private List<Damage> Damages;
        private List<VehicleLayoutMountingPosition> VehicleLayoutMountingPositions;
        private IEnumerable<IVehicleStandard> VehicleStandards;
        private IVehicleDefaults VehicleDefaults;
        private List<VehicleLayoutAxle> VehicleLayoutAxles;
        private Country Country;
        private Depot Depot;
        /// <summary>
        /// Set through a callback that each sensor position model receives, so that the next
        /// ViewAppeared returns early instead of rebuilding everything.
        /// </summary>
        private bool DisableReloadOnViewAppeared = false;
        bool isMountingPositionsListVisible;
        bool isSensorsListVisible;
        int remainingUpdateTaskCancellationTime;

        /// <summary>
        /// Raised after a full load, after a sensor download with the download's task detail as
        /// sender, and on iOS after a task update succeeds.
        /// </summary>
        public event EventHandler onLoaded;

        #endregion

        #region Commands

        public IMvxCommand AddInspectionCommand { get; private set; }

        public IMvxAsyncCommand GoBackCommand { get; private set; }

        public IMvxAsyncCommand InspectVehicleCommand { get; private set; }

        public IMvxAsyncCommand GoToTMSensorMappingCommand { get; private set; }

        public IMvxCommand ToggleListCommand { get; private set; }

        public IMvxAsyncCommand RotateTiresCommand { get; private set; }

        #endregion

        #region Data Setters

        public IVehicleLayoutUserControlViewModel VehicleLayoutUserControlViewModel { get; set; }
        public List<TrackedTireInspectionItemViewModel> TrackedTireInspectionModels { get; set; }

        public MvxObservableCollection<SelectableListItemGroup> SubViewModels { get; set; }

        SelectableOdometerReading LatestOdometerReading { get; set; }
        SelectableVehicleInformation SelectedVehicleInformation { get; set; }

        /// <summary>
        /// One model per mounting position for the sensors list, built in Initialize;
        /// DownloadTirematicsData gives each of them its position task detail.
        /// </summary>
        public List<PositionTaskDetailViewModel> TirematicsSensorModels{
            get{
                return tirematicsSensorModels;
            }
            private set{
                SetProperty(ref tirematicsSensorModels, value);
            }
        }

        #endregion
        #region Constructors

        public TrackerVehicleDetailViewModel(IResourceLoader resourceLoader,
                                             IVehicleService vehicleService,
                                             IMasterService masterService,
                                             IFleetService fleetService,
                                             IVehicleLayoutUserControlViewModel vehicleLayoutViewModel,
                                             IInspectionService inspectionService,
                                             ITrackedTireService trackedTireService,
                                             IMaintenancePolicyService maintenancePolicyService,
                                             IAccountService accountService,
                                             IAnalyticsService analyticsService,
                                             IMvxNavigationService navigationService,
                                             IDialogManager dialogManager,
                                             IPlatformService platformService,
                                             ITirematicsService tirematicsService,
                                             IPressureFormatService pressureFormatService,
                                             ISelectableObjectFactory selectableObjectFactory,
                                             IAlertMessageService alertMessageService,
                                             ITrackerService trackerService)
        {
            ResourceLoader = resourceLoader;
            _vehicleService = vehicleService;
            _masterService = masterService;
            _fleetService = fleetService;
            VehicleLayoutUserControlViewModel = vehicleLayoutViewModel;
            _inspectionService = inspectionService;
            _trackedTireService = trackedTireService;
            _accountService = accountService;
            _analyticsService = analyticsService;
            this.navigationService = navigationService;
            _maintenancePolicyService = maintenancePolicyService;
            this.dialogManager = dialogManager;
            this.platformService = platformService;
            this.tirematicsService = tirematicsService;
            this.pressureFormatService = pressureFormatService;
            this.alertMessageService = alertMessageService;
            this.trackerService = trackerService;

            TrackedTireInspectionModels = new List<TrackedTireInspectionItemViewModel>();
            TirematicsSensorModels = new List<PositionTaskDetailViewModel>();
            // Starts with the mounting positions list; the paired setter hides the sensors list at
            // the same time.
            IsMountingPositionsListVisible = true;

            LatestOdometerReading = new SelectableOdometerReading(ResourceLoader, null);
            // The command can only run while the odometer item reports CanCreateOdometer.
            LatestOdometerReading.AddNewOdometerReadingCommand = new TrackerTrackedMvxAsyncCommand(DoNavigateToAddNewOdometerReadingCommand, () => LatestOdometerReading.CanCreateOdometer);

            SelectedVehicleInformation = new SelectableVehicleInformation(ResourceLoader, null);

            InspectVehicleCommand = new TrackerTrackedMvxAsyncCommand(DoInspectVehicle);
            GoToTMSensorMappingCommand = new TrackerTrackedMvxAsyncCommand(NavigateToTMMappingCommand);
            GoBackCommand = new TrackerTrackedMvxAsyncCommand(DoGoBack);
            ToggleListCommand = new TrackerTrackedMvxCommand(DoToggleList);
            RotateTiresCommand = new TrackerTrackedMvxAsyncCommand(DoNavigateToRotateTires);
            // Shared by all sensor position models so they work from one in-stock sensor list,
            // which Initialize loads for the depot's fleet.
            TirematicsSensorGeneralViewModel = new TirematicsSensorGeneralViewModel(tirematicsService, vehicleService, accountService, dialogManager, resourceLoader, selectableObjectFactory);

            // The two list groups, odometer and then vehicle information, wrap the same instances
            // that SelectedVehicle and UpdateOdometerReadings later update.
            SubViewModels = new MvxObservableCollection<SelectableListItemGroup>();
            SubViewModels.Add(new SelectableListItemGroup(new List<IListItem> { LatestOdometerReading }, resourceLoader.GetString("Odometer")));
            SubViewModels.Add(new SelectableListItemGroup(new List<IListItem> { SelectedVehicleInformation }, resourceLoader.GetString("VehicleInformation")));

            // Each one-second tick runs OnUpdateTaskCancellationTimerElapsed once ViewAppeared has
            // subscribed it.
            UpdateTaskCancellationTimer = new System.Timers.Timer() { Interval = 1000 };
            UndoTaskText = ResourceLoader.GetString("Undo");
        }

        #endregion

        #region Computed Properties

        /// <summary>
        /// Builds a new list from the current models on each read, so callers get a snapshot of the
        /// inspections and not a live view.
        /// </summary>
        List<TrackedTireInspection> TrackedTireInspections
        {
            get
            {
                return TrackedTireInspectionModels.Select(i => i.TrackedTireInspection).ToList();
            }
        }

        /// <summary>
        /// The setter pushes the vehicle's id, number and track-by-hours flag into the sub-items;
        /// assigning null only clears the backing field.
        /// </summary>
        public Vehicle SelectedVehicle
        {
            get => _selectedVehicle;
            set
            {
                SetProperty(ref _selectedVehicle, value);

                if (value != null)
                {
                    _individualVehicleId = value.Id;
                    SelectedVehicleNumberText = value.Number;
                    SelectedVehicleInformation.Vehicle = value;
                    LatestOdometerReading.IsVehicleTrackedByHours = value.TrackByHours.GetValueOrDefault();
                    RaisePropertyChanged(nameof(HasSensorData));
                }
            }
        }

        public string SelectedVehicleNumberText
        {
            get => _selectedVehicleNumberText;
            set
            {
                SetProperty(ref _selectedVehicleNumberText, value);
            }
        }

        public string InspectButtonText => ResourceLoader.GetString("Inspect");

        public string RotateTiresLabel => ResourceLoader.GetString("RotateTires");

        public string TiresLabel => ResourceLoader.GetString("Tires");
        public string SensorsLabel => ResourceLoader.GetString("Sensor(s)");
        public string CriticalLabel => "\uF06A";
        public string WarningLabel => "\uF071";

        private TirematicsTaskDetail TirematicsTaskDetail{
            get;
            set;
        }

        /// <summary>
        /// Reads SelectedVehicle directly, so it needs a loaded vehicle.
        /// </summary>
        public bool HasSensorData {
            get{
                return SelectedVehicle.IsTirematicsEquipped;
            }
        }

		/// <summary>
		/// Counts the position models whose StatusColor, set in RefreshWheelConditionColors, equals
		/// the critical color string; WarningCount works the same way with the warning string.
		/// </summary>
		public int CriticalCount {
			get {
				return TrackedTireInspectionModels.Count(ttim => ttim.StatusColor == "#CF3135");
			}
		}

		public bool HasCriticalConditions
        {
			get
			{
				return CriticalCount > 0;
			}
        }

		public int WarningCount
        {
			get
			{
				return TrackedTireInspectionModels.Count(ttim => ttim.StatusColor == "#FF8B03");
			}
        }

        public bool HasWarningConditions
        {
			get
			{
				return WarningCount > 0;
			}
        }

        /// <summary>
        /// The two visibility flags always hold opposite values: each setter flips the other one
        /// only when its own value really changed.
        /// </summary>
        public bool IsMountingPositionsListVisible
        {
            get
            {
                return isMountingPositionsListVisible;
            }
            private set
            {
                // For example, a toggle from true sets this to false, which sets the sensors flag
                // to true; that tries to set this flag to false again, SetProperty returns false,
                // and the chain stops.
                if (SetProperty(ref isMountingPositionsListVisible, value))
                {
                    IsSensorsListVisible = !value;
                }
            }
        }
        public bool IsSensorsListVisible
        {
            get
            {
                return isSensorsListVisible;
            }
            private set
            {
                if (SetProperty(ref isSensorsListVisible, value))
                {
                    IsMountingPositionsListVisible = !value;
                }
            }
        }

        /// <summary>
        /// Each time the value is set above zero, the snackbar is shown again with the new count
        /// and a lifetime of that many seconds, so it counts 5, 4, 3, 2, 1; setting zero shows
        /// nothing.
        /// </summary>
        int RemainingUpdateTaskCancellationTime
        {
            get
            {
                return remainingUpdateTaskCancellationTime;
            }
            set
            {
                SetProperty(ref remainingUpdateTaskCancellationTime, value);
                if (RemainingUpdateTaskCancellationTime > 0)
                {
                    // The snackbar's action runs CancelTaskSync, which is the undo for the pending
                    // task update.
                    alertMessageService.ShowSingleActionSnackbar($"{UndoTaskText} - {RemainingUpdateTaskCancellationTime}", RemainingUpdateTaskCancellationTime * 1000, new DialogCommand(UndoTaskText, CancelTaskSync));
                }
            }
        }
        #endregion

        #region Lifecycle

        /// <summary>
        /// async void because it overrides a void lifecycle hook; the finally block still clears
        /// IsLoading and shows any sensor sync message.
        /// </summary>
        public override async void ViewAppeared()
        {
            base.ViewAppeared();

            // Returns before the try, so the finally block and its sensor sync message are skipped
            // as well.
            if (DisableReloadOnViewAppeared)
            {
                return;
            }
            try
            {
                IsLoading = true;

                // Waits for Initialize to finish, because the refresh needs the vehicle, layout
                // positions and standards it loads.
                await InitializeTask.TaskCompleted;

                // Paired with the unsubscribe in ViewDisappeared, so ticks are only handled while
                // the view is shown.
                UpdateTaskCancellationTimer.Elapsed += OnUpdateTaskCancellationTimerElapsed;

                await RefreshVehicleInfo();

                onLoaded?.Invoke(this, null);
            }
            finally
            {
                IsLoading = false;
                DisableReloadOnViewAppeared = false;
                // Runs after loading ends, whether the load succeeded or threw.
                await DisplaySensorSyncMessageIfNeeded();
            }
        }

        private async Task DisplaySensorSyncMessageIfNeeded()
        {
           // The message is keyed by the depot's fleet, so it is skipped when no depot was loaded.
           if (Depot == null)
           {
               return;
           }
           await trackerService.DisplaySensorSyncMessageIfNeeded<TrackerVehicleDetailViewModel>(this, Depot.FleetId);

        }

        public override void ViewDisappeared()
        {
            // Hides both the undo snackbar and the sensor sync snackbar so neither stays on screen
            // over the next view.
            UpdateTaskCancellationTimer.Elapsed -= OnUpdateTaskCancellationTimerElapsed;
            alertMessageService.HideSnackbar();
            trackerService.HideSensorSyncMessageSnackbar();
            base.ViewDisappeared();
        }
        #endregion

        #region Navigation & Selection

        private async Task NavigateToTMMappingCommand()
        {
           await navigationService.Navigate<TMSensorVehiclePositionMappingViewModel, NavigationArgs.TMSensorVehiclePositionMappingNavigationArgs>(NavigationArgs.TMSensorVehiclePositionMappingNavigationArgs.ForTracker(_individualVehicleId));
        }

        private async Task DoInspectVehicle()
        {
            await navigationService.Navigate<TrackerInspectionViewModel, NavigationArgs.Tracker.TrackerInspectionNavigationArgs>(new NavigationArgs.Tracker.TrackerInspectionNavigationArgs(_individualVehicleId, null));
        }

        /// <summary>
        /// Ignored while a load is running.
        /// </summary>
        private async Task DoGoBack()
        {
            if (!IsLoading)
            {
                await navigationService.Close(this);
            }
        }

        private void DoToggleList()
        {
            IsMountingPositionsListVisible = !IsMountingPositionsListVisible;
        }

        /// <summary>
        /// On sensor-equipped vehicles the user must confirm first, because the sensors stay at
        /// their positions while the tires move.
        /// </summary>
        private async Task DoNavigateToRotateTires()
        {
            bool shouldRotatetireOfTirematicsVehicle = true;

            if (SelectedVehicle.IsTirematicsEquipped)
            {
                var choices = new Dictionary<DialogResponse, string> { { DialogResponse.Yes, ResourceLoader.GetString("Continue") }, { DialogResponse.No, ResourceLoader.GetString("Cancel") } };
                var response = await dialogManager.ShowMessageAsync(ResourceLoader.GetString("PressureSensorsWillNotBeMovedWithTires"), ResourceLoader.GetString("SensorsStayAtPosition"), DialogButton.YesNo, choices);
                // Any response other than Yes, including Cancel, stops the rotation.
                shouldRotatetireOfTirematicsVehicle = (response.Response == DialogResponse.Yes);
            }
            if (shouldRotatetireOfTirematicsVehicle)
            {
                // Passes a snapshot of the current inspections built by TrackedTireInspections.
                await navigationService.Navigate<TrackerTireRotationViewModel, NavigationArgs.Tracker.TrackerTireRotationNavigationArgs>(new NavigationArgs.Tracker.TrackerTireRotationNavigationArgs(_individualVehicleId, TrackedTireInspections));
            }
        }

        /// <summary>
        /// Waits for the creation screen to return the new reading.
        /// </summary>
        private async Task DoNavigateToAddNewOdometerReadingCommand()
        {
            var newReading = await navigationService.Navigate<OdometerCreationViewModel, NavigationArgs.Tracker.OdometerNavigationArgs, OdometerReading>(NavigationArgs.Tracker.OdometerNavigationArgs.ForCreate(_individualVehicleId));

            // A null result, such as when the screen is closed without saving, keeps the current
            // reading.
            if (newReading != null)
            {
                LatestOdometerReading.Reading = newReading;
            }
        }

        /// <summary>
        /// The undo action: it runs on the main thread because the snackbar may call it from
        /// elsewhere, and the timer callback calls it as well.
        /// </summary>
        private void CancelTaskSync()
        {
            InvokeOnMainThread(() =>
            {
                UpdateTaskCancellationTimer.Stop();
                // Setting zero ends the countdown and, unlike positive values, shows no snackbar;
                // each model then drops the task status changes it holds.
                RemainingUpdateTaskCancellationTime = 0;
                foreach (var trackedTireInspectionItemViewModel in TrackedTireInspectionModels)
                {
                    trackedTireInspectionItemViewModel.ResetAllTaskStatuses();
                }

            });
        }

        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, so all work is moved onto
        /// the main thread.
        /// </summary>
        private async void OnUpdateTaskCancellationTimerElapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            await InvokeOnMainThreadAsync(async () =>
            {
                RemainingUpdateTaskCancellationTime--;
                // Reaching zero means the undo window passed without Undo being pressed.
                if (RemainingUpdateTaskCancellationTime <= 0)
                {
                    UpdateTaskCancellationTimer.Stop();
                    // Sends the whole task detail from the last sensor download, including the
                    // statuses the models changed.
                    var taskUpdationSucceed = await tirematicsService.UpdateTirematicsTaskDetail(TirematicsTaskDetail);
                    if (!taskUpdationSucceed)
                    {
                        // On failure the local statuses are rolled back, as an undo would do, and
                        // the user is told that a connection is needed.
                        CancelTaskSync();
                        await dialogManager.ShowMessageAsync("InternetConnetionRequired", string.Empty);
                        return;
                    }
                    // On success the fixed tasks are removed from every position model.
                    foreach (var trackedTireInspection in TrackedTireInspectionModels)
                    {
                        trackedTireInspection.RemoveAllFixedTasks();
                    }
                    if (ApplicationHelper.SelectedPlatform == ApplicationHelper.ApplicationPlatform.iOS)
                    {
                        onLoaded(sender, e);
                    }
                }
            });
        }

        #endregion

        /// <summary>
        /// Only stores the id; all loading waits for Initialize.
        /// </summary>
        public void Prepare(NavigationArgs.Tracker.TrackerVehicleDetailNavigationArgs parameter)
        {
            _individualVehicleId = parameter.VehicleId;
        }


        /// <summary>
        /// Loads the data that every refresh needs, in order: the user's preference, the damages,
        /// the vehicle, and then the vehicle-specific master data. Any exception is only tracked,
        /// which leaves the later fields as they were.
        /// </summary>
        public override async Task Initialize()
        {
            try
            {
                await base.Initialize();

                var userCountry = await _accountService.GetUserCountryAsync();
                // A missing country leaves the preference null, which falls back to the plain
                // Description.
                _preferredMountingPositionDesc = userCountry?.PreferredMountingPositionDesc;

                Damages = await _masterService.GetDamagesAsync();

                SelectedVehicle = await _vehicleService.GetVehicleAsync(_individualVehicleId);

                if (SelectedVehicle != null)
                {
                    VehicleLayoutMountingPositions = await _masterService.GetVehicleLayoutMountingPositionsAsync(SelectedVehicle.VehicleLayoutId);

                    // When spare tracking is off, spare positions are removed here, so no later
                    // model, colour or sensor list shows them.
                    if (!SelectedVehicle.AllowSpareTracking)
                    {
                        VehicleLayoutMountingPositions = VehicleLayoutMountingPositions.Where(vlmp => !vlmp.IsSpareTire).ToList();
                    }

                    VehicleStandards = await _maintenancePolicyService.GetStandardsByVehicle(SelectedVehicle);
                    VehicleDefaults = await _maintenancePolicyService.GetDefaultsByVehicle(SelectedVehicle);

                    VehicleLayoutAxles = await _masterService.GetVehicleLayoutAxlesAsync(SelectedVehicle.VehicleLayoutId);

                    Country = await _fleetService.GetCountryByDepotAsync(SelectedVehicle.DepotId);
                    Depot = await _fleetService.GetDepotAsync(SelectedVehicle.DepotId);
                    // In-stock sensors are loaded per fleet, so a missing depot skips this step.
                    if (Depot != null)
                    {
                        await TirematicsSensorGeneralViewModel.LoadInstockTirematicsSensors(Depot.FleetId);
                    }

                    _analyticsService.SetLastSelectedVehicle(SelectedVehicle);
                    // Records the depot as the last selected one in the shared navigation helper.
                    NavigationHelper.LastSelectedDepot = Depot;

                    // Builds one sensor model per kept position, ordered by its display position;
                    // the final callback lets a model block the next reload on appearing.
                    TirematicsSensorModels = VehicleLayoutMountingPositions
                                                 .Select(vlmp => new PositionTaskDetailViewModel(vlmp.Description,
                                                                                                 GetMountingPositionCodeDesciptionForCurrentUser(vlmp),
                                                                                                 vlmp.MountingPositionCode,
                                                                                                 ResourceLoader,
                                                                                                 pressureFormatService,
                                                                                                 navigationService,
                                                                                                 _accountService.CurrentUser.UOMTemperature,
                                                                                                 TirematicsSensorGeneralViewModel,
                                                                                                 Depot.FleetId,
                                                                                                 SelectedVehicle.DepotId.Value,
                                                                                                 SelectedVehicle.Id,
                                                                                                 () => { DisableReloadOnViewAppeared = true; }))
                                                 .OrderBy(ptd => ptd.DisplayMountPosition)
                                                 .ToList();
                }
            }
            catch (Exception e)
            {
                // Errors are tracked, not rethrown, so ViewAppeared still runs its refresh.
                _analyticsService.TrackError(e);
            }
        }

        /// <summary>
        /// Rebuilds the per-position inspection models for the vehicle, recolours them and starts
        /// the sensor download. The layout is marked not loaded for the whole run and marked loaded
        /// again in finally, even after an error.
        /// </summary>
        private async Task RefreshVehicleInfo()
        {
            List<TrackedTireInspection> inspectionsForVehicle = null;

            try
            {
                VehicleLayoutUserControlViewModel.IsLoaded = false;

                if (SelectedVehicle != null)
                {
                    // The odometer reading must load first, because
                    // CreateViewModelForMountingPosition compares the latest reading's date and
                    // id.
                    await UpdateOdometerReadings();

                    await VehicleLayoutUserControlViewModel.RedrawLayoutAsync(SelectedVehicle.VehicleLayoutId);

                    var vehicleInspections = await _inspectionService.GetTrackedTireInspectionsByIndividualVehicleIdAsync(_individualVehicleId);

                    inspectionsForVehicle = vehicleInspections;

                    // Starts the loads for all positions at the same time and waits for all of
                    // them; a failure in any one sends control to the catch.
                    var viewModelDataLoaderTasks = VehicleLayoutMountingPositions.Select(x => CreateViewModelForMountingPosition(x, inspectionsForVehicle));
                    var viewModelDataLoader = Task.WhenAll(viewModelDataLoaderTasks);

                    var loadedViewModels = await viewModelDataLoader;

                    // Task.WhenAll keeps the input order, but the models are sorted by position
                    // order for display.
                    TrackedTireInspectionModels = loadedViewModels.OrderBy(x => x.MountingPositionOrder).ToList();

                    RefreshWheelConditionColors();

                    // Not awaited: the refresh ends, and the loading state clears, while the
                    // download runs; it updates the models and recolours them when it returns.
                    DownloadTirematicsData().ConfigureAwait(false);
                }
            }
            catch (Exception e)
            {
                _analyticsService.TrackError(e);
            }
            finally
            {
                // Raised even after an error, so the view rebinds to whichever list it now has.
                await RaisePropertyChanged(nameof(TrackedTireInspectionModels));
                VehicleLayoutUserControlViewModel.IsLoaded = true;
            }
        }

        /// <summary>
        /// Pairs a mounting position with its inspection, or a blank one for an empty position,
        /// fills in the tire data and odometer data, and wraps it in an item model. SendTaskDetails
        /// is passed in as the callback that starts the undo countdown.
        /// </summary>
        private async Task<TrackedTireInspectionItemViewModel> CreateViewModelForMountingPosition(VehicleLayoutMountingPosition mountingPosition, List<TrackedTireInspection> vehicleInspections)
        {
            // The first inspection whose position code matches; other duplicates are ignored.
            TrackedTireInspection inspection = vehicleInspections.FirstOrDefault(x => x.MountingPositionCode == mountingPosition.MountingPositionCode);

            if (inspection != null)
            {
                var selectedInspection = inspection;

                selectedInspection.TrackedTire = await _trackedTireService.GetTrackedTireByIdAsync(inspection.TrackedTireId);

                    // An updated inspection can only be edited on the day of the latest reading,
                    // and only when that reading is the one the inspection was recorded against.
                    if (inspection.IsUpdated)
                    {
                        if (LatestOdometerReading.Reading?.DateTime.Date == DateTime.Today)
                        {
                            var lastInspectionId = inspection.LastInspectionOdometerReadingId;
                            // Falls back to the fitment reading when there is no last-inspection
                            // reading; for example, last null, fitment 42 and a latest reading
                            // today with id 42 makes the tire editable.
                            var inspectionOdometerId = lastInspectionId ?? inspection.FitmentOdometerReadingId;

                            inspection.IsTireEditable = inspectionOdometerId == LatestOdometerReading.Reading.Id;
                        }
                    }

					selectedInspection = inspection;
					selectedInspection.MinRTD = await _trackedTireService.GetMinRTDByTrackedTireIdAsync(inspection.TrackedTireId);
            }
            else
            {
                // An empty position gets a blank inspection that has only its code and the
                // cap-present flag.
                inspection = new TrackedTireInspection
                {
                    MountingPositionCode = mountingPosition.MountingPositionCode,
                    FitmentIsCapPresent = true,
                };
            }

            // Spare positions are always editable and counted as updated, whatever was decided
            // above.
            if (inspection.IsSpareTire)
            {
                inspection.IsTireEditable = true;
                inspection.IsUpdated = true;
            }

            inspection.MountingPositionDescription = GetMountingPositionCodeDesciptionForCurrentUser(mountingPosition);

            // Looked up for blank inspections too, using their default fitment reading id.
            var fitmentOdometerReading = await _trackedTireService.GetOdometerReadingByIdAsync(inspection.FitmentOdometerReadingId);

            // Passes the vehicle, country and order so the item model can show and edit its tire
            // on its own.
            return new TrackedTireInspectionItemViewModel(_individualVehicleId,
                                                          navigationService,
                                                          ResourceLoader,
                                                          pressureFormatService,
                                                          inspection,
                                                          mountingPosition.Description,
                                                          mountingPosition.Order,
                                                          fitmentOdometerReading,
                                                          Country,
                                                          SelectedVehicle,
                                                          SendTaskDetails);
        }

        /// <summary>
        /// Starts or restarts the undo window at TASK_CANCEL_TIME, showing the first snackbar
        /// before the first tick.
        /// </summary>
        private void SendTaskDetails()
        {
            RemainingUpdateTaskCancellationTime = TASK_CANCEL_TIME;
            UpdateTaskCancellationTimer.Start();
        }

        /// <summary>
        /// Asks the color manager for one color per position code, using the inspections and any
        /// downloaded sensor task details, then applies the colors to the layout buttons and to
        /// each model's StatusColor.
        /// </summary>
        private void RefreshWheelConditionColors()
        {
            List<KeyValuePair<string, string>> mountingPositionColors = GetColorManagerInstance().GetMountingPositionColors(TrackedTireInspections, null, TirematicsTaskDetail?.PositionTaskDetails);

            VehicleLayoutUserControlViewModel.UpdateButtonsBackground(mountingPositionColors);

			foreach (var position in TrackedTireInspectionModels)
			{
				// Takes the first color whose key equals the model's position code; a position
				// with no entry falls back to the default value below.
				string colorResult = mountingPositionColors.Where(cd => cd.Key == position.MountingPositionCode).Select(cd => cd.Value).FirstOrDefault();

				if (string.IsNullOrEmpty(colorResult) || colorResult == "#FFFFFF")
				{
					position.StatusColor = "#FFFFFF";
				}
				else
				{
					position.StatusColor = colorResult;
				}
			}

			// The counts are computed from StatusColor, so they are raised again after every
			// recolour.
			RaisePropertyChanged(nameof(CriticalCount));
			RaisePropertyChanged(nameof(HasCriticalConditions));
			RaisePropertyChanged(nameof(WarningCount));
			RaisePropertyChanged(nameof(HasWarningConditions));
        }

        /// <summary>
        /// Builds a new manager on each call from the data Initialize loaded, so later calls pick
        /// up no changes of their own.
        /// </summary>
        TrackedTireInspectionColorManager GetColorManagerInstance()
        {
            return new TrackedTireInspectionColorManager(VehicleStandards, VehicleDefaults, VehicleLayoutAxles, VehicleLayoutMountingPositions, Damages);
        }

        /// <summary>
        /// Keeps the newest reading by DateTime; an empty result leaves the reading null.
        /// </summary>
        private async Task UpdateOdometerReadings()
        {
            LatestOdometerReading.Reading = (await _masterService.GetOdometerReadingByIndividualVehicleIdAsync(_individualVehicleId))
                                       .OrderByDescending(x => x.DateTime)
                                       .FirstOrDefault();
        }

        /// <summary>
        /// Picks the US description only when the user's preference is UsDescription; every other
        /// value, including null, uses Description, and a null position gives null.
        /// </summary>
        string GetMountingPositionCodeDesciptionForCurrentUser(VehicleLayoutMountingPosition vehicleLayoutMountingPosition)
        {
            PreferredMountingPosDesc? preferredMountingPositionDesc = (PreferredMountingPosDesc?)_preferredMountingPositionDesc;

            switch (preferredMountingPositionDesc)
            {
                default:
                    return vehicleLayoutMountingPosition?.Description;
                case PreferredMountingPosDesc.UsDescription:
                    return vehicleLayoutMountingPosition?.USDescription;
            }
        }

        /// <summary>
        /// Fetches the sensor task data for the vehicle in Tracker mode and hands each position's
        /// detail to both the inspection model and the sensor model that share its sensor code.
        /// Errors are only tracked, because nothing awaits this method.
        /// </summary>
        async Task DownloadTirematicsData()
        {
            try
            {
                TirematicsDownloader downloader = new TirematicsDownloader(tirematicsService, _analyticsService, dialogManager, _vehicleService, platformService, ResourceLoader, SelectedVehicle, Module.Tracker);

                var tirematicsTaskDetail = await downloader.DownloadTirematicsTaskData();
                if (tirematicsTaskDetail != null)
                {
                    // Stored for the next recolour and for the task update sent when the undo
                    // countdown ends.
                    TirematicsTaskDetail = tirematicsTaskDetail;
                    if (TirematicsTaskDetail?.PositionTaskDetails != null)
                    {
                        foreach (var positionDetail in TirematicsTaskDetail.PositionTaskDetails)
                        {
                            // Positions with no matching model are skipped in each list.
                            var viewmodel = TrackedTireInspectionModels.FirstOrDefault(m => m.MountingPositionTirematicsCode == positionDetail.MountPosition);
                            viewmodel?.SetTirematicsData(positionDetail);

                            var tirematicsMountingPostion = TirematicsSensorModels.FirstOrDefault(tsm => tsm.MountingPositionTirematicsCode == positionDetail.MountPosition);
                            if (tirematicsMountingPostion != null)
                            {
                                tirematicsMountingPostion.PositionTaskDetail = positionDetail;
                            }
                        }
                        // Raised before the recolour, with the task detail as the sender.
                        onLoaded?.Invoke(TirematicsTaskDetail, null);
                        RefreshWheelConditionColors();
                    }
                }
            }
            catch (Exception e)
            {
                _analyticsService.TrackError(e);
            }
        }
    }
}
