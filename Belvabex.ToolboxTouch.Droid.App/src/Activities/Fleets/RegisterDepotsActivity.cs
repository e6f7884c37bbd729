/*
 * An edit screen for a depot. Five text fields bind straight to properties of the view model's
 * Depot object. The toolbar carries the title, a home arrow and a save item from save_menu. Home
 * closes the screen. Save runs SaveDepotsCommand and leaves any closing to the view model. The
 * toolbar is set as the action bar before SupportActionBar is used, because it is null until then.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;

using Belvabex.ToolboxTouch.App.Core.ViewModels;

using MvvmCross.Binding.BindingContext;

using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

namespace Belvabex.ToolboxTouch.Droid.App.Activities.Fleets
{
	/// <summary>
	/// Adds or edits a depot (location) of the fleet: name, alias, address; the save item stores it.
	/// </summary>
	[Activity(Label = "", Theme = "@style/Light", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize, ScreenOrientation = ScreenOrientation.Portrait)]
	public class RegisterDepotsActivity : BaseActivity<RegisterDepotsPageViewModel>
	{
		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			SetContentView(Resource.Layout.RegisterDepotsView);

			SetSupportActionBar(FindViewById<Toolbar>(Resource.Id.toolbar));
			SupportActionBar.SetDisplayHomeAsUpEnabled(true);

			var set = this.CreateBindingSet<RegisterDepotsActivity, RegisterDepotsPageViewModel>();
			set.Bind(FindViewById<TextView>(Resource.Id.toolbar_title)).For(v => v.Text).To(vm => vm.Title);
			// Each field binds a nested path under Depot, so the view model needs a non-null Depot
			// by the time Apply runs; edits are written into that object's properties.
			set.Bind(FindViewById<EditText>(Resource.Id.depot_name)).For(v => v.Text).To(vm => vm.Depot.Name);
			set.Bind(FindViewById<EditText>(Resource.Id.depot_alias_name)).For(v => v.Text).To(vm => vm.Depot.AliasName);
			set.Bind(FindViewById<EditText>(Resource.Id.depot_address_line1)).For(v => v.Text).To(vm => vm.Depot.AddressLine1);
			set.Bind(FindViewById<EditText>(Resource.Id.depot_address_line2)).For(v => v.Text).To(vm => vm.Depot.AddressLine2);
			set.Bind(FindViewById<EditText>(Resource.Id.depot_postal_code)).For(v => v.Text).To(vm => vm.Depot.PostalCode);
			set.Apply();
		}

		public override bool OnCreateOptionsMenu(IMenu menu)
		{
			MenuInflater.Inflate(Resource.Menu.save_menu, menu);
			return base.OnCreateOptionsMenu(menu);
		}

		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			switch (item.ItemId)
			{
				case Android.Resource.Id.Home:
					// Finish closes the screen straight away; this does not call
					// SaveDepotsCommand, so unsaved edits are dropped.
					Finish();
					break;
				case Resource.Id.actionSave:
					// Save does not finish the activity here, so the screen stays open unless the
					// view model navigates away.
					ViewModel.SaveDepotsCommand.Execute(null);
					break;
			}
			// The base result is returned even after one of the cases above has handled the item.
			return base.OnOptionsItemSelected(item);
		}
	}
}
