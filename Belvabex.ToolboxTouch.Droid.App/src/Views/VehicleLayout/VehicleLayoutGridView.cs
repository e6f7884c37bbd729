/*
 * Base Android grid that draws a vehicle's wheel layout from a view model and reports which wheel
 * position was tapped. A redraw starts on a layout orientation change that the subclass's
 * ShouldRenderLayout accepts, or once on the first UIActionMessage from the MvvmCross messenger.
 * Rendering runs on the main thread: it clears the grid, sets the row and column counts from the
 * subclass, then asks the subclass for one view per cell. The shared helpers turn 0-based grid
 * indexes into the 1-based axes of the view model's wheel positions.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using Belvabex.Common.App.Core.Messages;
using Belvabex.Common.App.Core.Models;
using Belvabex.Common.App.Core.ViewModels;
using Belvabex.ToolboxTouch.Droid.App.Views.VehicleLayout.GridItems;
using MvvmCross.Plugin.Messenger;
using Microsoft.AppCenter.Crashes;
using System;
using System.ComponentModel;
using System.Linq;

namespace Belvabex.ToolboxTouch.Droid.App.Views.VehicleLayout
{
    public abstract class VehicleLayoutGridView : GridLayout
    {
        protected const int ARROW_COLUMN_COUNT = 1;
        protected const float ARROW_COL_WIDTH_WEIGHT = 0.25f;

        protected const int AXLE_LABEL_DIMENSION_COUNT = 1;

        public event EventHandler<VehicleLayoutEventArgs> MountingPositionSelected;
        public VehicleLayoutUserControlViewModel ViewModel { get; set; }

        private readonly IMvxMessenger messenger;
        /// <summary>
        /// Held in a field because MvvmCross messenger subscriptions are weakly referenced by
        /// default; it is used once, in OnActionMessage.
        /// </summary>
        private readonly MvxSubscriptionToken redrawSubscriptionToken;

        protected abstract int CalculatedRowCount { get; }
        protected abstract int CalculatedColumnCount { get; }
        protected abstract bool IsSingleAxle { get; }
        protected abstract int SpineAxleNumber { get; }
        protected abstract bool ShouldRenderLayout { get; }

        public VehicleLayoutGridView(VehicleLayoutUserControlViewModel viewModel, Context context) : base(context)
        {
            LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent, 1f);
            ViewModel = viewModel;

            messenger = MvvmCross.Mvx.IoCProvider.Resolve<IMvxMessenger>();
            // Subscribes only when the view model can publish messages; otherwise only orientation
            // changes and direct RenderLayout calls redraw this view.
            if (redrawSubscriptionToken == null && ViewModel.CanPublishMvxMessage)
            {
                redrawSubscriptionToken = messenger.Subscribe<UIActionMessage>(OnActionMessage);
            }

            // Unhooked in Dispose so the view model stops holding a reference to this view.
            ViewModel.PropertyChanged += OnPropertyChanged;
        }

        /// <summary>
        /// Failures while resolving the dispatcher or posting the action are reported to App Center
        /// Crashes instead of being thrown.
        /// </summary>
        public void RenderLayout()
        {
            try
            {
                MvvmCross.Mvx.IoCProvider.Resolve<MvvmCross.Base.IMvxMainThreadDispatcher>().RequestMainThreadAction(() =>
                {
                    // Clearing first makes each render replace the children instead of adding to
                    // them.
                    this.RemoveAllViews();
                    // Counts are set before drawing because subclass helpers read RowCount and
                    // ColumnCount, not the calculated values.
                    RowCount = CalculatedRowCount;
                    ColumnCount = CalculatedColumnCount;
                    DrawVehicleLayout();
                }
                );
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        protected virtual void DrawVehicleLayout()
        {
            CreateGridItems();
        }

        /// <summary>
        /// Adds cells column by column, passing the column index as GetGridItemFor's first
        /// argument; each child's LayoutParams, not the add order, decides where it appears.
        /// </summary>
        protected void CreateGridItems()
        {
            for (int c = 0; c < ColumnCount; c++)
            {
                for (int r = 0; r < RowCount; r++)
                {
                    this.AddView(GetGridItemFor(c, r));
                }
            }
        }

        protected bool HasWheelPositionsForGridYAxis(int gridYAxis)
        {
            // Compares against the 1-based YAxis, so grid row 0 matches YAxis 1.
            return ViewModel.WheelPositions.Any(wp => wp.YAxis == ToLayoutAxis(gridYAxis));
        }

        /// <summary>
        /// Returns the first match, so duplicate coordinates show only one position; null when the
        /// cell has none.
        /// </summary>
        protected VehicleLayoutWheelPosition GetMountingPositionForCoordinates(int gridXAxis, int gridYAxis)
        {
            return ViewModel.WheelPositions.FirstOrDefault(wheelPosition =>
                GridMatchesYAxisFor(gridYAxis, wheelPosition) && GridMatchesXAxisFor(gridXAxis, wheelPosition)
            );
        }

        protected VehicleLayoutWheelPosition GetFirstMountingPositionForYCoordinate(int gridYAxis)
        {
            return ViewModel.WheelPositions.FirstOrDefault(wheelPosition =>
                GridMatchesYAxisFor(gridYAxis, wheelPosition)
            );
        }

        protected bool GridMatchesYAxisFor(int gridYAxis, VehicleLayoutWheelPosition position)
        {
            return position.YAxis == ToLayoutAxis(gridYAxis);
        }

        protected bool GridMatchesXAxisFor(int gridXAxis, VehicleLayoutWheelPosition position)
        {
            return position.XAxis == ToLayoutAxis(gridXAxis);
        }

        /// <summary>
        /// Builds a one-cell spec with the argument used as the start index and weight 1, so cells
        /// share free space equally.
        /// </summary>
        protected Spec GetSpec(int count)
        {
            return GridLayout.InvokeSpec(count, 1, 1.0f);
        }

        /// <summary>
        /// Grid indexes start at 0 and wheel axes at 1: grid index 2 maps to axis 3.
        /// </summary>
        protected int ToLayoutAxis(int coordinate)
        {
            return coordinate + 1;
        }

        protected abstract View GetGridItemFor(int gridYAxis, int gridXAxis);

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            if (disposing && ViewModel != null)
            {
                ViewModel.PropertyChanged -= OnPropertyChanged;
            }
        }

        protected void OnActionMessage(UIActionMessage vehicleLayoutMessage)
        {
            // Unsubscribing and disposing the token first means a message triggers at most one
            // redraw per view; later redraws come from orientation changes or direct calls.
            messenger.Unsubscribe<UIActionMessage>(redrawSubscriptionToken);
            redrawSubscriptionToken.Dispose();
            RenderLayout();
        }

        protected void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Other properties are ignored; the subclass decides whether the new orientation is
            // the one it draws.
            if (e.PropertyName.Equals(nameof(ViewModel.LayoutDisplayOrientation)) && ShouldRenderLayout)
            {
                RenderLayout();
            }
        }
        protected abstract bool AxlePositionIsRearSingle(int gridXAxis);

        protected virtual void OnMountingPositionSelected(VehicleLayoutEventArgs args)
        {
            // Raised from the click handlers the subclass attaches to wheel views.
            MountingPositionSelected?.Invoke(this, args);
        }
    }

    /// <summary>
    /// Carries the wheel position whose view was tapped.
    /// </summary>
    public class VehicleLayoutEventArgs : EventArgs
    {
        public VehicleLayoutEventArgs(VehicleLayoutWheelPosition position)
        {
            WheelPosition = position;
        }

        public VehicleLayoutWheelPosition WheelPosition { get; set; }
    }
}
