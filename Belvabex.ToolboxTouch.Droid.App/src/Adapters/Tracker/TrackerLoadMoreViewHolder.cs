/*
 * A recycler view holder for the "load more" row, whose button text follows the MainText of a
 * LoadMoreVehiclesViewModel.
 */
using Android.Views;
using Android.Widget;
using Belvabex.ToolboxTouch.App.Core.ViewModels.Tracker.Inspection;
using MvvmCross.Binding.BindingContext;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace Belvabex.ToolboxTouch.Droid.App.Adapters.Tracker
{
    internal class TrackerLoadMoreViewHolder : MvxRecyclerViewHolder
    {
        public TrackerLoadMoreViewHolder(View view, IMvxAndroidBindingContext context) : base(view, context)
        {
            // DelayBind defers SetBindings until the holder receives its data context, so the
            // binding set is built against the row's real view model.
            this.DelayBind(() => SetBindings(view));
        }

        private void SetBindings(View view)
        {
            var set = this.CreateBindingSet<TrackerLoadMoreViewHolder, LoadMoreVehiclesViewModel>();

            var caseNumberButton = view.FindViewById<Button>(Resource.Id.caseNumberButton);
            set.Bind(caseNumberButton).For(c => c.Text).To(vm => vm.MainText);

            set.Apply();
        }
    }
}
