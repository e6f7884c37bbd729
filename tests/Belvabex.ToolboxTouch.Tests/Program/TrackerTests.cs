/*
 * Drives the tracker screens of the running app through their view models and checks what lands in
 * the device's SQLite file and, for one inspection, on the fake server. Each step counts the
 * entries of Presenter.Shown, fires a command without awaiting it and then looks only past that
 * count for the screen it opened, so an older screen of the same type is never taken.
 * OpenTrackedVehicleAsync fills the locations and vehicles fields that LeaveTrackedVehicleAsync
 * later backs out of, so the two must be called in that order on the same instance. Pickers are
 * answered by PickAsync and odometer prompts by EnterOdometerAsync.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

using Belvabex.Common.App.Core.ViewModels.Selection;
using Belvabex.ToolboxTouch.App.Core.ViewModels;
using Belvabex.ToolboxTouch.App.Core.ViewModels.Tracker.ConvertToKnownTire;
using Belvabex.ToolboxTouch.App.Core.ViewModels.Tracker.Inspection;
using Belvabex.ToolboxTouch.Domain.Enums;
using Belvabex.ToolboxTouch.Domain.Model;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Interfaces.SqlLite;

using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Platforms.Android.Binding.Views;

using Server;

using Xunit;

using static Belvabex.ToolboxTouch.Tests.Program.ProgramFixture;

namespace Belvabex.ToolboxTouch.Tests.Program
{
    /// <summary>
    /// The tracker jobs as the user does them on the Demo Fleet's Tracker tab: register a tracked tyre, rotate
    /// the tyres of a tracked vehicle; the result is read from the SQLite file.
    /// </summary>
    [Collection(ProgramCollection.Name)]
    public class TrackerTests
    {
        /// <summary>
        /// One running app shared by every class in the collection; xUnit runs those tests one
        /// after another, which is why each test backs out of the screens it opened.
        /// </summary>
        readonly ProgramFixture program;

        public TrackerTests(ProgramFixture program) => this.program = program;

        /// <summary>Shows all fleets and taps the Demo Fleet, then its Tracker tab (as MainPageActivity does).</summary>
        async Task<TrackerHomeViewModel> OpenTrackerTabAsync()
        {
            var main = await program.OpenDemoFleetAsync(); // waits for the fleet's one-time download where it is offered
            // Navigate needs the tab view models in place, so both ModuleInfo and
            // TrackerHomeViewModel are awaited first.
            await WaitForAsync(() => main.ModuleInfo != null && main.TrackerHomeViewModel != null, "the fleet's tabs");
            main.Navigate("Tracker");
            // The register tile showing with loading finished is taken as the sign that the tab is
            // ready for its commands.
            await WaitForAsync(() => main.TrackerHomeViewModel.IsRegisterTireVisible && !main.TrackerHomeViewModel.IsLoading, "the tracker tiles");
            return main.TrackerHomeViewModel;
        }

        /// <summary>Answers the picker the app opened with the entry whose text is given.</summary>
        async Task PickAsync(int before, string text)
        {
            // before is the Shown count taken just ahead of the command that opens the picker, so
            // only pickers opened by that command count.
            await WaitForAsync(() => program.Presenter.Shown.Skip(before).Any(s => s.ViewModel is BaseSelectionViewModel), "a picker");
            // Last takes the newest picker if more than one has opened since the count.
            var picker = program.Presenter.Shown.Skip(before).Select(s => s.ViewModel).OfType<BaseSelectionViewModel>().Last();
            // The items load after the screen appears, so the entry is waited for rather than
            // expected at once.
            await WaitForAsync(() => picker.FilteredItems.Any(i => i.DisplayText == text), text + " in the picker");
            await picker.ItemClickAndSaveCommand.ExecuteAsync(picker.FilteredItems.First(i => i.DisplayText == text));
        }

        [Fact]
        public async Task RegisterTrackedTire_FromTheTrackerTab_IsStoredInStockAndPendingUpload()
        {
            var tracker = await OpenTrackerTabAsync();
            // Counted before the command so the register screen is found among the entries it
            // adds.
            var before = program.Presenter.Shown.Count;
            _ = tracker.RegisterTireCommand.ExecuteAsync();
            await WaitForAsync(() => program.Presenter.Shown.Skip(before).Any(s => s.ViewModel is RegisterTrackedTireViewModel), "the register screen");
            var page = program.Presenter.Shown.Skip(before).Select(s => s.ViewModel).OfType<RegisterTrackedTireViewModel>().Last();
            await WaitForAsync(() => page.PurchaseCategories.Any() && !page.IsLoading, "the register screen loading");
            // A fresh number each run, since the SQLite file outlives a single test and a repeated
            // number could match a tyre stored earlier.
            var number = "TT-" + Guid.NewGuid().ToString("N").Substring(0, 8);

            // Called directly, as the tyre id field's change handler does when the user types.
            await page.OnTireIdChanged(number);
            // The count is taken again before each picker, because every screen opened so far is
            // still in Shown.
            before = program.Presenter.Shown.Count;
            _ = page.SelectDepotCommand.ExecuteAsync();
            await PickAsync(before, "MAIN");
            before = program.Presenter.Shown.Count;
            _ = page.SelectCasingCommand.ExecuteAsync();
            await PickAsync(before, "Roadmaster RM-250 295/80R22.5");
            await WaitForAsync(() => page.CanSaveRegistrations, "a complete form");
            await page.SaveNewTireCommand.ExecuteAsync();

            // The tyre is read back by the random number, so only this run's tyre can match.
            var stored = await Mvx.IoCProvider.Resolve<ITrackedTireSqlLiteRepository>().GetTrackedTireByNumberAsync(number);
            Assert.NotNull(stored);
            // A negative id and IsUpdated together mark a tyre made on the device and not yet
            // uploaded.
            Assert.True(stored.Id < 0);
            Assert.True(stored.IsUpdated);
            // The picked MAIN depot and Roadmaster casing are expected to carry id 1 in the
            // fleet's data.
            Assert.Equal(1, stored.FleetDepotId);
            Assert.Equal(1, stored.FleetNewTireId);
            Assert.Equal((byte)TrackedTireStatus.InStock, stored.Status);
            // Saving closes the register screen.
            Assert.DoesNotContain(program.Presenter.Shown, s => s.ViewModel == page);
        }

        /// <summary>
        /// A placeholder tyre given its unique id as the tracker inspection offers it ("Set unique id"), marked as
        /// retreaded: its retread history is stored for that tyre, pending upload.
        /// </summary>
        [Fact]
        public async Task ConvertToKnownTire_Retreaded_StoresItsRetreadHistoryForTheTyre()
        {
            // Only brings the app to the Demo Fleet's tracker tab; the returned view model is not
            // needed here.
            await OpenTrackerTabAsync();
            var vehicle = await Mvx.IoCProvider.Resolve<IVehicleService>().GetVehicleAsync(2);
            // Makes a placeholder tyre on vehicle 2's 1L position, the tyre the conversion screen
            // is given.
            var placeholder = await Mvx.IoCProvider.Resolve<IUnknownTireService>().GenerateUnknownTire(1, vehicle, "1L");
            var before = program.Presenter.Shown.Count;
            // The navigation task yields the converted TrackedTire when the screen returns, so it
            // is kept and awaited only after saving.
            var converted = Mvx.IoCProvider.Resolve<MvvmCross.Navigation.IMvxNavigationService>()
                .Navigate<ConvertToKnownTireViewModel, ConvertToKnownTireArgs, TrackedTire>(new ConvertToKnownTireArgs(1, placeholder));
            var page = await program.NextScreenAsync<ConvertToKnownTireViewModel>(before);
            page.UniqueId = "TT-" + Guid.NewGuid().ToString("N").Substring(0, 8);
            before = program.Presenter.Shown.Count;
            _ = page.SelectCasingCommand.ExecuteAsync();
            await PickAsync(before, "Roadmaster RM-250 295/80R22.5");
            page.IsRetread = true;
            before = program.Presenter.Shown.Count;
            _ = page.SelectRetreadProductCommand.ExecuteAsync();
            await PickAsync(before, "295/80R22.5 RC RT-100");
            await WaitForAsync(() => page.IsValidForSave, "a complete form");
            await page.SaveCommand.ExecuteAsync();
            // The conversion keeps the placeholder's id rather than making a new tyre.
            Assert.Equal(placeholder.Id, (await converted).Id);

            var pending = await Mvx.IoCProvider.Resolve<ITrackedTireSqlLiteRepository>().GetLocalUpdatedTrackedTireRetreadHistory();
            // Single with a predicate fails if the tyre has no pending history or more than one.
            var history = Assert.Single(pending, h => h.TrackedTireId == placeholder.Id);
            // The picked retread product is expected to be the fleet retread with id 1.
            Assert.Equal(1, history.FleetRetreadId);
        }

        /// <summary>On the rotation screen, taps a position and picks in the selection screen the entry chosen.</summary>
        async Task MoveAsync(TrackerTireRotationViewModel rotation, string position, Func<TrackerTireRotationSelectionViewModel, TrackerTireRotationModel> pick)
        {
            var before = program.Presenter.Shown.Count;
            // The tap's task is kept and awaited last, so the test can first answer the selection
            // screen it opens.
            var tapped = rotation.MountingPositionSelectionCommand.ExecuteAsync(rotation.MountingPositions.Single(p => p.MountingPositionCode == position));
            var selection = await program.NextScreenAsync<TrackerTireRotationSelectionViewModel>(before);
            await selection.MountingPositionSelectionCommand.ExecuteAsync(pick(selection));
            await tapped;
        }

        /// <summary>
        /// Set by OpenTrackedVehicleAsync and read by LeaveTrackedVehicleAsync; they stay null
        /// until a vehicle has been opened.
        /// </summary>
        TrackerLocationsViewModel locations;
        TrackerVehiclesViewModel vehicles;

        /// <summary>
        /// Leaves the vehicle's detail screen, the depot's vehicles and the depot list, as the back button does.
        /// </summary>
        internal async Task LeaveTrackedVehicleAsync(TrackerVehicleDetailViewModel detail)
        {
            // Each screen is let finish its refresh before leaving it, so the back command does
            // not run over a load still in progress.
            await WaitForAsync(() => !detail.IsLoading, "the vehicle's detail screen refreshed");
            await detail.GoBackCommand.ExecuteAsync();
            await WaitForAsync(() => !vehicles.IsLoading, "the vehicle list refreshed");
            await vehicles.GoBackCommand.ExecuteAsync();
            // GoBackCommand is cast so its async form can be awaited.
            await ((IMvxAsyncCommand)locations.GoBackCommand).ExecuteAsync();
        }

        /// <summary>Tracker tab → Inspect → the fleet's depot → the vehicle's detail screen, once its tyres are listed.</summary>
        internal async Task<TrackerVehicleDetailViewModel> OpenTrackedVehicleAsync(string number)
        {
            var tracker = await OpenTrackerTabAsync();
            var before = program.Presenter.Shown.Count;
            _ = tracker.InspectCommand.ExecuteAsync();
            locations = await program.NextScreenAsync<TrackerLocationsViewModel>(before);
            await WaitForAsync(() => locations.HasDepots, "the fleet's depots");
            // With a default depot (the last one picked on the fleet list or the map) the list opens it by itself.
            if (await Mvx.IoCProvider.Resolve<IAccountService>().RetrieveDefaultLocationIdForUser() == null)
                _ = locations.ItemSelectedCommand.ExecuteAsync(locations.Depots.First());
            // The same count serves here, because the vehicle list opens after the depot list
            // whether the default depot or the tap opened it.
            vehicles = await program.NextScreenAsync<TrackerVehiclesViewModel>(before);
            // The list may be null or still filling, hence the null-tolerant check against true.
            await WaitForAsync(() => vehicles.Vehicles?.OfType<TrackerVehicleViewModel>().Any(v => v.MainText == number) == true, number + " in the vehicle list");
            before = program.Presenter.Shown.Count;
            _ = vehicles.VehicleSelectedCommand.ExecuteAsync(vehicles.Vehicles.OfType<TrackerVehicleViewModel>().Single(v => v.MainText == number));
            var detail = await program.NextScreenAsync<TrackerVehicleDetailViewModel>(before);
            // Two tyres with positive ids must be listed, the two the rotation and inspection
            // tests work on.
            await WaitForAsync(() => !detail.IsLoading && detail.TrackedTireInspectionModels.Count(m => m.TrackedTireInspection.TrackedTireId > 0) >= 2, "the vehicle's tyres");
            return detail;
        }

        /// <summary>Types the reading on the odometer screen and saves it.</summary>
        internal static async Task EnterOdometerAsync(OdometerCreationViewModel odometer, double reading)
        {
            // OdometerReading being set shows the screen has loaded the vehicle's last reading
            // before the value is typed.
            await WaitForAsync(() => odometer.OdometerReading != null && !odometer.IsLoading, "the odometer screen");
            odometer.Odometer = reading;
            await odometer.SaveCommand.ExecuteAsync();
        }

        [Fact]
        public async Task RotateTires_OnATrackedVehicle_SwapsTheirPositionsInSqlite()
        {
            var detail = await OpenTrackedVehicleAsync("TRK-002");
            // Vehicle TRK-002 must start with tracked tyres 1 and 2 named TT-0001 and TT-0002 on
            // the Roadmaster casing.
            Assert.All(detail.TrackedTireInspectionModels.Where(m => m.TrackedTireInspection.TrackedTireId is 1 or 2), m =>
                Assert.Equal(("TT-000" + m.TrackedTireInspection.TrackedTireId, "Roadmaster RM-250 295/80R22.5"), (m.TireNumber, m.TireCasingDescription)));
            var before = program.Presenter.Shown.Count;
            _ = detail.RotateTiresCommand.ExecuteAsync();
            var rotation = await program.NextScreenAsync<TrackerTireRotationViewModel>(before);
            await WaitForAsync(() => rotation.MountingPositions.Any(), "the rotation's positions");
            // Both sections of the screen hold a list with the same id; the first is the positions' list.
            var screen = ((AndroidX.Fragment.App.Fragment)program.Presenter.Shown.Last(s => s.ViewModel == rotation).View).View;
            var positions = screen.FindViewById<MvxListView>(Belvabex.ToolboxTouch.Droid.App.Resource.Id.includeListViewItems);
            var unassigned = screen.FindViewById(Belvabex.ToolboxTouch.Droid.App.Resource.Id.includeTireRotationUnassigned).FindViewById<MvxListView>(Belvabex.ToolboxTouch.Droid.App.Resource.Id.includeListViewItems);
            // Same checks reference identity, proving each list view is bound to the view model's
            // own collection.
            Assert.Same(rotation.MountingPositions, positions.ItemsSource);
            Assert.Same(rotation.DemountedTires, unassigned.ItemsSource);

            // The right steer tyre goes left; the left one, now unassigned, goes right.
            await MoveAsync(rotation, "1L", selection => selection.MountingPositions.Single(p => p.MountingPositionCode == "1R"));
            // After the first move exactly one tyre is unassigned, so Single picks it.
            await MoveAsync(rotation, "1R", selection => selection.DemountedTires.Single());
            before = program.Presenter.Shown.Count;
            _ = rotation.SaveCommand.ExecuteAsync();
            // Saving asks for an odometer reading, here 100500, before the rotation is stored.
            await EnterOdometerAsync(await program.NextScreenAsync<OdometerCreationViewModel>(before), 100500);
            await WaitForAsync(() => !program.Presenter.Shown.Any(s => s.ViewModel == rotation), "the rotation screen closing");

            var mounted = await Mvx.IoCProvider.Resolve<IInspectionSqlLiteRepository>().GetTrackedTireInspectionsByIndividualVehicleIdAsync(2);
            Assert.Equal("1R", mounted.Single(i => i.TrackedTireId == 1).MountingPositionCode);
            Assert.Equal("1L", mounted.Single(i => i.TrackedTireId == 2).MountingPositionCode);
            // A negative fitment reading id means the reading typed on the device is the one both
            // tyres were fitted on.
            Assert.All(mounted, i => Assert.True(i.IsRotation && i.IsUpdated && i.FitmentOdometerReadingId < 0));
            var movements = await Mvx.IoCProvider.Resolve<IInspectionSqlLiteRepository>().GetTrackedTireMovementHistoryIsUpdated();
            // Only movements with the Rotate activity are compared, sorted, so the order they were
            // written in does not matter.
            Assert.Equal(new[] { 1, 2 }, movements.Where(m => m.Activity == (int)TrackedTireMovementActivityStatus.Rotate).Select(m => m.TrackedTireId).OrderBy(id => id));
            await LeaveTrackedVehicleAsync(detail);
        }

        [Fact]
        public async Task TrackerInspection_OfAMountedTyre_IsStoredInSqlite()
        {
            var detail = await OpenTrackedVehicleAsync("TRK-002");
            var before = program.Presenter.Shown.Count;
            _ = detail.InspectVehicleCommand.ExecuteAsync();
            var inspection = await program.NextScreenAsync<TrackerInspectionViewModel>(before);
            // Without a reading of today the inspection first asks for one (below the rotation's, which is later).
            await WaitForAsync(() => inspection.InitializeTask?.IsCompleted == true || program.Presenter.Shown.Skip(before).Any(s => s.ViewModel is OdometerCreationViewModel), "the inspection or its odometer screen");
            // Initialization still running means it is waiting on the odometer screen, which is
            // then answered.
            if (inspection.InitializeTask?.IsCompleted != true)
                await EnterOdometerAsync(await program.NextScreenAsync<OdometerCreationViewModel>(before), 100300);
            // A positive TrackedTireId means the inspection opened on a mounted tracked tyre, not
            // a placeholder.
            await WaitForAsync(() => inspection.InitializeTask?.IsCompleted == true && !inspection.IsLoading && inspection.TrackedTireInspection?.TrackedTireId > 0, "the inspection of a mounted tyre");
            var position = inspection.TrackedTireInspection.MountingPositionCode;
            var tyre = inspection.TrackedTireInspection.TrackedTireId;
            // The tyre's full name is its number, so tyre 1 reads TT-0001.
            Assert.Equal("TT-000" + tyre, inspection.TrackedTireFullName);

            inspection.FitmentRTD1 = 11;
            // The bytes the photo screen's camera will hand over, kept to compare with what the
            // server later stores.
            var photoBytes = InspectionUploadTests.HandPhoto();
            before = program.Presenter.Shown.Count;
            var camera = inspection.LaunchCameraCommand.ExecuteAsync(); // the photo screen takes the photo as it appears
            var photos = await program.NextScreenAsync<TrackerInspectionPhotoViewModel>(before);
            await WaitForAsync(() => photos.InspectionPhotos.Any(), "the photo taken");
            await photos.DoneCommand.ExecuteAsync();
            // The camera command ends only after the photo screen is closed with Done.
            await camera;
            await inspection.SaveCommand.ExecuteAsync();

            await WaitForAsync(() => !program.Presenter.Shown.Any(s => s.ViewModel == inspection), "the inspection screen closing");
            var stored = (await Mvx.IoCProvider.Resolve<IInspectionSqlLiteRepository>().GetTrackedTireInspectionsByIndividualVehicleIdAsync(2)).Single(i => i.MountingPositionCode == position);
            Assert.Equal(tyre, stored.TrackedTireId);
            // On the reading the tyre was fitted with (after a rotation today) the entry is the fitment depth.
            Assert.Contains(11, new[] { stored.LastInspectionRtd1, stored.FitmentRtd1 });
            Assert.True(stored.IsUpdated);
            var tire = await Mvx.IoCProvider.Resolve<ITrackedTireSqlLiteRepository>().GetTrackedTireByIdAsync(tyre);
            // The entered depth is also written to the tyre's own stock depth, and the tyre is
            // flagged for upload.
            Assert.Equal(11, tire.StockRtd1);
            Assert.True(tire.IsUpdated);
            // The vehicle's detail screen, resumed under the closed inspection, shows the new treads.
            await WaitForAsync(() => detail.TrackedTireInspectionModels.Any(m => m.TrackedTireInspection.MountingPositionCode == position && m.TrackedTireInspection.LastInspectionRtd1 == stored.LastInspectionRtd1 && m.TrackedTireInspection.FitmentRtd1 == stored.FitmentRtd1), "the new treads on the detail screen");
            // At least one of the two reading ids is negative, the device's own reading from this
            // or the rotation test.
            Assert.Contains(new[] { stored.LastInspectionOdometerReadingId, stored.FitmentOdometerReadingId }, id => id < 0);
            var photo = Assert.Single(await Mvx.IoCProvider.Resolve<IInspectionSqlLiteRepository>().GetCurrentTrackedTireInspectionPhotos(stored.MountGUID));
            // Upload all is run from the fleet list's menu, which sends the pending inspection and
            // its photo to the fake server.
            await (await program.ScreenAsync<FleetsPageViewModel>()).HamburgerUploadAllCommand.ExecuteAsync();
            // The server keeps photo bytes under photo: followed by the photo's SurrogateId.
            Assert.Equal(photoBytes, program.Server.Store.GetPhoto("photo:" + photo.SurrogateId));
            await LeaveTrackedVehicleAsync(detail);

            // The server's copy points at the odometer readings it stored, not at the device's ids.
            var sent = program.Server.Store.Items("TrackedTireInspection").Last(i => DataStore.Text(i["MountGUID"]) == stored.MountGUID);
            // A reading id the server left null is dropped before the lookup.
            var readings = new[] { sent["LastInspectionOdometerReadingId"], sent["FitmentOdometerReadingId"] }.Where(r => r != null).Select(r => DataStore.Text(r)).ToList();
            Assert.NotEmpty(readings);
            // Each remaining id must name an odometer reading the server holds.
            Assert.All(readings, id => Assert.NotNull(program.Server.Store.Find("OdometerReading", "Id", id)));
        }
    }
}
