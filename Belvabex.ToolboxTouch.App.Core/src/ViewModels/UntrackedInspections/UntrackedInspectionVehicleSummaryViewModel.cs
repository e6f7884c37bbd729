/*
 * Backs a vehicle summary screen for untracked inspections: it loads one vehicle, its latest
 * in-service untracked inspection and its latest odometer reading, and shows them as grouped list
 * sections plus a vehicle layout whose position buttons are colored by inspection status. Prepare
 * stores the navigation arguments, and Initialize loads data that stays fixed for the screen's
 * life: vehicle, layout positions, damages, fleet tire products, unit strings and culture.
 * ViewAppeared then refreshes the inspection-dependent parts each time the view shows. The
 * condition helpers share cached maintenance standards and defaults through
 * CreateVehicleConditionLookup, and odometer results from navigation are written back into the
 * odometer section.
 */
namespace Belvabex.ToolboxTouch.App.Core.ViewModels.UntrackedInspections
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Threading.Tasks;
    using Belvabex.Common.App.Core.Colors;
    using Belvabex.Common.App.Core.ViewModels;
    using Belvabex.Common.App.Core.ViewModels.Interfaces;
    using MvvmCross.Commands;
    using MvvmCross.Navigation;
    using MvvmCross.ViewModels;
    using ToolboxTouch.App.Core.Models.Conditions;
    using ToolboxTouch.App.Core.Models.UntrackedInspection;
    using ToolboxTouch.App.Core.ModelExtensionMethods;
    using ToolboxTouch.App.Core.ViewModels.NavigationArgs;
    using ToolboxTouch.App.Core.ViewModels.NavigationArgs.Tracker;
    using ToolboxTouch.App.Core.ViewModels.NavigationArgs.UntrackedInspection;
    using ToolboxTouch.App.Core.ViewModels.Selection.Models;
    using ToolboxTouch.Domain.Helpers;
    using ToolboxTouch.Domain.Interfaces.Services;
    using ToolboxTouch.Domain.Interfaces.Services.Formatting;
    using ToolboxTouch.Domain.Model;
    using ToolboxTouch.Domain.Model.Interfaces;

    /// <summary>
    /// GoBack closes this screen with the selected vehicle id, which matches the int result type
    /// declared here.
    /// </summary>
    public class UntrackedInspectionVehicleSummaryViewModel : BaseViewModel, IMvxViewModel<UntrackedInspectionVehicleSummaryArgs, int>
    {
        public const int VehicleLayoutPosition = 0;

        public delegate void DataLoaded();

        /// <summary>
        /// Raised at the end of a full ViewAppeared refresh, after IsLoading is cleared, so
        /// listeners run once all sections are rebuilt.
        /// </summary>
        public event DataLoaded OnDataLoaded;

        private readonly IMvxNavigationService navigationService;
        private readonly IFleetService fleetService;
        private readonly IUntrackedInspectionService untrackedInspectionService;
        private readonly IVehicleService vehicleService;
        private readonly IMaintenancePolicyService maintenancePolicyService;
        private readonly IMasterService masterService;
        private readonly IAccountService accountService;
        private readonly ITreadDepthFormatService treadDepthFormatService;
        private readonly IPressureFormatService pressureFormatService;

        private readonly SelectableVehicleInformation vehicleInformation;
        private readonly SelectableOdometerReading latestOdometerReading;

        private readonly UntrackedInspectionCollection untrackedInspections;

        private int selectedVehicleId;
        /// <summary>
        /// Full latest inspection with its Details; it stays null until LoadLatestVehicleInspection
        /// finds one, and most later steps branch on it.
        /// </summary>
        private UntrackedInspection untrackedInspection;
        private List<Damage> damages;
        private Vehicle vehicle;

        private int? vehicleLayoutId;
        /// <summary>
        /// Country preference that is compared against the US value to choose which position
        /// description the tire rows show.
        /// </summary>
        private byte? preferredMountingPositionDesc;
        private IEnumerable<IVehicleStandard> vehicleStandards;
        private IEnumerable<VehicleLayoutMountingPosition> vehicleLayoutMountingPositions;
        private IVehicleDefaults vehicleDefaults;
        /// <summary>
        /// Product lists used to resolve casing and retread names; ReloadTireProductsIfRequired
        /// fetches them again when an inspection refers to an id they lack.
        /// </summary>
        private List<FleetNewTire> fleetNewTires;
        private List<FleetRetread> fleetRetreads;
        private Fleet fleet;

        /// <summary>
        /// Culture, unit strings and messages are all resolved once in Initialize and reused by
        /// every formatting helper below.
        /// </summary>
        private CultureInfo userCultureInfo;
        private string userPressureUnit;
        private string userTreadDepthUnit;
        private string pressureAboveCriticalMessage;
        private string pressureBelowCriticalMessage;
        private string treadDepthCriticalMessage;

        public UntrackedInspectionVehicleSummaryViewModel(IResourceLoader resourceLoader, IFleetService fleetService, IUntrackedInspectionService untrackedInspectionService, IVehicleService vehicleService, IMaintenancePolicyService maintenancePolicyService, IMasterService masterService, IAccountService accountService, IMvxNavigationService navigationService, ITreadDepthFormatService treadDepthFormatService, IPressureFormatService pressureFormatService, IVehicleLayoutUserControlViewModel vehicleLayoutUserControlViewModel)
        {
            this.ResourceLoader = resourceLoader;

            this.fleetService = fleetService;
            this.untrackedInspectionService = untrackedInspectionService;
            this.vehicleService = vehicleService;
            this.maintenancePolicyService = maintenancePolicyService;
            this.masterService = masterService;
            this.accountService = accountService;
            this.navigationService = navigationService;
            this.treadDepthFormatService = treadDepthFormatService;
            this.pressureFormatService = pressureFormatService;

            this.VehicleLayoutUserControlViewModel = vehicleLayoutUserControlViewModel;
            this.GoBackCommand = new MvxAsyncCommand(this.GoBack);
            this.TirematicsIconCommand = new MvxAsyncCommand(this.NavigateToTirematicsSensorMappingView);
            this.CreateInspectionCommand = new MvxAsyncCommand(this.NavigateToInspectionViewForCreate);
            this.vehicleInformation = new SelectableVehicleInformation(this.ResourceLoader);
            this.untrackedInspections = new UntrackedInspectionCollection { EditInspectionCommand = new MvxAsyncCommand(this.NavigateToInspectionViewForEdit) };
            // The odometer commands are gated by the item's own CanCreateOdometer and
            // CanEditOdometer flags, so the odometer section decides which action is available.
            this.latestOdometerReading = new SelectableOdometerReading(this.ResourceLoader, null)
            {
                AddNewOdometerReadingCommand = new MvxAsyncCommand(this.NavigateToAddNewOdometerReadingView, () => this.latestOdometerReading.CanCreateOdometer),
                EditOdometerReadingCommand = new MvxAsyncCommand(this.NavigateToEditOdometerReadingView, () => this.latestOdometerReading.CanEditOdometer)
            };

            // Tires, odometer and vehicle information groups, in this order; SetTireSectionTitle
            // relies on the tires group coming first here.
            this.SubViewModels = new MvxObservableCollection<SelectableListItemGroup>
            {
                new SelectableListItemGroup(new List<IListItem> { this.untrackedInspections }, this.ResourceLoader.GetString("Tires")),
                new SelectableListItemGroup(new List<IListItem> { this.latestOdometerReading }, this.ResourceLoader.GetString("Odometer")),
                new SelectableListItemGroup(new List<IListItem> { this.vehicleInformation }, this.ResourceLoader.GetString("VehicleInformation"))
            };

            // On iOS the layout is also shown as a list group inserted at index 0, which moves the
            // tires group to index 1.
            if (ApplicationHelper.SelectedPlatform == ApplicationHelper.ApplicationPlatform.iOS)
            {
                var vehicleLayoutGroup = new SelectableListItemGroup(new List<IListItem> { this.VehicleLayoutUserControlViewModel }, this.ResourceLoader.GetString("VehicleLayout"));
                this.SubViewModels.Insert(0, vehicleLayoutGroup);
            }
        }

        private Vehicle Vehicle
        {
            get => this.vehicle;
            // Besides raising the property change, a non-null vehicle is pushed into the
            // information section and sets whether readings are tracked by hours, with a missing
            // TrackByHours flag treated as false.
            set
            {
                this.SetProperty(ref this.vehicle, value);

                if (value != null)
                {
                    this.vehicleInformation.Vehicle = this.vehicle;
                    this.latestOdometerReading.IsVehicleTrackedByHours = value.TrackByHours.GetValueOrDefault();
                }
            }
        }

        public IVehicleLayoutUserControlViewModel VehicleLayoutUserControlViewModel { get; private set; }
        public MvxAsyncCommand TirematicsIconCommand { get; }
        public MvxAsyncCommand CreateInspectionCommand { get; }

        public MvxObservableCollection<SelectableListItemGroup> SubViewModels { get; private set; }
        public bool IsTirematicsEquippedVehicle { get; private set; }
        public string InspectMenuText => this.ResourceLoader.GetString("Inspect");
        public string BackArrowIcon => "\uF060";
        public string TirematicsIcon => "\uF8DD";

        /// <summary>
        /// MvvmCross calls Prepare before Initialize, so the id stored here is the one Initialize
        /// loads.
        /// </summary>
        public void Prepare(UntrackedInspectionVehicleSummaryArgs parameter)
        {
            this.selectedVehicleId = parameter.VehicleId;
            this.IsTirematicsEquippedVehicle = parameter.IsTirematicsEquipped;
        }

        /// <summary>
        /// Loads data that does not change while the screen is open; it assumes the vehicle's type
        /// carries a layout id, since that value is read with .Value for the mounting positions and
        /// the layout drawing.
        /// </summary>
        public override async Task Initialize()
        {
            await base.Initialize();

            this.Vehicle = await this.vehicleService.GetVehicleAsync(this.selectedVehicleId);

            var vehicleType = await this.fleetService.GetFleetVehicleTypeAsync(this.Vehicle.FleetVehicleTypeId);
            this.vehicleLayoutId = vehicleType.VehicleLayoutId;
            this.Title = this.Vehicle?.Number;

            this.damages = await this.masterService.GetDamagesAsync();
            this.fleet = await this.fleetService.GetFleetByDepotAsync(this.Vehicle.DepotId);
            // Tire and retread lists are fleet-level and are looked up through the fleet of the
            // vehicle's depot.
            this.fleetNewTires = await this.fleetService.GetFleetNewTiresWithoutUnknownCasingAsync(this.fleet.Id);
            this.fleetRetreads = await this.fleetService.GetFleetRetreadsAsync(this.fleet.Id);
            this.vehicleLayoutMountingPositions = await this.masterService.GetVehicleLayoutMountingPositionsAsync(this.vehicleLayoutId.Value);

            // Country may be null; the preference then stays null and descriptions fall back to
            // the general text.
            var country = await this.accountService.GetUserCountryAsync();
            this.preferredMountingPositionDesc = country?.PreferredMountingPositionDesc;

            this.userPressureUnit = this.ResourceLoader.GetString(this.pressureFormatService.GetPressureUnitByUserPreference().ToString());
            this.userTreadDepthUnit = this.treadDepthFormatService.GetTreadDepthUnitString();
            // Culture is built from the user's language code, so pressures and depths are
            // formatted with that language's number separators.
            this.userCultureInfo = new CultureInfo(this.accountService.CurrentUser.LanguageCode);
            this.pressureAboveCriticalMessage = this.ResourceLoader.GetString("OverInflatedHighly");
            this.pressureBelowCriticalMessage = this.ResourceLoader.GetString("rpt_YC-PressureCritical");
            this.treadDepthCriticalMessage = this.ResourceLoader.GetString("LowTreadDepth");

            await this.LoadVehicleLayout();
        }

        /// <summary>
        /// Refreshes the inspection-dependent sections on every appearance; IsLoading makes a
        /// second call return at once while a refresh is still running.
        /// </summary>
        public override async void ViewAppeared()
        {
            base.ViewAppeared();

            if (this.IsLoading)
            {
                return;
            }

            this.IsLoading = true;

            // Waits for Initialize, so the vehicle, layout positions, product lists and unit
            // strings used below are set.
            await this.InitializeTask.TaskCompleted;
            // Order matters: the inspection is loaded before products are checked against it, and
            // the tire groups must exist before SetInspectionStatusColors colors them.
            await this.LoadLatestVehicleInspection();
            await this.ReloadTireProductsIfRequired();
            await this.LoadUntrackedInspectionCollection();
            await this.SetInspectionStatusColors();
            await this.UpdateOdometerReadings();

            this.IsLoading = false;
            this.OnDataLoaded?.Invoke();
        }

        /// <summary>
        /// Finds the last in-service untracked inspection for the vehicle, then fetches it again by
        /// id to get the full inspection with its details; the field is assigned only when one is
        /// found.
        /// </summary>
        private async Task LoadLatestVehicleInspection()
        {
            var inspection = await this.untrackedInspectionService.GetLastUntrackedInspectionForInService(this.Vehicle.Id);

            if (inspection != null)
            {
                this.untrackedInspection = await this.untrackedInspectionService.GetInspectionAsync(inspection.Id);
            }
        }

        /// <summary>
        /// Draws the layout for the vehicle's layout id and resets the buttons to their default
        /// background colors, so no status colors are shown until SetInspectionStatusColors runs.
        /// </summary>
        private async Task LoadVehicleLayout()
        {
            await this.VehicleLayoutUserControlViewModel.RedrawLayoutAsync(this.vehicleLayoutId.Value, false);
            this.VehicleLayoutUserControlViewModel.ResetToDefaultBackgroundColors();
        }

        /// <summary>
        /// Builds pairs of position code and color from the latest inspection, using a lookup with
        /// no axle-specific standard. With no inspection the list stays empty, so no layout button
        /// gets a status color and every tire row gets the not-mounted-or-inspected color.
        /// </summary>
        private async Task SetInspectionStatusColors()
        {
            var inspectionStatusColors = new List<KeyValuePair<string, string>>();

            if (this.untrackedInspection != null)
            {
                var vehicleConditionLookups = await this.CreateVehicleConditionLookup();
                inspectionStatusColors = this.untrackedInspection.GetInServiceTireInspectionStatusColorsAsync(vehicleConditionLookups, this.vehicleLayoutMountingPositions.ToList());
            }

            this.SetInspectionStatusColorsOnVehicleLayout(inspectionStatusColors);
            this.SetInspectionStatusColorsOnTireList(inspectionStatusColors);
        }

        /// <summary>
        /// Matches each tire group to its color by mounting position code and copies that color
        /// onto the group's first item as well.
        /// </summary>
        private void SetInspectionStatusColorsOnTireList(List<KeyValuePair<string, string>> inspectionStatusColors)
        {
            if (this.untrackedInspections.InspectionCollectionGoup.Any())
            {
                var colors = new ToolboxColors();

                foreach (var inspection in this.untrackedInspections.InspectionCollectionGoup)
                {
                    // FirstOrDefault on KeyValuePair gives a default pair with a null Value when
                    // no code matches, so a position with no entry gets
                    // NotMountedOrInspectedColor.
                    var statusColor = inspectionStatusColors.FirstOrDefault(c => c.Key == inspection.MountingPositionCode);
                    inspection.StatusColor = string.IsNullOrEmpty(statusColor.Value) ? colors.NotMountedOrInspectedColor : statusColor.Value;

                    if (inspection.FirstOrDefault() is UntrackedInspectionCollectionItem firstInspection)
                    {
                        firstInspection.StatusColor = inspection.StatusColor;
                    }
                }
            }
        }

        /// <summary>
        /// Sets IsLoaded to false before the background update and back to true afterwards, so
        /// anything observing IsLoaded sees the layout as not loaded while its button colors
        /// change.
        /// </summary>
        private void SetInspectionStatusColorsOnVehicleLayout(List<KeyValuePair<string, string>> inspectionStatusColors)
        {
            this.VehicleLayoutUserControlViewModel.IsLoaded = false;
            this.VehicleLayoutUserControlViewModel.UpdateButtonsBackground(inspectionStatusColors);
            this.VehicleLayoutUserControlViewModel.IsLoaded = true;
        }

        /// <summary>
        /// Rebuilds the tire section from scratch: the collection is cleared first so repeated
        /// appearances do not duplicate rows, then one group is added for each position that
        /// IsSpare keeps, in ascending Order. Does nothing when there is no layout id.
        /// </summary>
        private async Task LoadUntrackedInspectionCollection()
        {
            if (this.vehicleLayoutId.HasValue)
            {
                this.untrackedInspections.InspectionCollectionGoup.Clear();
                this.untrackedInspections.HasInspection = this.untrackedInspection != null;
                this.untrackedInspections.EditInspectionText = this.ResourceLoader.GetString("EditInspection");

                var lowestDepthLabel = this.ResourceLoader.GetString("LowestDepth");
                var pressureLabel = this.ResourceLoader.GetString("Pressure");

                // IsSpare keeps every non-spare position, and keeps spare positions only when the
                // vehicle allows spare tracking.
                var vehicleLayoutPositions = this.vehicleLayoutMountingPositions.Where(this.IsSpare).OrderBy(position => position.Order).ToList();

                foreach (var mountingPosition in vehicleLayoutPositions)
                {
                    var mountingPositionCode = mountingPosition.MountingPositionCode;
                    var mountingPositionCodeDescription = this.GetMountingPositionCodeDescriptionForCurrentUser(mountingPosition);
                    var inspectionCollection = new List<UntrackedInspectionCollectionItem>();
                    // A position may have no detail; it still gets a group, but with empty
                    // product, depth and pressure text and no item.
                    var inspectionDetail = this.untrackedInspection?.Details?.FirstOrDefault(i => i.MountingPositionCode == mountingPosition.MountingPositionCode);
                    var casingProductName = string.Empty;
                    var retreadProductName = string.Empty;
                    var pressureValue = string.Empty;
                    var minTreadDepth = string.Empty;

                    if (inspectionDetail != null)
                    {
                        casingProductName = inspectionDetail.GetCasingProductName(this.fleetNewTires);
                        retreadProductName = inspectionDetail.GetRetreadProductNameWithCount(this.fleetRetreads);
                        pressureValue = this.GetFormattedPressureValue(inspectionDetail);
                        minTreadDepth = await this.GetMinTreadDepth(inspectionDetail, mountingPosition.AxleNumber);

                        // An item is created only for positions that have a detail, so its photo
                        // callback always has a loaded inspection to refer to.
                        var inspectionItem = await this.GetInspectionCollectionItem(inspectionDetail, mountingPosition.AxleNumber);

                        if (inspectionItem != null)
                        {
                            inspectionCollection.Add(inspectionItem);
                        }
                    }

                    var inspection = new UntrackedInspectionCollectionGroup(inspectionCollection)
                    {
                        MountingPositionCode = mountingPositionCode,
                        MountingPositionCodeDescription = mountingPositionCodeDescription,
                        CasingProductName = !string.IsNullOrWhiteSpace(retreadProductName) ? retreadProductName : casingProductName,
                        LowestDepthLabel = lowestDepthLabel,
                        LowestDepth = minTreadDepth,
                        PressureLabel = pressureLabel,
                        PressureValue = pressureValue
                    };

                    this.untrackedInspections.InspectionCollectionGoup.Add(inspection);
                }

                this.SetTireSectionTitle();
            }
        }

        /// <summary>
        /// Builds the issues row for one position. Spare tire details skip the tread depth and
        /// pressure checks, while the damage condition, suggested services and photo flag are taken
        /// for every detail. When all three messages are empty, the tread depth message becomes
        /// "--", so the row still shows a placeholder.
        /// </summary>
        private async Task<UntrackedInspectionCollectionItem> GetInspectionCollectionItem(UntrackedInspectionDetail inspectionDetail, int? axleNumber)
        {
            var treadDepthMessage = string.Empty;
            var pressureMessage = string.Empty;
            var conditionMessage = string.Empty;
            var suggestedServices = string.Empty;
            var hasPhoto = false;
            var issuesLableText = this.ResourceLoader.GetString("Issues");
            var suggestedServicesLableText = this.ResourceLoader.GetString("SuggestedServices");

            if (!inspectionDetail.IsSpareTireInspectionDetail())
            {
                treadDepthMessage = await this.GetTreadDepthCriticalMessage(inspectionDetail, axleNumber);
                pressureMessage = await this.GetPressureCriticalMessage(inspectionDetail, axleNumber);
            }

            conditionMessage = await this.GetDamageConditionCriticalMessage(inspectionDetail, axleNumber);
            suggestedServices = inspectionDetail.GetSuggestedServicesResourceValue(this.ResourceLoader);
            hasPhoto = !string.IsNullOrWhiteSpace(inspectionDetail.ImagePath);

            if (string.IsNullOrEmpty(treadDepthMessage) && string.IsNullOrEmpty(pressureMessage) && string.IsNullOrEmpty(conditionMessage))
            {
                treadDepthMessage = "--";
            }

            // The photo navigation method is passed in, so tapping the photo opens the photo view
            // for this item's position code.
            return new UntrackedInspectionCollectionItem(this.NavigateToInspectionPhotoView)
            {
                IssuesLabel = issuesLableText,
                TreadDepthCriticalMessage = treadDepthMessage,
                PressureCriticalMessage = pressureMessage,
                ConditionCriticalMessage = conditionMessage,
                SuggestedServicesLabel = suggestedServicesLableText,
                SuggestedServices = suggestedServices,
                HasPhoto = hasPhoto,
                MountingPositionCode = inspectionDetail.MountingPositionCode
            };
        }

        /// <summary>
        /// Returns the formatted pressure followed by a space and the user's unit string, or an
        /// empty string when no pressure was recorded.
        /// </summary>
        private string GetFormattedPressureValue(UntrackedInspectionDetail inspectionDetail)
        {
            var pressureValue = string.Empty;

            if (inspectionDetail.Pressure.HasValue)
            {
                pressureValue = $"{this.pressureFormatService.ToFormattedString(inspectionDetail.Pressure, this.userCultureInfo)} {this.userPressureUnit}";
            }

            return pressureValue;
        }

        /// <summary>
        /// Uses the axle-specific lookup to get the tread depth condition and shows the smallest
        /// current depth with the user's unit; it returns an empty string when no depths were
        /// recorded.
        /// </summary>
        private async Task<string> GetMinTreadDepth(UntrackedInspectionDetail inspectionDetail, int? axleNumber)
        {
            var minTreadDepth = string.Empty;
            var vehicleConditionLookups = await this.CreateVehicleConditionLookup(axleNumber);
            var treadDepthCondition = inspectionDetail.GetInServiceTireTreadDepthCondition(vehicleConditionLookups);

            if (treadDepthCondition.CurrentDepths.HasValue)
            {
                var formattedValue = this.treadDepthFormatService.ToFormattedString(treadDepthCondition.CurrentDepths.MinValue, this.userCultureInfo);
                minTreadDepth = $"{formattedValue} {this.userTreadDepthUnit}";
            }

            return minTreadDepth;
        }

        /// <summary>
        /// Returns the damage name only when the condition has at least one critical condition; a
        /// null condition or a zero count gives an empty string.
        /// </summary>
        private async Task<string> GetDamageConditionCriticalMessage(UntrackedInspectionDetail inspectionDetail, int? axleNumber)
        {
            var vehicleConditionLookups = await this.CreateVehicleConditionLookup(axleNumber);
            var damageCondition = inspectionDetail.GetDamageCondition(vehicleConditionLookups);

            return damageCondition != null && damageCondition.CriticalConditionCount > 0 ? damageCondition.Damage.Name : string.Empty;
        }

        /// <summary>
        /// Produces text only for a critical pressure: the formatted reading and unit, then the
        /// above-critical message when IsAboveCritical is set and the below-critical message
        /// otherwise.
        /// </summary>
        private async Task<string> GetPressureCriticalMessage(UntrackedInspectionDetail inspectionDetail, int? axleNumber)
        {
            var vehicleConditionLookups = await this.CreateVehicleConditionLookup(axleNumber);
            var pressureCondition = inspectionDetail.GetInServiceTirePressureCondition(vehicleConditionLookups);
            var pressureMessage = string.Empty;

            if (pressureCondition.CriticalConditionCount > 0)
            {
                var formattedValue = this.pressureFormatService.ToFormattedString(inspectionDetail.Pressure, this.userCultureInfo);
                var overPressureMessage = pressureCondition.IsAboveCritical ? this.pressureAboveCriticalMessage : this.pressureBelowCriticalMessage;
                pressureMessage = $"{formattedValue} {this.userPressureUnit}. {overPressureMessage}";
            }

            return pressureMessage;
        }

        /// <summary>
        /// For a critical tread depth, shows the minimum current depth, its unit and the low tread
        /// depth message; a zero critical count returns an empty string.
        /// </summary>
        private async Task<string> GetTreadDepthCriticalMessage(UntrackedInspectionDetail inspectionDetail, int? axleNumber)
        {
            var vehicleConditionLookups = await this.CreateVehicleConditionLookup(axleNumber);
            var treadDepthCondition = inspectionDetail.GetInServiceTireTreadDepthCondition(vehicleConditionLookups);
            var treadDepthMessage = string.Empty;

            if (treadDepthCondition.CriticalConditionCount > 0)
            {
                var formattedValue = this.treadDepthFormatService.ToFormattedString(treadDepthCondition.CurrentDepths.MinValue, this.userCultureInfo);
                treadDepthMessage = $"{formattedValue} {this.userTreadDepthUnit}. {this.treadDepthCriticalMessage}";
            }

            return treadDepthMessage;
        }

        /// <summary>
        /// Builds a new lookup on each call from the cached standards and defaults plus the damages
        /// list. With an axle number, Standard is narrowed to that axle's standard, or the default
        /// one if the axle has none; without an axle number, as in SetInspectionStatusColors,
        /// Standard is not set here.
        /// </summary>
        private async Task<VehicleConditionLookups> CreateVehicleConditionLookup(int? axleNumber = null)
        {
            // Improve TBL performance by storing the standards and defaults
            // since these are the only time consuming items
            if (this.Vehicle != null)
            {
                // Both values are fetched together when either one is missing, and are then reused
                // for the life of this view model.
                if (this.vehicleStandards == null || this.vehicleDefaults == null)
                {
                    this.vehicleStandards = await this.maintenancePolicyService.GetStandardsByVehicle(this.Vehicle);
                    this.vehicleDefaults = await this.maintenancePolicyService.GetDefaultsByVehicle(this.Vehicle);
                }
            }

            var vehicleConditionLookup = new VehicleConditionLookups(this.vehicleStandards, this.vehicleDefaults, this.damages);

            if (axleNumber.HasValue)
            {
                vehicleConditionLookup.Standard = vehicleConditionLookup.Standards.GetAxleSpecificOrDefaultStandard(axleNumber);
            }

            return vehicleConditionLookup;
        }

        /// <summary>
        /// Closes the screen and returns the selected vehicle id to the caller.
        /// </summary>
        private async Task GoBack()
        {
            await this.navigationService.Close(this, this.selectedVehicleId);
        }

        private async Task NavigateToTirematicsSensorMappingView()
        {
            var navigationArgs = TMSensorVehiclePositionMappingNavigationArgs.ForUntrackedInspection(this.Vehicle.Id);
            await this.navigationService.Navigate<TMSensorVehiclePositionMappingViewModel, TMSensorVehiclePositionMappingNavigationArgs>(navigationArgs);
        }

        private async Task NavigateToInspectionViewForCreate()
        {
            var args = UntrackedInspectionArgs.NewInspection(this.Vehicle.Id);
            await this.navigationService.Navigate<UntrackedInspectionPageViewModel, UntrackedInspectionArgs>(args);
        }

        private async Task NavigateToInspectionViewForEdit()
        {
            // With no loaded inspection there is nothing to edit, so the command does nothing.
            if (this.untrackedInspection == null)
            {
                return;
            }

            var args = UntrackedInspectionArgs.EditInspection(this.untrackedInspection.Id);
            await this.navigationService.Navigate<UntrackedInspectionPageViewModel, UntrackedInspectionArgs>(args);
        }

        /// <summary>
        /// Called by tire items with their position code; the fleet, inspection and layout id it
        /// reads are all set by the time any item exists.
        /// </summary>
        private async Task NavigateToInspectionPhotoView(string selectedPositionCode)
        {
            var args = new UntrackedInspectionPhotoArgs(this.fleet.Id, this.untrackedInspection.Id, selectedPositionCode, this.vehicleLayoutId.Value);
            await this.navigationService.Navigate<UntrackedInspectionPhotoViewModel, UntrackedInspectionPhotoArgs>(args);
        }

        /// <summary>
        /// Opens odometer creation with the date suggested by GetOdometerDateForCreate, and puts a
        /// non-null returned reading straight into the odometer section without reloading.
        /// </summary>
        private async Task NavigateToAddNewOdometerReadingView()
        {
            var args = OdometerNavigationArgs.ForCreate(this.Vehicle.Id, this.GetOdometerDateForCreate(), true, true);
            var addedOdometerReading = await this.navigationService.Navigate<OdometerCreationViewModel, OdometerNavigationArgs, OdometerReading>(args);

            if (addedOdometerReading != null)
            {
                this.latestOdometerReading.Reading = addedOdometerReading;
            }
        }

        /// <summary>
        /// Edits the shown reading by its id and, as with creation, replaces the shown reading when
        /// a non-null result comes back.
        /// </summary>
        private async Task NavigateToEditOdometerReadingView()
        {
            var args = OdometerNavigationArgs.ForEdit(this.Vehicle.Id, this.latestOdometerReading.Reading.Id, true, true);
            var updatedOdometerReading = await this.navigationService.Navigate<OdometerCreationViewModel, OdometerNavigationArgs, OdometerReading>(args);

            if (updatedOdometerReading != null)
            {
                this.latestOdometerReading.Reading = updatedOdometerReading;
            }
        }

        /// <summary>
        /// Takes the newest reading by DateTime, or null when the vehicle has none.
        /// </summary>
        private async Task UpdateOdometerReadings()
        {
            this.latestOdometerReading.Reading =
                (await this.masterService.GetOdometerReadingByIndividualVehicleIdAsync(this.Vehicle.Id))
                .OrderByDescending(x => x.DateTime)
                .FirstOrDefault();
        }

        /// <summary>
        /// Suggests the inspection date for a new reading only when an inspection exists, a reading
        /// can be created and the latest reading falls on an earlier day. For example, a reading
        /// dated one day before the inspection returns the inspection's full date and time. With no
        /// reading, the lifted comparison is false and null is returned.
        /// </summary>
        private DateTime? GetOdometerDateForCreate()
        {
            var untrackedInspectionDateTime = this.untrackedInspection?.InspectionDateTime;
            var latestOdometerReadingDate = this.latestOdometerReading.Reading?.DateTime.Date;

            if (untrackedInspectionDateTime.HasValue && this.latestOdometerReading.CanCreateOdometer)
            {
                if (latestOdometerReadingDate < untrackedInspectionDateTime.Value.Date)
                {
                    return this.untrackedInspection?.InspectionDateTime;
                }
            }

            return null;
        }

        private string GetMountingPositionCodeDescriptionForCurrentUser(VehicleLayoutMountingPosition vehicleLayoutMountingPosition)
        {
            // The byte preference is compared as a nullable int, so a null preference is unequal
            // and falls through to the general description.
            if ((int?)this.preferredMountingPositionDesc == (int)Enumerations.PreferredMountingPositionDesc.US)
            {
                return vehicleLayoutMountingPosition?.USDescription;
            }

            return vehicleLayoutMountingPosition?.Description;
        }

        /// <summary>
        /// Puts the group count in the tires heading, for example the Tires text followed by "(6)"
        /// for six positions; the index is 1 on iOS because the layout group sits at 0.
        /// </summary>
        private void SetTireSectionTitle()
        {
            var sectionTitle = this.ResourceLoader.GetString("Tires");
            var tireCount = this.untrackedInspections.InspectionCollectionGoup.Count;
            var tireSectionTitleIndex = ApplicationHelper.SelectedPlatform == ApplicationHelper.ApplicationPlatform.iOS ? 1 : 0;

            this.SubViewModels[tireSectionTitleIndex].MainHeading = string.Format("{0} ({1})", sectionTitle, tireCount);
        }

        /// <summary>
        /// Compares product ids used by the inspection details with the cached fleet lists and
        /// reloads a list only when the inspection refers to an id that list lacks. For example,
        /// details using new tire ids 5 and 7 against a cache holding only 5 leave 7 after Except,
        /// so the new tire list is fetched again.
        /// </summary>
        private async Task ReloadTireProductsIfRequired()
        {
            if (this.untrackedInspection == null)
            {
                return;
            }

            var inspectionNewCasingIds = this.untrackedInspection.Details.Where(d => d.FleetNewTireId.HasValue).Select(d => d.FleetNewTireId.Value).Distinct();
            var inspectionNewRetreadIds = this.untrackedInspection.Details.Where(d => d.FleetRetreadId.HasValue).Select(d => d.FleetRetreadId.Value).Distinct();

            if (inspectionNewCasingIds.Except(this.fleetNewTires.Select(t => t.Id)).Any())
            {
                this.fleetNewTires = await this.fleetService.GetFleetNewTiresWithoutUnknownCasingAsync(this.fleet.Id);
            }

            if (inspectionNewRetreadIds.Except(this.fleetRetreads.Select(t => t.Id)).Any())
            {
                this.fleetRetreads = await this.fleetService.GetFleetRetreadsAsync(this.fleet.Id);
            }
        }

        /// <summary>
        /// Used as the position filter: true for any non-spare position, and true for spare
        /// positions only when the vehicle allows spare tracking; a null vehicle counts as not
        /// allowing it.
        /// </summary>
        private bool IsSpare(VehicleLayoutMountingPosition position)
        {
            return (this.Vehicle?.AllowSpareTracking ?? false) || !position.IsSpareTire;
        }
    }
}
