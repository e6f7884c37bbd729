using System.Globalization;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Model;
using Belvabex.ToolboxTouch.Services.Formatting;
using Belvabex.ToolboxTouch.Services.UnitConverter;
using Belvabex.ToolboxTouch.Tests.Common;
using Xunit;

namespace Belvabex.ToolboxTouch.Tests.Services
{
    /// <summary>
    /// Tread depths as the inspection screens store and show them, and the conversion of probe
    /// readings into the unit the user works in (their stored UOMTreadDepth).
    /// </summary>
    public class TreadDepthServicesTests
    {
        /// <summary>
        /// A typed depth in the user's unit is kept at 0 or above, and within 256 thirty-seconds,
        /// and cut, not rounded: whole thirty-seconds, one decimal of a millimetre. The screen text
        /// shows the same digits.
        /// </summary>
        [Theory]
        [InlineData(TreadDepthUnit.ThirtySeconds, 12.9, 12, "12")]
        [InlineData(TreadDepthUnit.ThirtySeconds, 300, 256, "256")]
        [InlineData(TreadDepthUnit.ThirtySeconds, -2, 0, "0")]
        [InlineData(TreadDepthUnit.Millimeters, 5.67, 5.6, "5.6")]
        [InlineData(TreadDepthUnit.Millimeters, 12.57, 12.5, "12.5")]
        [InlineData(TreadDepthUnit.Millimeters, -0.5, 0, "0.0")]
        public void TreadDepthFormat_KeepsDepthInRangeAndCutsToTheUnitsPrecision(TreadDepthUnit userUnit, double typed, double kept, string text)
        {
            var account = Fake.Of<IAccountService>(("get_CurrentUser", _ => new User { UOMTreadDepth = (byte)userUnit }));
            var service = new TreadDepthFormatService(account, Fake.Of<IResourceLoader>());

            Assert.Equal(kept, service.GetFormattedTreadDepth(typed));
            Assert.Equal(text, service.ToFormattedString(typed, CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// A probe reading (in mm, thirty-seconds or decimal inches) comes out in the user's unit,
        /// as the Bluetooth page asks for it with the user's stored UOMTreadDepth
        /// (25.4 mm to the inch, 32 thirty-seconds to the inch).
        /// </summary>
        [Theory]
        [InlineData("mm", 12.7, TreadDepthUnit.ThirtySeconds, 16.0)]
        [InlineData("mm", 12.7, TreadDepthUnit.Inches, 0.5)]
        [InlineData("mm", 12.7, TreadDepthUnit.Millimeters, 12.7)]
        [InlineData("32nds", 8, TreadDepthUnit.Millimeters, 6.35)]
        [InlineData("32nds", 8, TreadDepthUnit.Inches, 0.25)]
        [InlineData("inches", 0.25, TreadDepthUnit.ThirtySeconds, 8.0)]
        [InlineData("inches", 0.5, TreadDepthUnit.Millimeters, 12.7)]
        public void TreadDepthConverter_GivesTheProbeReadingInTheUsersUnit(string probeUnit, double reading, TreadDepthUnit userUnit, double expected)
        {
            var service = new TreadDepthUnitConverterService();
            var user = new User { UOMTreadDepth = (byte)userUnit };
            var asked = (TreadDepthUnit)user.UOMTreadDepth;

            var converted = probeUnit switch
            {
                "mm" => service.ConvertFromMilliMeter(reading, asked),
                "32nds" => service.ConvertFromInches32(reading, asked),
                _ => service.ConvertFromDecimalInches(reading, asked),
            };

            Assert.NotNull(converted);
            Assert.Equal(expected, converted.Value, 6);
        }
    }
}
