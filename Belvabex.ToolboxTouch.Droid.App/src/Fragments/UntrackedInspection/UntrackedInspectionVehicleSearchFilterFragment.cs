/*
 * Shows the filter and sort screen for the untracked inspection vehicle search by binding its
 * labels, two checked sort options and a days field to the view model. Once the view exists, it
 * sets the action bar home icon and then applies the bindings. Both the toolbar and the hardware
 * back button route to the view model's GoBackCommand. A tap on a sort option runs
 * SortBySelectionCommand with its sort order, and the view model's flags then drive the checked
 * marks.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using Belvabex.ToolboxTouch.App.Core.Models.UntrackedInspection;
using Belvabex.ToolboxTouch.App.Core.ViewModels.UntrackedInspections;
using Belvabex.ToolboxTouch.Droid.App.Interfaces;
using MvvmCross;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using Belvabex.ToolboxTouch.Droid.App.ExtensionMethods;

namespace Belvabex.ToolboxTouch.Droid.App.Fragments.UntrackedInspection
{
    /// <summary>
    /// Shown inside nav_host_fragment and pushed onto the back stack, so back navigation can return
    /// to the previous fragment.
    /// </summary>
    [MvxFragmentPresentation(AddToBackStack = true, FragmentContentId = Resource.Id.nav_host_fragment)]
    public class UntrackedInspectionVehicleSearchFilterFragment : BaseFragment<UntrackedInspectionVehicleSearchFilterViewModel>, IHandleBackNavigation
    {
        protected override int FragmentId => Resource.Layout.untracked_inspection_filter_fragment;

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            // The home icon comes from the view model's BackArrowIcon, so this runs after the base
            // call has set up the view.
            this.RequestMenuCreationFromParent().TrySetActionBarWithFontAwesomeHomeIcon(ViewModel.BackArrowIcon);

            SetBindings(view);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // Every options item triggers GoBackCommand, not just home. The command is not
            // awaited, so the base result returns at once.
            ViewModel.GoBackCommand.ExecuteAsync(null);
            return base.OnOptionsItemSelected(item);
        }

        public void HandleOnBackPressed()
        {
            // Back-press hook from IHandleBackNavigation; it uses the same command and is also not
            // awaited.
            ViewModel.GoBackCommand.ExecuteAsync();
        }

        private void SetBindings(View view)
        {
            var bindingSet = this.CreateBindingSet<UntrackedInspectionVehicleSearchFilterFragment, UntrackedInspectionVehicleSearchFilterViewModel>();
            bindingSet.Bind(view.FindViewById<TextView>(Resource.Id.title)).To(vm => vm.Title);
            bindingSet.Bind(view.FindViewById<TextView>(Resource.Id.severityTextView)).To(vm => vm.SortBy);
            bindingSet.Bind(view.FindViewById<CheckedTextView>(Resource.Id.sortBySeverityCheckedText)).For(control => control.Text).To(vm => vm.SeverityOfIssues);
            // One-way, so the checked mark reflects only the view model. A tap changes the mark
            // only through the click command bound below.
            bindingSet.Bind(view.FindViewById<CheckedTextView>(Resource.Id.sortBySeverityCheckedText)).For(control => control.Checked).To(vm => vm.IsSortBySeverity).OneWay();
            bindingSet.Bind(view.FindViewById<CheckedTextView>(Resource.Id.sortBySeverityCheckedText)).For(control => control.BindClick()).To(vm => vm.SortBySelectionCommand).CommandParameter(UntrackedInspectionVehicleSearchSortOrder.Severity);
            bindingSet.Bind(view.FindViewById<CheckedTextView>(Resource.Id.lastInspectionCheckedText)).For(control => control.Text).To(vm => vm.LastInspection);
            bindingSet.Bind(view.FindViewById<CheckedTextView>(Resource.Id.lastInspectionCheckedText)).For(control => control.Checked).To(vm => vm.IsSortByDaysSeenLastInspection).OneWay();
            bindingSet.Bind(view.FindViewById<CheckedTextView>(Resource.Id.lastInspectionCheckedText)).For(control => control.BindClick()).To(vm => vm.SortBySelectionCommand).CommandParameter(UntrackedInspectionVehicleSearchSortOrder.DaysSeenLastInspection);
            bindingSet.Bind(view.FindViewById<TextView>(Resource.Id.showTextView)).To(vm => vm.OnlyShow);
            bindingSet.Bind(view.FindViewById<TextView>(Resource.Id.whenTextView)).To(vm => vm.VehicleLastSeenOver);
            bindingSet.Bind(view.FindViewById<EditText>(Resource.Id.daysEditTextView)).To(vm => vm.Days);
            // The days field is editable only while sorting by days seen since the last
            // inspection.
            bindingSet.Bind(view.FindViewById<EditText>(Resource.Id.daysEditTextView)).For(control => control.Enabled).To(vm => vm.IsSortByDaysSeenLastInspection);
            bindingSet.Bind(view.FindViewById<TextView>(Resource.Id.daysTextView)).To(vm => vm.DaysAgo);

            // None of the bindings above take effect until Apply runs.
            bindingSet.Apply();
        }
    }
}
