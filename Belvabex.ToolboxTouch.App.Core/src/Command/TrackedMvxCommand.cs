/*
 * Synchronous tracked commands, in generic and parameterless form, that send an analytics event
 * before running their action. Each constructor stores the delegate's method name and a "module -
 * view model" event text. The public Execute and the explicit ICommand.Execute both call
 * TrackExecution first and then the matching MvxCommand method. Listing ICommand again in the base
 * list lets each class re-implement ICommand.Execute, so calls made through the interface, as
 * bindings make them, also reach the tracking.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Belvabex.ToolboxTouch.Domain.Data;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using MvvmCross;
using MvvmCross.Commands;

namespace Belvabex.ToolboxTouch.App.Core.Command
{
    /// <summary>
    /// The class holds no state beyond the event text, the method name and the service, all fixed
    /// at construction.
    /// </summary>
    public abstract class TrackedMvxCommand<T> : MvxCommand<T>, ICommand
    {
        string eventReportString;
        readonly string methodName;
        /// <summary>
        /// The field initializer resolves this before the base constructor runs, so
        /// IAnalyticsService must be registered first.
        /// </summary>
        readonly IAnalyticsService analyticsService = Mvx.IoCProvider.Resolve<IAnalyticsService>();

        public TrackedMvxCommand(Action<T> execute, string moduleType)
            : base(execute)
        {
            methodName = execute.Method.Name;
            GenerateEventData(moduleType);
        }

        public TrackedMvxCommand(Action<T> execute, Func<T, bool> canExecute, string moduleType)
            : base(execute, canExecute)
        {
            methodName = execute.Method.Name;
            GenerateEventData(moduleType);
        }

        /// <summary>
        /// 'new' hides the base Execute, so the event is only sent when the call is made through
        /// this type or through ICommand.
        /// </summary>
        new public void Execute()
        {
            TrackExecution();

            base.Execute();
        }

        /// <summary>
        /// Tracking comes first and is not gated by canExecute here; the parameter is passed on to
        /// the base unchanged.
        /// </summary>
        void ICommand.Execute(object parameter)
        {
            TrackExecution();

            base.Execute(parameter);
        }

        /// <summary>
        /// The property key is the shared tracking-method constant from Constants, and its value is
        /// the execute delegate's method name.
        /// </summary>
        private void TrackExecution()
        {
            analyticsService.TrackEvent(eventReportString, new Dictionary<string, string>
            {
                {Constants.AppCenter.CommandTrackingMethodPropertyName, methodName }
            });
        }

        private void GenerateEventData(string moduleType)
        {
            var viewModelName = new TrackableCommandViewModelParser().DetermineCallingViewModel();
            eventReportString = moduleType + " - " + viewModelName;
        }
    }

    /// <summary>
    /// The same design without a parameter: Execute() and ICommand.Execute(object) share
    /// TrackExecution.
    /// </summary>
    public abstract class TrackedMvxCommand : MvxCommand, ICommand
    {
        string eventReportString;
        readonly string methodName;
        readonly IAnalyticsService analyticsService = Mvx.IoCProvider.Resolve<IAnalyticsService>();

        public TrackedMvxCommand(Action execute, string moduleType)
            : base(execute)
        {
            methodName = execute.Method.Name;
            GenerateEventData(moduleType);
        }

        public TrackedMvxCommand(Action execute, Func<bool> canExecute, string moduleType)
            : base(execute, canExecute)
        {
            methodName = execute.Method.Name;
            GenerateEventData(moduleType);
        }

        /// <summary>
        /// As in the generic version, this hides the base method and sends the event before running
        /// the action, also when called through ICommand.
        /// </summary>
        new public void Execute()
        {
            TrackExecution();

            base.Execute();
        }

        void ICommand.Execute(object parameter)
        {
            TrackExecution();

            base.Execute(parameter);
        }

        private void TrackExecution()
        {
            analyticsService.TrackEvent(eventReportString, new Dictionary<string, string>
            {
                {Constants.AppCenter.CommandTrackingMethodPropertyName, methodName }
            });
        }

        /// <summary>
        /// The stack search runs from within the constructor call, so the view model it finds is
        /// the one constructing the command.
        /// </summary>
        private void GenerateEventData(string moduleType)
        {
            var viewModelName = new TrackableCommandViewModelParser().DetermineCallingViewModel();
            eventReportString = moduleType + " - " + viewModelName;
        }
    }
}
