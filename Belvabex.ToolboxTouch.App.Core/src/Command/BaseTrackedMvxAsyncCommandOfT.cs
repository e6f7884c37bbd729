/*
 * A concrete async tracked command whose action takes a T argument. It only forwards to
 * TrackedMvxAsyncCommand<T>, where the tracking event is built and sent.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Belvabex.ToolboxTouch.App.Core.Command
{
    public class BaseTrackedMvxAsyncCommand<T> : TrackedMvxAsyncCommand<T>
    {
        public BaseTrackedMvxAsyncCommand(Func<T, Task> execute, string moduleName, Func<T, bool> canExecute = null, bool allowConcurrentExecutions = false) : base(execute, moduleName, canExecute, allowConcurrentExecutions)
        {
        }

        /// <summary>
        /// moduleName becomes the first half of the event text, before " - " and the view model
        /// name.
        /// </summary>
        public BaseTrackedMvxAsyncCommand(Func<T, CancellationToken, Task> execute, string moduleName, Func<T, bool> canExecute = null, bool allowConcurrentExecutions = false) : base(execute, moduleName, canExecute, allowConcurrentExecutions)
        {
        }
    }
}
