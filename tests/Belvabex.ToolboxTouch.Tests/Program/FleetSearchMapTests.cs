using System;
using System.Linq;
using System.Threading.Tasks;

using Belvabex.ToolboxTouch.App.Core.ViewModels;
using Belvabex.ToolboxTouch.App.Core.ViewModels.Fleets.Locations;
using Belvabex.ToolboxTouch.App.Core.ViewModels.Fleets.Search;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Interfaces.SqlLite;

using MvvmCross;

using Xunit;

using static Belvabex.ToolboxTouch.Tests.Program.ProgramFixture;

namespace Belvabex.ToolboxTouch.Tests.Program
{
    /// <summary>
    /// Picking a fleet by its locations (J3, map part): the map search opened from the fleet list lists the seeded
    /// depot as a location row and picking it opens the depot's fleet; a location row found by the list's text
    /// search opens its manage panel, whose favourite is read back from the SQLite file. The location row
    /// (LocationItemViewModel) is on both paths, so it has no test of its own.
    /// </summary>
    [Collection(ProgramCollection.Name)]
    public class FleetSearchMapTests
    {
        readonly ProgramFixture program;

        public FleetSearchMapTests(ProgramFixture program) => this.program = program;

        async Task<TViewModel> ShownAfterAsync<TViewModel>(int before) where TViewModel : class
        {
            await WaitForAsync(() => program.Presenter.Shown.Skip(before).Any(s => s.ViewModel is TViewModel));
            return program.Presenter.Shown.Skip(before).Select(s => s.ViewModel).OfType<TViewModel>().Last();
        }

        [Fact]
        public async Task MapSearch_ListsTheSeededDepot_AndPickingItOpensItsFleet()
        {
            await program.SignInAsync();
            var fleets = await program.ScreenAsync<FleetsPageViewModel>();
            // The drawer's Support entry hands the device a mail to the support address.
            fleets.HamburgerSupportCommand.Execute();
            Assert.Contains(Android.App.ActivityThread.ExternalIntents, i => i.Target?.Action == Android.Content.Intent.ActionSendto && i.Target.Data.ToString().StartsWith("mailto:support@fleetapp.example?subject=Belvabex%20Support"));
            var before = program.Presenter.Shown.Count;

            // The toolbar's map button (FleetsPageActivity: viewtools_fleetsMapLegacy); it returns once the map closes.
            var opening = fleets.OpenFleetSearchMapCommand.ExecuteAsync();
            var map = await ShownAfterAsync<FleetSearchMapViewModel>(before);
            await WaitForAsync(() => !map.IsLoading && map.Locations.Any());
            var depot = map.Locations.Single(l => l.Depot.Id == 1);
            Assert.Equal("MAIN", depot.PrimaryName);
            Assert.Equal("Demo Fleet", depot.FleetModel.Name);
            Assert.Equal("Springfield, Illinois 62701", depot.DepotAddress);

            // Closing the map takes it off the shown screens, so the fleet's screen is told by being new.
            var earlier = program.Presenter.Shown.Select(s => s.ViewModel).ToList();
            await map.SelectLocationCommand.ExecuteAsync(depot);
            await opening;
            await WaitForAsync(() => program.Presenter.Shown.Any(s => s.ViewModel is MainPageViewModel && !earlier.Contains(s.ViewModel)));
            var main = program.Presenter.Shown.Select(s => s.ViewModel).OfType<MainPageViewModel>().Last();
            await WaitForAsync(() => main.GeneralViewModel.Fleet != null);
            Assert.Equal("Demo Fleet", main.GeneralViewModel.Fleet.Name);
        }

        [Fact]
        public async Task ManageLocation_FavouriteOfTheDepot_IsInSqlite()
        {
            await program.SignInAsync();
            var fleets = await program.ScreenAsync<FleetsPageViewModel>();
            fleets.BasicSearchText = "Springfield";
            await WaitForAsync(() => fleets.FleetItems.OfType<LocationItemViewModel>().Any());
            var row = fleets.FleetItems.OfType<LocationItemViewModel>().Single();
            var before = program.Presenter.Shown.Count;

            // The row's "more" button opens the manage panel; its favourite row is FavouriteCommand.
            row.ShowMoreActionsCommand.Execute();
            var manage = await ShownAfterAsync<ManageLocationViewModel>(before);
            await WaitForAsync(() => manage.CanFavouriteItem);
            Assert.Equal("MAIN", manage.LocationDispalyName);
            Assert.True(manage.ShouldShowOpenInMapsOption);
            Assert.False(manage.IsFavourite);
            await manage.FavouriteCommand.ExecuteAsync();

            var user = Mvx.IoCProvider.Resolve<IAccountService>().CurrentUser;
            var favourites = Mvx.IoCProvider.Resolve<IUserFavouriteSqlLiteRepository>();
            var stored = (await favourites.GetAllUserFavourites(user)).Single(f => f.Component == "2");
            Assert.Equal(1, stored.Value);
            Assert.Equal(stored.Id, row.UserFavourite?.Id);

            // Unfavourited again through the same panel, so the other jobs find the favourites as seeded.
            await WaitForAsync(() => !row.IsLoading);
            before = program.Presenter.Shown.Count;
            row.ShowMoreActionsCommand.Execute();
            manage = await ShownAfterAsync<ManageLocationViewModel>(before);
            Assert.True(manage.IsFavourite);
            await manage.FavouriteCommand.ExecuteAsync();
            Assert.DoesNotContain(await favourites.GetAllUserFavourites(user), f => f.Component == "2");
            fleets.BasicSearchText = string.Empty;
            await WaitForAsync(() => !fleets.ShouldShowLoadingIndicatorOnFleetsTable);
        }
    }
}
