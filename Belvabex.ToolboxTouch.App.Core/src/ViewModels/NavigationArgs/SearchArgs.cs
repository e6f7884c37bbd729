/*
 * A settable bag for the search page: whether multiple selection is allowed, the search items and
 * a page type string.
 */
using System.Collections.Generic;
using Belvabex.ToolboxTouch.Domain;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels.NavigationArgs
{
    public class SearchArgs
    {
        public bool EnableMultiSelect { get; set; }
        public IEnumerable<SearchViewHelper> SearchViewHelperList { get; set; }
        public string PageType { get; set; }
    }
}
