/*
 * The base for parameterless async commands that report each run to the analytics service. At
 * construction it stores the executed delegate's method name and an event text of the form "module
 * - view model". On each run, ExecuteAsyncImpl sends that text, with the method name as a
 * property, before handing over to MvxAsyncCommand.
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
    public abstract class TrackedMvxAsyncCommand : MvxAsyncCommand
    {
        /// <summary>
        /// This is resolved in a field initializer, which runs before the base constructor, so
        /// IAnalyticsService must be registered before any command is built.
        /// </summary>
        private readonly IAnalyticsService analyticsService = Mvx.IoCProvider.Resolve<IAnalyticsService>();
        private string eventReportString;
        private readonly string methodName;

        public TrackedMvxAsyncCommand(Func<Task> execute, string moduleType, Func<bool> canExecute = null, bool allowConcurrentExecutions = false) : base(execute, canExecute, allowConcurrentExecutions)
        {
            // execute must not be null, because its Method is read here.
            this.methodName = execute.Method.Name;
            GenerateEventData(moduleType);
        }

        public TrackedMvxAsyncCommand(Func<CancellationToken, Task> execute, string moduleType, Func<bool> canExecute = null,
            bool allowConcurrentExecutions = false) : base(execute, canExecute, allowConcurrentExecutions)
        {
            this.methodName = execute.Method.Name;
            GenerateEventData(moduleType);
        }

        private void GenerateEventData(string moduleType)
        {
            var parser = new TrackableCommandViewModelParser();
            string viewModel = parser.DetermineCallingViewModel();
            // For example, module Fleets created from FleetListViewModel gives "Fleets -
            // FleetListViewModel", and a failed stack search gives "Fleets - Unknown".
            this.eventReportString = moduleType + " - " + viewModel;
        }
        
        /// <summary>
        /// Hides the base Execute. The event is sent once, by ExecuteAsyncImpl, which every run
        /// reaches.
        /// </summary>
        public void Execute()
        {
            base.Execute();
        }

        protected override Task ExecuteAsyncImpl(object parameter)
        {
            this.analyticsService.TrackEvent(this.eventReportString, new Dictionary<string, string> { { Constants.AppCenter.CommandTrackingMethodPropertyName, this.methodName } });
            return base.ExecuteAsyncImpl(parameter);
        }
    }
}
