/*
 * The generic counterpart of TrackedMvxAsyncCommand, for commands whose action takes a T argument.
 * Construction records the delegate's method name and builds the event text from the module and
 * the view model found on the stack. Each ExecuteAsyncImpl call first sends that event and then
 * returns the base task.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Belvabex.ToolboxTouch.Domain.Data;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using MvvmCross;
using MvvmCross.Commands;

namespace Belvabex.ToolboxTouch.App.Core.Command
{
    public abstract class TrackedMvxAsyncCommand<T> : MvxAsyncCommand<T>
    {
        /// <summary>
        /// This is resolved before the base constructor runs, so the IoC container must already
        /// hold an IAnalyticsService when the command is created.
        /// </summary>
        private readonly IAnalyticsService analyticsService = Mvx.IoCProvider.Resolve<IAnalyticsService>();
        private string eventReportString;
        private readonly string methodName;
        
        public TrackedMvxAsyncCommand(Func<T, Task> execute, string moduleType, Func<T, bool> canExecute = null, bool allowConcurrentExecutions = false) : base(execute, canExecute, allowConcurrentExecutions)
        {
            methodName = execute.Method.Name;
            GenerateEventData(moduleType);
        }
        
        public TrackedMvxAsyncCommand(Func<T, CancellationToken, Task> execute, string moduleType, Func<T, bool> canExecute = null,
            bool allowConcurrentExecutions = false) : base(execute, canExecute, allowConcurrentExecutions)
        {
            methodName = execute.Method.Name;
            GenerateEventData(moduleType);
        }
        
        private void GenerateEventData(string moduleType)
        {
            var parser = new TrackableCommandViewModelParser();
            string viewModel = parser.DetermineCallingViewModel();
            // The text is built once per command, so the view model name reflects where the
            // command was constructed, not where it later runs.
            this.eventReportString = moduleType + " - " + viewModel;
        }
        
        /// <summary>
        /// Hides the base method rather than overriding it. The event is sent by ExecuteAsyncImpl,
        /// as for calls through a base reference.
        /// </summary>
        public void Execute()
        {
            base.Execute();
        }

        /// <summary>
        /// Every execution path reaches here, so each run is tracked once.
        /// </summary>
        protected override Task ExecuteAsyncImpl(object parameter)
        {
            // TrackEvent is called synchronously before the action starts; if it throws, the base
            // implementation is not reached.
            this.analyticsService.TrackEvent(this.eventReportString, new Dictionary<string, string> { { Constants.AppCenter.CommandTrackingMethodPropertyName, this.methodName } });
            return base.ExecuteAsyncImpl(parameter);
        }

    }
}
