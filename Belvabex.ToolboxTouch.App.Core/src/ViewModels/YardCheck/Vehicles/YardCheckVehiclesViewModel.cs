/*
 * Drives the yard-check vehicle list: it shows the vehicles inspected in one inspection group,
 * lets the user search the fleet, register or copy a vehicle, open a vehicle's inspection, and
 * upload or report the group. Prepare stores the depot, fleet and group, Initialize loads the
 * fleet, damages and permission flags, and ViewAppearing waits for that before an optional fleet
 * down-sync and the first list build. Every search text change, deletion or rebuild goes through
 * one debouncer into PerformVehicleSearch, which refills allVehicles and the bound Vehicles list.
 * The inspections field loaded there is reused by later text searches, lock checks and inspection
 * navigation. Session storage and the shouldDownSyncFleet flag carry state across visits to other
 * pages.
 */
using System;
using Belvabex.Common.App.Core.Dialogs;
using System.Threading.Tasks;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using System.Linq;
using Belvabex.ToolboxTouch.App.Core.Helper;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Interfaces.Platform;
using Belvabex.ToolboxTouch.Domain.Model;
using Belvabex.ToolboxTouch.Domain.Model.Interfaces;
using Belvabex.Common.App.Core.Utilities;
using Belvabex.ToolboxTouch.App.Core.Services;
using System.Collections.Generic;
using Belvabex.Common.App.Core.ViewModels.Interfaces;
using System.Threading;
using Belvabex.ToolboxTouch.App.Core.ViewModels.NavigationArgs;
using Belvabex.ToolboxTouch.App.Core.Command.YardCheck;
using Belvabex.Common.App.Core.ViewModels;
using NetStd = System.StringComparison;
using Belvabex.Common.App.Core.ViewModels.Selection;
using Belvabex.ToolboxTouch.App.Core.ModelExtensionMethods;
using Belvabex.ToolboxTouch.App.Core.ViewModels.Selection;
using Belvabex.ToolboxTouch.App.Core.Messages;
using Belvabex.Common.App.Core.ViewModels.NavigationArgs;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services.PerformanceTracking;
using Belvabex.ToolboxTouch.Domain.Helpers;
using Xamarin.Essentials;
using Belvabex.ToolboxTouch.App.Core.ViewModels.Report;

// ReSharper disable once CheckNamespace
namespace Belvabex.ToolboxTouch.App.Core.ViewModels.YardCheck.Vehicles
{
    /// <summary>
    /// Accepts YardCheckVehiclesArgs through Prepare, which must run before Initialize because
    /// Initialize reads the fleet id it stores.
    /// </summary>
    public class YardCheckVehiclesViewModel : BaseVehiclesViewModel, IMvxViewModel<YardCheckVehiclesArgs>
    {
        private readonly IUntrackedInspectionService untrackedInspectionService;
        private readonly ISessionService sessionService;
        private readonly IPlatformService platformService;
        private readonly IMasterService masterService;
        private readonly IMaintenancePolicyService maintenancePolicyService;
        private readonly IAccountService accountService;
        private readonly IUpSyncService upSyncService;
        private readonly IDownSyncService downSyncService;

        /// <summary>
        /// Backing field for HideInspectedHeader, the inverse of whether the search text is empty
        /// after each search.
        /// </summary>
        private bool hideInspectedHeader;
        /// <summary>
        /// The group whose inspections are listed; it is replaced when EditYardCheck returns a
        /// group or when a stored session id is read back in
        /// UpdateInspectionGroupIdIfSyncHasOccured.
        /// </summary>
        private UntrackedVehicleInspectionGroup selectedInspectionGroup;
        private bool isNewYardCheck;
        /// <summary>
        /// Set when the report page is opened so the next ViewAppearing down-syncs the fleet;
        /// DownSyncFleet clears it again whether or not the sync succeeds.
        /// </summary>
        private bool shouldDownSyncFleet;

        /// <summary>
        /// The group's inspections from the last FilterVehiclesWithInspections call; text searches,
        /// IsLockedInspectionGroup and inspection navigation all read this copy rather than
        /// reloading.
        /// </summary>
        protected IReadOnlyCollection<UntrackedInspection> inspections;
        /// <summary>
        /// Only created when the group already has an inspection; it is inserted just after the
        /// register option while searching.
        /// </summary>
        private IListItem copyLastInspectedVehiclePlaceholder;
        private const int SEARCH_DEBOUNCE_MILLISECONDS = 500;
        /// <summary>
        /// Coalesces rapid search requests so only the last one within 500 ms runs, and passes
        /// PerformVehicleSearch a cancellation token that aborts a superseded run.
        /// </summary>
        private readonly TaskDebouncer SearchDebouncer;

        public event EventHandler OnVehicleCellTapped;
        public event EventHandler OnRegistrationCancelledTapped;

