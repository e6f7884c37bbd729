/*
 * Looks up the sensor mapped to the current wheel position of the tracked tire's vehicle and
 * stores its id. When a reading under 24 hours old exists, all positions are being inspected and
 * this position is not yet in the session, it prefills the pressure, converted from bar, and
 * disables manual entry. A nested helper keeps a view model reference and a status-to-text map;
 * its fields must be set before use. It builds selectable tire items with status text and matches
 * them to the inspection's tire.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Belvabex.Common.App.Core.ViewModels;
using Belvabex.Common.App.Core.ViewModels.Interfaces;
using Belvabex.ToolboxTouch.App.Core.ViewModels.Interfaces;
using Belvabex.ToolboxTouch.App.Core.ViewModels.NavigationArgs.Tracker;
using Belvabex.ToolboxTouch.App.Core.ViewModels.Selection.Models;
using Belvabex.ToolboxTouch.Domain.Model;
using MvvmCross.ViewModels;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels
{
    public partial class TrackerInspectionViewModel :
        BaseViewModel,
        IMvxViewModel<TrackerInspectionNavigationArgs>,
        IMismatchInspection,
        IVehicleLayoutChooserViewModel,
        IHasValveCap
    {
        private async Task SetSensorDataIdOnLastTrackedTireInspectionAsync()
        {
            // Get sensor assigned to the selected wheel position.
            var tirematicsSensorPositionMapping = await tirematicsService
                .GetTirematicsSensorPositionMappingByVehicleAndMountingPosition(
                    TrackedTireInspection.IndividualVehicleId,
                    CurrentPositionCode
                );

            // Set sensor, pressure, and button enable states.
            SelectedSensorDataId = tirematicsSensorPositionMapping?.SensorId;
            // Sensor entry is enabled only when no sensor id was found, including when the mapping
            // itself is null.
            IsSensorEnabled = string.IsNullOrEmpty(SelectedSensorDataId);
            // Cleared first so a pressure from a previously visited position is not kept.
            TPMSPressure = null;

            // Assign TPMS pressure if sensor exists, all wheel positions are being inspected, and the position hasn't already been inspected.
            if (!string.IsNullOrEmpty(SelectedSensorDataId)
                && IsInspectingAllWheelPositions
                && !SessionInspections.Contains(CurrentPosition))
            {
                if (tirematicsSensorPositionMapping.LastInspectionDateTime.HasValue)
                {
                    // A reading taken 30 hours ago gives 30 here and is not auto-filled; 23.5
                    // would be.
                    var tireInspectedHoursAgo = (DateTime.UtcNow - tirematicsSensorPositionMapping.LastInspectionDateTime.Value).TotalHours;

                    // If TPMS pressure is less than 24 hours old, auto-fill it.
                    if (tireInspectedHoursAgo < 24d)
                    {
                        // The mapping's stored pressure is in bar and is converted to the unit
                        // currently selected.
                        TPMSPressure = pressureUnitConverterService.ConvertFromBar(
                            tirematicsSensorPositionMapping.Pressure,
                            PressureUnit
                        );

                        ResetPressureFromTPMS();
                        IsPressureEnabled = false;
                    }
                }

                // This lock depends only on a fitment pressure existing, not on the reading's age.
                if (TrackedTireInspection?.FitmentPressure != null)
                {
                    TrackedTireInspection.PressureLock = true;
                }
            }
        }

        private sealed class TrackedTireSelectionContext
        {
            public TrackerInspectionViewModel viewModel;
            public Dictionary<TrackedTireStatus, string> resourceKeys;

            public TrackedTireSelectionContext()
            {
            }

            internal SelectableTrackedTire BuildSelectableTrackedTire(TrackedTireStatusPair<TrackedTire, TrackedTireStatus> trackedTireWithStatus)
            {
                // The cast throws if the factory returns any other type for a tracked tire.
                var selectableTrackedTire = (SelectableTrackedTire)viewModel.selectableObjectFactory.Build((object)trackedTireWithStatus.TrackedTire);
                // The indexer throws if the status has no entry in the map.
                selectableTrackedTire.AdditionalText = resourceKeys[trackedTireWithStatus.StatusEnum];
                return selectableTrackedTire;
            }

            internal bool IsSelectedTrackedTire(SelectableTrackedTire t)
            {
                // With no inspection the right side is null, so only an item with a null id
                // matches.
                return t.Id == viewModel.TrackedTireInspection?.TrackedTireId;
            }
        }
    }
}
