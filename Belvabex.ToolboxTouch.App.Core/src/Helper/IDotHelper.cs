/*
 * Parses and formats DOT week and year parts. Parsing returns a nullable week and year plus an
 * error message, controlled by a required flag. Retread validation compares the casing and retread
 * ages.
 */
namespace Belvabex.ToolboxTouch.App.Core.Helper
{
    public interface IDotHelper
    {
        (int? WeekPart, int? YearPart, string ErrorMessage) ParseDotStringAsDateParts(string dotString, bool IsRequired);
        bool IsRetreadDotValid(string casingDotAge, string retreadDotAge, bool casingDotRequired, bool retreadDotIsRequired);
        string GetDisplayStringForWeek(int? dotWeek);
        string GetDisplayStringForYear(int? dotYear);
        string GetDisplayStringForDateParts(int? dotWeek, int? dotYear);
    }
}
