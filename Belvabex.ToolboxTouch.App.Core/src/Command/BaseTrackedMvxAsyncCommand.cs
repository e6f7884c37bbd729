/*
 * A concrete async tracked command that takes no parameter. Both constructors hand every argument
 * to TrackedMvxAsyncCommand, which resolves the analytics service and builds the event text.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Belvabex.ToolboxTouch.App.Core.Command
{
    public class BaseTrackedMvxAsyncCommand : TrackedMvxAsyncCommand
    {
        public BaseTrackedMvxAsyncCommand(Func<Task> execute, string moduleName, Func<bool> canExecute = null, 
            bool allowConcurrentExecutions = false) : base(execute, moduleName, canExecute, allowConcurrentExecutions)
        {
        }

        /// <summary>
        /// This constructor takes a delegate that receives a CancellationToken; the method name
        /// recorded is still that of the delegate.
        /// </summary>
        public BaseTrackedMvxAsyncCommand(Func<CancellationToken, Task> execute, string moduleName, Func<bool> canExecute = null,
            bool allowConcurrentExecutions = false) : base(execute, moduleName, canExecute, allowConcurrentExecutions)
        {
        }
    }
}
