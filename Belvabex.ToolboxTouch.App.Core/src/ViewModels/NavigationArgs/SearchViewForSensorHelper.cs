using Belvabex.ToolboxTouch.Domain;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels.NavigationArgs
{
    /// <summary>
    /// Search screen arguments for picking a sensor. SearchWithAddViewModel configures itself from
    /// it as from any SearchViewWithPageTypeHelper.
    /// </summary>
    public class SearchViewForSensorHelper : SearchViewWithPageTypeHelper
    {
    }
}
