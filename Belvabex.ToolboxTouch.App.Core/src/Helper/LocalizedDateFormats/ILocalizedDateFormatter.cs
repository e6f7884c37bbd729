/*
 * Formats a DateTime as a medium-style date string.
 */
using System;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;

namespace Belvabex.ToolboxTouch.App.Core.Helper.LocalizedDateFormats
{
    public interface ILocalizedDateFormatter
    {
        string GetMediumFormattedDate(DateTime dateTime);
    }
}
