/*
 * A concrete synchronous tracked command with a T argument; both constructors only forward to
 * TrackedMvxCommand<T>, with or without a canExecute check.
 */
using System;

namespace Belvabex.ToolboxTouch.App.Core.Command
{
    public class BaseTrackedMvxCommand<T> : TrackedMvxCommand<T>
    {
        public BaseTrackedMvxCommand(Action<T> execute, string moduleName) : base(execute, moduleName)
        {
        }

        public BaseTrackedMvxCommand(Action<T> execute, Func<T, bool> canExecute, string moduleName) : base(execute, canExecute, moduleName)
        {
        }
    }
}
