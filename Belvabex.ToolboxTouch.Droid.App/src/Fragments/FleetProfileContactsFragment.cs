/*
 * Fleet profile contacts tab. After inflating its layout, it subscribes to the view model's
 * contacts-loaded event. On that event it builds a ListView adapter from the contacts. Tapping an
 * item navigates to the contact at that position.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using Belvabex.ToolboxTouch.App.Core.ViewModels;
using Belvabex.ToolboxTouch.Droid.App.Activities.Adapters;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Views;
using System;

namespace Belvabex.ToolboxTouch.Droid.App.Fragments
{
    public class FleetProfileContactsFragment : MvvmCross.Platforms.Android.Views.Fragments.MvxFragment
    {
        private ListView listView;
        FleetViewPageViewModel vm;
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            var view = this.BindingInflate(Resource.Layout.fragment_fleet_profile_contacts, null);
            // ignore view if null
            if (view != null)
            {
                // Throws InvalidCastException if the bound view model is not a
                // FleetViewPageViewModel. The handler is added each time a view is created.
                vm = (FleetViewPageViewModel)ViewModel;
                vm.onContactsLoaded += ViewModel_onContactsLoaded;
                listView = view.FindViewById<ListView>(Resource.Id.fleetProfileContactListView);
            }
            return view;
        }

        /// <summary>
        /// Depends on OnCreateView having set vm and listView. Does nothing while Contacts is null.
        /// </summary>
        public void InitiateListView()
        {
            if (vm.Contacts != null)
            {
                FleetContactsViewAdapter adapter = new FleetContactsViewAdapter(vm.Contacts);
                listView.Adapter = adapter;
                listView.ItemClick -= ListView_ItemClick;  // Ensure handler is added only once
                listView.ItemClick += ListView_ItemClick;
            }
        }

        private void ListView_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // The click position indexes vm.Contacts directly, so the list must match the one the
            // adapter was built from.
            vm.NavigateToFleetContact(vm.Contacts[e.Position]);
        }

        private void ViewModel_onContactsLoaded(object sender, EventArgs e)
        {
            InitiateListView();
        }
    }
}
