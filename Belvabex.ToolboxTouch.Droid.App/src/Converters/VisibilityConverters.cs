using System;
using System.Globalization;

using Android.Views;

using MvvmCross.Converters;

namespace Belvabex.ToolboxTouch.Droid.App.Converters
{
	/// <summary>true shows the view, false removes it from the layout (Gone).</summary>
	public class BoolToVisibilityConverter : MvxValueConverter<bool, ViewStates>
	{
		protected override ViewStates Convert(bool value, Type targetType, object parameter, CultureInfo culture)
			=> value ? ViewStates.Visible : ViewStates.Gone;
	}

	/// <summary>true removes the view from the layout (Gone), false shows it.</summary>
	public class BoolToVisibilityInvertedConverter : MvxValueConverter<bool, ViewStates>
	{
		protected override ViewStates Convert(bool value, Type targetType, object parameter, CultureInfo culture)
			=> value ? ViewStates.Gone : ViewStates.Visible;
	}

	/// <summary>Same as BoolToVisibilityInvertedConverter: true gives Gone, false Visible.</summary>
	public class BooleanInverseVisibilityConverter : MvxValueConverter<bool, ViewStates>
	{
		protected override ViewStates Convert(bool value, Type targetType, object parameter, CultureInfo culture)
			=> value ? ViewStates.Gone : ViewStates.Visible;
	}

	/// <summary>true shows the view, false hides it but keeps its space (Invisible).</summary>
	public class BoolToVisibilityToInvisibilityConverter : MvxValueConverter<bool, ViewStates>
	{
		protected override ViewStates Convert(bool value, Type targetType, object parameter, CultureInfo culture)
			=> value ? ViewStates.Visible : ViewStates.Invisible;
	}

	/// <summary>A text shows the view; a null or empty one removes it (Gone).</summary>
	public class IsStringNullOrEmptyInverseGoneConverter : MvxValueConverter<string, ViewStates>
	{
		protected override ViewStates Convert(string value, Type targetType, object parameter, CultureInfo culture)
			=> string.IsNullOrEmpty(value) ? ViewStates.Gone : ViewStates.Visible;
	}

	/// <summary>A text shows the view; a null or empty one hides it (Gone).</summary>
	public class IsStringNullOrEmptyInverseVisibilityConverter : MvxValueConverter<string, ViewStates>
	{
		protected override ViewStates Convert(string value, Type targetType, object parameter, CultureInfo culture)
			=> string.IsNullOrEmpty(value) ? ViewStates.Gone : ViewStates.Visible;
	}

	/// <summary>true when the value is not null (for visible bindings).</summary>
	public class IsNotNullConverter : MvxValueConverter
	{
		public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
			=> value != null;
	}

	/// <summary>true gives full opacity, false a dimmed view (alpha 0.5).</summary>
	public class BoolToAlphaConverter : MvxValueConverter<bool, float>
	{
		protected override float Convert(bool value, Type targetType, object parameter, CultureInfo culture)
			=> value ? 1f : 0.5f;
	}
}
