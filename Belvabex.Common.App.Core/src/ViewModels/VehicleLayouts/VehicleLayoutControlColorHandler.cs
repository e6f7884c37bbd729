/*
 * Colors the wheel positions of a vehicle layout by writing background, text and border color
 * strings into the VehicleLayoutWheelPosition objects of the given collection. Each public method
 * receives the color scheme on every call, and the handler stores no scheme of its own. Positions
 * are looked up by mounting code or axle number, and a code with no matching position is ignored.
 * Methods that highlight an axle or a set of codes first reset every position to the scheme
 * defaults, so earlier highlights and condition colors are cleared.
 */
using System.Collections.Generic;
using System.Linq;
using Belvabex.Common.App.Core.Models;

namespace Belvabex.Common.App.Core.ViewModels.VehicleLayouts
{
    public class VehicleLayoutControlColorHandler
    {
        /// <summary>
        /// Holds no wheel data itself. Each call reads the collection's current positions and
        /// changes those objects in place.
        /// </summary>
        readonly IVehicleLayoutWheelPositionCollection viewModel;
        public VehicleLayoutControlColorHandler(IVehicleLayoutWheelPositionCollection viewModel)
        {
            this.viewModel = viewModel;
        }

        public void SetStatusForWheelPosition(string mountingPositionCode, InspectionStatus inspectionStatus, VehicleLayoutControlColorScheme colorScheme)
        {
            // Only the first position with this code is changed. When nothing matches, the method
            // does nothing.
            var wheelPosition = viewModel.WheelPositions.FirstOrDefault(wp => wp.MountingCode == mountingPositionCode);
            if (wheelPosition != null)
            {
                // Text color is set before the switch. The NotInspectedOrIncomplete branch then
                // overwrites it with the default text color. A status not listed in the switch
                // changes only the text color.
                wheelPosition.TextColor = colorScheme.ConditionTextColor;
                switch (inspectionStatus)
                {
                    case InspectionStatus.CompleteWithNoCondition:
                        // The same color fills both background and border, so the border does not
                        // stand out for completed positions.
                        wheelPosition.BackgroundColor = colorScheme.CompleteInspectionColor;
                        wheelPosition.BorderColor = colorScheme.CompleteInspectionColor;
                        break;
                    case InspectionStatus.Warning:
                        wheelPosition.BackgroundColor = colorScheme.WarningConditionBackgroundColor;
                        wheelPosition.BorderColor = colorScheme.WarningConditionBackgroundColor;
                        break;
                    case InspectionStatus.Critical:
                        wheelPosition.BackgroundColor = colorScheme.CriticalConditionBackgroundColor;
                        wheelPosition.BorderColor = colorScheme.CriticalConditionBackgroundColor;
                        break;
                    case InspectionStatus.NotInspectedOrIncomplete:
                        ResetPositionToDefaults(wheelPosition, colorScheme);
                        break;
                }
            }
        }

        public void ResetWheelPositionToDefaults(string mountingPositionCode, VehicleLayoutControlColorScheme colorScheme)
        {
            var wheelPosition = viewModel.WheelPositions.FirstOrDefault(wp => wp.MountingCode == mountingPositionCode);
            if (wheelPosition != null)
            {
                ResetPositionToDefaults(wheelPosition, colorScheme);
            }
        }
	
        
        /// <summary>
        /// Other positions are not reset here, so several positions can look focused at once unless
        /// the caller resets them first.
        /// </summary>
        public void SetWheelPositionToFocused(string mountingPositionCode, VehicleLayoutControlColorScheme colorScheme)
        {
            var wheelPosition = viewModel.WheelPositions.FirstOrDefault(wp => wp.MountingCode == mountingPositionCode);
            if (wheelPosition != null)
            {
                wheelPosition.BackgroundColor = colorScheme.FocusedBackGroundColor;
                wheelPosition.TextColor = colorScheme.FocusedTextColor;
                wheelPosition.BorderColor = colorScheme.FocusedBorderColor;
            }
        }

        public void SetAxlePositionToFocused(int axleNumber, VehicleLayoutControlColorScheme colorScheme)
        {
            // Resetting first clears any earlier focus. For example, focusing axle 2 after axle 1
            // returns axle 1's wheels to the defaults before axle 2's wheels get the focused
            // colors.
            ResetToDefaultBackgroundColors(colorScheme);
            foreach (var wp in viewModel.WheelPositions.Where(wp => wp.AxleNumber == axleNumber))
            {
                wp.BackgroundColor = colorScheme.FocusedBackGroundColor;
                wp.TextColor = colorScheme.FocusedTextColor;
                wp.BorderColor = colorScheme.FocusedBorderColor;
            }
        }

        public void ResetToDefaultBackgroundColors(VehicleLayoutControlColorScheme colorScheme)
        {
            foreach (var wheelPostion in viewModel.WheelPositions)
            {
                ResetPositionToDefaults(wheelPostion, colorScheme);
            }
        }

        /// <summary>
        /// Each pair maps a mounting code to a color string. After every position is reset, each
        /// listed position gets that string as its background and border.
        /// </summary>
        public void UpdateButtonsBackground(List<KeyValuePair<string, string>> selectedMountingPositionCodesWithColor, VehicleLayoutControlColorScheme colorScheme)
        {
            ResetToDefaultBackgroundColors(colorScheme);
            
            UpdateColorValuesForWheelPositions(selectedMountingPositionCodesWithColor);
        }

        void UpdateColorValuesForWheelPositions(List<KeyValuePair<string, string>> selectedMountingPositionCodesWithColor)
        {
            // Pairs are applied in list order, so a later pair with the same code overwrites an
            // earlier one.
            foreach (var selectedMountingPositionCode in selectedMountingPositionCodesWithColor)
            {
                var wheelPosition = viewModel.WheelPositions.FirstOrDefault(wp => wp.MountingCode == selectedMountingPositionCode.Key);
                if (wheelPosition != null)
                {
                    wheelPosition.BackgroundColor = selectedMountingPositionCode.Value;
                    // This is an exact string match. "#FF0000" gets white text and "#FFFFFF" gets
                    // black text, but "#ffffff" is not equal to "#FFFFFF" and so gets white text.
                    if (wheelPosition.BackgroundColor != "#FFFFFF")
                    {
                        wheelPosition.TextColor = "#FFFFFF";
                    }
                    else
                    {
                        wheelPosition.TextColor = "#000000";
                    }
                    wheelPosition.BorderColor = selectedMountingPositionCode.Value;
                }
            }
        }

        void ResetPositionToDefaults(VehicleLayoutWheelPosition wheelPosition, VehicleLayoutControlColorScheme colorScheme)
        {
            wheelPosition.BackgroundColor = colorScheme.DefaultBackGroundColor;
            wheelPosition.TextColor = colorScheme.DefaultTextColor;
            wheelPosition.BorderColor = colorScheme.DefaultBorderColor;
        }
    }
}
