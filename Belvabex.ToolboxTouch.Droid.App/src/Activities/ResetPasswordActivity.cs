/*
 * Binds the reset-password screen to ResetPasswordViewModel. Both password boxes, the rules text,
 * the button text and the reset command all come from the view model. The activity itself reads no
 * input and checks no rules.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Text;
using Android.Widget;

using Belvabex.Common.App.Core.ViewModels;

using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding;

namespace Belvabex.ToolboxTouch.Droid.App.Activities
{
	/// <summary>
	/// Sets a new password: new password, confirmation, the complexity rules and the reset button.
	/// </summary>
	[Activity(Label = "", Theme = "@style/Light", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize, ScreenOrientation = ScreenOrientation.Portrait)]
	public class ResetPasswordActivity : BaseActivity<ResetPasswordViewModel>
	{
		/// <summary>
		/// Runs once per activity instance. The attribute's ConfigurationChanges keeps Android from
		/// recreating the activity on orientation or screen-size changes, so the bindings are built
		/// only once.
		/// </summary>
		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			SetContentView(Resource.Layout.ResetPasswordPageView);

			var newPassword = FindViewById<EditText>(Resource.Id.reset_new_password);
			var confirmPassword = FindViewById<EditText>(Resource.Id.reset_confirm_password);
			// The password input type is set in code rather than taken from the layout, so both
			// fields mask their characters whatever the layout declares.
			newPassword.InputType = InputTypes.ClassText | InputTypes.TextVariationPassword;
			confirmPassword.InputType = InputTypes.ClassText | InputTypes.TextVariationPassword;

			var set = this.CreateBindingSet<ResetPasswordActivity, ResetPasswordViewModel>();
			set.Bind(FindViewById<TextView>(Resource.Id.toolbar_title)).For(v => v.Text).To(vm => vm.Title);
			// The entered text is bound to NewPassword, and the hint comes from the view model, so
			// a localised hint replaces any hint in the layout.
			set.Bind(newPassword).For(v => v.Text).To(vm => vm.NewPassword);
			set.Bind(newPassword).For(v => v.Hint).To(vm => vm.NewPasswordHintText);
			set.Bind(confirmPassword).For(v => v.Text).To(vm => vm.ConfirmPassword);
			set.Bind(confirmPassword).For(v => v.Hint).To(vm => vm.ConfirmPasswordHintText);
			set.Bind(FindViewById<TextView>(Resource.Id.reset_password_rules)).For(v => v.Text).To(vm => vm.PasswordComplexText);
			set.Bind(FindViewById<Button>(Resource.Id.reset_button)).For(v => v.Text).To(vm => vm.ResetButtonText);
			// The same button is found twice: once for its label and once to fire
			// ResetPasswordCommand on click.
			set.Bind(FindViewById<Button>(Resource.Id.reset_button)).For(v => v.BindClick()).To(vm => vm.ResetPasswordCommand);
			// None of the bindings declared above take effect until Apply runs.
			set.Apply();
		}
	}
}
