/*
 * Photo selection view model for untracked inspections. It adds no behaviour of its own: the
 * constructor passes its services to PhotoSelectionViewModel, and Prepare only calls the base
 * implementation.
 */
using MvvmCross.Navigation;
using Belvabex.ToolboxTouch.App.Core.ViewModels;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.Common.App.Core.Utilities;
using Belvabex.ToolboxTouch.App.Core.ViewModels.NavigationArgs.UntrackedInspection;
using Belvabex.ToolboxTouch.App.Core.ViewModels.NavigationArgs;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels.UntrackedInspections
{
    public class UntrackedInspectionPhotoSelectionViewModel : PhotoSelectionViewModel
    {
        public UntrackedInspectionPhotoSelectionViewModel(IMvxNavigationService navigationService, IResourceLoader resourceLoader, IMediaService mediaService, IDialogManager dialogManager)
            : base(navigationService, resourceLoader, mediaService, dialogManager)
        {
        }

        public override void Prepare(PhotoSelectionArgs parameter)
        {
            base.Prepare(parameter);
        }
    }
}
