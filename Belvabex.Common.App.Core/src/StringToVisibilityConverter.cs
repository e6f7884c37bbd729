/*
 * Maps a string to Visible when it has any characters and to Collapsed when it is null or empty,
 * for visibility bindings.
 */
using MvvmCross.Plugin.Visibility;
using MvvmCross.UI;
using System;
namespace Belvabex.Common.App.Core
{
	public class StringToVisibilityConverter : MvxBaseVisibilityValueConverter<string>
	{
		protected override MvxVisibility Convert(string value, object parameter, System.Globalization.CultureInfo culture)
		{
			return !string.IsNullOrEmpty(value) ? MvxVisibility.Visible : MvxVisibility.Collapsed;
		}
	}
}
