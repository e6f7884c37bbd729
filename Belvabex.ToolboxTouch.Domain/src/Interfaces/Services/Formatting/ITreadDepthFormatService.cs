/*
 * Contract for formatting and parsing tread depths: callers set a unit with SetTreadDepthUnit and
 * read it back through PreferenceTreadDepthUnit, convert values with the Get and Parse methods,
 * and render them with the ToFormattedString overloads. Most inputs are nullable, so an absent
 * reading can be passed straight through.
 */
namespace Belvabex.ToolboxTouch.Domain.Interfaces.Services.Formatting;

using System.Globalization;
using Model;

public interface ITreadDepthFormatService
{
    TreadDepthUnit PreferenceTreadDepthUnit { get; }

    int MaxValue { get; }

    double? GetFormattedTreadDepth(double? treadDepth);

    string ToFormattedString(double? value, CultureInfo culture);

    bool IsTreadDepthInThirtySeconds();

    string ToFormattedString(decimal? value, CultureInfo culture);

    double? GetParseTreadDepth(double? treadDepth);

    void SetTreadDepthUnit(TreadDepthUnit treadDepthUnit);

    void SetTestInstructionId(TestInstruction testInstruction);

    decimal? GetTreadDepthByTestInstructionUOM(decimal? treadDepth);

    decimal? ParseIWDepth(decimal treadDepth, int precision);

    decimal? GetHTTreadDepthByUOM(decimal? treadDepth);

    decimal? GetCMTreadDepthByUOM(decimal? treadDepth);

    string ToCMFormattedString(decimal? value, CultureInfo culture);

    string GetTreadDepthUnitString();
}
