using System;
using System.Linq;
using System.Threading.Tasks;

using Belvabex.Common.App.Core.ViewModels;
using Belvabex.Common.App.Core.ViewModels.Selection;
using Belvabex.ToolboxTouch.Domain.Model;
using Belvabex.ToolboxTouch.App.Core.ViewModels;
using Belvabex.ToolboxTouch.Domain.Interfaces.SqlLite;

using MvvmCross;

using Xunit;

using static Belvabex.ToolboxTouch.Tests.Program.ProgramFixture;

namespace Belvabex.ToolboxTouch.Tests.Program
{
    /// <summary>
    /// The fleet jobs as the user does them: pick the seeded fleet on the fleet list, edit its profile, register a
    /// vehicle and a new tyre for it; the result is read from the screen, the server's store and the SQLite file.
    /// </summary>
    [Collection(ProgramCollection.Name)]
    public class FleetVehicleTyreTests
    {
        const string DemoFleet = "Demo Fleet";

        readonly ProgramFixture program;

        public FleetVehicleTyreTests(ProgramFixture program) => this.program = program;

        /// <summary>Taps the sub-tab on the Profile's tab strip (the TabHost of its FleetViewPageView), once the Profile is up (resumed).</summary>
        async Task TapProfileTabAsync(MainPageViewModel main, string tab)
        {
            var activity = (Belvabex.ToolboxTouch.Droid.App.Activities.MainPageActivity)program.Presenter.Shown.Last(s => s.ViewModel == main).View;
            await WaitForAsync(() => activity.SupportFragmentManager.FindFragmentByTag("MainContainer") is Belvabex.ToolboxTouch.Droid.App.Fragments.FleetViewPageView { IsResumed: true }
                && main.GeneralViewModel.tabIndexDict.ContainsValue(main.SelectedHeader ?? ""), "the Profile showing a tab");
            var tabs = activity.SupportFragmentManager.FindFragmentByTag("MainContainer").View.FindViewById<Android.Widget.TabHost>(Belvabex.ToolboxTouch.Droid.App.Resource.Id.tabhost);
            tabs.CurrentTab = main.GeneralViewModel.tabIndexDict.Single(t => t.Value == tab).Key;
        }

        /// <summary>
        /// On the fleet's Profile tab, taps the sub-tab on its tab strip and presses the toolbar's
        /// add/edit button (MainPage.AddCommand, as MainPageActivity does); returns the screen that opens.
        /// </summary>
        async Task<TViewModel> PressAddOnProfileTabAsync<TViewModel>(MainPageViewModel main, string tab) where TViewModel : class, MvvmCross.ViewModels.IMvxViewModel
        {
            await WaitForAsync(() => main.GeneralViewModel.Fleet != null && !main.GeneralViewModel.IsLoading);
            var before = program.Presenter.Shown.Count;
            await TapProfileTabAsync(main, tab);
            await WaitForAsync(() => main.SelectedHeader == tab);
            await main.AddCommand.ExecuteAsync();
            await WaitForAsync(() => program.Presenter.Shown.Skip(before).Any(s => s.ViewModel is TViewModel));
            return program.Presenter.Shown.Skip(before).Select(s => s.ViewModel).OfType<TViewModel>().Last();
        }

        [Fact]
        public async Task PickFleet_OpensItsMainScreenWithTheRolesTabs()
        {
            var main = await program.OpenDemoFleetAsync();

            // The seeded role allows every module; Profile opens first, on the fleet chosen.
            await WaitForAsync(() => main.ModuleInfo != null && main.GeneralViewModel.Fleet != null);
            Assert.Equal(new[] { "Profile", "In Service", "Out Service", "Tracker", "Yard Check" }, main.ModuleInfo.Select(m => m.ModuleName));
            Assert.Equal("Profile", main.ModuleInfo.Single(m => m.ColorName == "#d54642").ModuleName);
            Assert.Equal(DemoFleet, main.GeneralViewModel.Fleet.Name);
            Assert.Equal("DEMO", main.PageTitleFull);
        }

