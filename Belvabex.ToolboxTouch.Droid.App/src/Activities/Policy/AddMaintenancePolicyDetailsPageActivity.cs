/*
 * The first page of the new-policy editor. The policy name, vehicle layout and permitted tyre
 * sizes are read-only texts. Tapping one runs its own command to change the value, so no value is
 * typed here. The labels come from the view model. The back and next buttons, and the hardware
 * back key, run GoBackCommand and GoForwardCommand, which pass control to the view model.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Widget;

using Belvabex.Common.App.Core.ViewModels.Policy;

using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding;

namespace Belvabex.ToolboxTouch.Droid.App.Activities.Policy
{
	/// <summary>
	/// The first page of a new maintenance policy: its name, vehicle layout, permitted tire
	/// sizes and limits; forward goes to the axle details.
	/// </summary>
	[Activity(Label = "", Theme = "@style/Light", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize, ScreenOrientation = ScreenOrientation.Portrait)]
	public class AddMaintenancePolicyDetailsPageActivity : BaseActivity<AddMaintenancePolicyDetailsPageViewModel>
	{
		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			SetContentView(Resource.Layout.AddMaintenancePolicyDetailsView);

			var set = this.CreateBindingSet<AddMaintenancePolicyDetailsPageActivity, AddMaintenancePolicyDetailsPageViewModel>();
			set.Bind(FindViewById<TextView>(Resource.Id.toolbar_title)).For(v => v.Text).To(vm => vm.Title);
			// A TextView rather than an EditText, so the name changes only through
			// ModifyPolicyNameCommand and the view updates from PolicyNameValue.
			set.Bind(FindViewById<TextView>(Resource.Id.policy_name)).For(v => v.Text).To(vm => vm.PolicyNameValue);
			set.Bind(FindViewById<TextView>(Resource.Id.policy_name)).For(v => v.BindClick()).To(vm => vm.ModifyPolicyNameCommand);
			set.Bind(FindViewById<TextView>(Resource.Id.policy_vehicle_layout_label)).For(v => v.Text).To(vm => vm.VehicleLayoutLabelText);
			set.Bind(FindViewById<TextView>(Resource.Id.policy_vehicle_layout)).For(v => v.Text).To(vm => vm.VehicleLayoutValue);
			// The layout is picked through VehicleLayoutSelectionCommand; the text shows only the
			// chosen layout's value.
			set.Bind(FindViewById<TextView>(Resource.Id.policy_vehicle_layout)).For(v => v.BindClick()).To(vm => vm.VehicleLayoutSelectionCommand);
			set.Bind(FindViewById<TextView>(Resource.Id.policy_tire_sizes_label)).For(v => v.Text).To(vm => vm.PermittedTireSizesLabelText);
			set.Bind(FindViewById<TextView>(Resource.Id.policy_tire_sizes)).For(v => v.Text).To(vm => vm.PermittedTireSizesValue);
			// Permitted sizes also change only through their selection command; the text shows the
			// current selection.
			set.Bind(FindViewById<TextView>(Resource.Id.policy_tire_sizes)).For(v => v.BindClick()).To(vm => vm.PermittedTireSizesSelectionCommand);
			set.Bind(FindViewById<Button>(Resource.Id.btnBack)).For(v => v.BindClick()).To(vm => vm.GoBackCommand);
			set.Bind(FindViewById<Button>(Resource.Id.btnNext)).For(v => v.BindClick()).To(vm => vm.GoForwardCommand);
			set.Apply();
		}

		public override void OnBackPressed()
		{
			// The hardware back key is sent to the same command as the on-screen back button,
			// instead of closing the activity.
			ViewModel.GoBackCommand.Execute(null);
		}
	}
}
