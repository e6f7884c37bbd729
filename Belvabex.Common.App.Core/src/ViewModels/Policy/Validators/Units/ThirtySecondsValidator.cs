using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Model;
using FluentValidation;

namespace Belvabex.Common.App.Core.ViewModels.Policy.Validators.Units
{
    public class ThirtySecondsValidator : AbstractValidator<AddMaintenancePolicyAxleDetailsPageViewModel>
    {
        private readonly IResourceLoader resourceLoader;

        public ThirtySecondsValidator(IResourceLoader resourceLoader)
        {
            this.resourceLoader = resourceLoader;

            // Pull-point depth in thirty-seconds of an inch is accepted from 0 to 256 inclusive,
            // the tread depth format service's cap for that unit. As in MMValidator, the rule only
            // applies while the view model's unit is ThirtySeconds.
            RuleFor(vm => vm.PullPointValue)
                .InclusiveBetween(0, 256)
                .When(vm => vm.TreadDepthUnit == TreadDepthUnit.ThirtySeconds)
                .WithMessage(resourceLoader.GetString("MustBeBetween") + $" 0 -" + $" {256}");
        }
    }
}
