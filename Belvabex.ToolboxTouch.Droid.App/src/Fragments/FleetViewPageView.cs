using System;

using Android.OS;
using Android.Views;
using Android.Widget;

using Belvabex.ToolboxTouch.App.Core.ViewModels;

using MvvmCross.Platforms.Android.Views.Fragments;

namespace Belvabex.ToolboxTouch.Droid.App.Fragments
{
	/// <summary>
	/// The profile tab: the fleet profile in nine tabs (general, locations, contacts, new tires,
	/// retreads, vehicle types, vehicles, activities, maintenance policies). Each tab's page is a
	/// child fragment bound to the same view model, shown in the tab content frame.
	/// </summary>
	public class FleetViewPageView : BaseFragment<FleetViewPageViewModel>
	{
		static readonly (string TitleKey, string Tab, Func<MvxFragment> Create)[] Tabs =
		{
			("FleetProfileGeneral", "GENERAL", () => new FleetProfileGeneralFragment()),
			("Locations", "DEPOTS", () => new FleetProfileLocationsFragment()),
			("Contacts", "CONTACTS", () => new FleetProfileContactsFragment()),
			("NewTires", "NEWTYRES", () => new FleetProfileNewTyresFragment()),
			("Retreads", "RETREADS", () => new FleetProfileRetreadsFragment()),
			("VehicleTypes", "LAYOUTS", () => new FleetProfileVehicleTypesFragment()),
			("Vehicles", "VEHICLES", () => new FleetProfileVehiclesFragment()),
			("Activities", "ACTIVITIES", () => new FleetProfileActivitiesFragment()),
			("MaintenancePolicies", "POLICIES", () => new FleetProfileMaintenancePolicyFragment()),
		};

		TabHost tabHost;

		public FleetViewPageView()
		{
		}

		public FleetViewPageView(FleetViewPageViewModel viewModel)
		{
			ViewModel = viewModel;
		}

		protected override int FragmentId => Resource.Layout.FleetViewPageView;

		public override void OnViewCreated(View view, Bundle savedInstanceState)
		{
			base.OnViewCreated(view, savedInstanceState);

			tabHost = view.FindViewById<TabHost>(Resource.Id.tabhost);
			tabHost.Setup();
			// Adding the first tab makes it current, which shows its page.
			tabHost.TabChanged += (sender, e) => ShowTab(tabHost.CurrentTab);
			foreach (var tab in Tabs)
			{
				var spec = tabHost.NewTabSpec(tab.TitleKey);
				spec.SetContent(Resource.Id.fragment_frame);
				spec.SetIndicator(new TextView(Context) { Text = ViewModel[tab.TitleKey] });
				tabHost.AddTab(spec);
			}
			// A tab the user switches to is loaded by the view model, which tells the toolbar which tab
			// is shown; the first tab is the one the view model selects as it loads.
			tabHost.TabChanged += (sender, e) =>
			{
				ViewModel.SelectedTabIndex = tabHost.CurrentTab;
				ViewModel.SelectedTab = Tabs[tabHost.CurrentTab].Tab;
			};
		}

		void ShowTab(int index)
		{
			if (index < 0 || index >= Tabs.Length)
				return;

			var fragment = Tabs[index].Create();
			fragment.ViewModel = ViewModel;
			ChildFragmentManager.BeginTransaction()
				.Replace(Resource.Id.fragment_frame, fragment, Tabs[index].TitleKey)
				.Commit();
		}
	}
}
