/*
 * Fleet profile locations tab, which only inflates its layout with MvvmCross bindings. There is no
 * code-behind logic; all behaviour comes from the layout's bindings.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Views;

namespace Belvabex.ToolboxTouch.Droid.App.Fragments
{
    public class FleetProfileLocationsFragment : MvvmCross.Platforms.Android.Views.Fragments.MvxFragment
    {
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            var view = this.BindingInflate(Resource.Layout.fragment_fleet_profile_locations, null);
            return view;
        }
    }
}