        /// <summary>The save reopens the Profile, and so does its tab in the bottom navigation: neither throws on the way.</summary>
        [Fact]
        public async Task FleetProfile_EditedFleetDataIsOnServerAndInSqlite()
        {
            var main = await program.OpenDemoFleetAsync();
            var details = await PressAddOnProfileTabAsync<FleetDetailsPageViewModel>(main, "GENERAL");
            await WaitForAsync(() => details.Fleet?.Id == 1 && !details.IsLoading);
            var demand = 1000 + new Random().Next(100000);
            // The Profile logs what it throws while loading its tabs and goes on, so it is caught as it is thrown.
            var thrown = new System.Collections.Concurrent.ConcurrentQueue<Exception>();
            EventHandler<System.Runtime.ExceptionServices.FirstChanceExceptionEventArgs> watch = (sender, e) =>
            {
                if (Environment.StackTrace.Contains(nameof(FleetViewPageViewModel.LoadTabVisibility))) thrown.Enqueue(e.Exception);
            };
            AppDomain.CurrentDomain.FirstChanceException += watch;
            try
            {
                // Each reload of the Profile shows its busy indicator (IsLoading) until it is done; the user waits for it to go.
                var reloading = false;
                main.GeneralViewModel.PropertyChanged += (sender, e) => reloading |= e.PropertyName == "IsLoading" && main.GeneralViewModel.IsLoading;
                details.Fleet.NewTireYearlyDemand = demand;
                await details.SaveFleetCommand.ExecuteAsync();
                await WaitForAsync(() => reloading && !main.GeneralViewModel.IsLoading, "the Profile's reload after the save");
                reloading = false;
                main.Navigate("Profile");
                await WaitForAsync(() => reloading && !main.GeneralViewModel.IsLoading, "the Profile's reload on its tab");
            }
            finally
            {
                AppDomain.CurrentDomain.FirstChanceException -= watch;
            }

            Assert.Empty(thrown);
            Assert.Equal(demand, (double)global::Server.DataStore.Num(program.Server.Store.Find("Fleet", "Id", "1")["NewTireYearlyDemand"]));
            var stored = await Mvx.IoCProvider.Resolve<IFleetSqlLiteRepository>().GetFleetByIdAsync(1);
            Assert.Equal(demand, stored.NewTireYearlyDemand);
            Assert.False(stored.IsUpdated);
        }
    
        /// <summary>
        /// Taps a search field of a register-tyre or register-retread screen (SearchCommand) and picks the entry in the search list
        /// it opens (DoSelectValue, as SearchView's row tap does); the screen takes the pick from the search message.
        /// </summary>
        internal async Task PickAsync(RegisterTireProductAbstractViewModel page, string field, string value)
        {
            var before = program.Presenter.Shown.Count;
            page.SearchCommand.Execute(field);
            await WaitForAsync(() => program.Presenter.Shown.Skip(before).Any(s => s.ViewModel is SearchViewModel));
            var search = program.Presenter.Shown.Skip(before).Select(s => s.ViewModel).OfType<SearchViewModel>().Last();
            var item = search.CollectionList?.SingleOrDefault(i => i.Value == value);
            Assert.True(item != null, field + ": " + string.Join("|", search.CollectionList?.Select(i => i.Value) ?? new string[0]));
            await search.DoSelectValue(item);
        }

        [Fact]
        public async Task RegisterNewTire_FromSeededSizeBrandPattern_IsOnServerAndInSqlite()
        {
            var main = await program.OpenDemoFleetAsync();
            var page = await PressAddOnProfileTabAsync<RegisterNewTirePageViewModel>(main, "NEWTYRES");
            await WaitForAsync(() => page.Size != null && !page.IsLoading);

            await PickAsync(page, "SIZE", "295/80R22.5");
            await WaitForAsync(() => page.Brand != null && !page.IsLoading);
            await PickAsync(page, "BRAND", "Roadmaster");
            await WaitForAsync(() => page.Pattern != null && !page.IsLoading);
            await PickAsync(page, "PATTERN", "RM-300 *3 16PR (152/148) L");
            await WaitForAsync(() => page.Product?.Id == 2);
            page.SaveNewTireCommand.Execute();

            await WaitForAsync(() => program.Server.Store.Find("FleetNewTire", "NewTireProductId", "2") != null);
            var onServer = program.Server.Store.Find("FleetNewTire", "NewTireProductId", "2");
            Assert.Equal("1", onServer["FleetId"].ToJsonString());
            var serverId = (int)global::Server.DataStore.Num(onServer["Id"]);
            FleetNewTire stored = null;
            await WaitForAsync(() => (stored = Mvx.IoCProvider.Resolve<IFleetSqlLiteRepository>().GetFleetNewTireByNewTireProductIdAsync(2, 1).Result)?.Id == serverId);
            Assert.Equal("295/80R22.5 RM RM-300 *3 16PR (152/148) L", stored.ProductName);
        }
    
        [Fact]
        public async Task EditVehicleType_NumberOfUnitsIsOnServerAndInSqlite()
        {
            var main = await program.OpenDemoFleetAsync();
            var profile = main.GeneralViewModel;
            await WaitForAsync(() => profile.Fleet != null && !profile.IsLoading);
            await TapProfileTabAsync(main, "LAYOUTS");
            await WaitForAsync(() => profile.FleetVehicleTypes.Any(t => t.Id == 1) && !profile.IsLoading);
            // Tapping the type in the list opens its details page, which closes itself once saved.
            var before = program.Presenter.Shown.Count;
            var closed = profile.FleetVehicleTypeNavigationCommand.ExecuteAsync(profile.FleetVehicleTypes.Single(t => t.Id == 1));
            await WaitForAsync(() => program.Presenter.Shown.Skip(before).Any(s => s.ViewModel is FleetVehicleDetailsPageViewModel));
            var details = program.Presenter.Shown.Skip(before).Select(s => s.ViewModel).OfType<FleetVehicleDetailsPageViewModel>().Last();
            await WaitForAsync(() => details.FleetVehicleType?.Id == 1 && !details.IsLoading);
            var units = 3 + new Random().Next(1000);

            details.NoOfUnits = units;
            details.SaveFleetVehicleCommand.Execute();
            await WaitForAsync(() => closed.IsCompleted);

            Assert.Equal(units, (int)global::Server.DataStore.Num(program.Server.Store.Find("FleetVehicleType", "Id", "1")["NoOfUnit"]));
            var stored = await Mvx.IoCProvider.Resolve<IFleetSqlLiteRepository>().GetVehicleTypeByFleetVehicleIdAsync(1);
            Assert.Equal(units, stored.NoOfUnit);
        }

