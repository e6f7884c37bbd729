/*
 * Portrait axle label that replaces the base label with one that uses the portrait grid's label
 * text size and the app's base font in bold.
 */
using Android.Content;
using Android.Graphics;
using Belvabex.Common.App.Core.ViewModels;
using Belvabex.ToolboxTouch.Droid.App.ExtensionMethods;
using Belvabex.ToolboxTouch.Droid.App.Views.VehicleLayout.Paints;

namespace Belvabex.ToolboxTouch.Droid.App.Views.VehicleLayout.GridItems
{
    public class PortraitAxleLabelItem : AxleLabelItem
    {
        public PortraitAxleLabelItem(
            Context context,
            int? axleNumber,
            bool isSpareTireAxle,
            VehicleLayoutUserControlViewModel viewModel
        ) : base(context, axleNumber, isSpareTireAxle, viewModel)
        {
     
        }

        /// <summary>
        /// Runs from the AxleLabelItem constructor before this class's constructor body. It can
        /// rely only on what the base constructor set first: the view model and the axle number.
        /// </summary>
        protected override void SetupLabelTextView(Context context)
        {
            TextView = new VehicleLayoutCenteredTextView(context, GetAxleNumberForDisplay(), PortraitVehicleLayoutGridView.PORTRAIT_LABEL_TEXT_SIZE);
            TextView.SetAppBaseFont(TypefaceStyle.Bold);
        }
    }
}
