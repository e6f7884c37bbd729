/*
 * An adapter maps each TrackerTireRotationModel onto a list row showing its mounting position, the
 * mounted tire's name and a last label. The label text and its visibility are bound separately, so
 * the row can hide the label when ShowLastLabel is false. No extra styling is applied to the
 * views.
 */
using Android.Views;
using Android.Widget;
using Belvabex.ToolboxTouch.Domain.Model;
using Belvabex.ToolboxTouch.Droid.App.Adapters.Base;
using Belvabex.ToolboxTouch.Droid.App.Converters;
using MvvmCross.Binding;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Converters;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using Context = Android.Content.Context;

using Belvabex.ToolboxTouch.App.Core.Converters;

namespace Belvabex.ToolboxTouch.Droid.App.Adapters
{
    public class TrackerTireRotationMountingPositionListViewAdapter : BaseMvxAdapter<TrackerTireRotationModel>
    {

        public TrackerTireRotationMountingPositionListViewAdapter(Context context, IMvxAndroidBindingContext bindingContext) : base(context, bindingContext)
        {
        }

        public override void SetupBindings(MvxFluentBindingDescriptionSet<IMvxBindingContextOwner, TrackerTireRotationModel> bindingSet, View? view)
        {
            var positionView = view.FindViewById<TextView>(Resource.Id.text_view_tracker_tire_rotation_position);
            bindingSet.Bind(positionView).For(c => c.Text).To(vm => vm.MountingPositionDescription);

            var tireNameView = view.FindViewById<TextView>(Resource.Id.text_view_tracker_tire_rotation_tire_name);
            // EmptyValueConverter is applied only to the tire name, so it alone is shaped by that
            // converter before display.
            bindingSet.Bind(tireNameView).For(c => c.Text).To(vm => vm.MountedTireDisplayName).WithConversion<EmptyValueConverter>();

            var purchaseTextView = view.FindViewById<TextView>(Resource.Id.text_view_tracker_tire_rotation_purchase);
            // The same text view takes two bindings, one for its text and one for its visibility.
            bindingSet.Bind(purchaseTextView).For(c => c.Text).To(vm => vm.LastLabel);

            // The fully qualified name picks the Droid converter, so it does not depend on what
            // the imported Core converters namespace also declares.
            bindingSet.Bind(purchaseTextView).For(c => c.Visibility).To(vm => vm.ShowLastLabel).WithConversion<Belvabex.ToolboxTouch.Droid.App.Converters.BoolToVisibilityConverter>();
        }

        /// <summary>
        /// Left empty: rows keep the look defined in their layout.
        /// </summary>
        public override void StyleView(View? view) { }
    }
}
