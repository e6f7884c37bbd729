/*
 * Synchronous command taking a parameter of type T; it forwards its action and optional check to
 * BaseTrackedMvxCommand<T>, tagged "Yard Check".
 */
using System;

namespace Belvabex.ToolboxTouch.App.Core.Command.YardCheck
{
    public class YardCheckTrackedMvxCommand<T> : BaseTrackedMvxCommand<T>
    {
        public YardCheckTrackedMvxCommand(Action<T> execute)
            : base(execute, "Yard Check")
        {
        }

        public YardCheckTrackedMvxCommand(Action<T> execute, Func<T, bool> canExecute)
            : base(execute, canExecute, "Yard Check")
        {
        }
    }
}