        /// <summary>
        /// Bound search text; an empty value lists the group's inspected vehicles, a non-empty
        /// value searches the fleet by vehicle number.
        /// </summary>
        public string VehiclesSearchText
        {
            get => vehiclesSearchText;
            set
            {
                SetProperty(ref vehiclesSearchText, value);

                // Every change, including the reset to empty before opening an inspection,
                // schedules a fresh debounced search.
                SearchDebouncer.Debounce(PerformVehicleSearch);
            }
        }

        public List<Damage> Damages { get; private set; }
        public IMvxCommand EditYardCheckCommand { get; set; }
        public IMvxAsyncCommand MoreOptionsCommand { get; set; }

        protected string vehiclesSearchText;

        public YardCheckVehiclesViewModel(IMvxNavigationService navigationService,
                                          IResourceLoader resourceLoader,
                                          IVehicleService vehicleService,
                                          IUntrackedInspectionService untrackedInspectionService,
                                          IFleetService fleetService,
                                          IMasterService masterService,
                                          IMaintenancePolicyService maintenancePolicyService,
                                          IDialogManager dialogManager,
                                          ISessionService sessionService,
                                          IAnalyticsService analyticsService,
                                          ISelectableObjectFactory selectableObjectFactory,
                                          IPlatformService platformService,
                                          IAccountService accountService,
                                          IUpSyncService upSyncService,
                                          IDownSyncService downSyncService,
                                          IRoleFeaturePermissionService roleFeaturePermissionService)
            : base(navigationService, resourceLoader, vehicleService, fleetService, dialogManager, analyticsService, selectableObjectFactory, roleFeaturePermissionService)
        {
            this.untrackedInspectionService = untrackedInspectionService;
            this.sessionService = sessionService;
            this.platformService = platformService;
            this.masterService = masterService;
            // Vehicle taps are routed through NavigateToVehicleInspection, which branches on the
            // kind of list item tapped.
            VehicleSelectedCommand = new YardCheckTrackedMvxAsyncCommand<IListItem>(NavigateToVehicleInspection);
            EditYardCheckCommand = new YardCheckTrackedMvxAsyncCommand(EditYardCheck);
            MoreOptionsCommand = new YardCheckTrackedMvxAsyncCommand(MoreOptionsSelected);
            this.maintenancePolicyService = maintenancePolicyService;
            SearchDebouncer = new TaskDebouncer(SEARCH_DEBOUNCE_MILLISECONDS);
            this.accountService = accountService;
            this.upSyncService = upSyncService;
            this.downSyncService = downSyncService;
            // Cached once so the down-sync progress callback can reuse the same heading for every
            // update.
            this.syncingText = ResourceLoader.GetString("Syncing");
        }

        /// <summary>
        /// Only real vehicle rows are returned; the register and copy placeholders live in
        /// Vehicles, not in allVehicles, so they never appear here.
        /// </summary>
        private IEnumerable<YardCheckVehicleViewModel> AllVehiclesAndInspectionsAsVehicles => allVehicles.OfType<YardCheckVehicleViewModel>();

        /// <summary>
        /// True only when at least one inspection is loaded and every one is locked; a null or
        /// empty list counts as unlocked. Example: three inspections with two locked gives false.
        /// </summary>
        private bool IsLockedInspectionGroup
        {
            get
            {
                if (inspections != null && inspections.Count > 0)
                {
                    return inspections.All(x => x.IsLocked);
                }

                return false;
            }
        }


        private string syncingText;

        /// <summary>
        /// The string for the page title
        /// </summary>
        public string PageTitle => ResourceLoader.GetString("Inspections");

		/// <summary>
		/// The header text for the inspected vehicles section
		/// </summary>
		public string InspectedVehiclesSectionHeaderText => $"{ResourceLoader.GetString("YardCheckInspectedVehiclesSectionHeader")} ({CountOfVehiclesWithInspection()})";

        public bool HideInspectedHeader
        {
            get => hideInspectedHeader;
            set
            {
                SetProperty(ref hideInspectedHeader, value);
            }
        }

        /// <summary>
        /// Only copies values; nothing is loaded until Initialize and ViewAppearing run.
        /// </summary>
        public void Prepare(YardCheckVehiclesArgs parameter)
        {
            selectedDepotId = parameter.Depot.Id;
            selectedFleetId = parameter.Depot.FleetId;
            selectedInspectionGroup = parameter.InspectionGroup;
            isNewYardCheck = parameter.IsNewYardCheck;
        }


        /// <summary>
        /// Loads the fleet first because the damage list and both permission checks depend on it;
        /// the two flags later decide whether the register option is offered and whether editing is
        /// allowed.
        /// </summary>
        public override async Task Initialize()
        {
            await base.Initialize();
            currentFleet = await fleetService.GetFleetByIdAsync(selectedFleetId);
            Damages = await masterService.GetDamagesAsync();
            canRegisterNewVehicle = await axi.CanAddVehicle(currentFleet);
            canEditVehicle = await axi.CanEditVehicle(currentFleet);
        }

