/*
 * Recycler adapter for yard check vehicle lists. It creates a custom click-aware holder for the
 * vehicle row layout and tints any arrow image with the active colour before the base class binds
 * each row.
 */
using System.Diagnostics.CodeAnalysis;
using Android.Content;
using Android.Graphics;
using Belvabex.Common.App.Core.Colors;
using Belvabex.ToolboxTouch.App.Core.ViewModels.YardCheck.Vehicles;
using Belvabex.ToolboxTouch.Domain.Model;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Converters;
using MvvmCross.DroidX.RecyclerView;
using AndroidX.RecyclerView.Widget;
using Android.Views;
using Android.Widget;

namespace Belvabex.ToolboxTouch.Droid.App.Adapters.YardCheck
{
    public class YardCheckVehicleRecyclerAdapter : MvxRecyclerAdapter
    {
        private readonly IToolboxColors toolboxColors;

        public YardCheckVehicleRecyclerAdapter(IMvxAndroidBindingContext bindingContext) : base(bindingContext)
        {
            toolboxColors = new ToolboxColors();
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var binding = new MvxAndroidBindingContext(parent.Context, this.BindingContext.LayoutInflaterHolder);
            var view = this.InflateViewForHolder(parent, viewType, binding);
            // The view type is compared with a layout resource id, so view types here are layout
            // ids.
            if (viewType == Resource.Layout.itemview_yarddetails_vehicle)
            {
                // The holder receives the adapter's ItemClick and ItemLongClick, so taps on
                // vehicle rows reach the same commands as the base adapter's rows.
                return new YardCheckVehicleViewholder(view, binding)
                {
                    Click = ItemClick,
                    LongClick = ItemLongClick
                };
            }
            // Every other view type is created by the base MvxRecyclerAdapter.
            return base.OnCreateViewHolder(parent, viewType);
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            // The null-conditional call skips layouts that have no arrowImageView. SrcIn keeps the
            // image's shape and fills it with the active colour.
            holder.ItemView.FindViewById<Android.Widget.ImageView>(Resource.Id.arrowImageView)?.SetColorFilter(Android.Graphics.Color.ParseColor(toolboxColors.Active), PorterDuff.Mode.SrcIn);
            base.OnBindViewHolder(holder, position);
        }
    }
}
