/*
 * Maps and unmaps tire sensors on a vehicle's mounting positions, and prepares sensor lists for
 * the search screen. HandleTirematicsSensorSelection compares the picked sensor with the one
 * already on the position and takes one of three paths: create a new sensor record, remove the
 * current sensor, or install a known sensor after clearing any mapping it holds on another
 * equipped vehicle. Every path writes sensors and position mappings through the services and marks
 * them IsUpdated; the remove path and the install-known path then reload InStockTirematicsSensors.
 * That in-stock list, filled by LoadInstockTirematicsSensors, is also what GetSensorsForSearch
 * appends after the scanned sensors.
 */
using Belvabex.Common.App.Core.Models.Dialog;
using Belvabex.Common.App.Core.Utilities;
using Belvabex.Common.App.Core.ViewModels.Selection;
using Belvabex.Common.App.Core.ViewModels.Selection.Models;
using Belvabex.ToolboxTouch.App.Core.ViewModels.Selection.Models;
using Belvabex.ToolboxTouch.Domain.Comparer;
using Belvabex.ToolboxTouch.Domain.Constants;
using Belvabex.ToolboxTouch.Domain.Data;
using Belvabex.ToolboxTouch.Domain.Enums;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ISelectable = Belvabex.Common.App.Core.ViewModels.Selection.Models.ISelectable;
using ISelectableObjectFactory = Belvabex.Common.App.Core.ViewModels.Selection.ISelectableObjectFactory;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels.Tirematics
{
    public class TirematicsSensorGeneralViewModel
    {
        private readonly ITirematicsService tirematicsService;
        private readonly IVehicleService vehicleService;
        private readonly IAccountService accountService;
        private readonly IDialogManager dialogManager;
        private readonly IResourceLoader resourceLoader;
        private readonly ISelectableObjectFactory selectableObjectFactory;

        public TirematicsSensorGeneralViewModel(ITirematicsService tirematicsService,
                                                         IVehicleService vehicleService,
                                                         IAccountService accountService,
                                                         IDialogManager dialogManager,
                                                         IResourceLoader resourceLoader,
                                                         ISelectableObjectFactory selectableObjectFactory)
        {
            this.tirematicsService = tirematicsService;
            this.vehicleService = vehicleService;
            this.accountService = accountService;
            this.dialogManager = dialogManager;
            this.resourceLoader = resourceLoader;
            this.selectableObjectFactory = selectableObjectFactory;
        }
        /// <summary>
        /// Stays null until LoadInstockTirematicsSensors has run;
        /// GetInstockTirematicsSensorsForSearch treats null as an empty list.
        /// </summary>
        public List<TirematicsSensor> InStockTirematicsSensors { get; private set; }

        public async Task LoadInstockTirematicsSensors(int fleetId)
        {
            InStockTirematicsSensors = await tirematicsService.GetInStockTirematicsSensors(fleetId);
        }

        public async Task<bool> HandleTirematicsSensorSelection(string selectedSensorId, string currentSensorId,
            string mountingPositionCode, int individualVehicleId, int fleetId, int depotId)
        {
            // The comparison ignores case, so picking "ab12" over the current "AB12" changes
            // nothing. A null currentSensorId never matches and falls through.
            if (currentSensorId?.Equals(selectedSensorId, StringComparison.InvariantCultureIgnoreCase) ?? false)
                return false;

            // Looks up the newly selected sensor when a selection was made. Otherwise it looks up
            // the current sensor, which is then the one to unmap.
            TirematicsSensor tirematicsSensor =
                (string.IsNullOrWhiteSpace(selectedSensorId) == false)
                ? await GetActiveTirematicsSensor(selectedSensorId, fleetId)
                : await GetActiveTirematicsSensor(currentSensorId, fleetId);

            // A null here with a blank selection means there is nothing to remove, so nothing
            // changes.
            if (tirematicsSensor is null && string.IsNullOrWhiteSpace(selectedSensorId))
                return false;
            // A non-blank selection that is not an active sensor in the fleet is treated as a new
            // sensor to create. This path returns without reloading the in-stock list.
            if (tirematicsSensor is null)
                return await HandleNewSensorSelection(selectedSensorId, mountingPositionCode, individualVehicleId, depotId);

            // At this point the sensor was found through currentSensorId, so a blank selection
            // means clearing the position and returning that sensor to stock.
            if (string.IsNullOrWhiteSpace(selectedSensorId))
            {
                await ApplyRemoveSensorSelection(tirematicsSensor, mountingPositionCode, individualVehicleId);
                await LoadInstockTirematicsSensors(fleetId);
                return true;
            }

            // Runs before the add, so a sensor still mapped on another tirematics-equipped vehicle
            // loses that mapping first.
            await CheckForDuplicateSensor(tirematicsSensor.Id);
            await ApplyAddSensorSelection(tirematicsSensor, mountingPositionCode, individualVehicleId);
            await LoadInstockTirematicsSensors(fleetId);
            return true;
        }

        public async Task<List<VehicleMappedTirematicsSensorModel>> GetSensors(int fleetId)
        {
            return await tirematicsService.GetTirematicSensorsForSelection(fleetId);
        }

        public List<ISelectable> GetSensorsForSearch(List<SensorData> sensorData)
        {
            // Scanned sensors come first, strongest RSSI first. A null sensorData gives an empty
            // list instead of throwing.
            var selectableSensors = sensorData
                                    ?.OrderByDescending(sensor => sensor.RSSI)
                                    .Select(d => selectableObjectFactory.Build(d)).ToList();
            var searchResults = selectableSensors ?? (new List<ISelectable>());
            // Drops in-stock sensors whose DisplayText matches a scanned entry, ignoring case;
            // Except also removes repeats within the in-stock list. The remaining sensors follow
            // in DisplayText order. Example: scanned "A1" with in-stock "a1" and "B2" gives A1,
            // then B2.
            var remainingSensorForSearch = GetInstockTirematicsSensorsForSearch()
                                                        .Except(searchResults, new DisplayTextEqualityComparer(StringComparison.OrdinalIgnoreCase))
                                                        .OrderBy(sensor => sensor.DisplayText)
                                                        .OfType<ISelectable>();
            searchResults.AddRange(remainingSensorForSearch);
            // Only SelectableSensorData entries get a signal image; other selectables keep their
            // own ImagePlaceholder.
            UpdateSensorSignalImageValue(searchResults);

            return searchResults;
        }

        public ISelectable GetSensorForSearch(SensorData sensorData)
        {
            var mapItem = selectableObjectFactory.Build(sensorData);
            UpdateSensorSignalImageValue(mapItem);
            return mapItem;
        }

        public async Task<(string vehicleNumber, string mountingPositionId)> GetSensorMappedVehiclePositionInfo(string sensorId) => await tirematicsService.GetSensorMappedVehiclePositionInfo(sensorId);

        private async Task<TirematicsSensor> GetActiveTirematicsSensor(string sensorId, int fleetId)
        {
            return await tirematicsService.GetActiveTirematicsSensor(sensorId, fleetId);
        }

        /// <summary>
        /// If the sensor already has an active position mapping and that mapping's vehicle is
        /// tirematics-equipped, the mapping is removed. A mapping on a vehicle that is not equipped
        /// is left in place.
        /// </summary>
        private async Task CheckForDuplicateSensor(int tirematicsSensorId)
        {
            TirematicsSensorPositionMapping sensorMapping = await GetActiveTirematicsSensorPositionMapping(tirematicsSensorId);
            if (sensorMapping is null)
                return;
            bool isDuplicateSetorEquiped = await vehicleService.CheckIsTirematicsEquippedVehicleAsync(sensorMapping.IndividualVehicleId);
            if (isDuplicateSetorEquiped)
            {
                if (isDuplicateSetorEquiped)
                {
                    await DeleteMappingIfNotLocal(tirematicsSensorId);
                }
            }
        }

        private async Task<TirematicsSensorPositionMapping> GetActiveTirematicsSensorPositionMapping(int tirematicsSensorId)
         => await tirematicsService.GetActiveTirematicsSensorPositionMappingBySensorId(tirematicsSensorId);

        /// <summary>
        /// Hard-deletes the mapping only when its Id is negative, which this code treats as a local
        /// record. It returns true only if the delete affected at least one row; a false result
        /// tells the caller to soft-delete instead.
        /// </summary>
        private async Task<bool> DeleteTirematicsSensorPositionMappingIfLocalRecord(TirematicsSensorPositionMapping sensorMapping)
        {
            bool isLocalRecord = false;
            if (sensorMapping.Id < 0)
            {
                isLocalRecord = await tirematicsService.DeleteTirematicsSensorPositionMapping(sensorMapping) > 0;
            }

            return isLocalRecord;
        }

        /// <summary>
        /// Puts the sensor back in stock and marks it disconnected, then removes the position's
        /// mapping. A local mapping is deleted outright; any other is flagged IsDeleted and
        /// IsUpdated so the change is saved as a deletion.
        /// </summary>
        private async Task ApplyRemoveSensorSelection(TirematicsSensor tirematicsSensor, string mountingPositionCode, int individualVehicleId)
        {
            tirematicsSensor.Status = (int)TirematicsSensorStatus.InStock;
            tirematicsSensor.Connectivity = false;
            tirematicsSensor.IsUpdated = true;
            TirematicsSensorPositionMapping activeTMP = await vehicleService.GetTirematicsSensorPositionMappingAsync(mountingPositionCode, individualVehicleId);
            if (!(await DeleteTirematicsSensorPositionMappingIfLocalRecord(activeTMP)))
            {
                activeTMP.IsDeleted = true;
                activeTMP.IsUpdated = true;
                await tirematicsService.UpdateTirematicsSensorPositionMapping(activeTMP);
            }
            await tirematicsService.UpdateTirematicsSensor(tirematicsSensor);
        }

        /// <summary>
        /// Marks the sensor installed and connected. It then either creates a mapping for an empty
        /// position or points the existing mapping at this sensor.
        /// </summary>
        private async Task ApplyAddSensorSelection(TirematicsSensor tirematicsSensor, string mountingPositionCode, int individualVehicleId)
        {
            tirematicsSensor.Status = (int)TirematicsSensorStatus.Installed;
            tirematicsSensor.Connectivity = true;
            tirematicsSensor.IsUpdated = true;

            TirematicsSensorPositionMapping activeTMP = await vehicleService.GetTirematicsSensorPositionMappingAsync(mountingPositionCode, individualVehicleId);
            if (activeTMP is null)
            {
                // The new mapping takes its Id from
                // GetNextNewTirematicsSensorPositionMappingIdAsync and records the current user
                // and local time as both creator and last updater.
                var newTMP = new TirematicsSensorPositionMapping
                {
                    Id = await vehicleService.GetNextNewTirematicsSensorPositionMappingIdAsync(),
                    SensorId = tirematicsSensor.SensorId,
                    TirematicsSensorId = tirematicsSensor.Id,
                    IndividualVehicleId = individualVehicleId,
                    MountingPositionCode = mountingPositionCode,
                    IsUpdated = true,
                    CreatedBy = accountService.CurrentUser.UserName,
                    LastUpdateBy = accountService.CurrentUser.UserName,
                    CreatedDateTime = DateTime.Now,
                    LastUpdateDateTime = DateTime.Now
                };
                // The sensor is saved before the mapping is inserted.
                await tirematicsService.UpdateTirematicsSensor(tirematicsSensor);
                await vehicleService.InsertTirematicsSensorPositionMapping(newTMP);
            }
            else
            {
                // A null TirematicsSensorId is read as 0 by GetValueOrDefault. If no sensor comes
                // back, only the new sensor and the repointed mapping are saved.
                TirematicsSensor oldtirematicsSensor = await tirematicsService.GetTirematicsSensor(activeTMP.TirematicsSensorId.GetValueOrDefault());
                activeTMP.SensorId = tirematicsSensor.SensorId;
                activeTMP.TirematicsSensorId = tirematicsSensor.Id;
                activeTMP.IsUpdated = true;
                activeTMP.LastUpdateBy = accountService.CurrentUser.UserName;
                activeTMP.LastUpdateDateTime = DateTime.Now;

                // The sensor that was on this position goes back to stock and is marked
                // disconnected, so it is not left installed without a mapping.
                if (oldtirematicsSensor != null)
                {
                    oldtirematicsSensor.Status = (int)TirematicsSensorStatus.InStock;
                    oldtirematicsSensor.Connectivity = false;
                    oldtirematicsSensor.IsUpdated = true;
                    await tirematicsService.UpdateTirematicsSensor(oldtirematicsSensor);
                }

                await tirematicsService.UpdateTirematicsSensor(tirematicsSensor);
                await tirematicsService.UpdateTirematicsSensorPositionMapping(activeTMP);
            }
        }

        /// <summary>
        /// Fetches the mapping again by sensor Id and removes it the same way
        /// ApplyRemoveSensorSelection does: a hard delete for a local record, otherwise a soft
        /// delete saved through the service.
        /// </summary>
        private async Task DeleteMappingIfNotLocal(int tirematicsSensorID)
        {
            TirematicsSensorPositionMapping duplicateSensorMapping = await GetActiveTirematicsSensorPositionMapping(tirematicsSensorID);
            if (!await DeleteTirematicsSensorPositionMappingIfLocalRecord(duplicateSensorMapping))
            {
                duplicateSensorMapping.IsDeleted = true;
                duplicateSensorMapping.IsUpdated = true;
                await tirematicsService.UpdateTirematicsSensorPositionMapping(duplicateSensorMapping);
            }
        }

        /// <summary>
        /// Returns false without writing anything when the depot has no solution, the user cancels
        /// the solution choice, or the chosen solution has no device. Otherwise it inserts a sensor
        /// with a fresh Id; ApplyAddSensorSelection then marks it connected, saves it again and
        /// maps it.
        /// </summary>
        private async Task<bool> HandleNewSensorSelection(string selectedSensorId, string mountingPositionCode, int individualVehicleId, int depotId)
        {
            var isHandled = false;
            TirematicsSolution tirematicsSolution = await GetTirematicsSolutionForNewSensor(depotId);
            if (tirematicsSolution is null)
                return isHandled;

            var tirematicsSolutionDevice = await tirematicsService.GetTirematicsSolutionDevice(tirematicsSolution.Id);
            if (tirematicsSolutionDevice is null)
                return isHandled;

            var newTirematicsSensor = new TirematicsSensor
            {
                Id = await tirematicsService.GetNextNewTirematicsSensorId(),
                FleetDepotId = depotId,
                TirematicsSolutionDeviceId = tirematicsSolutionDevice.Id,
                SensorId = selectedSensorId,
                Connectivity = false,
                Status = (int)TirematicsSensorStatus.Installed,
                IsUpdated = true,
                IsDeleted = false,
            };
            await tirematicsService.InsertTirematicsSensor(newTirematicsSensor);
            await ApplyAddSensorSelection(newTirematicsSensor, mountingPositionCode, individualVehicleId);
            isHandled = true;
            return isHandled;
        }

        /// <summary>
        /// Exactly one active solution is used without asking; with several, the user picks one
        /// from a single-choice dialog; with none, the result is null.
        /// </summary>
        private async Task<TirematicsSolution> GetTirematicsSolutionForNewSensor(int depotId)
        {
            var tirematicsSolutions = await tirematicsService.GetActiveTirematicsSolution(depotId);

            TirematicsSolution selectedTirematicsSolution = null;

            if (tirematicsSolutions.Any() && tirematicsSolutions.Count == 1)
            {
                selectedTirematicsSolution = tirematicsSolutions.FirstOrDefault();
            }

            else if (tirematicsSolutions.Any())
            {
                var buttonLables = new Dictionary<DialogResponse, string>();
                buttonLables.Add(DialogResponse.AddSensor, resourceLoader.GetString("AddSensor"));
                buttonLables.Add(DialogResponse.Cancel, resourceLoader.GetString("Cancel"));

                var singleChoiceItems = tirematicsSolutions.Select(t => new SingleChoiceDialogItem
                {
                    Id = t.Id,
                    FirstLine = resourceLoader.GetString(t.SolutionName),
                    SecoundLine = resourceLoader.GetString(t.SolutionType)
                }).ToList();

                // The first solution is pre-checked, so accepting the dialog unchanged picks it.
                singleChoiceItems.First().IsChecked = true;

                //  await Task.Delay(500) is needed because switching tab then openning popup immedietley didn't revert correct preselected item in singleChoiceItems
                await Task.Delay(500);
                var dialogResult = await dialogManager.ShowSingleChoiceItemsDialogAsync(resourceLoader.GetString("PleaseChooseSensorType"), singleChoiceItems, DialogButton.AddSensorCancel, buttonLables);
                // Only the AddSensor response with a chosen item selects a solution; Cancel or no
                // choice leaves the result null.
                if (dialogResult.Response == DialogResponse.AddSensor && dialogResult.ChoicedItem != null)
                    selectedTirematicsSolution = tirematicsSolutions.FirstOrDefault(s => s.Id == dialogResult.ChoicedItem.Id);
            }

            return selectedTirematicsSolution;
        }

        private List<ISelectable> GetInstockTirematicsSensorsForSearch()
        {
            return InStockTirematicsSensors?.Select(s => selectableObjectFactory.Build(s)).ToList() ?? (new List<ISelectable>());
        }

        private void UpdateSensorSignalImageValue(ISelectable sensorData)
        {
            if (sensorData is SelectableSensorData selectableSensorData)
                selectableSensorData.ImagePlaceholder = GetSignalImage(selectableSensorData.RSSI);
        }

        private void UpdateSensorSignalImageValue(List<ISelectable> sensorData)
        => sensorData?.ForEach(sensor => UpdateSensorSignalImageValue(sensor));

        /// <summary>
        /// Maps RSSI to an image name: below 500 gives level 1, 500 to 899 gives level 2, 900 and
        /// above gives level 3, and null gives null. Example: 650 gives "SignalLevel2".
        /// </summary>
        private string GetSignalImage(int? rssi)
        {
            string result = null;
            if (rssi.HasValue)
            {
                if (rssi < 500)
                {
                    result = "SignalLevel1";
                }
                else if (rssi >= 500 && rssi < 900)
                {
                    result = "SignalLevel2";
                }
                else
                {
                    result = "SignalLevel3";
                }
            }
            return result;
        }
    }
}
