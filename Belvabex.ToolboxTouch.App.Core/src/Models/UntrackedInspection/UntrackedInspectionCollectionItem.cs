/*
 * List entry showing one mounting position's inspection issues and suggested services, with a
 * command that opens its photos. The constructor requires a navigation delegate and rejects null
 * with ArgumentNullException. Reading MainText throws NotSupportedException.
 */
using Belvabex.Common.App.Core.ViewModels.Interfaces;
using MvvmCross.Commands;
using System;
using System.Threading.Tasks;

namespace Belvabex.ToolboxTouch.App.Core.Models.UntrackedInspection
{
    public class UntrackedInspectionCollectionItem : IListItem
    {
        public UntrackedInspectionCollectionItem(Func<string, Task> inspectionPhotoNavigation)
        {
            if (inspectionPhotoNavigation == null) throw new ArgumentNullException(nameof(inspectionPhotoNavigation));

            // MountingPositionCode is read when the command runs, not here, so setting it after
            // construction still takes effect.
            ViewInspectionPhotoCommand = new MvxAsyncCommand(async () => await inspectionPhotoNavigation(MountingPositionCode));
        }

        public string ImagesIcon => "\uF302";
        public string MainText => throw new NotSupportedException();
        public string StatusColor { get; set; }
        public string IssuesLabel { get; set; }
        public string TreadDepthCriticalMessage { get; set; }
        public string PressureCriticalMessage { get; set; }
        public string ConditionCriticalMessage { get; set; }
        public string SuggestedServicesLabel { get; set; }
        public string SuggestedServices { get; set; }
        public bool HasPhoto { get; set; }
        public string MountingPositionCode { get; set; }
        public MvxAsyncCommand ViewInspectionPhotoCommand { get; }
    }
}
