/*
 * Lays out a vehicle's wheel positions in portrait form on a GridLayout. Each position's 1-based
 * YAxis becomes a grid row and its XAxis a grid column, with column 0 kept for axle labels. The
 * base class loops over every cell and calls GetGridItemFor. That method maps the cell and returns
 * a label, a clickable wheel view, or an axle or filler view. The helper checks read RowCount and
 * ColumnCount, so they give correct answers only after the base class has set those counts for the
 * current render.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using Belvabex.Common.App.Core.Models;
using Belvabex.Common.App.Core.ViewModels;
using Belvabex.ToolboxTouch.Droid.App.Views.VehicleLayout.GridItems;
using System.Linq;

namespace Belvabex.ToolboxTouch.Droid.App.Views.VehicleLayout
{
    public class PortraitVehicleLayoutGridView : VehicleLayoutGridView
    {
        public PortraitVehicleLayoutGridView(VehicleLayoutUserControlViewModel viewModel, Context context) : base(viewModel, context)
        {
        }

        /// <summary>
        /// Row count is the largest YAxis; wheel positions use 1-based axes, so YAxis 3 gives rows
        /// 0 to 2. With no wheel positions, the count falls back to 0.
        /// </summary>
        protected override int CalculatedRowCount => ViewModel?.WheelPositions?.Select(l => l.YAxis).DefaultIfEmpty().Max() ?? 0;
        /// <summary>
        /// One column per XAxis plus column 0 for labels: an axle with XAxis 1, 2, 4 and 5 gives 5
        /// + 1 = 6 columns. No wheel positions gives 0.
        /// </summary>
        protected override int CalculatedColumnCount => (ViewModel?.WheelPositions?.GroupBy(l => l.YAxis).Select(g => g.Max(i => i.XAxis) + 1).DefaultIfEmpty().Max()) ?? 0;
        protected override bool IsSingleAxle => RowCount == 1;
        /// <summary>
        /// Middle column index, compared against XAxis minus 1: with 6 columns it is (6 - 1) / 2 =
        /// 2, so XAxis 1 and 2 fall left and the empty XAxis 3 column carries the spine.
        /// </summary>
        protected override int SpineAxleNumber => (ColumnCount - 1) / 2;
        /// <summary>
        /// The portrait grid redraws only when orientation changes to Portrait.
        /// </summary>
        protected override bool ShouldRenderLayout => ViewModel.LayoutDisplayOrientation == Domain.Enums.VehicleLayoutDisplayOrientation.Portrait;
        /// <summary>
        /// Row index of the rearmost axle; when the spare tire is shown it takes the last row, so
        /// the rear axle moves up one.
        /// </summary>
        protected int RearRowYAxis => RowCount - (ViewModel.ShowSpareTire ? 2 : 1);

        /// <summary>
        /// The base loop passes the column index first. The local named columnSpec selects the grid
        /// row and rowSpec the column, matching Android's LayoutParams(rowSpec, columnSpec) order.
        /// The second index is reversed, so the cell lands in row RowCount - 1 - gridXAxis, which
        /// equals gridYAxisNew; YAxis 1 therefore lands in the top row.
        /// </summary>
        protected override View GetGridItemFor(int gridYAxis, int gridXAxis)
        {
            var rowSpec = GetSpec(gridYAxis);
            var columnSpec = GetSpec(RowCount - 1 - gridXAxis);
            var gridXAxisNew = GetYCoordinateForPortraitY(gridYAxis);
            var gridYAxisNew = GetXCoordinateForPortraitX(gridXAxis);
            View gridItem;
            if (IsAxleLabelColumn(gridXAxisNew))
            {
                var axleLabel = GetAxleLabelGridItem(gridYAxisNew, rowSpec, columnSpec);
                // Column 0 shows a label only when its row has a position with an axle number;
                // otherwise the cell falls through and is handled like any other.
                if (axleLabel != null) { return axleLabel; };
            }
            // Steps past the label column so that, after ToLayoutAxis adds 1, grid column c
            // matches XAxis c.
            gridXAxisNew--;

            var mountingPosition = GetMountingPositionForCoordinates(gridXAxisNew, gridYAxisNew);
            if (mountingPosition != null)
            {
                gridItem = GetWheelViewFor(mountingPosition);
                // The handler captures this cell's position and raises the selection event with
                // it.
                gridItem.Click += (sender, e) =>
                {
                    var args = new VehicleLayoutEventArgs(mountingPosition);
                    OnMountingPositionSelected(args);
                };
            }
            else
            {
                gridItem = GetAxleViewForCoordinates(gridXAxisNew, gridYAxisNew);
            }

            gridItem.LayoutParameters = new GridLayout.LayoutParams(columnSpec, rowSpec);

            return gridItem;
        }

        /// <summary>
        /// The spec arguments arrive in swapped order and are swapped back in the LayoutParams
        /// call, so the label sits in the cell GetGridItemFor computed.
        /// </summary>
        protected PortraitAxleLabelItem GetAxleLabelGridItem(int gridYAxis, Spec columnSpec, Spec rowSpec)
        {
            var positionForAxleLabel = GetFirstMountingPositionForYCoordinate(gridYAxis);
            if (positionForAxleLabel?.AxleNumber == null) return null;
            int? axleNumber = positionForAxleLabel.AxleNumber;
            return new PortraitAxleLabelItem(Context, axleNumber, positionForAxleLabel.IsSpare, ViewModel) 
            { 
                LayoutParameters = new LayoutParams(rowSpec, columnSpec)
            };
        }

        protected bool IsAxleLabelColumn(int gridYAxis) => gridYAxis == 0;

        protected PortraitGridWheelPosition GetWheelViewFor(VehicleLayoutWheelPosition position)
        {
            // Inner wheels get the inner view even when spare; only outer wheels are split into
            // spare, left or right.
            if (!position.IsOuter) return new PortraitInnerGridWheelPosition(position, Context);
            if (position.IsSpare) return new PortraitSpareGridWheelPosition(position, Context);
            return (position.XAxis - 1) < SpineAxleNumber ? (PortraitGridWheelPosition)new PortraitLeftOuterGridWheelPosition(position, Context) : new PortraitRightOuterGridWheelPosition(position, Context);
        }

        protected int GetXCoordinateForPortraitX(int gridXAxis) => RowCount - gridXAxis - 1;
        protected int GetYCoordinateForPortraitY(int gridYAxis) => gridYAxis;

        protected View GetAxleViewForCoordinates(int gridColumn, int gridRow)
        {
            // Spare rows get an empty filler instead of axle drawing.
            if (AxlePositionIsSpare(gridRow))
            {
                return new LinearLayout(Context);
            }

            return IsNonSpineColumn(gridColumn)
                ? GetNonSpineAxleView(gridRow)
                : GetSpineAxleView(gridRow);
        }
        protected bool IsNonSpineColumn(int gridColumn) => gridColumn != SpineAxleNumber;

        protected View GetNonSpineAxleView(int gridYAxis)
        {
            // Rows without wheels still get an empty view, so the grid cell is filled.
            return HasWheelPositionsForGridYAxis(gridYAxis)
                ? new PortraitHorizontalAxle(Context)
                : new LinearLayout(Context);
        }

        protected View GetSpineAxleView(int gridYAxis)
        {
            // The first and rear rows end the spine with a horizontal axle; rows in between get a
            // spine piece, with a separate view for rows that hold wheels.
            if (IsFirstOrLastRow(gridYAxis))
            {
                return GetHorizontalAxle(gridYAxis);
            }

            return HasWheelPositionsForGridYAxis(gridYAxis)
                ? new PortraitSpineAxleWithWheelPositions(Context)
                : new PortraitSpineAxle(Context);
        }

        protected bool IsFirstOrLastRow(int gridYAxis) =>
            gridYAxis == RearRowYAxis || gridYAxis == 0;

        protected View GetHorizontalAxle(int gridYAxis)
        {
            // Uses the rear axle for the rear row of a multi-axle layout, or for a single axle
            // whose first position is not front; other rows get the front axle.
            return AxlePositionIsRear(gridYAxis) || AxlePositionIsRearSingle(gridYAxis)
                ? new PortraitRearHorizontalAxle(Context)
                : (View)new PortraitFrontHorizontalAxle(Context);
        }

        protected bool AxlePositionIsRear(int gridYAxis) => !IsSingleAxle && gridYAxis == RearRowYAxis;
        protected override bool AxlePositionIsRearSingle(int gridXAxis) => IsSingleAxle && !GetFirstMountingPositionForYCoordinate(gridXAxis).IsFront;

        protected bool AxlePositionIsSpare(int gridYAxis) =>
            GetFirstMountingPositionForYCoordinate(gridYAxis)?.IsSpare ?? false;

        public static int PORTRAIT_LABEL_TEXT_SIZE = 25;
    }
}
