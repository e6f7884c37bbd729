/*
 * Async command that passes its delegate, can-execute check and concurrency flag to
 * BaseTrackedMvxAsyncCommand with the fixed tag "Yard Check", the same text as
 * MvvmConstants.Modules.YardCheck.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Belvabex.ToolboxTouch.App.Core.Command.YardCheck
{
    public class YardCheckTrackedMvxAsyncCommand : BaseTrackedMvxAsyncCommand
    {
        public YardCheckTrackedMvxAsyncCommand(Func<Task> execute, Func<bool> canExecute = null, bool allowConcurrentExecutions = false)
            : base(execute, "Yard Check", canExecute, allowConcurrentExecutions)
        {
        }

        /// <summary>
        /// Overload whose delegate also receives a CancellationToken.
        /// </summary>
        public YardCheckTrackedMvxAsyncCommand(Func<CancellationToken, Task> execute, Func<bool> canExecute = null, bool allowConcurrentExecutions = false)
            : base(execute, "Yard Check", canExecute, allowConcurrentExecutions)
        {
        }
    }
}
