using System;
using System.Globalization;
using System.IO;

using Android.Graphics;
using Android.Text;
using Android.Text.Method;

using Belvabex.ToolboxTouch.Domain.Model;
using Belvabex.ToolboxTouch.Droid.App.Implementations.KeyListener;

using MvvmCross.Converters;

namespace Belvabex.ToolboxTouch.Droid.App.Converters
{
	/// <summary>
	/// The keyboard for a tread depth: thirty-seconds are whole numbers, millimetres and inches
	/// take decimals.
	/// </summary>
	public class TreadDepthUnitKeyboardConverter : MvxValueConverter<TreadDepthUnit, InputTypes>
	{
		protected override InputTypes Convert(TreadDepthUnit value, Type targetType, object parameter, CultureInfo culture)
			=> value == TreadDepthUnit.ThirtySeconds
				? InputTypes.ClassNumber
				: InputTypes.ClassNumber | InputTypes.NumberFlagDecimal;
	}

	/// <summary>The keyboard for a pressure: a number with decimals, whatever the unit.</summary>
	public class PressureUnitKeyboardConverter : MvxValueConverter<PressureUnit, InputTypes>
	{
		protected override InputTypes Convert(PressureUnit value, Type targetType, object parameter, CultureInfo culture)
			=> InputTypes.ClassNumber | InputTypes.NumberFlagDecimal;
	}

	/// <summary>Loads the image file at the path; a missing or empty path gives no bitmap.</summary>
	public class PathToBitmapConverter : MvxValueConverter<string, Bitmap>
	{
		protected override Bitmap Convert(string value, Type targetType, object parameter, CultureInfo culture)
			=> string.IsNullOrWhiteSpace(value) || !File.Exists(value) ? null : BitmapFactory.DecodeFile(value);
	}

	/// <summary>Formats the value with the format given as parameter, e.g. "&lt; {0}".</summary>
	public class StringFormatConverter : MvxValueConverter
	{
		public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
			=> parameter is string format ? string.Format(culture ?? CultureInfo.CurrentCulture, format, value) : value?.ToString();
	}

	/// <summary>
	/// The drawable of a Tirematics list image: the name is looked up among the app's drawables;
	/// an unknown or empty name gives 0 (no image).
	/// </summary>
	public class TirematicsImageToResourceIdConverter : MvxValueConverter<string, int>
	{
		protected override int Convert(string value, Type targetType, object parameter, CultureInfo culture)
		{
			if (string.IsNullOrWhiteSpace(value))
				return 0;
			var name = System.IO.Path.GetFileNameWithoutExtension(value);
			var field = typeof(Resource.Drawable).GetField(name);
			return field != null ? (int)field.GetValue(null) : 0;
		}
	}

	/// <summary>
	/// A number keyboard for the culture: digits and the culture's decimal separator, no sign.
	/// </summary>
	public class NumericKeyboardForCultureInfo : MvxValueConverter<CultureInfo, IKeyListener>
	{
		protected override IKeyListener Convert(CultureInfo value, Type targetType, object parameter, CultureInfo culture)
		{
			var cultureInfo = value ?? CultureInfo.CurrentCulture;
			var region = cultureInfo.Name.Contains("-") ? cultureInfo.Name.Substring(cultureInfo.Name.IndexOf('-') + 1) : string.Empty;
			var locale = new Java.Util.Locale(cultureInfo.TwoLetterISOLanguageName, region);
			return new CustomSamsungDigitsKeyListener(locale, false, true, false);
		}
	}
}
