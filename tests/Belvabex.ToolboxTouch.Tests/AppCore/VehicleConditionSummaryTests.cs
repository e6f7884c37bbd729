using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Belvabex.ToolboxTouch.App.Core.ModelExtensionMethods;
using Belvabex.ToolboxTouch.App.Core.Utilities;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Model;
using Belvabex.ToolboxTouch.Domain.Model.Interfaces;
using Belvabex.ToolboxTouch.Tests.Common;
using MvvmCross.Base;
using MvvmCross.IoC;
using Xunit;

namespace Belvabex.ToolboxTouch.Tests.AppCore
{
    /// <summary>
    /// A vehicle's conditions summed up the way the vehicle lists and layouts show them: the
    /// tracker's wheel colours, the in-service list's tyre counts and colours, the yard check's
    /// condition counts.
    /// Vehicle: steer axle 1 (1L, 1R; standard 100, pull point 3), drive axle 2 with duals
    /// (2LO/2LI, 2RI/2RO; standard 120, pull point 5), spare SP; fleet limits warning 10 %,
    /// critical 25 %, dual mismatch 10; damage 7 is critical, damage 8 a warning.
    /// </summary>
    public class VehicleConditionSummaryTests
    {
        private const string Red = "#CF3135", Orange = "#FF8B03", Green = "#00801A", Black = "#000000";

        private static readonly VehicleLayoutMountingPosition[] Layout =
        {
            Position("1L", 1, null), Position("1R", 1, null),
            Position("2LO", 2, "2LI"), Position("2LI", 2, "2LO"), Position("2RI", 2, "2RO"), Position("2RO", 2, "2RI"),
            Position("SP", null, null),
        };

        private static readonly VehicleLayoutAxle[] Axles =
        {
            new VehicleLayoutAxle { VehicleLayoutId = 5, AxleNumber = 1, AxleTypeId = (int)AxleType.Steer },
            new VehicleLayoutAxle { VehicleLayoutId = 5, AxleNumber = 2, AxleTypeId = (int)AxleType.Drive },
        };

        private static readonly IVehicleStandard[] Standards =
        {
            new VehicleStandard { AxleCode = "1", Pressure = 100, Pullpoint = 3 },
            new VehicleStandard { AxleCode = "2", Pressure = 120, Pullpoint = 5 },
        };

        private static readonly List<Damage> Damages = new List<Damage>
        {
            new Damage { Id = 7, Level = 2 }, new Damage { Id = 8, Level = 1 },
        };

        public VehicleConditionSummaryTests()
        {
            var provider = MvxIoCProvider.Initialize();
            if (!provider.CanResolve<IMvxMainThreadAsyncDispatcher>())
                provider.RegisterSingleton<IMvxMainThreadAsyncDispatcher>(new MvxMainThreadAsyncDispatcher());
        }

        /// <summary>
        /// The tracker colours only wheels that were inspected or carry a sensor severity or task,
        /// in layout order: red for any critical, else orange for any warning, else green. The
        /// latest inspection's readings win over the fitment's, each axle is judged by its own
        /// standard, dual partners are compared, and a spare is judged without an axle.
        /// </summary>
        [Theory]
        [InlineData("fitted to standard, 1R not inspected", "1L:green 2LO:green")]
        [InlineData("low pressure at last inspection", "2LO:red")]
        [InlineData("worn at last inspection", "2LO:orange 1L:green")]
        [InlineData("dual pressure gap", "2LO:orange 2LI:orange")]
        [InlineData("critical damage, unknown damage", "1L:red 1R:green")]
        [InlineData("valve inaccessible, cap missing at fitment", "1L:red")]
        [InlineData("spare without cap", "SP:orange")]
        [InlineData("sensor warning on an uninspected tyre", "2RO:orange")]
        [InlineData("critical task on an uninspected tyre", "2RI:red")]
        public void TrackerWheelColours_ShowTheWorstConditionOfEachInspectedWheel(string scenario, string expected)
        {
            var inspections = new List<TrackedTireInspection>();
            var sensorDetails = new List<PositionDetail>();
            var taskDetails = new List<PositionTaskDetail>();
            switch (scenario)
            {
                case "fitted to standard, 1R not inspected":
                    inspections.Add(Fitted("2LO", 120));
                    inspections.Add(Fitted("1R", 100, inspected: false));
                    inspections.Add(Fitted("1L", 100));
                    break;
                case "low pressure at last inspection":
                    inspections.Add(Fitted("2LO", 120, i => i.LastInspectionPressure = 85));
                    break;
                case "worn at last inspection":
                    inspections.Add(Fitted("2LO", 120, i => i.LastInspectionRtd1 = 6));
                    inspections.Add(Fitted("1L", 100, i => i.LastInspectionRtd1 = 6));
                    break;
                case "dual pressure gap":
                    inspections.Add(Fitted("2LO", 125));
                    inspections.Add(Fitted("2LI", 115));
                    break;
                case "critical damage, unknown damage":
                    inspections.Add(Fitted("1L", 100, i => i.LatestDamageId = 7));
                    inspections.Add(Fitted("1R", 100, i => i.LatestDamageId = 99));
                    break;
                case "valve inaccessible, cap missing at fitment":
                    inspections.Add(Fitted("1L", 100, i => { i.FitmentInaccessibleValve = true; i.FitmentIsCapPresent = false; }));
                    break;
                case "spare without cap":
                    inspections.Add(Fitted("SP", 120, i => i.FitmentIsCapPresent = false));
                    break;
                case "sensor warning on an uninspected tyre":
                    sensorDetails.Add(new PositionDetail { MountingPosition = "Pos 2RO", Severity = 1 });
                    sensorDetails.Add(new PositionDetail { MountingPosition = "Pos 2RI", Severity = null });
                    break;
                case "critical task on an uninspected tyre":
                    taskDetails.Add(new PositionTaskDetail { MountPosition = "Pos 2RI", Severity = 0, TaskDetails = new List<TaskDetail> { new TaskDetail { Severity = 2 } } });
                    break;
            }
            var colours = new TrackedTireInspectionColorManager(Standards, Defaults(), Axles, Layout, Damages);

            var result = colours.GetMountingPositionColors(inspections, sensorDetails, taskDetails);

            var names = new Dictionary<string, string> { [Red] = "red", [Orange] = "orange", [Green] = "green" };
            var expectedInLayoutOrder = expected.Split(' ').OrderBy(e => Layout.ToList().FindIndex(p => p.MountingPositionCode == e.Split(':')[0]));
            Assert.Equal(string.Join(" ", expectedInLayoutOrder), string.Join(" ", result.Select(r => r.Key + ":" + names[r.Value])));
        }

