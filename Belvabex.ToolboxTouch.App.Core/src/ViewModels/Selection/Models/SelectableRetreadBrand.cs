/*
 * Adapts a RetreadBrand to Selectable: its Name is the display text and its Id is the selection
 * key, both read from the wrapped brand on each access.
 */
using Belvabex.ToolboxTouch.Domain.Model;
using Belvabex.Common.App.Core.ViewModels.Selection.Models;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels.Selection.Models
{
    public class SelectableRetreadBrand : Selectable
    {
        private readonly RetreadBrand retreadBrand;

        public SelectableRetreadBrand(RetreadBrand retreadBrand)
        {
            this.retreadBrand = retreadBrand;
        }

        public override string DisplayText => retreadBrand.Name;

        public override int? Id => retreadBrand.Id;
    }
}
