/*
 * Declares a contract that turns nullable pressures, as double or decimal, into other nullable
 * values or culture-aware strings, and reports a PressureUnit and a mismatch validation. The two
 * void setters take a TestInstruction and a PressureUnit and return nothing, so any effect they
 * have is on state the implementing object keeps.
 */
using Belvabex.ToolboxTouch.Domain.Model;
using Belvabex.ToolboxTouch.Domain.Model.Interfaces;
using System.Globalization;

namespace Belvabex.ToolboxTouch.Domain.Interfaces.Services.Formatting
{
    public interface IPressureFormatService
    {
        double? GetPressureByUserPreference(double? pressure);
        double? GetUncappedPressureByUserPreference(double? pressure);
        decimal? GetPressureByTestInstructionPreference(decimal? pressure);
        int MaxValue { get; }
        int Precision { get; }
        string ToFormattedString(double? pressure, CultureInfo userCultureInfo);
        string ToFormattedString(decimal? value, CultureInfo culture);
        void SetTestInstructionId(TestInstruction testInstructionId);
        void SetPressureUnit(PressureUnit pressureUnit);
        PressureUnit GetPressureUnitByUserPreference();
        PressureUnit GetCurrentPressureUnit();
        IMismatchValidation GetPressureUnitMismatchValidationByUserPreference();
    }
}
