/*
 * A settable bag for the TireMaintainanceIssue page, holding a page navigation parameter and a
 * list of untracked inspections.
 */
using System.Collections.Generic;
using Belvabex.ToolboxTouch.Domain.Helpers;
using Belvabex.ToolboxTouch.Domain.Model;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels.NavigationArgs
{
    public class TireMaintainanceIssueArgs
    {
        public PageNavigationParameter PageNavigationParameter { get; set; }
        public List<Domain.Model.UntrackedInspection> UntrackedInspections { get; set; }

    }
}