        /// <summary>
        /// The in-service vehicle list counts tyres, not conditions: a tyre with any critical is
        /// one critical tyre and not also a warning one, several warnings make one warning tyre.
        /// All four depth readings count, each axle has its own standard, valve caps and dual gaps
        /// do not count, and the spare is left out of the counts and shown black.
        /// </summary>
        [Fact]
        public void InServiceList_CountsCriticalAndWarningTyres_AndColoursEachPosition()
        {
            var inspection = new UntrackedInspection
            {
                Details = new List<UntrackedInspectionDetail>
                {
                    Detail("1L", 100, 8, capPresent: true, fourthDepth: 4),
                    Detail("1R", 70, 4, capPresent: true),
                    Detail("2LO", 105, 6, capPresent: true, damageId: 8),
                    Detail("2LI", 125, 12, capPresent: null),
                    Detail("SP", 10, 1, capPresent: null),
                }
            };
            var lookups = new VehicleConditionLookups(Standards, Defaults(), Damages);

            Assert.Equal(1, inspection.GetInServiceTireCriticalConditionCountAsync(lookups, Layout));
            Assert.Equal(2, inspection.GetInServiceTireWarningConditionCountAsync(lookups, Layout));
            Assert.Equal(
                new[] { "1L:" + Orange, "1R:" + Red, "2LO:" + Orange, "2LI:" + Green, "SP:" + Black },
                inspection.GetInServiceTireInspectionStatusColorsAsync(lookups, Layout).Select(c => c.Key + ":" + c.Value));
        }

        /// <summary>
        /// The yard check list counts conditions: each one adds a count (a tyre can be both
        /// critical and warning), a missing valve cap warns, a pressure gap to the dual partner
        /// adds half a warning on each side, and each axle is judged by its own standard.
        /// </summary>
        [Fact]
        public async Task YardCheckList_CountsEveryCondition_WithDualGapsAndValveCaps()
        {
            var inspection = new UntrackedInspection
            {
                IndividualVehicleId = 40,
                Details = new List<UntrackedInspectionDetail>
                {
                    Detail("1L", 100, 8, capPresent: true),
                    Detail("1R", 70, 4, capPresent: true),
                    Detail("2LO", 115, 12, capPresent: true, damageId: 8),
                    Detail("2LI", 125, 12, capPresent: null),
                }
            };
            var vehicleService = Fake.Of<IVehicleService>(("GetVehicleLayoutMountingPositionAsync", a => Layout.First(p => p.MountingPositionCode == (string)a[1])));
            var masterService = Fake.Of<IMasterService>(("GetVehicleLayoutAxlesAsync", a => Axles.Where(x => x.VehicleLayoutId == (int)a[0]).ToList()));
            var lookups = new VehicleConditionLookups(Standards, Defaults(), Damages);

            Assert.Equal(4, await inspection.GetWarningConditionCountAsync(vehicleService, lookups, masterService));
            Assert.Equal(1, await inspection.GetImmediateActionConditionCountAsync(vehicleService, lookups, masterService));
        }

        private static FleetVehicleDefault Defaults() =>
            new FleetVehicleDefault { WarningLimit = 10, CriticalLimit = 25, MaxPressureMismatch = 10 };

        private static VehicleLayoutMountingPosition Position(string code, int? axle, string dual) =>
            new VehicleLayoutMountingPosition
            {
                VehicleLayoutId = 5, MountingPositionCode = code, Description = "Pos " + code, AxleNumber = axle, CodeDual = dual,
            };

        private static TrackedTireInspection Fitted(string code, double pressure, System.Action<TrackedTireInspection> change = null, bool inspected = true)
        {
            var inspection = new TrackedTireInspection
            {
                MountingPositionCode = code, HasBeenInspected = inspected,
                FitmentPressure = pressure, FitmentRtd1 = 12, FitmentRtd2 = 12, FitmentIsCapPresent = true,
            };
            change?.Invoke(inspection);
            return inspection;
        }

        private static UntrackedInspectionDetail Detail(string code, double pressure, double depth, bool? capPresent, int? damageId = null, double? fourthDepth = null) =>
            new UntrackedInspectionDetail
            {
                MountingPositionCode = code, Pressure = pressure, RTD1 = depth, RTD4 = fourthDepth, IsCapPresent = capPresent, DamageId = damageId,
            };
    }
}
