/*
 * Caps, truncates and formats tire tread depth readings in thirty-seconds, inches or millimeters.
 * It keeps two units. The preferred unit comes from the current user, falls back to Inches when
 * none is available, and can be replaced with SetTreadDepthUnit. The test instruction unit is
 * assigned by SetTestInstructionId. The double methods clamp to zero and MaxValue in the preferred
 * unit, then floor to a whole number for thirty-seconds or to one decimal otherwise, and the
 * decimal methods do the same against the test instruction unit. Further decimal variants use
 * fixed caps of 200 and 10000, and two RoundDown overloads do the decimal-place flooring.
 */
using System;
using System.Globalization;
using Belvabex.ToolboxTouch.Domain.Helpers;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services.Formatting;
using Belvabex.ToolboxTouch.Domain.Model;
using Xamarin.Essentials;

namespace Belvabex.ToolboxTouch.Services.Formatting
{
    public class TreadDepthFormatService : ITreadDepthFormatService
    {
        private readonly IAccountService accountService;
        private readonly IResourceLoader resourceLoader;
        /// <summary>
        /// Unit of the active test instruction; it holds the enum's default value until
        /// SetTestInstructionId runs, and it drives the decimal clamp, truncation and formatting.
        /// </summary>
        private TreadDepthUnit testInstructioncurrentUserTreadDepthUnit;
        private TreadDepthUnit preferenceTreadDepthUnit;

        public TreadDepthFormatService(
            IAccountService accountService,
            IResourceLoader resourceLoader)
        {
            this.accountService = accountService;
            this.resourceLoader = resourceLoader;

            // When CurrentUser is null, or its unit is null, the preferred unit defaults to
            // Inches.
            this.PreferenceTreadDepthUnit = this.accountService.CurrentUser?.TreadDepthEnum ?? TreadDepthUnit.Inches;
        }

        /// <summary>
        /// Replaces the preferred unit for MaxValue, the double clamp, formatting and the unit
        /// label; the test instruction unit is unaffected.
        /// </summary>
        public void SetTreadDepthUnit(TreadDepthUnit treadDepthUnit)
        {
            this.PreferenceTreadDepthUnit = treadDepthUnit;
        }

        public TreadDepthUnit PreferenceTreadDepthUnit
        {
            get { return this.preferenceTreadDepthUnit; }
            private set
            {
                this.preferenceTreadDepthUnit = value;
            }
        }

        /// <summary>
        /// Caps per unit: 256 for thirty-seconds, 8 for inches (256/32), 200 for millimeters and anything
        /// else.
        /// </summary>
        public int MaxValue
        {
            get
            {
                switch (this.PreferenceTreadDepthUnit)
                {
                    case TreadDepthUnit.ThirtySeconds:
                        return 256;
                    case TreadDepthUnit.Inches:
                        return 8;
                    case TreadDepthUnit.Millimeters:
                    default:
                        return 200;
                }
            }
        }

        /// <summary>
        /// Chooses between whole-number handling for thirty-seconds and one-decimal handling for
        /// every other unit in the double path.
        /// </summary>
        public bool IsTreadDepthInThirtySeconds()
        {
            return this.PreferenceTreadDepthUnit == TreadDepthUnit.ThirtySeconds;
        }

        /// <summary>
        /// The lower limit of tread depth is 0.0. if user's input is less than lower limit, the tread depth is define
        /// as 0.0. Input above the maximum of the preferred unit is capped at that maximum.
        /// </summary>
        public double? GetFormattedTreadDepth(double? treadDepth)
        {
            if (treadDepth == null)
            {
                return treadDepth;
            }

            if (treadDepth.Value < 0)
            {
                return 0;
            }

            if (treadDepth > this.MaxValue)
            {
                return this.MaxValue;
            }

            // Only in-range values are truncated: 5.68 mm becomes 5.6 and 9.7 thirty-seconds
            // becomes 9, while a capped value is returned as the cap itself.
            return this.GetParseTreadDepth(treadDepth);
        }

