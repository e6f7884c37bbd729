/*
 * Ties the tire status row of the inspection screen to the view model. A spinner line item and its
 * enclosing layout are found in the inflated view and bound through the binding set the caller
 * passes in. The label, visibility, enabled state, item list and selection each come from their
 * own view model property.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using AndroidX.AppCompat.Widget;
using AndroidX.RecyclerView.Widget;
using Android.Text;
using Android.Views;
using Android.Widget;
using Belvabex.Common.App.Core;
using Belvabex.ToolboxTouch.App.Core.ViewModels;
using Belvabex.ToolboxTouch.Droid.App.Adapters;
using Belvabex.ToolboxTouch.Droid.App.Dialogs;
using Belvabex.ToolboxTouch.Droid.App.Interfaces;
using MvvmCross.Base;
using MvvmCross.Binding.BindingContext;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.Platforms.Android;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Binding.Views;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using Belvabex.ToolboxTouch.Droid.App.Views;
using Belvabex.ToolboxTouch.Droid.App.Converters;
using Belvabex.ToolboxTouch.App.Core.Converters;

namespace Belvabex.ToolboxTouch.Droid.App.Fragments.Tracker
{
    public partial class TrackerInspectionFragment : BaseFragment<TrackerInspectionViewModel>, IHandleBackNavigation
    {
        /// <summary>
        /// Only adds bindings to bindingSet, which take effect when the caller applies the set. The
        /// view must already contain both resource ids.
        /// </summary>
        void BindTireStatus(View view, MvxFluentBindingDescriptionSet<TrackerInspectionFragment, TrackerInspectionViewModel> bindingSet)
        {
            InputLineItem_MvxSpinner inputLineTireStatus = view.FindViewById<InputLineItem_MvxSpinner>(Resource.Id.LineItemTireStatus);

            bindingSet.Bind(inputLineTireStatus).For(c => c.Label).To(vm => vm.TireStatusLabel);

            bindingSet.Bind(inputLineTireStatus).For(c => c.Visibility).To(vm => vm.IsDemount).WithConversion<BoolToVisibilityConverter>();

            // IsEnabled is fed the inverse of IsCurrentTireUnknown, so the field is switched off
            // when the current tyre is unknown.
            bindingSet.Bind(inputLineTireStatus).For(c => c.IsEnabled).To(vm => vm.IsCurrentTireUnknown).WithConversion<BooleanReverseValueConverter>();

            bindingSet.Bind(inputLineTireStatus).For(c => c.ItemsSource).To(vm => vm.TireStatuses);

            // Binds the inner Spinner rather than the line item, so the chosen entry from
            // TireStatuses is tied to SelectedTireStatus.
            bindingSet.Bind(inputLineTireStatus.Spinner).For(c => c.BindSelectedItem()).To(vm => vm.SelectedTireStatus);

            View layoutTireStatus = view.FindViewById<View>(Resource.Id.layoutTireStatus);

            // The layout gets the same IsDemount binding as the row, so the row and its container
            // show or hide together.
            bindingSet.Bind(layoutTireStatus).For(c => c.Visibility).To(vm => vm.IsDemount).WithConversion<BoolToVisibilityConverter>();
        }
    }
}
