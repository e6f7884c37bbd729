/*
 * Wraps a tracked tire id for the tracker tire card; the readonly field is fixed by the
 * constructor.
 */
namespace Belvabex.ToolboxTouch.App.Core.ViewModels.NavigationArgs
{
    public class TrackerTireCardNavigationParameter
    {
        public readonly int TrackedTireId;

        public TrackerTireCardNavigationParameter(int trackedTireId)
        {
            TrackedTireId = trackedTireId;
        }
    }
}