        /// <summary>
        /// Formats the clamped value as a whole number for thirty-seconds and with one decimal
        /// otherwise, using the culture's separators; null returns null.
        /// </summary>
        public string ToFormattedString(double? value, CultureInfo culture)
        {
            value = GetFormattedTreadDepth(value);

            if (this.IsTreadDepthInThirtySeconds())
            {
                if (value == null)
                {
                    return null;
                }
                return value.Value.ToString("N0", culture);
            }
            else
            {
                if (value == null)
                {
                    return null;
                }
                return value.Value.ToString("N1", culture);
            }
        }

        /// <summary>
        /// Truncates without clamping; treadDepth must not be null, since both branches read its
        /// Value.
        /// </summary>
        public double? GetParseTreadDepth(double? treadDepth)
        {
            if (!this.IsTreadDepthInThirtySeconds()) 
            {
                return this.ParseDepth(treadDepth.Value);
            }

            return this.ParseDepthForThirtySeconds(treadDepth.Value);
        }

        private double? ParseDepth(double treadDepth)
        {
            return this.RoundDown(treadDepth, 1);
        }

        /// <summary>
        /// Floors toward negative infinity at the given number of places: with 2 places the scale
        /// is 100, so 1.239 becomes 123.9, floors to 123 and returns 1.23, while -1.25 at 1 place
        /// returns -1.3.
        /// </summary>
        private decimal RoundDown(decimal numberToRound, int decimalPlaces)
        {
            var precision = Convert.ToDecimal((Math.Pow(10, decimalPlaces)));
            return Math.Floor(numberToRound * precision) / precision;
        }

        /// <summary>
        /// Double counterpart used by the preferred-unit path: 2.45 at 1 place gives 24.5, floored
        /// to 24, then 2.4.
        /// </summary>
        private double RoundDown(double numberToRound, double decimalPlaces)
        {
            var precision = Convert.ToDouble((Math.Pow(10, decimalPlaces)));
            return Math.Floor(numberToRound * precision) / precision;
        }

        /// <summary>
        /// Thirty-seconds are whole counts, so the fraction is dropped and 9.7 gives 9.
        /// </summary>
        private double? ParseDepthForThirtySeconds(double treadDepth)
        {
            return Math.Floor(treadDepth);
        }

        /// <summary>
        /// Looks up the localized label for the preferred unit through its resource code.
        /// </summary>
        public string GetTreadDepthUnitString()
        {
            return this.resourceLoader.GetString(EnumHelper.GetResourceCode(this.PreferenceTreadDepthUnit));
        }
        /// <summary>
        /// Floors to a caller-chosen number of places with no clamp, so negative input stays
        /// negative.
        /// </summary>
        public decimal? ParseIWDepth(decimal treadDepth, int precision)
        {
            return RoundDown(treadDepth, precision);
        }

        /// <summary>
        /// Caps for the test instruction unit, matching MaxValue: 256 for thirty-seconds, 8 for
        /// inches, and 200 for millimeters and any other unit.
        /// </summary>
        private int TestInstructionMaxValue
        {
            get
            {
                switch (this.testInstructioncurrentUserTreadDepthUnit)
                {
                    case TreadDepthUnit.ThirtySeconds:
                        return 256;
                    case TreadDepthUnit.Inches:
                        return 8;
                    case TreadDepthUnit.Millimeters:
                        return 200;
                    default:
                        return 200;

                }
            }

        }

        /// <summary>
        /// Selected over the double overload because its argument is decimal; it keeps whole
        /// numbers for thirty-seconds and one decimal otherwise, so 4.77 inches gives 4.7.
        /// </summary>
        private decimal? ParseDepth(decimal treadDepth)
        {
            switch (this.testInstructioncurrentUserTreadDepthUnit)
            {
                case TreadDepthUnit.ThirtySeconds:
                    return this.RoundDown(treadDepth, 0);
                case TreadDepthUnit.Inches:
                case TreadDepthUnit.Millimeters:
                    return this.RoundDown(treadDepth, 1);
                default:
                    return this.RoundDown(treadDepth, 1);
            }
        }

