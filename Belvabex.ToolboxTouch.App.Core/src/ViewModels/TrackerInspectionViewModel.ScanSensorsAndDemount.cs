/*
 * Handles the per-position actions of a tracked tire inspection: photos, TPMS sensor assignment
 * and Bluetooth LE readings, condition choice, tire QR scans, and demounting or converting tires.
 * Most commands navigate to a selection page through navigationService, await its result and write
 * it back into shared view model state such as TrackedTireInspection, SensorDatas,
 * SelectedSensorDataId, SelectedTire and the fitment RTD and pressure values. The paths that
 * change a tire's status save the current inspection when it has a MountGUID and reselect the same
 * mounting position so the page reloads. Sensor assignment updates the local SensorDatas list only
 * after the shared sensor helper reports success.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Belvabex.Common.App.Core;
using Belvabex.Common.App.Core.Utilities;
using Belvabex.Common.App.Core.ViewModels;
using Belvabex.Common.App.Core.ViewModels.Interfaces;
using Belvabex.Common.App.Core.ViewModels.Selection;
using Belvabex.Common.App.Core.ViewModels.Selection.Models;
using Belvabex.ToolboxTouch.App.Core.Messages;
using Belvabex.ToolboxTouch.App.Core.ModelExtensionMethods;
using Belvabex.ToolboxTouch.App.Core.Resources;
using Belvabex.ToolboxTouch.App.Core.ViewModels.Interfaces;
using Belvabex.ToolboxTouch.App.Core.ViewModels.NavigationArgs.Tracker;
using Belvabex.ToolboxTouch.App.Core.ViewModels.Selection;
using Belvabex.ToolboxTouch.App.Core.ViewModels.Selection.Models;
using Belvabex.ToolboxTouch.App.Core.ViewModels.Tracker.ConvertToKnownTire;
using Belvabex.ToolboxTouch.Domain.Attributes;
using Belvabex.ToolboxTouch.Domain.Data;
using Belvabex.ToolboxTouch.Domain.Enums;
using Belvabex.ToolboxTouch.Domain.Helpers;
using Belvabex.ToolboxTouch.Domain.Model;
using Belvabex.ToolboxTouch.Domain.Model.Interfaces;
using MvvmCross.ViewModels;
using Newtonsoft.Json;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels
{
    public partial class TrackerInspectionViewModel : BaseViewModel, IMvxViewModel<TrackerInspectionNavigationArgs>, IMismatchInspection, IVehicleLayoutChooserViewModel, IHasValveCap
    {

        /// <summary>
        /// Deleted photos are held back from the photo page and appended again afterwards, so the
        /// inspection keeps them while the page only handles live ones.
        /// </summary>
        private async Task NavigateToTrackedTireInspectionPhotoPage()
        {
            // make sure deleted images show on next page
            List<TrackedTireInspectionPhoto> deletedPhotos = TrackedTireInspection.TrackedTireInspectionPhotos?.Where(photo => photo.IsDeleted)?.ToList() ?? new List<TrackedTireInspectionPhoto>();

            // The collection passed here already excludes deleted photos, so the starting count
            // below measures only the photos the page was shown.
            var parameter = new TrackedTireInspectionPhotoArgs(
                TrackedTireInspection.MountGUID,
                TrackedTireInspection.TrackedTireInspectionPhotos?.Except(deletedPhotos),
                CurrentPosition);

            var updatedPhotos = await navigationService.Navigate<TrackerInspectionPhotoViewModel, TrackedTireInspectionPhotoArgs, IEnumerable<TrackedTireInspectionPhoto>>(parameter);
            // Example: 3 photos with 1 deleted gives a starting count of 2; if the page returns 3,
            // or any returned photo is flagged deleted, the images count as dirty.
            var startingPhotoCount = parameter.TrackedTireInspectionPhotos?.Count() ?? 0; // ?? used in case tire wasn't mounted, and no photos were there to begin with

            // check if any changes made to photos
            IsImageDirty |= startingPhotoCount != updatedPhotos.Count() || updatedPhotos.Any(photo => photo.IsDeleted);

            // Add the previously deleted photos
            if (deletedPhotos.Any())
            {
                // Re-appending keeps photos deleted before this visit in the collection; the dirty
                // check above already ran, so they do not affect it. Because of the compound OR,
                // an earlier dirty state is never cleared here.
                updatedPhotos = updatedPhotos.Concat(deletedPhotos);
            }

            // update photos in tread 
            TrackedTireInspection.TrackedTireInspectionPhotos = updatedPhotos;

            // HasInspectionPhotos is only re-announced when something changed.
            if (IsImageDirty)
            {
                await RaisePropertyChanged(nameof(HasInspectionPhotos));
            }
        }

        /// <summary>
        /// Builds the sensor search list from SensorDatas and preselects the current sensor only
        /// when SelectedSensorDataId is not blank; otherwise the page opens with no preselection.
        /// </summary>
        private async Task DoSensorSearchCommand()
        {
            var args = BaseSelectionArgs.Create(
                            TirematicsSensorGeneralViewModel.GetSensorsForSearch(SensorDatas),
                            string.IsNullOrWhiteSpace(SelectedSensorDataId) ? null : selectableObjectFactory.Build(new SensorData { SensorId = SelectedSensorDataId }),
                            string.Format(ResourceLoader.GetString(ResourceIdentifiers.SetSensorForMP), CurrentPosition),
                            GetMountingPositionDescriptionByCode(CurrentPositionCode),
                            ResourceLoader.GetString(ResourceIdentifiers.Searchormanuallyenter));

            // Nothing changes when the user leaves the selection page without choosing.
            var result = await navigationService.Navigate<TirematicsSensorSelectionViewModel, BaseSelectionArgs, BaseSelectionResult>(args);

            if (result.MadeSelection)
            {
                // The selected item's display text is taken as the sensor id.
                await HandleSensorSelection(((IHasDisplayText)result.SelectedItem).DisplayText);
            }
        }

        /// <summary>
        /// Local state changes only when the shared sensor helper returns true for the new sensor,
        /// the previous sensor, the position, vehicle, fleet and depot.
        /// </summary>
        private async Task HandleSensorSelection(string selectedSensorId)
        {
            // DepotId is read with .Value, so the selected vehicle needs a depot here.
            var handleSensorSelection = await TirematicsSensorGeneralViewModel.HandleTirematicsSensorSelection(selectedSensorId, SelectedSensorDataId, CurrentPositionCode, _selectedVehicle.Id, _fleetId, _selectedVehicle.DepotId.Value);

            if (handleSensorSelection)
            {
                // This must run before SelectedSensorDataId is overwritten, because it still
                // passes the previous id so that sensor's position data can be cleared.
                UpdateVehicleInfoForSensorData(selectedSensorId, SelectedSensorDataId, CurrentPositionCode);

                SelectedSensorDataId = selectedSensorId;

                // The sensor control stays enabled only while no sensor is assigned; any non-empty
                // id disables it.
                IsSensorEnabled = string.IsNullOrEmpty(SelectedSensorDataId);
            }
        }

        /// <summary>
        /// Moves positional info between entries in SensorDatas: the sensor previously on the
        /// position loses its vehicle, position and secondary value, and the newly chosen sensor
        /// gains them. Ids are matched case-insensitively, so "ab12" finds an entry stored as
        /// "AB12". Blank ids skip their half of the work.
        /// </summary>
        private void UpdateVehicleInfoForSensorData(string selectedSensorId, string selectedPositionSensorId, string selectedMountingPositionCode)
        {
            // With no sensor data loaded there is nothing to update.
            if (SensorDatas == null || !SensorDatas.Any())
            {
                return;
            }

            //delete any positional data for selected position sensor
            if (!string.IsNullOrWhiteSpace(selectedPositionSensorId))
            {
                var selectedPositionalSensorData = SensorDatas.FirstOrDefault(s => s.SensorId?.Equals(selectedPositionSensorId, StringComparison.InvariantCultureIgnoreCase) == true);

                if (selectedPositionalSensorData != null)
                {
                    selectedPositionalSensorData.VehicleNumber = string.Empty;
                    selectedPositionalSensorData.MountingPosition = string.Empty;
                    selectedPositionalSensorData.SecondaryValue = string.Empty;
                }
            }

            //update sensor data with new positional info
            if (!string.IsNullOrWhiteSpace(selectedSensorId))
            {
                var newPositionalSensorData = SensorDatas.FirstOrDefault(s => s.SensorId?.Equals(selectedSensorId, StringComparison.InvariantCultureIgnoreCase) == true);

                if (newPositionalSensorData != null)
                {
                    newPositionalSensorData.VehicleNumber = SelectedVehicle.Number;
                    // Positions are stored as display text with an "MP " prefix plus the
                    // description for the code, matching the format used in SetSensorDataSource.
                    newPositionalSensorData.MountingPosition = $"MP {GetMountingPositionDescriptionByCode(selectedMountingPositionCode)}";
                    newPositionalSensorData.SecondaryValue = string.Empty;
                }
            }
        }

        /// <summary>
        /// Merges one sensor reading into SensorDatas, first filling in the vehicle and position
        /// the sensor is mapped to. Item1 holds the vehicle number and Item2 the position code; the
        /// mapping is applied only when a position code exists.
        /// </summary>
        public async Task SetSensorDataSource(SensorData value)
        {
            var mappedSensorData = await TirematicsSensorGeneralViewModel.GetSensorMappedVehiclePositionInfo(value.SensorId);

            if (!string.IsNullOrEmpty(mappedSensorData.Item2))
            {
                value.MountingPosition = $"MP {GetMountingPositionDescriptionByCode(mappedSensorData.Item2)}";
                value.VehicleNumber = mappedSensorData.Item1;
            }

            // This lookup compares ids exactly, with case, unlike the case-insensitive matching in
            // UpdateVehicleInfoForSensorData.
            var currentSensorData = SensorDatas
                .FirstOrDefault(a => a.SensorId == value.SensorId);

            // A new sensor with a non-empty id is appended and announced through the messenger so
            // search lists can include it. A known sensor is replaced in place at its index. An
            // unknown sensor with an empty id is ignored.
            if (currentSensorData == null && !string.IsNullOrEmpty(value.SensorId))
            {
                SensorDatas.Add(value);
                var sensorForSearch = TirematicsSensorGeneralViewModel.GetSensorForSearch(value);
                _messenger.Publish(new TirematicsSensorMessage<ISelectable>(sensorForSearch));
            }
            else if (currentSensorData != null)
            {
                SensorDatas[SensorDatas.IndexOf(currentSensorData)] = value;
            }
        }

        public void SetPressureFromTireMatricsDongle(string value)
        {
            // hard coaded response of PSI because dev has no access to a TPMS that talks in Bar to test changing to bar (engineer is working on a new Dongle), but once we get one we can see what unit it responds in, and then adjust accordingly
            var pressureInput = Convert.ToDouble(value);
            // The raw reading is converted to the user's pressure unit and culture and returned as
            // text, then parsed back into a number below.
            var pressureInBar = PressureUnitConverter.ConvertFromBar(pressureInput, PressureUnit, UserCultureInfo);
            // Strips everything except digits, '.', ',' and '$' so the text can be parsed back to a
            // number in the user's culture. A value formatted as "2.4 bar" becomes "2.4".
            FitmentPressure = Convert.ToDouble(Regex.Replace(pressureInBar, @"[^0-9.,$]", ""), UserCultureInfo);
            // Manual pressure entry is disabled once the reading has been applied.
            IsPressureEnabled = false;
            // if presure augment is successful,  play pressure.wav to let technician know pressure has been greened
            Task.Run(async () =>
            {
                // The sound is started on a background task and not awaited, so the method returns
                // without waiting for playback and any failure there is not seen by the caller.
                await _platformService.PlaySound("pressure.wav", 1);
            });
        }

        /// <summary>
        /// Every reading is stored in SensorDatas first, whichever sensor it came from. Pressure is
        /// only taken from the sensor assigned to the current position.
        /// </summary>
        private async Task BluetoothLEMessageReceivedHandler(BluetoothLEMessageReceived obj)
        {
            await SetSensorDataSource(obj.sensorData);

            // PressureLock being null or false both allow the update. Setting it to true before
            // applying the value means later readings from the same sensor do not overwrite the
            // pressure until the lock is cleared elsewhere.
            if (TrackedTireInspection != null && SelectedSensorDataId == obj.sensorData.SensorId && TrackedTireInspection.PressureLock != true)
            {
                TrackedTireInspection.PressureLock = true;

                SetPressureFromTireMatricsDongle(obj.sensorData.Pressure);
            }
        }

        /// <summary>
        /// Loads all tracked tire inspections for the individual vehicle being inspected and
        /// returns the one for the given tire, or null when that tire is not on it.
        /// </summary>
        private async Task<TrackedTireInspection> InspectionOnCurrentVehicleForTire(int tireId) => (await _inspectionService.GetTrackedTireInspectionsByIndividualVehicleIdAsync(_individualVehicleId)).FirstOrDefault(x => x.TrackedTireId == tireId);

        /// <summary>
        /// Used when the scanned tire is already on this vehicle at another position. On Ok it goes
        /// through DemountAndReplaceWithUnknownTire with the selected vehicle.
        /// </summary>
        private async Task PromptToMoveScannedTireOnCurrentVehicleToCurrentPosition(TrackedTireInspection tireInspection, TrackedTire scannedTrackedTire)
        {
            var buttons = new Dictionary<DialogResponse, string>
                {
                    { DialogResponse.Ok, ResourceLoader.GetString(ResourceIdentifiers.MoveToCurrentPosition) },
                    { DialogResponse.Cancel, ResourceLoader.GetString(ResourceIdentifiers.Cancel) }
                };
            // If no layout position matches the inspection's code, the localized description is
            // null and the message shows only the label text.
            var scannedTirePosition = VehicleLayoutMountingPositions.FirstOrDefault(v => v.MountingPositionCode == tireInspection.MountingPositionCode);
            var scannedTireLocalizedPosition = GetLocalizedMountingPositionDescription(scannedTirePosition);

            // Note: Fixing odd issue where notifier appears over the top of the dialog preventing dialog from shown - pausing helps
            if (ApplicationHelper.SelectedPlatform == ApplicationHelper.ApplicationPlatform.Android)
            {
                // Task.Delay takes milliseconds, so this pauses for MAXIMUM_NOTE_LENGTH
                // milliseconds, and only on Android.
                await Task.Delay(MAXIMUM_NOTE_LENGTH);
            }

            var dialogResult = await dialogManager.ShowMessageAsync(
                ResourceLoader.GetString(ResourceIdentifiers.MovingTirePositionWillSetPreviousToUnknown),
                $"{ResourceLoader.GetString(ResourceIdentifiers.AtPosition)} {scannedTireLocalizedPosition}",
                DialogButton.OkCancel,
                buttons);

            if (dialogResult.Response == DialogResponse.Ok)
            {
                // PendingDecision is the status given to what is demounted. On Ok the scanned tire
                // becomes the current position's tire.
                await DemountAndReplaceWithUnknownTire(SelectedVehicle, scannedTrackedTire, TrackedTireStatus.PendingDecision);
            }
        }

        /// <summary>
        /// Used when the scanned tire is registered on another vehicle. The dialog shows that
        /// vehicle's number, or just the label when the vehicle is null. On Ok the tire is moved
        /// from that vehicle.
        /// </summary>
        private async Task PromptToMoveScannedTireOnOtherVehicleToCurrentPosition(TrackedTire scannedTrackedTire, Vehicle scannedVehicle)
        {
            var buttons = new Dictionary<DialogResponse, string>
                {
                    { DialogResponse.Ok, ResourceLoader.GetString(ResourceIdentifiers.MoveToCurrentVehicle) },
                    { DialogResponse.Cancel, ResourceLoader.GetString(ResourceIdentifiers.Cancel) }
                };

            // Note: Fixing odd issue where notifier appears over the top of the dialog preventing dialog from shown - pausing helps
            if (ApplicationHelper.SelectedPlatform == ApplicationHelper.ApplicationPlatform.Android)
            {
                await Task.Delay(MAXIMUM_NOTE_LENGTH);
            }

            var dialogResult = await dialogManager.ShowMessageAsync(
                ResourceLoader.GetString(ResourceIdentifiers.MovingTireVehicleWillSetPreviousToUnknown),
                $"{ResourceLoader.GetString(ResourceIdentifiers.OnVehicle)} {scannedVehicle?.Number}",
                DialogButton.OkCancel,
                buttons);

            if (dialogResult.Response == DialogResponse.Ok)
            {
                await DemountAndReplaceWithUnknownTire(scannedVehicle, scannedTrackedTire, TrackedTireStatus.PendingDecision);
            }
        }

        /// <summary>
        /// Returns the US description when the user's preference byte equals
        /// MountingPositionDesc.US and the standard description otherwise. A null position yields
        /// null.
        /// </summary>
        private string GetLocalizedMountingPositionDescription(VehicleLayoutMountingPosition position)
        {
            switch (_preferredMountingPositionDesc)
            {
                case (byte)MountingPositionDesc.US:
                    return position?.USDescription;
                default:
                    return position?.Description;
            }
        }

        /// <summary>
        /// Opens the condition picker for the current position, then maps the result back onto
        /// Damages and keeps InaccessibleValve in step with the misaligned hand holds condition.
        /// </summary>
        private async Task DoShowConditions()
        {
            // find current selection
            var currentPosition = VehicleLayoutMountingPositions.FirstOrDefault(position => position.MountingPositionCode == CurrentPositionCode);
            var localizedMountPositionDescription = GetLocalizedMountingPositionDescription(currentPosition);

            // pass current selections to damage selection
            var args = DamageSelectionArgs.Create(DamageGroups, SelectedDamage, $"{ResourceLoader.GetString(ResourceIdentifiers.Conditions)} {localizedMountPositionDescription}");

            var selectedDamage = await navigationService.Navigate<DamageSelectionViewModel, DamageSelectionArgs, SelectableDamage>(args);

            // The returned selection is matched by id against Damages, so the view model holds an
            // element of its own list rather than the object returned from the page.
            var damage = Damages.FirstOrDefault(d => d.Id == selectedDamage?.Id);
            if (damage != null)
            {
                // saves the inaccessible valve selection so it persists navigating back and forth from condition pivot to position pivot
                if (SelectedDamage?.IsMisalignedHandHolds() == true && !damage.IsMisalignedHandHolds())
                {
                    // Moving away from misaligned hand holds clears the flag, choosing it sets the
                    // flag, and any other change leaves it as it was.
                    InaccessibleValve = false;
                }
                else if (damage.IsMisalignedHandHolds())
                {
                    InaccessibleValve = true;
                }
            }

            // The assignment runs whether or not a damage was found, so the selection always comes
            // from a fresh lookup by id.
            SelectedDamage = Damages.FirstOrDefault(x => x.Id == damage?.Id);
        }

        /// <summary>
        /// Handles a tire QR scan. It does nothing unless an inspection is open and the scan
        /// succeeded. The scanned number is looked up as a tracked tire, which may be null. If the
        /// position already has a tire, the scan is checked against it. Otherwise the tire is
        /// selected directly, offered for a move from elsewhere, or sent to registration.
        /// </summary>
        private async Task DoScanCommand()
        {
            var qrResult = await mediaService.ScanQRImage(Domain.Enums.QRScanRequestType.TireOnly);

            // Use returned code as Tire ID when there is a tread inspection
            if (TrackedTireInspection != null && qrResult.IsScanSuccessful)
            {
                var scannedTire = await _trackedTireService.GetTrackedTireByTireNumberAsync(qrResult.ScanResult);

                if (TireHasBeenSelectedOrTireAlreadyMounted())
                {
                    // there is already a tire selected or mounted to that position
                    TrackedTireInspection.IsScanValid = SelectedTire.TireNumber == qrResult.ScanResult;

                    // Scanned tire matches selected / mounted tire. Populate the appropriate info on the current tread.
                    if (TrackedTireInspection.IsScanValid)
                    {
                        // On a match, RTD1 is pre-filled with the depth recorded at the tire's
                        // previous inspection.
                        FitmentRTD1 = TrackedTireInspection.PrevLastInspectionRtd1;
                    }
                    else
                    {
                        // The scanned tire did not match the selected/ mounted tire. Prompt the user if they'd like to proceed.
                        var buttons = new Dictionary<DialogResponse, string>{{ DialogResponse.Ok, ResourceLoader.GetString(ResourceIdentifiers.ReplaceMounted) }, { DialogResponse.Cancel, ResourceLoader.GetString(ResourceIdentifiers.Cancel) }};

                        // Declining the dialog leaves the mounted tire and inspection unchanged
                        // apart from IsScanValid being false.
                        if (DialogResponse.Ok == (await dialogManager.ShowMessageAsync(
                                                ResourceLoader.GetString(ResourceIdentifiers.SetMountedTireToPendingReplaceWithScannedTire),
                                                ResourceLoader.GetString(ResourceIdentifiers.TireDoesNotMatch),
                                                DialogButton.OkCancel,
                                                buttons)).Response)
                        {
                            // The mounted tire goes to PendingDecision before the scanned one is selected.
                            // A tire number not found in the system leads to registration.
                            await DoDemountAndMoveToStatus(TrackedTireStatus.PendingDecision);

                            if (scannedTire != null)
                            {
                                await SelectTireValueByTireId(scannedTire.Id);
                            }
                            else
                            {
                                await NavigateToRegisterNewTireFromSelectionView(qrResult.ScanResult);
                            }
                        }
                    }
                }
                else
                {
                    // there isn't a selected tire or mounted tire
                    var allowedMountStatuses = Constants.MountableTireStatuses
                                                    .Where(ts => ts != (byte) TrackedTireStatus.NotOnVehicle).ToList();

                    // if tire is already available, or is currently on the
                    // vehicle being inspected (it may be deeper in he layout ), 
                    if (scannedTire != null && allowedMountStatuses.Contains(scannedTire.Status))
                    {
                        // This branch selects synchronously, unlike the awaited
                        // SelectTireValueByTireId used in the mismatch path.
                        SelectTireValueByTire(scannedTire);
                    }
                    else
                    {
                        // Any failure while looking up or moving the tire is reported to analytics
                        // and swallowed, so the property notifications below still run.
                        try
                        {
                            // if tire is already registered to current vehicle, but is set to an unavailable status
                            var currentVehicleInspection = scannedTire != null
                                ? await InspectionOnCurrentVehicleForTire(scannedTire.Id)
                                : null;

                            // Checking the current vehicle first means a tire found here gets the
                            // move-position prompt rather than the move-vehicle prompt.
                            if (currentVehicleInspection != null)
                            {
                                await PromptToMoveScannedTireOnCurrentVehicleToCurrentPosition(currentVehicleInspection, scannedTire);
                            }
                            else if (scannedTire != null)
                            {
                                var scannedVehicle = await _vehicleService.GetVehicleBasedOnTrackedTireNumber(scannedTire.Id);

                                // the tire is registered, prompt the user to move it to this vehicle
                                await PromptToMoveScannedTireOnOtherVehicleToCurrentPosition(scannedTire, scannedVehicle);
                            }
                            else
                            {
                                // tire isn't registered anywhere in the system
                                await NavigateToRegisterNewTireFromSelectionView(qrResult.ScanResult);
                            }
                        }
                        catch (Exception ex)
                        {
                            analyticsService.TrackError(ex);
                        }
                    }
                }

                // Raised after every branch of a successful scan so the bound RTD, navigation,
                // inspection and tire name fields refresh whatever path was taken.
                await RaisePropertyChanged(nameof(FitmentRTD1));
                await RaisePropertyChanged(nameof(IsNavigationAllowed));
                await RaisePropertyChanged(nameof(TrackedTireInspection));
                await RaisePropertyChanged(nameof(TrackedTireFullName));
            }
        }

        private async Task DoClearTireIdCommand()
        {
            await PresentRemoveOrMoveToPendingDialog();
        }

        /// <summary>
        /// The service demounts the tire from its vehicle with the given status and puts an unknown
        /// tire in its place. Only after that is the tire selected for the current position, and
        /// the fitment depths and TPMS pressure are cleared so no readings from the previous tire
        /// remain.
        /// </summary>
        private async Task DemountAndReplaceWithUnknownTire(Vehicle trackedTireVehicle, TrackedTire trackedTire, TrackedTireStatus trackedTireStatus)
        {
            await tireMoveService.DemountTireAndReplaceWithUnknownTire(_fleetId, trackedTireVehicle, trackedTireStatus, trackedTire);
            await SetSelectedTire(trackedTire);
            FitmentRTD1 = default(double?);
            FitmentRTD2 = default(double?);
            ResetPressureFromTPMS();
        }

        /// <summary>
        /// The position id is captured before saving and refreshing because those steps reload the
        /// page. It is converted back to a code so the same position can be selected again
        /// afterwards.
        /// </summary>
        private async Task DoDemountAndMoveToStatus(TrackedTireStatus trackedTireStatus)
        {
            await UpdateTireStatus(trackedTireStatus);
            var currentPositionId = CurrentPosition;

            // Allow our current tread to be saved down before reloading the page and clearing its contents.
            if (TrackedTireInspection.MountGUID != null)
            {
                // The save only happens when the tread has a MountGUID; otherwise the page is
                // refreshed without saving.
                await _inspectionService.SaveTrackedTiresInspectionAsync(SelectedOdometerReading, TrackedTireInspection);
            }

            await RefreshVehicleGraphicColors();
            await SelectMountingPosition(GetMountingPositionCodeById(currentPositionId));
        }

        /// <summary>
        /// An unknown tire gets its own demount flow. A known tire cannot be toggled until RTD1 is
        /// recorded, and only a dismiss dialog is shown. Validation runs after every branch,
        /// including the blocked one.
        /// </summary>
        private async Task DoDemountToggleCommand()
        {
            if (IsCurrentTireUnknown)
            {
                await ToggleDemountForUnknownTire();
            }
            else if (FitmentRTD1 == null)
            {  
                var buttons = new Dictionary<DialogResponse, string>{ { DialogResponse.Ok, ResourceLoader.GetString(ResourceIdentifiers.Dismiss) }} ;

                await dialogManager.ShowMessageAsync(
                        ResourceLoader.GetString(ResourceIdentifiers.RecordRTDOne),
                        ResourceLoader.GetString(ResourceIdentifiers.DepthOneRequired),
                        DialogButton.Ok,
                        buttons);
            }
            else
            {
                // Called without await, unlike the unknown tire path.
                ToggleDemountForKnownTire();
            }

            this.ValidateAllProperties(); // Triggers the validation check (on the toggle button state)
        }

        /// <summary>
        /// If the tire is already marked for demount, the mark is undone and the status set to
        /// NotOnVehicle. Otherwise the user must choose between discarding the tire and giving it a
        /// unique id.
        /// </summary>
        private async Task ToggleDemountForUnknownTire()
        {
            if (IsDemount)
            {
                SelectedTireStatus = TrackedTireStatus.NotOnVehicle;
                IsDemount = false;
            }
            else
            {
                await PresentUnknownTireConversionDialog();
            }
        }

        private async Task PresentUnknownTireConversionDialog()
        {
            var buttons = new Dictionary<DialogResponse, string>{{ DialogResponse.Discard, ResourceLoader.GetString(ResourceIdentifiers.DiscardTire) }, { DialogResponse.CreateUniqueId, ResourceLoader.GetString(ResourceIdentifiers.SetUniqueId) }, { DialogResponse.Cancel, ResourceLoader.GetString(ResourceIdentifiers.Cancel) }};
            // No title or message text is passed; the dialog shows only the three buttons.
            var result = await dialogManager.ShowMessageAsync(null, null, DialogButton.CreateUniqueIdDiscardCancel, buttons);

            if (result.Response == DialogResponse.CreateUniqueId)
            {
                var args = new ConvertToKnownTireArgs(_fleetId, SelectedTire);
                // If the conversion page returns null, the selected tire is left unchanged.
                var tire = await navigationService.Navigate<ConvertToKnownTireViewModel, ConvertToKnownTireArgs, TrackedTire>(args);

                if (tire != null)
                {
                    await SetSelectedTire(tire);
                }
            }
            else if (result.Response == DialogResponse.Discard)
            {
                // Discard marks the tire for demount with status Demounted. Cancel leaves both
                // values unchanged.
                IsDemount = true;
                SelectedTireStatus = TrackedTireStatus.Demounted;
            }
        }

    }
}
