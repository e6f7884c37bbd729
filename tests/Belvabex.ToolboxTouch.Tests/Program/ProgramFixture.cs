using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

using Android.Host;

using MvvmCross;
using MvvmCross.Platforms.Android.Presenters;
using MvvmCross.ViewModels;

using Server;

using Xunit;

using AlertDialog = AndroidX.AppCompat.App.AlertDialog;

namespace Belvabex.ToolboxTouch.Tests.Program
{
    /// <summary>
    /// The program as a user meets it: the web API stand-in on a free loopback port, the app's Assets with
    /// its ApiUrl pointed there, and the app opened the way the device opens it (Android.Host's DeviceStart).
    /// One instance serves the whole run, like one device: the jobs share its database and session. The
    /// user at the device answers each dialog with its positive button unless a test says otherwise.
    /// </summary>
    public sealed class ProgramFixture : IAsyncLifetime
    {
        public const string UserName = "demo", Password = "demo123";

        public ServerHost Server { get; private set; }

        /// <summary>The dialogs shown so far (title and message), newest last.</summary>
        public ConcurrentQueue<AlertDialog> Dialogs { get; } = new ConcurrentQueue<AlertDialog>();

        /// <summary>Which button the user presses on a dialog; null leaves it open.</summary>
        public Func<AlertDialog, int?> Answer { get; set; } = DefaultAnswer;

        public static int? DefaultAnswer(AlertDialog dialog) => AlertDialog.ButtonPositive;

        /// <summary>The screen the app opened on, on a new install (no user stored yet).</summary>
        public MvxShownView FirstScreenOnNewInstall { get; private set; }

