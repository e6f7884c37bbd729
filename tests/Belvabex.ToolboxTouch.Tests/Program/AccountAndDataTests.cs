using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

using Belvabex.ToolboxTouch.App.Core.ViewModels;
using Belvabex.ToolboxTouch.Domain;
using Belvabex.ToolboxTouch.Domain.Helpers;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Model;
using Belvabex.ToolboxTouch.Droid.App.Activities;

using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.ViewModels;

using Server;

using Xunit;

using static Belvabex.ToolboxTouch.Tests.Program.ProgramFixture;

using AlertDialog = AndroidX.AppCompat.App.AlertDialog;

namespace Belvabex.ToolboxTouch.Tests.Program
{
    /// <summary>
    /// The account and its data (J1, J2, J15): a refused login, what the first download left in SQLite, a user
    /// setting saved on the settings screen, and logging out and back in from the fleet list.
    /// </summary>
    [Collection(ProgramCollection.Name)]
    public class AccountAndDataTests
    {
        readonly ProgramFixture program;

        public AccountAndDataTests(ProgramFixture program) => this.program = program;

        static T Resolve<T>() where T : class => Mvx.IoCProvider.Resolve<T>();

        /// <summary>Waits for a screen of TViewModel that was not shown before <paramref name="before"/> was taken.</summary>
        async Task<TViewModel> NewScreenAsync<TViewModel>(IReadOnlyList<IMvxViewModel> before, int seconds = 60) where TViewModel : class, IMvxViewModel
        {
            var until = DateTime.UtcNow.AddSeconds(seconds);
            while (DateTime.UtcNow < until)
            {
                var shown = program.Presenter.Shown.Select(s => s.ViewModel).OfType<TViewModel>()
                    .LastOrDefault(vm => !before.Contains(vm));
                if (shown != null) return shown;
                await Task.Delay(50);
            }
            throw new TimeoutException($"no new {typeof(TViewModel).Name}; shown: {string.Join(", ", program.Presenter.Shown)}; dialogs: {string.Join(" | ", program.Dialogs.Select(d => d.Title + ": " + d.Message))}");
        }

        IReadOnlyList<IMvxViewModel> Snapshot() => program.Presenter.Shown.Select(s => s.ViewModel).ToList();

        /// <summary>J1: a wrong password is refused by the server; the login screen says so and stays.</summary>
        [Fact]
        public async Task WrongPassword_ShowsLoginFailed_StaysOnLogin_KeepsStoredUser()
        {
            await program.SignInAsync();
            var accounts = Resolve<IAccountService>();
            var storedBefore = await accounts.GetLocalDBUserAsync();
            var serverTokenBefore = DataStore.Text(program.Server.Store.Find("User", "UserName", ProgramFixture.UserName)["DeviceToken"]);
            var login = Mvx.IoCProvider.IoCConstruct<LoginPageViewModel>();
            var shownBefore = program.Presenter.Shown.Count;
            var dialogsBefore = program.Dialogs.Count;

            login.UserName = ProgramFixture.UserName;
            login.Password = "wrong";
            await login.LoginCommand.ExecuteAsync();

            var dialog = Assert.Single(program.Dialogs.Skip(dialogsBefore), d => !string.IsNullOrEmpty(d.Title));
            Assert.Equal("Login Failed", dialog.Title);
            // The server's refusal (null), not the offline or unreachable message.
            Assert.Equal(Resolve<IResourceLoader>().GetString("ErrorInvalidLogin", "Error Invalid Login"), dialog.Message);
            Assert.Equal(shownBefore, program.Presenter.Shown.Count);
            var storedAfter = await accounts.GetLocalDBUserAsync();
            Assert.Equal(storedBefore.UserId, storedAfter.UserId);
            Assert.Equal(storedBefore.DeviceToken, storedAfter.DeviceToken);
            Assert.Equal(serverTokenBefore, DataStore.Text(program.Server.Store.Find("User", "UserName", ProgramFixture.UserName)["DeviceToken"]));
        }

