using System.Collections.Generic;
using Belvabex.Common.App.Core.ViewModels.Selection.Models;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels.Selection
{
    /// <summary>
    /// The value returned when a multi-select list closes: every ticked item, or which action
    /// button closed it, with the search text as it was.
    /// </summary>
    public class BaseMultiSelectionResult
    {
        public IEnumerable<ISelectable> SelectedItems { get; set; }

        public string SearchText { get; set; }

        public bool DidSelectHeaderButtonAction { get; set; }

        public bool DidSelectFooterButtonAction { get; set; }

        public bool MadeSelection { get; set; }

        /// <summary>
        /// A cancelled result keeps only the search text: no items, and every flag false.
        /// </summary>
        public static BaseMultiSelectionResult CancelledSelectionResult(string searchText)
        {
            return new BaseMultiSelectionResult()
            {
                SearchText = searchText,
            };
        }
    }
}
