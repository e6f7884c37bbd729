using System.Linq;
using Android.Content;
using Android.Widget;
using Belvabex.Common.App.Core.ViewModels;
using Belvabex.ToolboxTouch.Domain.Enums;
using Belvabex.ToolboxTouch.Droid.App.Views.VehicleLayout.GridItems;

namespace Belvabex.ToolboxTouch.Droid.App.Views.VehicleLayout
{
    /// <summary>
    /// Landscape grid: each vehicle YAxis becomes a grid column and each XAxis a grid row, so the
    /// vehicle runs across the screen; LandscapeLeft and LandscapeRight mirror each other.
    /// </summary>
    public class LandscapeVehicleLayoutGridView : VehicleLayoutGridView
    {
        public LandscapeVehicleLayoutGridView(VehicleLayoutUserControlViewModel viewModel, Context context) : base(viewModel, context)
        { }

        protected bool IsLandScapeLeft => ViewModel.LayoutDisplayOrientation == VehicleLayoutDisplayOrientation.LandscapeLeft;

        protected bool IsLandScapeRight => ViewModel.LayoutDisplayOrientation == VehicleLayoutDisplayOrientation.LandscapeRight;

        /// <summary>
        /// Row count is the largest XAxis over all wheel positions plus one. With no wheel
        /// positions, the largest XAxis counts as 0; a null view model or list gives 0.
        /// </summary>
        protected override int CalculatedRowCount => ViewModel?.WheelPositions?.GroupBy(l => l.YAxis).Select(g => g.Max(i => i.XAxis)).DefaultIfEmpty().Max() + 1 ?? 0;

        /// <summary>
        /// For example, wheel YAxis values 1 to 3 give 4 columns; the extra column is held for the
        /// arrow.
        /// </summary>
        protected override int CalculatedColumnCount => ViewModel?.WheelPositions?.Select(l => l.YAxis).DefaultIfEmpty().Max() + 1 ?? 0;

        /// <summary>
        /// Two columns means one axle column plus the arrow column.
        /// </summary>
        protected override bool IsSingleAxle => ColumnCount == 2;

        /// <summary>
        /// Middle row by layout axis; for example, 5 rows give 3 and 4 rows give 2.
        /// </summary>
        protected override int SpineAxleNumber => (RowCount + 1) / 2;

        protected override bool ShouldRenderLayout => ViewModel.LayoutDisplayOrientation != VehicleLayoutDisplayOrientation.Portrait;

        /// <summary>
        /// The arrow must be added before the wheel items in LandscapeLeft and after them in
        /// LandscapeRight, so that it lands in the first or the last column.
        /// </summary>
        protected override void DrawVehicleLayout()
        {
            if (IsLandScapeLeft)
            {
                DrawArrow(0);
            }

            CreateGridItems();

            if (IsLandScapeRight)
            {
                DrawArrow(ColumnCount - 1);
            }
        }

        protected void DrawArrow(int startY)
        {
            // The arrow spans all rows but the last, in a single column weighted by
            // ARROW_COL_WIDTH_WEIGHT.
            AddView(new GridItems.Arrow(Context, ViewModel.LayoutDisplayOrientation)
            {
                LayoutParameters = new GridLayout.LayoutParams(GridLayout.InvokeSpec(0, RowCount - 1, 1f), GridLayout.InvokeSpec(startY, 1, ARROW_COL_WIDTH_WEIGHT))
            });
        }

        protected int GetXCoordinateForLandscapeX(int gridXAxis)
        {
            if (IsLandScapeLeft)
            {
                return gridXAxis;
            }

            // LandscapeRight mirrors rows; for example, with 5 rows, row 0 maps to 4.
            return RowCount - 1 - gridXAxis;
        } 

        protected int GetYCoordinateForLandscapeY(int gridYAxis)
        {
            if (IsLandScapeLeft)
            {
                return gridYAxis - 1;
            }
            // Both branches shift by one to skip the arrow column; LandscapeRight also mirrors, so
            // with 5 columns, column 0 maps to 2.
            return (ColumnCount - 1) - gridYAxis - 1;
        }

        protected override Android.Views.View GetGridItemFor(int gridYAxis, int gridXAxis)
        {
            // The mirrored row index is passed as the first spec and the column as the second,
            // opposite to the names used here.
            var columnSpec = GetSpec(RowCount - 1 - gridXAxis);
            var rowSpec = GetSpec(gridYAxis);
            int axleX = GetXCoordinateForLandscapeX(gridXAxis);
            int axleY = GetYCoordinateForLandscapeY(gridYAxis);
            // The label check uses the coordinate before the LandscapeLeft shift below, so the label
            // row is row 0 there and the last row in LandscapeRight.
            if (IsAxleLabelRow(axleX))
            {
                LandscapeAxleLabelItem landscapeAxleLabelItem = GetAxleLabelGridItem(axleY, rowSpec, columnSpec);
                // A null label means no wheel sits on that axle column, so the cell falls through
                // to a wheel or an axle view.
                if(landscapeAxleLabelItem != null) { return landscapeAxleLabelItem; }
            }

            if (IsLandScapeLeft)
            {
                // In LandscapeLeft row 0 holds labels, so wheel rows start one lower.
                axleX -= 1;
            }

            var wheelPosition = GetMountingPositionForCoordinates(axleX, axleY);
            var view = wheelPosition != null ? GetWheelViewFor(wheelPosition) : GetAxleViewForCoordinates(axleX, axleY);
            if (view != null)
            {
                view.LayoutParameters = new GridLayout.LayoutParams(columnSpec, rowSpec);
            }

            return view;
        }