        /// <summary>
        /// Shows a busy indicator, waits for Initialize to complete so the fleet and permissions
        /// exist, down-syncs only if a report was sent, then rebuilds the list and hides the
        /// indicator.
        /// </summary>
        public override async void ViewAppearing()
        {
            base.ViewAppearing();
            dialogManager.ShowBusyIndicator(ResourceLoader.GetString("Loading"), string.Empty, true);
            //Let the 'Initialize' task finish before continuing
            await InitializeTask.TaskCompleted;

            if (shouldDownSyncFleet)
            {
                // DownSyncFleet swaps the loading indicator for the sync indicator, so the later
                // HideBusyIndicator has nothing left to hide in that path.
                await DownSyncFleet();
            }

            await BuildVehicleList();
            dialogManager.HideBusyIndicator();
        }

        public override void ViewAppeared()
        {
            base.ViewAppeared();
            // A brand-new yard check starts with the search box focused so the first vehicle
            // number can be typed straight away.
            if (isNewYardCheck)
            {
                IsSearchFocused = true;
            }
        }

        /// <summary>
        /// Passed to each row view model as its delete callback; removes the row, refreshes the
        /// inspected count in the header and reruns the search so the displayed list matches.
        /// </summary>
        private void RemoveDeletedVehicleFromList(IListItem vehicle)
        {
            allVehicles.Remove(vehicle);
            RaisePropertyChanged(nameof(InspectedVehiclesSectionHeaderText));
            SearchDebouncer.Debounce(PerformVehicleSearch);
        }

        /// <summary>
        /// Queries the group's last inspection and, if one exists, prepares the copy option; with
        /// no previous inspection there is nothing to copy, so the field stays as it was.
        /// </summary>
        private async Task BuildCopyLastInspectedVehiclePlaceholder()
        {
            if (await untrackedInspectionService.GetLastInspectionForInspectionGroup(selectedInspectionGroup.Id) is UntrackedInspection)
            {
                copyLastInspectedVehiclePlaceholder = new CopyVehicleViewModel(ResourceLoader.GetString("CopyInspectedVehicle"));
            }
        }

        private async Task ShowInternetRequiredError()
        {
            var okDialog = new OkDialog(dialogManager, ResourceLoader, "InternetConnetionRequired");
            await okDialog.ExecuteAsync();
        }

        /// <summary>
        /// Connectivity is read before the dialog appears; the result is then used only to block
        /// the two upload choices.
        /// </summary>
        private async Task MoreOptionsSelected()
        {
            var isConnected = await platformService.IsConnectedToNetwork();
            var desiredUserAction = await PresentDialogWithMoreOptions();
            // Edit reopens the group editor and ends here without touching session data or
            // syncing.
            if (desiredUserAction.Response == DialogResponse.Edit)
            {
                await EditYardCheck();
                return;
            }

            if (desiredUserAction.Response == DialogResponse.UploadWithout || desiredUserAction.Response == DialogResponse.UploadWith)
            {
                if (!isConnected)
                {
                    await ShowInternetRequiredError();
                    return;
                }
            }

            if (desiredUserAction.Response == DialogResponse.Cancel)
            {
                return;
            }

            // Runs for every remaining choice before any upload or report, so the group id is
            // stored before the sync or report page is opened.
            await HandleSessionData();

            // Upload-with-report and the locked group's send option both go to the report page;
            // the remaining choice is upload-only.
            if (desiredUserAction.Response == DialogResponse.UploadWith || desiredUserAction.Response == DialogResponse.SendImmediateActions)
            {
                await SendYardCheckReport();
            }
            else
            {
                // Upload-only stops with a message when nothing is waiting to be uploaded, so the
                // sync page is not opened needlessly.
                if (!await upSyncService.CheckForUnsyncDataAsync())
                {
                    await dialogManager.ShowMessageAsync(string.Empty, ResourceLoader.GetString("NoDataToUpload"));
                    return;
                }

                // After the sync page closes, the fleet is pulled down again so the list reflects
                // server data.
                await navigationService.Navigate<SyncPageViewModel, bool>(true);
                await DownSyncFleet();
            }
        }

        /// <summary>
        /// Stores the group id in the session only when it is negative and the group is not fully
        /// locked; UpdateInspectionGroupIdIfSyncHasOccured reads this key on the next list build
        /// and reloads the group by that id.
        /// </summary>
        private async Task HandleSessionData()
        {
            if (selectedInspectionGroup.Id < 0 && !IsLockedInspectionGroup)
            {
                await sessionService.Set("UNTRACKED_INSPECTION_GROUP_SYNC_UPDATED_ID", selectedInspectionGroup.Id);
            }
        }

