/*
 * Async command that passes its delegate, can-execute check and concurrency flag to
 * BaseTrackedMvxAsyncCommand with the fixed tag "Tracker", the same text as
 * MvvmConstants.Modules.Tracker.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Belvabex.ToolboxTouch.App.Core.Command
{
    public class TrackerTrackedMvxAsyncCommand : BaseTrackedMvxAsyncCommand
    {
        public TrackerTrackedMvxAsyncCommand(Func<Task> execute, Func<bool> canExecute = null, bool allowConcurrentExecutions = false)
            : base(execute, "Tracker", canExecute, allowConcurrentExecutions)
        {
        }

        /// <summary>
        /// Overload whose delegate also receives a CancellationToken.
        /// </summary>
        public TrackerTrackedMvxAsyncCommand(Func<CancellationToken, Task> execute, Func<bool> canExecute = null, bool allowConcurrentExecutions = false)
            : base(execute, "Tracker", canExecute, allowConcurrentExecutions)
        {
        }
    }
}
