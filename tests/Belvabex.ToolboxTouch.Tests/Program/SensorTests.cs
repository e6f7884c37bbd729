using System;
using System.Linq;
using System.Threading.Tasks;

using Android.Devices.Pretend;

using Belvabex.ToolboxTouch.App.Core.ViewModels;
using Belvabex.ToolboxTouch.App.Core.ViewModels.Selection;
using Belvabex.ToolboxTouch.App.Core.ViewModels.UntrackedInspections;
using Belvabex.ToolboxTouch.Domain.Interfaces.SqlLite;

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
    }
}
