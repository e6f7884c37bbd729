/*
 * Generic async command whose execute and canExecute delegates receive a parameter of type T. Both
 * constructors forward to BaseTrackedMvxAsyncCommand<T> with the fixed tag "Yard Check", matching
 * MvvmConstants.Modules.YardCheck.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Belvabex.ToolboxTouch.App.Core.Command.YardCheck
{
    public class YardCheckTrackedMvxAsyncCommand<T> : BaseTrackedMvxAsyncCommand<T>
    {
        public YardCheckTrackedMvxAsyncCommand(Func<T, Task> execute, Func<T, bool> canExecute = null, bool allowConcurrentExecutions = false)
            : base(execute, "Yard Check", canExecute, allowConcurrentExecutions)
        {
        }

        /// <summary>
        /// Overload whose delegate also receives a CancellationToken.
        /// </summary>
        public YardCheckTrackedMvxAsyncCommand(Func<T, CancellationToken, Task> execute, Func<T, bool> canExecute = null, bool allowConcurrentExecutions = false)
            : base(execute, "Yard Check", canExecute, allowConcurrentExecutions)
        {
        }
    }
}
