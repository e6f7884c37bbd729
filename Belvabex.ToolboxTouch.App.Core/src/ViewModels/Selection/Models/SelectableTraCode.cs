/*
 * Presents a TRACode as a selectable list entry, showing its TraName and identifying it by its Id.
 */
using Belvabex.Common.App.Core.ViewModels.Selection.Models;
using Belvabex.ToolboxTouch.Domain.Model;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels.Selection.Models
{
    public class SelectableTraCode : Selectable
    {
        readonly TRACode traCode;

        public SelectableTraCode(TRACode traCode)
        {
            this.traCode = traCode;
        }

        public override string DisplayText => traCode.TraName;
        public override int? Id => traCode.Id;
    }
}
