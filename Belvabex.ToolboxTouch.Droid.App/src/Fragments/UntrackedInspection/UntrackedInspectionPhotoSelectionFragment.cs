/*
 * Registers the untracked inspection photo selection page as a back-stacked fragment that slides
 * in from the right and reuses the shared photo selection base.
 */
using Belvabex.ToolboxTouch.App.Core.ViewModels.UntrackedInspections;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace Belvabex.ToolboxTouch.Droid.App.Fragments.UntrackedInspection
{
    [MvxFragmentPresentation(AddToBackStack = true,
        FragmentContentId = 2131363413,
        EnterAnimation = Resource.Animation.slide_in_from_right)]
    public class UntrackedInspectionPhotoSelectionFragment : BasePhotoSelectionFragment<UntrackedInspectionPhotoSelectionViewModel>
    {
    }
}
