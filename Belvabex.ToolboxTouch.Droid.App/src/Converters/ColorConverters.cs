using System;
using System.Collections.Generic;
using System.Globalization;

using Android.Graphics;

using Belvabex.Common.App.Core.Colors;
using Belvabex.ToolboxTouch.App.Core.Models.Conditions;

using MvvmCross.Converters;

namespace Belvabex.ToolboxTouch.Droid.App.Converters
{
	/// <summary>A "#RRGGBB" (or "#AARRGGBB") text as an Android colour; an empty text gives the label colour.</summary>
	public class HexToColorConverter : MvxValueConverter<string, Color>
	{
		protected override Color Convert(string value, Type targetType, object parameter, CultureInfo culture)
			=> Color.ParseColor(string.IsNullOrWhiteSpace(value) ? new ToolboxColors().Label : value);
	}

	/// <summary>
	/// Shows a missing value in the placeholder colour and a present one in the label colour.
	/// </summary>
	public abstract class PlaceholderColorConverter<T> : MvxValueConverter<T, Color>
	{
		protected abstract bool HasValue(T value);

		protected override Color Convert(T value, Type targetType, object parameter, CultureInfo culture)
		{
			var colors = new ToolboxColors();
			return Color.ParseColor(HasValue(value) ? colors.Label : colors.Placeholder);
		}
	}

	/// <summary>A number (of any numeric type) is a value; null is the placeholder.</summary>
	public class NumericToPlaceholderColorConverter : PlaceholderColorConverter<object>
	{
		protected override bool HasValue(object value) => value != null;
	}

	/// <summary>A non-empty text is a value; null or empty is the placeholder.</summary>
	public class StringToPlaceholderColorConverter : PlaceholderColorConverter<string>
	{
		protected override bool HasValue(string value) => !string.IsNullOrWhiteSpace(value);
	}

	/// <summary>A date is a value; null or the default date is the placeholder.</summary>
	public class DateTimeToPlaceholderColorConverter : PlaceholderColorConverter<DateTime?>
	{
		protected override bool HasValue(DateTime? value) => value.HasValue && value.Value != default(DateTime);
	}

	/// <summary>
	/// The colour of an inspection condition: critical, warning, or else the colour given as
	/// parameter ("#RRGGBB") or the label colour. No condition gives the label colour.
	/// </summary>
	public class InspectionConditionsToColorConverter : MvxValueConverter<InspectionCondition, Color>
	{
		protected override Color Convert(InspectionCondition value, Type targetType, object parameter, CultureInfo culture)
		{
			var colors = new ToolboxColors();
			if (value != null && value.CriticalConditionCount > 0)
				return Color.ParseColor(colors.Critical);
			if (value != null && value.WarningConditionCount > 0)
				return Color.ParseColor(colors.Warning);
			return Color.ParseColor(value != null && parameter is string okColor && !string.IsNullOrWhiteSpace(okColor) ? okColor : colors.Label);
		}
	}

	/// <summary>
	/// Looks the bool up in the dictionary given as parameter (true colour, false colour).
	/// </summary>
	public class BoolToColorConverter : MvxValueConverter<bool, Color>
	{
		protected override Color Convert(bool value, Type targetType, object parameter, CultureInfo culture)
		{
			if (parameter is IDictionary<bool, Color> colors && colors.TryGetValue(value, out var color))
				return color;
			return Color.ParseColor(new ToolboxColors().Label);
		}
	}
}
