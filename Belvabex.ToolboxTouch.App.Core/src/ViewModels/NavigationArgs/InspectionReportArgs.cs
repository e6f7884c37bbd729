/*
 * A page navigation parameter plus a free-form string parameter, passed to the inspection report
 * page.
 */
using Belvabex.ToolboxTouch.Domain.Helpers;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels.NavigationArgs
{
    public class InspectionReportArgs
    {
        public PageNavigationParameter PageNavigationParameter { get; set; }
        public string Parameter { get; set; }
    }
}
