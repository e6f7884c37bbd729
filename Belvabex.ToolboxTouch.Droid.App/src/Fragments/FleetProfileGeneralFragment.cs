/*
 * Fleet profile general tab. It inflates its layout with bindings and adds the menu_fleet_profile
 * items to the options menu.
 */
using Android.OS;
using Android.Views;
using Belvabex.ToolboxTouch.Droid.App.Adapters;
using Belvabex.ToolboxTouch.Droid.App.Converters;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace Belvabex.ToolboxTouch.Droid.App.Fragments
{
    public class FleetProfileGeneralFragment : MvvmCross.Platforms.Android.Views.Fragments.MvxFragment
    {
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            var view = this.BindingInflate(Resource.Layout.fragment_fleet_profile_general, null);
            return view;
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            // The menu is inflated before the base call, so these items come first.
            inflater.Inflate(Resource.Menu.menu_fleet_profile, menu);
            base.OnCreateOptionsMenu(menu, inflater);
        }
    }
}
