using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using FluentValidation;

namespace Belvabex.Common.App.Core.ViewModels.Policy.Validators.Units
{
    /// <summary>
    /// The values every axle needs before the user can move on: the recommended pressure and the
    /// pull point, in any unit.
    /// </summary>
    public class RequiredValidator : AbstractValidator<AddMaintenancePolicyAxleDetailsPageViewModel>
    {
        private readonly IResourceLoader resourceLoader;

        public RequiredValidator(IResourceLoader resourceLoader)
        {
            this.resourceLoader = resourceLoader;

            RuleFor(vm => vm.PressureValue)
                .NotNull()
                .WithMessage(resourceLoader.GetString("Message_FS_Required"));
            RuleFor(vm => vm.PullPointValue)
                .NotNull()
                .WithMessage(resourceLoader.GetString("Message_FS_Required"));
        }
    }
}
