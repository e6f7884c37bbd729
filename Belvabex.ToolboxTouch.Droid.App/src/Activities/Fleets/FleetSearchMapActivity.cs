/*
 * Runs the fleet map search screen: it loads the page layout, gives the locations list an adapter,
 * and binds the title, items and taps to FleetSearchMapViewModel.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Widget;

using Belvabex.ToolboxTouch.App.Core.ViewModels.Fleets.Search;
using Belvabex.ToolboxTouch.Droid.App.Adapters;

using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Views;

namespace Belvabex.ToolboxTouch.Droid.App.Activities.Fleets
{
	/// <summary>
	/// The fleet search on a map: the depots with coordinates, nearest first, each in the location
	/// row layout; tapping one picks it and closes the map.
	/// </summary>
	[Activity(Label = "", Theme = "@style/Light", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
	public class FleetSearchMapActivity : BaseActivity<FleetSearchMapViewModel>
	{
		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			SetContentView(Resource.Layout.FleetMapSearchPage);

			var list = FindViewById<MvxListView>(Resource.Id.locations_list);
			// The adapter gets the activity's binding context, so each row it inflates is bound
			// inside the same context as the page.
			list.Adapter = new FleetSearchMapAdapter(this, (IMvxAndroidBindingContext)BindingContext);

			var set = this.CreateBindingSet<FleetSearchMapActivity, FleetSearchMapViewModel>();
			set.Bind(FindViewById<TextView>(Resource.Id.toolbar_title)).For(v => v.Text).To(vm => vm.Title);
			set.Bind(list).For(v => v.ItemsSource).To(vm => vm.Locations);
			set.Bind(list).For(v => v.ItemClick).To(vm => vm.SelectLocationCommand);
			// Nothing is bound until Apply runs, so every binding has to be added to the set
			// before this call.
			set.Apply();
		}

		public override void OnBackPressed()
		{
			// Back runs GoBackCommand and never calls the base handler, so the view model alone
			// decides how the screen closes.
			ViewModel.GoBackCommand.Execute(null);
		}
	}
}
