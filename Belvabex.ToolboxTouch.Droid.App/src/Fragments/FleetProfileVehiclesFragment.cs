/*
 * Fleet profile vehicles tab. It inflates its layout and then gives the vehicles MvxListView a
 * VehiclesListViewAdapter that shares the fragment's binding context.
 */
using Android.OS;
using Android.Views;
using Belvabex.ToolboxTouch.Droid.App.Adapters;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Views;

namespace Belvabex.ToolboxTouch.Droid.App.Fragments
{
    public class FleetProfileVehiclesFragment : MvvmCross.Platforms.Android.Views.Fragments.MvxFragment
    {
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            var view = this.BindingInflate(Resource.Layout.fragment_fleet_profile_vehicles, null);
            return view;
        }
        /// <summary>
        /// The adapter is attached once the view exists. If vehiclesListView is missing from the
        /// layout, the lookup returns null and setting Adapter fails.
        /// </summary>
        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            var listView = view.FindViewById<MvxListView>(Resource.Id.vehiclesListView);
            // The binding context is cast to IMvxAndroidBindingContext, which the adapter
            // constructor takes.
            listView.Adapter = new VehiclesListViewAdapter(Context, (IMvxAndroidBindingContext)BindingContext);
        }
    }
}
