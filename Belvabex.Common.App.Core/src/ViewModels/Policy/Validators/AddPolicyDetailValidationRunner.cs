/*
 * Runs unit-dependent range checks and required-field checks on the axle details view model, then
 * writes each failure's message into that field's error label on the view model.
 * RunDefaultValidation picks one pressure validator and one tread-depth validator from the units
 * currently set on the view model. It sets the pressure, critical-pressure and pull-point labels
 * outright, and clears any label whose field has no failure. RunRequiredValidation only fills
 * labels that are still empty, so calling it after RunDefaultValidation keeps range messages ahead
 * of required messages. In the other order, the default run would overwrite the required messages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Belvabex.Common.App.Core.ViewModels.Policy.Validators.Units;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Model;
using FluentValidation;

namespace Belvabex.Common.App.Core.ViewModels.Policy.Validators
{
    class AddPolicyDetailValidationRunner
    {
        private readonly IResourceLoader resourceLoader;
        private readonly AddMaintenancePolicyAxleDetailsPageViewModel viewModel;

        public AddPolicyDetailValidationRunner(IResourceLoader resourceLoader, AddMaintenancePolicyAxleDetailsPageViewModel viewModel)
        {
            this.resourceLoader = resourceLoader;
            this.viewModel = viewModel;
        }

        public bool RunDefaultValidation()
        {
            // Validators are built anew from the current units on each call, so a unit change on
            // the view model takes effect on the next run.
            var pressureResult = GetPressureValidator(viewModel.PressureUnit).Validate(viewModel);
            var pullPointResult = GetTreadDepthValidator(viewModel.TreadDepthUnit).Validate(viewModel);

            viewModel.PressureErrorLabel = ParseErrorMessageFor(pressureResult.Errors, nameof(viewModel.PressureValue));
            viewModel.CriticalPressureErrorLabel = ParseErrorMessageFor(pressureResult.Errors, nameof(viewModel.CriticalPressureValue));
            viewModel.PullPointErrorLabel = ParseErrorMessageFor(pullPointResult.Errors, nameof(viewModel.PullPointValue));

            // The labels are assigned whatever the outcome; the method returns true only when both
            // the pressure and tread-depth results pass.
            return pressureResult.IsValid && pullPointResult.IsValid;
        }

        public bool RunRequiredValidation()
        {
            var requiredResult = new RequiredValidator(resourceLoader)
                .Validate(viewModel);

            // required validator should only take effect if another validator hasn't already created the error message.
            if (string.IsNullOrEmpty(viewModel.PressureErrorLabel))
                viewModel.PressureErrorLabel = ParseErrorMessageFor(requiredResult.Errors, nameof(viewModel.PressureValue));
            if (string.IsNullOrEmpty(viewModel.PullPointErrorLabel))
                viewModel.PullPointErrorLabel = ParseErrorMessageFor(requiredResult.Errors, nameof(viewModel.PullPointValue));

            // Only the required-field result is returned, so range failures found by
            // RunDefaultValidation do not affect this value.
            return requiredResult.IsValid;
        }


        private AbstractValidator<AddMaintenancePolicyAxleDetailsPageViewModel> GetPressureValidator(PressureUnit pressureUnit)
        {
            switch (pressureUnit)
            {
                case PressureUnit.Psi:
                    return new PsiValidator(resourceLoader);
                case PressureUnit.Bar:
                    return new BarValidator(resourceLoader);
                case PressureUnit.Kpa:
                    return new KpaValidator(resourceLoader);
                default:
                    // Any unit other than the three listed throws, so a new PressureUnit member
                    // needs a case here before it can be validated.
                    throw new NotSupportedException("Validator does not exist");
            }
        }

        private AbstractValidator<AddMaintenancePolicyAxleDetailsPageViewModel> GetTreadDepthValidator(TreadDepthUnit treadDepthUnit)
        {
            switch (treadDepthUnit)
            {
                case TreadDepthUnit.Millimeters:
                    return new MMValidator(resourceLoader);
                case TreadDepthUnit.ThirtySeconds:
                    return new ThirtySecondsValidator(resourceLoader);
                case TreadDepthUnit.Inches:
                    return new InchesValidator(resourceLoader);
                default:
                    // The same holds for tread depth: only millimeters, thirty-seconds and inches
                    // have validators.
                    throw new NotSupportedException("Validator does not exist");
            }
        }

        private string ParseErrorMessageFor(IList<FluentValidation.Results.ValidationFailure> fluentErrors, string propertyName)
        {
            // Matching is an exact, case-sensitive comparison with the nameof value, such as
            // "PressureValue". When several failures hit one property, only the first message is
            // shown. No match yields an empty string, which clears the label.
            var error = fluentErrors.FirstOrDefault(item => item.PropertyName.Equals(propertyName));
            return error?.ErrorMessage ?? string.Empty;
        }
    }
}
