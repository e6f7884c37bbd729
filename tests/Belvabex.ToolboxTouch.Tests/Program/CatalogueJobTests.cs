/*
 * Drives the running app through its view models to carry out Demo Fleet jobs, then checks the
 * results in the test server's store and in the app's SQLite data. Every test receives the same
 * ProgramFixture through the xUnit collection, so the signed-in app, the presenter's list of shown
 * screens, the dialog answers and the server store carry over from one test to the next. Helpers
 * count the shown screens before starting a command. They start the command without awaiting it,
 * wait for the screen it opens with NextScreenAsync, and await the command only after working that
 * screen. Some steps reuse helpers from FleetVehicleTyreTests and TrackerTests.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

using Belvabex.Common.App.Core.ViewModels.Selection;
using Belvabex.ToolboxTouch.App.Core.ViewModels;
using Belvabex.ToolboxTouch.App.Core.ViewModels.Selection;
using Belvabex.ToolboxTouch.App.Core.ViewModels.Tracker.Inspection;
using Belvabex.ToolboxTouch.App.Core.ViewModels.Tracker.ConvertToKnownTire;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Interfaces.SqlLite;
using Belvabex.ToolboxTouch.Domain.Model;

using MvvmCross;

using MvvmCross.Commands;

using Server;

using Xunit;

using static Belvabex.ToolboxTouch.Tests.Program.ProgramFixture;

namespace Belvabex.ToolboxTouch.Tests.Program
{
    /// <summary>
    /// Jobs that rest on what the service holds for the Demo Fleet: the all-fleets list, the tyre database's
    /// status picker, a retread registered and a retread product requested, and an unknown tyre in a tracker inspection.
    /// </summary>
    [Collection(ProgramCollection.Name)]
    public class CatalogueJobTests
    {
        /// <summary>
        /// The shared fixture: app, presenter, dialog answers and test server, common to every test
        /// in the collection.
        /// </summary>
        readonly ProgramFixture program;

        public CatalogueJobTests(ProgramFixture program) => this.program = program;

        /// <summary>Runs a command that opens a screen and returns that screen.</summary>
        async Task<TViewModel> OpenAsync<TViewModel>(Func<Task> command) where TViewModel : class
        {
            // Counted before the command starts, so NextScreenAsync only considers screens shown
            // after this point.
            var before = program.Presenter.Shown.Count;
            // The command's task is discarded; the caller waits on the screen it opens instead.
            _ = command();
            return await program.NextScreenAsync<TViewModel>(before);
        }

        /// <summary>
        /// Opens the Demo Fleet; the first time, the app offers its one-time download (accepted) and then opens
        /// the fleet anew, on which screen the job goes on.
        /// </summary>
        async Task<MainPageViewModel> OpenDownloadedDemoFleetAsync()
        {
            // Read before opening, because opening the fleet the first time downloads it, and this
            // flag is no longer false afterwards.
            var downloaded = await Mvx.IoCProvider.Resolve<IVehicleService>().HasDownloadedFleet(1);
            var main = await program.OpenDemoFleetAsync();
            // After a first-time download the app shows the fleet again. Counting from the current
            // number of shown screens skips the screen already returned and picks up the new one.
            if (!downloaded) main = await program.NextScreenAsync<MainPageViewModel>(program.Presenter.Shown.Count);
            // The general tab loads its fleet after the screen appears, so callers wait for it
            // before reading Fleet.
            await WaitForAsync(() => main.GeneralViewModel.Fleet != null && !main.GeneralViewModel.IsLoading, "the fleet profile");
            return main;
        }

        /// <summary>Opens a picker with the command, picks the entry whose text is given and waits for the command to end.</summary>
        async Task PickAsync(Func<Task> command, string text)
        {
            var before = program.Presenter.Shown.Count;
            // The command keeps running while the picker is open. It is awaited last, after the
            // pick, so its own handling of the choice has finished when this returns.
            var running = command();
            var picker = await program.NextScreenAsync<BaseSelectionViewModel>(before);
            // The picker's items can fill in after it is shown, so the entry is waited for before
            // it is tapped.
            await WaitForAsync(() => picker.FilteredItems.Any(i => i.DisplayText == text), text + " in the picker");
            // The same command a row tap uses: it picks the item and saves it in one step.
            await picker.ItemClickAndSaveCommand.ExecuteAsync(picker.FilteredItems.First(i => i.DisplayText == text));
            await running;
        }

        [Fact]
        public async Task AllFleets_ListsEveryFleetOfTheCompany()
        {
            await program.SignInAsync();
            var fleets = await program.ScreenAsync<FleetsPageViewModel>();

            await fleets.AllFleetButtonCommand.ExecuteAsync();

            Assert.False(fleets.IsLoading);
            Assert.False(fleets.IsGridHidden);
            // The expected names come straight from the server store, so the check follows
            // whatever fleets are seeded there.
            var names = program.Server.Store.Items("Fleet").Select(f => DataStore.Text(f["Name"]));
            // Both sides are sorted, so only the set of names and their count are compared, not
            // the list order.
            Assert.Equal(names.OrderBy(n => n), fleets.FleetItems.Select(i => i.FleetModel.Name).OrderBy(n => n));
        }

        [Fact]
        public async Task TyreDatabase_StatusPickerListsTheFleetsStatuses()
        {
            var main = await OpenDownloadedDemoFleetAsync();
            await WaitForAsync(() => main.ModuleInfo != null && main.TrackerHomeViewModel != null, "the fleet's tabs");
            // Switches the main page to its tracker tab, whose tiles then load.
            main.Navigate("Tracker");
            var tracker = main.TrackerHomeViewModel;
            await WaitForAsync(() => tracker.IsRegisterTireVisible && !tracker.IsLoading, "the tracker tiles");

            var database = await OpenAsync<TrackedTireDatabaseViewModel>(() => tracker.TireDatabaseCommand.ExecuteAsync());
            await WaitForAsync(() => database.TireTypes != null && !database.IsLoading, "the tyre database");

            // Both of these statuses must be on offer for the Demo Fleet.
            Assert.Contains(TrackedTireStatus.InStock, database.TireTypes);
            Assert.Contains(TrackedTireStatus.OnVehicle, database.TireTypes);
            // The status selected when the screen opens must be one of the statuses offered.
            Assert.Contains(database.SelectedTireType.Value, database.TireTypes);
            await ((IMvxAsyncCommand)database.GoBackCommand).ExecuteAsync();
        }

        /// <summary>Size, brand and pattern are picked in the search list the page's fields open; Next, then Save.</summary>
        [Fact]
        public async Task RegisterRetread_PickedInTheSearchList_IsOnServerAndInSqlite()
        {
            var main = await OpenDownloadedDemoFleetAsync();
            // Selecting the tab through the general view model is what changes the main page's
            // header, which the next line waits for.
            main.GeneralViewModel.SelectedTab = "RETREADS";
            await WaitForAsync(() => main.SelectedHeader == "RETREADS", "the retreads tab");
            // On the retreads tab, AddCommand opens the register-retread screen.
            var register = await OpenAsync<RegisterRetreadPageViewModel>(() => main.AddCommand.ExecuteAsync());
            await WaitForAsync(() => register.Fleet != null && register.Size?.Any() == true && !register.IsLoading, "the register retread screen");
            // Used only for its search-list PickAsync; it shares this test's fixture.
            var search = new FleetVehicleTyreTests(program);

            await search.PickAsync(register, "SIZE", "295/80R22.5");
            // Each pick loads the next list (brands after a size, patterns after a brand), so
            // every pick waits for that list first.
            await WaitForAsync(() => register.Brand?.Any() == true && !register.IsLoading, "the retread brands");
            await search.PickAsync(register, "BRAND", "Retreadco");
            await WaitForAsync(() => register.Pattern?.Any() == true && !register.IsLoading, "the retread patterns");
            await search.PickAsync(register, "PATTERN", "RT-200");
            // The product is derived from the size, brand and pattern picked; the server-side
            // checks below look for id 2.
            await WaitForAsync(() => register.Product?.Id == 2, "the RT-200 product");
            register.MoveNextCommand.Execute();
            Assert.True(register.SaveVisibility);
            // Execute does not hand back the save's task, so the outcome is polled on the server.
            register.SaveNewTireCommand.Execute();

            await WaitForAsync(() => program.Server.Store.Find("FleetRetread", "RetreadProductId", "2") != null, "the retread on the server");
            var onServer = program.Server.Store.Find("FleetRetread", "RetreadProductId", "2");
            // Compared as raw JSON text, so a number 1 stored in the node gives "1".
            Assert.Equal("1", onServer["FleetId"].ToJsonString());
            // The id the server assigned, used to find the app's local copy.
            var serverId = (int)DataStore.Num(onServer["Id"]);
            FleetRetread stored = null;
            // The row is looked up by the server's id, so it is found only once the app has stored
            // the id from the server's reply.
            await WaitForAsync(() => (stored = Mvx.IoCProvider.Resolve<IFleetSqlLiteRepository>().GetFleetRetreadByIdAsync(serverId).Result) != null, "the retread in SQLite");
            Assert.Equal("295/80R22.5 RC RT-200", stored.ProductName);
            Assert.Equal(1, stored.FleetId);
        }

        /// <summary>
        /// In a tracker inspection of TRK-002, on an empty wheel: the tyre field's picker offers an unknown tyre; demounting
        /// it asks what to do with it, and "set unique id" opens the conversion to a known tyre. Converted, measured and
        /// saved, the tyre and its inspection go up through the Tracker home's Sync, which settles them.
        /// </summary>
        [Fact]
        public async Task UnknownTyre_InATrackerInspection_ConvertedToAKnownTyre_IsUploadedByTheTrackerSync()
        {
            var vehicle = new TrackerTests(program);
            var detail = await vehicle.OpenTrackedVehicleAsync("TRK-002");
            var before = program.Presenter.Shown.Count;
            _ = detail.InspectVehicleCommand.ExecuteAsync();
            var inspection = await program.NextScreenAsync<TrackerInspectionViewModel>(before);
            // The inspection may first ask for an odometer reading; either the screen finishing
            // its load or the odometer screen appearing ends this wait.
            await WaitForAsync(() => inspection.InitializeTask?.IsCompleted == true || program.Presenter.Shown.Skip(before).Any(s => s.ViewModel is OdometerCreationViewModel), "the inspection or its odometer screen");
            // If the inspection has not finished loading, the odometer screen is the one in front,
            // and 100300 is entered there.
            if (inspection.InitializeTask?.IsCompleted != true)
                await TrackerTests.EnterOdometerAsync(await program.NextScreenAsync<OdometerCreationViewModel>(before), 100300);
            // The user taps another wheel once the screen is up on its first one.
            await WaitForAsync(() => inspection.InitializeTask?.IsCompleted == true && !inspection.IsLoading && inspection.TrackedTireInspection?.MountingPositionCode == inspection.CurrentPositionCode
                && program.Presenter.Shown.Last(s => s.ViewModel == inspection).View is AndroidX.Fragment.App.Fragment { IsResumed: true }, "the inspection");
            inspection.VehicleLayoutViewModel.WheelPositions.Single(w => w.MountingCode == "2LO").OnTapCommand.Execute();
            // A TrackedTireId of 0 means no tyre is on the wheel.
            await WaitForAsync(() => inspection.CurrentPositionCode == "2LO" && !inspection.IsLoading && inspection.TrackedTireInspection?.TrackedTireId == 0, "the empty wheel 2LO");

            before = program.Presenter.Shown.Count;
            inspection.TireIdFieldTapped.Execute();
            var picker = await program.NextScreenAsync<SingleSelectionViewModel>(before);
            // The picker's footer action puts an unknown tyre on the empty wheel.
            await picker.FooterActionButtonCommand.ExecuteAsync();
            await WaitForAsync(() => inspection.IsCurrentTireUnknown, "the unknown tyre on the wheel");
            var unknown = inspection.TrackedTireFullName;
            Assert.StartsWith("UNKN-1-", unknown);
            // Demounting it offers discard, set unique id and cancel as a list: the user taps "set unique id".
            program.Answer = dialog => dialog.Items?.Count == 3 ? 1 : DefaultAnswer(dialog);
            try
            {
                before = program.Presenter.Shown.Count;
                // Not awaited: the three-item list dialog is answered with index 1 by the answer
                // set above, and that choice opens the conversion screen.
                _ = inspection.DemountToggleCommand.ExecuteAsync();
                var conversion = await program.NextScreenAsync<ConvertToKnownTireViewModel>(before);
                // The conversion starts from the unknown tyre's generated name.
                Assert.Equal(unknown, conversion.CurrentId);
                await WaitForAsync(() => conversion.InitializeTask?.IsCompleted == true, "the conversion screen loading");
                conversion.UniqueId = "KX-7731";
                before = program.Presenter.Shown.Count;
                // Kept and awaited after the casing is picked, like PickAsync.
                var picking = conversion.SelectCasingCommand.ExecuteAsync();
                var casings = await program.NextScreenAsync<SingleSelectionViewModel>(before);
                await casings.ItemClickAndSaveCommand.ExecuteAsync(casings.FilteredItems.First(i => i.DisplayText == "Roadmaster RM-250 295/80R22.5"));
                await picking;
                conversion.DotAge = "2419";
                // Save is run only once the screen reports the conversion complete.
                await WaitForAsync(() => conversion.IsValidForSave, "a complete conversion");
                await conversion.SaveCommand.ExecuteAsync();
            }
            finally
            {
                // Restored even when a step fails, because the fixture's answer applies to every
                // later test.
                program.Answer = DefaultAnswer;
            }

            await WaitForAsync(() => inspection.TrackedTireFullName == "KX-7731" && !inspection.IsCurrentTireUnknown, "the converted tyre on the wheel");
            inspection.FitmentRTD1 = 14;
            inspection.FitmentRTD2 = 14;
            inspection.FitmentPressure = 110;
            await inspection.SaveCommand.ExecuteAsync();
            // Saving closes the inspection; the test waits until it is gone from the shown
            // screens.
            await WaitForAsync(() => !program.Presenter.Shown.Any(s => s.ViewModel == inspection), "the inspection screen closing");
            await vehicle.LeaveTrackedVehicleAsync(detail);

            var tracker = (await program.ScreenAsync<MainPageViewModel>()).TrackerHomeViewModel;
            before = program.Presenter.Shown.Count;
            // The sync command runs while its page is open. The page is awaited and then watched
            // for up to 90 seconds until it closes, and the command is awaited last.
            var syncing = tracker.SyncCommand.ExecuteAsync();
            var sync = await program.NextScreenAsync<SyncPageViewModel>(before);
            await WaitForAsync(() => !program.Presenter.Shown.Any(s => s.ViewModel == sync), "the sync page closing", 90);
            Assert.False(sync.HasErrors);
            await syncing;

            var tyre = program.Server.Store.Find("TrackedTire", "TireNumber", "KX-7731");
            Assert.NotNull(tyre);
            // The last inspection sent for the converted tyre, matched on the tyre's server id.
            var sent = program.Server.Store.Items("TrackedTireInspection").Last(i => DataStore.Same(i["TrackedTireId"], DataStore.Text(tyre["Id"])));
            // Either odometer reference can be null; only the references that are set are kept, as
            // text.
            var readings = new[] { sent["LastInspectionOdometerReadingId"], sent["FitmentOdometerReadingId"] }.Where(r => r != null).Select(r => DataStore.Text(r)).ToList();
            Assert.NotEmpty(readings);
            // Each odometer reading the inspection refers to must also be on the server.
            Assert.All(readings, id => Assert.NotNull(program.Server.Store.Find("OdometerReading", "Id", id)));
            // After the sync nothing is left waiting to be uploaded.
            Assert.False(await Mvx.IoCProvider.Resolve<IUpSyncService>().CheckForUnsyncDataAsync());
        }

        [Fact]
        public async Task RetreadProductRequest_FromRegisterRetread_IsOnServer()
        {
            var main = await OpenDownloadedDemoFleetAsync();
            main.GeneralViewModel.SelectedTab = "RETREADS";
            await WaitForAsync(() => main.SelectedHeader == "RETREADS", "the retreads tab");
            var register = await OpenAsync<RegisterRetreadPageViewModel>(() => main.AddCommand.ExecuteAsync());
            await WaitForAsync(() => register.Fleet != null && register.Size?.Any() == true, "the register retread screen");
            // The request screen opens from the register-retread screen, not from the fleet.
            var request = await OpenAsync<RequestRetreadPageViewModel>(() => register.RequestProductRetreadButtonClickCommand.ExecuteAsync());
            await WaitForAsync(() => request.RetreadSizes?.Any() == true, "the retread sizes");

            await PickAsync(() => request.SearchCommand.ExecuteAsync("SIZE"), "295/80R22.5");
            await PickAsync(() => request.SearchCommand.ExecuteAsync("BRAND"), "Retreadco");
            await PickAsync(() => request.SearchCommand.ExecuteAsync("PATTERN"), "RT-200");
            var before = program.Presenter.Shown.Count;
            // Product categories use a multi-selection list: select the first item, Save, then let
            // the command end.
            var choosing = request.SearchCommand.ExecuteAsync("PRODUCT_CATEGORY");
            var categories = await program.NextScreenAsync<BaseMultiSelectionViewModel>(before);
            await WaitForAsync(() => categories.FilteredItems.Any(), "the product categories");
            await categories.ItemSelectedCommand.ExecuteAsync(categories.FilteredItems.First());
            await categories.SaveCommand.ExecuteAsync();
            await choosing;
            // An 8-character random suffix makes the comment unique, so the lookup by Comment
            // matches only this request even if the shared store holds others.
            var comment = "retread " + Guid.NewGuid().ToString("N").Substring(0, 8);
            request.Comment = comment;
            request.RetreadOTD = 18;
            // Execute does not return the save's task, so the request is polled on the server.
            request.SaveCommand.Execute();

            await WaitForAsync(() => program.Server.Store.Find("RetreadProductPending", "Comment", comment) != null, "the request on the server");
            var sent = program.Server.Store.Find("RetreadProductPending", "Comment", comment);
            Assert.Equal("2", DataStore.Text(sent["PatternId"]));
            Assert.Equal("RT-200", DataStore.Text(sent["Pattern"]));
        }
    }
}
