/*
 * Binds the tracker home tab's three buttons: inspect, tire database and register tires. Each
 * button takes its label, visibility and command from TrackerHomeViewModel. Which buttons show is
 * decided entirely by the view model's Is…Visible flags.
 */
using Android.OS;
using Android.Views;
using Android.Widget;

using Belvabex.ToolboxTouch.App.Core.ViewModels;
using Belvabex.ToolboxTouch.Droid.App.Converters;

using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding;

namespace Belvabex.ToolboxTouch.Droid.App.Fragments.Tracker
{
	/// <summary>
	/// The tracker tab: buttons to inspect vehicles, open the tire database and register tires,
	/// each shown only when the user's role allows it.
	/// </summary>
	public class TrackerHomeFragment : BaseFragment<TrackerHomeViewModel>
	{
		/// <summary>
		/// Android uses this parameterless constructor when it recreates the fragment.
		/// </summary>
		public TrackerHomeFragment()
		{
		}

		/// <summary>
		/// Sets the view model directly when the fragment is built in code.
		/// </summary>
		public TrackerHomeFragment(TrackerHomeViewModel viewModel)
		{
			ViewModel = viewModel;
		}

		protected override int FragmentId => Resource.Layout.TrackerHomePageView;

		public override void OnViewCreated(View view, Bundle savedInstanceState)
		{
			base.OnViewCreated(view, savedInstanceState);

			// The buttons are looked up once and reused, because each one gets three bindings.
			var inspect = view.FindViewById<Button>(Resource.Id.tracker_home_inspect);
			var tireDatabase = view.FindViewById<Button>(Resource.Id.tracker_home_tire_database);
			var registerTires = view.FindViewById<Button>(Resource.Id.tracker_home_register_tires);

			var set = this.CreateBindingSet<TrackerHomeFragment, TrackerHomeViewModel>();
			set.Bind(inspect).For(v => v.Text).To(vm => vm.InspectButtonText);
			// Each button's visibility follows its own flag through BoolToVisibilityConverter, so
			// the three can be shown or hidden independently.
			set.Bind(inspect).For(v => v.Visibility).To(vm => vm.IsInspectionVisible).WithConversion<BoolToVisibilityConverter>();
			set.Bind(inspect).For(v => v.BindClick()).To(vm => vm.InspectCommand);
			set.Bind(tireDatabase).For(v => v.Text).To(vm => vm.TireInventoryButtonText);
			set.Bind(tireDatabase).For(v => v.Visibility).To(vm => vm.IsTireDatabaseVisible).WithConversion<BoolToVisibilityConverter>();
			set.Bind(tireDatabase).For(v => v.BindClick()).To(vm => vm.TireDatabaseCommand);
			set.Bind(registerTires).For(v => v.Text).To(vm => vm.RegisterTiresButtonText);
			set.Bind(registerTires).For(v => v.Visibility).To(vm => vm.IsRegisterTireVisible).WithConversion<BoolToVisibilityConverter>();
			set.Bind(registerTires).For(v => v.BindClick()).To(vm => vm.RegisterTireCommand);
			// The nine bindings only take effect once Apply runs.
			set.Apply();
		}
	}
}
