using System.Collections.Generic;
using System.Linq;
using Belvabex.Common.App.Core;
using Belvabex.Common.App.Core.Models;
using Belvabex.Common.App.Core.ViewModels;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using MvvmCross.Plugin.Messenger;
using Xunit;

namespace Belvabex.ToolboxTouch.Tests.Common
{
    /// <summary>
    /// How the vehicle layout control paints its wheels (VehicleLayoutControlColorHandler, driven
    /// through VehicleLayoutUserControlViewModel): inspection states, the focused axle on the
    /// policy and inspection pages, and the selection colours of the tyre pickers.
    /// Layout: axle 1 has 1L and 1R, axle 2 has 2LO, 2LI, 2RI and 2RO.
    /// </summary>
    public class VehicleLayoutColourTests
    {
        private static readonly VehicleLayoutControlColorScheme Scheme = new VehicleLayoutControlColorScheme
        {
            DefaultBackGroundColor = "def-bg", DefaultTextColor = "def-text", DefaultBorderColor = "def-border",
            FocusedBackGroundColor = "focus-bg", FocusedTextColor = "focus-text", FocusedBorderColor = "focus-border",
            CompleteInspectionColor = "complete", WarningConditionBackgroundColor = "warning",
            CriticalConditionBackgroundColor = "critical", ConditionTextColor = "condition-text"
        };

        private static readonly string[] Defaults = { "def-bg", "def-text", "def-border" };

        /// <summary>
        /// An inspection state colours the wheel's background and border (complete, warning,
        /// critical) with the condition text colour; "not inspected" puts the wheel back to the
        /// defaults. No other wheel changes.
        /// </summary>
        [Theory]
        [InlineData(InspectionStatus.CompleteWithNoCondition, "complete", "condition-text", "complete")]
        [InlineData(InspectionStatus.Warning, "warning", "condition-text", "warning")]
        [InlineData(InspectionStatus.Critical, "critical", "condition-text", "critical")]
        [InlineData(InspectionStatus.NotInspectedOrIncomplete, "def-bg", "def-text", "def-border")]
        public void InspectionState_ColoursOnlyThatWheel(InspectionStatus status, string background, string text, string border)
        {
            var layout = Layout();
            layout.SetConditionForWheelPosition("2LI", InspectionStatus.Warning);

            layout.SetConditionForWheelPosition("2LI", status);

            Assert.Equal(new[] { background, text, border }, Colours(layout, "2LI"));
            foreach (var other in layout.WheelPositions.Where(wp => wp.MountingCode != "2LI"))
                Assert.Equal(Defaults, Colours(other));
        }

        /// <summary>
        /// Focusing an axle focuses all its wheels and clears every other wheel to the defaults,
        /// so only the current axle stands out (its colours included, earlier states are gone).
        /// </summary>
        [Fact]
        public void FocusingAnAxle_FocusesItsWheels_AndResetsAllOthers()
        {
            var layout = Layout();
            layout.SetAxlePositionToFocused(1);
            layout.SetConditionForWheelPosition("2RO", InspectionStatus.Critical);

            layout.SetAxlePositionToFocused(2);

            foreach (var wheel in layout.WheelPositions)
                Assert.Equal(wheel.AxleNumber == 2 ? new[] { "focus-bg", "focus-text", "focus-border" } : Defaults, Colours(wheel));
        }

        /// <summary>
        /// A selection paints each listed wheel (background and border) in its colour, with white
        /// text, or black text on a white ("#FFFFFF") wheel; wheels not listed lose any earlier
        /// selection, and a code not on the layout is passed over.
        /// </summary>
        [Fact]
        public void Selection_PaintsListedWheels_AndClearsTheRest()
        {
            var layout = Layout();
            layout.UpdateButtonsBackground(new List<string> { "1L", "2LO" });

            layout.UpdateButtonsBackground(new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("1R", "#CF3135"),
                new KeyValuePair<string, string>("2RI", "#FFFFFF"),
                new KeyValuePair<string, string>("3L", "#00801A")
            });

            Assert.Equal(new[] { "#CF3135", "#FFFFFF", "#CF3135" }, Colours(layout, "1R"));
            Assert.Equal(new[] { "#FFFFFF", "#000000", "#FFFFFF" }, Colours(layout, "2RI"));
            foreach (var code in new[] { "1L", "2LO", "2LI", "2RO" })
                Assert.Equal(Defaults, Colours(layout, code));
        }

        private static VehicleLayoutUserControlViewModel Layout()
        {
            var layout = new VehicleLayoutUserControlViewModel(Fake.Of<IMasterService>(), Fake.Of<IMvxMessenger>(), Fake.Of<IAccountService>());
            foreach (var (code, axle) in new[] { ("1L", 1), ("1R", 1), ("2LO", 2), ("2LI", 2), ("2RI", 2), ("2RO", 2) })
                layout.WheelPositions.Add(new VehicleLayoutWheelPosition { MountingCode = code, AxleNumber = axle });
            layout.SetDefaults(Scheme);
            return layout;
        }

        private static string[] Colours(VehicleLayoutUserControlViewModel layout, string code) =>
            Colours(layout.WheelPositions.Single(wp => wp.MountingCode == code));

        private static string[] Colours(VehicleLayoutWheelPosition wheel) =>
            new[] { wheel.BackgroundColor, wheel.TextColor, wheel.BorderColor };
    }
}
