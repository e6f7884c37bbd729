using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using FluentValidation;

namespace Belvabex.Common.App.Core.ViewModels.Policy.Validators.Units
{
    /// <summary>
    /// Base of the pressure validators, one per pressure unit. Each subclass adds the range of
    /// PressureValue in its unit; the rule kept here holds in every unit: the critical (minimum)
    /// pressure may not be above the recommended pressure. It is checked only when both are
    /// given; missing values are left to RequiredValidator.
    /// </summary>
    abstract class UnitBaseValidator : AbstractValidator<AddMaintenancePolicyAxleDetailsPageViewModel>
    {
        protected readonly IResourceLoader resourceLoader;

        protected UnitBaseValidator(IResourceLoader resourceLoader)
        {
            this.resourceLoader = resourceLoader;

            RuleFor(vm => vm.CriticalPressureValue)
                .LessThanOrEqualTo(vm => vm.PressureValue)
                .When(vm => vm.CriticalPressureValue.HasValue && vm.PressureValue.HasValue)
                .WithMessage($"{resourceLoader.GetString("LessThanOrEqual")} {resourceLoader.GetString("Pressure")}");
        }
    }
}
