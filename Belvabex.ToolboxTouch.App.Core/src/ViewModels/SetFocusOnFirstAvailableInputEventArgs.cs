/*
 * Carries no data; the argument type alone signals moving focus to the first available input.
 */
using System;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels
{
    public class SetFocusOnFirstAvailableInputEventArgs : EventArgs
    {
        public SetFocusOnFirstAvailableInputEventArgs() : base()
        {
        }
    }
}
