/*
 * Binds the casing-header section of the untracked-inspection details screen to its view model
 * through MvvmCross fluent bindings. The header label, the collapsed value text and the toggle
 * button all raise the same ToggleShowCasingLayoutCommand. The toggle's checked state and the
 * visibility of several layout groups then follow ShowCasingLayout, ShowRetreadLayout and
 * ShowSerialLayout. Bindings are only added to the supplied set and take effect once the caller
 * applies it.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;
using Belvabex.ToolboxTouch.App.Core.Converters;
using Belvabex.ToolboxTouch.App.Core.ViewModels.UntrackedInspections;
using Belvabex.ToolboxTouch.Droid.App.Converters;
using Belvabex.ToolboxTouch.Droid.App.Interfaces;
using Google.Android.Material.Snackbar;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace Belvabex.ToolboxTouch.Droid.App.Fragments.UntrackedInspection
{
    public partial class UntrackedInspectionDetailsFragment : BaseFragment<UntrackedInspectionDetailsViewModel>, IHandleBackNavigation
    {
        /// <summary>
        /// The view must already contain every casing-header id looked up here, because each
        /// FindViewById result is bound without a null check.
        /// </summary>
        void BindCasingHeaderInfo(View view, MvxFluentBindingDescriptionSet<UntrackedInspectionDetailsFragment, UntrackedInspectionDetailsViewModel> bindingSet)
        {
            var label = view.FindViewById<TextView>(Resource.Id.tvCasingHeaderLabel);
            bindingSet.Bind(label).For(c => c.Text).To(vm => vm.CasingLabel);
            // Making the label clickable gives a larger tap target than the toggle alone, and it
            // drives the same command.
            bindingSet.Bind(label).For(c => c.BindClick()).To(vm => vm.ToggleShowCasingLayoutCommand);

            TextView selectedCasingValueCollapsedViewControl = view.FindViewById<TextView>(Resource.Id.tvCasingValueCollapsedView);
            
            bindingSet.Bind(selectedCasingValueCollapsedViewControl).For(c => c.Text).To(vm => vm.SelectedCasingValueForCollapsedView).WithConversion(new EmptyValueConverter());
            bindingSet.Bind(selectedCasingValueCollapsedViewControl).For(c => c.BindClick()).To(vm => vm.ToggleShowCasingLayoutCommand);

            var toggleButton = view.FindViewById<ToggleButton>(Resource.Id.tglShowCasingLayout);
            bindingSet.Bind(toggleButton).For(c => c.BindClick()).To(vm => vm.ToggleShowCasingLayoutCommand);

            // OneWay stops the button's own checked changes from being written back to
            // ShowCasingLayout. The command changes the state, and the view-model value then sets
            // the button.
            bindingSet.Bind(toggleButton).For(c => c.Checked).To(vm => vm.ShowCasingLayout).OneWay();

            // Unlike the other visibility bindings, this one has no OneWay, so it uses the default
            // binding mode.
            bindingSet.Bind(view.FindViewById<Group>(Resource.Id.grCasingUnTrackedInspectionCasingEmpty)).For(c => c.Visibility)
                .To(vm => vm.ShowCasingLayout).WithConversion<BoolToVisibilityConverter>();

            bindingSet.Bind(view.FindViewById<Group>(Resource.Id.grCasingUnTrackedInspectionCasingTreadType)).For(c => c.Visibility)
                .To(vm => vm.ShowCasingLayout).WithConversion<BoolToVisibilityConverter>().OneWay();

            bindingSet.Bind(view.FindViewById<Group>(Resource.Id.grCasingUnTrackedInspectionCasingRetreaded)).For(c => c.Visibility)
                .To(vm => vm.ShowCasingLayout).WithConversion<BoolToVisibilityConverter>().OneWay();

            // This group uses a different converter from the retreaded group below, although both
            // read ShowRetreadLayout.
            bindingSet.Bind(view.FindViewById<Group>(Resource.Id.grCasingUnTrackedInspectionCasingInfo)).For(c => c.Visibility)
                    .To(vm => vm.ShowRetreadLayout).WithConversion<BoolToVisibilityToInvisibilityConverter>().OneWay();

            bindingSet.Bind(view.FindViewById<Group>(Resource.Id.grUnTrackedInspectionCasingRetreaded)).For(c => c.Visibility)
                    .To(vm => vm.ShowRetreadLayout).WithConversion<BoolToVisibilityConverter>().OneWay();

            bindingSet.Bind(view.FindViewById<Group>(Resource.Id.grCasingUnTrackedInspectionCasingSerial)).For(c => c.Visibility)
                .To(vm => vm.ShowSerialLayout).WithConversion<BoolToVisibilityConverter>().OneWay();

            // This is bound as a plain View rather than a Group, yet it still follows
            // ShowCasingLayout like the tread-type and retreaded groups.
            bindingSet.Bind(view.FindViewById<View>(Resource.Id.grCasingUnTrackedInspectionCasingTreadDepth)).For(c => c.Visibility)
                .To(vm => vm.ShowCasingLayout).WithConversion<BoolToVisibilityConverter>().OneWay();
        }
    }
}