        /// <summary>
        /// Failures are sent to analytics and swallowed, so the list still builds from local data;
        /// the finally block always detaches the progress handler, hides the sync indicator and
        /// clears the down-sync flag.
        /// </summary>
        private async Task DownSyncFleet()
        {
            try
            {
                downSyncService.LoadingTextUpdated += OnDownSyncLoadingTextUpdated;
                dialogManager.HideBusyIndicator();
                dialogManager.ShowSyncBusyIndicator("", "", ResourceLoader.GetString("Loading"));
                await downSyncService.SyncFleet(currentFleet.Id);
            }
            catch (Exception ex)
            {
                analyticsService.TrackError(ex);
            }
            finally
            {
                downSyncService.LoadingTextUpdated -= OnDownSyncLoadingTextUpdated;
                dialogManager.HideSyncBusyIndicator();
                shouldDownSyncFleet = false;
            }
        }

        /// <summary>
        /// Shows each progress text from the down-sync service beneath the cached syncing heading.
        /// </summary>
        private void OnDownSyncLoadingTextUpdated(object sender, string e)
        {
            dialogManager.SetSyncBusyIndicatorContent(syncingText, e, "");
        }

        /// <summary>
        /// Flags the down-sync before navigating, so when this page reappears after the report the
        /// fleet is refreshed first.
        /// </summary>
        private async Task SendYardCheckReport()
        {
            shouldDownSyncFleet = true;
            await navigationService.Navigate<YardCheckReportCreationViewModel, YardCheckReportCreationArgs>(GenerateYardCheckReportNavigationParameter());
        }

        /// <summary>
        /// Looks only at real vehicle rows that carry an inspection; a single row with one or more
        /// immediate actions makes the result true.
        /// </summary>
        private bool AnyVehicleHasCriticalCondition()
        {
            return AllVehiclesAndInspectionsAsVehicles.Any(x => x?.Inspection != null && x.ImmediateActionCount > 0);
        }

        /// <summary>
        /// The lock state and immediate-action flag are computed at call time from the currently
        /// loaded inspections and rows.
        /// </summary>
        private YardCheckReportCreationArgs GenerateYardCheckReportNavigationParameter()
        {
            return new YardCheckReportCreationArgs()
            {
                DepotId = selectedDepotId,
                FleetId = selectedFleetId,
                UntrackedVehicleInspectionGroupId = selectedInspectionGroup.Id,
                IsLockedSurvey = IsLockedInspectionGroup,
                HasImmediateActions = AnyVehicleHasCriticalCondition()
            };
        }

        /// <summary>
        /// Title, button set and labels all branch on the same lock state, so a locked group only
        /// offers sending immediate actions or cancelling.
        /// </summary>
        private async Task<DialogResult> PresentDialogWithMoreOptions()
        {
            return await dialogManager.ShowMessageAsync(
                message: null,
                title: GetMoreOptionsDialogTitle(),
                button: GetMoreOptionsMessageDialogButton(),
                buttonLabels: GetMoreOptionsDialogButtonLabels());
        }

        private string GetMoreOptionsDialogTitle()
        {
            if (IsLockedInspectionGroup)
            {
                return ResourceLoader.GetString("SendImmediateActionsReportViaEmail");
            }

            return ResourceLoader.GetString("SendImmediateActions");
        }

        /// <summary>
        /// A locked group gets two labelled responses; an unlocked group gets four, including
        /// upload-only, upload with report and edit.
        /// </summary>
        private Dictionary<Belvabex.Common.App.Core.Utilities.DialogResponse, string> GetMoreOptionsDialogButtonLabels()
        {
            if (IsLockedInspectionGroup)
            {
                return GetLockedSurveyButtons();
            }
            else
            {
                return GetUnlockedSurveyButtons();
            }
        }

        private Dictionary<Belvabex.Common.App.Core.Utilities.DialogResponse, string> GetLockedSurveyButtons()
        {
            return new Dictionary<DialogResponse, string>
                        {
                            { DialogResponse.SendImmediateActions, ResourceLoader.GetString("SendImmediateActionsShort") },
                            { DialogResponse.Cancel, ResourceLoader.GetString("Cancel") }
                        };
        }

        private Dictionary<Belvabex.Common.App.Core.Utilities.DialogResponse, string> GetUnlockedSurveyButtons()
        {
            return new Dictionary<DialogResponse, string>
                        {
                            { DialogResponse.UploadWithout, ResourceLoader.GetString("UploadOnly") },
                            { DialogResponse.UploadWith, ResourceLoader.GetString("UploadAndSendReport") },
                            { DialogResponse.Edit, ResourceLoader.GetString("Edit") },
                            { DialogResponse.Cancel, ResourceLoader.GetString("Cancel") }
                        };
        }

