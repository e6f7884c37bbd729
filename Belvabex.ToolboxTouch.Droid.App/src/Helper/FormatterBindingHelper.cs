/*
 * Wires focus handlers to EditText fields so that a field shows raw editable text while focused
 * and a formatted display string after focus leaves. Each Bind method subscribes one lambda to
 * FocusChange. On gaining focus it calls a Remove method of FormatterHelper, and on losing focus
 * it calls the matching formatter, replacing the text both times. The two calls in each pair have
 * to round-trip: the strip step must leave text the format step can parse. Subscriptions are not
 * removed here, so binding the same field twice runs both handlers on every focus change.
 */
using Android.Text;
using Android.Views;
using Android.Widget;
using Belvabex.Common.App.Core;

namespace Belvabex.ToolboxTouch.Droid.App.Helper
{
    public static class FormatterBindingHelper
    {
        /// <summary>
        /// Nothing formats the current text at bind time, so the field shows its initial text until
        /// it first loses focus.
        /// </summary>
        internal static void BindMaxValueFormatter(this EditText editText, double maxValue)
        {
            editText.FocusChange += (sender, eventArgs) =>
            {
                if (eventArgs.HasFocus)
                {
                    // Keeps digits only, so the group separators added by MaxValueFormatter are
                    // removed, and so are any decimal point and minus sign.
                    editText.Text = FormatterHelper.RemoveNonDecimalFormatter(editText.Text);
                }
                else
                {
                    // Empty text stays empty. Text that does not parse is replaced by maxValue.
                    editText.Text = FormatterHelper.MaxValueFormatter(editText.Text, maxValue);
                }
            };
        }

        /// <summary>
        /// Plain static method, not an extension like BindMaxValueFormatter.
        /// </summary>
        internal static void BindMaxMinValueFormatter(EditText editText, double maxValue, double minValue)
        {
            editText.FocusChange += (sender, eventArgs) =>
            {
                if (eventArgs.HasFocus)
                {
                    editText.Text = FormatterHelper.RemoveNonDecimalFormatter(editText.Text);
                }
                else
                {
                    // Text that does not parse becomes minValue. The result is clamped to the
                    // range from minValue to maxValue and shown without decimals.
                    editText.Text = FormatterHelper.MaxMinValueFormatter(editText.Text, maxValue, minValue);
                }
            };
        }

        internal static void BindPercentageFormatter(EditText editText)
        {
            editText.FocusChange += (sender, eventArgs) =>
            {
                if (eventArgs.HasFocus)
                {
                    // Keeps digits only, so "45%" becomes "45" and empty text becomes "0".
                    editText.Text = FormatterHelper.RemovePercentageFormatter(editText.Text);
                }
                else
                {
                    // The default cap of 100 applies here.
                    editText.Text = FormatterHelper.PercentageFormatter(editText.Text);
                }
            };
        }

        /// <summary>
        /// currencyValue becomes the currency symbol. A null maxValue means no upper cap.
        /// </summary>
        internal static void BindCurrencyFormatter(this EditText editText, string currencyValue, double? maxValue = null)
        {
            editText.FocusChange += (sender, eventArgs) =>
            {
                if (eventArgs.HasFocus)
                {
                    // RemoveCurrencyFormatter returns null when no digits remain, and that null is
                    // what gets assigned.
                    editText.Text = FormatterHelper.RemoveCurrencyFormatter(editText.Text);
                }
                else
                {
                    // Interpolation turns a null symbol into an empty string before the call.
                    editText.Text = FormatterHelper.CurrencyFormatter(editText.Text, $"{currencyValue}", maxValue);
                }
            };
        }

        internal static void BindMaxValuePrecisionFormatter(EditText editText, double maxValue, int precision)
        {
            editText.FocusChange += (sender, eventArgs) =>
            {
                if (eventArgs.HasFocus)
                {
                    // Removes group separators only. The decimal separator is kept, and the value
                    // is rewritten with exactly precision decimals.
                    editText.Text = FormatterHelper.RemoveMaxValuePrecisionFormatter(editText.Text, precision);
                }
                else
                {
                    // The lower bound is 0, because MaxValuePrecisionFormatter passes 0 as the
                    // minimum.
                    editText.Text = FormatterHelper.MaxValuePrecisionFormatter(editText.Text, maxValue, precision);
                }
            };
        }

        internal static void BindPercentageWithMaxValueFormatter(EditText editText, double maxValue)
        {
            editText.FocusChange += (sender, eventArgs) =>
            {
                if (eventArgs.HasFocus)
                {
                    editText.Text = FormatterHelper.RemovePercentageFormatter(editText.Text);
                }
                else
                {
                    // The cap is maxValue rather than the default 100.
                    editText.Text = FormatterHelper.PercentageFormatter(editText.Text, maxValue);
                }
            };
        }

        internal static void BindTemperatureWithMaxValueFormatter(EditText editText, double maxValue)
        {
            editText.FocusChange += (sender, eventArgs) =>
            {
                if (eventArgs.HasFocus)
                {
                    // Strips the "°C" that TemperatureWithMaxValueFormatter appends and trims the
                    // space it leaves.
                    editText.Text = FormatterHelper.RemoveTemperatureFormatter(editText.Text);
                }
                else
                {
                    editText.Text = FormatterHelper.TemperatureWithMaxValueFormatter(editText.Text, maxValue);
                }
            };
        }

        internal static void BindCustomPrefixFormatter(EditText editText, string prefix)
        {
            editText.FocusChange += (sender, eventArgs) =>
            {
                if (eventArgs.HasFocus)
                {
                    // The prefix text sits after the value, joined by a space, and is removed here
                    // by plain text replacement.
                    editText.Text = FormatterHelper.RemoveCustomPrefixFormatter(editText.Text, prefix);
                }
                else
                {
                    editText.Text = FormatterHelper.CustomPrefixFormatter(editText.Text, prefix);
                }
            };
        }

        internal static void BindCustomPrefixWithMaxValueFormatter(EditText editText, double maxValue, string prefix)
        {
            editText.FocusChange += (sender, eventArgs) =>
            {
                if (eventArgs.HasFocus)
                {
                    editText.Text = FormatterHelper.RemoveCustomPrefixFormatter(editText.Text, prefix);
                }
                else
                {
                    editText.Text = FormatterHelper.CustomPrefixWithMaxValueFormatter(editText.Text, maxValue, prefix);
                }
            };
        }

        internal static void BindCustomPrefixWithMaxValuePrecisionFormatter(EditText editText, double maxValue, int precision, string prefix)
        {
            editText.FocusChange += (sender, eventArgs) =>
            {
                if (eventArgs.HasFocus)
                {
                    editText.Text = FormatterHelper.RemoveCustomPrefixFormatter(editText.Text, prefix);
                }
                else
                {
                    // Clamps the value to the range from 0 to maxValue with precision decimals
                    // before appending the prefix. Text that does not parse shows as 0 with
                    // precision decimals.
                    editText.Text = FormatterHelper.CustomPrefixWithMaxValuePrecisionFormatter(editText.Text, maxValue, precision, prefix);
                }
            };
        }
    }
}
