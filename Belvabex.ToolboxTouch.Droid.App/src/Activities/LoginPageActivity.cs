using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Text;
using Android.Widget;

using Belvabex.ToolboxTouch.App.Core.ViewModels;
using Belvabex.ToolboxTouch.Droid.App.Converters;

using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding;

namespace Belvabex.ToolboxTouch.Droid.App.Activities
{
	/// <summary>
	/// The sign-in screen: user name, password, the login button and the compliance links.
	/// </summary>
	[Activity(Label = "", Theme = "@style/Light", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize, ScreenOrientation = ScreenOrientation.Portrait)]
	public class LoginPageActivity : BaseActivity<LoginPageViewModel>
	{
		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			SetContentView(Resource.Layout.LoginView);

			var password = FindViewById<EditText>(Resource.Id.login_password);
			// Setting the class and the password variation together makes the field hide the typed
			// characters; this is done in code, not in the layout.
			password.InputType = InputTypes.ClassText | InputTypes.TextVariationPassword;

			var set = this.CreateBindingSet<LoginPageActivity, LoginPageViewModel>();
			set.Bind(FindViewById<EditText>(Resource.Id.login_username)).For(v => v.Text).To(vm => vm.UserName);
			set.Bind(FindViewById<EditText>(Resource.Id.login_username)).For(v => v.Hint).To(vm => vm.UsernameHintText);
			set.Bind(password).For(v => v.Text).To(vm => vm.Password);
			set.Bind(password).For(v => v.Hint).To(vm => vm.PasswordHintText);
			set.Bind(FindViewById<Button>(Resource.Id.login_button)).For(v => v.Text).To(vm => vm.LoginButtonText);
			set.Bind(FindViewById<Button>(Resource.Id.login_button)).For(v => v.BindClick()).To(vm => vm.LoginCommand);
			set.Bind(FindViewById<TextView>(Resource.Id.login_compliance)).For(v => v.Text).To(vm => vm.ComplianceText);
			// The same TextView both shows ComplianceText and, when tapped, passes
			// LoginPageViewModel.TERMSCONDITION_SEARCH to OpenComplianceCommand, so one command
			// can serve several compliance links.
			set.Bind(FindViewById<TextView>(Resource.Id.login_compliance)).For(v => v.BindClick()).To(vm => vm.OpenComplianceCommand).CommandParameter(LoginPageViewModel.TERMSCONDITION_SEARCH);
			set.Bind(FindViewById<TextView>(Resource.Id.login_copyright)).For(v => v.Text).To(vm => vm.CopyRightText);
			// Visibility is an Android enum, so the bool IsLoading passes through
			// BoolToVisibilityConverter to switch the spinner on and off.
			set.Bind(FindViewById<ProgressBar>(Resource.Id.login_progress)).For(v => v.Visibility).To(vm => vm.IsLoading).WithConversion<BoolToVisibilityConverter>();
			set.Apply();
		}

		/// <summary>The back key leaves the app from here; there is no screen before the login.</summary>
		public override void OnBackPressed()
		{
			Finish();
		}
	}
}
