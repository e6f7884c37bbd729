/*
 * Adapts a CodeNamespaceValue to the shared Selectable base, so selection lists show its
 * Description and identify the entry by the value's own Id.
 */
using Belvabex.Common.App.Core.ViewModels.Selection.Models;
using Belvabex.ToolboxTouch.Domain.Model;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels.Selection.Models
{
    public class SelectableCodeNamespaceValue : Selectable
    {
        readonly CodeNamespaceValue codeNameValue;

        public SelectableCodeNamespaceValue(CodeNamespaceValue codeNameValue)
        {
            this.codeNameValue = codeNameValue;
        }

        public override string DisplayText => codeNameValue.Description;

        public override int? Id => codeNameValue.Id;
    }
}
