/*
 * Resizes a ListView's layout height so it shows all rows without scrolling. One method estimates
 * the height from the first row and a character count. The other sums the measured heights of the
 * rows that already exist.
 */
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using System;

namespace Belvabex.ToolboxTouch.Droid.App.ExtensionMethods
{
    public static class ListViewExtensions
    {
        /// <summary>
        /// Scales the estimated line count before it is spread across rows.
        /// </summary>
        private const float LINE_CALC_FACTOR = 0.8f;
        /// <summary>
        /// Characters assumed per line; the divide that uses it is integer division.
        /// </summary>
        private const int LINE_FACTOR = 45;

        /// <summary>
        /// An empty adapter leaves the height unchanged. Example: 900 characters, 3 rows, a
        /// 100-pixel row, 2-pixel dividers and a 0.75 buffer. Lines = 20, factor = 16, then 16/3 =
        /// 5 (integer division), so height = 3*100*5 + 3*2 + 75 = 1581. The default count of 1
        /// keeps the factor at 1. Any factor that rounds to 0 is raised to 1.
        /// </summary>
        public static void SizeHeightToFit(this ListView listView, double rowBufferPercentage = 0.75, int totalCharacterCount = 1)
        {
            if (listView.Adapter.Count < 1)
            {
                return;
            }

            var itemsLayoutParameters = listView.LayoutParameters;
            var itemHeight = GetItemHeight(listView.Adapter.GetView(0, null, listView));
            var numberOfLines = Convert.ToInt32(totalCharacterCount /LINE_FACTOR);
            var totalFactor = 1;

            if (totalCharacterCount != 1)
            {
                totalFactor = Convert.ToInt32(numberOfLines * LINE_CALC_FACTOR);
                totalFactor = Convert.ToInt32(totalFactor / listView.Adapter.Count);

                if (totalFactor == 0)
                {
                    totalFactor = 1;
                }
            }

            itemsLayoutParameters.Height = listView.Adapter.Count * itemHeight * totalFactor +
                listView.Adapter.Count * listView.DividerHeight +
                (int)Math.Ceiling(itemHeight * rowBufferPercentage);

            listView.LayoutParameters = itemsLayoutParameters;
            listView.RequestLayout();
        }

        /// <summary>
        /// Measures with zero specs, which means unspecified, so the row reports its natural
        /// height. A null view counts as 1 pixel.
        /// </summary>
        private static int GetItemHeight(View view)
        {
            if (view == null)
            {
                return 1;
            }

            view.Measure(0, 0);

            return view.MeasuredHeight;
        }

        /// <summary>
        /// Only currently attached child views are measured, each limited to the list's width.
        /// Dividers are counted between children (count minus one), so no children gives height 0.
        /// </summary>
        public static void SetListViewHeightByDynamicChildren(this ListView listView)
        {
            var totalHeight = 0;

            for (int i = 0; i < listView.ChildCount; i++)
            {
                var item = listView.GetChildAt(i);
                var widthMeasureSpec = View.MeasureSpec.MakeMeasureSpec(listView.Width, MeasureSpecMode.AtMost);
                var heightMeasureSpec = View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
                item.Measure(widthMeasureSpec, heightMeasureSpec);
                totalHeight += item.MeasuredHeight;
            }

            var layoutParams = listView.LayoutParameters;
            layoutParams.Height = totalHeight + (listView.DividerHeight * (Math.Max(listView.ChildCount - 1, 0)));
            listView.LayoutParameters = layoutParams;
            listView.RequestLayout();
        }
    }
}
