/*
 * Groups a page type name and a multi-select flag with the SearchViewHelper items to show and an
 * ExistingValues sequence.
 */
using System.Collections.Generic;

namespace Belvabex.ToolboxTouch.Domain
{
    public class SearchViewWithPageTypeHelper
    {
        public SearchViewWithPageTypeHelper()
        {}

        public string PageType { get; set; }
        public bool MultiSelect { get; set; }
        public List<SearchViewHelper> SearchViewHelperList { get; set; }
        public IEnumerable<string> ExistingValues { get; set; }
    }
}
