/*
 * Adapts a SearchViewHelper to the Selectable base so it can appear in selection lists, passing
 * through its value, id and signal image URL.
 */
using Belvabex.Common.App.Core.ViewModels.Selection.Models;
using Belvabex.ToolboxTouch.Domain;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels.Selection
{
    public class SelectableSearchViewHelper : Selectable
    {
        private readonly SearchViewHelper searchViewHelper;

        public SelectableSearchViewHelper(SearchViewHelper searchViewHelper)
        {
            this.searchViewHelper = searchViewHelper;
        }

        public override string DisplayText => searchViewHelper.Value;
        /// <summary>
        /// The signal image URL is exposed as the entry's placeholder image.
        /// </summary>
        public override string ImagePlaceholder => searchViewHelper.SignalImageUrl;
        public override int? Id => searchViewHelper.Id;
    }
}
