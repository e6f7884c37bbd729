/*
 * Presents a tire Size as a selectable list entry, showing its Name and identifying it by its Id.
 */
using Belvabex.Common.App.Core.ViewModels.Selection.Models;
using Belvabex.ToolboxTouch.Domain.Model;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels.Selection.Models
{
    public class SelectableSize : Selectable
    {
        readonly Size size;

        public SelectableSize(Size size)
        {
            this.size = size;
        }

        public override string DisplayText => size.Name;
        public override int? Id => size.Id;
    }
}
