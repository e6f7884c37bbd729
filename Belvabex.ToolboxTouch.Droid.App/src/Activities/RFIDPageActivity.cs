/*
 * Shows the tyre id from the view model and lists FleetNewTires in an MvxListView, each item drawn
 * with the listitemString layout. A submit button runs SubmitCommand.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Widget;

using Belvabex.ToolboxTouch.App.Core.ViewModels;

using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Binding.Views;

namespace Belvabex.ToolboxTouch.Droid.App.Activities
{
	/// <summary>
	/// Shows the tire id read from an RFID tag and the fleet's new tires that match it; submit
	/// takes the chosen one.
	/// </summary>
	[Activity(Label = "", Theme = "@style/Light", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize, ScreenOrientation = ScreenOrientation.Portrait)]
	public class RFIDPageActivity : BaseActivity<RFIDPageViewModel>
	{
		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			SetContentView(Resource.Layout.rfid_page);

			var list = FindViewById<MvxListView>(Resource.Id.list_view);
			// The item layout is set before the ItemsSource binding is applied, so the first rows
			// are drawn with it.
			list.ItemTemplateId = Resource.Layout.listitemString;

			var set = this.CreateBindingSet<RFIDPageActivity, RFIDPageViewModel>();
			set.Bind(FindViewById<TextView>(Resource.Id.toolbar_title)).For(v => v.Text).To(vm => vm.Title);
			set.Bind(FindViewById<TextView>(Resource.Id.rfid_tire_id)).For(v => v.Text).To(vm => vm.TireId);
			set.Bind(list).For(v => v.ItemsSource).To(vm => vm.FleetNewTires);
			// SubmitCommand gets no parameter, so the selected tyre must come from the view
			// model's own state.
			set.Bind(FindViewById<Button>(Resource.Id.rfid_submit)).For(v => v.BindClick()).To(vm => vm.SubmitCommand);
			set.Apply();
		}
	}
}