        /// <summary>
        /// The argument names are swapped relative to the caller, but they are passed straight back
        /// into LayoutParams in that order, so the cell keeps the caller's row and column.
        /// </summary>
        protected LandscapeAxleLabelItem GetAxleLabelGridItem(int gridYAxis, GridLayout.Spec columnSpec, GridLayout.Spec rowSpec)
        {
            var wheelPosition = GetFirstMountingPositionForYCoordinate(gridYAxis);
            if (wheelPosition == null) { return null; }
            return new LandscapeAxleLabelItem(Context, wheelPosition.AxleNumber, wheelPosition.IsSpare, ViewModel) { LayoutParameters = new GridLayout.LayoutParams(rowSpec, columnSpec) };
        }

        protected bool IsAxleLabelRow(int gridXAxis)
        {
            return IsLandScapeLeft && gridXAxis == 0 || IsLandScapeRight && gridXAxis == this.RowCount - 1;
        }

        protected LinearLayout GetAxleViewForCoordinates(int gridRow, int gridYAxis)
        {
            if (IsNonSpineRow(gridRow))
            {
                return GetNonSpineAxleView(gridYAxis);
            }

            return GetSpineAxleView(gridYAxis);
        }
        protected LinearLayout GetSpineAxleView(int gridYAxis)
        {
            if (IsFirstOrLastColumn(gridYAxis))
            {
                return GetHorizontalAxle(gridYAxis);
            }
            if (HasWheelPositionsForGridYAxis(gridYAxis))
            {
                return new LandscapeSpineAxleWithWheelPositions(Context);
            }

            // Column -1 comes from the LandscapeLeft shift of the arrow column and gets an empty
            // placeholder.
            if (IsArrowColumn(gridYAxis) || gridYAxis == -1)
            {
                return new LinearLayout(Context);
            }

            return new LandscapeSpineAxle(Context);
        }

        protected bool IsFirstOrLastColumn(int gridYAxis)
        {
            // The last axle column is ColumnCount - 2, because one column is reserved for the
            // arrow.
            return gridYAxis == ColumnCount - 1 - 1 || gridYAxis == 0;
        }

        protected LinearLayout GetHorizontalAxle(int gridYAxis)
        {
            if (AxlePositionIsRearLandscapeLeftOrForwardLandscapeRight(gridYAxis) || AxlePositionIsRearSingle(gridYAxis))
            {
                return new LandscapeRearHorizontalAxle(Context);
            }
            return new LandscapeFrontHorizontalAxle(Context);
        }

        protected bool AxlePositionIsRearLandscapeLeftOrForwardLandscapeRight(int gridYAxis)
        {
            return !IsSingleAxle && ToLayoutAxis(gridYAxis) == (IsLandScapeLeft ? ColumnCount -1 : 1);
        }

        protected override bool AxlePositionIsRearSingle(int gridXAxis)
        {
            var mountingPosition = GetFirstMountingPositionForYCoordinate(gridXAxis);
            // This dereferences the first mounting position without a null check, so the column
            // must have a wheel.
            return IsSingleAxle && ((IsLandScapeRight && mountingPosition.IsFront) || (IsLandScapeLeft && !mountingPosition.IsFront));
        }

        protected LinearLayout GetNonSpineAxleView(int gridYAxis)
        {
            if (HasWheelPositionsForGridYAxis(gridYAxis))
            {
                return new LandscapeHorizontalAxle(Context);
            }

            return new LinearLayout(Context);
        }

        protected bool IsNonSpineRow(int gridRow)
        {
            return ToLayoutAxis(gridRow) != SpineAxleNumber;
        }

        protected LandscapeGridWheelPosition GetWheelViewFor(Common.App.Core.Models.VehicleLayoutWheelPosition position)
        {
            if (!position.IsOuter)
            {
                return new LandscapeInnerGridWheelPosition(position, Context);
            }
            // Outer wheels on the low-X side of the spine get the left style in LandscapeLeft and
            // the right style in LandscapeRight; the high side is the reverse.
            if (position.XAxis < SpineAxleNumber)
            {
                return IsLandScapeLeft ? new LandscapeLeftOuterGridWheelPosition(position, Context) : new LandscapeRightOuterGridWheelPosition(position, Context);
            }
            return IsLandScapeLeft ? new LandscapeRightOuterGridWheelPosition(position, Context) : new LandscapeLeftOuterGridWheelPosition(position, Context);

        }

        private bool IsArrowColumn(int gridYAxis)
        {
            return IsLandScapeLeft && gridYAxis == -1 || IsLandScapeRight && (gridYAxis == ColumnCount - 1 || gridYAxis == -1);
        }
    }
}
