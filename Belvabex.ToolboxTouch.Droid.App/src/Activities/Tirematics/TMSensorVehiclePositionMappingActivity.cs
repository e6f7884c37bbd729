/*
 * Binds the sensor-to-wheel-position mapping screen. The vehicle layout is shown or hidden by
 * ShowVehicleLayout. The download button fetches the latest sensor readings, with a progress bar
 * tied to the download flag, and the inspect button starts the vehicle inspection. The toolbar's
 * up arrow closes the activity directly, while the more item runs a view-model command.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;

using Belvabex.ToolboxTouch.App.Core.ViewModels;
using Belvabex.ToolboxTouch.Droid.App.Converters;

using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding;

using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

namespace Belvabex.ToolboxTouch.Droid.App.Activities.Tirematics
{
	/// <summary>
	/// Maps Tirematics sensors to the wheel positions of a vehicle: the vehicle layout, the
	/// sensor list, the latest readings download and the inspection started from here.
	/// </summary>
	[Activity(Label = "", Theme = "@style/Light", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
	public class TMSensorVehiclePositionMappingActivity : BaseActivity<TMSensorVehiclePositionMappingViewModel>
	{
		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			SetContentView(Resource.Layout.TMSensorVehiclePositionMappingPageView);

			// The toolbar becomes the support action bar before SupportActionBar is used. Before
			// that call, SupportActionBar has no toolbar and the next line would fail.
			SetSupportActionBar(FindViewById<Toolbar>(Resource.Id.toolbar));
			SupportActionBar.SetDisplayHomeAsUpEnabled(true);

			var set = this.CreateBindingSet<TMSensorVehiclePositionMappingActivity, TMSensorVehiclePositionMappingViewModel>();
			set.Bind(FindViewById<TextView>(Resource.Id.toolbar_title)).For(v => v.Text).To(vm => vm.Title);
			set.Bind(FindViewById<TextView>(Resource.Id.tm_vehicle_layout_label)).For(v => v.Text).To(vm => vm.VehicleLayoutLabel);
			// BoolToVisibilityConverter turns ShowVehicleLayout into the layout view's visibility.
			set.Bind(FindViewById<View>(Resource.Id.tm_vehicle_layout)).For(v => v.Visibility).To(vm => vm.ShowVehicleLayout).WithConversion<BoolToVisibilityConverter>();
			set.Bind(FindViewById<TextView>(Resource.Id.tm_sensor_list_title)).For(v => v.Text).To(vm => vm.SensorListTitle);
			set.Bind(FindViewById<Button>(Resource.Id.tm_download_readings)).For(v => v.BindClick()).To(vm => vm.DownloadLastSensorReadingCommand);
			// The progress bar's visibility follows IsDownloadLastSensorReadingInProgress through
			// the same converter. The download button itself stays clickable during a download.
			set.Bind(FindViewById<ProgressBar>(Resource.Id.tm_download_progress)).For(v => v.Visibility).To(vm => vm.IsDownloadLastSensorReadingInProgress).WithConversion<BoolToVisibilityConverter>();
			set.Bind(FindViewById<Button>(Resource.Id.InspectButton)).For(v => v.BindClick()).To(vm => vm.InspectVehicleCommand);
			set.Apply();
		}

		/// <summary>
		/// Inflates menu_popup_default, which must contain action_more for OnOptionsItemSelected to
		/// react to it.
		/// </summary>
		public override bool OnCreateOptionsMenu(IMenu menu)
		{
			MenuInflater.Inflate(Resource.Menu.menu_popup_default, menu);
			return base.OnCreateOptionsMenu(menu);
		}

		/// <summary>
		/// Up (Android.Resource.Id.Home) finishes the activity without asking the view model.
		/// action_more runs MoreOptionsCommand.
		/// </summary>
		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			switch (item.ItemId)
			{
				case Android.Resource.Id.Home:
					Finish();
					break;
				case Resource.Id.action_more:
					ViewModel.MoreOptionsCommand.Execute(null);
					break;
			}
			// The base result is returned after the command runs, so any other item id is handled
			// only by the base class.
			return base.OnOptionsItemSelected(item);
		}
	}
}
