/*
 * Synchronous command taking a parameter of type T; it forwards its action and optional check to
 * BaseTrackedMvxCommand<T>, tagged "Tracker".
 */
using System;

namespace Belvabex.ToolboxTouch.App.Core.Command
{
    public class TrackerTrackedMvxCommand<T> : BaseTrackedMvxCommand<T>
    {
        public TrackerTrackedMvxCommand(Action<T> execute)
            : base(execute, "Tracker")
        {
        }

        public TrackerTrackedMvxCommand(Action<T> execute, Func<T, bool> canExecute)
            : base(execute, canExecute, "Tracker")
        {
        }
    }
}