        /// <summary>J2: the first master and fleet download put the seeded fleet, depot, vehicles, master lists and texts in SQLite.</summary>
        [Fact]
        public async Task FirstDownload_PutsFleetDepotVehiclesMastersAndTextsInSqlite()
        {
            await program.SignInAsync();

            var fleet = Assert.Single((await Resolve<IFleetService>().GetFleetsAsync()), f => f.Name == "Demo Fleet");
            Assert.Contains(await Resolve<IFleetService>().GetDepotsAsync(fleet.Id), d => d.Name == "Main Depot");
            var numbers = (await Resolve<IVehicleService>().GetVehiclesByFleet(fleet.Id)).Select(v => v.Number).ToList();
            Assert.Contains("TRK-001", numbers);
            Assert.Contains("TRK-002", numbers);
            Assert.Contains(await Resolve<IMasterService>().GetDamagesAsync(), d => d.Code == "CUT");
            Assert.Contains(await Resolve<IMasterService>().GetAllSizeCatogoryAsync(), c => c.SizeId == 1);
            Assert.Equal("Tracker", Resolve<IResourceLoader>().GetString("NavTracker"));

            // A second master download (hamburger menu) over what the first stored takes the server's new data.
            program.Server.Store.Upsert("Damage", new JsonObject { ["Id"] = 4, ["Name"] = "Sidewall", ["DisplayName"] = "Sidewall", ["LanguageCode"] = "en-US", ["Category"] = 1, ["Code"] = "SW", ["Level"] = 2, ["IsDeleted"] = false });
            var fleets = await program.ScreenAsync<FleetsPageViewModel>();
            await fleets.HamburgerUploadAllCommand.ExecuteAsync(); // what other jobs left unsent goes first, as the app asks
            var before = Snapshot();
            await fleets.HamburgerMasterDownloadCommand.ExecuteAsync();
            await NewScreenAsync<FleetsPageViewModel>(before, 5); // the download's own end: a fresh fleet list
            Assert.Contains(await Resolve<IMasterService>().GetDamagesAsync(), d => d.Code == "SW");
        }

        /// <summary>Opens Settings from the fleet list's hamburger menu and waits until the screen has loaded.</summary>
        async Task<SettingsPageViewModel> OpenSettingsAsync()
        {
            var fleets = await program.ScreenAsync<FleetsPageViewModel>();
            var before = Snapshot();
            fleets.HamburgerSettingNavigation.Execute();
            var settings = await NewScreenAsync<SettingsPageViewModel>(before);
            await WaitForAsync(() => settings.InitializeTask?.IsCompleted == true && settings.SelectedThemeString != null);
            return settings;
        }

