/*
 * Presentation hint that carries no parameters; the cast makes the null argument select the
 * MvxBundle base constructor.
 */
using MvvmCross.ViewModels;

namespace Belvabex.ToolboxTouch.App.Core.PresentationHint
{
    public class ClearNavigationStackPresentationHint : MvxPresentationHint
    {
        public ClearNavigationStackPresentationHint() : base((MvxBundle)null)
        {
        }
    }
}
