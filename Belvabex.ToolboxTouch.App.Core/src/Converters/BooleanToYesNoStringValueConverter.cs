/*
 * Turns a nullable bool into the localized Yes or No text, looked up through the BaseViewModel
 * passed as the binding parameter.
 */
using System;
using Belvabex.Common.App.Core.Utilities;
using Belvabex.Common.App.Core.ViewModels;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using MvvmCross.Converters;

namespace Belvabex.ToolboxTouch.App.Core.Converters
{
    public class BooleanToYesNoStringValueConverter : MvxValueConverter<bool?, string>
    {
        protected override string Convert(bool? value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Without a BaseViewModel parameter the result is empty; with one, null and false both
            // give No.
            if(parameter is BaseViewModel viewModel)
            {
                if(value.HasValue && value.Value == true)
                {
                    return viewModel["Yes"];
                }
                
                return viewModel["No"];
            }
            
            return string.Empty;
        }
    }
}
