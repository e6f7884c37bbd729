using System.Threading.Tasks;
using Belvabex.Common.App.Core.ViewModels;
using Belvabex.ToolboxTouch.App.Core.ViewModels.NavigationArgs.UntrackedInspection;
using MvvmCross.ViewModels;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels.UntrackedInspections
{
    public partial class UntrackedInspectionDetailsViewModel : BaseViewModel, IMvxViewModel<UntrackedInspectionDetailsArgs>
    {
        private bool isScreenLoadStarted;

        /// <summary>
        /// The screen is loaded when it first appears. Coming back from a screen opened from here
        /// (camera, pickers) keeps what was entered instead of loading it again.
        /// </summary>
        public override void ViewAppearing()
        {
            base.ViewAppearing();

            if (!isScreenLoadStarted)
            {
                isScreenLoadStarted = true;
                _ = ViewAppearingAsyncEx();
            }
        }

        /// <summary>
        /// Waits for Initialize, so the load reads the navigation args and base state only once
        /// they are in place.
        /// </summary>
        private Task EnsureInitializedAsync()
        {
            return InitializeTask?.TaskCompleted ?? Task.CompletedTask;
        }
    }
}
