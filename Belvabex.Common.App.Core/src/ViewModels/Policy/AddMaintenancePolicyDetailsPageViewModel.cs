/*
 * Drives the first page of adding or editing a maintenance policy. It collects the name, vehicle
 * layout, permitted tire sizes, warning and critical limits and pressure mismatch tolerances, then
 * hands the policy on to the axle details page. Prepare wraps the incoming policy, or a new empty
 * one, in a VehicleDefaultToPolicyAdapter that every later step reads and writes. Initialize then
 * loads the fleet's layouts, pressure unit and mismatch defaults before any presets are applied.
 * Each editable setter reruns the validator and refreshes the per-field error texts, and GoForward
 * copies the values onto the adapter, validates, may sync fleet data and navigates onward.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Belvabex.Common.App.Core.Dialogs;
using Belvabex.Common.App.Core.Languages;
using Belvabex.Common.App.Core.ModelExtensionMethods;
using Belvabex.Common.App.Core.Utilities;
using Belvabex.Common.App.Core.ViewModels.NavigationArgs.Policies;
using Belvabex.Common.App.Core.ViewModels.Policy.Adapters;
using Belvabex.Common.App.Core.ViewModels.Policy.Validators;
using Belvabex.Common.App.Core.ViewModels.Profile;
using Belvabex.Common.App.Core.ViewModels.Selection;
using Belvabex.Common.App.Core.ViewModels.Selection.Models;
using Belvabex.ToolboxTouch.Domain.Helpers;
using Belvabex.ToolboxTouch.Domain.Interfaces.Platform;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services.Formatting;
using Belvabex.ToolboxTouch.Domain.Model;
using Belvabex.ToolboxTouch.Domain.Model.Interfaces;
using FluentValidation.Results;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

namespace Belvabex.Common.App.Core.ViewModels.Policy
{
    /// <summary>
    /// Carries two result types. GoClose closes with an empty FullPolicyNavigationReturnArgs, while
    /// the forward path closes with the PolicyNavigationReturnArgs returned by the axle page.
    /// </summary>
    public class AddMaintenancePolicyDetailsPageViewModel : MvxViewModel<AddPolicyNavigationArgs, PolicyNavigationReturnArgs>, IMvxViewModel<AddPolicyNavigationArgs, FullPolicyNavigationReturnArgs>
    {
        #region Constants

        /// <summary>
        /// Longest text the rename dialog in GoModifyPolicyNameCommand accepts.
        /// </summary>
        private const int MAX_TEXT_LENGTH = 200;
        /// <summary>
        /// Starting limits in percent, used for a new policy and as the fallback when a preset
        /// policy has no limit of its own.
        /// </summary>
        private const int WARNING_VALUE_DEFAULT = 10;
        private const int CRITICAL_VALUE_DEFAULT = 20;

        #endregion
        #region Dependency

        readonly IMvxNavigationService navigationService;
        readonly ISelectableObjectFactory selectableObjectFactory;
        readonly IResourceLoader resourceLoader;
        readonly IDialogManager dialogManager;
        readonly IFleetService fleetService;
        readonly IVehicleService vehicleService;
        readonly IPressureFormatService pressureFormatService;
        readonly IPlatformService platformService;
        readonly IAccountService accountService;

        /// <summary>
        /// Set in Prepare, so Prepare must run before anything reads it. Every preset, selection
        /// and apply step goes through it, and it is passed on to the axle page.
        /// </summary>
        public VehicleDefaultToPolicyAdapter PolicyAdapter { get; set; }
        #endregion

        #region Private Backing Fields

        /// <summary>
        /// Chassis text of the chosen layout; it is shown on the page, forms the first half of the
        /// generated name and is validated under its own property name.
        /// </summary>
        private string vehicleLayoutValue;
        private string permittedTireSizesValue;
        private string policyName;
        private int fleetId;
        /// <summary>
        /// Field initializers bypass the setters, so these defaults appear without a validation
        /// run.
        /// </summary>
        private int? warningValue = WARNING_VALUE_DEFAULT;
        private int? criticalValue = CRITICAL_VALUE_DEFAULT;
        private double? dualPressureMismatchValue;
        /// <summary>
        /// Filled in Initialize and read both by GetValidator and by the mismatch fallback in the
        /// preset methods, so it must be set before either runs.
        /// </summary>
        private IMismatchValidation pressureMismatchDefaults;
        /// <summary>
        /// True only when Prepare received an existing policy; it selects the preset path in
        /// Initialize and is forwarded to the axle page.
        /// </summary>
        private bool shouldLoadPresets;
        private bool isVehicleLayoutEnabled;
        private bool isPermittedTireSizeGroupEnabled;
        private PressureUnit fleetCountryPressureUnit;
        private string criticalLimitValueError;
        private string policyNameValueError;
        private string warningLimitValueError;
        private string vehicleLayoutValueError;
        private string pressureMismatchValueError;
        private string axlePressureMismatchValueError;
        private string maxDaysBetweenInspectionError;
        /// <summary>
        /// Loaded once in Initialize; every layout lookup searches only this list.
        /// </summary>
        private List<FleetVehicleLayout> fleetVehicleLayouts;
        /// <summary>
        /// Rebuilt by RefreshTireSizeGroups for the current layout. SetPermittedTireSizeGroup
        /// searches only this list, so it has to be refreshed after the layout changes.
        /// </summary>
        private List<FleetVehicleSizeGroupRef> fleetVehicleSizeGroupRefs;
        private ValidationResult validationResult;

        #endregion

        #region Public Properties
        /// <summary>
        /// The setter raises CanExecuteChanged so the bound selection command is enabled or
        /// disabled together with the flag.
        /// </summary>
        public bool IsVehicleLayoutEnabled
        {
            get { return isVehicleLayoutEnabled; }
            set
            {
                SetProperty(ref isVehicleLayoutEnabled, value);
                VehicleLayoutSelectionCommand.RaiseCanExecuteChanged();
            }
        }

        public bool IsPermittedTireSizeGroupEnabled
        {
            get { return isPermittedTireSizeGroupEnabled; }
            set
            {
                SetProperty(ref isPermittedTireSizeGroupEnabled, value);
                PermittedTireSizesSelectionCommand.RaiseCanExecuteChanged();
            }
        }

        public string VehicleLayoutLabelText => resourceLoader.GetString(ResourceConstants.VehicleLayout);
        public string PermittedTireSizesLabelText => resourceLoader.GetString(ResourceConstants.TireSizes);
        public string CriticalLimitPrompt => resourceLoader.GetString(ResourceConstants.CriticalLimit) + " (%)";
        public string MaintenanceStandardsHeader => resourceLoader.GetString(ResourceConstants.MaintenanceStandardsAndTolerances);
        public PressureUnit FleetCountryPressureUnit
        {
            get => fleetCountryPressureUnit;
            private set => SetProperty(ref fleetCountryPressureUnit, value);
        }
        /// <summary>
        /// Read from the account service on every access rather than cached.
        /// </summary>
        public CultureInfo UserCulture => accountService.CurrentUserCultureInfo;
        public string Hint => "--";
        /// <summary>
        /// Computed, so the PolicyNameValue setter raises its change notification explicitly.
        /// </summary>
        public bool IsPolicyNameValueEdited => !string.IsNullOrEmpty(PolicyNameValue);
        public bool IsPermittedTireSizeValueEdited => !string.IsNullOrEmpty(permittedTireSizesValue);
        public string PolicyNamePrompt => resourceLoader.GetString(ResourceConstants.Name);
        public string PolicyNamePlaceholderPrompt => resourceLoader.GetString(ResourceConstants.Name);
        public string WarningLimitPrompt => resourceLoader.GetString(ResourceConstants.WarningLimit) + " (%)";
        public string Title => resourceLoader.GetString(ResourceConstants.PolicyDetails);
        public string PressureMismatchPrompt => resourceLoader.GetString(ResourceConstants.DualPressureMismatch);
        public string AxlePressureMismatchPrompt => resourceLoader.GetString(ResourceConstants.AxlePressureMismatch);
        public string MaxDaysBetweenInspectionPrompt => resourceLoader.GetString(ResourceConstants.VehicleNotSeen);

        /// <summary>
        /// Delegates to the adapter; SetupPresets and GoForward use it to choose between the
        /// vehicle and fleet paths.
        /// </summary>
        public bool IsVehiclePolicy => PolicyAdapter.IsVehiclePolicy;

        public string AxlePressureMismatchValueError
        {
            get => axlePressureMismatchValueError;
            set => SetProperty(ref axlePressureMismatchValueError, value);
        }

        public string CriticalLimitValueError
        {
            get => criticalLimitValueError;
            set => SetProperty(ref criticalLimitValueError, value);
        }

        public string MaxDaysBetweenInspectionValueError
        {
            get => maxDaysBetweenInspectionError;
            set => SetProperty(ref maxDaysBetweenInspectionError, value);
        }

        public string PressureMismatchValueError
        {
            get => pressureMismatchValueError;
            set => SetProperty(ref pressureMismatchValueError, value);
        }

        public string PolicyNameValueError
        {
            get => policyNameValueError;
            set => SetProperty(ref policyNameValueError, value);
        }

        public string WarningLimitValueError
        {
            get => warningLimitValueError;
            set => SetProperty(ref warningLimitValueError, value);
        }
        public string VehicleLayoutValueError
        {
            get => vehicleLayoutValueError;
            set => SetProperty(ref vehicleLayoutValueError, value);
        }

        #endregion

        #region Commands

        public IMvxAsyncCommand GoBackCommand { get; private set; }
        public IMvxAsyncCommand GoForwardCommand { get; private set; }

        public IMvxAsyncCommand PermittedTireSizesSelectionCommand { get; private set; }

        public IMvxAsyncCommand ModifyPolicyNameCommand { get; private set; }

        #endregion
        #region Public Properties

        public string VehicleLayoutValue
        {
            get => vehicleLayoutValue;
            set => SetProperty(ref vehicleLayoutValue, value);
        }

        public string PermittedTireSizesValue
        {
            get => permittedTireSizesValue;
            set
            {
                SetProperty(ref permittedTireSizesValue, value);
                // The computed flag does not notify on its own, so it is raised here alongside the
                // value.
                RaisePropertyChanged(nameof(IsPermittedTireSizeValueEdited));
            }
        }

        public string PolicyNameValue
        {
            get => policyName;
            set
            {
                SetProperty(ref policyName, value);
                RaisePropertyChanged(nameof(IsPolicyNameValueEdited));
                // Any name change, whether typed or produced by UpdatePolicyName, reruns the
                // synchronous validator over the whole page.
                ValidateProperties();
            }
        }

        public int? WarningLimitValue
        {
            get => warningValue;
            set
            {
                SetProperty(ref warningValue, value);
                ValidateProperties();
            }
        }

        public int? CriticalLimitValue
        {
            get => criticalValue;
            set
            {
                SetProperty(ref criticalValue, value);
                ValidateProperties();
            }
        }

        /// <summary>
        /// Stored directly on the adapter rather than in a field. A non-null entry is passed
        /// through GetUncappedPressureByUserPreference before it is stored, and null is stored as
        /// null.
        /// </summary>
        public double? AxlePressureMismatchValue
        {
            get => PolicyAdapter.PressureDiffAcrossAxle;
            set
            {
                PolicyAdapter.PressureDiffAcrossAxle = value.HasValue ? pressureFormatService.GetUncappedPressureByUserPreference(value.Value) : value;
                RaisePropertyChanged(); ValidateProperties();
            }
        }

        /// <summary>
        /// Also lives on the adapter, stored as entered without conversion.
        /// </summary>
        public int? MaxDaysBetweenInspectionValue
        {
            get => PolicyAdapter.NoOfDaysVehicleNotSeen;
            set
            {
                PolicyAdapter.NoOfDaysVehicleNotSeen = value;
                RaisePropertyChanged(); ValidateProperties();
            }
        }

        public IMvxAsyncCommand VehicleLayoutSelectionCommand { get; private set; }

        /// <summary>
        /// Kept in a local field and copied to the adapter only in ApplyValuesToPolicy; a non-null
        /// entry is converted the same way as the axle value.
        /// </summary>
        public double? DualPressureMismatchValue
        {
            get => dualPressureMismatchValue;
            set
            {
                dualPressureMismatchValue = value.HasValue ? pressureFormatService.GetUncappedPressureByUserPreference(value.Value) : value;
                RaisePropertyChanged();
                ValidateProperties();
            }
        }

        #endregion

        public AddMaintenancePolicyDetailsPageViewModel(IResourceLoader resourceLoader,
                                                        IMvxNavigationService navigationService,
                                                        ISelectableObjectFactory selectableObjectFactory,
                                                        IDialogManager dialogManager,
                                                        IFleetService fleetService,
                                                        IVehicleService vehicleService,
                                                        IPressureFormatService pressureFormatService,
                                                        IPlatformService platformService,
                                                        IAccountService accountService)
        {
            this.resourceLoader = resourceLoader;
            this.navigationService = navigationService;
            this.selectableObjectFactory = selectableObjectFactory;
            this.dialogManager = dialogManager;
            this.fleetService = fleetService;
            this.vehicleService = vehicleService;
            this.pressureFormatService = pressureFormatService;
            this.platformService = platformService;
            this.accountService = accountService;

            // GoBack and GoForward are always executable. The two selection commands follow their
            // enabled flags, which UpdateEnabledState sets during Initialize.
            GoBackCommand = new MvxAsyncCommand(GoClose, canExecute: null);
            GoForwardCommand = new MvxAsyncCommand(GoForward, canExecute: null);
            VehicleLayoutSelectionCommand = new MvxAsyncCommand(GoVehicleLayoutSelectionCommand, () => IsVehicleLayoutEnabled);
            PermittedTireSizesSelectionCommand = new MvxAsyncCommand(GoPermittedTireSizesSelectionCommand, () => IsPermittedTireSizeGroupEnabled);
            ModifyPolicyNameCommand = new MvxAsyncCommand(GoModifyPolicyNameCommand);
        }
        
        /// <summary>
        /// MvvmCross calls Prepare with the navigation argument before Initialize. A null Policy
        /// means a new policy, so an empty FleetVehicleDefault is wrapped and presets are skipped;
        /// otherwise the given policy is wrapped and its values are loaded as presets.
        /// </summary>
        public override void Prepare(AddPolicyNavigationArgs parameter)
        {
            fleetId = parameter.FleetId;

            if (parameter.Policy == null)
            {
                PolicyAdapter = new VehicleDefaultToPolicyAdapter(new FleetVehicleDefault());
                shouldLoadPresets = false;
            }
            else
            {
                PolicyAdapter = new VehicleDefaultToPolicyAdapter(parameter.Policy);
                shouldLoadPresets = true;
            }
        }

        /// <summary>
        /// The order matters. Layouts are loaded first because the preset methods look layouts up
        /// in that list, and the pressure unit is given to the format service before the mismatch
        /// defaults are read from it. A new policy leaves both selectors enabled, while
        /// SetupPresets disables them.
        /// </summary>
        public override async Task Initialize()
        {
            await base.Initialize();
            this.fleetVehicleLayouts = await this.fleetService.GetFleetVehicleLayoutsAsync(this.fleetId);

            await this.SetupPressureUnit();
            // Also resets DualPressureMismatchValue to its default, which the preset methods may
            // then overwrite.
            this.PopulatePressureMismatchDefaults();

            if (this.shouldLoadPresets)
            {
                await this.SetupPresets();
            }
            else
            {
                this.UpdateEnabledState(enabledState: true);
            }
        }

        /// <summary>
        /// The fleet's country unit is handed to the shared format service that the mismatch
        /// setters and defaults go through.
        /// </summary>
        private async Task SetupPressureUnit()
        {
            FleetCountryPressureUnit = await fleetService.GetCountryPressureUnitByFleetIdAsync(fleetId);
            pressureFormatService.SetPressureUnit(FleetCountryPressureUnit);
        }

        private void UpdateEnabledState(bool enabledState)
        {
            this.IsPermittedTireSizeGroupEnabled = enabledState;
            this.IsVehicleLayoutEnabled = enabledState;
        }

        /// <summary>
        /// With no layout chosen, the list becomes empty without calling the service. Otherwise the
        /// fleet layout's own Id, not its VehicleLayout Id, selects the groups.
        /// </summary>
        private async Task RefreshTireSizeGroups()
        {
            IEnumerable<FleetVehicleSizeGroupRef> groups;

            if (PolicyAdapter.FleetVehicleLayout == null)
            {
                groups = new List<FleetVehicleSizeGroupRef>();
            }
            else
            {
                groups = await fleetService.GetFleetVehicleSizeGroupRefFor(PolicyAdapter.FleetVehicleLayout?.Id ?? 0);
            }

            fleetVehicleSizeGroupRefs = groups.ToList();
        }

        /// <summary>
        /// Fills the fields from the existing policy by the vehicle or fleet path, then disables
        /// both selectors on either path.
        /// </summary>
        private async Task SetupPresets()
        {
            if (IsVehiclePolicy)
            {
                SetupPresetsVehiclePolicy();
            }
            else
            {
                await SetupPresetsFleetPolicy();
            }

            this.UpdateEnabledState(enabledState: false);
        }

        /// <summary>
        /// The layout is set and its tire size groups refreshed first, so SetPermittedTireSizeGroup
        /// can find the stored group in the refreshed list. Missing limits fall back to 10 and 20,
        /// and a missing mismatch falls back to the unit default. The name is then rebuilt from
        /// layout and sizes, replacing whatever the policy had.
        /// </summary>
        private async Task SetupPresetsFleetPolicy()
        {
            await SetFleetVehicleLayout(PolicyAdapter.GetVehicleLayoutId());

            if (this.PolicyAdapter.FleetVehicleSizeGroupRefId.HasValue)
            {
                this.SetPermittedTireSizeGroup(this.PolicyAdapter.FleetVehicleSizeGroupRefId.Value);
            }

            this.WarningLimitValue = PolicyAdapter?.WarningLimit ?? WARNING_VALUE_DEFAULT;
            this.CriticalLimitValue = PolicyAdapter?.CriticalLimit ?? CRITICAL_VALUE_DEFAULT;
            this.DualPressureMismatchValue = PolicyAdapter?.MaxPressureMismatch ?? this.pressureMismatchDefaults.GetMismatchDefaultValue();

            this.UpdatePolicyName();
        }

        /// <summary>
        /// Unlike the fleet path, this sets the layout without refreshing tire size groups or
        /// rebuilding the name. It fills the default standards only when the adapter has none yet.
        /// </summary>
        private void SetupPresetsVehiclePolicy()
        {
            this.SetVehicleLayout(this.PolicyAdapter.GetVehicleLayoutId());
            if (this.PolicyAdapter.VehicleDefaultStandards == null)
            {
                this.PolicyAdapter.PopulateVehicleDefaultStandards();
            }

            this.WarningLimitValue = PolicyAdapter?.WarningLimit ?? WARNING_VALUE_DEFAULT;
            this.CriticalLimitValue = PolicyAdapter?.CriticalLimit ?? CRITICAL_VALUE_DEFAULT;
            this.DualPressureMismatchValue = PolicyAdapter?.MaxPressureMismatch ?? this.pressureMismatchDefaults.GetMismatchDefaultValue();
        }

        /// <summary>
        /// Joins the layout and tire size texts with one space and trims only the end. For example,
        /// "4x2" with empty sizes gives "4x2", while an empty layout with sizes "A" gives " A". The
        /// assignment goes through the validating setter.
        /// </summary>
        protected void UpdatePolicyName()
        {
            this.PolicyNameValue = $"{this.VehicleLayoutValue} {this.PermittedTireSizesValue}".TrimEnd();
        }

        /// <summary>
        /// The field is assigned before the property so that the validation the setter runs already
        /// sees the new defaults.
        /// </summary>
        private void PopulatePressureMismatchDefaults()
        {
            this.pressureMismatchDefaults = pressureFormatService.GetPressureUnitMismatchValidationByUserPreference();
            this.DualPressureMismatchValue = this.pressureMismatchDefaults.GetMismatchDefaultValue();
        }

        /// <summary>
        /// Offers every fleet layout by chassis name, with the current one preselected by its
        /// VehicleLayout Id. Picking a different layout clears the tire sizes first, since size
        /// groups belong to a layout. A result with no item but MadeSelection set clears both
        /// layout and sizes. The name is rebuilt afterwards in every case.
        /// </summary>
        private async Task GoVehicleLayoutSelectionCommand()
        {
            IEnumerable<Selectable> selectables = fleetVehicleLayouts.Select(f => new Selectable { DisplayText = f.VehicleLayout.Chassis, Id = f.VehicleLayout.Id, ImagePlaceholder = f.VehicleLayout.ImagePath });
            BaseSelectionArgs args = BaseSelectionArgs.Create(
                                            availableItems: selectables,
                                            currentSelection: selectables.FirstOrDefault(s => s.Id == PolicyAdapter.FleetVehicleLayout?.VehicleLayout?.Id),
                                            title: resourceLoader.GetString(ResourceConstants.VehicleLayout));

            BaseSelectionResult result = await navigationService.Navigate<SingleSelectionViewModel, BaseSelectionArgs, BaseSelectionResult>(args);

            if (result?.SelectedItem != null)
            {
                if (result.SelectedItem.Id != PolicyAdapter.FleetVehicleLayout?.VehicleLayout?.Id)
                {
                    this.ClearPermittedTireSizes();
                }

                // The selected Id is the VehicleLayout Id from the selectables above, which is the
                // key SetFleetVehicleLayout searches by.
                await this.SetFleetVehicleLayout(result.SelectedItem.Id.GetValueOrDefault());
            }
            else if (result.MadeSelection)
            {
                this.ClearVehicleLayout();
                this.ClearPermittedTireSizes();
            }
            UpdatePolicyName();
        }

        /// <summary>
        /// Sets the layout, reloads its tire size groups and repopulates the adapter's default
        /// standards, in that order.
        /// </summary>
        private async Task SetFleetVehicleLayout(int vehicleLayoutId)
        {
            SetVehicleLayout(vehicleLayoutId);
            await this.RefreshTireSizeGroups();
            this.PolicyAdapter.PopulateVehicleDefaultStandards();
        }

        /// <summary>
        /// Looks the layout up by VehicleLayout Id but stores the fleet layout's own Id on the
        /// adapter, so two Id spaces meet here. The chassis text becomes the displayed layout
        /// value.
        /// </summary>
        private void SetVehicleLayout(int vehicleLayoutId)
        {
            this.PolicyAdapter.FleetVehicleLayout = fleetVehicleLayouts.FirstOrDefault(l => l.VehicleLayout.Id == vehicleLayoutId);
            this.PolicyAdapter.FleetVehicleLayoutId = this.PolicyAdapter.FleetVehicleLayout.Id;

            this.VehicleLayoutValue = this.PolicyAdapter.FleetVehicleLayout.VehicleLayout.Chassis;
        }

        /// <summary>
        /// Groups are reloaded before the list opens so that it matches the current layout. A pick
        /// sets the group, rebuilds the name and then runs the asynchronous name check, whose
        /// result replaces the name error the synchronous pass just set. An empty pick with
        /// MadeSelection clears the sizes.
        /// </summary>
        private async Task GoPermittedTireSizesSelectionCommand()
        {
            await this.RefreshTireSizeGroups();

            // The LINQ query is deferred, so Build runs again each time this sequence is
            // enumerated.
            IEnumerable<ISelectable> selectables = this.fleetVehicleSizeGroupRefs.Select(s => this.selectableObjectFactory.Build(s));

            BaseSelectionArgs args = BaseSelectionArgs.Create(
                                            selectables,
                                            title: this.resourceLoader.GetString(ResourceConstants.TireSizes),
                                            currentSelection: selectables.FirstOrDefault(s => s.Id == this.PolicyAdapter.FleetVehicleSizeGroupRef?.Id));

            BaseSelectionResult result = await this.navigationService.Navigate<SingleSelectionViewModel, BaseSelectionArgs, BaseSelectionResult>(args);

            if (result?.SelectedItem != null)
            {
                this.SetPermittedTireSizeGroup(result.SelectedItem.Id.GetValueOrDefault());
                this.UpdatePolicyName();
                await this.ValidatePolicyName();
            }
            else if (result.MadeSelection)
            {
                this.ClearPermittedTireSizes();
            }
        }

        /// <summary>
        /// An Id that is not in the refreshed list leaves both the text and the adapter unchanged.
        /// A found group supplies the abbreviated tire size text used for display and for the
        /// generated name.
        /// </summary>
        private void SetPermittedTireSizeGroup(int fleetVehicleSizeGroupRefId)
        {
            FleetVehicleSizeGroupRef reference = this.fleetVehicleSizeGroupRefs.FirstOrDefault(s => s.Id == fleetVehicleSizeGroupRefId);

            if (reference != null)
            {
                this.PermittedTireSizesValue = reference.GetTireSizesText(resourceLoader, AxleDetailLevel.Abbreviated);
                this.PolicyAdapter.FleetVehicleSizeGroupRef = reference;
                this.PolicyAdapter.FleetVehicleSizeGroupRefId = this.PolicyAdapter.FleetVehicleSizeGroupRef.Id;
            }
        }

        /// <summary>
        /// Asks whether to discard the changes. Only a Discard answer copies the values and closes
        /// the page; any other answer keeps it open.
        /// </summary>
        private async Task GoClose()
        {
            var discardKeepEditingResult = await new ShowDiscardKeepEditingDialog(dialogManager, resourceLoader).ExecuteAsync();
            if (discardKeepEditingResult.Response == DialogResponse.Discard)
            {
                ApplyValuesToPolicy();
                await this.navigationService.Close(this, new FullPolicyNavigationReturnArgs());
            }
        }

        /// <summary>
        /// Drops the adapter's default standards together with the layout, then rebuilds the name.
        /// </summary>
        private void ClearVehicleLayout()
        {
            this.VehicleLayoutValue = string.Empty;
            this.PolicyAdapter.FleetVehicleLayout = null;
            this.PolicyAdapter.VehicleDefaultStandards = null;
            UpdatePolicyName();
        }

        /// <summary>
        /// Clears only the display text and the adapter's group reference, then rebuilds the name.
        /// </summary>
        private void ClearPermittedTireSizes()
        {
            this.PermittedTireSizesValue = string.Empty;
            this.PolicyAdapter.FleetVehicleSizeGroupRef = null;
            UpdatePolicyName();
        }

        /// <summary>
        /// Validation runs twice: once on the values as entered and again after the optional sync.
        /// Either failure shows the field errors and stops. A fleet policy needs a network
        /// connection, and a non-vehicle policy first downloads the fleet's vehicle defaults,
        /// standards and size groups.
        /// </summary>
        private async Task GoForward()
        {
            ApplyValuesToPolicy();
            var isValid = await IsUserInputValid();

            if (!isValid)
            {
                ParseValidation(this.validationResult.Errors);
                return;
            }

            if (this.PolicyAdapter.IsFleetPolicy && !await platformService.IsConnectedToNetwork())
            {
                await new OkDialog(this.dialogManager, this.resourceLoader, ResourceConstants.InternetConnetionRequired).ExecuteAsync();
                return;
            }

            if (!this.IsVehiclePolicy)
            {
                await SyncPolicyDependentObjects();
            }

            isValid = await IsUserInputValid();

            if (!isValid)
            {
                ParseValidation(this.validationResult.Errors);
                return;
            }


            await this.NavigateToAxleCreation();
        }

        /// <summary>
        /// Empty limits and an empty dual mismatch become 0 through GetValueOrDefault. The axle
        /// mismatch and days-not-seen values are read from the adapter itself, so those two lines
        /// write back what is already there.
        /// </summary>
        private void ApplyValuesToPolicy()
        {
            this.PolicyAdapter.CriticalLimit = (byte)this.CriticalLimitValue.GetValueOrDefault();
            this.PolicyAdapter.WarningLimit = (byte)this.WarningLimitValue.GetValueOrDefault();
            this.PolicyAdapter.MaxPressureMismatch = this.DualPressureMismatchValue.GetValueOrDefault();
            this.PolicyAdapter.PressureDiffAcrossAxle = this.AxlePressureMismatchValue;
            this.PolicyAdapter.NoOfDaysVehicleNotSeen = this.MaxDaysBetweenInspectionValue;
            this.PolicyAdapter.Name = this.policyName;
        }

        /// <summary>
        /// Runs the full asynchronous validation and keeps the result so that GoForward can show
        /// its errors.
        /// </summary>
        private async Task<bool> IsUserInputValid()
        {
            this.validationResult = await this.GetValidator().ValidateAll(this);

            return this.validationResult.IsValid;
        }

        /// <summary>
        /// The three downloads run concurrently. The busy indicator is hidden in finally even when
        /// one of them fails, and the failure then propagates out of GoForward.
        /// </summary>
        private async Task SyncPolicyDependentObjects()
        {
            try
            {
                this.dialogManager.ShowBusyIndicator(this.resourceLoader.GetString(ResourceConstants.Loading), "", true);

                await Task.WhenAll(this.vehicleService.DownloadAllFleetVehicleDefaultsAsync(this.fleetId),
                                   this.vehicleService.DownloadAllFleetVehicleDefaultStandardsAsync(this.fleetId),
                                   this.vehicleService.DownloadFleetVehicleSizeGroupsAsync(this.fleetId));
            }
            finally
            {
                this.dialogManager.HideBusyIndicator();
            }
        }

        /// <summary>
        /// Hands the fleet Id, the adapter and the preset flag to the axle page and waits for its
        /// result. This page closes and passes that result on only when it carries a
        /// FleetVehicleDefaultId; otherwise it stays open.
        /// </summary>
        private async Task NavigateToAxleCreation()
        {
            var axleCreationResult = await this.navigationService.Navigate<AddMaintenancePolicyAxleDetailsPageViewModel, AddPolicyAxleDetailNavigationArgs, PolicyNavigationReturnArgs>(new AddPolicyAxleDetailNavigationArgs(this.fleetId, this.PolicyAdapter, this.shouldLoadPresets));

            if (axleCreationResult.FleetVehicleDefaultId.HasValue)
            {
                // Needs a extra little delay to make the UI perform better
                if (ApplicationHelper.SelectedPlatform == ApplicationHelper.ApplicationPlatform.Windows)
                {
                    await Task.Delay(300);
                }

                await this.navigationService.Close(this, axleCreationResult);
            }
        }

        /// <summary>
        /// Synchronous whole-page validation, run from every editable setter. Each field's error
        /// text is replaced, so fields that now pass are cleared.
        /// </summary>
        private void ValidateProperties()
        {
            ValidationResult validationResult = this.GetValidator().Validate(this);
            ParseValidation(validationResult.Errors);
        }

        /// <summary>
        /// Only the name error is updated here; the other field errors keep their current text.
        /// </summary>
        private async Task<ValidationResult> ValidatePolicyName()
        {
            ValidationResult validationResult = await this.GetValidator().ValidatePolicyName(this);

            this.PolicyNameValueError = this.ParseErrorMessageFor(validationResult.Errors, nameof(PolicyNameValue));

            return validationResult;
        }

        /// <summary>
        /// A new validator is built on each call, using the current fleet Id and mismatch defaults.
        /// </summary>
        private AddPolicyValidator GetValidator()
        {
            return new AddPolicyValidator(this.fleetId, this.resourceLoader, this.pressureMismatchDefaults, this.fleetService);
        }

        /// <summary>
        /// A failure reaches a field only when its PropertyName exactly equals that property's
        /// nameof.
        /// </summary>
        private void ParseValidation(IList<FluentValidation.Results.ValidationFailure> fluentErrors)
        {
            WarningLimitValueError = ParseErrorMessageFor(fluentErrors, nameof(WarningLimitValue));
            CriticalLimitValueError = ParseErrorMessageFor(fluentErrors, nameof(CriticalLimitValue));
            PressureMismatchValueError = ParseErrorMessageFor(fluentErrors, nameof(DualPressureMismatchValue));
            PolicyNameValueError = ParseErrorMessageFor(fluentErrors, nameof(PolicyNameValue));
            this.VehicleLayoutValueError = this.ParseErrorMessageFor(fluentErrors, nameof(this.VehicleLayoutValue));
            AxlePressureMismatchValueError = ParseErrorMessageFor(fluentErrors, nameof(AxlePressureMismatchValue));
            MaxDaysBetweenInspectionValueError = ParseErrorMessageFor(fluentErrors, nameof(MaxDaysBetweenInspectionValue));
        }

        /// <summary>
        /// The first matching failure wins. No match yields an empty string, which clears that
        /// field's error.
        /// </summary>
        private string ParseErrorMessageFor(IList<FluentValidation.Results.ValidationFailure> fluentErrors, string propertyName)
        {
            return fluentErrors.FirstOrDefault(item => item.PropertyName.Equals(propertyName))?.ErrorMessage ?? string.Empty;
        }

        /// <summary>
        /// Opens a text dialog prefilled with the current name and capped at 200 characters. Only
        /// Confirm applies the input, which then goes through the validating setter.
        /// </summary>
        private async Task GoModifyPolicyNameCommand()
        {
            DialogResult result = await this.dialogManager.ShowTextInputDialog(
                title: this.PolicyNamePrompt,
                existingText: this.PolicyNameValue,
                confirmText: this.resourceLoader.GetString(ResourceConstants.Save),
                cancelText: this.resourceLoader.GetString(ResourceConstants.Cancel),
                maxInputLength: MAX_TEXT_LENGTH);

            if (result.Response == DialogResponse.Confirm)
            {
                this.PolicyNameValue = result.Input;
            }
        }
    }
}
