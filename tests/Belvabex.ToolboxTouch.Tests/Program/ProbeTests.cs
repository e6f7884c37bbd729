/*
 * Drives an in-service inspection with a pretend Bluetooth probe in range of an enabled adapter,
 * from the vehicle summary through the inspection page to its details screen. The probe is
 * connected through the Bluetooth picker and checked on the Settings probe information screen
 * while the details screen stays open underneath. Tread-depth and pressure readings sent by the
 * probe then fill the current detail, which is saved and read back through the inspection service
 * by its unique comment. The adapter and the probe are device state shared by the whole run, so
 * the finally block takes both away whatever fails.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

using Android.Bluetooth;
using Android.Devices.Pretend;

using Belvabex.ToolboxTouch.App.Core.ViewModels;
using Belvabex.ToolboxTouch.App.Core.ViewModels.Selection;
using Belvabex.ToolboxTouch.App.Core.ViewModels.UntrackedInspections;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;

using MvvmCross;
using MvvmCross.Commands;

using Xunit;

using static Belvabex.ToolboxTouch.Tests.Program.ProgramFixture;

namespace Belvabex.ToolboxTouch.Tests.Program
{
    /// <summary>
    /// The Bluetooth tread-depth probe as the user meets it in an in-service inspection: with Bluetooth on and
    /// a probe in range, the inspection's Bluetooth item lists and connects it, Settings shows its details, and
    /// its readings fill the inspection that is then saved.
    /// </summary>
    [Collection(ProgramCollection.Name)]
    public class ProbeTests
    {
        readonly ProgramFixture program;

        public ProbeTests(ProgramFixture program) => this.program = program;

        [Fact]
        public async Task PretendProbe_IsListedAndConnected_ShownInSettings_ItsReadingsAreSavedWithTheInspection()
        {
            var probe = new PretendProbe("TransLogik 4711", "4711", "PL1BT105b", "2.31", "UPBUTM");
            BluetoothAdapter.DefaultAdapter.Enable();
            probe.Place();
            try
            {
                var (vehicles, summary) = await SensorTests.VehicleSummaryAsync(program, "TRK-001");
                _ = summary.CreateInspectionCommand.ExecuteAsync();
                var page = await program.ScreenAsync<UntrackedInspectionPageViewModel>();
                await page.InitializeTask.Task;
                // The fixture's database outlives each test, so a unique comment is the only way
                // the saved inspection is picked out later.
                var comment = "probe " + Guid.NewGuid().ToString("N").Substring(0, 8);
                page.Comment = comment;
                // Sets a date only when the page has none, a random 30 to 2999 days back.
                page.InspectionDateTime ??= DateTime.Today.AddDays(-new Random().Next(30, 3000));
                await page.MoveNextCommand.ExecuteAsync();
                var details = await program.ScreenAsync<UntrackedInspectionDetailsViewModel>();
                // Both readings are later awaited on UntrackedInspectionDetail, so it must be
                // loaded before the probe sends anything.
                await WaitForAsync(() => !details.IsLoading && details.UntrackedInspectionDetail != null && details.CurrentPositionCode != null, "the inspection details");

                // The Bluetooth menu item: the discovery lists the probe; picking it connects.
                details.BluetoothConnectionViewModel.ShowBluetoothDevicesForConnectionCommand.Execute();
                var picker = await program.ScreenAsync<BluetoothSelectionViewModel>();
                await WaitForAsync(() => picker.FilteredItems.Any(i => i.DisplayText == probe.Device.Name), "the probe in the device list");
                await picker.ItemClickAndSaveCommand.ExecuteAsync(picker.FilteredItems.First(i => i.DisplayText == probe.Device.Name));
                Assert.True(details.BluetoothConnectionViewModel.IsConnected);

                // Settings (the fleet list's menu) → Probe information: number, model and version from the probe.
                var fleets = await program.ScreenAsync<FleetsPageViewModel>();
                // The fleet list stays among the shown screens, so it is found without leaving the
                // inspection.
                fleets.HamburgerSettingNavigation.Execute();
                var settings = await program.ScreenAsync<SettingsPageViewModel>();
                await WaitForAsync(() => settings.BluetoothConnected, "the probe connected in Settings");
                await ((IMvxAsyncCommand)settings.NavigateToProbeInformationPageCommand).ExecuteAsync();
                var info = await program.ScreenAsync<ProbeInformationViewModel>();
                await WaitForAsync(() => info.ProbeTreadDepthUnit != null, "the probe's details");
                // Number, model and version are compared as one tuple, so a failure shows all
                // three.
                Assert.Equal(("TransLogik D4711", "PL1BT105b", "V2.31"), (info.DeviceNumber, info.ModelType, info.SoftwareVersion));
                await ((IMvxAsyncCommand)info.GoBackCommand).ExecuteAsync();
                settings.GoBackCommand.Execute();

                // Back on the inspection: a tread depth (mm) and a pressure (bar) from the probe, shown in the user's mm and psi.
                probe.SendReading("T12.5");
                // The tread depth arrives in mm, the user's unit, so it lands unchanged.
                await WaitForAsync(() => details.UntrackedInspectionDetail.RTD1 == 12.5, "the tread depth in RTD1");
                probe.SendReading("P8.5");
                // Waits for any pressure and then asserts the exact value, so a wrong conversion
                // fails on the assertion instead of timing out.
                await WaitForAsync(() => details.UntrackedInspectionDetail.Pressure > 0, "the pressure");
                // 8.5 bar × 14.5038 ≈ 123.3 psi, kept as 123.
                Assert.Equal(123, details.UntrackedInspectionDetail.Pressure); // 8.5 bar in whole psi
                details.SaveInspectionCommand.Execute();
                await WaitForAsync(() => !program.Presenter.Shown.Any(s => s.ViewModel == details), "the details screen closing after the save");

                var inspections = Mvx.IoCProvider.Resolve<IUntrackedInspectionService>();
                var fleetId = fleets.Fleets.Single(f => f.Name == "Demo Fleet").Id;
                // Inspections are queried by depot, so the depot comes from TRK-001 in the Demo
                // Fleet's vehicles.
                var depotId = (await Mvx.IoCProvider.Resolve<IVehicleService>().GetVehiclesByFleet(fleetId)).Single(v => v.Number == "TRK-001").DepotId.Value;
                var saved = (await inspections.GetDepotInspectionAsync(depotId)).Single(i => i.Comment == comment);
                // The details read back by the saved id must hold both readings as shown on
                // screen.
                Assert.Contains(await inspections.GetUntrackedInspectionDetails(saved.Id), d => d.RTD1 == 12.5 && d.Pressure == 123);
                // Closes the summary and then the vehicles screen, in the order they were opened.
                await ((IMvxAsyncCommand)summary.GoBackCommand).ExecuteAsync();
                await vehicles.GoBackCommand.ExecuteAsync();
            }
            finally
            {
                // Removed before the adapter is disabled, so later tests start with no probe in
                // range and Bluetooth off.
                probe.Remove();
                BluetoothAdapter.DefaultAdapter.Disable();
            }
        }
    }
}
