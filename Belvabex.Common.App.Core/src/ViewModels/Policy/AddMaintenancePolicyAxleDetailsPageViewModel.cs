/*
 * Drives a step-by-step editor for a maintenance policy's per-axle standards. The page walks an
 * index through PolicyAdapter.VehicleDefaultStandards and shows pressure, critical pressure, pull
 * point and retread values for one axle at a time, validating them as they change. MvvmCross calls
 * Prepare with the navigation args first. Initialize then loads the fleet's pressure and tread
 * depth units, builds the validation runner, loads the first standard and draws the vehicle
 * layout. Moving between axles writes the edited values back into the standard being left before
 * loading the next one. On the last axle the forward command becomes Save, which returns a vehicle
 * policy, or saves a fleet policy, resolves duplicates, re-downloads fleet data and closes with a
 * policy id.
 */
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Belvabex.Common.App.Core.Dialogs;
using Belvabex.Common.App.Core.Models;
using Belvabex.Common.App.Core.Utilities;
using Belvabex.Common.App.Core.ViewModels.NavigationArgs.Policies;
using Belvabex.Common.App.Core.ViewModels.Policy.Adapters;
using Belvabex.Common.App.Core.ViewModels.Policy.Validators;
using Belvabex.Common.App.Core.ViewModels.Profile;
using Belvabex.ToolboxTouch.Domain.Enums;
using Belvabex.ToolboxTouch.Domain.Interfaces.Platform;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services.Formatting;
using Belvabex.ToolboxTouch.Domain.Model;
using Belvabex.ToolboxTouch.Domain.Model.Interfaces;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

