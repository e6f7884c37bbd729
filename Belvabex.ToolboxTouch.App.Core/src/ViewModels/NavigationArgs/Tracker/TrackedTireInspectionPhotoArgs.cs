/*
 * Passes a tire mount's identifier, its inspection photos and its mounting position to a photo
 * screen.
 */
using System.Collections.Generic;
using System.Linq;
using Belvabex.ToolboxTouch.Domain.Model;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels.NavigationArgs.Tracker
{
    public class TrackedTireInspectionPhotoArgs
    {
        public TrackedTireInspectionPhotoArgs(string trackedTireMountGuid, IEnumerable<TrackedTireInspectionPhoto> trackedTireInspectionPhotos, string mountingPosition)
        {
            TrackedTireMountGuid = trackedTireMountGuid;
            // A null photo list becomes an empty sequence, so readers can enumerate it without
            // checking for null.
            TrackedTireInspectionPhotos = trackedTireInspectionPhotos ?? Enumerable.Empty<TrackedTireInspectionPhoto>();
            MountingPosition = mountingPosition;
        }

        public string TrackedTireMountGuid { get; set; }
        public IEnumerable<TrackedTireInspectionPhoto> TrackedTireInspectionPhotos { get; set; }
        public string MountingPosition { get; set; }
    }
}
