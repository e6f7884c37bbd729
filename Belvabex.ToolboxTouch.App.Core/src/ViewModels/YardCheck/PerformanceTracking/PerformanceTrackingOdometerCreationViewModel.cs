/*
 * Edits one odometer reading (mileage and hours) for a vehicle and gives the reading back to the
 * opening page as its navigation result. Prepare takes the vehicle id and an optional existing
 * reading, and Initialize loads the vehicle's tracking flags, creates the validator and then
 * copies the existing reading into the bound properties. Save validates the input, builds a
 * temporary reading, asks the performance tracking service whether it may be saved, and only on
 * Eligible writes the values into the reading it returns. Back returns the reading as it was
 * received, so unsaved edits are dropped.
 */
using System;
using System.Threading.Tasks;
using Belvabex.Common.App.Core.Utilities;
using Belvabex.Common.App.Core.Validations;
using Belvabex.ToolboxTouch.App.Core.ViewModels.OdometerCreation;
using Belvabex.ToolboxTouch.App.Core.ViewModels.YardCheck.PerformanceTracking.Args;
using Belvabex.ToolboxTouch.App.Core.ViewModels.YardCheck.PerformanceTracking.Validators;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services.PerformanceTracking;
using Belvabex.ToolboxTouch.Domain.PerformanceTracking.Model;
using IMvxCommand=MvvmCross.Commands.IMvxCommand;
using IMvxAsyncCommand=MvvmCross.Commands.IMvxAsyncCommand;
using MvxAsyncCommand=MvvmCross.Commands.MvxAsyncCommand;
using MvxCommand=MvvmCross.Commands.MvxCommand;
using IMvxNavigationService=MvvmCross.Navigation.IMvxNavigationService;
using MvvmCross.ViewModels;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels.YardCheck.PerformanceTracking
{
    public class PerformanceTrackingOdometerCreationViewModel :
       MvxViewModel<PerformanceTrackingOdometerCreationNavigationArgs, PerformanceTrackingOdometerReading>,
       IOdometerCreationViewModel
    {
        private readonly IResourceLoader resourceLoader;
        private readonly IMvxNavigationService navigationService;
        private readonly IVehicleService vehicleService;
        private readonly IDialogManager dialogManager;
        private readonly IPerformanceTrackingService performanceTrackingService;
        /// <summary>
        /// Reading received in Prepare, or null if there was none; Back returns it untouched, and
        /// an eligible save updates it in place or creates it.
        /// </summary>
        private PerformanceTrackingOdometerReading currentOdometer;

        private int vehicleId;
        private double? odometer;
        private bool cannotReadMileage;
        private bool cannotReadHours;
        private double? odometerByHours;
        private bool isVehicleTrackByMileage;
        private bool isVehicleTrackByHours;
        private DateTime odometerDate;
        /// <summary>
        /// Null until Initialize creates it, so setters that run earlier skip validation through
        /// the null-conditional call.
        /// </summary>
        private PerformanceTrackingOdometerCreationValidator validator;

        public PerformanceTrackingOdometerCreationViewModel(IResourceLoader resourceLoader,
                                                            IMvxNavigationService navigationService,
                                                            IVehicleService vehicleService,
                                                            IDialogManager dialogManager,
                                                            IPerformanceTrackingService performanceTrackingService)
        {
            this.resourceLoader = resourceLoader;
            this.navigationService = navigationService;
            this.vehicleService = vehicleService;
            this.dialogManager = dialogManager;
            this.performanceTrackingService = performanceTrackingService;

            GoBackCommand = new MvxAsyncCommand(DoGoBackCommand);
            SaveCommand = new MvxAsyncCommand(DoSaveCommand);
            CannotReadHoursCommand = new MvxCommand(DoCannotReadHours);
            CannotReadOdometerCommand = new MvxCommand(DoCannotReadOdometer);
        }

        public ObservableDictionary<string, string> Errors { get; set; }

        public IMvxAsyncCommand SaveCommand { get; set; }

        public IMvxAsyncCommand GoBackCommand { get; set; }

        public IMvxCommand CannotReadOdometerCommand { get; set; }

        public IMvxCommand CannotReadHoursCommand { get; set; }

        public double? Odometer
        {
            get => odometer;
            set
            {
                SetProperty(ref odometer, value);
                // Validates after storing, so the Errors entry for this field matches the new
                // value.
                validator?.ValidateProperty(nameof(Odometer));
            }
        }

        /// <summary>
        /// Always reads false and discards assignments, as do IsHoursReplaced, ShowDateSection,
        /// AllowsReplacedControls and IsAllowLandscapeMode, so those controls stay off on this
        /// page.
        /// </summary>
        public bool IsMileageReplaced
        {
            get => false;
            set { }
        }

        public bool IsHoursReplaced
        {
            get => false;
            set { }
        }

        public bool CannotReadMileage
        {
            get => cannotReadMileage;
           
            set
            {
                // Setting true also clears Odometer through its setter, which re-runs its
                // validation; setting false leaves Odometer as it is.
                SetProperty(ref cannotReadMileage, value);

                if (value)
                {
                    Odometer = null;
                }
            }
        }

        public bool CannotReadHours
        {
            get => cannotReadHours;

            set
            {
                // Setting true clears OdometerByHours in the same way; setting false keeps its
                // current value.
                SetProperty(ref cannotReadHours, value);

                if (value)
                {
                    OdometerByHours = null;
                }
            }
        }

        public double? OdometerByHours
        {
            get => odometerByHours;
            set
            {
                SetProperty(ref odometerByHours, value);
                validator?.ValidateProperty(nameof(OdometerByHours));
            }
        }

        public bool IsVehicleTrackByHours
        {
            get => isVehicleTrackByHours;
            set => SetProperty(ref isVehicleTrackByHours, value);
        }

        public bool IsVehicleTrackByMileage
        {
            get => isVehicleTrackByMileage;
            set => SetProperty(ref isVehicleTrackByMileage, value);
        }

        public double? EstimatedOldMileage { get; set; }

        public double? EstimatedOldHours { get; set; }

        public DateTime OdometerDate
        {
            get => odometerDate;
            set => SetProperty(ref odometerDate, value);
        }

        public string TitleText => resourceLoader.GetString("OdometerReading");

        public string CancelText => resourceLoader.GetString("Cancel");

        public string SaveText => resourceLoader.GetString("Save");

        public string CurrentOdometerLabel => resourceLoader.GetString("CurrentOdometer");

        public string CurrentHoursLabel => resourceLoader.GetString("CurrentHours");

        public string CannotReadOdometerLabel => resourceLoader.GetString("CannotReadOdometer");

        public string ReplacedOdometerLabel => resourceLoader.GetString("ReplacedOdometer");

        public string ReplacedHoursLabel => resourceLoader.GetString("ReplacedHours");

        public string EstimatedOldReadingHoursLabel => resourceLoader.GetString("EstimatePreviousHours");

        public string EstimatedOldReadingLabel => resourceLoader.GetString("EstimatePreviousOdometer");

        public string CannotReadHoursLabel => resourceLoader.GetString("CannotReadHours");

        public string DateText => resourceLoader.GetString("Date");

        public bool ShowDateSection => false;

        public bool AllowsReplacedControls => false;

        public bool IsAllowLandscapeMode => false;

       public override void Prepare(PerformanceTrackingOdometerCreationNavigationArgs parameter)
       {
           vehicleId = parameter.IndividualVehicleId;
           currentOdometer = parameter.Odometer;
       }

       public override async Task Initialize()
        {
            await base.Initialize();

            var vehicle = await vehicleService.GetVehicleAsync(vehicleId);

            // When no vehicle is found, both tracking flags stay false.
            if (vehicle != null)
            {
                IsVehicleTrackByHours = vehicle.TrackByHours.GetValueOrDefault();
                IsVehicleTrackByMileage = vehicle.TrackByMileage.GetValueOrDefault();

               await RaisePropertyChanged(nameof(AllowsReplacedControls));
            }

            // The validator is built after the tracking flags are set, and its Errors dictionary
            // is what the view binds to.
            validator = new PerformanceTrackingOdometerCreationValidator(this, resourceLoader);
            Errors = validator.Errors;

            // The flags are set before the values, because setting a flag to true nulls its value;
            // in the reverse order a stored reading would be wiped.
            if (currentOdometer != null)
            {
              CannotReadHours = currentOdometer.IsDamagedByHours.GetValueOrDefault();
              CannotReadMileage = currentOdometer.IsDamaged.GetValueOrDefault();
              Odometer = currentOdometer.Odometer;
              OdometerByHours = currentOdometer.OdometerByHours;
            }
        }

        private async Task DoGoBackCommand()
        {
          // Returns the reading received in Prepare, which may be null, so the caller sees no
          // change.
          await navigationService.Close(this, currentOdometer);
        }

        private async Task DoSaveCommand()
        {
            // Runs every field rule and fills Errors; with any error the method ends silently and
            // the page stays open.
            validator.ValdiateAllProperties();

            if (!validator.HasErrors)
            {
                // A temporary reading is checked first, so currentOdometer is not changed when the
                // service rejects the values.
                var odoMetersByAsset = new PerformanceTrackingOdometerReading();
                UpdateValuesFromInput(odoMetersByAsset);

                var validationResult = await performanceTrackingService.CheckOdometerSaveEligibility(odoMetersByAsset);

                switch (validationResult)
                {
                    case PerformanceTrackingOdometerSaveEligibility.Eligible:
                        // With no reading passed in, an eligible save creates one, so the caller
                        // gets a new reading instead of null.
                        if (currentOdometer == null)
                        {
                            currentOdometer = new PerformanceTrackingOdometerReading();
                        }

                        UpdateValuesFromInput(currentOdometer);
                        await navigationService.Close(this, currentOdometer);
                        break;
                    // The rejection cases show a warning and keep the page open for correction;
                    // any result not listed here does nothing.
                    case PerformanceTrackingOdometerSaveEligibility.HoursMustBeGreaterThanPrevious:
                        await dialogManager.ShowMessageAsync(
                            resourceLoader.GetString("OdometerHoursMustBeGreaterThanPrevious"),
                            resourceLoader.GetString("Warning"));
                        break;
                    case PerformanceTrackingOdometerSaveEligibility.MileageMustBeGreaterThanPrevious:
                        await dialogManager.ShowMessageAsync(
                            resourceLoader.GetString("TrackerOdometerOdometerValueMustBeGreaterThanPrevious"),
                            resourceLoader.GetString("Warning"));
                        break;
                    case PerformanceTrackingOdometerSaveEligibility.MileageAndHoursMustBeGreaterThanPrevious:
                        await dialogManager.ShowMessageAsync(
                            resourceLoader.GetString("OdometerReadingAndHoursValueMustBeGreaterThanPrevious"),
                            resourceLoader.GetString("Warning"));
                        break;
                }
            }
        }

        /// <summary>
        /// The date is always set to the current time, not to the OdometerDate property, and the
        /// reading is marked not deleted and tied to the vehicle id from Prepare.
        /// </summary>
        private void UpdateValuesFromInput(PerformanceTrackingOdometerReading odometer)
        {
            odometer.Odometer = Odometer;
            odometer.OdometerByHours = OdometerByHours;
            odometer.IsDeleted = false;
            odometer.IndividualVehicleId = vehicleId;
            odometer.OdometerDate = DateTime.Now;
            odometer.IsDamaged = CannotReadMileage;
            odometer.IsDamagedByHours = CannotReadHours;
        }

        private void DoCannotReadOdometer()
        {
            // Toggles through the property, so turning it on also clears the mileage value.
            CannotReadMileage = !CannotReadMileage;
        }

        private void DoCannotReadHours()
        {
            CannotReadHours = !CannotReadHours;
        }
    }
}