        [Fact]
        public async Task MaintenancePolicy_OnTheProfile_OpensOnItsAxles()
        {
            var main = await program.OpenDemoFleetAsync();
            var profile = main.GeneralViewModel;
            await WaitForAsync(() => profile.Fleet != null && !profile.IsLoading);
            await TapProfileTabAsync(main, "POLICIES");
            await WaitForAsync(() => profile.FleetMaintenanceVehiclePolicy.Any() && !profile.IsLoading, "the fleet's policies");
            // Tapping the policy in the list opens its detail page.
            var before = program.Presenter.Shown.Count;
            _ = profile.MaintenancePolicyDetailNavigationCommand.ExecuteAsync(profile.FleetMaintenanceVehiclePolicy.Single());
            await WaitForAsync(() => program.Presenter.Shown.Skip(before).Any(s => s.ViewModel is MaintenancePolicyDetailPageViewModel), "the policy's detail page");
            var shown = program.Presenter.Shown.Skip(before).Last(s => s.ViewModel is MaintenancePolicyDetailPageViewModel);
            var details = (MaintenancePolicyDetailPageViewModel)shown.ViewModel;
            await details.InitializeTask.Task;

            Assert.NotEmpty(details.AxleInfo);
            Assert.Same(shown.View, Android.App.ActivityThread.TopActivity);
            await details.GoBackCommand.ExecuteAsync();
        }

        [Fact]
        public async Task RegisterVehicle_OnDemoFleet_IsOnServerAndInSqlite()
        {
            var main = await program.OpenDemoFleetAsync();
            var page = await PressAddOnProfileTabAsync<AddVehicleRegistrationPageViewModel>(main, "VEHICLES");
            await WaitForAsync(() => page.Vehicle != null && page.InitializeTask.Task.IsCompleted);
            var number = "TRK-" + Guid.NewGuid().ToString("N").Substring(0, 8);

            page.Vehicle.Number = number;
            // Location: the depot picker (a single-selection list).
            var before = program.Presenter.Shown.Count;
            page.SearchCommand.Execute("Depot");
            await WaitForAsync(() => program.Presenter.Shown.Skip(before).Any(s => s.ViewModel is SingleSelectionViewModel));
            var depots = program.Presenter.Shown.Skip(before).Select(s => s.ViewModel).OfType<SingleSelectionViewModel>().Last();
            await depots.ItemSelectedCommand.ExecuteAsync(depots.FilteredItems.Single(i => i.DisplayText == "MAIN"));
            await WaitForAsync(() => page.SelectedDepot?.Id == 1);
            // Type, then layout: the two-column picker.
            before = program.Presenter.Shown.Count;
            page.VehicleDetailsGeneralViewModel.ShowVehicleTypeCommand.Execute();
            await WaitForAsync(() => program.Presenter.Shown.Skip(before).Any(s => s.ViewModel is BaseDualSelectionViewModel));
            var types = program.Presenter.Shown.Skip(before).Select(s => s.ViewModel).OfType<BaseDualSelectionViewModel>().Last();
            await WaitForAsync(() => types.FilteredItems.Any());
            await types.ItemSelectedCommand.ExecuteAsync(types.FilteredItems.Single(i => i.DisplayText == "Tractor"));
            await types.ItemSelectedCommand.ExecuteAsync(types.FilteredItems.Single(i => i.DisplayText == "Tractor"));
            await WaitForAsync(() => page.Vehicle.FleetVehicleTypeId == 1 && !page.IsLoading);
            // Next: the policy page, where the fleet's only policy applies itself; Next again saves.
            await page.MoveNextCommand.ExecuteAsync();
            Assert.Equal(1, page.Vehicle.FleetVehicleDefaultId);
            await page.MoveNextCommand.ExecuteAsync();

            var onServer = program.Server.Store.Find("Vehicle", "Number", number);
            Assert.NotNull(onServer);
            Assert.Equal("1", onServer["DepotId"].ToJsonString());
            var stored = await Mvx.IoCProvider.Resolve<IVehicleSqlLiteRepository>().GetVehicleByDepotAndNumberAsync(1, number);
            Assert.Equal((int)global::Server.DataStore.Num(onServer["Id"]), stored.Id);
            Assert.Equal(1, stored.FleetVehicleTypeId);
        }
    }
}
