/*
 * Pairs a vehicle layout view model with its current position and operations acting on that
 * layout.
 */
namespace Belvabex.Common.App.Core.ViewModels.Interfaces
{
    public interface IVehicleLayoutChooserViewModel
    {
        IVehicleLayoutUserControlViewModel VehicleLayoutViewModel { get; }
        string CurrentPosition { get; }

        void ToggleVehicleLayoutRotation();

        void ClearInputFocuses();

        /// <summary>
        /// Takes the same string mounting-position codes the layout view model uses.
        /// </summary>
        void SetSelectedMountingPosition(string mountingPositionCode);
    }
}
