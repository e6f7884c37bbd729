/*
 * Builds RecyclerView holders for a list that mixes scanned-sensor rows and header rows, choosing
 * the holder class from the view type, which is the row's layout resource id.
 */
using System;

using Android.Content;
using Android.Views;

using MvvmCross.DroidX.RecyclerView;

using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace Belvabex.ToolboxTouch.Droid.App.Adapters
{
    public class TirematicsSensorSelectionListAdapter : MvxRecyclerAdapter
    {
        public TirematicsSensorSelectionListAdapter(IMvxAndroidBindingContext bindingContext) : base(bindingContext)
        {
        }

        public override AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // Each holder gets its own binding context on the parent's context, sharing the
            // adapter's inflater, so its bindings stay apart from other rows.
            var bindingContext = new MvxAndroidBindingContext(parent.Context, BindingContext.LayoutInflaterHolder);
            var view = InflateViewForHolder(parent, viewType, bindingContext);

            if (viewType == Resource.Layout.sensor_selection_scanner_list_item)
                return new TirematicsSensorSelectionListViewHolder(view, bindingContext);

            if (viewType == Resource.Layout.settings_sensorscan_header_listitem)
                return new TirematicsSensorHeaderListViewHolder(view, bindingContext);

            // Any other layout id throws, so a new row layout needs a matching branch here.
            throw new NotImplementedException();
        }
    }
}
