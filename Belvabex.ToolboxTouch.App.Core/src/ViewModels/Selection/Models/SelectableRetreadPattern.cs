/*
 * Adapts a RetreadPattern to Selectable: its Name is the display text and its Id is the selection
 * key, both read from the wrapped pattern on each access.
 */
using Belvabex.ToolboxTouch.Domain.Model;
using Belvabex.Common.App.Core.ViewModels.Selection.Models;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels.Selection.Models
{
    public class SelectableRetreadPattern : Selectable
    {
        private readonly RetreadPattern retreadPattern;

        public SelectableRetreadPattern(RetreadPattern retreadPattern)
        {
            this.retreadPattern = retreadPattern;
        }

        public override string DisplayText => retreadPattern.Name;

        public override int? Id => retreadPattern.Id;
    }
}