        public async Task InitializeAsync()
        {
            Server = await ServerHost.StartAsync();
            var assets = Path.Combine(TestEnvironment.Home, "Assets");
            Directory.CreateDirectory(assets);
            foreach (var file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Assets")))
                File.Copy(file, Path.Combine(assets, Path.GetFileName(file)), true);
            var settings = Path.Combine(assets, "appsettings.json");
            File.WriteAllText(settings, File.ReadAllText(settings).Replace("http://127.0.0.1:5080", Server.BaseUrl));
            Android.App.Application.AssetsPath = assets;
            Android.App.Dialog.AnyShown += (sender, dialog) =>
            {
                if (dialog is not AlertDialog alert) return;
                Dialogs.Enqueue(alert);
                var which = Answer(alert);
                if (which != null) Task.Run(() => alert.Click(which.Value));
            };
            // A new install: what the rule tests left in the app's folder (the database among it) goes first.
            await Belvabex.ToolboxTouch.Infrastructure.SqlLite.DataBaseHelperClass.ResetLocalDatabaseConnection();
            var personal = Path.Combine(TestEnvironment.Home, "Documents");
            Directory.Delete(personal, true);
            Directory.CreateDirectory(personal);
            FirstScreenOnNewInstall = await OpenAppAsync();
        }

        bool signedIn;

        /// <summary>
        /// Logs in with the seeded user on the login screen, as the user does, unless that was done already,
        /// and waits for the screen the app goes on to (the fleet list: the user has no default fleet).
        /// </summary>
        public async Task SignInAsync()
        {
            if (signedIn) return;
            var login = await ScreenAsync<Belvabex.ToolboxTouch.App.Core.ViewModels.LoginPageViewModel>();
            login.UserName = UserName;
            login.Password = Password;
            await login.LoginCommand.ExecuteAsync();
            await ScreenAsync<Belvabex.ToolboxTouch.App.Core.ViewModels.FleetsPageViewModel>();
            signedIn = true;
        }

        public Task DisposeAsync() => Server.DisposeAsync().AsTask();

        public MvxAndroidViewPresenter Presenter => (MvxAndroidViewPresenter)Mvx.IoCProvider.Resolve<IMvxAndroidViewPresenter>();

        /// <summary>Opens the app as the device does (a new process each time) and returns its first screen.</summary>
        public Task<MvxShownView> OpenAppAsync() => DeviceStart.OpenAppAsync(TimeSpan.FromSeconds(60));

        /// <summary>Waits until the condition holds; what names it in the timeout's message.</summary>
        public static async Task WaitForAsync(Func<bool> condition, string what = "the awaited state", int seconds = 30)
        {
            var until = DateTime.UtcNow.AddSeconds(seconds);
            while (!condition())
            {
                if (DateTime.UtcNow > until) throw new TimeoutException(what);
                await Task.Delay(50);
            }
        }

        /// <summary>
        /// On the fleet list, shows all fleets and taps the Demo Fleet (the list's navigation command, as the
        /// screen does); returns the fleet's main screen once it has come up.
        /// </summary>
        public async Task<Belvabex.ToolboxTouch.App.Core.ViewModels.MainPageViewModel> OpenDemoFleetAsync()
        {
            await SignInAsync();
            var fleets = await ScreenAsync<Belvabex.ToolboxTouch.App.Core.ViewModels.FleetsPageViewModel>();
            var before = Presenter.Shown.Count;
            await fleets.AllFleetButtonCommand.ExecuteAsync();
            var item = fleets.FleetItems.FirstOrDefault(i => i.FleetModel.Name == "Demo Fleet");
            Assert.NotNull(item);
            var download = await NeedsDownloadAsync(item.FleetModel.Id);
            await fleets.FleetNavigationCommand.ExecuteAsync(item);
            // A fleet not downloaded yet offers its one-time download as it opens (the user answers Refresh);
            // once it is in, the app opens the fleet's main screen anew, and that is the screen the user goes on with.
            if (download)
                await WaitForAsync(() => Presenter.Shown.Skip(before).Count(s => s.ViewModel is Belvabex.ToolboxTouch.App.Core.ViewModels.MainPageViewModel) > 1, "the fleet's main screen after its download");
            var main = Presenter.Shown.Skip(before).Select(s => s.ViewModel).OfType<Belvabex.ToolboxTouch.App.Core.ViewModels.MainPageViewModel>().LastOrDefault();
            Assert.NotNull(main);
            return main;
        }

        /// <summary>Whether opening the fleet offers its one-time download (what the Profile checks as it opens).</summary>
        static async Task<bool> NeedsDownloadAsync(int fleetId)
            => !await Mvx.IoCProvider.Resolve<Belvabex.ToolboxTouch.Domain.Interfaces.Services.IVehicleService>().HasDownloadedFleet(fleetId)
               || (await Mvx.IoCProvider.Resolve<Belvabex.ToolboxTouch.Domain.Interfaces.Services.IFleetService>().GetFleetByIdAsync(fleetId))?.HasDownloadedData == false;

        /// <summary>Waits for the next screen of view model TViewModel opened after the given count of shown screens.</summary>
        public async Task<TViewModel> NextScreenAsync<TViewModel>(int before) where TViewModel : class
        {
            await WaitForAsync(() => Presenter.Shown.Skip(before).Any(s => s.ViewModel is TViewModel), typeof(TViewModel).Name);
            return Presenter.Shown.Skip(before).Select(s => s.ViewModel).OfType<TViewModel>().Last();
        }

        /// <summary>Waits until a screen of view model TViewModel is shown and returns its view model.</summary>
        public async Task<TViewModel> ScreenAsync<TViewModel>(int seconds = 60) where TViewModel : class, IMvxViewModel
        {
            var until = DateTime.UtcNow.AddSeconds(seconds);
            while (DateTime.UtcNow < until)
            {
                var shown = Presenter.Shown.Select(s => s.ViewModel).OfType<TViewModel>().LastOrDefault();
                if (shown != null) return shown;
                await Task.Delay(50);
            }
            throw new TimeoutException($"{typeof(TViewModel).Name} was not shown; shown: {string.Join(", ", Presenter.Shown)}; dialogs: {string.Join(" | ", Dialogs.Select(d => d.Title + ": " + d.Message))}");
        }
    }

    [CollectionDefinition(Name)]
    public class ProgramCollection : ICollectionFixture<ProgramFixture>
    {
        public const string Name = "Program";
    }
}
