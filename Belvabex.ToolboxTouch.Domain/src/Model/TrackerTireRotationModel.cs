/*
 * Pairs one tire position's starting inspection (Start) with the tire currently assigned there
 * (End), and exposes bindable values that compare the two. Setting End recomputes IsTireMounted,
 * and that setter raises change notices for every property derived from it, so the displayed
 * names, the last-position label and the updated flag refresh together.
 */
using MvvmCross.ViewModels;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class TrackerTireRotationModel : MvxNotifyPropertyChanged
    {
        private readonly IResourceLoader ResourceLoader;
        public readonly TrackedTireInspection Start;

        private TrackedTire _end;
        private string _endTireLastMountingPositionDescription;
        private bool _isTireMounted;

        public TrackerTireRotationModel(IResourceLoader resourceLoader, TrackedTireInspection inspection)
        {
            ResourceLoader = resourceLoader;
            Start = inspection;
            // End starts as the inspection's tire, and IsUpdated compares its id against
            // Start.TrackedTireId.
            End = inspection.TrackedTire;
            EndTireLastMountingPositionDescription = inspection.MountingPositionDescription;
        }

        public string MountingPositionCode { get { return Start.MountingPositionCode; } }
        public string MountingPositionDescription { get { return Start.MountingPositionDescription; } }
        /// <summary>
        /// Every assignment reassigns IsTireMounted, even when SetProperty sees no change, and a
        /// null tire marks the position empty.
        /// </summary>
        public TrackedTire End { get { return _end; } private set { SetProperty(ref _end, value); IsTireMounted = End != null; } }
        public string EndTireLastMountingPositionDescription { get { return _endTireLastMountingPositionDescription; } private set { SetProperty(ref _endTireLastMountingPositionDescription, value); RaisePropertyChanged("LastLabel"); } }
        public bool IsTireMounted { get { return _isTireMounted; } private set { SetProperty(ref _isTireMounted, value); RaisePropertyChanged("IsUpdated"); RaisePropertyChanged("ShowLastLabel"); RaisePropertyChanged("DemountedTireDisplayName"); RaisePropertyChanged("MountedTireDisplayName"); } }
        public string MountedTireDisplayName { get { return IsTireMounted ? DemountedTireDisplayName : null; } }
        public string DemountedTireDisplayName { get { return End?.DisplayTireNumber; } }
        public bool ShowLastLabel { get { return IsTireMounted && IsUpdated; } }
        public string LastLabel { get { return ResourceLoader.GetString("LastValue") + EndTireLastMountingPositionDescription; } }
        /// <summary>
        /// A missing tire counts as id 0. With Start.TrackedTireId 5, assigning tire 7 or null
        /// gives true, and assigning tire 5 back gives false.
        /// </summary>
        public bool IsUpdated { get { return Start.TrackedTireId != (End?.Id ?? 0); } }

        public void AssignTire(TrackedTire trackedTire, string fromPosition)
        {
            End = trackedTire;
            EndTireLastMountingPositionDescription = fromPosition;
        }

        public void ClearTire()
        {
            // Only the mounted flag drops and End keeps its tire, so DemountedTireDisplayName
            // still returns its number while MountedTireDisplayName becomes null and ShowLastLabel
            // false.
            IsTireMounted = false;
        }
    }
}
