/*
 * Wraps a scrapped-inspection Condition for selection lists, showing its DisplayName and Id, and
 * keeps the Condition readable through a public getter after a pick.
 */
using Belvabex.Common.App.Core.ViewModels.Selection.Models;
using Belvabex.ToolboxTouch.App.Core.Models.ScrappedInspection;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels.Selection.Models
{
    public class SelectableCondition : Selectable
    {
        public SelectableCondition(Condition condition)
        {
            Condition = condition;
        }

        public Condition Condition { get; }

        public override string DisplayText => Condition.DisplayName;

        public override int? Id => Condition.Id;
    }
}
