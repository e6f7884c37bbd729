/*
 * Wraps one task detail so a user can record one of three outcomes for a predictive task. Picking
 * an outcome stores it and marks the task fixed. The fixed flag and the outcome are held here and
 * written back into the TaskDetail as they change. The callback passed in runs when the task turns
 * fixed, and ResetTaskStatus undoes both values.
 */
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using System;
using System.Text;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Belvabex.ToolboxTouch.Domain.Model;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels
{
    public class TirematicsTaskDetailViewModel : MvxNotifyPropertyChanged
    {
        readonly IResourceLoader resourceLoader;
        /// <summary>
        /// Invoked only from the IsFixed setter, and only when the task detail changes to fixed.
        /// </summary>
        protected readonly Action sendFixedUpdateUp;

        private TaskDetail taskDetail;
        private TirematicsUserPredictiveFeedback? userFeedback;
        private bool isFixed;

        public TirematicsTaskDetailViewModel(IResourceLoader resourceLoader, TaskDetail taskDetail, Action sendFixedUpdateUp)
        {
            this.resourceLoader = resourceLoader;
            this.taskDetail = taskDetail;
            this.sendFixedUpdateUp = sendFixedUpdateUp;
            // The view model keeps its own copies of the fixed flag and the feedback, seeded here
            // from the task detail, and the setters below write changes back.
            this.isFixed = this.taskDetail.IsFixed == true;
            // The task detail stores the feedback as an int?, so it is cast to the enum here, and
            // the UserFeedback setter casts it back.
            this.userFeedback = (TirematicsUserPredictiveFeedback?)this.taskDetail.UserPredictiveTaskFeedback;

            // Each command records its outcome and then marks the task fixed; the can-execute
            // check returns false once IsFixed is true, so one outcome is taken per fix until
            // ResetTaskStatus clears it.
            this.NotPresentPredictiveTaskCommand = new MvxCommand(() => this.DoSetDisposition(TirematicsUserPredictiveFeedback.NotPresent), () => !this.IsFixed);
            this.ResolvePredictiveTaskCommand = new MvxCommand(() => this.DoSetDisposition(TirematicsUserPredictiveFeedback.Resolved), () => !this.IsFixed);
            this.UnconfirmedPredictiveTaskCommand = new MvxCommand(() => this.DoSetDisposition(TirematicsUserPredictiveFeedback.Unconfirmed), () => !this.IsFixed);
        }

        public string TaskCodeDisplay => this.taskDetail.TaskCodeDisplay;

        public string TaskDateLabel => this.resourceLoader.GetString("Started");

        public DateTime? FirstProblemDate => this.taskDetail.FirstProblemDate;

        public bool IsPredictive => this.taskDetail.IsPredictive;
        public string PredictiveIcon => "\uF671";

        public string NotPresentLabel => this.resourceLoader.GetString("NotPresent");
        public string ResolvedLabel => this.resourceLoader.GetString("Resolved");
        public string UnconfirmedLabel => this.resourceLoader.GetString("Unconfirmed");
        // Content descriptions of the three result buttons (read out by accessibility services): their labels.
        public string CDNotPresentLabel => this.NotPresentLabel;
        public string CDResolvedLabel => this.ResolvedLabel;
        public string CDUnconfirmedLabel => this.UnconfirmedLabel;

        public IMvxCommand NotPresentPredictiveTaskCommand { get; private set; }
        public IMvxCommand ResolvePredictiveTaskCommand { get; private set; }
        public IMvxCommand UnconfirmedPredictiveTaskCommand { get; private set; }

        public bool IsDispositionNotPresentSelected => this.UserFeedback == TirematicsUserPredictiveFeedback.NotPresent;
        public bool IsDispositionResolved => this.UserFeedback == TirematicsUserPredictiveFeedback.Resolved;
        public bool IsDispositionUnconfirmed => this.UserFeedback == TirematicsUserPredictiveFeedback.Unconfirmed;

        /// <summary>
        /// The three selection flags are derived from this value, so the setter raises change
        /// notifications for each of them and then writes the value back to the task detail as an
        /// int?.
        /// </summary>
        private TirematicsUserPredictiveFeedback? UserFeedback
        {
            get => this.userFeedback;
            set
            {
                this.SetProperty(ref this.userFeedback, value);

                this.RaisePropertyChanged(nameof(IsDispositionNotPresentSelected));
                this.RaisePropertyChanged(nameof(IsDispositionResolved));
                this.RaisePropertyChanged(nameof(IsDispositionUnconfirmed));

                this.taskDetail.UserPredictiveTaskFeedback = (int?)this.UserFeedback;
            }
        }

        public bool IsFixed
        {
            get => this.isFixed;
            set
            {
                this.SetProperty(ref this.isFixed, value);

                // Write-back and the callback happen only when the task detail disagrees; for
                // example, if the detail is already true and true is set again, nothing is sent.
                if (this.taskDetail.IsFixed != value)
                {
                    this.taskDetail.IsFixed = this.isFixed;

                    // Only a change to fixed notifies the owner; clearing the flag through
                    // ResetTaskStatus sends nothing.
                    if (value == true)
                    {
                        this.sendFixedUpdateUp();
                    }
                }
            }
        }

        /// <summary>
        /// Feedback is set before IsFixed, so the outcome is already in the task detail when the
        /// callback runs.
        /// </summary>
        private void DoSetDisposition(TirematicsUserPredictiveFeedback userFeedback)
        {
            this.UserFeedback = userFeedback;
            this.IsFixed = true;
        }

        /// <summary>
        /// Does nothing while unfixed; otherwise it writes null feedback and false back to the task
        /// detail without calling the callback.
        /// </summary>
        public void ResetTaskStatus()
        {
            if (this.IsFixed)
            {
                this.UserFeedback = null;
                this.IsFixed = false;
            }
        }
    }
}
