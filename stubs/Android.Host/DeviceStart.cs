// The start: does what an Android device does when the user opens the app, and nothing more. It creates the
// app's Android application (the Android head's MainApplication, which runs Setup: settings from the Assets, the bundled
// database copied to the Personal folder, the platform registrations, then the App), launches the launcher
// activity (which starts the App on its first screen), and hands back the screen that came up.
using System;
using System.Threading.Tasks;

using Android.App;
using Android.Content;

using Belvabex.ToolboxTouch.Droid.App;
using Belvabex.ToolboxTouch.Droid.App.Activities;
using Belvabex.ToolboxTouch.Infrastructure.SqlLite;

using MvvmCross;
using MvvmCross.IoC;
using MvvmCross.Platforms.Android.Presenters;

namespace Android.Host
{
    public static class DeviceStart
    {
        /// <summary>
        /// Opens the app as the device does and returns the first screen shown. The app's files go in the
        /// user's Personal folder ($HOME/Documents on this machine), which the device provides.
        /// </summary>
        public static async Task<MvxShownView> OpenAppAsync(TimeSpan timeout)
        {
            var personal = System.IO.Path.Combine(System.Environment.GetEnvironmentVariable("HOME") ?? ".", "Documents");
            System.IO.Directory.CreateDirectory(personal);

            // A new process on a device: nothing of an earlier start stays in memory (the IoC container,
            // the open database connection).
            MvxIoCProvider.ClearAllSingletons();
            await DataBaseHelperClass.ResetLocalDatabaseConnection();

            // The layouts of the app are not in its first commit; these are the classes of the views its
            // activities and dialogs look up untyped, or as a kind of their class (a list read for its adapter).
            var layoutViewTypes = Android.Views.LayoutInflater.LayoutViewTypes;
            layoutViewTypes[Belvabex.ToolboxTouch.Droid.App.Resource.Id.lst_editFleetVehicle_fittingTires] = typeof(MvvmCross.Platforms.Android.Binding.Views.MvxListView);
            layoutViewTypes[Belvabex.ToolboxTouch.Droid.App.Resource.Id.mpdP_comments_listview] = typeof(MvvmCross.Platforms.Android.Binding.Views.MvxListView);
            layoutViewTypes[Belvabex.ToolboxTouch.Droid.App.Resource.Id.fleetspage_fleetTypeRadioGroup] = typeof(Android.Widget.RadioGroup);
            layoutViewTypes[Belvabex.ToolboxTouch.Droid.App.Resource.Id.vehicle_layout_container] = typeof(Android.Widget.LinearLayout);
            layoutViewTypes[Belvabex.ToolboxTouch.Droid.App.Resource.Id.searchResults] = typeof(Android.Widget.ListView);
            layoutViewTypes[Belvabex.ToolboxTouch.Droid.App.Resource.Id.tabhost] = typeof(Android.Widget.TabHost);
            layoutViewTypes[Belvabex.ToolboxTouch.Droid.App.Resource.Id.tabsText] = typeof(Android.Widget.TextView);

            var application = new MainApplication();
            Application.Context = application;
            application.OnCreate();

            var presenter = (MvxAndroidViewPresenter)Mvx.IoCProvider.Resolve<IMvxAndroidViewPresenter>();
            var shown = new TaskCompletionSource<MvxShownView>(TaskCreationOptions.RunContinuationsAsynchronously);
            presenter.ViewShown += (sender, view) => shown.TrySetResult(view);

            var launcher = new SplashScreenActivity();
            ActivityThread.Launch(launcher, new Intent(application, typeof(SplashScreenActivity)));
            return await shown.Task.WaitAsync(timeout);
        }
    }
}
