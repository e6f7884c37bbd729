/*
 * Validates and converts DOT codes of up to four characters: a two-digit week followed by a
 * two-digit year. ParseDotStringAsDateParts splits the string, and DotIsValid checks each part
 * against the calendar and the current date. GetDotError then turns the two validity flags into a
 * localized message from the resource loader. ParseDotStringAsDateTime reuses that parse to build
 * an approximate date, which IsRetreadDotValid uses to compare a casing code with a retread code.
 * The display methods go the other way, formatting numbers back into zero-padded two-digit text,
 * and the shared calendar supplies year expansion and week numbering for every check.
 */
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using System;
using System.Globalization;
using System.Linq;

namespace Belvabex.ToolboxTouch.App.Core.Helper
{
    public class DotHelper: IDotHelper
    {
        /// <summary>
        /// Lowest accepted four-digit year. It is also the offset GetDisplayStringForYear
        /// subtracts, so 2023 displays as "23".
        /// </summary>
        const int MIN_DOT_YEAR = 2000;
        private readonly IResourceLoader resourceLoader;
        /// <summary>
        /// ToFourDigitYear expands two-digit years and GetWeekOfYear numbers weeks, always with
        /// FirstFullWeek starting on Sunday.
        /// </summary>
        private readonly GregorianCalendar calendar;

        public DotHelper(IResourceLoader resourceLoader)
        {
            this.resourceLoader = resourceLoader;
            calendar = new GregorianCalendar(GregorianCalendarTypes.Localized);
        }

        /// <summary>
        /// If the DotString is valid, the week and year are returned as ints. If DotString is not valid, an error string is returned.
        /// </summary>
        public (int? WeekPart, int? YearPart, string ErrorMessage) ParseDotStringAsDateParts(string dotString, bool IsRequired)
        {
            string weekDotString = null, yearDotString = null;
            if (!string.IsNullOrEmpty(dotString))
            {
                // Overlong input is rejected with an exception rather than an error message, so
                // callers must cap input at four characters.
                if (dotString.Length > 4)
                {
                    throw new ArgumentException("DOT string is longer than 4 characters", nameof(dotString));
                }
                // For three or four characters, the first two are the week and the rest the year.
                // Three characters leave a one-character year, which IsValidDotString rejects.
                if (dotString.Length > 2)
                {
                    weekDotString = dotString.Substring(0, 2);
                    yearDotString = dotString.Substring(2, dotString.Length - 2);
                }
                else if (dotString.Length <= 2)
                {
                    // Input of one or two characters is taken as the week only. yearDotString
                    // stays null, so the year is reported invalid: "12" yields DotYearIncorrect.
                    weekDotString = dotString;
                }
            }
            var (isValidDotWeek, isValidDotYear) = DotIsValid(weekDotString, yearDotString, IsRequired);
            string dotError = GetDotError(isValidDotWeek, isValidDotYear);

            int? weekDotInt = null, yearDotInt = null;
            // Numbers come back only when both parts pass. Empty optional input passes both
            // checks, but TryParse of null fails, so the result is (null, null, null). YearPart is
            // the two-digit value as typed: "1223", when valid, gives (12, 23, null).
            if (isValidDotWeek && isValidDotYear)
            {
                weekDotInt = int.TryParse(weekDotString, out var week) ? week : (int?)null;
                yearDotInt = int.TryParse(yearDotString, out var year) ? year : (int?)null;
            }
            return (weekDotInt, yearDotInt, dotError);
        }

        /// <summary>
        /// Casing DOT must be less than Retread DOT if both are populated otherwise it's valid
        /// </summary>
        /// <returns> Returns true if Retread DOT is newer or retread to older is null</returns>
        public bool IsRetreadDotValid(string casingDotAge, string retreadDotAge,
                                                      bool casingDotRequired, bool retreadDotIsRequired)
        {
            // Empty or invalid codes parse to null, and a null on either side makes this method
            // return true.
            var casingDotDate = ParseDotStringAsDateTime(casingDotAge, casingDotRequired);
            var retreadDotDate = ParseDotStringAsDateTime(retreadDotAge, retreadDotIsRequired);

            if (casingDotDate != null && retreadDotDate != null)
            {
                // Equal dates pass; the check fails only when the casing date is later than the
                // retread date.
                return casingDotDate <= retreadDotDate;
            }
            return true;
        }

        /// <summary>
        /// Get the display string for the output of a DOT WEEK
        /// </summary>
        public string GetDisplayStringForWeek(int? dotWeek)
        {
            // Single digits are padded: 5 gives "05" and 12 gives "12". Null, zero or negative
            // input gives null.
            if (dotWeek != null && dotWeek > 0)
                return (dotWeek <= 9) ? "0" + dotWeek.ToString() : dotWeek.ToString();
            return null;
        }

        /// <summary>
        /// Get the display string for the output of a DOT YEAR
        /// </summary>
        //The YEAR (of manufacture) is expressed by means of a 2-digit code starting from the year 2000. Example; 35=2035.
        //http://www.ukas.com/wp-content/uploads/schedule_uploads/109404/TW-08-Issue-04.pdf
        public string GetDisplayStringForYear(int? dotYear)
        {
            // Expects a four-digit year: 2005 gives "05" and 2023 gives "23". Null or non-positive
            // input gives null.
            if (dotYear != null && dotYear > 0)
            {
                return (dotYear - MIN_DOT_YEAR <= 9) ? "0" + (dotYear - MIN_DOT_YEAR).ToString() : (dotYear - MIN_DOT_YEAR).ToString();
            }
            return null;
        }

