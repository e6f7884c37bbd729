/*
 * Synchronous command that passes its action and optional can-execute check to
 * BaseTrackedMvxCommand with the fixed tag "Tracker"; when canExecute is given, the tag is passed
 * last.
 */
using System;

namespace Belvabex.ToolboxTouch.App.Core.Command
{
    public class TrackerTrackedMvxCommand : BaseTrackedMvxCommand
    {
        public TrackerTrackedMvxCommand(Action execute)
            : base(execute, "Tracker")
        {
        }

        public TrackerTrackedMvxCommand(Action execute, Func<bool> canExecute)
            : base(execute, canExecute, "Tracker")
        {
        }
    }
}
