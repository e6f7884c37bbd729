/*
 * Binds each untracked inspection photo item in an MvvmCross recycler list to a row view. The
 * adapter inflates the row layout chosen by the view type, and gives it its own binding context.
 * The view holder finds the image and two text views, then waits until a data context arrives
 * before binding them. The rows then show the mounting position description, the condition, and
 * the photo path passed through PathToBitmapConverter.
 */
using Android.Graphics;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Belvabex.ToolboxTouch.App.Core.Models.UntrackedInspection;
using Belvabex.ToolboxTouch.Droid.App.Converters;
using Fragment = AndroidX.Fragment.App.Fragment;
using MvvmCross.Binding.BindingContext;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.DroidX.RecyclerView.ItemTemplates;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace Belvabex.ToolboxTouch.Droid.App.Adapters.UntrackedInspection
{
    public class UntrackedInspectionPhotoAdapter : MvxRecyclerAdapter
    {
        public UntrackedInspectionPhotoAdapter(IMvxAndroidBindingContext bindingContext)
            : base(bindingContext)
        {
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // Each row gets a fresh binding context that shares the adapter's layout inflater
            // holder, so a row's bindings are kept apart from other rows.
            var bindingContext = new MvxAndroidBindingContext(parent.Context, BindingContext.LayoutInflaterHolder);
            // viewType already holds a layout resource id, because the template selector returns
            // the photo row layout as the view type and passes it back unchanged.
            var itemBindingContext = InflateViewForHolder(parent, viewType, bindingContext);
            var vh = new InspectionPhotoViewHolder(itemBindingContext, bindingContext);
            return vh;
        }
    }

    internal class InspectionPhotoViewHolder : MvxRecyclerViewHolder
    {
        private readonly ImageView imageView;
        private readonly TextView mountingPosition;
        private readonly TextView damageCondition;

        public InspectionPhotoViewHolder(View itemView, IMvxAndroidBindingContext context)
            : base(itemView, context)
        {
            imageView = itemView.FindViewById<ImageView>(Resource.Id.inspection_photo_image);
            mountingPosition = itemView.FindViewById<TextView>(Resource.Id.mounting_position_text);
            damageCondition = itemView.FindViewById<TextView>(Resource.Id.condition_text);
            // SetBindings is deferred until the holder's data context is set.
            this.DelayBind(SetBindings);
        }

        void SetBindings()
        {
            var set = this.CreateBindingSet<InspectionPhotoViewHolder, UntrackedInspectionPhotoItem>();
            set.Bind(mountingPosition).For(control => control.Text).To(viewModel => viewModel.MountingPositionCodeDescription);
            set.Bind(damageCondition).For(control => control.Text).To(viewModel => viewModel.Condition);
            // The photo path reaches the image through the converter.
            set.Bind(imageView).For(p => p.BindBitmap()).To(t => t.PhotoPath).WithConversion<PathToBitmapConverter>();
            // None of the bindings above take effect until Apply runs.
            set.Apply();
        }
    }
}
