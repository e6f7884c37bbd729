/*
 * Landscape axle label that adds nothing of its own: it passes every argument to AxleLabelItem and
 * keeps that class's bold label and selection colouring.
 */
using Android.Content;
using Belvabex.Common.App.Core.ViewModels;

namespace Belvabex.ToolboxTouch.Droid.App.Views.VehicleLayout.GridItems
{
    public class LandscapeAxleLabelItem : AxleLabelItem
    {
        public LandscapeAxleLabelItem(
            Context context,
            int? axleNumber,
            bool isSpareTireAxle,
    VehicleLayoutUserControlViewModel viewModel
        ) : base(context, axleNumber, isSpareTireAxle, viewModel)
        {
        }
    }
}
