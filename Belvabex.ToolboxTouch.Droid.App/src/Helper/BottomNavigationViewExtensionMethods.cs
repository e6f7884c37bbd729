/*
 * Adjusts the shifting behaviour of a Material BottomNavigationView. Through Java reflection it
 * sets the menu view's private mShiftingMode field, then sets the shifting flag on each item view
 * and refreshes the menu. Any exception is caught, for example when the field is not declared, and
 * the view is left as far as the method got.
 */
using Android.Runtime;
using Android.Views;
using Google.Android.Material.BottomNavigation;
using System;

namespace Belvabex.ToolboxTouch.Droid.App.Helper
{
    public static class BottomNavigationViewExtensionMethods
    {
        public static void SetShiftMode(this BottomNavigationView bottomNavigationView, bool enableShiftMode, bool enableItemShiftMode)
        {
            try
            {
                // The menu view is expected to be the first child. Any other layout ends the
                // method with no changes.
                if (!(bottomNavigationView.GetChildAt(0) is BottomNavigationMenuView menuView))
                {
                    return;
                }

                var shiftingField = menuView.Class.GetDeclaredField("mShiftingMode");
                shiftingField.Accessible = true;
                shiftingField.SetBoolean(menuView, enableShiftMode);
                shiftingField.Accessible = false;
                shiftingField.Dispose();

                for (int i = 0; i < menuView.ChildCount; i++)
                {
                    if (menuView.GetChildAt(i) is BottomNavigationItemView itemView)
                    {
                        itemView.SetShifting(enableItemShiftMode);
                        // Re-applies each item's current checked state after its shifting flag
                        // changes.
                        itemView.SetChecked(itemView.ItemData.IsChecked);
                    }
                }
                menuView.UpdateMenuView();
            }
            catch (Exception)
            {
            }
        }
    }
}