        /// <summary>
        /// J15: settings switched on the settings screen are saved in SQLite and on the server; the dark theme and
        /// UseRFID are still set when the app is opened again; a switch turned and turned back on one visit is saved
        /// as turned back.
        /// </summary>
        [Fact]
        public async Task SettingsSwitch_SavesUserLocallyAndOnServer()
        {
            await program.SignInAsync();
            var settings = await OpenSettingsAsync();
            var original = settings.UseQRCode;
            try
            {
                settings.UseQRCode = !original;
                await WaitForAsync(() => !settings.SaveCommand.IsRunning);

                Assert.Equal(!original, (await Resolve<IAccountService>().GetLocalDBUserAsync()).UseQRCode);
                Assert.Equal(!original, (bool)program.Server.Store.Find("User", "UserName", ProgramFixture.UserName)["UseQRCode"]);
            }
            finally
            {
                settings.UseQRCode = original;
                await WaitForAsync(() => !settings.SaveCommand.IsRunning);
            }
            Assert.Equal(original, (await Resolve<IAccountService>().GetLocalDBUserAsync()).UseQRCode);

            var (valveCap, rfid) = (settings.ValveCap, settings.UseRFID);
            try
            {
                // A switch turned and turned back on one visit is saved as it was turned back.
                settings.ValveCap = !valveCap;
                await WaitForAsync(() => !settings.SaveCommand.IsRunning && !settings.IsLoading);
                settings.ValveCap = valveCap;
                await WaitForAsync(() => !settings.SaveCommand.IsRunning && !settings.IsLoading);
                Assert.Equal(valveCap, (await Resolve<IAccountService>().GetLocalDBUserAsync()).ValveCap);

                // UseRFID goes with the next save: the valve-cap switch saves the whole user at once.
                settings.UseRFID = !rfid;
                settings.ValveCap = !valveCap;
                await WaitForAsync(() => !settings.SaveCommand.IsRunning && !settings.IsLoading);
                var stored = await Resolve<IAccountService>().GetLocalDBUserAsync();
                var onServer = program.Server.Store.Find("User", "UserName", ProgramFixture.UserName);
                Assert.Equal((!valveCap, !rfid), (stored.ValveCap, stored.UseRFID));
                Assert.Equal((!valveCap, !rfid), ((bool)onServer["ValveCap"], (bool)onServer["UseRFID"]));

                var screen = program.Presenter.Shown.Last(s => s.ViewModel == settings).View;
                settings.SelectedTheme = false;
                await WaitForAsync(() => !settings.IsLoading);
                Assert.Equal("Dark", (await Resolve<IAccountService>().GetLocalDBUserAsync()).AppTheme);
                // The screen is recreated on the new theme and comes back on its view model.
                await WaitForAsync(() => program.Presenter.Shown.Last().View is SettingsPageActivity recreated && recreated != screen && recreated.ViewModel == settings, "Settings recreated");

                // The app opened again (a new process, which starts on the default light theme) takes the stored user.
                ApplicationHelper.SelectedTheme = ApplicationHelper.ApplicationTheme.Light;
                program.Answer = dialog => dialog.Message == "&-UpSyncRequired" ? AlertDialog.ButtonNegative : ProgramFixture.DefaultAnswer(dialog);
                await program.OpenAppAsync();
                await program.ScreenAsync<FleetsPageViewModel>();
                Assert.Equal(ApplicationHelper.ApplicationTheme.Dark, ApplicationHelper.SelectedTheme);
                Assert.Equal(!rfid, (await Resolve<IAccountService>().GetLocalDBUserAsync()).UseRFID);
            }
            finally
            {
                program.Answer = ProgramFixture.DefaultAnswer;
                settings = await OpenSettingsAsync();
                settings.SelectedTheme = true;
                await WaitForAsync(() => !settings.IsLoading);
                settings.UseRFID = rfid;
                settings.ValveCap = valveCap;
                await WaitForAsync(() => !settings.SaveCommand.IsRunning && !settings.IsLoading);
                settings.GoBackCommand.Execute();
            }
            var restored = await Resolve<IAccountService>().GetLocalDBUserAsync();
            Assert.Equal((valveCap, rfid, "Light"), (restored.ValveCap, restored.UseRFID, restored.AppTheme));
        }

        /// <summary>J2: a master data refresh from Settings whose download fails tells the user so, and the command ends.</summary>
        [Fact]
        public async Task SettingsRefresh_FailedDownload_ShowsTheErrorMessage()
        {
            await program.SignInAsync();
            var settings = await OpenSettingsAsync();
            // A damage the app cannot read (its level is not a number) makes the master download fail.
            program.Server.Store.Upsert("Damage", new JsonObject { ["Id"] = 98, ["Name"] = "Unreadable", ["DisplayName"] = "Unreadable", ["LanguageCode"] = "en-US", ["Category"] = 1, ["Code"] = "UNREADABLE", ["Level"] = "high", ["IsDeleted"] = false });
            var dialogsBefore = program.Dialogs.Count;
            try
            {
                await settings.RefreshCommand.ExecuteAsync();

                Assert.Contains(program.Dialogs.Skip(dialogsBefore), d => d.Message == settings["ErrorDownloadingContents"]);
                Assert.False(settings.IsLoading);
            }
            finally
            {
                program.Server.Store.Remove("Damage", d => DataStore.Text(d["Code"]) == "UNREADABLE");
                settings.GoBackCommand.Execute();
            }
        }

