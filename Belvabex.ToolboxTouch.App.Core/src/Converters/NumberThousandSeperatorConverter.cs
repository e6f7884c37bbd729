/*
 * Formats a nullable double as a whole number with group separators in the current user's
 * language, taken from IAccountService, which is resolved once per converter. Null is returned as
 * it is.
 */
using System;
using System.Globalization;
using Belvabex.Common.App.Core.Utilities;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using MvvmCross.Converters;

namespace Belvabex.ToolboxTouch.App.Core.Converters
{
    public class NumberThousandSeperatorConverter : MvxValueConverter<double?>
    {
        private readonly IAccountService accountService;

        public NumberThousandSeperatorConverter()
        {
            this.accountService = DependencyManager.Resolve<IAccountService>();
        }
        
        protected override object Convert(double? value, Type targetType, object parameter,
            CultureInfo culture)
        {
            if (value == null)
            {
                return value;
            }

            // N0 rounds away decimals: 1234.6 becomes "1,235" in en-US or "1.235" in de-DE.
            return value.GetValueOrDefault().ToString("N0", CultureInfo.CreateSpecificCulture(this.accountService.CurrentUser.LanguageCode));
        }
    }
}
