/*
 * Offers a SuggestedService as a selectable entry that shows the service's Name, with an Id
 * override that fits the service's own Id into the nullable int the Selectable base uses.
 */
using Belvabex.Common.App.Core.ViewModels.Selection.Models;
using Belvabex.ToolboxTouch.Domain.Model;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels.Selection.Models
{
    public class SelectableSuggestedService : Selectable
    {
        readonly SuggestedService suggestedService;

        public SelectableSuggestedService(SuggestedService suggestedService)
        {
            this.suggestedService = suggestedService;
        }

        public override string DisplayText => suggestedService.Name;

        /// <summary>
        /// The cast widens the byte Id to int.
        /// </summary>
        public override int? Id => (int)suggestedService.Id;
    }
}
