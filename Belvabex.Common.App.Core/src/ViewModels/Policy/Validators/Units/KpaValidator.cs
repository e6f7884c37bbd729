/*
 * Adds a kilopascal pressure range of 0 to 2000 on top of the UnitBaseValidator rules; the runner
 * chooses this validator when the pressure unit is kPa.
 */
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using FluentValidation;

namespace Belvabex.Common.App.Core.ViewModels.Policy.Validators.Units
{
    class KpaValidator : UnitBaseValidator
    {
        public KpaValidator(IResourceLoader resourceLoader) : base(resourceLoader)
        {
            RuleFor(vm => vm.PressureValue)
                .InclusiveBetween(0, 2000)
                .WithMessage($"{resourceLoader.GetString("MustBeBetween")} 0 - {2000}");
        }
    }
}
