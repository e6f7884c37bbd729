using System.Globalization;
using Belvabex.Common.App.Core;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Model;
using Belvabex.ToolboxTouch.Services.Formatting;
using Belvabex.ToolboxTouch.Services.UnitConverter;
using Belvabex.ToolboxTouch.Tests.Common;
using Xunit;

namespace Belvabex.ToolboxTouch.Tests.Services
{
    /// <summary>
    /// Pressure values as the inspection and policy screens store and show them, and the
    /// conversion of probe and sensor readings into the user's unit.
    /// </summary>
    public class PressureServicesTests
    {
        /// <summary>
        /// A typed pressure is kept within 0 to the unit's cap (200 psi, 2000 kPa, 20 bar) and cut,
        /// not rounded, to the unit's precision: whole psi and kPa, two decimals of a bar (without
        /// binary error: 2.3 bar stays 2.3). The uncapped form (used for policy values) only cuts.
        /// The screen text shows the same digits. The unit is the one set for the fleet, not the
        /// user's own (psi here).
        /// </summary>
        [Theory]
        [InlineData(PressureUnit.Psi, 32.9, 32, 32, "32")]
        [InlineData(PressureUnit.Psi, 250.6, 200, 250, "200")]
        [InlineData(PressureUnit.Psi, -3, 0, -3, "0")]
        [InlineData(PressureUnit.Kpa, 250.7, 250, 250, "250")]
        [InlineData(PressureUnit.Kpa, 2500, 2000, 2500, "2,000")]
        [InlineData(PressureUnit.Bar, 2.456, 2.45, 2.45, "2.45")]
        [InlineData(PressureUnit.Bar, 2.3, 2.3, 2.3, "2.30")]
        [InlineData(PressureUnit.Bar, 25.5, 20, 25.5, "20.00")]
        public void PressureFormat_CapsAndCutsToTheUnitsPrecision(PressureUnit unit, double typed, double kept, double uncapped, string text)
        {
            var account = Fake.Of<IAccountService>(("get_CurrentUser", _ => new User { PressureUnit = (byte)PressureUnit.Psi }));
            var service = new PressureFormatService(account);
            service.SetPressureUnit(unit);

            Assert.Equal(kept, service.GetPressureByUserPreference(typed));
            Assert.Equal(uncapped, service.GetUncappedPressureByUserPreference(typed));
            Assert.Equal(text, service.ToFormattedString(typed, CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Readings from a probe or sensor (bar, psi or kPa) come out in the asked unit; with no
        /// unit there is no value. The older static converter in Common and the service give the
        /// same numbers.
        /// </summary>
        [Theory]
        [InlineData(PressureUnit.Bar, 2.5, PressureUnit.Kpa, 250.0)]
        [InlineData(PressureUnit.Bar, 1.0, PressureUnit.Psi, 14.5038)]
        [InlineData(PressureUnit.Bar, 2.2, PressureUnit.Bar, 2.2)]
        [InlineData(PressureUnit.Psi, 30.0, PressureUnit.Bar, 2.0684)]
        [InlineData(PressureUnit.Psi, 30.0, PressureUnit.Kpa, 206.8427)]
        [InlineData(PressureUnit.Kpa, 250.0, PressureUnit.Bar, 2.5)]
        [InlineData(PressureUnit.Kpa, 250.0, PressureUnit.Psi, 36.2594)]
        [InlineData(PressureUnit.Psi, 30.0, null, null)]
        public void PressureConverters_GiveTheReadingInTheAskedUnit(PressureUnit from, double reading, PressureUnit? to, double? expected)
        {
            var service = new PressureUnitConverterService();
#pragma warning disable CS0618 // the obsolete converter is still called by the screens
            var (byService, byCommon) = from switch
            {
                PressureUnit.Bar => (service.ConvertFromBar(reading, to), PressureUnitConverter.ConvertFromBar(reading, to)),
                PressureUnit.Psi => (service.ConvertFromPsi(reading, to), PressureUnitConverter.ConvertFromPsi(reading, to)),
                _ => (service.ConvertFromKpa(reading, to), PressureUnitConverter.ConvertFromKpa(reading, to)),
            };
#pragma warning restore CS0618

            Assert.Equal(expected.HasValue, byService.HasValue);
            Assert.Equal(expected.HasValue, byCommon.HasValue);
            if (expected.HasValue)
            {
                Assert.Equal(expected.Value, byService.Value, 4);
                Assert.Equal(expected.Value, byCommon.Value, 4);
            }
        }
    }
}
