/*
 * Hosts vehicle registration or editing. Its view model is typed as
 * BaseVehicleRegistrationPageViewModel, and the general details are wired by
 * VehicleRegistrationGeneralViewBinder. The toolbar's up arrow and the hardware back button both
 * run MovePreviousCommand. The done item runs MoveNextCommand, so every step of the flow is
 * decided by the view model.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;

using Belvabex.Common.App.Core.ViewModels;
using Belvabex.ToolboxTouch.Droid.App.Activities.Profile.VehicleDetails.Bindings;

using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

namespace Belvabex.ToolboxTouch.Droid.App.Activities
{
	/// <summary>
	/// Registers a new vehicle or edits one (both view models share this page): the general
	/// details bound by VehicleRegistrationGeneralViewBinder; the done item moves on and saves.
	/// </summary>
	[Activity(Label = "", Theme = "@style/Light", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize, ScreenOrientation = ScreenOrientation.Portrait)]
	public class VehicleRegistrationPageViewActivity : BaseActivity<BaseVehicleRegistrationPageViewModel>
	{
		/// <summary>
		/// The order matters here. The content view and the toolbar must exist before the binder
		/// runs, because the binder finds its views through this activity.
		/// </summary>
		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			SetContentView(Resource.Layout.VehicleDetailsPageView);

			SetSupportActionBar(FindViewById<Toolbar>(Resource.Id.toolbar));
			SupportActionBar.SetDisplayHomeAsUpEnabled(true);

			// The binder is created, run once and not kept. The bindings it makes are not stored
			// in any field here.
			new VehicleRegistrationGeneralViewBinder(this).Execute();
		}

		public override bool OnCreateOptionsMenu(IMenu menu)
		{
			MenuInflater.Inflate(Resource.Menu.menu_checkmark, menu);
			return base.OnCreateOptionsMenu(menu);
		}

		/// <summary>
		/// Home runs MovePreviousCommand rather than finishing the activity. action_doneEditVehicle
		/// runs MoveNextCommand.
		/// </summary>
		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			switch (item.ItemId)
			{
				case Android.Resource.Id.Home:
					ViewModel.MovePreviousCommand.Execute(null);
					break;
				case Resource.Id.action_doneEditVehicle:
					ViewModel.MoveNextCommand.Execute(null);
					break;
			}
			return base.OnOptionsItemSelected(item);
		}

		/// <summary>
		/// Back runs MovePreviousCommand and never calls base, so the activity closes only if the
		/// view model navigates away.
		/// </summary>
		public override void OnBackPressed()
		{
			ViewModel.MovePreviousCommand.Execute(null);
		}
	}
}