namespace Belvabex.Common.App.Core.ViewModels.Policy
{
    public class AddMaintenancePolicyAxleDetailsPageViewModel :
        MvxViewModel<AddPolicyAxleDetailNavigationArgs, PolicyNavigationReturnArgs>
    {
        private readonly IResourceLoader resourceLoader;
        private readonly IDialogManager dialogManager;
        private readonly IFleetService fleetService;
        private readonly IMvxNavigationService navigationService;
        private readonly IPressureFormatService pressureFormatService;
        private readonly ITreadDepthFormatService treadDepthFormatService;
        private readonly IVehicleService vehicleService;
        private readonly IPlatformService platformService;
        private readonly IAccountService accountService;
        /// <summary>
        /// The standard currently being edited; it is always the entry of VehicleDefaultStandards
        /// at currentFleetVehicleDefaultStandardIndex, kept in step by Initialize, GoForward and
        /// GoBack.
        /// </summary>
        private IVehicleStandard currentFleetVehicleDefaultStandard;
        /// <summary>
        /// Zero-based cursor into PolicyAdapter.VehicleDefaultStandards. It ranges from 0 to Count
        /// - 1 and moves by one step at a time.
        /// </summary>
        private int currentFleetVehicleDefaultStandardIndex = 0;

        private double? pressureValue;
        private double? criticalPressureValue;
        private string pressureErrorLabel;
        private string criticalPressureErrorLabel;
        private bool allowRetread;
        /// <summary>
        /// Taken from the navigation args; when true, the pre-save duplicate dialog is skipped and
        /// duplicates are handled after the save instead.
        /// </summary>
        private bool hasPresetDetails;
        private PressureUnit pressureUnit;
        private TreadDepthUnit treadDepthUnit;
        private double? pullPointValue;
        private string pullPointErrorLabel;
        private AddPolicyDetailValidationRunner validationRunner;
        private IMvxCommand goForwardCommand;

        public AddMaintenancePolicyAxleDetailsPageViewModel(IResourceLoader resourceLoader,
            IDialogManager dialogManager,
            IFleetService fleetService,
            IVehicleLayoutUserControlViewModel vehicleLayoutViewModel,
            IMvxNavigationService navigationService,
            IPressureFormatService pressureFormatService,
            ITreadDepthFormatService treadDepthFormatService,
            IVehicleService vehicleService,
            IPlatformService platformService,
            IAccountService accountService)
        {
            this.resourceLoader = resourceLoader;
            this.dialogManager = dialogManager;
            this.fleetService = fleetService;
            VehicleLayoutViewModel = vehicleLayoutViewModel;
            this.navigationService = navigationService;
            this.pressureFormatService = pressureFormatService;
            this.treadDepthFormatService = treadDepthFormatService;
            this.vehicleService = vehicleService;
            this.platformService = platformService;
            this.accountService = accountService;
            // GoForwardCommand is not created here; it stays null until Initialize calls
            // GoForwardResolver.
            GoBackCommand = new MvxAsyncCommand(GoBack);
            CopyToNextAxleCommand = new MvxCommand(CopyToNextAxle);
            UserCultureInfo = accountService.CurrentUserCultureInfo;
        }

        public IMvxAsyncCommand GoBackCommand { get; private set; }

        public IMvxCommand CopyToNextAxleCommand { get; private set; }

        public VehicleDefaultToPolicyAdapter PolicyAdapter { get; set; }

        public IVehicleLayoutUserControlViewModel VehicleLayoutViewModel { get; }

        public int FleetId { get; private set; }
        public CultureInfo UserCultureInfo { get; }

        public PressureUnit PressureUnit
        {
            get => pressureUnit;
            set
            {
                // Both pressure labels embed the unit name, so they are refreshed whenever the
                // unit changes.
                SetProperty(ref pressureUnit, value);
                RaisePropertyChanged(nameof(PressureLabel));
                RaisePropertyChanged(nameof(CriticalPressureLabel));
            }
        }

        public TreadDepthUnit TreadDepthUnit
        {
            get => treadDepthUnit;
            set
            {
                SetProperty(ref treadDepthUnit, value);
                // PullPointPrompt reads its unit string from treadDepthFormatService rather than
                // from this property, so the service must be updated before this setter runs, as
                // SetupTreadDepthUnit does.
                RaisePropertyChanged(nameof(PullPointPrompt));
            }
        }

        /// <summary>
        /// Uses the current standard, so it throws until Initialize has assigned one.
        /// </summary>
        public string Title => $"{resourceLoader.GetString("Axle")} {currentFleetVehicleDefaultStandard.AxleCode}";

        public string PressureLabel =>
            $"{resourceLoader.GetString("Pressure")} ({resourceLoader.GetString(PressureUnit.ToString())})";

        public string CriticalPressureLabel =>
            $"{resourceLoader.GetString("CriticalPressure")} ({resourceLoader.GetString(PressureUnit.ToString())})";

        public string Hint => "--";

        /// <summary>
        /// Computed from the index and raises no change of its own; ChangeDefaultStandard refreshes
        /// it through RaiseAllPropertiesChanged.
        /// </summary>
        public bool CanShowCopyNextAxle => !IsLastAxle;

        public string CopyNextAxleLabel => resourceLoader.GetString("CopyNextAxle");

        public string PressureErrorLabel
        {
            get => pressureErrorLabel;
            set => SetProperty(ref pressureErrorLabel, value);
        }

        public string CriticalPressureErrorLabel
        {
            get => criticalPressureErrorLabel;
            set => SetProperty(ref criticalPressureErrorLabel, value);
        }

        public double? PressureValue
        {
            get => pressureValue;
            set
            {
                // A value is passed through the format service before being stored, while null is
                // stored as is. Every set reruns the default validation, so validationRunner must
                // already exist; Initialize creates it before AssignInitialValues first sets this.
                pressureValue = value.HasValue
                    ? pressureFormatService.GetUncappedPressureByUserPreference(value.Value)
                    : value;
                RaisePropertyChanged(nameof(PressureValue));
                Validate();
            }
        }

        public double? CriticalPressureValue
        {
            get => criticalPressureValue;
            set
            {
                // Same conversion and validation path as PressureValue.
                criticalPressureValue = value.HasValue
                    ? pressureFormatService.GetUncappedPressureByUserPreference(value.Value)
                    : value;
                RaisePropertyChanged(nameof(CriticalPressureValue));
                Validate();
            }
        }

        /// <summary>
        /// With three standards, only index 2 is the last axle; with a single standard, index 0 is
        /// both first and last, so the page opens straight into Save.
        /// </summary>
        public bool IsLastAxle => currentFleetVehicleDefaultStandardIndex == ZeroBasedStandardsCount;

        private int ZeroBasedStandardsCount => PolicyAdapter.VehicleDefaultStandards.Count - 1;
        public string AllowRetreadPrompt => resourceLoader.GetString("AllowRetread");

        public bool AllowRetreadValue
        {
            get => allowRetread;
            set
            {
                allowRetread = value;
                RaisePropertyChanged(nameof(AllowRetreadValue));
            }
        }

        public string PullPointPrompt =>
            $"{resourceLoader.GetString("PullPointTextBlock")} ({treadDepthFormatService.GetTreadDepthUnitString()})";

        public double? PullPointValue
        {
            get => pullPointValue;
            set
            {
                // Converted through the tread depth format service before storing, with null kept;
                // validation reruns on every set.
                pullPointValue = value.HasValue
                    ? treadDepthFormatService.GetParseTreadDepth(value.Value)
                    : value;
                RaisePropertyChanged(nameof(PullPointValue));
                Validate();
            }
        }

        public string PullPointErrorLabel
        {
            get => pullPointErrorLabel;
            set => SetProperty(ref pullPointErrorLabel, value);
        }

        public IMvxCommand GoForwardCommand
        {
            get => goForwardCommand;
            // SetProperty raises the change, so bound views pick up the new command when
            // GoForwardResolver swaps it.
            private set => SetProperty(ref goForwardCommand, value);
        }

        public override void Prepare(AddPolicyAxleDetailNavigationArgs navigationArgs)
        {
            // An adapter passed in is reused as the same object; any other policy is wrapped in a
            // new adapter.
            var vehicleDefaultToPolicyAdapter = navigationArgs.Policy as VehicleDefaultToPolicyAdapter;
            PolicyAdapter = vehicleDefaultToPolicyAdapter ??
                            new VehicleDefaultToPolicyAdapter(navigationArgs.Policy);
            FleetId = navigationArgs.FleetId;
            hasPresetDetails = navigationArgs.HasPresetDetails;
        }

        public override async Task Initialize()
        {
            // Order matters: the units are set up before the runner and the initial values, and
            // the setters used by AssignInitialValues call Validate on the runner. The indexer at
            // index 0 requires at least one standard.
            await base.Initialize();
            await SetupPressureUnit();
            await SetupTreadDepthUnit();
            validationRunner = new AddPolicyDetailValidationRunner(resourceLoader, this);
            currentFleetVehicleDefaultStandard =
                PolicyAdapter.VehicleDefaultStandards[currentFleetVehicleDefaultStandardIndex];
            AssignInitialValues();
            await SetupVehicleLayoutViewModel();
            GoForwardResolver();
        }

        private async Task SetupVehicleLayoutViewModel()
        {
            // The layout is redrawn before the axle focus is set at the end, so the focus applies
            // to the newly drawn layout.
            await VehicleLayoutViewModel.RedrawLayoutAsync(PolicyAdapter.FleetVehicleLayout.VehicleLayout.Id);
            VehicleLayoutViewModel.LayoutDisplayOrientation = VehicleLayoutDisplayOrientation.Portrait;
            VehicleLayoutViewModel.SetDefaults(new VehicleLayoutControlColorScheme
            {
                DefaultTextColor = "#808080",
                DefaultBorderColor = "#808080",
                DefaultBackGroundColor = "#FFFFFF",
                FocusedBackGroundColor = "#64A3D3",
                FocusedBorderColor = "#64A3D3",
                FocusedTextColor = "#FFFFFF",
                ConditionTextColor = "#FFFFFF",
                CompleteInspectionColor = "#00801A",
                WarningConditionBackgroundColor = "#FF8B03",
                CriticalConditionBackgroundColor = "#CF3135"
            });
            UpdateVehicleLayoutAxleFocused();
        }

        private async Task SetupTreadDepthUnit()
        {
            // FleetId comes from Prepare, which MvvmCross runs before Initialize.
            var treadDepthUnit = await fleetService.GetCountryTreadDepthUnitByFleetIdAsync(FleetId);
            treadDepthFormatService.SetTreadDepthUnit(treadDepthUnit);
            TreadDepthUnit = treadDepthUnit;
        }

        private async Task SetupPressureUnit()
        {
            var pressureUnit = await fleetService.GetCountryPressureUnitByFleetIdAsync(FleetId);
            pressureFormatService.SetPressureUnit(pressureUnit);
            PressureUnit = pressureUnit;
        }

        private void AssignInitialValues()
        {
            // Values go through the property setters, so each is converted and validated as the
            // user would see it.
            PressureValue = currentFleetVehicleDefaultStandard.Pressure;
            CriticalPressureValue = currentFleetVehicleDefaultStandard.MinPSI;
            PullPointValue = currentFleetVehicleDefaultStandard.Pullpoint;
            AllowRetreadValue = currentFleetVehicleDefaultStandard.AllowRetread;
        }

        private bool IsNotFirstAxle()
        {
            return currentFleetVehicleDefaultStandardIndex != 0;
        }

        private void GoForwardResolver()
        {
            // Only the last axle saves; every earlier axle advances. For example, with three
            // standards indices 0 and 1 get GoForward and index 2 gets Save.
            if (IsLastAxle)
            {
                GoForwardCommand = new MvxAsyncCommand(Save);
                return;
            }

            GoForwardCommand = new MvxCommand(GoForward);
        }

        private bool IsInValidToMoveForward()
        {
            // Both results are stored before combining, so both validations always run and both
            // sets of error labels are refreshed, even when the first fails.
            var pressureHasErrors = !validationRunner.RunDefaultValidation();
            var criticalPressureHasErrors = !validationRunner.RunRequiredValidation();
            return pressureHasErrors ||  criticalPressureHasErrors;
        }

        private async Task Save()
        {
            // The edited values are written into the current standard before validating, so the
            // adapter holds them whatever the outcome.
            AssignCurrentValuesToViewModel();
            if (!await IsValidToSave()) { return; }

            if (PolicyAdapter.IsVehiclePolicy)
            {
                await ReturnVehiclePolicy();
                return;
            }

            await SaveFleetPolicy();

        }

        private async Task<bool> IsValidToSave()
        {
            if (IsInValidToMoveForward()) { return false; }

            // Only fleet policies need the network here; a vehicle policy is returned to the
            // caller without any connectivity check.
            if (PolicyAdapter.IsFleetPolicy && !await platformService.IsConnectedToNetwork())
            {
                await ShowNoInternetDialog();
                return false;
            }

            return true;
        }

        private async Task ReturnVehiclePolicy()
        {
            // Closes with id 0 and the adapter's vehicle default, leaving any saving to the
            // caller.
            await navigationService.Close(this,
                new FullPolicyNavigationReturnArgs(0, PolicyAdapter.GetVehicleDefault()));
        }

        private async Task SaveFleetPolicy()
        {
            // Matches are looked up before the save so that the pre-sync check can offer the
            // existing policy, and they are reused later by the post-sync check.
            var matchingPolicies = await fleetService.GetPolicyIdsWithMatchingDetails(PolicyAdapter.GetFleetVehicleDefault());
            if (await HasPreSyncDuplicatePolicy(matchingPolicies)) { return;}

            var saveResult = await SaveFleetVehicleDefault();
            if (await IsUnsuccessfulSave(saveResult)) { return; }

            // The download runs before the duplicate-name and duplicate-details results are
            // examined. If it fails, nothing navigates and the page stays open.
            var successfulDownSync = await IsSyncPolicyDependentObjectsSuccessful();
            if (await HasPostSyncDuplicatePolicy(matchingPolicies, saveResult)) { return; }

            // Reached when the save succeeded, or when a details duplicate was reported and the
            // user did not pick Cancel; the page then closes with the saved default's id.
            if (successfulDownSync) { await NavigateToMaintenancePolicyDetail(saveResult.Item2.Id); }
        }

        private async Task<bool> IsUnsuccessfulSave((SaveError.SaveStatus, FleetVehicleDefault) saveResult)
        {
            // Only FleetTruckSaveFailed counts as a failure here; duplicate statuses pass through
            // to HasPostSyncDuplicatePolicy.
            if (saveResult.Item1 != SaveError.SaveStatus.FleetTruckSaveFailed) {return false;}

            var errorDialog = new OkDialog(dialogManager, resourceLoader, "SaveError");
            await errorDialog.ExecuteAsync();
            return true;
        }

        private async Task<bool> HasPreSyncDuplicatePolicy(System.Collections.Generic.List<int> matchingPolicies)
        {
            // There is no dialog when nothing matches or when details were preset.
            if (!matchingPolicies.Any() || hasPresetDetails) { return false; }

            var result = await ShowDialogDuplicatePolicyExists();
            // A Cancel response ends the save with the page still open; any other response closes
            // the page with the first matching policy's id.
            if (result.Response == DialogResponse.Cancel) { return true; }

            await NavigateToMaintenancePolicyDetail(matchingPolicies.First());
            return true;
        }

        private async Task<bool> HasPostSyncDuplicatePolicy(System.Collections.Generic.List<int> matchingPolicies,
            (SaveError.SaveStatus, FleetVehicleDefault) saveResult)
        {
            // With preset details a details duplicate is only reported by the save. The matches
            // are queried again, and when the first one carries the same name the user is sent to
            // that policy without a dialog.
            if (hasPresetDetails && saveResult.Item1 == SaveError.SaveStatus.DuplicatePolicyDetails)
            {
                var currentMatchingPolicies = await fleetService.GetPolicyIdsWithMatchingDetails(PolicyAdapter.GetFleetVehicleDefault());
                var policyName = PolicyAdapter.Name;
                var existingPolicy = currentMatchingPolicies.Any()
                    ? await fleetService.GetFullPolicyByFleetVehicleDefaultId(currentMatchingPolicies.First())
                    : null;
                // When the names differ, control falls through to the checks below, which show the
                // duplicate-details dialog.
                if (existingPolicy != null && policyName == existingPolicy.Name)
                {
                    await NavigateToMaintenancePolicyDetail(currentMatchingPolicies.First());
                    return true;
                }
            }

            if (saveResult.Item1 == SaveError.SaveStatus.DuplicatePolicyName)
            {
                // A duplicate name shows a message, then closes the page with id 0.
                var dialog = new OkDialog(dialogManager, resourceLoader, "DuplicatePolicyNameInTouch");
                await dialog.ExecuteAsync();
                await navigationService.Close(this, new PolicyNavigationReturnArgs(0));
                return true;
            }

            if (saveResult.Item1 != SaveError.SaveStatus.DuplicatePolicyDetails) { return false; }

            var result = await ShowDialogDuplicatePolicyExists();
            // Returning true on Cancel stops SaveFleetPolicy; returning false lets it navigate to
            // the saved default's id.
            if (result.Response == DialogResponse.Cancel) { return true; }

            return false;
        }

        private async Task<(SaveError.SaveStatus, FleetVehicleDefault)> SaveFleetVehicleDefault()
        {
            var result = await fleetService.AddFleetVehicleDefault(PolicyAdapter.GetSanitizedFleetVehicleDefault(), FleetId);
            // The standards are reset from the fleet vehicle default after every save attempt,
            // whatever the returned status.
            PolicyAdapter.ResetVehicleDefaultStandardsFromFleetVehicleDefault();
            return result;
        }

        private async Task ShowNoInternetDialog()
        {
            var dialog = new OkDialog(dialogManager, resourceLoader, "InternetRequiredCheckConnection");
            await dialog.ExecuteAsync();
        }

        private async Task NavigateToMaintenancePolicyDetail(int matchingPolicyId)
        {
            // Looks up the full policy for the id and closes this page, returning that policy's
            // own id to the caller.
            var tempPolicy = new ProfileMaintenancePolicyViewModel(
                await fleetService.GetFullPolicyByFleetVehicleDefaultId(matchingPolicyId), resourceLoader);

            if (tempPolicy != null)
            {
                await navigationService.Close(this,
                    new PolicyNavigationReturnArgs(tempPolicy.Policy.Id));
            }
        }

        private async Task<DialogResult> ShowDialogDuplicatePolicyExists()
        {
            var message = resourceLoader.GetString("DuplicatePolicyExists");
            // Cancel is relabelled with the "Continue" resource and Discard with
            // "DiscardViewDuplicatePolicy"; callers test only for Cancel.
            var customizedButtons = new System.Collections.Generic.Dictionary<DialogResponse, string>()
            {
                {DialogResponse.Cancel, resourceLoader.GetString("Continue")},
                {DialogResponse.Discard, resourceLoader.GetString("DiscardViewDuplicatePolicy")}
            };

            return await dialogManager.ShowMessageAsync(message, string.Empty,
                DialogButton.DiscardCancel, customizedButtons);
        }

        private void GoForward()
        {
            // If validation fails, nothing moves. CopyToNextAxle relies on the unchanged index to
            // detect this.
            if (IsInValidToMoveForward()) { return; }

            if (currentFleetVehicleDefaultStandardIndex != ZeroBasedStandardsCount)
            {
                // For example, with three standards, index 1 becomes 2; the resolver then swaps
                // the forward command to Save.
                currentFleetVehicleDefaultStandardIndex++;
                ChangeDefaultStandard(PolicyAdapter.VehicleDefaultStandards[
                    currentFleetVehicleDefaultStandardIndex]);
                UpdateVehicleLayoutAxleFocused();
                GoForwardResolver();
            }
        }

        private async Task GoBack()
        {
            // Stepping back does not validate, so invalid values can be left on an axle while
            // going back.
            if (IsNotFirstAxle())
            {
                currentFleetVehicleDefaultStandardIndex--;
                ChangeDefaultStandard(PolicyAdapter.VehicleDefaultStandards[
                    currentFleetVehicleDefaultStandardIndex]);
                UpdateVehicleLayoutAxleFocused();
                GoForwardResolver();
            }
            else
            {
                // On the first axle the current values are written back before the page closes
                // with empty return args.
                AssignCurrentValuesToViewModel();
                await navigationService.Close(this, new PolicyNavigationReturnArgs());
            }
        }

        private void CopyToNextAxle()
        {
            var prevValue = currentFleetVehicleDefaultStandardIndex;

            // GoForward saves the current axle's values into its standard before loading the next
            // one, so the previous standard holds the latest edits when they are copied below.
            GoForward();

            // An unchanged index means validation failed or this was already the last axle, so
            // there is nothing to copy into.
            if (currentFleetVehicleDefaultStandardIndex == prevValue) { return; }

            // These values overwrite what was just loaded for the new axle. For example, a
            // pressure of 100 on axle 1 appears on axle 2, and it reaches axle 2's standard only
            // when that axle is next written back.
            PressureValue = PolicyAdapter.VehicleDefaultStandards[
                prevValue].Pressure;
            CriticalPressureValue = PolicyAdapter.VehicleDefaultStandards[
                prevValue].MinPSI;
            PullPointValue = PolicyAdapter.VehicleDefaultStandards[
                prevValue].Pullpoint;
            AllowRetreadValue = PolicyAdapter.VehicleDefaultStandards[
                prevValue].AllowRetread;
        }

        private void UpdateVehicleLayoutAxleFocused()
        {
            // The layout numbers axles from 1, so index 0 focuses axle 1.
            VehicleLayoutViewModel.SetCurrentSelectedAxle(currentFleetVehicleDefaultStandardIndex + 1);
            VehicleLayoutViewModel.SetAxlePositionToFocused(currentFleetVehicleDefaultStandardIndex + 1);
        }

        private void ChangeDefaultStandard(IVehicleStandard standard)
        {
            // The outgoing standard must be written first; assigning the new standard before this
            // line would store the edits into the wrong axle.
            AssignCurrentValuesToViewModel();
            currentFleetVehicleDefaultStandard = standard;
            PressureValue = currentFleetVehicleDefaultStandard.Pressure;
            CriticalPressureValue = currentFleetVehicleDefaultStandard.MinPSI;
            PullPointValue = currentFleetVehicleDefaultStandard.Pullpoint;
            AllowRetreadValue = currentFleetVehicleDefaultStandard.AllowRetread;
            // Title, IsLastAxle and CanShowCopyNextAxle are computed from the index and standard,
            // so a full refresh is needed for the view to follow.
            RaiseAllPropertiesChanged();
        }

        private void AssignCurrentValuesToViewModel()
        {
            // Copies the four edited values from the page into the current standard; this is the
            // only way edits reach the adapter.
            currentFleetVehicleDefaultStandard.Pressure = PressureValue;
            currentFleetVehicleDefaultStandard.MinPSI = CriticalPressureValue;
            currentFleetVehicleDefaultStandard.Pullpoint = PullPointValue;
            currentFleetVehicleDefaultStandard.AllowRetread = AllowRetreadValue;
        }

        private void Validate()
        {
            // Only the default validation runs on each edit; the required validation runs only
            // when moving forward or saving.
            validationRunner.RunDefaultValidation();
        }

        private async Task<bool> IsSyncPolicyDependentObjectsSuccessful()
        {
            // Connectivity is checked again after the save, because the downloads below need the
            // network; a false result keeps SaveFleetPolicy from navigating.
            if (!await platformService.IsConnectedToNetwork())
            {
                await ShowNoInternetDialog();
                return false;
            }

            dialogManager.ShowBusyIndicator(resourceLoader.GetString("Loading"), "", true);
            // The four downloads run concurrently, and the indicator is hidden once all of them
            // have completed.
            await Task.WhenAll(
                vehicleService
                    .DownloadAllFleetVehicleDefaultsAsync(FleetId),
                vehicleService
                    .DownloadAllFleetVehicleDefaultStandardsAsync(FleetId),
                fleetService.DownloadFleetVehicleLayoutsAsync(FleetId),
                vehicleService
                    .DownloadFleetVehicleSizeGroupsAsync(FleetId));
            dialogManager.HideBusyIndicator();
            return true;
        }
    }
}
