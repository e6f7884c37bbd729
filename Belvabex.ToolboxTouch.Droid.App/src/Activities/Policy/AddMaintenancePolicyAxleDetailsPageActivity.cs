/*
 * One page of a step-by-step axle editor for a new maintenance policy. Three numeric fields
 * (pressure, critical pressure and pull point) each have a label, an edit box and an error text,
 * all bound to the view model. The copy-to-next-axle button gets its text, visibility and command
 * from the view model. The back and next buttons run GoBackCommand and GoForwardCommand. The
 * hardware back key is routed to GoBackCommand, so leaving and moving between axles are decided in
 * the view model, not by the activity stack.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Widget;

using Belvabex.Common.App.Core.ViewModels.Policy;
using Belvabex.ToolboxTouch.Droid.App.Converters;

using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding;

namespace Belvabex.ToolboxTouch.Droid.App.Activities.Policy
{
	/// <summary>
	/// One axle of a new maintenance policy: pressure, critical pressure and pull point; the
	/// values can be copied to the next axle, and forward moves on (saving after the last axle).
	/// </summary>
	[Activity(Label = "", Theme = "@style/Light", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize, ScreenOrientation = ScreenOrientation.Portrait)]
	public class AddMaintenancePolicyAxleDetailsPageActivity : BaseActivity<AddMaintenancePolicyAxleDetailsPageViewModel>
	{
		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			SetContentView(Resource.Layout.AddMaintenancePolicyAxleDetailsView);

			var set = this.CreateBindingSet<AddMaintenancePolicyAxleDetailsPageActivity, AddMaintenancePolicyAxleDetailsPageViewModel>();
			set.Bind(FindViewById<TextView>(Resource.Id.toolbar_title)).For(v => v.Text).To(vm => vm.Title);
			set.Bind(FindViewById<TextView>(Resource.Id.axle_pressure_label)).For(v => v.Text).To(vm => vm.PressureLabel);
			// The values are bound as text, so what the user types reaches the view model as a
			// string; checking and converting it is left to the view model, which reports problems
			// through the error labels.
			set.Bind(FindViewById<EditText>(Resource.Id.axle_pressure)).For(v => v.Text).To(vm => vm.PressureValue);
			set.Bind(FindViewById<TextView>(Resource.Id.axle_pressure_error)).For(v => v.Text).To(vm => vm.PressureErrorLabel);
			set.Bind(FindViewById<TextView>(Resource.Id.axle_critical_pressure_label)).For(v => v.Text).To(vm => vm.CriticalPressureLabel);
			set.Bind(FindViewById<EditText>(Resource.Id.axle_critical_pressure)).For(v => v.Text).To(vm => vm.CriticalPressureValue);
			// Each error TextView only displays a view model string, so an empty string leaves no
			// visible message while the view itself stays in place.
			set.Bind(FindViewById<TextView>(Resource.Id.axle_critical_pressure_error)).For(v => v.Text).To(vm => vm.CriticalPressureErrorLabel);
			set.Bind(FindViewById<TextView>(Resource.Id.axle_pull_point_label)).For(v => v.Text).To(vm => vm.PullPointPrompt);
			set.Bind(FindViewById<EditText>(Resource.Id.axle_pull_point)).For(v => v.Text).To(vm => vm.PullPointValue);
			set.Bind(FindViewById<TextView>(Resource.Id.axle_pull_point_error)).For(v => v.Text).To(vm => vm.PullPointErrorLabel);
			set.Bind(FindViewById<Button>(Resource.Id.axle_copy_next)).For(v => v.Text).To(vm => vm.CopyNextAxleLabel);
			// CanShowCopyNextAxle is turned into Visibility by the converter, so the view model
			// decides when copying makes sense, for instance hiding it on the last axle.
			set.Bind(FindViewById<Button>(Resource.Id.axle_copy_next)).For(v => v.Visibility).To(vm => vm.CanShowCopyNextAxle).WithConversion<BoolToVisibilityConverter>();
			set.Bind(FindViewById<Button>(Resource.Id.axle_copy_next)).For(v => v.BindClick()).To(vm => vm.CopyToNextAxleCommand);
			set.Bind(FindViewById<Button>(Resource.Id.btnBack)).For(v => v.BindClick()).To(vm => vm.GoBackCommand);
			set.Bind(FindViewById<Button>(Resource.Id.btnNext)).For(v => v.BindClick()).To(vm => vm.GoForwardCommand);
			set.Apply();
		}

		public override void OnBackPressed()
		{
			// Handled like the on-screen back button, so both paths pass through the same view
			// model logic.
			ViewModel.GoBackCommand.Execute(null);
		}
	}
}
