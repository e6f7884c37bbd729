/*
 * Generic async command whose execute and canExecute delegates receive a parameter of type T. Both
 * constructors forward to BaseTrackedMvxAsyncCommand<T> with the fixed tag "Tracker", matching
 * MvvmConstants.Modules.Tracker.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Belvabex.ToolboxTouch.App.Core.Command
{
    public class TrackerTrackedMvxAsyncCommand<T> : BaseTrackedMvxAsyncCommand<T>
    {
        public TrackerTrackedMvxAsyncCommand(Func<T, Task> execute, Func<T, bool> canExecute = null, bool allowConcurrentExecutions = false)
            : base(execute, "Tracker", canExecute, allowConcurrentExecutions)
        {
        }

        /// <summary>
        /// Overload whose delegate also receives a CancellationToken.
        /// </summary>
        public TrackerTrackedMvxAsyncCommand(Func<T, CancellationToken, Task> execute, Func<T, bool> canExecute = null, bool allowConcurrentExecutions = false)
            : base(execute, "Tracker", canExecute, allowConcurrentExecutions)
        {
        }
    }
}
