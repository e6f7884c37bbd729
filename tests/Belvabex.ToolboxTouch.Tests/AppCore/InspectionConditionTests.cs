using System.Linq;
using Belvabex.ToolboxTouch.App.Core.Helper.PressureInfo.Factory;
using Belvabex.ToolboxTouch.App.Core.Models.Conditions;
using Belvabex.ToolboxTouch.Domain.Model;
using MvvmCross.Base;
using MvvmCross.IoC;
using Xunit;

namespace Belvabex.ToolboxTouch.Tests.AppCore
{
    /// <summary>
    /// The per-tyre conditions every inspection screen counts and colours by (pressure against the
    /// axle's standard and the fleet's limits, tread depth against the pull point, the dual partner,
    /// the valve cap).
    /// Standard: 100 (recommended pressure), pull point 3; fleet limits: warning 10 %, critical 25 %,
    /// dual mismatch 10.
    /// </summary>
    public class InspectionConditionTests
    {
        /// <summary>
        /// The inspection detail's setters tell their listeners through the main-thread dispatcher
        /// the app's setup registers.
        /// </summary>
        public InspectionConditionTests()
        {
            var provider = MvxIoCProvider.Initialize();
            if (!provider.CanResolve<IMvxMainThreadAsyncDispatcher>())
                provider.RegisterSingleton<IMvxMainThreadAsyncDispatcher>(new MvxMainThreadAsyncDispatcher());
        }

        private static FleetVehicleDefault Defaults() =>
            new FleetVehicleDefault { WarningLimit = 10, CriticalLimit = 25, MaxPressureMismatch = 10 };

        private static VehicleStandard Standard(double pressure = 100, double? minPsi = null) =>
            new VehicleStandard { AxleCode = "1", Pressure = pressure, Pullpoint = 3, MinPSI = minPsi };

        /// <summary>
        /// A standard without its own minimum gets the percentage rule: critical at or below the
        /// recommended pressure less the critical limit (rounded down, the value the axle header
        /// shows after the slash) and at or above it plus the limit; warning at or past the warning
        /// limit below. A standard with a minimum PSI is critical at or below that minimum instead.
        /// A critical pressure is not also a warning.
        /// </summary>
        [Theory]
        [InlineData(100, null, 91, 0, 0, 75)]
        [InlineData(100, null, 90, 1, 0, 75)]
        [InlineData(100, null, 75, 0, 1, 75)]
        [InlineData(100, null, 124, 0, 0, 75)]
        [InlineData(100, null, 125, 0, 1, 75)]
        [InlineData(110, null, 82.5, 1, 0, 82)]
        [InlineData(100, 80.0, 80, 0, 1, 80)]
        [InlineData(100, 80.0, 81, 1, 0, 80)]
        public void Pressure_WarnsAndIsCriticalAtTheStandardsLimits(double recommended, double? minPsi, double pressure, double warnings, double criticals, double shownMinimum)
        {
            var standard = Standard(recommended, minPsi);
            var condition = PressureCondition.Get(standard, Defaults());

            condition.UpdateCurrentValue(pressure);

            Assert.Equal((warnings, criticals), (condition.WarningConditionCount, condition.CriticalConditionCount));
            Assert.Equal(shownMinimum, new PressureInfoFactory().Get(Defaults(), standard).MinPSI);
        }

