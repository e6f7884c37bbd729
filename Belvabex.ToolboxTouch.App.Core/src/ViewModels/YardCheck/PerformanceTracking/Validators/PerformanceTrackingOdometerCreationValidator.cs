/*
 * Validates the mileage and engine-hours readings of the odometer-creation view model through a
 * LegacyValidation instance. Each reading is required only when the vehicle tracks by that measure
 * and the user has not marked it unreadable, and then it must be zero or more. After each run the
 * view model is told that Errors changed, so bound views refresh.
 */
using Belvabex.Common.App.Core.Validations;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using MvvmCross.ViewModels;
using System.Linq.Expressions;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels.YardCheck.PerformanceTracking.Validators
{
    public class PerformanceTrackingOdometerCreationValidator
    {
        public ObservableDictionary<string, string> Errors { get; set; }

        private readonly PerformanceTrackingOdometerCreationViewModel viewModel;
        private readonly IResourceLoader resourceLoader;
        private LegacyValidation validator;

        public PerformanceTrackingOdometerCreationValidator(PerformanceTrackingOdometerCreationViewModel viewModel, IResourceLoader resourceLoader)
        {
            this.viewModel = viewModel;
            this.resourceLoader = resourceLoader;

            validator = new LegacyValidation();
            // Shares the validator's own dictionary, so results appear here without copying.
            Errors = validator.Errors;

            SetupValidationRules();
        }

        private double? Odometer => viewModel.Odometer;
        private double? OdometerByHours => viewModel.OdometerByHours;

        public bool HasErrors => validator.HasErrors;

        public void ValdiateAllProperties()
        {
            validator.ValidateAllProperties();
            // Raising Errors on the view model makes bindings re-read the error messages.
            viewModel.RaisePropertyChanged("Errors");
        }

        public void ValidateProperty(string propertyName)
        {
            validator.ValidateProperty(propertyName);
            viewModel.RaisePropertyChanged(nameof(Errors));
        }

        private void SetupValidationRules()
        {
            var requiredMessage = resourceLoader.GetString("Message_FS_Required");

            // Rules are keyed by property expressions, and both rules reuse the same required
            // message.
            validator.AddValidationRule(() => Odometer, () => ValidateOdometer(), requiredMessage);
            validator.AddValidationRule(() => OdometerByHours, () => ValidateOdometerByHours(), requiredMessage);
        }

        private bool ValidateOdometer()
        {
            var valid = true;
            // Example: when tracking by mileage with CannotReadMileage false, an Odometer of -5 or
            // null fails, while with CannotReadMileage true any value passes.
            if (viewModel.IsVehicleTrackByMileage && !viewModel.CannotReadMileage)
            {
                valid = Odometer != null && Odometer >= 0;
            }

            return valid;
        }

        private bool ValidateOdometerByHours()
        {
            var valid = true;
            // Mirrors ValidateOdometer, using the hours flags and the OdometerByHours reading.
            if (viewModel.IsVehicleTrackByHours && !viewModel.CannotReadHours)
            {
                valid = OdometerByHours != null && OdometerByHours >= 0;
            }

            return valid;
        }
    }
}
