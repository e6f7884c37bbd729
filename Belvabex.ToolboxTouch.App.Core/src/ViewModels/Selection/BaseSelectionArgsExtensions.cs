/*
 * Puts a placeholder entry first in a selection argument's item list, changing that list in place,
 * and returns the same args so calls can chain.
 */
using Belvabex.Common.App.Core.ViewModels.Selection;
using Belvabex.Common.App.Core.ViewModels.Selection.Models;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels.Selection
{
    public static class BaseSelectionArgsExtensions
    {
        internal static BaseSelectionArgs AddSelectableItemFor(this BaseSelectionArgs baseSelectionArgs, PlaceholderSelectable typeToInclude)
        {
            baseSelectionArgs.AvailableItems.Insert(0, typeToInclude);
            return baseSelectionArgs;
        }
    }
}
