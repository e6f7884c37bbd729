/*
 * Supplies a RecyclerView adapter for photo report rows, where each row binds its image to a photo
 * path shown as a bitmap and its text to a condition value. OnCreateViewHolder inflates the row
 * layout for the view type with a new binding context and wraps the view in the holder. The holder
 * finds its two views once and defers its bindings until later.
 */
using System.Linq.Expressions;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Belvabex.ToolboxTouch.App.Core.Models.ScrappedInspection;
using Belvabex.ToolboxTouch.Droid.App.Converters;
using MvvmCross.Binding.BindingContext;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace Belvabex.ToolboxTouch.Droid.App.Adapters.ScrappedInspection
{
    public class ScrappedInspectionPhotoReportAdapter : MvxRecyclerAdapter
    {
        public ScrappedInspectionPhotoReportAdapter(IMvxAndroidBindingContext bindingContext) : base(bindingContext) { }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // Each row gets its own context, built from the parent's Android context and the
            // adapter's inflater holder, so it can bind to its own item.
            var context = new MvxAndroidBindingContext(parent.Context, BindingContext.LayoutInflaterHolder);
            var engineeringReportUnscrappedItem = InflateViewForHolder(parent, viewType, context);
            return new ScrappedInspectionPhotoViewHolder(engineeringReportUnscrappedItem, context);
        }
    }

    internal class ScrappedInspectionPhotoViewHolder : MvxRecyclerViewHolder
    {
        private readonly ImageView imageView;
        private readonly TextView removalCause;

        public ScrappedInspectionPhotoViewHolder(View itemView, IMvxAndroidBindingContext context) : base(itemView, context)
        {
            imageView = itemView.FindViewById<ImageView>(Resource.Id.scrappedInspectionReportImage);
            removalCause = itemView.FindViewById<TextView>(Resource.Id.scrappedInspectionReportRemovalCause);
            // DelayBind holds off SetBindings instead of running it during construction.
            this.DelayBind(SetBindings);
        }

        private void SetBindings()
        {
            var set = this.CreateBindingSet<ScrappedInspectionPhotoViewHolder, ScrappedInspectionPhotoReportItem>();
            // PathToBitmapConverter turns the stored path into the bitmap that BindBitmap shows.
            set.Bind(imageView).For(control => control.BindBitmap()).To(vm => vm.PhotoPath).WithConversion<PathToBitmapConverter>();
            set.Bind(removalCause).For(control => control.Text).To(vm => vm.Condition);
            // None of the bindings in the set take effect until Apply runs.
            set.Apply();
        }
    }
}
