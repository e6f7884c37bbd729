/*
 * Adds a bar pressure range of 0 to 20 on top of the UnitBaseValidator rules; the runner chooses
 * this validator when the pressure unit is bar.
 */
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using FluentValidation;

namespace Belvabex.Common.App.Core.ViewModels.Policy.Validators.Units
{
    class BarValidator : UnitBaseValidator
    {
        public BarValidator(IResourceLoader resourceLoader) : base(resourceLoader)
        {
            RuleFor(vm => vm.PressureValue)
                .InclusiveBetween(0, 20)
                .WithMessage($"{resourceLoader.GetString("MustBeBetween")} 0 - {20}");
        }
    }
}
