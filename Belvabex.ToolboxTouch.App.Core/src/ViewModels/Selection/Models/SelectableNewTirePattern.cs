/*
 * Turns a NewTirePattern into a selectable list entry whose shown text is the pattern's Name and
 * whose Id is the pattern's own Id.
 */
using Belvabex.Common.App.Core.ViewModels.Selection.Models;
using Belvabex.ToolboxTouch.Domain.Model;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels.Selection.Models
{
    public class SelectableNewTirePattern : Selectable
    {
        readonly NewTirePattern newTirePattern;

        public SelectableNewTirePattern(NewTirePattern newTirePattern)
        {
            this.newTirePattern = newTirePattern;
        }

        public override string DisplayText => newTirePattern.Name;

        public override int? Id => newTirePattern.Id;
    }
}
