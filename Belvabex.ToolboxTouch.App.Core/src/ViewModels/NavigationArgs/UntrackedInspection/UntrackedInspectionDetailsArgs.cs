using Belvabex.ToolboxTouch.Domain.Model;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels.NavigationArgs.UntrackedInspection
{
    /// <summary>
    /// Args passed when navigating to untracked inspection.
    /// </summary>
    public class UntrackedInspectionDetailsArgs
    {
        /// <summary>
        /// The three values are stored as given, with no null checks, so a caller may pass null for
        /// the inspection or the current detail and the receiving screen must allow for it.
        /// </summary>
        public UntrackedInspectionDetailsArgs(Belvabex.ToolboxTouch.Domain.Model.UntrackedInspection untrackedInspection, bool newInspection, UntrackedInspectionDetail currentUntrackedInspectionDetail)
        {
            UntrackedInspection = untrackedInspection;
            IsNewInspection = newInspection;
            CurrentUntrackedInspectionDetail = currentUntrackedInspectionDetail;
        }

        /// <summary>
        /// The inspection to be viewed/edited.
        /// </summary>
        public Belvabex.ToolboxTouch.Domain.Model.UntrackedInspection UntrackedInspection { get; }

        /// <summary>
        /// When true, this is a new inspection.
        /// When false, the inspection is an existing one in the database.
        /// </summary>
        public bool IsNewInspection { get; }

        /// <summary>
        /// The current untracked tire being edited.
        /// </summary>
        public UntrackedInspectionDetail CurrentUntrackedInspectionDetail { get;  }
    }
}
