/*
 * Binds the small-vehicle section of the inspection details screen to its view model. A clickable
 * container and a spare-tire text view both take their visibility from HideSpareTire, each through
 * a different converter, and the text view also shows SpareText. The bindings are only added to
 * the caller's binding set and take effect when that set is applied.
 */
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Belvabex.ToolboxTouch.App.Core.ViewModels.UntrackedInspections;
using Belvabex.ToolboxTouch.Droid.App.Converters;
using Belvabex.ToolboxTouch.Droid.App.Interfaces;
using MvvmCross.Base;
using MvvmCross.Binding.BindingContext;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.Logging;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace Belvabex.ToolboxTouch.Droid.App.Fragments.UntrackedInspection
{
    public partial class UntrackedInspectionDetailsFragment : BaseFragment<UntrackedInspectionDetailsViewModel>, IHandleBackNavigation
    {
        /// <summary>
        /// Both views are looked up inside the given view, so it must contain the isSmallVIN layout
        /// and the fitsInSpaceSpareTextView text view.
        /// </summary>
        private void BindSmallVehicleLayout(View view, MvxFluentBindingDescriptionSet<UntrackedInspectionDetailsFragment, UntrackedInspectionDetailsViewModel> bindingSet)
        {
            var smallCarLayout = view.FindViewById<LinearLayout>(Resource.Id.isSmallVIN);

            bindingSet.Bind(smallCarLayout)
                      .For(view => view.Visibility)
                      .To(vm => vm.HideSpareTire)
                      .WithConversion<BoolToVisibilityToInvisibilityConverter>();
                      

            // Tapping anywhere in the container runs ShowDetailsCommand.
            bindingSet.Bind(smallCarLayout)
              .For(c => c.BindClick())
              .To(vm => vm.ShowDetailsCommand);

            var smallCarSpareTextView = view.FindViewById<TextView>(Resource.Id.fitsInSpaceSpareTextView);

            // The same HideSpareTire flag drives this view, but a different converter lets its
            // visibility differ from the container's.
            bindingSet.Bind(smallCarSpareTextView)
                      .For(view => view.Visibility)
                      .To(vm => vm.HideSpareTire)
                      .WithConversion<BooleanInverseVisibilityConverter>();

            bindingSet.Bind(smallCarSpareTextView)
                      .For(view => view.Text)
                      .To(vm => vm.SpareText);
        }
    }
}
