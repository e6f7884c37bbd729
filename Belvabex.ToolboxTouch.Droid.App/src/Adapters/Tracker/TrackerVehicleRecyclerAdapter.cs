/*
 * Creates and binds RecyclerView rows for tracker vehicles, a load-more item and a list footer,
 * choosing the view holder by the layout resource id that arrives as the view type.
 */
using Android.Views;
using Belvabex.ToolboxTouch.App.Core.ViewModels.Tracker.Inspection;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using System;

namespace Belvabex.ToolboxTouch.Droid.App.Adapters.Tracker
{
    public class TrackerVehicleRecyclerAdapter : MvxRecyclerAdapter
    {
        #region Constructors

        public TrackerVehicleRecyclerAdapter(IMvxAndroidBindingContext bindingContext) : base(bindingContext)
        {
        }

        #endregion

        #region Public methods

        public override AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // Each new holder gets its own binding context built from the parent's context,
            // sharing the adapter's layout inflater holder.
            var bindingContext = new MvxAndroidBindingContext(parent.Context, BindingContext.LayoutInflaterHolder);
            var view = InflateViewForHolder(parent, viewType, bindingContext);
            // Any view type other than these three layouts throws.
            switch (viewType)
            {
                case Resource.Layout.TrackerVehicleLayout:
                    return new TrackerVehicleViewHolder(view: view, context: bindingContext);
                case Resource.Layout.ListFooter:
                    // The footer uses the base adapter's holder creation rather than the view
                    // inflated above.
                    return base.OnCreateViewHolder(parent, viewType);
                case Resource.Layout.TrackerLoadMoreItem:
                    return new TrackerLoadMoreViewHolder(view: view, context: bindingContext);
                default:
                    throw new NotImplementedException();
            }
        }

        public override void OnBindViewHolder(AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder holder, int position)
        {
            // The base binding runs first; the vehicle layout is attached afterwards.
            base.OnBindViewHolder(holder, position);

            var trackerVehicleViewModel = GetItem(position) as TrackerVehicleViewModel;
            var trackerVehicleViewHolder = holder as TrackerVehicleViewHolder;
            // Footer and load-more holders fail the cast, so this call is skipped for them.
            trackerVehicleViewHolder?.SetVehicleLayout(trackerVehicleViewModel?.VehicleLayoutViewModel);
        }
        #endregion
    }
}
