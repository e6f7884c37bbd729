using System.Collections.Generic;
using System.Threading.Tasks;
using Belvabex.Common.App.Core.Models;
using Belvabex.Common.App.Core.ViewModels.Interfaces;
using Belvabex.Common.App.Core.ViewModels.VehicleLayouts;
using Belvabex.ToolboxTouch.Domain.Enums;
using Belvabex.ToolboxTouch.Domain.Model;

namespace Belvabex.Common.App.Core.ViewModels
{
    /// <summary>
    /// A wheel layout control that is also a list item, so it can sit in lists by its MainText.
    /// </summary>
    public interface IVehicleLayoutUserControlViewModel : IVehicleLayoutWheelPositionCollection, IListItem
    {
        Task RedrawLayoutAsync(int vehicleLayoutId, bool showSpareTire = false);
        /// <summary>
        /// This overload returns void despite its name and draws from positions and axles already
        /// held, instead of loading them by layout id.
        /// </summary>
        void RedrawLayoutAsync(IEnumerable<VehicleLayoutMountingPosition> mountingPositions, 
            IEnumerable<VehicleLayoutAxle> axles, byte? preferredMountingPositionDesc, bool showSpareTire = false);
        VehicleLayoutButtonTextSize TextSize { get; set; }
        VehicleLayoutDisplayOrientation LayoutDisplayOrientation { get; set; }

        event System.EventHandler onVehicleLoaded;
        bool IsLoaded { get; set; }
        bool ShowAxleNumber { get; set; }
        bool ShowWheelText { get; set; }
        bool CanPublishMvxMessage { get; set; }

        void UpdateButtonsBackground(List<string> selectedMountingPositionCodes);
        void UpdateButtonBackground(string selectedMountingPositionCode);
        /// <summary>
        /// Each pair links a mounting position code to a colour, so positions can be coloured
        /// individually.
        /// </summary>
        void UpdateButtonsBackground(List<KeyValuePair<string, string>> selectedMountingPositionCodesWithColor);

        // SetDefaults is used to reset all of the colors on the layout to their default colors.
        void SetDefaults(VehicleLayoutControlColorScheme colorScheme);
        void ResetWheelPositionToDefaults(string mountingPositionCode);
        void ResetToDefaultBackgroundColors();

        // SetConditionForWheelPosition is used to change the color of the layout of a particular wheel.
        // The mounting position is given as a string argument to be able to retrieve the actual ViewModel wheel position object.
        // InspectionStatus is used as a base to more accurately describe the refined color scheme.
        void SetConditionForWheelPosition(string mountingPositionCode, InspectionStatus inspectionStatus);
        void SetWheelPositionToFocused(string mountingPositionCode);
        /// <summary>
        /// Axles are addressed by an integer code, while wheels are addressed by a string mounting
        /// position code.
        /// </summary>
        void SetAxlePositionToFocused(int axleCode);
        void SetCurrentSelectedAxle(int currentSelectedAxle);
    }
}
