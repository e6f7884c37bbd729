/*
 * Caps, truncates and formats pressure readings in Psi, Kpa or Bar. Two separate unit states drive
 * it. The first is the user's unit, captured from the account service at construction and
 * replaceable through SetPressureUnit. The second is a test instruction's unit, set by
 * SetTestInstructionId. The double members (MaxValue, Precision, GetPressureByUserPreference, the
 * double ToFormattedString) follow the user's unit, while the decimal members follow the test
 * instruction's unit, so SetTestInstructionId must run before those give unit-specific results.
 * Both paths clamp to zero and a per-unit maximum, truncate or round, then format with a
 * culture-specific number format.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services.Formatting;
using Belvabex.ToolboxTouch.Domain.Model;
using Belvabex.ToolboxTouch.Domain.Model.Interfaces;
using Belvabex.ToolboxTouch.Domain.MismatchValidations;

namespace Belvabex.ToolboxTouch.Services.Formatting
{
    public class PressureFormatService : IPressureFormatService
    {
        private readonly IAccountService accountService;
        /// <summary>
        /// User unit read by every double member; set from the account in the constructor and
        /// replaced by SetPressureUnit. When it is null, GetCurrentPressureUnit reads the account
        /// instead.
        /// </summary>
        private PressureUnit? currentUserPressureUnit;
        /// <summary>
        /// Unit of the active test instruction; it holds the enum's default value until
        /// SetTestInstructionId assigns it, and only the decimal members read it.
        /// </summary>
        private PressureUnit testInstructioncurrentUserPressureUnit;

        public PressureFormatService(IAccountService accountService)
        {
            this.accountService = accountService;

            // CurrentUser is dereferenced without a null check, so a user must be available when
            // this service is built; the unit is copied here, so later account changes reach the
            // double members only through SetPressureUnit.
            this.currentUserPressureUnit = this.accountService.CurrentUser.PressureUnitEnum;
        }

        /// <summary>
        /// Same caps as MaxValue but keyed on the test instruction's unit; units outside the three
        /// get 2000.
        /// </summary>
        private int TestInstructionUnitMaxValue
        {
            get
            {
                switch (this.testInstructioncurrentUserPressureUnit)
                {
                    case PressureUnit.Psi:
                        return 200;
                    case PressureUnit.Kpa:
                        return 2000;
                    case PressureUnit.Bar:
                        return 20;
                    default:
                        return 2000;

                }
            }

        }

        /// <summary>
        /// Stores only the instruction's pressure unit, cast from UOMPressureUnit; call it before
        /// the decimal clamp or ToFormattedString(decimal?) so they use that unit.
        /// </summary>
        public void SetTestInstructionId(TestInstruction testInstruction)
        {
            this.testInstructioncurrentUserPressureUnit = (PressureUnit)testInstruction.UOMPressureUnit.Value;
        }

        /// <summary>
        /// Upper cap for the user's unit: 200 for Psi, 2000 for Kpa, 20 for Bar, and 2000 for any
        /// other unit.
        /// </summary>
        public int MaxValue
        {
            get
            {
                var unitPressure = GetCurrentPressureUnit();

                switch (unitPressure)
                {
                    case PressureUnit.Psi:
                        return 200;
                    case PressureUnit.Kpa:
                        return 2000;
                    case PressureUnit.Bar:
                        return 20;
                    default:
                        return 2000;

                }
            }
        }

        /// <summary>
        /// Decimal places kept for the user's unit, 2 for Bar and 0 otherwise; the Bar branch of
        /// the truncation uses it as its scale.
        /// </summary>
        public int Precision
        {
            get
            {
                var pressureUnit = GetCurrentPressureUnit();

                switch (pressureUnit)
                {
                    case PressureUnit.Bar:
                        return 2;
                    default:
                        return 0;
                }
            }
        }
 
        /// <summary>
        /// Null is returned unchanged, negatives give 0 and values above MaxValue give MaxValue
        /// itself; only in-range values are truncated. With Bar, 25 becomes 20 and 3.456 becomes
        /// 3.45; with Psi, 35.9 becomes 35.
        /// </summary>
        public double? GetPressureByUserPreference(double? pressure)
        {
            if (pressure == null)
            {
                return pressure;
            }

            if (pressure < 0)
            {
                return 0;
            }
            if (pressure.Value > this.MaxValue)
            {
                return this.MaxValue;
            }
           
            return GetPressureByUserPreferenceUnfiltered(pressure);
        }

        /// <summary>
        /// Truncates without the zero floor or the cap, so 250 Psi stays 250; pressure must not be
        /// null because every branch reads pressure.Value.
        /// </summary>
        public double? GetUncappedPressureByUserPreference(double? pressure)
        {
            return GetPressureByUserPreferenceUnfiltered(pressure);
        }

        private double? GetPressureByUserPreferenceUnfiltered(double? pressure)
        {
            var pressureUnit = GetCurrentPressureUnit();

            switch (pressureUnit)
            {
                case PressureUnit.Psi:
                case PressureUnit.Kpa:
                    // Psi and Kpa drop the fraction: 101.7 becomes 101, and on the uncapped path
                    // -0.5 becomes -1.
                    return Math.Floor(pressure.Value);
                case PressureUnit.Bar:
                    {
                        // The scale is 10 to the power Precision, so 100 for Bar. The multiply and
                        // floor run in decimal, so 1.15 becomes 115 hundredths and stays 1.15; in
                        // double, 1.15 * 100 is 114.99999999999999 and would floor to 1.14.
                        var precision = Convert.ToDecimal((Math.Pow(10, this.Precision)));
                        return Convert.ToDouble((Math.Floor(Convert.ToDecimal(pressure.Value) * precision) / precision));
                    }
                default:
                    // Units outside the three are returned as given.
                    return pressure.Value;
            }
        }

        /// <summary>
        /// Decimal clamp in the test instruction's unit: null passes through, negatives become 0,
        /// and values above TestInstructionUnitMaxValue become that cap.
        /// </summary>
        public decimal? GetPressureByTestInstructionPreference(decimal? pressure)
        { 
            if (pressure == null)
            {
                return pressure;
            }
 
            if (pressure < 0)
            {
                return 0;
            }

            if (pressure.Value > this.TestInstructionUnitMaxValue)
            {
                return this.TestInstructionUnitMaxValue;
            }

            switch (this.testInstructioncurrentUserPressureUnit)
            {
                case PressureUnit.Psi:
                case PressureUnit.Bar:
                    // Psi and Bar are rounded, not truncated, to 2 places using Math.Round's
                    // default to-even midpoint rule: 12.345 gives 12.34 and 12.355 gives 12.36.
                    return Math.Round(pressure.Value, 2);
                case PressureUnit.Kpa:
                    // Kpa drops the fraction, so 150.9 gives 150.
                    return Math.Floor(pressure.Value);
                default:
                    return pressure.Value;
            }
        }

        /// <summary>
        /// Overrides the user unit for MaxValue, Precision, truncation, formatting and the mismatch
        /// validation; it changes neither the account nor the test instruction unit.
        /// </summary>
        public void SetPressureUnit(PressureUnit pressureUnit)
        {
            this.currentUserPressureUnit = pressureUnit;
        }
 
        /// <summary>
        /// Clamps and truncates first, so the text never shows more than MaxValue. Bar shows two
        /// decimals and every other unit none, with the culture's separators, so 1500 Kpa prints as
        /// 1,500 under en-US; null returns null.
        /// </summary>
        public string ToFormattedString(double? value, CultureInfo culture)
        {
            value = GetPressureByUserPreference(value);
            var pressureUnit = GetCurrentPressureUnit();

            switch (pressureUnit)
            {
                case PressureUnit.Psi:
                case PressureUnit.Kpa:
                    if (value == null)
                    {
                        return null;
                    }
                    return value.Value.ToString("N0", culture);
                case PressureUnit.Bar:
                    if (value == null)
                    {
                        return null;
                    }
                    return value.Value.ToString("N2", culture);
                default:
                    if (value == null)
                    {
                        return null;
                    }
                    return value.Value.ToString("N0", culture);
            }
        }

        /// <summary>
        /// Prefers the stored unit and reads the account only when that is null.
        /// </summary>
        public PressureUnit GetCurrentPressureUnit()
        {
            return this.currentUserPressureUnit ?? this.accountService.CurrentUser.PressureUnitEnum;
        }

        /// <summary>
        /// Reads the account directly, so any unit set through SetPressureUnit is ignored here.
        /// </summary>
        public PressureUnit GetPressureUnitByUserPreference()
        {
            return this.accountService.CurrentUser.PressureUnitEnum;
        }

        public IMismatchValidation GetPressureUnitMismatchValidationByUserPreference()
        {
            // A new dictionary and new validators are built on every call; a unit other than Bar,
            // Psi or Kpa makes the indexer throw KeyNotFoundException.
            var options = new Dictionary<PressureUnit, IMismatchValidation>
            {
                { PressureUnit.Bar, new BarPressureMismatchValidation() },
                { PressureUnit.Psi, new PsiPressureMismatchValidation() },
                { PressureUnit.Kpa, new KpaPressureMismatchValidation() }
            };

            return options[this.GetCurrentPressureUnit()];
        }
                               
        /// <summary>
        /// The value is clamped and formatted in the test instruction's unit; unknown units fall
        /// through to N0.
        /// </summary>
        public string ToFormattedString(decimal? value, CultureInfo culture)
        {
            value = GetPressureByTestInstructionPreference(value);
            switch (this.testInstructioncurrentUserPressureUnit)
            {
                case PressureUnit.Psi:
                case PressureUnit.Kpa:
                    if (value == null)
                    {
                        return null;
                    }
                    // Psi is shown with no decimals here even though the clamp kept two.
                    return value.Value.ToString("N0", culture);
                case PressureUnit.Bar:
                    if (value == null)
                    {
                        return null;
                    }
                    return value.Value.ToString("N2", culture);
            }

            // Reached only for units outside the three cases above.
            if (value == null)
            {
                return null;
            }
            return value.Value.ToString("N0", culture);
        }
    }
}
