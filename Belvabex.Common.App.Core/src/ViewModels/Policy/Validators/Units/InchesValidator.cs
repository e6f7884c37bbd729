using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Model;
using FluentValidation;

namespace Belvabex.Common.App.Core.ViewModels.Policy.Validators.Units
{
    public class InchesValidator : AbstractValidator<AddMaintenancePolicyAxleDetailsPageViewModel>
    {
        private readonly IResourceLoader resourceLoader;

        public InchesValidator(IResourceLoader resourceLoader)
        {
            this.resourceLoader = resourceLoader;

            // Pull-point depth in inches is accepted from 0 to 8 inclusive, the tread depth format
            // service's cap for that unit (256/32). As in MMValidator, the rule only applies while
            // the view model's unit is Inches.
            RuleFor(vm => vm.PullPointValue)
                .InclusiveBetween(0, 8)
                .When(vm => vm.TreadDepthUnit == TreadDepthUnit.Inches)
                .WithMessage(resourceLoader.GetString("MustBeBetween") + $" 0 -" + $" {8}");
        }
    }
}
