/*
 * Carries no data; the argument type alone signals moving focus to the last available input.
 */
using System;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels
{
    public class SetFocusOnLastAvailableInputEventArgs : EventArgs
    {
        public SetFocusOnLastAvailableInputEventArgs() : base()
        {
        }
    }
}
