using Android.App;

using MvvmCross.Platforms.Android.Views;

namespace Belvabex.ToolboxTouch.Droid.App
{
	/// <summary>
	/// The Android application: on creation it builds the Setup (platform services, settings,
	/// database copy) and lets MvvmCross initialize the App; the launcher activity then starts it.
	/// </summary>
	[Application(Label = "Toolbox Touch", AllowBackup = false)]
	public class MainApplication : MvxAndroidApplication<Setup, Belvabex.ToolboxTouch.App.Core.App>
	{
		public MainApplication()
		{
		}
	}
}