        public string GetDisplayStringForDateParts(int? dotWeek, int? dotYear)
        {
            // A null part contributes nothing to the concatenation. (5, 2023) gives "0523", and
            // two nulls give an empty string.
            return GetDisplayStringForWeek(dotWeek) + GetDisplayStringForYear(dotYear);
        }

        /// <summary>
        /// Returns a date representing the date of manufacture
        /// </summary>
        private DateTime? ParseDotStringAsDateTime(string dotString, bool IsRequired)
        {
            if (!string.IsNullOrEmpty(dotString))
            {
                var (dotWeek, dotYear, dotError) = ParseDotStringAsDateParts(dotString, IsRequired);

                // Requires both numbers and no error, so a code that fails validation yields null
                // rather than a date.
                if (dotWeek != null && dotYear != null && string.IsNullOrEmpty(dotError))
                {
                    // Approximates the manufacture date as 1 January plus week × 7 days. For week
                    // 12 of 2023 that is 1 January + 84 days, which is 26 March 2023.
                    return new DateTime(calendar.ToFourDigitYear(dotYear.Value), 1, 1).AddDays(dotWeek.Value * 7);
                }
            }
            return (DateTime?)null;
        }

        private (bool, bool) DotIsValid(string dotWeek, string dotYear, bool IsRequired)
        {
            // When both parts are absent, an optional code is fully valid and a required one fully
            // invalid, which GetDotError reports as DotAgeIncorrect.
            if (string.IsNullOrEmpty(dotWeek) && string.IsNullOrEmpty(dotYear))
            {
                if (IsRequired)
                {
                    return (false, false);
                }
                return (true, true);
            }
            // The week check also gets the year, because both the week-53 rule and the future-week
            // rule depend on it.
            return (IsDotWeekValid(dotWeek, dotYear), IsDotYearValid(dotYear));
        }

        private bool IsDotYearValid(string dotYear)
        {
            if (IsValidDotString(dotYear, out int value))
            {
                int fourDigitYear = calendar.ToFourDigitYear(value);
                // Accepts 2000 through the current UTC year. Next year or any later year fails.
                return fourDigitYear >= MIN_DOT_YEAR && fourDigitYear < DateTime.UtcNow.AddYears(1).Year;
            }
            return false;
        }

        private bool IsDotWeekValid(string dotWeek, string dotYear)
        {
            if (IsValidDotString(dotWeek, out int value))
            {
                // Weeks 1 to 52 pass, unless the year is the current one and the week comes after
                // the current local week.
                if (value > 0 && value <= 52)
                {
                    //week cannot be set in the future
                    if(IsCurrentYear(dotYear) && IsWeekInTheFuture(value))
                    {
                        return false;
                    }
                    return true;
                }
                //http://www.ukas.com/wp-content/uploads/schedule_uploads/109404/TW-08-Issue-04.pdf
                else if (value == 53 && dotYear != null && IsValidDotString(dotYear, out int year))
                {
                    int fourDigitYear = calendar.ToFourDigitYear(year);
                    DateTime endOfYear = new DateTime(fourDigitYear, 12, 31);
                    return calendar.GetWeekOfYear(endOfYear, CalendarWeekRule.FirstFullWeek, DayOfWeek.Sunday) == 53;
                }
            }
            return false;
        }

        /// <summary>
        /// Check if a string is a valid 2 digit DOT string
        /// </summary>
        private bool IsValidDotString(string dotString, out int value)
        {
            // Requires exactly two characters, all digits. This rejects "5", "+5", " 5" and "-1",
            // even where TryParse alone would accept them. value holds the number whenever
            // TryParse succeeds.
            return int.TryParse(dotString, out value)
                && dotString != null
                && dotString.All(char.IsDigit)
                && dotString?.Length == 2;
        }

        private bool IsWeekInTheFuture(int week)
        {
            // Uses the current local date with the same week rule as the week-53 check.
            return week > calendar.GetWeekOfYear(DateTime.Now, CalendarWeekRule.FirstFullWeek, DayOfWeek.Sunday);
        }

        private bool IsCurrentYear(string dotYear)
        {
            if (IsValidDotString(dotYear, out int value))
            {
                // Compares against the local DateTime.Now year, while IsDotYearValid compares
                // against the UTC year.
                return calendar.ToFourDigitYear(value) == DateTime.Now.Year;
            }
            return false;
        }

        private string GetDotError(bool isValidDotWeek, bool isValidDotYear)
        {
            // Checked in this order: both invalid, then week, then year. A null result means no
            // error, which ParseDotStringAsDateTime relies on.
            if(!isValidDotWeek && !isValidDotYear)
            {
                return resourceLoader.GetString("DotAgeIncorrect");
            }
            if(!isValidDotWeek)
            {
                return resourceLoader.GetString("DoTWeekIncorrect");
            }
            if(!isValidDotYear)
            {
                return resourceLoader.GetString("DotYearIncorrect");
            }
            return null;
        }
    }
}