        /// <summary>Taps a settings field (SearchCommand) and picks an entry in the list it opens, as the list's row tap does.</summary>
        async Task PickAsync(SettingsPageViewModel settings, string field, Func<SearchViewHelper, bool> entry)
        {
            var before = Snapshot();
            settings.SearchCommand.Execute(field);
            var search = await NewScreenAsync<SearchWithAddViewModel>(before);
            await search.DoSelectValue(search.CollectionList.First(entry));
            await WaitForAsync(() => !settings.IsLoading, field + " saved");
        }

        /// <summary>J15: an exclusive location picked in Settings is stored, and the list's "please select" entry clears it.</summary>
        [Fact]
        public async Task ExclusiveLocation_IsStored_AndClearedByPleaseSelect()
        {
            await program.SignInAsync();
            var settings = await OpenSettingsAsync();
            var accounts = Resolve<IAccountService>();
            try
            {
                await PickAsync(settings, "DEFAULTFLEET", e => e.Value == "Demo Fleet");
                await WaitForAsync(() => settings.Depots?.Count > 0, "the fleet's depots");
                await PickAsync(settings, "EXCLUSIVELOCATION", e => e.Id != 0);
                Assert.NotNull((await accounts.GetLocalDBUserAsync()).ExclusiveLocation);

                await PickAsync(settings, "EXCLUSIVELOCATION", e => e.Id == 0);
                Assert.Null(settings.ExclusiveLocation);
                Assert.Null((await accounts.GetLocalDBUserAsync()).ExclusiveLocation);
            }
            finally
            {
                await PickAsync(settings, "DEFAULTFLEET", e => e.Id == 0);
                settings.GoBackCommand.Execute();
            }
            Assert.Null((await accounts.GetLocalDBUserAsync()).DefaultFleet);
        }

        /// <summary>
        /// A fleet visit's assignee is looked up on the server by user name when the visit is shown or saved; an
        /// e-mail-style name with '+' reaches the server as typed.
        /// </summary>
        [Fact]
        public async Task AssigneeFullName_IsFoundForAUserNameWithAPlus()
        {
            await program.SignInAsync();
            program.Server.Store.Upsert("User", new JsonObject { ["UserId"] = "6d1e0c7a-2b4f-4e3a-9a51-0c8f2e7b5d31", ["UserName"] = "lee+fleet@example.com", ["FirstName"] = "Lee", ["LastName"] = "Park", ["CompanyId"] = 99 }, out _, "UserId");
            try
            {
                Assert.Equal("Lee Park", await Resolve<IAccountService>().GetUserFullNameOnlineAsync("lee+fleet@example.com"));
            }
            finally
            {
                program.Server.Store.Remove("User", u => DataStore.Text(u["UserName"]) == "lee+fleet@example.com");
            }
        }

        /// <summary>J1: logout from the fleet list empties the session and shows login; logging in there opens the fleets again.</summary>
        [Fact]
        public async Task LogoutFromFleets_ShowsLogin_ThenLoginReturnsToFleets()
        {
            await program.SignInAsync();
            var fleets = await program.ScreenAsync<FleetsPageViewModel>();
            var session = Resolve<ISessionService>();
            var before = Snapshot();

            await ((IMvxAsyncCommand)fleets.HamburgerLogoutCommand).ExecuteAsync();
            var login = await NewScreenAsync<LoginPageViewModel>(before);

            Assert.False(session.ContainsKey<User>("AuthenticationCookie"));
            Assert.False(session.ContainsKey<User>("ToolboxTouch"));
            // Logout puts a fresh copy of the bundled database in place: no user is stored any more.
            Assert.Null(await Resolve<IAccountService>().GetLocalDBUserAsync());
            await WaitForAsync(() => login.InitializeTask?.IsCompleted == true);
            Assert.False(login.IsReturningUser);

            before = Snapshot();
            login.UserName = ProgramFixture.UserName;
            login.Password = ProgramFixture.Password;
            await login.LoginCommand.ExecuteAsync();
            await NewScreenAsync<FleetsPageViewModel>(before);
            Assert.True(session.ContainsKey<User>("AuthenticationCookie"));
            Assert.Equal(ProgramFixture.UserName, (await Resolve<IAccountService>().GetLocalDBUserAsync()).UserName);
        }
    }
}
