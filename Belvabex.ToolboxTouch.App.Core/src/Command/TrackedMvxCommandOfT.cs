/*
 * A generic synchronous command that sends an analytics event, keyed by module and calling view
 * model and carrying the delegate's method name, and then runs the base parameterless Execute.
 * Unlike the other tracked commands, only this Execute() sends the event; other calls go straight
 * to MvxCommand<T>.
 */
using System;
using System.Collections.Generic;
using Belvabex.ToolboxTouch.Domain.Data;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using MvvmCross;
using MvvmCross.Commands;

namespace Belvabex.ToolboxTouch.App.Core.Command
{
    public abstract class TrackedMvxCommand<T> : MvxCommand<T>
    {
        /// <summary>
        /// This is resolved when the command is constructed, so IAnalyticsService must already be
        /// registered.
        /// </summary>
        private IAnalyticsService analyticsService = Mvx.IoCProvider.Resolve<IAnalyticsService>();
        private string eventReportString;
        private readonly string methodName;
        
        public TrackedMvxCommand(Action<T> execute, string moduleType) : base(execute)
        { 
            this.methodName = execute.Method.Name;
            GenerateEventData(moduleType);
        }
        
        public TrackedMvxCommand(Action<T> execute, Func<T, bool> canExecute, string moduleType) : base(execute, canExecute)
        {
            this.methodName = execute.Method.Name;
            GenerateEventData(moduleType);
        }
        
        private void GenerateEventData(string moduleType)
        {
            string viewModel = new TrackableCommandViewModelParser().DetermineCallingViewModel();
            this.eventReportString = moduleType + " - " + viewModel;
        }
        
        
        /// <summary>
        /// The event is sent before the action, so a throwing TrackEvent stops the action from
        /// running.
        /// </summary>
        public void Execute()
        {
            this.analyticsService.TrackEvent(this.eventReportString, new Dictionary<string, string> { { Constants.AppCenter.CommandTrackingMethodPropertyName, methodName} });
            base.Execute();
        }
    }
}
