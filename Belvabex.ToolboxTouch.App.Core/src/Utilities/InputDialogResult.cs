/*
 * Carries a text value and a selected object together as one settable result.
 */
using Belvabex.Common.App.Core.Utilities;

namespace Belvabex.ToolboxTouch.App.Core.Utilities
{
    public class InputDialogResult
    {
        public string text { get; set; }
        public object SelectedItem { get; set; }
    }
}
