/*
 * Synchronous command that passes its action and optional can-execute check to
 * BaseTrackedMvxCommand with the fixed tag "Yard Check"; when canExecute is given, the tag is
 * passed last.
 */
using System;

namespace Belvabex.ToolboxTouch.App.Core.Command.YardCheck
{
    public class YardCheckTrackedMvxCommand : BaseTrackedMvxCommand
    {
        public YardCheckTrackedMvxCommand(Action execute)
            : base(execute, "Yard Check")
        {
        }

        public YardCheckTrackedMvxCommand(Action execute, Func<bool> canExecute)
            : base(execute, canExecute, "Yard Check")
        {
        }
    }
}
