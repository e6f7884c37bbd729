/*
 * Tracks which of the four RTD fields has focus, sets numeric input types and sizes the vehicle
 * layouts. When an RTD field gains focus, the view model's four focus flags are set so only that
 * field's flag is true, and then the soft keyboard is hidden on the UI thread. Decimal input
 * formatting comes from the view model's user culture.
 */
using System;
using Android.Content;
using Android.Views;
using Android.Widget;
using Belvabex.ToolboxTouch.App.Core.ViewModels.UntrackedInspections;
using Belvabex.ToolboxTouch.Droid.App.ExtensionMethods;
using Belvabex.ToolboxTouch.Droid.App.Helper;
using Belvabex.ToolboxTouch.Droid.App.Interfaces;
using Xamarin.Essentials;

namespace Belvabex.ToolboxTouch.Droid.App.Fragments.UntrackedInspection
{
    public partial class UntrackedInspectionDetailsFragment : BaseFragment<UntrackedInspectionDetailsViewModel>, IHandleBackNavigation
    {
        /// <summary>
        /// Fields are checked in order 1 to 4, and the first focused one wins. If none is focused,
        /// every flag keeps its previous value.
        /// </summary>
        private void HandleRTDFocusGetEvent(object sender, EventArgs e)
        {
            if (txtRtd1.IsFocused)
            {
                ViewModel.IsFocusedRTD1 = true;
                ViewModel.IsFocusedRTD2 = false;
                ViewModel.IsFocusedRTD3 = false;
                ViewModel.IsFocusedRTD4 = false;
                // The flags are written before this call because HideKeyboard clears the field's
                // focus.
                Activity.RunOnUiThread(() => HideKeyboard(txtRtd1));
            }
            else if (txtRtd2.IsFocused)
            {
                ViewModel.IsFocusedRTD2 = true;
                ViewModel.IsFocusedRTD1 = false;
                ViewModel.IsFocusedRTD3 = false;
                ViewModel.IsFocusedRTD4 = false;
                Activity.RunOnUiThread(() => HideKeyboard(txtRtd2));
            }
            else if (txtRtd3.IsFocused)
            {
                ViewModel.IsFocusedRTD3 = true;
                ViewModel.IsFocusedRTD1 = false;
                ViewModel.IsFocusedRTD2 = false;
                ViewModel.IsFocusedRTD4 = false;
                Activity.RunOnUiThread(() => HideKeyboard(txtRtd3));
            }
            else if (txtRtd4.IsFocused)
            {
                ViewModel.IsFocusedRTD4 = true;
                ViewModel.IsFocusedRTD1 = false;
                ViewModel.IsFocusedRTD3 = false;
                ViewModel.IsFocusedRTD2 = false;
                Activity.RunOnUiThread(() => HideKeyboard(txtRtd4));
            }
        }

        private static void HideKeyboard(View current)
        {
            // Focus is cleared first, then the view's window token is used to dismiss the soft
            // input. After this call, the field no longer holds focus.
            current.ClearFocus();
            var inputMethodManager = (Android.Views.InputMethods.InputMethodManager)current.Context.GetSystemService(Android.Content.Context.InputMethodService);
            inputMethodManager.HideSoftInputFromWindow(current.WindowToken, Android.Views.InputMethods.HideSoftInputFlags.None);
        }

        private void SetupInputType()
        {
            // The null-conditional calls skip any field reference that is null.
            txtRtd1?.SetNumberDecimalInputType(ViewModel.UserCultureInfo);
            txtRtd2?.SetNumberDecimalInputType(ViewModel.UserCultureInfo);
            txtRtd3?.SetNumberDecimalInputType(ViewModel.UserCultureInfo);
            txtRtd4?.SetNumberDecimalInputType(ViewModel.UserCultureInfo);
            txtPressure?.SetNumberDecimalInputType(ViewModel.UserCultureInfo);
        }

        private void SetVehicleMinHeight()
        {
            // The minimum height is half the display height in pixels. For example, a display
            // height of 1920 gives 960.
            mpVehicleLayout.SetMinimumHeight(Convert.ToInt32(DeviceDisplay.MainDisplayInfo.Height) / 2);
            mpVehicleLayout.RenderLayout();

            // The minimum height is taken from the display width: 20% on tablets and 30%
            // otherwise. For example, a 1080-wide phone gives 324.
            var relativeWidth = DimensionHelper.IsDeviceTablet() ? Convert.ToInt32(DeviceDisplay.MainDisplayInfo.Width * 0.2) : Convert.ToInt32(DeviceDisplay.MainDisplayInfo.Width * 0.3);
            detailVehicleLayout.SetMinimumHeight(relativeWidth);
            detailVehicleLayout.RenderLayout();
        }
    }
}
