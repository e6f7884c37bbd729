/*
 * A portrait screen that shows one fleet's name and a single favourite action whose text, command
 * and visibility all come from the view model. A cancel button and the hardware back key both run
 * GoBackCommand. The binding set is built after SetContentView, since every FindViewById needs the
 * inflated layout.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Widget;

using Belvabex.ToolboxTouch.App.Core.ViewModels.Fleets;

using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding;

namespace Belvabex.ToolboxTouch.Droid.App.Activities.Fleets
{
	/// <summary>
	/// The actions for one fleet of the list: add it to or remove it from the favourites.
	/// </summary>
	[Activity(Label = "", Theme = "@style/Light", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize, ScreenOrientation = ScreenOrientation.Portrait)]
	public class ManageFleetActivity : BaseActivity<ManageFleetViewModel>
	{
		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			SetContentView(Resource.Layout.ManageFleetView);

			var set = this.CreateBindingSet<ManageFleetActivity, ManageFleetViewModel>();
			set.Bind(FindViewById<TextView>(Resource.Id.display_name)).For(v => v.Text).To(vm => vm.FleetDisplayName);
			set.Bind(FindViewById<TextView>(Resource.Id.favourite_action_text)).For(v => v.Text).To(vm => vm.FavouriteActionText);
			// One layout view is used for two bindings: the click runs FavouriteCommand, and
			// CanFavouriteItem shows or hides the whole row, so a hidden row cannot be tapped.
			set.Bind(FindViewById<LinearLayout>(Resource.Id.favourite_layout)).For(v => v.BindClick()).To(vm => vm.FavouriteCommand);
			set.Bind(FindViewById<LinearLayout>(Resource.Id.favourite_layout)).For(v => v.BindVisible()).To(vm => vm.CanFavouriteItem);
			set.Bind(FindViewById<Button>(Resource.Id.manage_fleet_cancel)).For(v => v.Text).To(vm => vm.CancelButtonText);
			set.Bind(FindViewById<Button>(Resource.Id.manage_fleet_cancel)).For(v => v.BindClick()).To(vm => vm.GoBackCommand);
			set.Apply();
		}

		public override void OnBackPressed()
		{
			// Back goes through the view model's command rather than the default finish, so any
			// leaving logic there also runs for the back key; CanExecute is not checked first.
			ViewModel.GoBackCommand.Execute(null);
		}
	}
}
