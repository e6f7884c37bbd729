/*
 * Connects the condition and suggested-services section of the untracked-inspection details screen
 * to its view model. Views are found in the inflated view passed in, and each binding is added to
 * the caller's binding set, so nothing updates until that set is applied. Both halves share one
 * pattern: an info group whose visibility follows the multiple-mounting-position flag, a label,
 * and a tappable helper text that shows the current choice or a placeholder and runs a selection
 * command.
 */
using AndroidX.AppCompat.Widget;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.ViewPager.Widget;
using Belvabex.ToolboxTouch.App.Core.ViewModels.UntrackedInspections;
using Belvabex.ToolboxTouch.Droid.App.Converters;
using Belvabex.ToolboxTouch.Droid.App.Interfaces;
using MvvmCross.Binding.BindingContext;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;

using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Belvabex.ToolboxTouch.Droid.App.Fragments.UntrackedInspection
{
    public partial class UntrackedInspectionDetailsFragment : BaseFragment<UntrackedInspectionDetailsViewModel>, IHandleBackNavigation
	{

        /// <summary>
        /// FindViewById returns null if an id is missing from the layout, so the layout must
        /// contain all six ids.
        /// </summary>
        private void BindConditionAndSuggestServiceInfo(View view, MvxFluentBindingDescriptionSet<UntrackedInspectionDetailsFragment, UntrackedInspectionDetailsViewModel> bindingSet)
        {
            var infoButton = view.FindViewById<Group>(Resource.Id.info_button);
            bindingSet.Bind(infoButton).For(c => c.Visibility).To(vm => vm.IsMultipleMountingPositionSelected).WithConversion<BoolToVisibilityConverter>();

            var conditionsLabel = view.FindViewById<TextView>(Resource.Id.conditions_text_label);
            bindingSet.Bind(conditionsLabel).For(c => c.Text).To(vm => vm.ConditionText);

            var linkLabel = view.FindViewById<TextView>(Resource.Id.conditions_text_helper);
            bindingSet.Bind(linkLabel).For(c => c.Text).To(vm => vm.SelectedDamageDisplayName);
            // Android shows the hint only while the text is empty, so the placeholder appears
            // until a damage is selected.
            bindingSet.Bind(linkLabel).For(c => c.Hint).To(vm => vm.PlaceHolderText);
            // Click is an event rather than a property, so the binding target is named by string.
            bindingSet.Bind(linkLabel).For("Click").To(vm => vm.ShowConditionsCommand);
            // The helper's text colour follows the damage condition through the converter,
            // independently of its text.
            bindingSet.Bind(linkLabel).For(c => c.CurrentTextColor).To(vm => vm.DamageCondition).WithConversion<InspectionConditionsToColorConverter>();

            var suggestServicesInfoButton = view.FindViewById<Group>(Resource.Id.suggest_services_info_button);
            bindingSet.Bind(suggestServicesInfoButton).For(c => c.Visibility).To(vm => vm.IsMultipleMountingPositionSelected).WithConversion<BoolToVisibilityConverter>();

            var suggestServicesLabel = view.FindViewById<TextView>(Resource.Id.suggest_services_text_label);
            bindingSet.Bind(suggestServicesLabel).For(c => c.Text).To(vm => vm.SuggestionText);

            var linkServiceTextView = view.FindViewById<TextView>(Resource.Id.suggest_services_text_helper);
            bindingSet.Bind(linkServiceTextView).For(c => c.Text).To(vm => vm.SelectedSuggestedServices);
            // This uses the same PlaceHolderText as the conditions helper.
            bindingSet.Bind(linkServiceTextView).For(c => c.Hint).To(vm => vm.PlaceHolderText);
            bindingSet.Bind(linkServiceTextView).For("Click").To(vm => vm.SelectSuggestedServicesCommand);
        }
	}
}
