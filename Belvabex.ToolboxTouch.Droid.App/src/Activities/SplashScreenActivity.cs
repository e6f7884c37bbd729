using Android.App;
using Android.Content.PM;
using Android.OS;

using AndroidX.AppCompat.App;

namespace Belvabex.ToolboxTouch.Droid.App.Activities
{
	/// <summary>
	/// The launcher: shown while the app starts. It asks the application to start the App, whose
	/// start navigates to the first screen (login, or home for a signed-in user), and then leaves
	/// the back stack.
	/// </summary>
	[Activity(Label = "Toolbox Touch", MainLauncher = true, NoHistory = true, Theme = "@style/Light", ScreenOrientation = ScreenOrientation.Portrait)]
	public class SplashScreenActivity : AppCompatActivity
	{
		protected override async void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			if (Application is MainApplication application)
			{
				await application.StartAsync();
			}

			Finish();
		}
	}
}