        /// <summary>
        /// Null passes through, negatives become 0, values above TestInstructionMaxValue become
        /// that cap, and in-range values are truncated by ParseDepth.
        /// </summary>
        public decimal? GetTreadDepthByTestInstructionUOM(decimal? treadDepth)
        {
            if (treadDepth == null)
            {
                return treadDepth;
            }

            if (treadDepth.Value < decimal.Zero)
            {
                return 0;
            }

            if (treadDepth > this.TestInstructionMaxValue)
            {
                return this.TestInstructionMaxValue;
            }
            return this.ParseDepth(treadDepth.Value);

        }

        /// <summary>
        /// Caps at a fixed 200 whatever the unit, yet truncation still follows the test instruction
        /// unit, so 250 thirty-seconds returns 200 while 12.9 thirty-seconds returns 12.
        /// </summary>
        public decimal? GetHTTreadDepthByUOM(decimal? treadDepth)
        {
            var maxValue = 200;

            if (treadDepth == null)
            {
                return treadDepth;
            }

            if (treadDepth.Value < decimal.Zero)
            {
                return 0;
            }

            if (treadDepth > maxValue)
            {
                return maxValue;
            }
            return this.ParseDepth(treadDepth.Value);
        }


        /// <summary>
        /// Caps at 10000 and keeps up to two decimals, flooring only when more are present.
        /// </summary>
        public decimal? GetCMTreadDepthByUOM(decimal? treadDepth)
        {
            var maxValue = 10000;

            if (treadDepth == null)
            {
                return treadDepth;
            }

            if (treadDepth.Value < decimal.Zero)
            {
                return 0;
            }

            if (treadDepth > maxValue)
            {
                return maxValue;
            }
            // The invariant culture guarantees a period as the separator. Decimal text keeps
            // trailing zeros, so 12.500 counts as three digits and goes through RoundDown with its
            // value unchanged, while 12.3456 becomes 12.34 and 12.5 is returned untouched.
            string[] flt = treadDepth.Value.ToString(CultureInfo.InvariantCulture).Split(new string[] { "." }, StringSplitOptions.RemoveEmptyEntries);
            if (flt.Length > 1)
            {
                if (flt[1].Length > 2)
                    return RoundDown(treadDepth.Value, 2);
            }
            return treadDepth;
        }

        /// <summary>
        /// Formats with two decimals and applies no clamp or flooring; null returns null.
        /// </summary>
        public string ToCMFormattedString(decimal? value, CultureInfo culture)
        {
           
                if (value == null)
                {
                    return null;
                }
                return value.Value.ToString("N2", culture);
            
        }

        /// <summary>
        /// Clamps and truncates in the test instruction unit, then shows thirty-seconds as whole
        /// numbers and every other unit with one decimal.
        /// </summary>
        public string ToFormattedString(decimal? value, CultureInfo culture)
        {
            value = GetTreadDepthByTestInstructionUOM(value);
            switch (testInstructioncurrentUserTreadDepthUnit)
            {
                case TreadDepthUnit.ThirtySeconds:
                    if(value==null)
                    {
                        return null;
                    }
                    return value.Value.ToString("N0", culture);
                case TreadDepthUnit.Inches:
                case TreadDepthUnit.Millimeters:
                    if (value == null)
                    {
                        return null;
                    }
                    return value.Value.ToString("N1", culture);
                default:
                    if (value == null)
                    {
                        return null;
                    }
                    return value.Value.ToString("N1", culture);


            }
        }

        /// <summary>
        /// Stores only the instruction's tread depth unit, cast from UOMTreadDepth, for the decimal
        /// methods that read it afterwards.
        /// </summary>
        public void SetTestInstructionId(TestInstruction testInstruction)
        {
            this.testInstructioncurrentUserTreadDepthUnit = (TreadDepthUnit)testInstruction.UOMTreadDepth.Value;
        }
    }
}