        /// <summary>
        /// The button style must match the labels dictionary picked for the same lock state.
        /// </summary>
        private Belvabex.Common.App.Core.Utilities.DialogButton GetMoreOptionsMessageDialogButton()
        {
            if (IsLockedInspectionGroup)
            {
                return Belvabex.Common.App.Core.Utilities.DialogButton.SendImmediateActionCancel;
            }
            else
            {
                return Belvabex.Common.App.Core.Utilities.DialogButton.UploadWithorWithoutStatus;
            }
        }

        /// <summary>
        /// The editor returns the saved group, or null when dismissed, in which case the current
        /// group is kept.
        /// </summary>
        private async Task EditYardCheck()
        {
            var result = await navigationService.Navigate<AddYardCheckPageViewModel, AddYardCheckArgs, UntrackedVehicleInspectionGroup>(new AddYardCheckArgs()
            {
                DepotId = selectedDepotId,
                UntrackedVehicleInspectionGroup = selectedInspectionGroup
            });

            if (result != null)
            {
                selectedInspectionGroup = result;
            }
        }

        /// <summary>
        /// Order matters: the group id is refreshed from the session first, the copy option then
        /// queries that group, and only then is the search run and awaited.
        /// </summary>
        private async Task BuildVehicleList()
        {
            await UpdateInspectionGroupIdIfSyncHasOccured();
            await BuildCopyLastInspectedVehiclePlaceholder();
            await SearchDebouncer.Debounce(PerformVehicleSearch);
        }

        private async Task UpdateInspectionGroupIdIfSyncHasOccured()
        {
            // The key is removed after reading so the group is only reloaded once per stored id.
            if (sessionService.ContainsKey<int>("UNTRACKED_INSPECTION_GROUP_SYNC_UPDATED_ID"))
            {
                var updatedId = await sessionService.Get<int>("UNTRACKED_INSPECTION_GROUP_SYNC_UPDATED_ID");
                selectedInspectionGroup = await untrackedInspectionService.GetInspectionGroupById(updatedId);
                await sessionService.Remove("UNTRACKED_INSPECTION_GROUP_SYNC_UPDATED_ID");
            }
        }

        /// <summary>
        /// Raises the tap event first, then branches: the register and copy rows both check for an
        /// existing matching vehicle before registering, and a vehicle row opens its inspection
        /// only when it has a maintenance policy.
        /// </summary>
        private async Task NavigateToVehicleInspection(IListItem selectedVehicle)
        {
            OnVehicleCellTapped?.Invoke(this, EventArgs.Empty);

            if (selectedVehicle is RegisterVehicleViewModel)
            {
                if (await CanVehicleBeRegistered())
                {
                    await NavigateToRegisterNewVehicle();
                }
                return;
            }

            if (selectedVehicle is CopyVehicleViewModel)
            {
                if (await CanVehicleBeRegistered())
                {
                    await NavigateToRegisterPreviouslyInspectedVehicle();
                }
                return;
            }

            if (selectedVehicle is YardCheckVehicleViewModel viewModel)
            {
                if (viewModel.Vehicle.HasMaintenancePolicy)
                {
                    await NavigateToYardCheckInspectionForVehicle(viewModel.Vehicle);
                }
                else
                {
                    await NavigateToEditVehicle(viewModel.Vehicle);
                }
            }
        }


        /// <summary>
        /// Compares the search text with every listed vehicle number ignoring case. In a fleet
        /// where vehicles travel, any match blocks registration; otherwise only a match in the
        /// selected depot does. Example: searching "ab12" with "AB12" listed in another depot of a
        /// non-travel fleet still allows registration.
        /// </summary>
        private async Task<bool> CanVehicleBeRegistered()
        {
            var canRegister = true;
            var vehicles = AllVehiclesAndInspectionsAsVehicles.Where(vehicle => vehicle.Vehicle.Number.Equals(VehiclesSearchText, NetStd.OrdinalIgnoreCase));

            if (vehicles.Any())
            {
                YardCheckVehicleViewModel vehicleInDepot = vehicles.FirstOrDefault(v => v.Vehicle.DepotId.Equals(selectedDepotId));

                var isVehicleTravelF = currentFleet.IsVehicleTravel;
                if (isVehicleTravelF)
                {
                    // The first match is offered even if it belongs to another depot, since
                    // travelling vehicles are shared across depots.
                    await PresentVehicleAlreadyRegisteredMessage(vehicles.First().Vehicle);
                    canRegister = false;
                }
                else if (vehicleInDepot is YardCheckVehicleViewModel)
                {
                    await PresentVehicleAlreadyRegisteredMessage(vehicleInDepot.Vehicle);
                    canRegister = false;
                }
            }

            return canRegister;
        }

