using System.Threading.Tasks;
using Belvabex.ToolboxTouch.Domain.Enums;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels
{
    /// <summary>
    /// The editing actions and the vehicle layout chooser members. The base serves the read-only
    /// screen: its commands only run when IsEditable holds, so the actions do nothing here and
    /// YardCheckInspectionViewModel overrides them.
    /// </summary>
    public abstract partial class BaseYardCheckInspectionViewModel
    {
        /// <summary>
        /// The read-only screen walks no positions, so it has no current one.
        /// </summary>
        public virtual string CurrentPosition => null;

        public virtual void ToggleVehicleLayoutRotation()
        {
            VehicleLayoutViewModel.LayoutDisplayOrientation =
                VehicleLayoutViewModel.LayoutDisplayOrientation == VehicleLayoutDisplayOrientation.Portrait
                    ? GetCurrentHorizontalDisplayVehicleOrientation()
                    : VehicleLayoutDisplayOrientation.Portrait;
        }

        public virtual void ClearInputFocuses()
        {
            foreach (var inspection in AllInspections())
            {
                inspection.IsFocusedPressure = false;
                inspection.IsFocusedTreadDepth = false;
            }
        }

        /// <summary>
        /// Every position is shown at once on the read-only screen, so there is nothing to move to.
        /// </summary>
        public virtual void SetSelectedMountingPosition(string mountingPositionCode)
        {
        }

        protected virtual Task SaveInspection() => Task.CompletedTask;

        protected virtual Task ModifyNotes() => Task.CompletedTask;

        protected virtual Task TakePhoto() => Task.CompletedTask;

        protected virtual Task TakePerformanceTrackingOdometerReading() => Task.CompletedTask;
    }
}
