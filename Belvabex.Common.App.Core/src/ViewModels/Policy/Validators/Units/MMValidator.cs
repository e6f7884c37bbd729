/*
 * Checks that the pull-point tread depth lies between 0 and 200 when the unit is millimeters, with
 * a message such as "MustBeBetween 0 - 200" built from the resource text.
 */
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Model;
using FluentValidation;

namespace Belvabex.Common.App.Core.ViewModels.Policy.Validators.Units
{
    public class MMValidator : AbstractValidator<AddMaintenancePolicyAxleDetailsPageViewModel>
    {
        private readonly IResourceLoader resourceLoader;

        public MMValidator(IResourceLoader resourceLoader)
        {
            this.resourceLoader = resourceLoader;

            // The When guard skips this rule for other tread-depth units.
            RuleFor(vm => vm.PullPointValue)
                .InclusiveBetween(0, 200)
                .When(vm => vm.TreadDepthUnit == TreadDepthUnit.Millimeters)
                .WithMessage(resourceLoader.GetString("MustBeBetween") + $" 0 -" + $" {200}");
        }
    }
}
