/*
 * Binds every row of an MvvmCross list to a single fixed layout, whatever the item's type.
 */
using Android.Content;
using Android.Views;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Views;
using static Belvabex.ToolboxTouch.Droid.App.Resource;

namespace Belvabex.ToolboxTouch.Droid.App.Adapters
{
    public class FleetSearchMapAdapter : MvxAdapter
    {
        public FleetSearchMapAdapter(Context context, IMvxAndroidBindingContext bindingContext) : base(context, bindingContext)
        {
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var rawItem = GetRawItem(position);
            // GetBindableView gets the raw item at this position and the layout, and can reuse
            // convertView instead of inflating a new row.
            var bindableView = GetBindableView(convertView, rawItem, parent, Layout.item_view_location);
            return bindableView;
        }
    }
}
