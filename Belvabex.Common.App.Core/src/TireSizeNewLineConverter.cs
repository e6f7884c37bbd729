/*
 * Puts each " , "-separated part of the text on its own line, or shows the parameter's text when
 * the value is empty.
 */
using MvvmCross.Converters;
using System;

namespace Belvabex.Common.App.Core
{
	public class TireSizeNewLineConverter : MvxValueConverter<string, string>
	{
		protected override string Convert(string value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			if (!string.IsNullOrEmpty(value))
				return value.Replace(" , ", "\n");

			// Empty or null values need a parameter, since a null parameter throws here.
			return parameter.ToString();
		}
	}
}
