/*
 * Shows the vehicles of one depot for untracked inspections, each paired with its latest
 * inspection, condition counts and a small layout drawing. Prepare stores the fleet, depot and
 * optional vehicle id, and Initialize then loads the lookup data, builds every entry into
 * allVehicles and copies the visible subset into Vehicles. FilterVehicles is the one path that
 * rebuilds Vehicles from allVehicles, using the search text and searchFilterOptions. When the
 * summary page closes, only that vehicle's entry is rebuilt. Registering a vehicle and the two
 * upload actions start from the more-options dialog, and GoBack reports whether any vehicle was
 * registered.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Belvabex.Common.App.Core;
using Belvabex.Common.App.Core.Dialogs;
using Belvabex.Common.App.Core.Models;
using Belvabex.Common.App.Core.Utilities;
using Belvabex.Common.App.Core.ViewModels;
using Belvabex.Common.App.Core.ViewModels.Interfaces;
using Belvabex.Common.App.Core.ViewModels.NavigationArgs;
using Belvabex.Common.App.Core.ViewModels.Selection;
using Belvabex.ToolboxTouch.App.Core.ModelExtensionMethods;
using Belvabex.ToolboxTouch.App.Core.ViewModels.NavigationArgs.UntrackedInspection;
using Belvabex.ToolboxTouch.App.Core.ViewModels.Report;
using Belvabex.ToolboxTouch.Domain.Enums;
using Belvabex.ToolboxTouch.Domain.Helpers;
using Belvabex.ToolboxTouch.Domain.Interfaces.Platform;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Model;
using Belvabex.ToolboxTouch.Domain.Model.Interfaces;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels.UntrackedInspections
{
    public class UntrackedInspectionVehiclesViewModel : BaseVehiclesViewModel, IMvxViewModel<UntrackedInspectionVehiclesArgs, UntrackedInspectionVehiclesResult>
    {
        private const int ANDROID_MAX_VEHICLES_IN_LIST = 20;
        private const int IOS_MAX_VEHICLES_IN_LIST = 50;

        private readonly IUntrackedInspectionService untrackedInspectionService;
        private readonly IMaintenancePolicyService maintenancePolicyService;
        private readonly IMasterService masterService;
        private readonly IPlatformService platformService;
        private readonly IAccountService accountService;
        private readonly IMvxMessenger mvxMessenger;
        private readonly IUpSyncService upSyncService;
        private readonly IRoleFeaturePermissionService roleFeaturePermissionService;
        private readonly int maxVehiclesInList;
        private readonly bool isAndroidPlatform;

        private Depot selectedDepot;
        private List<VehicleLayoutMountingPosition> mountingPositions;
        private List<VehicleLayoutAxle> vehicleLayoutAxles;
        private string vehiclesSearchText;
        private bool hasVehiclesMoreThanLimit;
        private UntrackedInspectionVehicleSearchFilterArgs searchFilterOptions;
        private byte? preferredMountingPositionDesc;
        private int? selectedVehicleIdFromDepotPage;
        private bool isAnyNewVehicleCreated;

        public UntrackedInspectionVehiclesViewModel(
            IMvxNavigationService navigationService,
            IResourceLoader resourceLoader,
            IVehicleService vehicleService,
            IFleetService fleetService,
            IDialogManager dialogManager,
            IAnalyticsService analyticsService,
            ISelectableObjectFactory selectableObjectFactory,
            IUntrackedInspectionService untrackedInspectionService,
            IMaintenancePolicyService maintenancePolicyService,
            IMasterService masterService,
            IAccountService accountService,
            IPlatformService platformService,
            IMvxMessenger mvxMessenger,
            IUpSyncService upSyncService,
            IRoleFeaturePermissionService roleFeaturePermissionService)
            : base(
                  navigationService,
                  resourceLoader,
                  vehicleService,
                  fleetService,
                  dialogManager,
                  analyticsService,
                  selectableObjectFactory,
                  roleFeaturePermissionService)
        {
            this.untrackedInspectionService = untrackedInspectionService;
            this.maintenancePolicyService = maintenancePolicyService;
            this.masterService = masterService;
            this.accountService = accountService;
            this.platformService = platformService;
            this.mvxMessenger = mvxMessenger;
            this.upSyncService = upSyncService;
            this.roleFeaturePermissionService = roleFeaturePermissionService;

            MoreOptionsCommand = new MvxAsyncCommand(MoreOptionsSelected);
            SearchFilterCommand = new MvxAsyncCommand(NavigateToSearchFilterPage);
            VehicleSelectedCommand = new MvxAsyncCommand<IListItem>(NavigateToUntrackedInspectionVehicleSummary);
            // These default options stay in use until the filter page returns new ones; ordering
            // reads IsSortBySeverity and VehicleLastSeenDays from them.
            searchFilterOptions = new UntrackedInspectionVehicleSearchFilterArgs(true, false, 0);

            isAndroidPlatform = ApplicationHelper.SelectedPlatform == ApplicationHelper.ApplicationPlatform.Android;
            // Any platform other than Android gets the 50 limit, not only iOS.
            maxVehiclesInList = isAndroidPlatform ? ANDROID_MAX_VEHICLES_IN_LIST : IOS_MAX_VEHICLES_IN_LIST;
        }

        public bool IsAllowLandscapeMode { get; protected set; }
        public List<Damage> Damages { get; private set; }

        public IMvxAsyncCommand MoreOptionsCommand { get; }
        public IMvxAsyncCommand SearchFilterCommand { get; }
        public string VehiclesSearchPlaceholder => ResourceLoader.GetString("SearchVehicle");
        public string SearchMessage => ResourceLoader.GetString("SearchMsgMaxVehiclesDisplayed");

        /// <summary>
        /// Every assignment rebuilds Vehicles, even when the value is unchanged, because
        /// FilterVehicles runs whatever SetProperty reports.
        /// </summary>
        public string VehiclesSearchText
        {
            get { return vehiclesSearchText; }
            set
            {
                SetProperty(ref vehiclesSearchText, value);
                FilterVehicles(value);
            }
        }

        public bool HasVehiclesMoreThanLimit
        {
            get { return hasVehiclesMoreThanLimit; }
            set { SetProperty(ref hasVehiclesMoreThanLimit, value); }
        }

        public string BackArrowIcon => "\uF060";
        public string EllipsisIcon => "\uF141";
        public string FilterIcon => "\uF0B0";

        /// <summary>
        /// MvvmCross calls Prepare before Initialize, so these ids are in place when Initialize
        /// loads the depot data.
        /// </summary>
        public void Prepare(UntrackedInspectionVehiclesArgs parameter)
        {
            selectedFleetId = parameter.FleetId;
            selectedDepotId = parameter.DepotId;
            selectedVehicleIdFromDepotPage = parameter.SelectedVehicleIdFromDepotPage;
            IsAllowLandscapeMode = parameter.IsAllowLandscapeMode;
        }

        /// <summary>
        /// The order of loads matters: Damages, mountingPositions, vehicleLayoutAxles and
        /// preferredMountingPositionDesc must be set before BuildVehicleList, because each entry's
        /// condition lookup and layout drawing read them.
        /// </summary>
        public override async Task Initialize()
        {
            await base.Initialize();

            if (isAndroidPlatform)
            {
                // Do not reove this extra padding. This is to show the loading indicator at the center of the list, by the time all elements are registered.
                await Task.Delay(200);
            }

            IsLoading = true;
            Damages = await masterService.GetDamagesAsync();
            selectedDepot = await fleetService.GetDepotAsync(selectedDepotId);
            Title = selectedDepot.DisplayName;
            mountingPositions = await masterService.GetVehicleLayoutMountingPositionsByDepotAsync(selectedDepotId);
            vehicleLayoutAxles = await masterService.GetVehicleLayoutAxlesByDepotAsync(selectedDepotId);
            var userCountry = await accountService.GetUserCountryAsync();
            // A user with no country leaves the preference null, and the layouts are drawn without
            // one.
            preferredMountingPositionDesc = userCountry?.PreferredMountingPositionDesc;
            await BuildVehicleList();
            currentFleet = await fleetService.GetFleetByIdAsync(selectedFleetId);
            canRegisterNewVehicle = await roleFeaturePermissionService.CanAddVehicle(currentFleet);
            IsLoading = false;
            // This runs after loading is cleared, so a vehicle picked on the depot page opens its
            // summary straight away; an id that is not in this depot's list opens nothing.
            await CheckAnyNavigationRequestFromDepotPage();
        }

        /// <summary>
        /// The flag is true once any registration in this page's lifetime returned a vehicle, even
        /// one saved to another depot.
        /// </summary>
        protected override async Task GoBack()
        {
            var result = new UntrackedInspectionVehiclesResult
            {
                IsNewVehicleCreated = isAnyNewVehicleCreated
            };

            await navigationService.Close(this, result);
        }

        /// <summary>
        /// Only UntrackedInspectionVehicleViewModel items open a summary; any other list item is
        /// ignored.
        /// </summary>
        private async Task NavigateToUntrackedInspectionVehicleSummary(IListItem selectedVehicle)
        {
            if (selectedVehicle is UntrackedInspectionVehicleViewModel vehicle)
            {
                await NavigateToUntrackedInspectionVehicleSummary(vehicle.Vehicle);
            }
        }

        private async Task NavigateToUntrackedInspectionVehicleSummary(UntrackedInspectionVehicleListItem selectedVehicle)
        {
            var parameters = new UntrackedInspectionVehicleSummaryArgs(selectedVehicle.Id, selectedVehicle.IsTirematicsEquipped);
            // The summary page returns a vehicle id, and that id is the one rebuilt below.
            var selectedVehicleId = await navigationService.Navigate<UntrackedInspectionVehicleSummaryViewModel, UntrackedInspectionVehicleSummaryArgs, int>(parameters);

            // Vehicles from another depot are not rebuilt, so they never join this list. A new
            // vehicle with no depot carries 0 here and matches only when selectedDepotId is 0.
            if (selectedVehicle.DepotId == selectedDepotId)
            {
                IsLoading = true;
                await RebuildInspectedVehicle(selectedVehicleId);
                IsLoading = false;
            }
        }

        /// <summary>
        /// This searches allVehicles rather than Vehicles, so the requested vehicle is found even
        /// when the current filter hides it.
        /// </summary>
        private async Task CheckAnyNavigationRequestFromDepotPage()
        {
            if (selectedVehicleIdFromDepotPage.HasValue)
            {
                var vehicle = allVehicles
                    .Cast<UntrackedInspectionVehicleViewModel>()
                    .FirstOrDefault(v => v.Vehicle.Id == selectedVehicleIdFromDepotPage.Value);

                if (vehicle != null)
                {
                    await NavigateToUntrackedInspectionVehicleSummary((IListItem)vehicle);
                }
            }
        }

        private async Task NavigateToSearchFilterPage()
        {
            // The filter page receives the current options and its result replaces them. The list
            // is then refiltered with the search text that is still typed.
            searchFilterOptions = await navigationService.Navigate<UntrackedInspectionVehicleSearchFilterViewModel, UntrackedInspectionVehicleSearchFilterArgs, UntrackedInspectionVehicleSearchFilterArgs>(searchFilterOptions);

            IsLoading = true;
            FilterVehicles(VehiclesSearchText);
            IsLoading = false;
        }

        private async Task MoreOptionsSelected()
        {
            var dialogResult = await PresentDialogWithMoreOptions();
            // Cancel just returns. Any response without a case throws NotSupportedException.
            switch (dialogResult.Response)
            {
                case DialogResponse.CreateNew:
                    await HandleRegisterNewVehicleOptionSelection();
                    break;
                case DialogResponse.UploadWithout:
                    await HandleUploadOnlyOptionSelection();
                    break;
                case DialogResponse.UploadWith:
                    await HandleUploadAndSendReportOptionSelection();
                    break;
                case DialogResponse.Cancel:
                    return;
                default:
                    throw new NotSupportedException();
            }
        }

        private async Task<DialogResult> PresentDialogWithMoreOptions()
        {
            return await dialogManager.ShowMessageAsync(null, ResourceLoader.GetString("ChooseYourAction"), DialogButton.UntrackedInspectionVehiclesMoreOptions, GetMoreOptionsDialogButtonLabels());
        }

        /// <summary>
        /// Each of the four responses handled by MoreOptionsSelected gets a localized label here.
        /// </summary>
        private Dictionary<DialogResponse, string> GetMoreOptionsDialogButtonLabels()
        {
            return new Dictionary<DialogResponse, string>
            {
                { DialogResponse.CreateNew, ResourceLoader.GetString("RegisterNewVehicle") },
                { DialogResponse.UploadWithout, ResourceLoader.GetString("UploadOnly") },
                { DialogResponse.UploadWith, ResourceLoader.GetString("UploadandSendImmediateActions") },
                { DialogResponse.Cancel, ResourceLoader.GetString("Cancel") }
            };
        }

        /// <summary>
        /// Two checks come before the sync page opens. With no network an error dialog is shown,
        /// and when nothing is waiting to sync a message is shown instead. The sync page gets a
        /// null parameter and its result is ignored.
        /// </summary>
        private async Task HandleUploadOnlyOptionSelection()
        {
            var isConnected = await platformService.IsConnectedToNetwork();
            if (isConnected == false)
            {
                await ShowInternetRequiredError();
                return;
            }

            var hasData = await upSyncService.CheckForUnsyncDataAsync();
            if (hasData == false)
            {
                await dialogManager.ShowMessageAsync(string.Empty, ResourceLoader.GetString("NoDataToUpload"));
                return;
            }

            await navigationService.Navigate<SyncPageViewModel, TireMaintenanceEmail_Param, bool>(null);
        }

        private async Task HandleRegisterNewVehicleOptionSelection()
        {
            // canRegisterNewVehicle is set near the end of Initialize from the current fleet's
            // role permissions.
            if (!canRegisterNewVehicle)
            {
                await DisplayNoPermissionDialog();
                return;
            }

            // The current search text goes to the registration page with the selected depot.
            var registrationParameters = new RegisterVehicleArgs(RegistrationType.ForDepot, 0, selectedDepotId, 0, VehiclesSearchText, false, null);

            var newVehicle = await navigationService.Navigate<AddVehicleRegistrationPageViewModel, RegisterVehicleArgs, Vehicle>(registrationParameters);

            // A null result means no vehicle was created, and the list stays as it is.
            if (newVehicle != null)
            {
                isAnyNewVehicleCreated = true;

                if (isAndroidPlatform)
                {
                    // Do not reove this extra padding. This is to show the loading indicator at the center of the list, by the time all elements are registered.
                    await Task.Delay(300);
                }

                // The layout caches must hold the new vehicle's layout before the summary returns
                // and RebuildInspectedVehicle draws it.
                await ReloadRequiredDataForNewVehicleLayout(newVehicle.DepotId, newVehicle.VehicleLayoutId);

                // Only the fields the summary navigation reads are filled. On return, the full
                // entry is fetched and added by RebuildInspectedVehicle when the depot matches.
                var newInSpectedVehicle = new UntrackedInspectionVehicleListItem
                {
                    Id = newVehicle.Id,
                    IsTirematicsEquipped = newVehicle.IsTirematicsEquipped,
                    DepotId = newVehicle.DepotId ?? 0
                };
                await NavigateToUntrackedInspectionVehicleSummary(newInSpectedVehicle);
            }
        }

        /// <summary>
        /// Entries are drawn from cached positions and axles filtered by layout id. A new vehicle
        /// with a layout id that is not cached, say 7, causes that list to be refetched for the
        /// whole depot; without this it would be drawn with no positions. Vehicles saved to other
        /// depots are skipped, because they are never added here.
        /// </summary>
        private async Task ReloadRequiredDataForNewVehicleLayout(int? newVehicleDepot, int vehicleLayoutId)
        {
            if ((newVehicleDepot ?? 0) != selectedDepotId)
            {
                return;
            }

            var hasVehicleLayoutPositions = mountingPositions.Any(m => m.VehicleLayoutId == vehicleLayoutId);
            var hasVehicleLayoutAxles = vehicleLayoutAxles.Any(m => m.VehicleLayoutId == vehicleLayoutId);

            if (!hasVehicleLayoutPositions)
            {
                mountingPositions = await masterService.GetVehicleLayoutMountingPositionsByDepotAsync(selectedDepotId);
            }

            if (!hasVehicleLayoutAxles)
            {
                vehicleLayoutAxles = await masterService.GetVehicleLayoutAxlesByDepotAsync(selectedDepotId);
            }
        }

        private async Task HandleUploadAndSendReportOptionSelection()
        {
            var isConnected = await platformService.IsConnectedToNetwork();
            if (isConnected == false)
            {
                await ShowInternetRequiredError();
                return;
            }

            // Counts are summed over allVehicles, not just the filtered ones. For example, entries
            // with 2 critical and 1 warning and with 0 critical and 3 warnings give 2 critical and
            // 4 warnings for the report.
            var criticalCount = allVehicles.Cast<UntrackedInspectionVehicleViewModel>().Sum(x => x.CriticalCount);
            var warningCount = allVehicles.Cast<UntrackedInspectionVehicleViewModel>().Sum(x => x.WarningCount);
            var inspectionVehiclesReportArgs = new UntrackedInspectionVehiclesReportArgs(selectedFleetId, selectedDepotId, criticalCount, warningCount);

            await navigationService.Navigate<UntrackedInspectionVehiclesReportViewModel, UntrackedInspectionVehiclesReportArgs>(inspectionVehiclesReportArgs);
        }

        private async Task ShowInternetRequiredError()
        {
            await new OkDialog(dialogManager, ResourceLoader, "InternetConnetionRequired").ExecuteAsync();
        }

        /// <summary>
        /// The entry is rebuilt from freshly fetched data. The last in-service inspection is used
        /// only for its Id, and the full inspection is then loaded by that Id. Any old entry is
        /// removed and the new one appended. Appending also adds a vehicle that was not there
        /// before, which is how a newly registered vehicle appears. FilterVehicles then restores
        /// the sort order.
        /// </summary>
        private async Task RebuildInspectedVehicle(int vehicleId)
        {
            var vehicle = await vehicleService.GetUntrackedInspectionVehicleListItemAsync(vehicleId);
            var inspection = await untrackedInspectionService.GetLastUntrackedInspectionForInService(vehicleId);
            if (inspection != null)
            {
                inspection = await untrackedInspectionService.GetInspectionAsync(inspection.Id);
            }
            var newVehicle = await BuildVehicleWithInspection(vehicle, inspection);

            var existingVehicle = allVehicles
                .Cast<UntrackedInspectionVehicleViewModel>()
                .FirstOrDefault(v => v.Vehicle.Id == vehicleId);

            if (existingVehicle != null)
            {
                allVehicles.Remove(existingVehicle);
            }

            allVehicles.Add(newVehicle);

            FilterVehicles(VehiclesSearchText);
        }

        private async Task BuildVehicleList()
        {
            // The list is cleared first, so calling this again replaces all entries rather than
            // adding to them.
            var vehicles = await vehicleService.GetUntrackedInspectionVehicleListItemsAsync(selectedDepotId);

            allVehicles.Clear();

            if (vehicles.Any())
            {
                // Each latest inspection comes back paired with a vehicle id: Item2 is matched to
                // the vehicle and Item1 is used as its inspection.
                var inspections = await untrackedInspectionService.GetDepotVehiclesLatestInspection(selectedDepotId);

                var vehicleTasks = vehicles.Select(async vehicle =>
                {
                    var inspection = inspections.FirstOrDefault(i => i.Item2 == vehicle.Id).Item1;
                    return await BuildVehicleWithInspection(vehicle, inspection);
                });

                // Task.WhenAll builds the entries concurrently and returns them in the same order
                // as the vehicles.
                allVehicles.AddRange(await Task.WhenAll(vehicleTasks));

                // When the depot has no vehicles this is skipped, so Vehicles is not refilled
                // here.
                FilterVehicles(string.Empty);
            }
        }

        private async Task<UntrackedInspectionVehicleViewModel> BuildVehicleWithInspection(UntrackedInspectionVehicleListItem vehicle,
            UntrackedInspection inspection)
        {
            // A vehicle with no inspection gets empty lookups, and its counts and status colour
            // are never set below.
            var source = new VehicleConditionLookups();
            if (inspection != null)
            {
                source = await CreateVehicleConditionLookup(vehicle);
            }

            var layoutViewModel = BuildVehicleLayoutViewModel(vehicle.VehicleLayoutId);
            var vehicleMountingPositions = mountingPositions.Where(m => m.VehicleLayoutId == vehicle.VehicleLayoutId);
            var vehicleVm = new UntrackedInspectionVehicleViewModel(ResourceLoader, vehicle,
                inspection, source, layoutViewModel, vehicleMountingPositions);

            if (inspection != null)
            {
                vehicleVm.SetConditionCount();
                vehicleVm.SetInspectionStatusColor();
            }

            return vehicleVm;
        }

        /// <summary>
        /// Each list entry gets its own layout control, drawn in portrait with small text and no
        /// axle numbers or wheel text. Only the positions and axles cached for this layout id are
        /// passed to it.
        /// </summary>
        private IVehicleLayoutUserControlViewModel BuildVehicleLayoutViewModel(int vehicleLayoutId)
        {
            var layoutVm = new VehicleLayoutUserControlViewModel(masterService, mvxMessenger, accountService)
            {
                LayoutDisplayOrientation = VehicleLayoutDisplayOrientation.Portrait,
                TextSize = VehicleLayoutButtonTextSize.Small,
                ShowAxleNumber = false,
                ShowWheelText = false,
                CanPublishMvxMessage = false
            };

            layoutVm.SetDefaults(new VehicleLayoutControlColorScheme
            {
                DefaultTextColor = "#FFFFFF",
                DefaultBorderColor = "#FFFFFF",
                DefaultBackGroundColor = "#FFFFFF",
                FocusedBackGroundColor = "#64A3D3",
                FocusedBorderColor = "#64A3D3",
                FocusedTextColor = "#FFFFFF",
                ConditionTextColor = "#FFFFFF",
                CompleteInspectionColor = "#00801A",
                WarningConditionBackgroundColor = "#FF8B03",
                CriticalConditionBackgroundColor = "#CF3135"
            });

            var vehicleMountingPositions = mountingPositions.Where(m => m.VehicleLayoutId == vehicleLayoutId);
            var vehicleVehicleLayoutAxles = vehicleLayoutAxles.Where(m => m.VehicleLayoutId == vehicleLayoutId);
            layoutVm.RedrawLayoutAsync(vehicleMountingPositions, vehicleVehicleLayoutAxles, preferredMountingPositionDesc, false);

            return layoutVm;
        }

        private async Task<VehicleConditionLookups> CreateVehicleConditionLookup(UntrackedInspectionVehicleListItem vehicleListItem)
        {
            // Standards depend on the vehicle id and its fleet default id. The lookup also takes
            // the Damages loaded in Initialize, so it must not run before them.
            IEnumerable<IVehicleStandard> standards = await maintenancePolicyService.GetStandards(vehicleListItem.Id, vehicleListItem.FleetVehicleDefaultId);
            var defaults = await maintenancePolicyService.GetDefaultsByUntrackedInspectionVehicleListItem(vehicleListItem);

            return new VehicleConditionLookups(standards, defaults, Damages);
        }

        /// <summary>
        /// A null or empty text shows every vehicle in filter order. Otherwise the vehicles whose
        /// MainText contains the text, ignoring case, are kept and then ordered, so "ab" matches
        /// "TRAB-12".
        /// </summary>
        private void FilterVehicles(string text)
        {
            Vehicles.Clear();

            var vehiclesList = string.IsNullOrEmpty(text)
                ? OrderVehiclesBySearchFilter(allVehicles)
                : FilterVehiclesByText(text);

            if (vehiclesList.Any())
            {
                Vehicles.AddRange(vehiclesList);
            }
        }

        /// <summary>
        /// Whichever primary order applies, vehicles that tie on it are sorted alphabetically by
        /// MainText. In last-seen mode some vehicles are also dropped.
        /// </summary>
        private IEnumerable<IListItem> OrderVehiclesBySearchFilter(IEnumerable<IListItem> vehicles)
        {
            return (searchFilterOptions.IsSortBySeverity ? OrderVehiclesBySeverityOfIssues(vehicles) : OrderVehiclesByDaysSeenLastInspection(vehicles, searchFilterOptions.VehicleLastSeenDays))
                .ThenBy(vm => vm.MainText);
        }

        private IEnumerable<IListItem> FilterVehiclesByText(string text)
        {
            var vehiclesList = allVehicles.Where(vehicle => vehicle.MainText.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0);
            return OrderVehiclesBySearchFilter(vehiclesList);
        }

        /// <summary>
        /// This both filters and orders. It keeps vehicles never inspected or last inspected before
        /// now minus lastSeenDays. For example, with 30 days, vehicles inspected 40 and 60 days ago
        /// stay, listed 40 first, while one inspected 10 days ago is hidden. Null dates sort
        /// lowest, so never-inspected vehicles come last. With 0 days, every vehicle inspected
        /// before now is kept.
        /// </summary>
        private IOrderedEnumerable<UntrackedInspectionVehicleViewModel> OrderVehiclesByDaysSeenLastInspection(IEnumerable<IListItem> vehicles, int lastSeenDays)
        {
            var lastInspectionDateTime = DateTime.Now.AddDays(-lastSeenDays);
            return vehicles
                .Cast<UntrackedInspectionVehicleViewModel>()
                .Where(vm => !vm.Vehicle.LastInspectionDateTime.HasValue || vm.Vehicle.LastInspectionDateTime < lastInspectionDateTime)
                .OrderByDescending(vm => vm.Vehicle.LastInspectionDateTime);
        }

        /// <summary>
        /// Critical count decides first and warnings break ties, so 1 critical with 0 warnings
        /// comes before 0 critical with 5 warnings.
        /// </summary>
        private IOrderedEnumerable<UntrackedInspectionVehicleViewModel> OrderVehiclesBySeverityOfIssues(IEnumerable<IListItem> vehicles)
        {
            return vehicles
                .Cast<UntrackedInspectionVehicleViewModel>()
                .OrderByDescending(vm => vm.CriticalCount)
                .ThenByDescending(vm => vm.WarningCount);
        }
    }
}
