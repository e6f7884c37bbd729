using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Android.Devices.Pretend;

using Belvabex.ToolboxTouch.App.Core.ViewModels;
using Belvabex.ToolboxTouch.App.Core.ViewModels.Selection;
using Belvabex.ToolboxTouch.App.Core.ViewModels.UntrackedInspections;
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
    /// Tirematics (TPMS) sensor mapping as the user does it on the Demo Fleet's Tirematics-equipped vehicle:
    /// In Service tab, depot, vehicle summary, Tirematics icon; a new sensor is typed in for a wheel.
    /// </summary>
    [Collection(ProgramCollection.Name)]
    public class SensorTests
    {
        const string Vehicle = "TPMS-003";

        readonly ProgramFixture program;

        public SensorTests(ProgramFixture program) => this.program = program;

        /// <summary>In Service tab (as its bottom-navigation item does) → the depot → the vehicle → its summary.</summary>
        internal static async Task<(UntrackedInspectionVehiclesViewModel, UntrackedInspectionVehicleSummaryViewModel)> VehicleSummaryAsync(ProgramFixture program, string number)
        {
            var main = await program.OpenDemoFleetAsync();
            await WaitForAsync(() => main.ModuleInfo != null, "the fleet's tabs");
            main.Navigate("In Service");
            var depots = main.InserviceViewModel;
            await WaitForAsync(() => depots.DepotsColl.Any(), "the fleet's depots");
            _ = depots.DepotsNavigationCommand.ExecuteAsync(depots.DepotsColl.First());
            var vehicles = await program.ScreenAsync<UntrackedInspectionVehiclesViewModel>();
            await WaitForAsync(() => !vehicles.IsLoading && vehicles.Vehicles?.Count > 0, "the depot's vehicles");
            _ = vehicles.VehicleSelectedCommand.ExecuteAsync(vehicles.Vehicles.OfType<UntrackedInspectionVehicleViewModel>().Single(v => v.MainText == number));
            var summary = await program.ScreenAsync<UntrackedInspectionVehicleSummaryViewModel>();
            await summary.InitializeTask.Task;
            return (vehicles, summary);
        }

        [Fact]
        public async Task MapNewSensor_ToAWheel_IsStoredThenUploadedAndTheLastReadingIsShown()
        {
            var (vehicles, summary) = await VehicleSummaryAsync(program, Vehicle);
            Assert.True(summary.IsTirematicsEquippedVehicle); // the toolbar shows the Tirematics icon
            var dongle = new PretendSteDongle();
            dongle.Place(); // the STE dongle plugged into the device's USB port
            _ = summary.TirematicsIconCommand.ExecuteAsync();
            var mapping = await program.ScreenAsync<TMSensorVehiclePositionMappingViewModel>();
            await mapping.InitializeTask.Task;
            await WaitForAsync(() => !mapping.IsLoading, "the wheel list");

            // The last reading of the seeded sensor on 1R comes from the server: 8.5 bar, shown in the user's psi.
            var wheels = mapping.TirematicsSensorPositionOnVehicleList;
            Assert.Equal("A1B2C301", wheels.Single(w => w.MountingPositionCode == "1R").SensorId);
            Assert.InRange(wheels.Single(w => w.MountingPositionCode == "1R").Pressure.Value, 123.0, 123.5);

            // The dongle hears that sensor at 9 bar: the wheel shows it (in psi).
            dongle.SendReading("A1B2C301", 9.0, 60);
            await WaitForAsync(() => wheels.Single(w => w.MountingPositionCode == "1R").Pressure > 130, "the dongle's reading on 1R");
            Assert.InRange(wheels.Single(w => w.MountingPositionCode == "1R").Pressure.Value, 130.0, 131.0);
            dongle.Remove();

            // 1L: the sensor picker, the sensor id typed in, Add sensor.
            var sensorId = "F" + Guid.NewGuid().ToString("N").Substring(0, 7).ToUpperInvariant();
            _ = mapping.SensorSearchCommand.ExecuteAsync(wheels.Single(w => w.MountingPositionCode == "1L"));
            var picker = await program.ScreenAsync<TirematicsSensorSelectionViewModel>();
            await picker.InitializeTask.Task;
            picker.SearchText = sensorId;
            await picker.AddSensorCommand.ExecuteAsync();
            await WaitForAsync(() => wheels.Single(w => w.MountingPositionCode == "1L").SensorId == sensorId, "the sensor on 1L");

            // On the device: a new sensor (negative id, to be sent) mapped to 1L of the vehicle.
            var tirematics = Mvx.IoCProvider.Resolve<ITirematicsSqlLiteRepository>();
            var stored = await tirematics.GetTirematicsSensorPositionMappingByVehicleAndMountingPosition(3, "1L");
            Assert.True(stored.Id < 0 && stored.IsUpdated);
            Assert.Equal(sensorId, (await tirematics.GetTirematicsSensor(stored.TirematicsSensorId.Value)).SensorId);

            // Download last readings: the unsent mapping is synced first (the sync page), then read back.
            await mapping.DownloadLastSensorReadingCommand.ExecuteAsync();
            var onServer = program.Server.Store.Items("TirematicsSensorPositionMapping").Single(m => DataStore.Num(m["IndividualVehicleId"]) == 3 && DataStore.Text(m["MountingPositionCode"]) == "1L");
            var serverSensor = program.Server.Store.Find("TirematicsSensor", "Id", DataStore.Text(onServer["TirematicsSensorId"]));
            Assert.Equal(sensorId, DataStore.Text(serverSensor["SensorId"]));
            var synced = await tirematics.GetTirematicsSensorPositionMappingByVehicleAndMountingPosition(3, "1L");
            Assert.Equal((int)DataStore.Num(onServer["Id"]), synced.Id);
            Assert.False(synced.IsUpdated);
            Assert.Equal(sensorId, wheels.Single(w => w.MountingPositionCode == "1L").SensorId);

            // Back to the fleet's main screen, as the back button does.
            mapping.GoBackCommand.Execute();
            await WaitForAsync(() => !program.Presenter.Shown.Any(s => s.ViewModel == mapping), "the mapping screen closing");
            await ((IMvxAsyncCommand)summary.GoBackCommand).ExecuteAsync();
            await vehicles.GoBackCommand.ExecuteAsync();
        }

        /// <summary>
        /// The vehicle as the server sends one whose warning and critical limits were never set (its axles keep
        /// their standard pressure): the mapping screen opens without an error, and its wheels, a live reading
        /// far below the standard among them, are coloured green, as a wheel with no standard is.
        /// </summary>
        [Fact]
        public async Task LiveReading_OnAVehicleWithoutLimits_ColoursTheWheelGreen()
        {
            var (vehicles, summary) = await VehicleSummaryAsync(program, Vehicle);
            var stored = Mvx.IoCProvider.Resolve<IVehicleSqlLiteRepository>();
            var vehicle = await stored.GetVehicleAsync(3);
            var (warning, critical) = (vehicle.WarningLimit, vehicle.CriticalLimit);
            vehicle.WarningLimit = vehicle.CriticalLimit = null;
            await stored.UpdateVehiclesAsync(new List<Vehicle> { vehicle });
            var dongle = new PretendSteDongle();
            try
            {
                dongle.Place();
                var dialogs = program.Dialogs.Count;
                _ = summary.TirematicsIconCommand.ExecuteAsync();
                var mapping = await program.ScreenAsync<TMSensorVehiclePositionMappingViewModel>();
                await mapping.InitializeTask.Task;
                await WaitForAsync(() => !mapping.IsLoading, "the wheel list");
                var wheel = mapping.TirematicsSensorPositionOnVehicleList.Single(w => w.MountingPositionCode == "1R");

                Assert.Equal("#00801A", wheel.MountingPositionColorCode);

                // The live reading is coloured and kept: a later download of the last readings leaves it.
                dongle.SendReading("A1B2C301", 6.0, 60); // about 87 psi against the axle's standard of 120
                await WaitForAsync(() => wheel.Pressure < 90, "the dongle's reading on 1R");
                await mapping.DownloadLastSensorReadingCommand.ExecuteAsync();
                Assert.True(wheel.Pressure < 90);
                Assert.Equal("#00801A", wheel.MountingPositionColorCode);
                var error = Mvx.IoCProvider.Resolve<IResourceLoader>().GetString("ErrorDownloadingContents");
                Assert.DoesNotContain(program.Dialogs.Skip(dialogs), d => d.Title == error); // none as the screen opened

                mapping.GoBackCommand.Execute();
                await WaitForAsync(() => !program.Presenter.Shown.Any(s => s.ViewModel == mapping), "the mapping screen closing");
            }
            finally
            {
                dongle.Remove();
                (vehicle.WarningLimit, vehicle.CriticalLimit) = (warning, critical);
                await stored.UpdateVehiclesAsync(new List<Vehicle> { vehicle });
            }
            await ((IMvxAsyncCommand)summary.GoBackCommand).ExecuteAsync();
            await vehicles.GoBackCommand.ExecuteAsync();
        }

        /// <summary>
        /// A user whose company has no country taps a wheel: the sensor picker opens, its sensors named with the
        /// default position descriptions.
        /// </summary>
        [Fact]
        public async Task SensorPicker_ForAUserWithNoCountry_Opens()
        {
            var (vehicles, summary) = await VehicleSummaryAsync(program, Vehicle);
            _ = summary.TirematicsIconCommand.ExecuteAsync();
            var mapping = await program.ScreenAsync<TMSensorVehiclePositionMappingViewModel>();
            await mapping.InitializeTask.Task;
            await WaitForAsync(() => !mapping.IsLoading, "the wheel list");
            var database = Belvabex.ToolboxTouch.Infrastructure.SqlLite.DataBaseHelperClass.GetInstance().SqlConnection;
            var company = (await Mvx.IoCProvider.Resolve<IMasterService>().GetCompaniesAsync()).Single(c => c.Id == Mvx.IoCProvider.Resolve<IAccountService>().CurrentUser.CompanyId);
            var country = company.CountryId;
            company.CountryId = 0; // no country row has this id
            await database.UpdateAsync(company);
            try
            {
                var search = mapping.SensorSearchCommand.ExecuteAsync(mapping.TirematicsSensorPositionOnVehicleList.Single(w => w.MountingPositionCode == "1L"));
                await WaitForAsync(() => search.IsCompleted || program.Presenter.Shown.Any(s => s.ViewModel is TirematicsSensorSelectionViewModel), "the sensor picker");
                var picker = await program.ScreenAsync<TirematicsSensorSelectionViewModel>(1);
                await picker.InitializeTask.Task;
                var description = DataStore.Text(program.Server.Store.Items("VehicleLayoutMountingPosition").First(p => DataStore.Text(p["MountingPositionCode"]) == "1R")["Description"]);
                Assert.Contains(picker.FilteredItems, i => i.DisplayText == "A1B2C301" && i.AdditionalText == $"{Vehicle}: {description}");
                await picker.GoBackCommand.ExecuteAsync();
                await search;
            }
            finally
            {
                company.CountryId = country;
                await database.UpdateAsync(company);
            }
            mapping.GoBackCommand.Execute();
            await WaitForAsync(() => !program.Presenter.Shown.Any(s => s.ViewModel == mapping), "the mapping screen closing");
            await ((IMvxAsyncCommand)summary.GoBackCommand).ExecuteAsync();
            await vehicles.GoBackCommand.ExecuteAsync();
        }
    }
}