        /// <summary>
        /// Yes opens the existing vehicle's inspection instead of registering a duplicate; any
        /// other answer raises the cancellation event for the view.
        /// </summary>
        private async Task PresentVehicleAlreadyRegisteredMessage(Vehicle vehicle)
        {
            DialogResult result = await VehicleAlreadyRegisteredMessage();
            if (result.Response == DialogResponse.Yes)
            {
                await NavigateToYardCheckInspectionForVehicle(vehicle);
            }
            else
            {
                OnRegistrationCancelledTapped?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Reloads the group's inspected vehicles, newest inspection first, and lets the user pick
        /// one to copy; a picked item without an id falls back to 0, which registers a plain depot
        /// vehicle instead.
        /// </summary>
        private async Task NavigateToRegisterPreviouslyInspectedVehicle()
        {
            var allVehicles = await FilterVehiclesWithInspections(CancellationToken.None);
            var inspectionsToCopy = GetInspectionsToCopy(allVehicles);

            var args = BaseSelectionArgs.Create(
                availableItems: inspectionsToCopy.Select(v => selectableObjectFactory.Build(v)),
                currentSelection: null,
                title: ResourceLoader.GetString("Vehicles"));

            var selectVehicleResult = await navigationService.Navigate<SingleSelectionViewModel, BaseSelectionArgs, BaseSelectionResult>(args);

            await Task.Delay(300); // Navigation BUG: https://github.com/MvvmCross/MvvmCross/issues/3972

            if (selectVehicleResult?.SelectedItem is Belvabex.Common.App.Core.ViewModels.Selection.Models.ISelectable selectedItem)
            {
                await NavigateToRegisterNewVehicle(selectedItem.Id ?? 0);
            }

        }

        /// <summary>
        /// Keeps only real vehicle rows that have an inspection and orders them by last update,
        /// most recent first.
        /// </summary>
        protected IOrderedEnumerable<YardCheckVehicleViewModel> GetInspectionsToCopy(IEnumerable<IListItem> allYardCheckVehicles)
        {
            return allYardCheckVehicles
                .OfType<YardCheckVehicleViewModel>()
                .Where(x => x.Inspection is UntrackedInspection)
                .OrderByDescending(t => t.Inspection.LastUpdatedDateTime);
        }

        /// <summary>
        /// A vehicle id of 0 means a new depot registration; any other id means copying that
        /// vehicle, and the copy flag argument is set from the same test. The typed search text and
        /// the group id are passed along for prefilling.
        /// </summary>
        private async Task NavigateToRegisterNewVehicle(int vehicleId = 0)
        {
            RegisterVehicleArgs navigationArgs = new RegisterVehicleArgs(vehicleId == 0 ? RegistrationType.ForDepot : RegistrationType.Copy, 0, selectedDepotId, vehicleId, VehiclesSearchText, (vehicleId != 0), selectedInspectionGroup.Id);
            await navigationService.Navigate<AddVehicleRegistrationPageViewModel, RegisterVehicleArgs, Vehicle>(navigationArgs)
                .ContinueWith(async vehicleResult =>
                {
                    await NavigateToYardCheckInspectionFromRegisterVehicle(vehicleResult.Result);
                }, TaskContinuationOptions.ExecuteSynchronously);
        }

        /// <summary>
        /// Asks whether to apply a policy before checking edit permission, so a user without
        /// permission still sees the prompt and then the no-permission dialog.
        /// </summary>
        private async Task NavigateToEditVehicle(Vehicle vehicle)
        {
            var dialogButtonLabels = new Dictionary<DialogResponse, string>
            {
                { DialogResponse.Ok, ResourceLoader.GetString("ApplyPolicy") },
                { DialogResponse.Cancel, ResourceLoader.GetString("Cancel") }
            };
            var result = await dialogManager.ShowMessageAsync(ResourceLoader.GetString("VehicleCannotBeInspectedWithoutAPolicy"), ResourceLoader.GetString("VehicleNeedsPolicy"), DialogButton.OkCancel, buttonLabels: dialogButtonLabels);

            if (result.Response != DialogResponse.Ok)
            {
                return;
            }

            if (!canEditVehicle)
            {
                await DisplayNoPermissionDialog();
                return;
            }

            // Unlike new registrations, the edit path passes the fleet id and the vehicle's own
            // number instead of the search text.
            var navigationArgs = new RegisterVehicleArgs(RegistrationType.ForEdit, selectedFleetId, selectedDepotId, vehicle.Id, vehicle.Number, false);
            await navigationService.Navigate<EditVehicleRegistrationPageViewModel, RegisterVehicleArgs, Vehicle>(navigationArgs)
                .ContinueWith(async vehicleResult =>
                {
                    await NavigateToYardCheckInspectionFromRegisterVehicle(vehicleResult.Result);
                }, TaskContinuationOptions.ExecuteSynchronously);
        }

        /// <summary>
        /// A null vehicle means the registration page returned nothing, so no inspection is opened.
        /// </summary>
        private async Task NavigateToYardCheckInspectionFromRegisterVehicle(Vehicle vehicle)
        {
            if (vehicle == null)
            {
                return;
            }

            // Windows navigates directly while iOS marshals the navigation onto the main thread;
            // any other platform throws PlatformNotSupportedException.
            switch (ApplicationHelper.SelectedPlatform)
            {
                case ApplicationHelper.ApplicationPlatform.Windows:
                    await NavigateToYardCheckInspectionForVehicle(vehicle);
                    break;
                case ApplicationHelper.ApplicationPlatform.iOS:
                    InvokeOnMainThread(async () =>
                    {
                        await NavigateToYardCheckInspectionForVehicle(vehicle);
                    });
                    break;
                default:
                    throw new PlatformNotSupportedException();
            }
        }

        private async Task NavigateToYardCheckInspectionForVehicle(Vehicle vehicle)
        {
            // Clearing the text also schedules a new debounced search through the property setter,
            // so the inspected list is restored when the user returns.
            VehiclesSearchText = string.Empty;
            analyticsService.SetLastSelectedVehicle(vehicle);
            var results = new YardCheckInspectionArgs()
            {
                Vehicle = vehicle,
                InspectionGroup = selectedInspectionGroup
            };

            // A non-empty group whose inspections are all locked opens the read-only inspection
            // page; otherwise the editable page is used. This relies on inspections having been
            // loaded by an earlier search.
            var yardCheckResult = inspections.Count != 0 && inspections.All(i => i.IsLocked)
                ? await navigationService.Navigate<ReadOnlyYardCheckInspectionViewModel, YardCheckInspectionArgs, YardCheckInspectionResult>(results)
                : await navigationService.Navigate<YardCheckInspectionViewModel, YardCheckInspectionArgs, YardCheckInspectionResult>(results);

            // The search box is refocused only when the inspection page reports a newly completed
            // inspection, ready for the next vehicle number.
            IsSearchFocused = yardCheckResult?.IsNewInspectionCompleted ?? false;
        }

        /// <summary>
        /// Combines the vehicle's policy standards and defaults with the damage list loaded in
        /// Initialize, so it needs Initialize to have finished.
        /// </summary>
        private async Task<VehicleConditionLookups> CreateVehicleConditionLookup(Vehicle vehicle)
        {
            IEnumerable<IVehicleStandard> standards = await maintenancePolicyService.GetStandardsByVehicle(vehicle);
            IVehicleDefaults defaults = await maintenancePolicyService.GetDefaultsByVehicle(vehicle);

            return new VehicleConditionLookups(standards, defaults, Damages);
        }

        /// <summary>
        /// An inspection without details is reloaded in full and gets real condition lookups;
        /// otherwise the row gets empty lookups. The role permission is checked once per vehicle,
        /// and the row is initialised before it is returned.
        /// </summary>
        private async Task<YardCheckVehicleViewModel> BuildVehicleWithInspection(Vehicle vehicle, UntrackedInspection vehicleInspection)
        {
            VehicleConditionLookups vehicleConditionLookups = new VehicleConditionLookups();
            if (vehicleInspection != null && vehicleInspection.Details == null)
            {
                vehicleInspection = await untrackedInspectionService.GetInspectionAsync(vehicleInspection.Id);
                vehicleConditionLookups = await CreateVehicleConditionLookup(vehicle);
            }

            var roleFeatureEnabled = await accountService.CanAccessRoleFeature("FleetAudit.YardCheck.PerformanceTracking.View");

            var vm = new YardCheckVehicleViewModel(dialogManager, ResourceLoader, analyticsService, vehicleService, vehicle, vehicleInspection, selectedInspectionGroup.Id, RemoveDeletedVehicleFromList, vehicleConditionLookups, masterService, DependencyManager.Resolve<IPerformanceTrackingService>(), roleFeatureEnabled);

            await vm.Initialize();
            return vm;
        }

        /// <summary>
        /// Index 1 places the copy option right after the register option, which the caller inserts
        /// at index 0 first.
        /// </summary>
        private void AddCopyLastInspectedVehicleOption(List<IListItem> filteredVehicles)
        {
            if (copyLastInspectedVehiclePlaceholder != null)
            {
                filteredVehicles.Insert(1, copyLastInspectedVehiclePlaceholder);
            }
        }

        private void ShouldShowInspectedSectionHeader(bool shouldShow)
        {
            HideInspectedHeader = !shouldShow;
        }

        /// <summary>
        /// Counts real rows with an inspection; during a text search this includes matched vehicles
        /// that are already inspected in the group.
        /// </summary>
        private int CountOfVehiclesWithInspection()
        {
            return AllVehiclesAndInspectionsAsVehicles
                .Count(vehicle => vehicle.Inspection is UntrackedInspection);
        }

        /// <summary>
        /// Performs the vehicle search and builds up the vehicle list
        /// </summary>
        protected async Task PerformVehicleSearch(CancellationToken cancellationToken)
        {
            // Both lists are emptied and the header hidden before loading, so a failed or
            // cancelled search leaves an empty list rather than stale rows.
            ShouldShowInspectedSectionHeader(false);
            Vehicles.Clear();
            this.allVehicles.Clear();

            // An empty search shows the group's inspected vehicles; any text searches the fleet by
            // number.
            var allVehicles = string.IsNullOrEmpty(VehiclesSearchText)
                ? await FilterVehiclesWithInspections(cancellationToken)
                : await FilterVehiclesByTextWithCancellation(cancellationToken);

            // Checked before adding so a run superseded by newer input does not add its results
            // next to the newer run's.
            cancellationToken.ThrowIfCancellationRequested();
            this.allVehicles.AddRange(allVehicles);

            var filteredVehicles = AllVehiclesAndInspectionsAsVehicles.Cast<IListItem>().ToList();

            // The register and copy options appear only while searching, in an unlocked group,
            // when the user is allowed to add vehicles.
            if (!IsLockedInspectionGroup && canRegisterNewVehicle && !string.IsNullOrEmpty(VehiclesSearchText))
            {
                filteredVehicles.Insert(0, GetRegisterNewVehicleOption(VehiclesSearchText));
                AddCopyLastInspectedVehicleOption(filteredVehicles);
            }

            cancellationToken.ThrowIfCancellationRequested();
            Vehicles.AddRange(filteredVehicles);
            // The inspected-section header is visible only when listing the group without search
            // text.
            ShouldShowInspectedSectionHeader(string.IsNullOrEmpty(VehiclesSearchText));
            RaisePropertyChanged(nameof(InspectedVehiclesSectionHeaderText));
        }

        private async Task<IEnumerable<IListItem>> FilterVehiclesWithInspections(CancellationToken token)
        {
            // Replaces the shared inspections list; later text searches and lock checks depend on
            // this refresh.
            inspections = await untrackedInspectionService.GetInspectionsByGroup(selectedInspectionGroup);
            token.ThrowIfCancellationRequested();
            var vehicleList = await vehicleService.GetVehiclesWithIds(selectedFleetId, inspections.Select(i => i.IndividualVehicleId).ToArray());
            token.ThrowIfCancellationRequested();
            // Builds one row task per vehicle matched by its inspection's vehicle id; the tasks
            // run concurrently and are awaited together below.
            var allWithAnyInspection = vehicleList.Select(vehicle =>
            {
                var vehicleInspection = inspections.FirstOrDefault(inspection => inspection.IndividualVehicleId == vehicle.Id);
                var shouldDisplayPreviousInspections = !IsLockedInspectionGroup || IsLockedInspectionGroup;
                return shouldDisplayPreviousInspections ? BuildVehicleWithInspection(vehicle, vehicleInspection) : Task.FromResult((YardCheckVehicleViewModel)null);
            });
            token.ThrowIfCancellationRequested();
            var allVehicles = await Task.WhenAll(allWithAnyInspection);
            token.ThrowIfCancellationRequested();
            // Null results are dropped, so only built rows reach the list.
            return allVehicles.Where(r => r is YardCheckVehicleViewModel);
        }

        /// <summary>
        /// Looks up vehicles in the fleet, depot and travelling vehicles matching the search text,
        /// pairing each with its inspection from the previously loaded list.
        /// </summary>
        private async Task<IEnumerable<IListItem>> FilterVehiclesByTextWithCancellation(CancellationToken token)
        {
            var vehiclesForDepot = (await vehicleService.GetVehiclesByFleetWithVehiclesTravelAndNumber(selectedFleetId, selectedDepotId, VehiclesSearchText)).ToList();
            token.ThrowIfCancellationRequested();
            var allVehicles = await Task.WhenAll(vehiclesForDepot.Select(vehicle =>
            {
                token.ThrowIfCancellationRequested();
                var vehicleInspection = inspections.FirstOrDefault(inspection => inspection.IndividualVehicleId == vehicle.Id);
                // An unlocked group shows every match; a locked group shows only matches that
                // already have an inspection. Example: in a locked group, a matched vehicle with
                // no inspection yields null and is filtered out below.
                var shouldDisplayPreviousInspections = !IsLockedInspectionGroup || (IsLockedInspectionGroup && vehicleInspection is UntrackedInspection);
                return shouldDisplayPreviousInspections ? BuildVehicleWithInspection(vehicle, vehicleInspection) : Task.FromResult((YardCheckVehicleViewModel)null);
            }));
            token.ThrowIfCancellationRequested();

            // Removes the null placeholders left for vehicles hidden in a locked group.
            return allVehicles.Where(r => r is YardCheckVehicleViewModel);
        }
    }
}
