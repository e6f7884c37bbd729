/*
 * Helpers for ExpandableListView: one expands every group, and one moves the group indicator to a
 * fixed band near the right edge of the screen.
 */
using Android.Widget;
using Belvabex.ToolboxTouch.Droid.App.Helper;
using MvvmCross.Platforms.Android.Binding.Views;

namespace Belvabex.ToolboxTouch.Droid.App.ExtensionMethods
{
    internal static class ExpandableListViewExtensions
    {
        /// <summary>
        /// Walks group indices from 0 to adapter.GroupCount - 1 and expands only those not already
        /// expanded. A null list or adapter does nothing.
        /// </summary>
        internal static void ExpandAllGroups(this ExpandableListView self, MvxExpandableListAdapter adapter)
        {
            if (self != null && adapter != null)
            {
                for (int groupIndex = 0; groupIndex < adapter.GroupCount; groupIndex++)
                {
                    if (!self.IsGroupExpanded(groupIndex))
                    {
                        self.ExpandGroup(groupIndex);
                    }
                }
            }
        }

        /// <summary>
        /// Bounds are measured back from the full screen width, not the view width. Example: with a
        /// 1080-pixel screen, and if the helper returns 120 and 30, the indicator spans 960 to
        /// 1050.
        /// </summary>
        internal static void SetLeftSideIndicator(this ExpandableListView self)
        {
            var screenWidth = Android.App.Application.Context.Resources.DisplayMetrics.WidthPixels;
            var indicatorLeftOffset = screenWidth - DimensionHelper.ConvertDevicePixelsToPixels(40);
            var indicatorRighOffSet = screenWidth - DimensionHelper.ConvertDevicePixelsToPixels(10);
            self.SetIndicatorBoundsRelative(indicatorLeftOffset, indicatorRighOffSet);
        }
    }
}
