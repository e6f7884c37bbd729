/*
 * Two MvvmCross RecyclerView view holders bind list rows to SelectableSensorData items. The
 * selection holder fills a name text, an extra text and an image, and the header holder fills only
 * a header text and adds a bottom margin. Each constructor wraps its setup in DelayBind, so the
 * bindings are created later by MvvmCross rather than while the base constructor is still running.
 */
using Android.Views;
using Android.Widget;
using Belvabex.ToolboxTouch.App.Core.ViewModels.Selection.Models;
using Belvabex.ToolboxTouch.Droid.App.Converters;
using MvvmCross.Binding.BindingContext;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding;

namespace Belvabex.ToolboxTouch.Droid.App.Adapters
{
    internal class TirematicsSensorSelectionListViewHolder : MvxRecyclerViewHolder
    {
        public TirematicsSensorSelectionListViewHolder(View view, IMvxAndroidBindingContext context)
            : base(view, context)
        {
            // SetBindings runs inside DelayBind because the binding set needs the holder's binding
            // context, which MvvmCross wires up for the item after construction.
            this.DelayBind(() =>
            {
                this.SetBindings(view);
            });
        }

        private void SetBindings(View view)
        {
            MvxFluentBindingDescriptionSet<TirematicsSensorSelectionListViewHolder, SelectableSensorData> bindingset = this.CreateBindingSet<TirematicsSensorSelectionListViewHolder, SelectableSensorData>();

            // Each FindViewById looks up a child of the row view passed in, so the layout inflated
            // for this holder must contain these ids.
            bindingset.Bind(view.FindViewById<TextView>(Resource.Id.text_view_sensor_name)).For(c => c.Text).To(vm => vm.DisplayText);
            bindingset.Bind(view.FindViewById<TextView>(Resource.Id.text_view_vehicle_data)).For(c => c.Text).To(vm => vm.AdditionalText);
            // The converter turns the ImagePlaceholder value into an Android drawable resource id,
            // which BindDrawableId then shows in the image view.
            bindingset.Bind(view.FindViewById<ImageView>(Resource.Id.imageView)).For(s => s.BindDrawableId()).To(vm => vm.ImagePlaceholder).WithConversion<TirematicsImageToResourceIdConverter>();

            // Apply registers all the bindings described above; without it the row views would
            // stay empty.
            bindingset.Apply();
        }
    }

    internal class TirematicsSensorHeaderListViewHolder : MvxRecyclerViewHolder
    {
        public TirematicsSensorHeaderListViewHolder(View view, IMvxAndroidBindingContext context)
            : base(view, context)
        {
            this.DelayBind(() =>
            {
                this.SetBindings(view);
                // The margin is changed only when the row's layout parameters are
                // RecyclerView.LayoutParams; any other type, or null, skips the margin.
                if ((view.LayoutParameters as AndroidX.RecyclerView.Widget.RecyclerView.LayoutParams) is { } layoutParams)
                {
                    // The value 5 is passed through
                    // Helper.DimensionHelper.ConvertDevicePixelsToPixels, so the margin scales
                    // with screen density rather than being a fixed pixel count.
                    layoutParams.BottomMargin = Helper.DimensionHelper.ConvertDevicePixelsToPixels(5);
                    // Assigning the layout parameters back to the view applies the edited margin.
                    view.LayoutParameters = layoutParams;
                }
            });
        }

        private void SetBindings(View view)
        {
            MvxFluentBindingDescriptionSet<TirematicsSensorHeaderListViewHolder, SelectableSensorData> bindingset = this.CreateBindingSet<TirematicsSensorHeaderListViewHolder, SelectableSensorData>();

            bindingset.Bind(view.FindViewById<TextView>(Resource.Id.text_view_sensor_headerText)).For(c => c.Text).To(vm => vm.DisplayText);

            bindingset.Apply();
        }
    }
}
