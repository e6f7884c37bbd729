using System;

namespace Belvabex.ToolboxTouch.App.Core.Command
{
    /// <summary>
    /// A concrete synchronous tracked command with no arguments.
    /// </summary>
    public class BaseTrackedMvxCommand : TrackedMvxCommand
    {
        public BaseTrackedMvxCommand(Action execute, string moduleName) : base(execute, moduleName)
        {
        }

        public BaseTrackedMvxCommand(Action execute, Func<bool> canExecute, string moduleName) : base(execute, canExecute, moduleName)
        {
        }
    }
}
