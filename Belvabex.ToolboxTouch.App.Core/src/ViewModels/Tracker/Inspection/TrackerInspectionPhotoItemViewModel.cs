/*
 * Wraps one tracked tire inspection photo for a list item, pairing it with a localized remove
 * label and a command that runs the caller's removal action.
 */
using Belvabex.ToolboxTouch.App.Core.Command;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Model;
using MvvmCross.Commands;
using System;
using System.Text;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels.Tracker.Inspection
{
    public class TrackerInspectionPhotoItemViewModel
    {
        private readonly IResourceLoader resourceLoader;
        public IMvxCommand RemovePhotoCommand { get; private set; }

        public TrackedTireInspectionPhoto InspectionPhoto { get; set; }

        public string RemoveButtonText
        {
            // Read from the resource loader on every get; nothing is cached.
            get { return resourceLoader.GetString("RemovePhoto"); }
        }

        public TrackerInspectionPhotoItemViewModel(IResourceLoader resourceLoader, TrackedTireInspectionPhoto inspectionPhoto, Action removePhotoDelegate)
        {
            this.resourceLoader = resourceLoader;
            InspectionPhoto = inspectionPhoto;
            // The action takes no argument, so the caller must capture which photo to remove.
            RemovePhotoCommand = new TrackerTrackedMvxCommand(removePhotoDelegate);
        }
    }
}