        /// <summary>
        /// A gap to the dual partner at or above the fleet's mismatch limit adds half a warning on
        /// top of the tyre's own warning (each partner reports it); an inaccessible valve adds a
        /// critical; a missing reading on either side gives no mismatch.
        /// </summary>
        [Theory]
        [InlineData(100.0, 90.0, null, 0.5, 0)]
        [InlineData(100.0, 91.0, null, 0, 0)]
        [InlineData(90.0, 100.0, null, 1.5, 0)]
        [InlineData(75.0, 100.0, null, 0.5, 1)]
        [InlineData(null, 100.0, true, 0, 1)]
        [InlineData(75.0, null, true, 0, 2)]
        public void Pressure_DualMismatchAddsHalfAWarning_InaccessibleValveACritical(double? pressure, double? dualPressure, bool? inaccessibleValve, double warnings, double criticals)
        {
            var condition = PressureCondition.Get(Standard(), Defaults());

            condition.UpdateCurrentValue(pressure);
            condition.UpdateDualValue(dualPressure);
            condition.UpdateInaccessibleValveValue(inaccessibleValve);

            Assert.Equal((warnings, criticals), (condition.WarningConditionCount, condition.CriticalConditionCount));
            Assert.Equal(warnings % 1 != 0, condition.HasMismatch);
        }

        /// <summary>
        /// The lowest of the tyre's readings is judged: critical at or below the pull point,
        /// warning up to 2 above it. Any reading more than 4 away from any of the dual's readings
        /// is a mismatch (half a warning); tread deeper than at the last inspection is critical.
        /// Readings are "depth one,two,three,four", empty for none.
        /// </summary>
        [Theory]
        [InlineData("6", "", null, 0, 0)]
        [InlineData("5", "", null, 1, 0)]
        [InlineData("3", "", null, 0, 1)]
        [InlineData("8,,,4", "", null, 1, 0)]
        [InlineData("", "20", null, 0, 0)]
        [InlineData("12,8", "12", null, 0, 0)]
        [InlineData("12,7", "12", null, 0.5, 0)]
        [InlineData("5", "9.5", null, 1.5, 0)]
        [InlineData("8", "", 7.0, 0, 1)]
        [InlineData("7", "", 7.0, 0, 0)]
        public void TreadDepth_JudgesTheLowestReadingAgainstThePullPoint(string depths, string dualDepths, double? lastInspectionDepth, double warnings, double criticals)
        {
            var condition = TreadDepthCondition.Get(Standard());
            Fill(condition.CurrentDepths, depths);
            Fill(condition.DualDepths, dualDepths);
            condition.LastInspectionRTD = lastInspectionDepth;

            Assert.Equal((warnings, criticals), (condition.WarningConditionCount, condition.CriticalConditionCount));
        }

        /// <summary>
        /// The two valve-cap buttons of a tyre cell ("M" missing, "R" replaced), tapped in turn
        /// from the tyre's recorded cap: a missing cap warns; a replaced one does not warn but still
        /// shows as missing/replaced; tapping missing on a replaced cap puts the cap back; no
        /// recorded cap counts as missing.
        /// </summary>
        [Theory]
        [InlineData(true, "", 0, false)]
        [InlineData(true, "M", 1, true)]
        [InlineData(true, "R", 0, true)]
        [InlineData(true, "RM", 0, false)]
        [InlineData(true, "RR", 1, true)]
        [InlineData(null, "", 1, true)]
        public void ValveCap_TapsSetTheWarningAndTheMissingMark(bool? capPresent, string taps, double warnings, bool shownMissing)
        {
            var detail = new UntrackedInspectionDetail { IsCapPresent = capPresent };
            var condition = new ValveCapCondition(detail);

            foreach (var tap in taps)
            {
                if (tap == 'M')
                    condition.ToggleIsCapPresent();
                else
                    condition.ToggleValveCapReplaced();
            }

            Assert.Equal((warnings, 0.0), (condition.WarningConditionCount, condition.CriticalConditionCount));
            Assert.Equal(shownMissing, condition.HasMissingOrReplacedValveCap());
        }

        private static void Fill(TreadDepthReadings readings, string depths)
        {
            var values = depths.Split(',').Select(d => d == "" ? (double?)null : double.Parse(d, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
            readings.DepthOne = values.ElementAtOrDefault(0);
            readings.DepthTwo = values.ElementAtOrDefault(1);
            readings.DepthThree = values.ElementAtOrDefault(2);
            readings.DepthFour = values.ElementAtOrDefault(3);
        }
    }
}
