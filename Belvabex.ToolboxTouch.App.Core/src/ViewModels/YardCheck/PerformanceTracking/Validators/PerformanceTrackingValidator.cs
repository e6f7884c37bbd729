/*
 * Requires size, brand and pattern text on the performance-tracking page view model, and each
 * failure carries the same localized required message. FluentValidation's NotEmpty rejects null,
 * empty and whitespace-only strings. The message text is fetched once, when the constructor builds
 * the rules.
 */
namespace Belvabex.ToolboxTouch.App.Core.ViewModels.YardCheck.PerformanceTracking.Validators
{
    using FluentValidation;
    using Domain.Constants;
    using Domain.Interfaces.Services;

    public class PerformanceTrackingValidator : AbstractValidator<PerformanceTrackingPageViewModel>
    {
        private readonly IResourceLoader resourceLoader;

        public PerformanceTrackingValidator(IResourceLoader resourceLoader)
        {
            this.resourceLoader = resourceLoader;
            SetRequiredFields();
        }

        private void SetRequiredFields()
        {
            RuleFor(pt => pt.SelectedTireSizeText).NotEmpty().
                WithMessage(resourceLoader.GetString("Message_FS_Required"));
            RuleFor(pt => pt.SelectedTireBrandText).NotEmpty().
                WithMessage(resourceLoader.GetString("Message_FS_Required"));
            RuleFor(pt => pt.SelectedTirePatternText).NotEmpty().
                WithMessage(resourceLoader.GetString("Message_FS_Required"));
        }
    }
}
