/*
 * Presents the yard check camera page as a back-stacked fragment in the bottom screen area,
 * reusing the shared photo selection base.
 */
using Belvabex.ToolboxTouch.App.Core.ViewModels;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace Belvabex.ToolboxTouch.Droid.App.Fragments.YardCheck
{
    [MvxFragmentPresentation(AddToBackStack = true,
       FragmentContentId = Resource.Id.phBottomScreen,
       EnterAnimation = Resource.Animation.slide_in_from_right)]
    public class CameraYardCheckPageFragment : BasePhotoSelectionFragment<PhotoSelectionViewModel>
    {
    }
}
