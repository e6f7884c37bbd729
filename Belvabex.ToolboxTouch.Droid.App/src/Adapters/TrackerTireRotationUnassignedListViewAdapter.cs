/*
 * Binds the rows of an Android list to tire rotation models. Each row shows the demounted tire's
 * display name and the model's last label. The adapter adds no styling of its own.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using Belvabex.ToolboxTouch.Domain.Model;
using Belvabex.ToolboxTouch.Droid.App.Adapters.Base;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace Belvabex.ToolboxTouch.Droid.App.Adapters
{
    public class TrackerTireRotationUnassignedListViewAdapter : BaseMvxAdapter<TrackerTireRotationModel>
    {
        public TrackerTireRotationUnassignedListViewAdapter(Context context, IMvxAndroidBindingContext bindingContext) : base(context, bindingContext)
        {
        }

        /// <summary>
        /// Both text views are found by id inside the given row view, so the row layout needs to
        /// contain both ids.
        /// </summary>
        public override void SetupBindings(MvxFluentBindingDescriptionSet<IMvxBindingContextOwner, TrackerTireRotationModel> bindingSet, View view)
        {
            var tireLabel = view.FindViewById<TextView>(Resource.Id.historyItemTireText);
            bindingSet.Bind(tireLabel).For(c => c.Text).To(vm => vm.DemountedTireDisplayName);

            var lastPositionText = view.FindViewById<TextView>(Resource.Id.historyItemDescription);
            bindingSet.Bind(lastPositionText).For(c => c.Text).To(vm => vm.LastLabel);
        }

        /// <summary>
        /// Left empty, so rows keep whatever look their layout defines.
        /// </summary>
        public override void StyleView(View view)
        {

        }
    }
}
