/*
 * Marker type: Filter keeps these items regardless of search text.
 */
namespace Belvabex.Common.App.Core.ViewModels.Selection.Models
{
    public class PlaceholderSelectable : Selectable
    {
        public PlaceholderSelectable()
        {
        }
    }
}
