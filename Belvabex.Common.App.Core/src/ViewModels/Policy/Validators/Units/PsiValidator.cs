using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using FluentValidation;

namespace Belvabex.Common.App.Core.ViewModels.Policy.Validators.Units
{
    class PsiValidator : UnitBaseValidator
    {
        public PsiValidator(IResourceLoader resourceLoader) : base(resourceLoader)
        {
            // PSI pressure is accepted from 0 to 200 inclusive, the same cap the pressure format
            // service applies to psi.
            RuleFor(vm => vm.PressureValue)
                .InclusiveBetween(0, 200)
                .WithMessage($"{resourceLoader.GetString("MustBeBetween")} 0 - {200}");
        }
    }
}
