/*
 * Carries what a selection screen returns on close: the chosen item, an optional second-stage
 * item, the search text, and flags for header or footer actions and for whether a selection was
 * made.
 */
using Belvabex.Common.App.Core.ViewModels.Selection.Models;

namespace Belvabex.Common.App.Core.ViewModels.Selection
{
    public class BaseSelectionResult
    {
        public ISelectable SelectedItem { get; set; }

        public ISelectable SecondarySelectedItem { get; set; }

        public string SearchText { get; set; }

        public bool DidSelectHeaderButtonAction { get; set; }

        public bool DidSelectFooterButtonAction { get; set; }

        public bool MadeSelection { get; set; }

        /// <summary>
        /// A cancelled result keeps only the search text. Both items stay null and every flag stays
        /// false.
        /// </summary>
        public static BaseSelectionResult CancelledSelectionResult(string searchText)
        {
            return new BaseSelectionResult()
            {
                SearchText = searchText,
            };
        }
    }
}
