/*
 * Passes the rotation options and the currently selected one to a selection screen. Both are
 * stored as given with no null checks, and the list is the caller's own instance, not a copy.
 */
using System.Collections.Generic;
using Belvabex.ToolboxTouch.Domain.Model;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels.NavigationArgs.Tracker
{
    public class TrackerTireRotationSelectionNavigationArgs
    {
        public List<TrackerTireRotationModel> RotationModels { get; private set; }
        public TrackerTireRotationModel SelectedPosition { get; private set; }

        public TrackerTireRotationSelectionNavigationArgs(List<TrackerTireRotationModel> rotationModels, TrackerTireRotationModel selectedPosition)
        {
            RotationModels = rotationModels;
            SelectedPosition = selectedPosition;
        }
    }
}
