/*
 * Builds each vehicle list row from the vehicles_listitem layout and sets the row's last-inspected
 * caption from the resource loader on every call.
 */
using Android.Content;
using Android.Views;
using Android.Widget;

using MvvmCross;
using MvvmCross.Platforms.Android;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Views;

using Belvabex.ToolboxTouch.Domain.Interfaces.Services;

namespace Belvabex.ToolboxTouch.Droid.App.Adapters
{
    public class VehiclesListViewAdapter : MvxAdapter
    {
        public VehiclesListViewAdapter(Context context, IMvxAndroidBindingContext bindingContext) : base(context, bindingContext)
        {
        }

        /// <summary>
        /// GetBindableView reuses convertView when Android passes one in, so the caption is
        /// reassigned each time a row is shown, not only when the row is first inflated.
        /// </summary>
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // get the collection item at this position
            var item = GetRawItem(position);

            // create the layout used for each cell
            var view = GetBindableView(convertView, item, parent, Resource.Layout.vehicles_listitem);

            var lastInspectedTextView = view.FindViewById<TextView>(Resource.Id.vehicles_listitem_lastinspected_text);

            // The loader is resolved from the IoC container on each call rather than being passed
            // in through the constructor.
            var resourceLoader = Mvx.IoCProvider.Resolve<IResourceLoader>();

            lastInspectedTextView.Text = resourceLoader.GetString("LastInspected");

            return view;
        }
    }
}
