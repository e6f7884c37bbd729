/*
 * Drives the screen that starts performance tracking for a tire on a vehicle. Prepare stores the
 * incoming StartPerformanceTrackingData and copies its current and fitment odometer values into
 * bindable properties. Initialize then loads the fleet currency and the vehicle's tracking flags,
 * and builds and populates two creation strategies, one for new tires and one for retreads. The
 * IsRetread setter picks the active strategy; the size, brand, pattern and casing pickers delegate
 * to it, and UpdateFromStrategy copies its names back into the text properties. DoSave validates,
 * writes the results into the same creationData.TrackingTire object and closes the screen with
 * that object as the result.
 */
using Belvabex.Common.App.Core.Utilities;
using Belvabex.Common.App.Core.ViewModels.Selection;
using Belvabex.ToolboxTouch.App.Core.ViewModels.YardCheck.PerformanceTracking.Args;
using Belvabex.ToolboxTouch.App.Core.ViewModels.YardCheck.PerformanceTracking.Validators;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services.Formatting;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services.UnitConverter;
using Belvabex.ToolboxTouch.Domain.Model;
using Belvabex.ToolboxTouch.Domain.PerformanceTracking.Model;
using FluentValidation.Internal;
using FluentValidation.Results;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels.YardCheck.PerformanceTracking
{
    /// <summary>
    /// Input and result use the same type. The result is the very object given to Prepare: DoSave
    /// returns it mutated, and DoGoBack returns it unchanged or as null.
    /// </summary>
    public class PerformanceTrackingPageViewModel : MvxViewModel<StartPerformanceTrackingData, StartPerformanceTrackingData>
    {
        private readonly IMvxNavigationService navigationService;
        private readonly IResourceLoader resourceLoader;
        private readonly IMasterService masterService;
        private readonly IFleetService fleetService;
        private readonly IVehicleService vehicleService;
        private readonly IDialogManager dialogManager;
        private readonly ITreadDepthFormatService treadDepthFormatService;
        private readonly ISelectableObjectFactory selectableObjectFactory;
        private readonly ITreadDepthUnitConverterService treadDepthUnitConverterService;
        /// <summary>
        /// Filled in Prepare from the navigation parameter. Initialize reads them afterwards to
        /// load the vehicle, the currency and the strategies, so Prepare must run first.
        /// </summary>
        private int fleetId;
        private int vehicleId;
        /// <summary>
        /// Stays null until InitializeTireCostCurrency finishes, so until then TireCostLabel
        /// renders with empty parentheses after the resource text.
        /// </summary>
        private string currencyType;
        private DateTime currentOdometerDate;
        private double? currentTreadDepth;
        private double? currentOdometer;
        /// <summary>
        /// Kept by reference. DoSave writes into its TrackingTire, and that same instance is passed
        /// back to the caller on close.
        /// </summary>
        private StartPerformanceTrackingData creationData;

        public PerformanceTrackingPageViewModel(IMvxNavigationService navigationService,
                                                IResourceLoader resourceLoader,
                                                IMasterService masterService,
                                                IFleetService fleetService,
                                                IVehicleService vehicleService,
                                                IDialogManager dialogManager,
                                                ITreadDepthFormatService treadDepthFormatService,
                                                ISelectableObjectFactory selectableObjectFactory,
                                                ITreadDepthUnitConverterService treadDepthUnitConverterService)
        {
            this.navigationService = navigationService;
            this.resourceLoader = resourceLoader;
            this.masterService = masterService;
            this.fleetService = fleetService;
            this.vehicleService = vehicleService;
            this.dialogManager = dialogManager;
            this.treadDepthFormatService = treadDepthFormatService;
            this.selectableObjectFactory = selectableObjectFactory;
            this.treadDepthUnitConverterService = treadDepthUnitConverterService;

            GoBackCommand = new MvxAsyncCommand(DoGoBack);
            // The size picker can run only while IsTireSizeEditable is true. That property's
            // setter calls RaiseCanExecuteChanged so the bound button follows the flag.
            SelectTireSizeCommand = new MvxAsyncCommand(DoSelectTireSize, () => IsTireSizeEditable);
            SelectTireBrandCommand = new MvxAsyncCommand(DoSelectTireBrand);
            SelectTirePatternCommand = new MvxAsyncCommand(DoSelectTirePattern);
            SelectMountDateCommand = new MvxAsyncCommand(DoSelectMountDate);
            SaveCommand = new MvxAsyncCommand(DoSave);
            SelectCasingCommand = new MvxAsyncCommand(DoSelectCasing);
        }

        public String Title
        {
            get { return this.resourceLoader.GetString("StartTracking"); }
        }

        public String TireDetailsLabel
        {
            get { return this.resourceLoader.GetString("TireDetails"); }
        }

        public String MountDetailsLabel
        {
            get { return this.resourceLoader.GetString("MountDetails"); }
        }

        public String SizeLabel
        {
            get { return this.resourceLoader.GetString("Size"); }
        }

        public String BrandLabel
        {
            get { return this.resourceLoader.GetString("Brand"); }
        }

        public String PatternLabel
        {
            get { return this.resourceLoader.GetString("Pattern"); }
        }

        public String MountDateLabel
        {
            get { return this.resourceLoader.GetString("MountDate"); }
        }

        public String MountOdometerLabel
        {
            get { return this.resourceLoader.GetString("MountVehicleMileage"); }
        }

        public String RetreadLabel
        {
            get { return this.resourceLoader.GetString("Retread"); }
        }

        public String CurrentDateLabel
        {
            get { return this.resourceLoader.GetString("CurrentDate"); }
        }

        public String TreadDepthLabel
        {
            get { return this.resourceLoader.GetString("RTD"); }
        }

        public String TireCostLabel
        {
            // Derived from currencyType, so InitializeTireCostCurrency raises PropertyChanged for
            // this label once the code is known.
            get { return this.resourceLoader.GetString("Cost") + $" ({this.currencyType})"; }
        }

        public String CasingLabel
        {
            get { return this.resourceLoader.GetString("Casing"); }
        }

        public String OriginalTreadLabel
        {
            get { return this.resourceLoader.GetString("OTD"); }
        }

        public String MountHoursOdometerLabel
        {
            get { return this.resourceLoader.GetString("MountEngineHours"); }
        }

        public String CurrentDetailsHeaderLabel
        {
            get { return this.resourceLoader.GetString("CurrentDetails"); }
        }

        public String CurrentEngineHoursLabel
        {
            get { return this.resourceLoader.GetString("CurrentEngineHours"); }
        }

        public String CurrentVehicleMileageLabel
        {
            get { return this.resourceLoader.GetString("CurrentVehicleMileage"); }
        }

        public String Hint
        {
            get { return "--"; }
        }

        /// <summary>
        /// Upper bound for the mount date picker. It is read from DateTime.Today on each access, so
        /// a screen left open past midnight gets the new day.
        /// </summary>
        public DateTime MountDateOdometerValue_MaxDate { get { return DateTime.Today; } }

        public TreadDepthUnit TreadDepthUnit
        {
            get => this.treadDepthFormatService.PreferenceTreadDepthUnit;
        }

        public DateTime CurrentOdometerDate
        {
            get => currentOdometerDate;
        }

        public double? CurrentTreadDepth { get => currentTreadDepth; }
        public double? CurrentOdometer { get => currentOdometer; }
        public IMvxAsyncCommand GoBackCommand { get; private set; }
        public IMvxAsyncCommand SelectTireSizeCommand { get; private set; }
        public IMvxAsyncCommand SelectTireBrandCommand { get; private set; }
        public IMvxAsyncCommand SelectTirePatternCommand { get; private set; }
        public IMvxAsyncCommand SelectMountDateCommand { get; private set; }
        public IMvxAsyncCommand SaveCommand { get; private set; }
        public IMvxAsyncCommand SelectCasingCommand { get; private set; }

        private PerformanceTrackedRetreadCreationStrategy retreadStrategy;
        private PerformanceTrackedTireCreationStrategy newTireCreationStrategy;
        /// <summary>
        /// Points at either newTireCreationStrategy or retreadStrategy. It stays null until the
        /// IsRetread setter first runs inside Initialize, so the picker commands depend on
        /// Initialize having finished.
        /// </summary>
        protected IPerformanceTrackedTireCreationStrategy creationStrategy;

        private bool isTireSizeEditable;
        public bool IsTireSizeEditable
        {
            get => isTireSizeEditable;
            set
            {
                SetProperty(ref isTireSizeEditable, value);
                // Without this call, the size command's CanExecute would keep the value it had
                // when the command was created.
                SelectTireSizeCommand.RaiseCanExecuteChanged();
            }
        }

        private string selectedTireSizeText;

        public string SelectedTireSizeText
        {
            get => selectedTireSizeText;
            set
            {
                // Compares against the current value before storing the new one. A real change
                // clears the brand, and because the brand setter does the same, the pattern is
                // cleared too. For example, size A to B with brand X and pattern Y leaves brand
                // null and pattern null.
                if (value != SelectedTireSizeText)
                {
                    SelectedTireBrandText = null;
                }

                SetProperty(ref selectedTireSizeText, value);
            }
        }

        private string selectedTireSizeTextErrorValue;
        public string SelectedTireSizeTextErrorValue
        {
            get => selectedTireSizeTextErrorValue;
            set => SetProperty(ref selectedTireSizeTextErrorValue, value);
        }

        private string selectedTireBrandText;

        public string SelectedTireBrandText
        {
            get => selectedTireBrandText;
            set
            {
                // A changed brand clears the pattern, so a stale pattern can't survive a brand
                // change. Setting the same brand again leaves the pattern alone.
                if (value != SelectedTireBrandText)
                {
                    SelectedTirePatternText = null;
                }
                SetProperty(ref selectedTireBrandText, value);
            }
        }

        private string selectedTireBrandTextErrorValue;
        public string SelectedTireBrandTextErrorValue
        {
            get => selectedTireBrandTextErrorValue;
            set => SetProperty(ref selectedTireBrandTextErrorValue, value);
        }

        private string selectedTirePatternText;

        public string SelectedTirePatternText
        {
            get => selectedTirePatternText;
            set
            {
                SetProperty(ref selectedTirePatternText, value);
            }
        }

        private string selectedTirePatternTextErrorValue;
        public string SelectedTirePatternTextErrorValue
        {
            get => selectedTirePatternTextErrorValue;
            set => SetProperty(ref selectedTirePatternTextErrorValue, value);
        }

        private double? tireCostValue;

        public double? TireCostValue
        {
            get => tireCostValue;
            set => SetProperty(ref tireCostValue, value);
        }

        private string tireCostError;

        public string TireCostError
        {
            get => tireCostError;
            set => SetProperty(ref tireCostError, value);
        }

        private double? mountMileageOdometerValue;

        public double? MountMileageOdometerValue
        {
            get => mountMileageOdometerValue;
            set => SetProperty(ref mountMileageOdometerValue, value);
        }

        private string mountMileageOdometerError;

        public string MountMileageOdometerError
        {
            get => mountMileageOdometerError;
            set => SetProperty(ref mountMileageOdometerError, value);
        }

        private DateTime? mountDateOdometerValue;

        public DateTime? MountDateOdometerValue
        {
            get => mountDateOdometerValue;
            set => SetProperty(ref mountDateOdometerValue, value);
        }

        private string mountDateOdometerError;

        public string MountDateOdometerError
        {
            get => mountDateOdometerError;
            set => SetProperty(ref mountDateOdometerError, value);
        }

        private bool isVehicleTrackByMileage;

        public bool IsVehicleTrackByMileage
        {
            get => isVehicleTrackByMileage;
            set => SetProperty(ref isVehicleTrackByMileage, value);
        }

        private bool isVehicleTrackByHours;

        public bool IsVehicleTrackByHours
        {
            get => isVehicleTrackByHours;
            set => SetProperty(ref isVehicleTrackByHours, value);
        }

        private double? mountHoursOdometerValue;

        public double? MountHoursOdometerValue
        {
            get => mountHoursOdometerValue;
            set => SetProperty(ref mountHoursOdometerValue, value);
        }

        private string mountHoursOdometerError;

        public string MountHoursOdometerError
        {
            get => mountHoursOdometerError;
            set => SetProperty(ref mountHoursOdometerError, value);
        }

        private double? originalTreadDepthValue;

        public double? OriginalTreadDepthValue
        {
            get => originalTreadDepthValue;
            set => SetProperty(ref originalTreadDepthValue, value);
        }

        private double? currentEngineHoursValue;

        public double? CurrentEngineHoursValue
        {
            get => currentEngineHoursValue;
            set => SetProperty(ref currentEngineHoursValue, value);
        }

        private string selectedCasingValue;

        public string SelectedCasingValue
        {
            get => selectedCasingValue;
            set => SetProperty(ref selectedCasingValue, value);
        }

        private bool isRetread;
        /// <summary>
        /// Each assignment, even one that repeats the current value, switches the active strategy,
        /// clears its selections, pre-sets the permitted size and refreshes the texts. It
        /// dereferences creationData and both strategies, so it needs Prepare and the strategy
        /// construction in Initialize to have run.
        /// </summary>
        public virtual bool IsRetread
        {
            get => isRetread;
            set
            {
                SetProperty(ref isRetread, value);

                if (!IsRetread)
                {
                    creationStrategy = newTireCreationStrategy;
                }
                else
                {
                    creationStrategy = retreadStrategy;
                }

                // Toggling between new tire and retread drops whatever was chosen under the other
                // mode.
                creationStrategy.ResetSelections();
                // The permitted size is pushed back in after the reset. A locked size therefore
                // survives the reset and is shown again by UpdateFromStrategy.
                creationStrategy.SetPrepopulatedSize(creationData.PermittedTireSize);
                UpdateFromStrategy();
            }
        }

        public override void Prepare(StartPerformanceTrackingData parameter)
        {
            this.creationData = parameter;
            // A permitted size with Id 0 leaves the size open for the user to choose. Any other Id
            // disables the size picker and fixes the size through SetPrepopulatedSize.
            IsTireSizeEditable = this.creationData.PermittedTireSize.Id == 0;
            this.fleetId = parameter.FleetId;
            this.vehicleId = parameter.VehicleId;
            // These assignments go to the backing fields, so no PropertyChanged is raised for them
            // here.
            currentEngineHoursValue = parameter.CurrentOdometerReading.OdometerByHours;
            currentOdometer = parameter.CurrentOdometerReading.Odometer;
            // Value throws InvalidOperationException when OdometerDate is null, so the caller must
            // supply a current reading that has a date.
            currentOdometerDate = parameter.CurrentOdometerReading.OdometerDate.Value;
            currentTreadDepth = parameter.TreadDepth;

            // Only an existing fitment reading pre-fills the mount date, mileage, hours and
            // original tread depth. Without one these stay null and HasMountOdometerData is false
            // until the user enters values.
            if (this.creationData.TrackingTire.FitmentPerformanceTrackingOdometerReading != null)
            {
                MountDateOdometerValue = this.creationData.TrackingTire.FitmentPerformanceTrackingOdometerReading.OdometerDate;
                MountMileageOdometerValue = this.creationData.TrackingTire.FitmentPerformanceTrackingOdometerReading.Odometer;
                MountHoursOdometerValue = this.creationData.TrackingTire.FitmentPerformanceTrackingOdometerReading.OdometerByHours;
                OriginalTreadDepthValue = this.creationData.TrackingTire.FitmentTreadDepth;
            }

            TireCostValue = this.creationData.TrackingTire.Cost;
        }

        public override async Task Initialize()
        {
            await base.Initialize();

            // The currency is loaded before the vehicle and the strategies, so the cost label is
            // updated first.
            await InitializeTireCostCurrency();

            var vehicle = await this.vehicleService.GetVehicleAsync(this.vehicleId);
            // A vehicle that is not found (null) turns off both mileage and hours tracking.
            IsVehicleTrackByMileage = vehicle?.TrackByMileage ?? false;
            IsVehicleTrackByHours = vehicle?.TrackByHours ?? false;
            this.newTireCreationStrategy = new PerformanceTrackedTireCreationStrategy(this.fleetService, this.treadDepthUnitConverterService, this.masterService, this.resourceLoader, this.navigationService, this.treadDepthFormatService, this.fleetId);
            this.retreadStrategy = new PerformanceTrackedRetreadCreationStrategy(this.fleetService, this.treadDepthUnitConverterService, this.masterService, this.resourceLoader, this.navigationService, this.treadDepthFormatService, this.fleetId, this.selectableObjectFactory);
            // Both strategies load their data concurrently and fully before IsRetread is assigned.
            // After that, toggling the mode only switches between the strategies and does not load
            // anything.
            await Task.WhenAll(this.retreadStrategy.Populate(), this.newTireCreationStrategy.Populate());

            // Assigning this runs the setter, which chooses the strategy, resets it and shows the
            // permitted size.
            IsRetread = this.creationData.TrackingTire.IsRetread;

            // When the tire already references a fleet new tire or retread, those selections are
            // restored on top of the reset that the IsRetread setter just did. The texts are then
            // refreshed from the strategy.
            if (this.creationData.TrackingTire.FleetNewTireId.HasValue || this.creationData.TrackingTire.FleetRetreadId.HasValue)
            {
                await this.creationStrategy.SetExistingSelections(this.creationData.TrackingTire);
                UpdateFromStrategy();
            }
        }

        private async Task InitializeTireCostCurrency()
        {
            var currency = await this.fleetService.GetCurrencyByFleet(this.fleetId);
            // The code is trimmed before it is shown inside the parentheses of TireCostLabel.
            this.currencyType = currency.Code.Trim();

            await this.RaisePropertyChanged(() => this.TireCostLabel);
        }

        public override async void ViewAppearing()
        {
            base.ViewAppearing();

            // Initialize may still be running when the view shows. In that case a busy indicator
            // blocks the screen until it finishes. This is an async void override, so it waits on a
            // task that completes without throwing, even when Initialize fails.
            if (InitializeTask.Status != TaskStatus.RanToCompletion)
            {
                // The busy indicator is shown with the localized "Loading" text and hidden again
                // once the task it waits on completes.
                this.dialogManager.ShowBusyIndicator(resourceLoader.GetString("Loading"), string.Empty, false);
                await InitializeTask.TaskCompleted;
                this.dialogManager.HideBusyIndicator();
            }
        }

        /// <summary>
        /// Runs the validator against this view model and pushes the per-field messages into the
        /// error properties. The return value says whether saving may go on.
        /// </summary>
        protected bool IsValid()
        {
            var validator = this.GetValidator();
            ValidationResult validationResult = validator.Validate(this);

            this.ParseValidation(validationResult.Errors);

            return validationResult.IsValid;
        }

        private async Task DoGoBack()
        {
            // Validates without calling ParseValidation, so no error text appears. The caller
            // receives the unmodified creationData if the current entries pass, and null if they
            // don't. Nothing on this screen is written back here.
            StartPerformanceTrackingData data = this.GetValidator().Validate(this).IsValid ? this.creationData : null;
            await navigationService.Close(this, data);
        }

        private async Task DoSelectTireSize()
        {
            await this.creationStrategy.SelectSize();
            UpdateFromStrategy();
        }

        private async Task DoSelectTireBrand()
        {
            await this.creationStrategy.SelectBrand();
            UpdateFromStrategy();
        }

        /// <summary>
        /// Choosing a pattern also replaces OriginalTreadDepthValue with the strategy's value,
        /// overwriting any value that was pre-filled or typed before.
        /// </summary>
        private async Task DoSelectTirePattern()
        {
            await this.creationStrategy.SelectPattern();
            OriginalTreadDepthValue = await this.creationStrategy.GetOriginalTreadDepth();
            UpdateFromStrategy();
        }

        private async Task DoSelectCasing()
        {
            await this.creationStrategy.SelectCasing();
            UpdateFromStrategy();
        }

        /// <summary>
        /// The order matters. Setting the size first clears the brand and pattern through the
        /// cascading setters, and the next two lines then refill them from the strategy.
        /// </summary>
        private void UpdateFromStrategy()
        {
            SelectedTireSizeText = this.creationStrategy.GetSizeName();
            SelectedTireBrandText = this.creationStrategy.GetBrandName();
            SelectedTirePatternText = this.creationStrategy.GetPatternName();
            this.SelectedCasingValue = this.creationStrategy.GetCasingName();
        }

        private async Task DoSelectMountDate()
        {
            // The dialog result replaces the mount date directly. The upper bound from
            // MountDateOdometerValue_MaxDate is not applied in this method.
            MountDateOdometerValue = await this.dialogManager.ShowDateDialog();
        }

        /// <summary>
        /// Does nothing when validation fails, which leaves the error texts set by IsValid on
        /// screen. On success it writes everything into creationData.TrackingTire and closes with
        /// that object.
        /// </summary>
        private async Task DoSave()
        {
            if (IsValid())
            {
                // The mount reading is written only when a date and at least one of mileage or
                // hours are present. Otherwise the existing reading, null or not, is left
                // untouched.
                if (HasMountOdometerData())
                {
                    if (this.creationData.TrackingTire.FitmentPerformanceTrackingOdometerReading == null)
                    {
                        // Created on demand so that a tire with no prior fitment reading gets one
                        // on its first save.
                        this.creationData.TrackingTire.FitmentPerformanceTrackingOdometerReading = new PerformanceTrackingOdometerReading();
                    }
                    this.creationData.TrackingTire.FitmentPerformanceTrackingOdometerReading.OdometerDate = MountDateOdometerValue;

                    this.creationData.TrackingTire.FitmentPerformanceTrackingOdometerReading.Odometer = MountMileageOdometerValue;
                    this.creationData.TrackingTire.FitmentPerformanceTrackingOdometerReading.OdometerByHours = MountHoursOdometerValue;
                    // The reading is tied to the vehicle given in Prepare.
                    this.creationData.TrackingTire.FitmentPerformanceTrackingOdometerReading.IndividualVehicleId = this.vehicleId;
                }


                // Cost and original tread depth are copied even when null, so clearing them on
                // screen clears them on the tire.
                this.creationData.TrackingTire.Cost = TireCostValue;
                this.creationData.TrackingTire.FitmentTreadDepth = this.OriginalTreadDepthValue;
                this.creationData.TrackingTire.IndividualVehicleId = this.creationData.TrackingTire.IndividualVehicleId;
                this.creationData.TrackingTire.MountingPositionCode = this.creationData.TrackingTire.MountingPositionCode;

                // The strategy builds a tire from the current selections. Its ids, navigation
                // objects, retread flag and price currency replace those on the tracking tire, so
                // IsRetread here comes from the strategy and not from the toggle.
                var tire = await this.creationStrategy.GetTireFromSelections();
                this.creationData.TrackingTire.FleetNewTireId = tire.FleetNewTireId;

                this.creationData.TrackingTire.FleetNewTire = tire.FleetNewTire;

                this.creationData.TrackingTire.FleetRetreadId = tire.FleetRetreadId;
                this.creationData.TrackingTire.FleetRetread = tire.FleetRetread;

                this.creationData.TrackingTire.IsRetread = tire.IsRetread;
                this.creationData.TrackingTire.PriceCurrencyId = tire.PriceCurrencyId;

                await navigationService.Close(this, this.creationData);
            }
        }

        /// <summary>
        /// For example, date set, mileage 12000 and hours null gives true. Date set with both
        /// mileage and hours null gives false, and so does no date at all.
        /// </summary>
        private bool HasMountOdometerData() => MountDateOdometerValue != null && (MountMileageOdometerValue != null || MountHoursOdometerValue != null);

        /// <summary>
        /// A new validator is built on every call and reads its messages through resourceLoader.
        /// </summary>
        private PerformanceTrackingValidator GetValidator()
        {
            return new PerformanceTrackingValidator(resourceLoader);
        }

        /// <summary>
        /// Only the size, brand and pattern texts get messages mapped from the validation failures
        /// here.
        /// </summary>
        private void ParseValidation(System.Collections.Generic.IList<ValidationFailure> fluentErrors)
        {
            SelectedTireBrandTextErrorValue = this.ParseErrorMessageFor(fluentErrors, nameof(SelectedTireBrandText));
            SelectedTireSizeTextErrorValue = this.ParseErrorMessageFor(fluentErrors, nameof(SelectedTireSizeText));
            SelectedTirePatternTextErrorValue = this.ParseErrorMessageFor(fluentErrors, nameof(SelectedTirePatternText));
        }

        /// <summary>
        /// Takes the first failure whose PropertyName matches exactly, using case-sensitive ordinal
        /// Equals. With no match it returns an empty string, which clears any message left from an
        /// earlier save attempt.
        /// </summary>
        private string ParseErrorMessageFor(System.Collections.Generic.IList<ValidationFailure> fluentErrors, string propertyName)
        {
            var errorMessage = fluentErrors
                .FirstOrDefault(item => item.PropertyName.Equals(propertyName))
                ?.ErrorMessage
                ?? string.Empty;

            return errorMessage;
        }
    }
}
