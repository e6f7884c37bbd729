/*
 * Key listener for numeric fields. It reports a phone-class input type when a Samsung keyboard is
 * used with a locale whose decimal separator is a comma, and a number input type otherwise. The
 * constructor looks up the locale's separator once through ICU DecimalFormatSymbols and stores it
 * with the sign, decimal and keyboard flags, which InputType reads on every access. The accepted
 * characters are either the digits plus that separator or the set the locale-aware base listener
 * builds.
 */
using Android.Text;
using Android.Text.Method;
using Android.Views.InputMethods;
using Android.Icu.Text;
using Java.Util;
using System;

namespace Belvabex.ToolboxTouch.Droid.App.Implementations.KeyListener
{
    public class CustomSamsungDigitsKeyListener : DigitsKeyListener
    {
        bool sign;
        bool @decimal;
        bool isSamsungKeyboard;
        bool isCommaDecimalSeparator;
        char[] acceptedChars;

        [Obsolete("This constructor will be removed after minimum Android version set to 26")]
        public CustomSamsungDigitsKeyListener(Locale locale, bool @decimal, bool isSamsungKeyboard) : base(false, @decimal)
        {
            sign = false;
            this.@decimal = @decimal;
            this.isSamsungKeyboard = isSamsungKeyboard;
            isCommaDecimalSeparator = IsCommaNumberDecimalSeparator(locale);
            // isCommaDecimalSeparator has to be assigned before this array is built, because
            // GetNumberDecimalSeparator reads it.
            acceptedChars = new char[] { '1', '2', '3', '4', '5', '6', '7', '8', '9', '0', GetNumberDecimalSeparator() };
        }

        public CustomSamsungDigitsKeyListener(Locale locale, bool sign, bool @decimal, bool isSamsungKeyboard) : base(locale, sign, @decimal)
        {
            this.sign = sign;
            this.@decimal = @decimal;
            this.isSamsungKeyboard = isSamsungKeyboard;
            isCommaDecimalSeparator = IsCommaNumberDecimalSeparator(locale);
            // Calls base explicitly because the override would return acceptedChars, which is
            // still null at this point.
            acceptedChars = base.GetAcceptedChars();
        }

        public override global::Android.Text.InputTypes InputType
        {
            get
            {
                var result = global::Android.Text.InputTypes.Null;
                // A German locale on a Samsung keyboard yields ClassPhone with NumberFlagDecimal.
                // The same locale on any other keyboard yields ClassNumber plus whichever sign and
                // decimal flags were set.
                if (isSamsungKeyboard && isCommaDecimalSeparator)
                {
                    result = global::Android.Text.InputTypes.ClassPhone | global::Android.Text.InputTypes.NumberFlagDecimal;
                }
                else
                {
                    result = global::Android.Text.InputTypes.ClassNumber;
                    if (sign)
                    {
                        result = result | InputTypes.NumberFlagSigned;
                    }
                    if (@decimal)
                    {
                        result = result | InputTypes.NumberFlagDecimal;
                    }
                }
                return result;
            }
        }

        static bool IsCommaNumberDecimalSeparator(Locale locale)
        {
            var result = false;
            // Compares the ICU decimal separator with a comma; French gives true and en-US gives
            // false.
            result = DecimalFormatSymbols.GetInstance(locale).DecimalSeparator.Equals(',');
            return result;
        }

        /// <summary>
        /// Returns the array fixed in the constructor, which the base listener uses to filter typed
        /// characters.
        /// </summary>
        protected override char[] GetAcceptedChars()
        {
            return acceptedChars;
        }

        char GetNumberDecimalSeparator()
        {
            if (!isCommaDecimalSeparator)
            {
                return '.';
            }
            return ',';
        }
    }
}
