/*
 * Binds one scrapped-tire record to its view model. The RFID submit and clear buttons, the casing,
 * retread and damage selectors, and the photo tap each run a command. The toolbar menu routes save
 * and delete to commands. Every action goes through the view model, so the activity keeps no state
 * of its own.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;

using Belvabex.ToolboxTouch.App.Core.ViewModels;

using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding;

using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

namespace Belvabex.ToolboxTouch.Droid.App.Activities.ScrappedInspection
{
	/// <summary>
	/// One scrapped tire: its RFID, casing, retread, damage and photos; save stores it, delete
	/// removes it.
	/// </summary>
	[Activity(Label = "", Theme = "@style/Light", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
	public class ScrappedInspectionDetailsPageActivity : BaseActivity<ScrappedInspectionDetailsPageViewModel>
	{
		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			SetContentView(Resource.Layout.ScrappedInspectionDetailsPageView);

			// The toolbar must become the support action bar before the options menu is built.
			// Otherwise the save menu has nowhere to appear.
			SetSupportActionBar(FindViewById<Toolbar>(Resource.Id.toolbar));

			var set = this.CreateBindingSet<ScrappedInspectionDetailsPageActivity, ScrappedInspectionDetailsPageViewModel>();
			set.Bind(FindViewById<TextView>(Resource.Id.toolbar_title)).For(v => v.Text).To(vm => vm.Title);
			// The RFID submit and clear buttons only have their clicks bound. Their labels stay as
			// the layout sets them.
			set.Bind(FindViewById<Button>(Resource.Id.scrapped_rfid_submit)).For(v => v.BindClick()).To(vm => vm.RFIDSubmitCommand);
			set.Bind(FindViewById<Button>(Resource.Id.scrapped_rfid_clear)).For(v => v.BindClick()).To(vm => vm.RFIDClearCommand);
			// Each selector field is bound twice. Its text shows the current choice, and a tap
			// opens the matching picker command.
			set.Bind(FindViewById<TextView>(Resource.Id.scrapped_casing)).For(v => v.Text).To(vm => vm.SelectedCasingProductName);
			set.Bind(FindViewById<TextView>(Resource.Id.scrapped_casing)).For(v => v.BindClick()).To(vm => vm.SelectCasingCommand);
			set.Bind(FindViewById<TextView>(Resource.Id.scrapped_retread)).For(v => v.Text).To(vm => vm.SelectedRetreadProductName);
			set.Bind(FindViewById<TextView>(Resource.Id.scrapped_retread)).For(v => v.BindClick()).To(vm => vm.SelectRetreadCommand);
			set.Bind(FindViewById<TextView>(Resource.Id.scrapped_damage)).For(v => v.Text).To(vm => vm.SelectedDamageName);
			set.Bind(FindViewById<TextView>(Resource.Id.scrapped_damage)).For(v => v.BindClick()).To(vm => vm.ShowConditionsCommand);
			// Tapping the photo thumbnail opens the photo page for this tire.
			set.Bind(FindViewById<ImageView>(Resource.Id.scrapped_photo)).For(v => v.BindClick()).To(vm => vm.NavigateToScrappedInspectionPhotoPageCommand);
			set.Apply();
		}

		/// <summary>
		/// Inflates save_menu into the toolbar. The ids handled in OnOptionsItemSelected must be
		/// present in that menu resource.
		/// </summary>
		public override bool OnCreateOptionsMenu(IMenu menu)
		{
			MenuInflater.Inflate(Resource.Menu.save_menu, menu);
			return base.OnCreateOptionsMenu(menu);
		}

		/// <summary>
		/// Save runs SaveExistingScrappedInspectionCommand and delete runs
		/// DeleteScrappedInspectionCommand. Any other item id falls through with no command run.
		/// </summary>
		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			switch (item.ItemId)
			{
				case Resource.Id.actionSave:
					ViewModel.SaveExistingScrappedInspectionCommand.Execute(null);
					break;
				case Resource.Id.delete:
					ViewModel.DeleteScrappedInspectionCommand.Execute(null);
					break;
			}
			// The base result is returned even after a command has run, so Android still handles
			// the item as usual.
			return base.OnOptionsItemSelected(item);
		}
	}
}
