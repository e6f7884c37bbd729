/*
 * Drives the app's view models through the screens a user would visit, then checks the device's
 * services and the test server's data store. Each test signs in, reaches the Demo Fleet, creates
 * an inspection that is stored on the device, runs the fleet page's upload-all command, and
 * compares the records before and after. Many commands are started without being awaited; the test
 * instead awaits the next screen through ScreenAsync and polls for results with WaitForAsync or
 * Eventually. The tests share the ProgramFixture's presenter, server store and signed-in state.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

using Belvabex.Common.App.Core.ViewModels.Selection;
using Belvabex.ToolboxTouch.App.Core.ViewModels;
using Belvabex.ToolboxTouch.App.Core.ViewModels.NavigationArgs;
using Belvabex.ToolboxTouch.App.Core.ViewModels.UntrackedInspections;
using Belvabex.ToolboxTouch.App.Core.ViewModels.YardCheck.PerformanceTracking;
using Belvabex.ToolboxTouch.App.Core.ViewModels.YardCheck.Vehicles;
using Belvabex.ToolboxTouch.Domain.Interfaces.Providers;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Services.Providers;

using MvvmCross;
using MvvmCross.Commands;

using Server;

using Xunit;

using static Belvabex.ToolboxTouch.Tests.Program.ProgramFixture;

namespace Belvabex.ToolboxTouch.Tests.Program
{
    /// <summary>
    /// Inspections as the user makes them at a depot of the Demo Fleet: in service (and its upload), out of
    /// service (scrapped tyres) and yard checks.
    /// </summary>
    [Collection(ProgramCollection.Name)]
    public class InspectionUploadTests
    {
        /// <summary>
        /// Supplied by xUnit from the collection fixture, so every test class in ProgramCollection
        /// shares this one program instance and its state.
        /// </summary>
        readonly ProgramFixture program;

        public InspectionUploadTests(ProgramFixture program) => this.program = program;

        /// <summary>The Demo Fleet's depot list, as the In Service tab of the fleet's main page builds it.</summary>
        async Task<DepotsPageViewModel> InServiceDepotsAsync()
        {
            await program.SignInAsync();
            var fleets = await program.ScreenAsync<FleetsPageViewModel>();
            var fleet = fleets.Fleets.Single(f => f.Name == "Demo Fleet");
            // The depot list is built straight from the IoC container rather than navigated to.
            // Prepare must run before Initialize, as MvvmCross navigation would call them, so the
            // fleet id is set before loading starts.
            var depots = Mvx.IoCProvider.IoCConstruct<DepotsPageViewModel>();
            depots.Prepare(DepotNavigationArgs.ForUntrachedInspection(fleet.Id));
            await depots.Initialize();
            return depots;
        }

        /// <summary>In Service tab → the depot's vehicles → a vehicle's summary.</summary>
        async Task<(DepotsPageViewModel, UntrackedInspectionVehiclesViewModel, UntrackedInspectionVehicleSummaryViewModel)> VehicleSummaryAsync(string number)
        {
            var depots = await InServiceDepotsAsync();
            // The command's task is discarded; the vehicle screen it opens is awaited on the next
            // line instead.
            _ = depots.DepotsNavigationCommand.ExecuteAsync(depots.DepotsColl.First());
            var vehicles = await program.ScreenAsync<UntrackedInspectionVehiclesViewModel>();
            // The vehicles load asynchronously. The null-conditional Count makes the condition
            // false while Vehicles is still null.
            await WaitForAsync(() => !vehicles.IsLoading && vehicles.Vehicles?.Count > 0, "the depot's vehicles");
            // Single throws if no vehicle, or more than one, shows the requested number.
            _ = vehicles.VehicleSelectedCommand.ExecuteAsync(vehicles.Vehicles.OfType<UntrackedInspectionVehicleViewModel>().Single(v => v.MainText == number));
            var summary = await program.ScreenAsync<UntrackedInspectionVehicleSummaryViewModel>();
            // Awaiting InitializeTask makes sure SubViewModels is filled before callers read it.
            await summary.InitializeTask.Task;
            return (depots, vehicles, summary);
        }

        /// <summary>Closes the vehicle summary and the depot's vehicle list, as the back button does.</summary>
        static async Task LeaveAsync(UntrackedInspectionVehiclesViewModel vehicles, UntrackedInspectionVehicleSummaryViewModel summary)
        {
            // The summary is closed before the vehicle list, reversing the order in which they
            // were opened.
            await ((IMvxAsyncCommand)summary.GoBackCommand).ExecuteAsync();
            await vehicles.GoBackCommand.ExecuteAsync();
        }

        [Fact]
        public async Task InServiceInspection_IsSavedOffline_ThenUploadSendsItAndMarksItSent()
        {
            var (depots, vehicles, summary) = await VehicleSummaryAsync("TRK-001");
            // The summary's sub view models are grouped, so they are flattened to find its one
            // tyre collection.
            var tyres = summary.SubViewModels.SelectMany(g => g).OfType<Belvabex.ToolboxTouch.App.Core.Models.UntrackedInspection.UntrackedInspectionCollection>().Single();
            var listed = tyres.InspectionCollectionGoup.ToList();
            _ = summary.CreateInspectionCommand.ExecuteAsync();
            var page = await program.ScreenAsync<UntrackedInspectionPageViewModel>();
            await page.InitializeTask.Task;
            // A comment such as "in service 3f2a9c1b" is unique to this run, so the inspection can
            // be told apart from others in the local and server stores.
            var comment = "in service " + Guid.NewGuid().ToString("N").Substring(0, 8);
            page.Comment = comment;
            // The date is set only if the page left it null. Next(30, 3000) returns 30 to 2999;
            // for example, 100 gives today minus 100 days.
            page.InspectionDateTime ??= DateTime.Today.AddDays(-new Random().Next(30, 3000));
            await page.MoveNextCommand.ExecuteAsync();
            var details = await program.ScreenAsync<UntrackedInspectionDetailsViewModel>();
            // The details screen is usable only once its inspection detail and current wheel
            // position are both loaded.
            await WaitForAsync(() => !details.IsLoading && details.UntrackedInspectionDetail != null && details.CurrentPositionCode != null, "the inspection details");
            // The tread depth is entered as text. It is checked later as the number 9, both
            // locally and on the server.
            details.StrRTD1 = "9";
            // Execute does not return a task, so the save is observed through the details screen
            // leaving the presenter.
            details.SaveInspectionCommand.Execute();
            await WaitForAsync(() => !program.Presenter.Shown.Any(s => s.ViewModel == details), "the details screen closing after the save");
            // The vehicle summary, resumed under the closed inspection, lists its tyres again, now with an inspection.
            await WaitForAsync(() => !summary.IsLoading && tyres.HasInspection && tyres.InspectionCollectionGoup.Any() && !tyres.InspectionCollectionGoup.Intersect(listed).Any(), "the summary showing the inspection");

            var inspections = Mvx.IoCProvider.Resolve<IUntrackedInspectionService>();
            var saved = (await inspections.GetDepotInspectionAsync(depots.DepotsColl.First().Id)).Single(i => i.Comment == comment);
            Assert.True(saved.Id < 0);
            Assert.Contains(await inspections.GetUntrackedInspectionDetails(saved.Id), d => d.RTD1 == 9);
            // Both the inspection service and the up-sync service must report pending data before
            // the upload.
            Assert.True(await inspections.IsSyncUpRequiredAsync());
            Assert.True(await Mvx.IoCProvider.Resolve<IUpSyncService>().CheckForUnsyncDataAsync());

            var fleets = await program.ScreenAsync<FleetsPageViewModel>();
            // The upload is awaited, so the server and local checks below run after it finishes.
            await fleets.HamburgerUploadAllCommand.ExecuteAsync();

            // DataStore.Text and DataStore.Num read values out of the server store's JSON nodes.
            var onServer = program.Server.Store.Items("UntrackedInspection").Single(i => DataStore.Text(i["Comment"]) == comment);
            Assert.Contains(onServer["Details"].AsArray(), d => DataStore.Num(d["RTD1"]) == 9);
            // The record is read again after the upload to compare its id with the server's.
            var sent = (await inspections.GetDepotInspectionAsync(depots.DepotsColl.First().Id)).Single(i => i.Comment == comment);
            Assert.False(await inspections.IsSyncUpRequiredAsync());
            Assert.Equal((int)DataStore.Num(onServer["Id"]), sent.Id);
            await LeaveAsync(vehicles, summary);
        }

        /// <summary>The in-service details of the Tirematics vehicle open on its first tyre, rated against the vehicle's standard.</summary>
        [Fact]
        public async Task InServiceDetails_OfTheTirematicsVehicle_OpenOnItsFirstTyre()
        {
            // The in-service flow runs again, this time for TPMS-003.
            var (_, vehicles, summary) = await VehicleSummaryAsync("TPMS-003");
            _ = summary.CreateInspectionCommand.ExecuteAsync();
            var page = await program.ScreenAsync<UntrackedInspectionPageViewModel>();
            await page.InitializeTask.Task;
            page.InspectionDateTime ??= DateTime.Today.AddDays(-new Random().Next(30, 3000));
            await page.MoveNextCommand.ExecuteAsync();
            var details = await program.ScreenAsync<UntrackedInspectionDetailsViewModel>();
            await WaitForAsync(() => !details.IsLoading && details.UntrackedInspectionDetail != null && details.CurrentPositionCode != null, "the inspection details");

            // The test expects this vehicle's individual id to be 3.
            Assert.Equal(3, details.UntrackedInspection.IndividualVehicleId);
            Assert.NotNull(details.PressureCondition);
            // Next goes to the wheel the layout names next for the seeded user (reads anticlockwise, inner first).
            var next = DataStore.Text(program.Server.Store.Find("VehicleLayoutMountingPosition", "MountingPositionCode", details.CurrentPositionCode)["NextMountingPositionCodeAntiClockwiseInner"]);
            // MoveNext is fired synchronously, so the test waits for the position to change and
            // loading to end.
            details.MoveNextCommand.Execute();
            await WaitForAsync(() => details.CurrentPositionCode == next && !details.IsLoading, "the next wheel, " + next);

            // Back without saving: the inspection page again, where Discard closes it.
            await ((IMvxAsyncCommand)details.GoBackCommand).ExecuteAsync();
            // Going back from the details screen without saving returns to the inspection page.
            var again = await program.ScreenAsync<UntrackedInspectionPageViewModel>();
            // On this page GoBack discards the unsaved inspection.
            again.GoBackCommand.Execute();
            // The test waits until neither inspection screen is shown before closing the summary
            // and list.
            await WaitForAsync(() => !program.Presenter.Shown.Any(s => s.ViewModel is UntrackedInspectionPageViewModel || s.ViewModel is UntrackedInspectionDetailsViewModel), "the inspection screens closing");
            await LeaveAsync(vehicles, summary);
        }

        /// <summary>Answers the picker the app opened with the item whose id is given.</summary>
        async Task PickAsync(int id)
        {
            var picker = await program.ScreenAsync<BaseSelectionViewModel>();
            // The picker's items may still be loading, so the test waits for the id to appear.
            // First then takes the first matching item.
            await WaitForAsync(() => picker.FilteredItems.Any(i => i.Id == id), "item " + id + " in the picker");
            await picker.ItemClickAndSaveCommand.ExecuteAsync(picker.FilteredItems.First(i => i.Id == id));
        }

        /// <summary>Hands the camera a new photo file (the next one the app takes) and returns its bytes.</summary>
        internal static byte[] HandPhoto()
        {
            // The photo content is the 16 bytes of a new Guid, so each run's photo is distinct. A
            // second Guid names the file in TestEnvironment.Home.
            var bytes = Guid.NewGuid().ToByteArray();
            var file = Path.Combine(TestEnvironment.Home, Guid.NewGuid() + ".jpg");
            File.WriteAllBytes(file, bytes);
            ((MediaProvider)Mvx.IoCProvider.Resolve<IMediaProvider>()).HandPhoto(file);
            return bytes;
        }

        [Fact]
        public async Task OutOfServiceInspection_OfAScrappedTyre_IsStoredOnTheDevice_ThenUploadSettlesItAndSendsItsPhoto()
        {
            await program.SignInAsync();
            var fleet = (await program.ScreenAsync<FleetsPageViewModel>()).Fleets.Single(f => f.Name == "Demo Fleet");
            var locations = Mvx.IoCProvider.IoCConstruct<ScrappedInspectionLocationsViewModel>();
            // The fleet id must be set before ViewAppearing starts loading the depots.
            locations.SetFleetId(fleet.Id);
            locations.ViewAppearing(); // as the Out Service tab's fragment does when it comes up
            await WaitForAsync(() => locations.HasDepots, "the fleet's depots");
            var depot = locations.Depots.First();
            locations.ItemSelectedCommand.Execute(depot);
            var unsent = await program.ScreenAsync<UnsentScrappedInspectionViewModel>();
            await unsent.InitializeTask.Task;
            // The new group page is awaited as a screen below; its SaveCommand then opens the
            // details page.
            await ((IMvxAsyncCommand)unsent.AddNewCommand).ExecuteAsync();
            var group = await program.ScreenAsync<AddScrappedInspectionGroupPageViewModel>();
            await group.InitializeTask.Task;
            await ((IMvxAsyncCommand)group.SaveCommand).ExecuteAsync();
            var details = await program.ScreenAsync<ScrappedInspectionDetailsPageViewModel>();
            await details.InitializeTask.Task;
            // Tyre numbers like "OOS-1a2b3c4d" make the scrapped inspection unique to this run.
            var tyre = "OOS-" + Guid.NewGuid().ToString("N").Substring(0, 8);
            details.ScrappedInspectionRecord.TireNumber = tyre;
            _ = ((IMvxAsyncCommand)details.ShowConditionsCommand).ExecuteAsync();
            await PickAsync(3);
            _ = ((IMvxAsyncCommand)details.SelectCasingCommand).ExecuteAsync();
            await PickAsync(details.FleetNewTires.Single().Id);
            var photoBytes = HandPhoto();
            // The photo-page command's task is kept and awaited only after Done. By then the photo
            // screen has finished and the command can complete.
            var photoPage = ((IMvxAsyncCommand)details.NavigateToScrappedInspectionPhotoPageCommand).ExecuteAsync();
            var photos = await program.ScreenAsync<ScrappedInspectionPhotoViewModel>();
            await photos.InitializeTask.Task;
            await ((IMvxAsyncCommand)photos.TakePhotoCommand).ExecuteAsync();
            await ((IMvxAsyncCommand)photos.DoneCommand).ExecuteAsync();
            await photoPage;
            // The save is not awaited, so the stored record is polled for with Eventually.
            details.SaveExistingScrappedInspectionCommand.Execute();

            var scrapped = Mvx.IoCProvider.Resolve<IScrappedInspectionService>();
            // The test polls until the inspection with this tyre number shows up in the group, or
            // times out after 30 seconds.
            var stored = await Eventually(async () => (await scrapped.GetScrappedInspectionsByGroupAsync(group.ScrappedInspectionGroup)).SingleOrDefault(i => i.TireNumber == tyre), "the scrapped inspection in SQLite");
            Assert.Equal(3, stored.DamageId);
            Assert.Equal(1, stored.FleetNewTireId);
            // A negative id marks the inspection as stored on the device before upload.
            Assert.True(stored.Id < 0);
            Assert.Contains(await scrapped.GetScrappedInspectionGroupsAsync(depot.Id), g => g.Id == group.ScrappedInspectionGroup.Id);

            await (await program.ScreenAsync<FleetsPageViewModel>()).HamburgerUploadAllCommand.ExecuteAsync();
            // After the upload, no data is left waiting to be sent.
            Assert.False(await Mvx.IoCProvider.Resolve<IUpSyncService>().CheckForUnsyncDataAsync());
            var onServer = program.Server.Store.Items("ScrappedInspection").Single(i => DataStore.Text(i["TireNumber"]) == tyre);
            // The group is read back by the server's group id, so this also checks that the local
            // group took the server's id. Assert.Single requires exactly one inspection in it.
            var sent = Assert.Single(await scrapped.GetScrappedInspectionsByGroupAsync(await scrapped.GetScrappedInspectionGroupByIdAsync((int)DataStore.Num(onServer["ScrappedInspectionGroupId"]))));
            Assert.Equal((int)DataStore.Num(onServer["Id"]), sent.Id);
            var photo = Assert.Single(await scrapped.GetScrappedInspectionPhotosAsync(sent.Id));
            // After upload the photo must have a positive id and no longer be flagged as updated.
            Assert.True(photo.Id > 0 && !photo.IsUpdated);
            // The server keeps the photo under "photo:" plus its surrogate id; its bytes must
            // match those handed to the camera.
            Assert.Equal(photoBytes, program.Server.Store.GetPhoto("photo:" + photo.SurrogateId));
        }

        [Fact]
        public async Task YardCheck_ForTheDepot_IsStoredAndListedAsUnsent_ItsPerformanceTrackedTyreGoesUpWithIt()
        {
            await program.SignInAsync();
            var fleet = (await program.ScreenAsync<FleetsPageViewModel>()).Fleets.Single(f => f.Name == "Demo Fleet");
            var locations = Mvx.IoCProvider.IoCConstruct<YardCheckLocationsViewModel>(); // the Yard Check tab, as MainPage builds it
            locations.SetFleetId(fleet.Id);
            // Initialize runs before ViewAppearing, in the order a shown screen would get them.
            await locations.Initialize();
            locations.ViewAppearing();
            // The search text is set before the depots finish loading. The wait below still
            // expects depots to be listed.
            locations.DepotsSearchText = "Main"; // typed while the depots are still loading
            await WaitForAsync(() => locations.HasDepots, "the fleet's depots");
            var depot = locations.Depots.First();
            _ = locations.ItemSelectedCommand.ExecuteAsync(depot);
            var unsent = await program.ScreenAsync<UnsentYardCheckViewModel>();
            await unsent.InitializeTask.Task;
            _ = ((IMvxAsyncCommand)unsent.AddNewCommand).ExecuteAsync();
            var add = await program.ScreenAsync<AddYardCheckPageViewModel>();
            await add.InitializeTask.Task;
            var participant = "yard " + Guid.NewGuid().ToString("N").Substring(0, 8);
            add.UntrackedVehicleInspectionGroup.Participant = participant;
            // Both check switches are turned off on the group before it is saved.
            add.UntrackedVehicleInspectionGroup.PressureCheckNeeded = add.UntrackedVehicleInspectionGroup.PullPointCheckNeeded = false; // the two switches off
            add.YardCheckDate = DateTime.Today.AddDays(-new Random().Next(1, 3000));
            await ((IMvxAsyncCommand)add.SaveCommand).ExecuteAsync();
            var vehicles = await program.ScreenAsync<YardCheckVehiclesViewModel>();

            var inspections = Mvx.IoCProvider.Resolve<IUntrackedInspectionService>();
            var stored = (await inspections.GetInspectionGroups(depot.Id)).Single(g => g.Participant == participant);
            Assert.True(stored.Id < 0);
            Assert.Equal(add.YardCheckDate, stored.Date);

            // A tyre of TRK-001 starts performance tracking on the yard check; the upload sends it with the inspection.
            await Task.Delay(1000); // the list loads first (its search waits half a second for typing to pause)
            vehicles.VehiclesSearchText = "TRK-001";
            await WaitForAsync(() => vehicles.Vehicles?.OfType<YardCheckVehicleViewModel>().Any(v => v.MainText == "TRK-001") == true, "TRK-001 found");
            _ = vehicles.VehicleSelectedCommand.ExecuteAsync(vehicles.Vehicles.OfType<YardCheckVehicleViewModel>().Single(v => v.MainText == "TRK-001"));
            var inspection = await program.ScreenAsync<YardCheckInspectionViewModel>();
            await inspection.InitializeTask.Task;
            _ = inspection.PerformanceTrackingOdometerCommand.ExecuteAsync();
            var odometer = await program.ScreenAsync<PerformanceTrackingOdometerCreationViewModel>();
            await odometer.InitializeTask.Task;
            // An odometer reading is saved first; the wait below expects it to turn tracking on
            // for the inspection.
            odometer.Odometer = 123456;
            await odometer.SaveCommand.ExecuteAsync();
            await WaitForAsync(() => inspection.HasPerformanceTrackingOdometerReading, "tracking on");
            var cell = inspection.DisplayedInspections.First();
            _ = cell.LaunchPerformanceTrackingCommand.ExecuteAsync();
            var tracking = await program.ScreenAsync<PerformanceTrackingPageViewModel>();
            await tracking.InitializeTask.Task;
            // Size, brand and pattern are each chosen through a picker answered by display text,
            // one at a time.
            foreach (var (command, text) in new[] { (tracking.SelectTireSizeCommand, "295/80R22.5"), (tracking.SelectTireBrandCommand, "Roadmaster"), (tracking.SelectTirePatternCommand, "RM-250") })
            {
                _ = command.ExecuteAsync();
                var picker = await program.ScreenAsync<BaseSelectionViewModel>();
                await WaitForAsync(() => picker.FilteredItems.Any(i => i.DisplayText == text), text + " in the picker");
                await picker.ItemClickAndSaveCommand.ExecuteAsync(picker.FilteredItems.First(i => i.DisplayText == text));
                // The test waits until one of the three selected texts on the tracking page shows
                // the chosen value.
                await WaitForAsync(() => new[] { tracking.SelectedTireSizeText, tracking.SelectedTireBrandText, tracking.SelectedTirePatternText }.Contains(text), text + " on the tracking page");
            }
            await tracking.SaveCommand.ExecuteAsync();
            await WaitForAsync(() => !program.Presenter.Shown.Any(s => s.ViewModel == tracking), "the tracking page closing");
            // The inspection is saved only after the tracking page has closed.
            await ((IMvxAsyncCommand)inspection.SaveInspectionCommand).ExecuteAsync();
            await WaitForAsync(() => !program.Presenter.Shown.Any(s => s.ViewModel == inspection), "the yard check inspection closing");
            await (await program.ScreenAsync<FleetsPageViewModel>()).HamburgerUploadAllCommand.ExecuteAsync();
            // Single requires exactly one server tyre at the tracked mounting position.
            var tyre = program.Server.Store.Items("PerformanceTrackingTire").Single(t => DataStore.Text(t["MountingPositionCode"]) == cell.MountingPosition.MountingPositionCode);
            Assert.True(DataStore.Num(tyre["Id"]) > 0);
            // At least one uploaded detail must hold a tracking inspection whose first entry
            // points at that tyre's server id.
            Assert.Contains(program.Server.Store.Items("UntrackedInspectionDetail"), d => d["PerformanceTrackingInspection"] is JsonArray a && a.Count > 0 && DataStore.Num(a[0]["PerformanceTrackingTireId"]) == DataStore.Num(tyre["Id"]));
            await vehicles.GoBackCommand.ExecuteAsync();
            // ViewAppearing is called by hand, as when the unsent list is shown again, so the list
            // reloads and is expected to still hold this yard check after upload.
            unsent.ViewAppearing(); // back on the list of unsent yard checks
            await WaitForAsync(() => unsent.YardChecks.Any(y => y.UntrackedVehicleInspectionGroup.Participant == participant), "the yard check in the unsent list");
        }

        /// <summary>
        /// Calls read every 100 ms until it returns a non-null value. After the deadline it throws
        /// a TimeoutException carrying the given description. The value is checked before the
        /// deadline, so a result found on the last read is still returned. With the default 30
        /// seconds that is about 300 reads.
        /// </summary>
        static async Task<T> Eventually<T>(Func<Task<T>> read, string what, int seconds = 30) where T : class
        {
            var until = DateTime.UtcNow.AddSeconds(seconds);
            while (true)
            {
                var value = await read();
                if (value != null) return value;
                if (DateTime.UtcNow > until) throw new TimeoutException(what);
                await Task.Delay(100);
            }
        }
    }
}
