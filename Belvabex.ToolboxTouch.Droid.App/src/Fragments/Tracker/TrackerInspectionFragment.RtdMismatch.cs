/*
 * Binds one label in the inspection screen to the view model, so that its text shows the mismatch
 * message and its visibility follows the tread-depth mismatch flag.
 */
using System;
using Android.Content;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.RecyclerView.Widget;
using Belvabex.ToolboxTouch.App.Core.ViewModels;
using Belvabex.ToolboxTouch.Domain.Enums;
using Belvabex.ToolboxTouch.Droid.App.Converters;
using Belvabex.ToolboxTouch.Droid.App.Interfaces;
using Google.Android.Material.BottomNavigation;
using Java.Lang;
using MvvmCross;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using RecyclerView = AndroidX.RecyclerView.Widget.RecyclerView;
using Uri = Android.Net.Uri;

namespace Belvabex.ToolboxTouch.Droid.App.Fragments.Tracker
{
    public partial class TrackerInspectionFragment : BaseFragment<TrackerInspectionViewModel>, IHandleBackNavigation
    {
        /// <summary>
        /// Only adds binding descriptions to the caller's set, so nothing updates until that set is
        /// applied.
        /// </summary>
        private void BindRtdMismatch(View view, MvvmCross.Binding.BindingContext.MvxFluentBindingDescriptionSet<TrackerInspectionFragment, Belvabex.ToolboxTouch.App.Core.ViewModels.TrackerInspectionViewModel> bindingSet)
        {
            // The given view must already hold this id.
            var text = view.FindViewById<TextView>(Resource.Id.textViewRtdMismatch);

            bindingSet.Bind(text).For(c => c.Text).To(vm => vm.MismatchText);
            // Visibility takes a ViewStates value, so the converter turns the boolean flag into
            // one.
            bindingSet.Bind(text).For(label => label.Visibility).To(vm => vm.HasTreadDepthMismatch).WithConversion<BoolToVisibilityConverter>();
        }
    }
}
