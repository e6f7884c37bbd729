/*
 * Drives a screen that records a new odometer or working-hours reading for a vehicle, or edits an
 * existing one, and hands the saved reading back to the caller on close. Prepare stores the
 * navigation arguments, then Initialize loads or builds the OdometerReading and reads the
 * vehicle's tracking flags before adding validation rules. Each bound property setter also writes
 * its value into the shared OdometerReading instance, so that object must exist before any setter
 * runs. Saving validates locally, asks the inspection service whether the values fit, persists the
 * reading and closes with it; any other status shows a warning and keeps the screen open.
 */
using Belvabex.Common.App.Core.Utilities;
using Belvabex.Common.App.Core.ViewModels;
using Belvabex.ToolboxTouch.App.Core.Command;
using Belvabex.ToolboxTouch.App.Core.ViewModels.NavigationArgs.Tracker;
using Belvabex.ToolboxTouch.App.Core.ViewModels.OdometerCreation;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Model;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels
{
    /// <summary>
    /// Closes with the edited OdometerReading after a successful save, or with null when the user
    /// leaves without saving.
    /// </summary>
    public class OdometerCreationViewModel : BaseViewModel, IOdometerCreationViewModel, IMvxViewModel<OdometerNavigationArgs, OdometerReading>
    {
        private readonly IResourceLoader resourceLoader;
        private readonly IVehicleService vehicleService;
        private readonly IInspectionService inspectionService;
        private readonly IAnalyticsService analyticsService;
        private readonly IMvxNavigationService navigationService;
        private readonly IDialogManager dialogManager;
        private readonly IMasterService masterService;

        private int vehicleId;
        /// <summary>
        /// Set only when the caller passes an existing reading's id, which puts the screen in edit
        /// mode.
        /// </summary>
        private int? editOdometerId;
        /// <summary>
        /// Set only in create mode, and used as the new reading's date; when null, the current time
        /// is used.
        /// </summary>
        private DateTime? odometerCreateDate;

        private bool showDateSection;

        /// <summary>
        /// Shared model that every mirroring setter below writes into, and the object passed to the
        /// services and returned on close.
        /// </summary>
        private OdometerReading odometerReading;
        private double? odometer;

        private bool isMileageReplaced;
        private bool isHoursReplaced;

        private bool cannotReadMileage;

        // This property corresponds to the Working Hours.
        private double? odometerByHours;
        private bool cannotReadHours;

        private double? estimatedOdometerReading;
        private double? estimatedOldReadingHours;

        private bool isVehicleTrackByHours = false;
        private bool isVehicleTrackByMileage = false;

        private DateTime odometerDate;

        public IMvxAsyncCommand SaveCommand { get; set; }

        public IMvxAsyncCommand GoBackCommand { get; set; }

        public IMvxCommand CannotReadOdometerCommand { get; set; }

        public IMvxCommand CannotReadHoursCommand { get; set; }

        /// <summary>
        /// Setters below dereference this without a null check, so it must be assigned (in
        /// SetOdometerReadingAndProperties) before they are called.
        /// </summary>
        public OdometerReading OdometerReading { get => odometerReading; set => SetProperty(ref odometerReading, value); }

        public double? Odometer
        {
            get => odometer;
            // Stores the value, copies it into the model, then re-runs the Odometer rule so that
            // an error appears or clears as the user types.
            set
            {
                SetProperty(ref odometer, value);
                OdometerReading.Odometer = value;
                ValidateProperty(nameof(Odometer));
            }
        }
        public bool IsMileageReplaced
        {
            get => isMileageReplaced;
            set
            {
                SetProperty(ref isMileageReplaced, value);
                OdometerReading.IsReplaced = value;
            }
        }

        public bool IsHoursReplaced
        {
            get => isHoursReplaced;
            set
            {
                SetProperty(ref isHoursReplaced, value);
                OdometerReading.isReplacedByHours = value;
            }
        }

        public bool CannotReadMileage
        {
            get => cannotReadMileage;
            set
            {
                SetProperty(ref cannotReadMileage, value);
                OdometerReading.IsDamaged = value;

                // Marking the odometer unreadable clears the entered value through the Odometer
                // setter, which also nulls the model field and revalidates. Setting it back to
                // false does not restore the old value.
                if (value == true)
                {
                    Odometer = null;
                }
            }
        }

        public double? OdometerByHours
        {
            get => odometerByHours;
            set
            {
                SetProperty(ref odometerByHours, value);
                OdometerReading.OdometerByHours = value;
                ValidateProperty(nameof(OdometerByHours));
            }
        }

        public bool CannotReadHours
        {
            get => cannotReadHours;
            set
            {
                SetProperty(ref cannotReadHours, value);
                OdometerReading.isDamagedByHours = value;

                // Same as for mileage: an unreadable hours meter wipes any entered hours from the
                // bound property and the model.
                if (value == true)
                {
                    OdometerByHours = null;
                }
            }
        }

        public double? EstimatedOldMileage
        {
            get => estimatedOdometerReading;
            set
            {
                SetProperty(ref estimatedOdometerReading, value);
                OdometerReading.EstimatedOldReading = value;
                ValidateProperty(nameof(EstimatedOldMileage));
            }
        }

        public double? EstimatedOldHours
        {
            get => estimatedOldReadingHours;
            set
            {
                SetProperty(ref estimatedOldReadingHours, value);
                OdometerReading.EstimatedOldReadingByHours = value;
                ValidateProperty(nameof(EstimatedOldHours));
            }
        }

        /// <summary>
        /// Unlike the mileage flag, this one is also copied into the model, so the saved reading
        /// records whether hours were tracked.
        /// </summary>
        public bool IsVehicleTrackByHours
        {
            get => isVehicleTrackByHours;
            set
            {
                SetProperty(ref isVehicleTrackByHours, value);
                OdometerReading.IsVehicleTrackedByHours = value;
            }
        }

        /// <summary>
        /// Only drives validation through ValidateOdometer; nothing is written to the model.
        /// </summary>
        public bool IsVehicleTrackByMileage
        {
            get => isVehicleTrackByMileage;
            set => SetProperty(ref isVehicleTrackByMileage, value);
        }

        public DateTime OdometerDate
        {
            get => odometerDate;
            set
            {
                SetProperty(ref odometerDate, value);
                OdometerReading.DateTime = value;
            }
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

        /// <summary>
        /// Fixed once by Prepare and never raises a change notification.
        /// </summary>
        public bool ShowDateSection => showDateSection;

        /// <summary>
        /// Only the two readings and the two "cannot read" flags count. A reading of 0 counts as
        /// empty, so entering 0 does not trigger the discard prompt, and replaced flags or
        /// estimates alone do not either. In edit mode a loaded non-zero reading makes the page
        /// dirty straight away.
        /// </summary>
        private bool PageIsDirty =>
            Odometer.GetValueOrDefault() != default(double) ||
            CannotReadMileage != false ||
            CannotReadHours != false ||
            OdometerByHours.GetValueOrDefault() != default(double);

        public bool AllowsReplacedControls => true;

        public bool IsAllowLandscapeMode { get; private set; }

        /// <summary>
        /// Also assigns the loader to the base class's ResourceLoader property as well as to the
        /// private field.
        /// </summary>
        public OdometerCreationViewModel(IResourceLoader resourceLoader, IVehicleService vehicleService, IInspectionService inspectionService, IAnalyticsService analyticsService, IMvxNavigationService navigationService, IDialogManager dialogManager, IMasterService masterService)
        {
            this.resourceLoader = resourceLoader;
            ResourceLoader = resourceLoader;
            this.vehicleService = vehicleService;
            this.inspectionService = inspectionService;
            this.analyticsService = analyticsService;
            this.navigationService = navigationService;
            this.dialogManager = dialogManager;
            this.masterService = masterService;

            GoBackCommand = new TrackerTrackedMvxAsyncCommand(DoGoBack);
            SaveCommand = new TrackerTrackedMvxAsyncCommand(DoSaveOdoMeterReadingCommand);
            CannotReadOdometerCommand = new TrackerTrackedMvxCommand(DoCannotReadOdometer);
            CannotReadHoursCommand = new TrackerTrackedMvxCommand(DoCannotReadHours);
        }

        /// <summary>
        /// Must run before Initialize, which relies on vehicleId and on the choice between edit id
        /// and create date made here.
        /// </summary>
        public void Prepare(OdometerNavigationArgs parameter)
        {
            vehicleId = parameter.IndividualVehicleId;
            showDateSection = parameter.ShowDateSection;
            IsAllowLandscapeMode = parameter.IsAllowLandscapeMode;

            // A null OdometerId means create mode, so only then is the caller's date kept for the
            // new reading.
            if (parameter.OdometerId != null)
            {
                editOdometerId = parameter.OdometerId;
            }
            else
            {
                odometerCreateDate = parameter.OdometerDate;
            }
        }

        /// <summary>
        /// Errors are sent to analytics rather than rethrown, and IsLoading is always reset. If
        /// something throws before the last step, the validation rules are never added.
        /// </summary>
        public override async Task Initialize()
        {
            try
            {
                await base.Initialize();
                IsLoading = true;

                // Runs first so that the model exists before the vehicle flags below write into
                // it.
                await SetOdometerReadingAndProperties();

                var vehicle = await vehicleService.GetVehicleAsync(vehicleId);
                if (vehicle != null)
                {
                    // Runs after SetPropertiesForEdit, so the vehicle's current hours-tracking
                    // flag overrides the one stored on an edited reading. A missing flag counts as
                    // false.
                    IsVehicleTrackByHours = vehicle.TrackByHours.GetValueOrDefault();
                    IsVehicleTrackByMileage = vehicle.TrackByMileage.GetValueOrDefault();
                    Title = vehicle.Number;
                }

                // Copies the model's date into the bound property; the setter writes the same
                // value straight back into the model.
                OdometerDate = OdometerReading.DateTime;
                // Rules are added last, after the loaded values have been set, so the rule lambdas
                // see the final tracking and replaced flags.
                ConfigureValidationRules();
            }
            catch (Exception ex)
            {
                analyticsService.TrackError(ex);
            }
            finally
            {
                IsLoading = false;
            }
        }

        /// <summary>
        /// A clean page closes at once. A dirty page asks first, and only the Ok button, labelled
        /// Discard, closes without a result; Cancel, labelled Keep Editing, leaves the screen open.
        /// </summary>
        private async Task DoGoBack()
        {
            if (PageIsDirty)
            {
                var result = await dialogManager.ShowMessageAsync(
                    resourceLoader.GetString("WarningOdometerSave"), string.Empty,
                    DialogButton.OkCancel,
                    new Dictionary<DialogResponse, string>
                    {
                        { DialogResponse.Ok, resourceLoader.GetString("Discard") },
                        { DialogResponse.Cancel, resourceLoader.GetString("KeepEditing") },
                    });

                if (result.Response == DialogResponse.Ok)
                {
                    await navigationService.Close(this, null);
                }
            }
            else
            {
                await navigationService.Close(this, null);
            }
        }

        /// <summary>
        /// Toggles through the property setter, so turning it on also clears the entered odometer.
        /// </summary>
        private void DoCannotReadOdometer()
        {
            CannotReadMileage = !CannotReadMileage;
        }

        private void DoCannotReadHours()
        {
            CannotReadHours = !CannotReadHours;
        }

        /// <summary>
        /// A local validation failure skips all service calls. Otherwise the service's check
        /// decides between saving and showing a warning, and the screen closes only when the save
        /// reports true.
        /// </summary>
        private async Task DoSaveOdoMeterReadingCommand()
        {
            // Evaluates every rule added in ConfigureValidationRules; any failure sets HasErrors
            // and stops the save.
            ValidateAllProperties();

            if (!HasErrors)
            {
                LoadingText = "Saving";
                // Gets a status rather than throwing, so range problems against neighbouring
                // readings come back as one of the enum cases handled below.
                var result = await inspectionService.IsOdometerReadingValueValidForUpdateAsync(OdometerReading);

                if (result == OdometerReadingSaveStatus.Success)
                {
                    // A false result leaves the screen open with no message.
                    var saved = await inspectionService.SaveOdometerReading(OdometerReading);
                    if (saved)
                    {
                        await navigationService.Close(this, OdometerReading);
                    }
                }
                else
                {
                    // Any busy indicator is dismissed before the warning dialog is shown.
                    dialogManager.HideBusyIndicator();

                    switch (result)
                    {
                        case OdometerReadingSaveStatus.TrackerOdometerEstimatedOdometerValueMustBeSmallerThanNext:
                            await dialogManager.ShowMessageAsync(resourceLoader.GetString("TrackerOdometerEstimatedOdometerValueMustBeSmallerThanNext"), resourceLoader.GetString("Warning"));
                            break;
                        case OdometerReadingSaveStatus.TrackerOdometerEstimatedOdometerValueMustBeGreaterThanPrevious:
                            await dialogManager.ShowMessageAsync(resourceLoader.GetString("TrackerOdometerEstimatedOdometerValueMustBeGreaterThanPrevious"), resourceLoader.GetString("Warning"));
                            break;
                        case OdometerReadingSaveStatus.TrackerOdometerOdometerValueMustBeGreaterThanPrevious:
                            await dialogManager.ShowMessageAsync(resourceLoader.GetString("TrackerOdometerOdometerValueMustBeGreaterThanPrevious"), resourceLoader.GetString("Warning"));
                            break;
                        case OdometerReadingSaveStatus.TrackerEstimatedOdometerReadingLimitExceeded:
                            await dialogManager.ShowMessageAsync(resourceLoader.GetString("TrackerEstimatedOdometerReadingLimitExceeded"), resourceLoader.GetString("Warning"));
                            break;
                        case OdometerReadingSaveStatus.TrackerOdometerReadingLimitExceeded:
                            await dialogManager.ShowMessageAsync(resourceLoader.GetString("TrackerOdometerReadingLimitExceeded"), resourceLoader.GetString("Warning"));
                            break;
                        // Statuses without a matching case show nothing, and the user stays on the
                        // page.
                        default:
                            break;
                    }
                }
            }

            IsLoading = false;
        }

        /// <summary>
        /// In edit mode the stored reading is loaded and its values are copied into the bound
        /// properties. If that lookup returns null, or in create mode, a fresh reading is built
        /// instead, so OdometerReading is never left null here.
        /// </summary>
        private async Task SetOdometerReadingAndProperties()
        {
            if (editOdometerId != null)
            {
                var masterOdometerReading = await masterService.GetOdometerReadingByIdAsync(editOdometerId.Value);
                if (masterOdometerReading != null)
                {
                    OdometerReading = masterOdometerReading;
                    SetPropertiesForEdit(masterOdometerReading);
                }
            }

            // Also covers an edit id whose reading no longer exists, which quietly turns the edit
            // into a create.
            if (OdometerReading == null)
            {
                var existingPrefillReading = await GetNewOdometerReading();
                OdometerReading = existingPrefillReading;
            }
        }

        /// <summary>
        /// Assigns through the public setters so that each value is also pushed back into the same
        /// model instance. Null flags become false.
        /// </summary>
        private void SetPropertiesForEdit(OdometerReading existingReading)
        {
            Odometer = existingReading.Odometer;
            IsMileageReplaced = existingReading.IsReplaced.GetValueOrDefault();
            IsHoursReplaced = existingReading.isReplacedByHours.GetValueOrDefault();
            CannotReadMileage = existingReading.IsDamaged.GetValueOrDefault();
            OdometerByHours = existingReading.OdometerByHours;
            CannotReadHours = existingReading.isDamagedByHours.GetValueOrDefault();
            EstimatedOldMileage = existingReading.EstimatedOldReading;
            EstimatedOldHours = existingReading.EstimatedOldReadingByHours;
            // Set after CannotReadMileage and CannotReadHours so that those flags cannot clear
            // readings assigned after them.
            IsVehicleTrackByHours = existingReading.IsVehicleTrackedByHours;
        }

        /// <summary>
        /// The id is one below the smallest stored id, or -1 when none exists: a smallest id of -3
        /// gives -4. All flags start as false and all readings stay null.
        /// </summary>
        private async Task<OdometerReading> GetNewOdometerReading()
        {
            var smallestReading = await inspectionService.GetOdometerReadingwithMinimumId();
            var odometerReading = new OdometerReading
            {
                Id = smallestReading != null ? (smallestReading.Id - 1) : -1,
                DateTime = odometerCreateDate ?? DateTime.Now,
                IndividualVehicleId = vehicleId,
                IsDamaged = false,
                isDamagedByHours = false,
                IsReplaced = false,
                isReplacedByHours = false,
            };
            return odometerReading;
        }

        /// <summary>
        /// Every rule uses the generic required message, so negative and missing values show the
        /// same text. Failures here are only logged, which leaves the page with fewer rules.
        /// </summary>
        private void ConfigureValidationRules()
        {
            try
            {
                var requiredMessage = resourceLoader.GetString("Message_FS_Required");

                AddValidationRule(
                    () => Odometer,
                    () => ValidateOdometer(),
                    requiredMessage);

                AddValidationRule(
                    () => OdometerByHours,
                    () => ValidateOdometerByHours(),
                    requiredMessage);

                // The estimate is checked only when the meter is marked replaced. Then null fails,
                // because a lifted comparison with null yields false, and so do negative values;
                // without replacement any value passes.
                AddValidationRule(
                   () => EstimatedOldMileage,
                   () => IsMileageReplaced ? EstimatedOldMileage >= 0 : true,
                   requiredMessage);

                AddValidationRule(
                   () => EstimatedOldHours,
                   () => IsHoursReplaced ? EstimatedOldHours >= 0 : true,
                   requiredMessage);
            }
            catch (Exception ex)
            {
                analyticsService.TrackError(ex);
            }
        }

        /// <summary>
        /// Reading is required only when the vehicle tracks mileage and the meter is readable. For
        /// example, tracked and readable with Odometer null gives null &gt;= 0, which is false, so
        /// the rule fails. Marking it unreadable gives true.
        /// </summary>
        private bool ValidateOdometer()
        {
            var isValid = true;
            if (IsVehicleTrackByMileage && !CannotReadMileage)
            {
                // Zero is accepted here and only negatives or null fail.
                isValid = Odometer >= 0;
            }
            return isValid;
        }

        /// <summary>
        /// Same rule as ValidateOdometer, applied to hours and keyed on the hours-tracking and
        /// unreadable-hours flags.
        /// </summary>
        private bool ValidateOdometerByHours()
        {
            var isValid = true;
            if (IsVehicleTrackByHours && !CannotReadHours)
            {
                isValid = OdometerByHours >= 0;
            }
            return isValid;
        }
    }
}
