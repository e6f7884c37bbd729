using System;
using System.Linq;
using System.Threading.Tasks;

using Belvabex.Common.App.Core.ViewModels;
using Belvabex.Common.App.Core.ViewModels.Policy;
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
            // The saved number is awaited where it lands: on the server, then in SQLite.
            await WaitForAsync(() => (int)global::Server.DataStore.Num(program.Server.Store.Find("FleetVehicleType", "Id", "1")["NoOfUnit"]) == units, "the new number of units on the server");
            await WaitForAsync(() => Mvx.IoCProvider.Resolve<IFleetSqlLiteRepository>().GetVehicleTypeByFleetVehicleIdAsync(1).Result?.NoOfUnit == units, "the new number of units in SQLite");
        }

        /// <summary>
        /// A policy added on the POLICIES tab (its layout picked, each axle's pressure and pull point typed, the last
        /// axle's Next saves) is on the server with its axles; after the save's download the app opens its detail
        /// page, and again from the reloaded list, on those axles.
        /// </summary>
        [Fact]
        public async Task MaintenancePolicy_AddedOnTheProfile_OpensOnItsAxles()
        {
            var main = await program.OpenDemoFleetAsync();
            var profile = main.GeneralViewModel;
            var page = await PressAddOnProfileTabAsync<AddMaintenancePolicyDetailsPageViewModel>(main, "POLICIES");
            await page.InitializeTask.Task;
            var before = program.Presenter.Shown.Count;
            _ = page.VehicleLayoutSelectionCommand.ExecuteAsync();
            await WaitForAsync(() => program.Presenter.Shown.Skip(before).Any(s => s.ViewModel is SingleSelectionViewModel), "the layout picker");
            var layouts = program.Presenter.Shown.Skip(before).Select(s => s.ViewModel).OfType<SingleSelectionViewModel>().Last();
            await layouts.ItemSelectedCommand.ExecuteAsync(layouts.FilteredItems.Single(i => i.DisplayText == "Tractor"));
            await WaitForAsync(() => page.PolicyNameValue == "Tractor", "the policy named after its layout");
            before = program.Presenter.Shown.Count;
            _ = page.GoForwardCommand.ExecuteAsync();
            await WaitForAsync(() => program.Presenter.Shown.Skip(before).Any(s => s.ViewModel is AddMaintenancePolicyAxleDetailsPageViewModel), "the axle page");
            var axles = program.Presenter.Shown.Skip(before).Select(s => s.ViewModel).OfType<AddMaintenancePolicyAxleDetailsPageViewModel>().Last();
            await axles.InitializeTask.Task;
            for (var pressure = 100; ; pressure += 5)
            {
                axles.PressureValue = pressure;
                axles.PullPointValue = 3;
                if (axles.IsLastAxle) break;
                axles.GoForwardCommand.Execute();
            }
            // The save closes both pages; the Profile reloads its policies and opens the new one's detail page.
            _ = ((MvvmCross.Commands.IMvxAsyncCommand)axles.GoForwardCommand).ExecuteAsync();

            await WaitForAsync(() => program.Presenter.CurrentView?.ViewModel is MaintenancePolicyDetailPageViewModel, "the new policy's detail page");
            var opened = (MaintenancePolicyDetailPageViewModel)program.Presenter.CurrentView.ViewModel;
            await opened.InitializeTask.Task;
            var onServer = program.Server.Store.Find("FleetVehicleDefault", "Name", "Tractor");
            Assert.NotNull(onServer);
            var axleCodes = program.Server.Store.Items("FleetVehicleDefaultStandard").Where(a => global::Server.DataStore.Same(a["FleetVehicleDefaultId"], onServer["Id"].ToJsonString())).Select(a => global::Server.DataStore.Text(a["AxleCode"]));
            Assert.Equal(new[] { "1", "2" }, axleCodes.OrderBy(c => c));
            Assert.Equal(new[] { "1", "2" }, opened.AxleInfo.Select(a => a.AxleCode));
            await opened.GoBackCommand.ExecuteAsync();
            // Tapping the policy in the reloaded list opens its detail page again.
            await WaitForAsync(() => !profile.IsLoading && profile.FleetMaintenanceVehiclePolicy.Any(p => p.Name == "Tractor"), "the reloaded policies");
            before = program.Presenter.Shown.Count;
            _ = profile.MaintenancePolicyDetailNavigationCommand.ExecuteAsync(profile.FleetMaintenanceVehiclePolicy.Single(p => p.Name == "Tractor"));
            await WaitForAsync(() => program.Presenter.Shown.Skip(before).Any(s => s.ViewModel is MaintenancePolicyDetailPageViewModel), "the policy's detail page");
            var shown = program.Presenter.Shown.Skip(before).Last(s => s.ViewModel is MaintenancePolicyDetailPageViewModel);
            var details = (MaintenancePolicyDetailPageViewModel)shown.ViewModel;
            await details.InitializeTask.Task;

            Assert.Equal(new[] { "1", "2" }, details.AxleInfo.Select(a => a.AxleCode));
            Assert.Same(shown.View, Android.App.ActivityThread.TopActivity);
            await details.GoBackCommand.ExecuteAsync();
        }

        /// <summary>
        /// The depot's vehicle list MainPage reopens for the last depot (VehiclesPageView): tapping a
        /// vehicle in it (the list's item click) opens that vehicle's inspection summary.
        /// </summary>
        [Fact]
        public async Task VehiclesPage_TappingAVehicle_OpensItsInspectionSummary()
        {
            var main = await program.OpenDemoFleetAsync();
            var vehicles = main.VehiclesPageViewModel;
            // What MainPage passes when it reopens the depot's vehicles.
            await vehicles.Initialize(new Belvabex.ToolboxTouch.Domain.Helpers.PageNavigationParameter { Parameters = { ["DepotId"] = "1", ["FleetId"] = "1" } });
            var before = program.Presenter.Shown.Count;

            await vehicles.VehicleNavigationCommand.ExecuteAsync(vehicles.DisplayedVehicles.OfType<VehicleListItemViewModel>().Single(v => v.Number == "TRK-002"));

            var summary = await program.NextScreenAsync<Belvabex.ToolboxTouch.App.Core.ViewModels.UntrackedInspections.UntrackedInspectionVehicleSummaryViewModel>(before);
            await summary.InitializeTask.Task;
            Assert.Equal("TRK-002", summary.Title);
            await ((MvvmCross.Commands.IMvxAsyncCommand)summary.GoBackCommand).ExecuteAsync();
        }

        [Fact]
        public async Task RegisterVehicle_OnDemoFleet_IsOnServerAndInSqlite()
        {
            var main = await program.OpenDemoFleetAsync();
            var page = await PressAddOnProfileTabAsync<AddVehicleRegistrationPageViewModel>(main, "VEHICLES");
            await WaitForAsync(() => page.Vehicle != null && page.InitializeTask.Task.IsCompleted);
            var number = "TRK-" + Guid.NewGuid().ToString("N").Substring(0, 8);

            page.Vehicle.Number = number;
            // A horsepower typed, then cleared: the vehicle is saved without one.
            page.VehicleHP = "400";
            page.VehicleHP = "";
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
            Assert.Null(onServer["HP"]);
            var stored = await Mvx.IoCProvider.Resolve<IVehicleSqlLiteRepository>().GetVehicleByDepotAndNumberAsync(1, number);
            Assert.Equal((int)global::Server.DataStore.Num(onServer["Id"]), stored.Id);
            Assert.Equal(1, stored.FleetVehicleTypeId);
            Assert.Null(stored.HP);
        }
    }
}
