/*
 * Tab fragment that inflates the fleet profile activities layout with MvvmCross bindings.
 */
using Android.OS;
using Android.Views;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace Belvabex.ToolboxTouch.Droid.App.Fragments
{
	public class FleetProfileActivitiesFragment : MvvmCross.Platforms.Android.Views.Fragments.MvxFragment
	{
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The base view is discarded and replaced by the bound inflation below.
            base.OnCreateView(inflater, container, savedInstanceState);

            var view = this.BindingInflate(Resource.Layout.fragment_fleet_profile_activities, null);
            return view;
        }
    }
}
