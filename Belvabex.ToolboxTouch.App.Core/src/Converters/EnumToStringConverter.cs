/*
 * Shows an enum value as localized text: EnumHelper gives its resource code, and IResourceLoader,
 * resolved per call, looks up the string.
 */
using System;
using System.Globalization;
using Belvabex.ToolboxTouch.Domain.Helpers;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using MvvmCross;
using MvvmCross.Converters;

namespace Belvabex.ToolboxTouch.App.Core.Converters
{
    public class EnumToStringConverter : MvxValueConverter<Enum, string>
    {
        protected override string Convert(Enum value, Type targetType, object parameter, CultureInfo culture)
        {
            return Mvx.IoCProvider.Resolve<IResourceLoader>().GetString(EnumHelper.GetResourceCode(value));
        }
    }
}
