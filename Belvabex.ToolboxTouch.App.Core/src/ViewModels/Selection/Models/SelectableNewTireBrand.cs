/*
 * Turns a NewTireBrand into a selectable list entry whose shown text is the brand's Name and whose
 * Id is the brand's Id.
 */
using Belvabex.Common.App.Core.ViewModels.Selection.Models;
using Belvabex.ToolboxTouch.Domain.Model;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels.Selection.Models
{
    public class SelectableNewTireBrand : Selectable
    {
        readonly NewTireBrand newTireBrand;

        public SelectableNewTireBrand(NewTireBrand newTireBrand)
        {
            this.newTireBrand = newTireBrand;
        }

        public override string DisplayText => newTireBrand.Name;

        public override int? Id => newTireBrand.Id;
    }
}
