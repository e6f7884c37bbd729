/*
 * Loads, shows and saves one mounting position's tire inspection within the tracker inspection
 * view model, and keeps the related condition objects in step with the entered values. A position
 * with no tire gets a blank inspection record. A position with a tire is fetched from the
 * inspection service and then shown in one of two ways: the last readings appear as watermarks
 * over empty inputs (when all wheel positions are being inspected outside edit mode), or they fill
 * the inputs directly. Saving runs validation, then the tire stock update, then either a full
 * inspection save or an update; the Boolean returned is true when the save stopped or failed.
 * Helpers find the neighbouring positions from the user's read and tyre direction, build layout
 * button backgrounds, and refresh the pressure, tread depth and valve cap conditions.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Belvabex.Common.App.Core.ViewModels;
using Belvabex.ToolboxTouch.App.Core.ViewModels.NavigationArgs.Tracker;
using Belvabex.ToolboxTouch.Domain.Model;
using Belvabex.ToolboxTouch.Domain.Enums;
using System.Linq;
using Belvabex.ToolboxTouch.Domain.Helpers;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.Common.App.Core.Utilities;
using System.Text;
using Belvabex.ToolboxTouch.App.Core.Utilities;
using Belvabex.ToolboxTouch.Domain.Validation;
using Belvabex.ToolboxTouch.Domain.Model.Interfaces;
using Belvabex.Common.App.Core.ModelExtensionMethods;
using Belvabex.ToolboxTouch.App.Core.Models.Conditions;
using Belvabex.Common.App.Core.ViewModels.Interfaces;
using Belvabex.ToolboxTouch.App.Core.ViewModels.Interfaces;
using MvvmCross.ViewModels;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels
{
    public partial class TrackerInspectionViewModel : BaseViewModel, IMvxViewModel<TrackerInspectionNavigationArgs>, IMismatchInspection, IVehicleLayoutChooserViewModel, IHasValveCap
    {
        /// <summary>
        /// Resets the view for a position with no tire. The new record is assigned first because
        /// the later PressureLock and MountingPositionCode writes go into it. The fitment cap and
        /// external valve flags start as true.
        /// </summary>
        private void LoadEmptyMountingPosition()
        {
            TrackedTireInspection = new TrackedTireInspection
            {
                IndividualVehicleId = _individualVehicleId,
                FitmentIsCapPresent = true,
                FitmentIsExtValve = true
            };

            Watermark_Pressure = null;
            Watermark_RTD1 = null;
            Watermark_RTD2 = null;
            SelectedSensorDataId = null;
            SelectedTire = new TrackedTire();
            SelectedDamage = null;
            TrackedTireFullName = string.Empty;
            FitmentRTD1 = null;
            FitmentRTD2 = null;
            FitmentPressure = null;
            TrackedTireInspection.PressureLock = false;
            InaccessibleValve = false;
            IsDemountVisible = false;
            // The new record carries only the vehicle id, so the position code is looked up from
            // CurrentPosition.
            TrackedTireInspection.MountingPositionCode = GetMountingPositionCodeById(CurrentPosition);
        }

        /// <summary>
        /// Fetches the stored inspection for CurrentPositionCode and fills the view from it. The
        /// damage list is reloaded before the damage lookup, and photos are loaded once the record
        /// is in place.
        /// </summary>
        private async Task LoadMountingPositionWithTire()
        {
            TrackedTireInspection = await _inspectionService.GetTrackedTireInspectionByMountingPositionAsync(_individualVehicleId, CurrentPositionCode);
            // The last readings are copied into the Prev fields straight after loading, because
            // LoadMountedTire reads those fields for its watermarks.
            TrackedTireInspection.PrevLastInspectionRtd1 = TrackedTireInspection.LastInspectionRtd1;
            TrackedTireInspection.PrevLastInspectionRtd2 = TrackedTireInspection.LastInspectionRtd2;
            TrackedTireInspection.PrevlastInspectionPressure = TrackedTireInspection.LastInspectionPressure;


            // The edit option is offered only while all wheel positions are being inspected.
            IsShowEdit = IsInspectingAllWheelPositions;
            await ReloadDamagesIfRequired();

            if (IsInspectingAllWheelPositions)
            {
                LoadExistingMountedTire();
            }
            else
            {
                LoadSingleMountingPositionOnly();
            }

            // GetDamageId is matched against the freshly reloaded Damages list; if nothing
            // matches, SelectedDamage becomes null.
            SelectedDamage = Damages.FirstOrDefault(x => x.Id == GetDamageId());

            await PopulateTrackedTireInspectionPhotos();

            if (TrackedTireInspection.TrackedTire != null)
            {
                SelectedTire = TrackedTireInspection.TrackedTire;
                TrackedTireFullName = SelectedTire.DisplayTireNumber;
            }

            // Demount is shown for a spare tire, or when all wheel positions are being inspected.
            IsDemountVisible = IsSpareTire || IsInspectingAllWheelPositions; 
        }

        /// <summary>
        /// Validation is turned off while the two loaders set many properties in a row, then turned
        /// back on.
        /// </summary>
        private void LoadExistingMountedTire()
        {
            TrackedTireInspection.Errors.IsValidationEnabled = false;
            LoadMountedTire();
            PopulateInaccessibleValveForMountedTire();
            TrackedTireInspection.Errors.IsValidationEnabled = true;
        }

        private void PopulateInaccessibleValveForMountedTire()
        {
            // Two nulls compare equal here, so a missing selected reading together with a missing
            // last-inspection reading id still counts as the latest reading.
            bool latestOdometerReading = SelectedOdometerReading?.Id == TrackedTireInspection?.LastInspectionOdometerReadingId;

            if (!latestOdometerReading)
            {
                InaccessibleValve = false;
                return;
            }

            // Only when the selected odometer reading is the one the last inspection used is the
            // stored flag restored. The last-inspection value wins, and the fitment value fills in
            // when it is null.
            InaccessibleValve = TrackedTireInspection.LastInspectionInaccessibleValve ?? TrackedTireInspection.FitmentInaccessibleValve;
        }

        /// <summary>
        /// In edit mode the last values go straight into the inputs. Otherwise they become
        /// watermarks and the inputs are cleared so that a new reading is entered. Both paths then
        /// clear demount and sensor, set the status to OnVehicle and unlock pressure.
        /// </summary>
        private void LoadMountedTire()
        {
            if (IsEditMode)
            {
                LoadSingleMountingPositionOnly();
            }
            else
            {
                // Example: LastInspectionRtd1 null and FitmentRtd1 12 gives a watermark of 12. A
                // LastInspectionRtd1 of 10 gives PrevLastInspectionRtd1, which was set to 10
                // during loading.
                Watermark_RTD1 = TrackedTireInspection.LastInspectionRtd1 == null ? TrackedTireInspection.FitmentRtd1 : TrackedTireInspection.PrevLastInspectionRtd1;
                // RTD2 falls back to fitment only when both last RTD values are null. If the last
                // inspection recorded RTD1 alone, the watermark is the null PrevLastInspectionRtd2
                // instead.
                Watermark_RTD2 = (TrackedTireInspection.LastInspectionRtd1 == null && TrackedTireInspection.LastInspectionRtd2 == null) ? TrackedTireInspection.FitmentRtd2 : TrackedTireInspection.PrevLastInspectionRtd2;
                Watermark_Pressure = TrackedTireInspection.LastInspectionPressure == null ? TrackedTireInspection.FitmentPressure : TrackedTireInspection.PrevlastInspectionPressure;

                FitmentRTD1 = null;
                FitmentRTD2 = null;
                FitmentPressure = null;
                // Null leaves the replace and cap questions unanswered for the new reading.
                IsReplace = null;
                IsCapPresent = null;
            }


            IsDemount = false;
            SelectedTireStatus = TrackedTireStatus.OnVehicle;
            SelectedSensorDataId = null;
            // This runs after the edit-mode branch, so it clears the PressureLock that
            // LoadSingleMountingPositionOnly sets whenever a pressure exists.
            TrackedTireInspection.PressureLock = false;
        }

        /// <summary>
        /// Puts the last readings, or the fitment values where none exist, straight into the
        /// inputs, and clears the watermarks and the sensor selection.
        /// </summary>
        private void LoadSingleMountingPositionOnly()
        {
            Watermark_Pressure = null;
            Watermark_RTD1 = null;
            Watermark_RTD2 = null;
            SelectedSensorDataId = null;

            InaccessibleValve = TrackedTireInspection.LastInspectionInaccessibleValve ?? TrackedTireInspection.FitmentInaccessibleValve;
            // Example: last pressure null and fitment pressure 100 gives 100 and locks pressure.
            // When both are null the field stays empty and the lock is left as it was.
            FitmentPressure = TrackedTireInspection.LastInspectionPressure == null ? TrackedTireInspection.FitmentPressure : TrackedTireInspection.LastInspectionPressure; 
            if (FitmentPressure != null)
            {
                TrackedTireInspection.PressureLock = true;
            }

            // Uses the same both-null rule for RTD2 as the watermark path, so RTD2 falls back to
            // fitment only when neither last RTD exists.
            FitmentRTD2 = TrackedTireInspection.LastInspectionRtd1 == null && TrackedTireInspection.LastInspectionRtd2 == null ? TrackedTireInspection.FitmentRtd2 : TrackedTireInspection.LastInspectionRtd2;
            FitmentRTD1 = TrackedTireInspection.LastInspectionRtd1 == null ? TrackedTireInspection.FitmentRtd1 : TrackedTireInspection.LastInspectionRtd1;
        }

        private async Task PopulateTrackedTireInspectionPhotos()
        {
            // Photos are fetched by the record's MountGUID, so this call needs the inspection
            // record to be loaded first.
            TrackedTireInspection.TrackedTireInspectionPhotos = await _inspectionService.GetCurrentTrackedTireInspectionPhotos(TrackedTireInspection.MountGUID);
        }

        /// <summary>
        /// Copies the TPMS reading into the pressure input. The tirematics flag is true only when a
        /// TPMS value exists, so a null reading clears both.
        /// </summary>
        private void ResetPressureFromTPMS()
        {
            FitmentPressure = TPMSPressure;
            IsPressureFromTirematics = TPMSPressure != null;
        }

        /// <summary>
        /// Mounts the tire at the selected odometer reading. It returns true when the service
        /// reports an error, after showing a dialog, and false on success.
        /// </summary>
        private async Task<bool> SaveMountTrackedTire()
        {
            IsLoading = true;
            LoadingText = "Saving";
            var result = await _inspectionService.MountTireAsync(SelectedOdometerReading, TrackedTireInspection);

            if (result.HasError)
            {
                string message;
                // The message text depends on the error code. Code 1902 names the position, 1402
                // fetches the tire so its number can be shown, and any other code reuses the
                // duplicate-position text.
                if (result.ErrorCode == 1902)
                {
                    message = $"MP {CurrentPosition} {ResourceLoader.GetString("MountingPositionDuplicate")}\n";
                }
                else if (result.ErrorCode == 1402)
                {
                    var trackedTire = await _trackedTireService.GetTrackedTireByIdAsync(TrackedTireInspection.TrackedTireId);
                    message = $"\n Tire Number {trackedTire.TireNumber} {ResourceLoader.GetString("TrackedTireStatusOnVehicle")}\n";
                }
                else
                {
                    message = ResourceLoader.GetString("MountingPositionDuplicate");
                }

                await dialogManager.ShowMessageAsync(ResourceLoader.GetString("SaveError"), message);
            }

            // Loading is cleared on both the success and the error path once the service call has
            // returned.
            IsLoading = false;

            return result.HasError;
        }

        /// <summary>
        /// Finds the current position in the layout and takes one of four next-position codes from
        /// the user's ReadDirection and TyreDirection. Any other direction value leaves the code
        /// empty. Exceptions are logged, for example when the code is not in the layout and
        /// currentMP is null.
        /// </summary>
        private void BindNextPostion(string mountingPositionCode)
        {
            if (!string.IsNullOrEmpty(mountingPositionCode))
            {
                string nextMounitngCode = string.Empty;

                try
                {
                    var user = _accountService.CurrentUser;

                    var currentMP = VehicleLayoutMountingPositions.FirstOrDefault(x => x.MountingPositionCode == mountingPositionCode);

                    //Read in 0: Anti-clockwise, 1: Clockwise
                    if ((ReadDirection)user.ReadDirection == ReadDirection.Clockwise)
                    {
                        if (user.TyreDirection == 0)
                        {
                            nextMounitngCode = currentMP.NextMountingPositionCodeClockwiseInner;
                        }
                        else if (user.TyreDirection == 1)
                        {
                            nextMounitngCode = currentMP.NextMountingPositionCodeClockwiseOuter;
                        }
                    }
                    else if ((ReadDirection)user.ReadDirection == ReadDirection.Anticlockwise)
                    {
                        if (user.TyreDirection == 0)
                        {
                            nextMounitngCode = currentMP.NextMountingPositionCodeAntiClockwiseInner;
                        }
                        else if (user.TyreDirection == 1)
                        {
                            nextMounitngCode = currentMP.NextMountingPositionCodeAntiClockwiseOuter;
                        }
                    }
                }
                catch (Exception ex)
                {
                    analyticsService.TrackError(ex);
                }

                // NextPosition is changed only when a code was found, so otherwise the earlier
                // value stays.
                if (!string.IsNullOrEmpty(nextMounitngCode))
                {
                    NextPosition = GetMountingPositionDescriptionByCode(nextMounitngCode); 
                }
            }
        }

        /// <summary>
        /// Mirrors BindNextPostion with the Prev codes. It has no try block, so exceptions reach
        /// the caller.
        /// </summary>
        private void BindPreviousPosition(string mountingPositionCode)
        {
            if (!string.IsNullOrEmpty(mountingPositionCode))
            {
                string previousMountingPosition = string.Empty;

                var user = _accountService.CurrentUser;

                var currentMP = VehicleLayoutMountingPositions.FirstOrDefault(x => x.MountingPositionCode == mountingPositionCode);

                //Read 0: Anti-clockwise, 1: Clockwise
                if ((ReadDirection)user.ReadDirection == ReadDirection.Clockwise)
                {
                    if (user.TyreDirection == 0)
                    {
                        previousMountingPosition = currentMP.PrevMountingPositionCodeClockwiseInner;
                    }
                    else if (user.TyreDirection == 1)
                    {
                        previousMountingPosition = currentMP.PrevMountingPositionCodeClockwiseOuter;
                    }
                }
                else if((ReadDirection)user.ReadDirection == ReadDirection.Anticlockwise)
                {
                    if (user.TyreDirection == 0)
                    {
                        previousMountingPosition = currentMP.PrevMountingPositionCodeAntiClockwiseInner;
                    }
                    else if (user.TyreDirection == 1)
                    {
                        previousMountingPosition = currentMP.PrevMountingPositionCodeAntiClockwiseOuter;
                    }
                }

                // PreviousPosition keeps its earlier value when no code was found.
                if (!string.IsNullOrEmpty(previousMountingPosition))
                {
                    PreviousPosition = GetMountingPositionDescriptionByCode(previousMountingPosition); 
                }
            }
        }

        /// <summary>
        /// Returns true when the save must stop, either through validation errors, the RTD1 check
        /// or a failed save, and false on success. The order is validate, stamp the odometer
        /// reading, check RTD1, save the tire, then save the inspection.
        /// </summary>
        private async Task<bool> SaveInspection()
        {
            LoadingText = "Saving";
            this.ValidateAllProperties();
            if (HasErrors)
            {
                return true;
            }

            if (TrackedTireInspection != null && !IsFitmentInspection)
            {
                // Non-fitment inspections are stamped with the selected odometer reading's id and
                // date, and NotesDateTime is refreshed after the date changes.
                TrackedTireInspection.LastInspectionOdometerReadingId = SelectedOdometerReading.Id;
                TrackedTireInspection.LastInspectionDate = SelectedOdometerReading.DateTime;
                RaisePropertyChanged(nameof(NotesDateTime));
            }

            // Example: last RTD1 11 against fitment 10 blocks the save. If either value is null
            // the lifted comparison is false, so the check passes.
            if (TrackedTireInspection.LastInspectionRtd1 > TrackedTireInspection.FitmentRtd1)
            {
                IsLoading = false;
                await dialogManager.ShowMessageAsync($"{ResourceLoader.GetString("LastestInspectionRTD1")}:{ResourceLoader.GetString("MustBeLessThanOrEqualToFitmentRTD1")}", TrackedTireInspection.TireNumber);
                return true;
            }

            // The tire is saved before the inspection, so a failed inspection save still leaves
            // the tire's stock values saved.
            UpdateTrackedTireForSave();
            await _trackedTireService.SaveTrackedTireAsync(TrackedTireInspection.TrackedTire);

            bool result;
            // Full inspection saves are used for all-positions and spare inspections, and an
            // update otherwise. A null result counts as a failure.
            if (IsInspectingAllWheelPositions || IsSpareTire)
            {
                var saveResult = await _inspectionService.SaveTrackedTiresInspectionAsync(SelectedOdometerReading, TrackedTireInspection, false);
                result = saveResult != null && !saveResult.HasError;
            }
            else
            {
                var saveResult = await _inspectionService.UpdateInspectionAsync(TrackedTireInspection);
                result = saveResult != null && !saveResult.HasError;
            }

            if (!result)
            {
                IsLoading = false;
                await dialogManager.ShowMessageAsync(ResourceLoader.GetString("SaveError"), TrackedTireInspection.TireNumber);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Copies the entered RTD values, the odometer date and the selected damage id onto the
        /// tire's stock fields. Nothing is copied when the record has no tire.
        /// </summary>
        private void UpdateTrackedTireForSave()
        {
            if (TrackedTireInspection.TrackedTire != null)
            {
                TrackedTireInspection.TrackedTire.StockRtd1 = FitmentRTD1;
                TrackedTireInspection.TrackedTire.StockRtd2 = FitmentRTD2;
                TrackedTireInspection.TrackedTire.StockDateTime = SelectedOdometerReading.DateTime;
                TrackedTireInspection.TrackedTire.DamageId = SelectedDamage?.Id;
            }
        }

        /// <summary>
        /// Each call builds a new manager from the current lists, so the colours reflect any later
        /// changes to standards, layout or damages.
        /// </summary>
        private TrackedTireInspectionColorManager GetColorManagerInstance() =>
            new TrackedTireInspectionColorManager(Standards, VehicleDefaults, VehicleLayoutAxles, VehicleLayoutMountingPositions, Damages);

        /// <summary>
        /// Refetches every inspection for the vehicle and repaints the layout buttons. Failures are
        /// logged and not shown to the user.
        /// </summary>
        private async Task RefreshVehicleGraphicColors()
        {
            try
            {
                var existingInspections = await _inspectionService.GetTrackedTireInspectionsByIndividualVehicleIdAsync(_individualVehicleId);

                VehicleLayoutViewModel.UpdateButtonsBackground(GetBackgroundPairForMountingPosition(existingInspections));
            }
            catch (Exception ex)
            {
                analyticsService.TrackError(ex);
            }
        }

        /// <summary>
        /// Example: with pairs (A,x) and (B,y), selecting B replaces B's value with the fixed
        /// value; selecting C appends C with it.
        /// </summary>
        private List<KeyValuePair<string, string>> GetMountingPositionCodesWithSelection
        (List<TrackedTireInspection> existingInspections, string selectedMountingPosition)
        {
            var mountingPositionCodes = GetBackgroundPairForMountingPosition(existingInspections);
            var selectIndex = mountingPositionCodes.FindIndex((KeyValuePair<string, string> kvp) => kvp.Key == selectedMountingPosition);
            if (selectIndex >= 0)
            {
                mountingPositionCodes[selectIndex] = new KeyValuePair<string, string>(selectedMountingPosition, "#64A3D3");
            }
            else
            {
                mountingPositionCodes.Add(new KeyValuePair<string, string>(selectedMountingPosition, "#64A3D3"));
            }
            return mountingPositionCodes;
        }

        protected List<KeyValuePair<string, string>> GetBackgroundPairForMountingPosition(List<TrackedTireInspection> existingInspections) =>
             GetColorManagerInstance().GetMountingPositionColors(existingInspections, null, null);

        /// <summary>
        /// The axle number is matched in its string form, so 2 matches AxleCode "2". The result is
        /// null when no standard has that code.
        /// </summary>
        private IVehicleStandard StandardFor(int axleNumber) =>
            Standards.FirstOrDefault(s => s.AxleCode == axleNumber.ToString());

        /// <summary>
        /// Only off steer axles: finds the position whose CodeDual equals this position's code,
        /// then that partner's inspection. The result is null on a steer axle, or when no partner
        /// or partner inspection exists.
        /// </summary>
        private TrackedTireInspection DualInspectionFor(VehicleLayoutMountingPosition position, List<TrackedTireInspection> inspections)
        {
            if (!AxleForMountingPosition(position).IsSteerAxle())
            {
                VehicleLayoutMountingPosition dualMountingPosition = VehicleLayoutMountingPositions.FirstOrDefault(mp => mp.CodeDual == position.MountingPositionCode);
                return inspections.FirstOrDefault(i => i.MountingPositionCode == dualMountingPosition?.MountingPositionCode);
            }
            return null;
        }

        private VehicleLayoutMountingPosition MountingPositionFor(string mountingPositionCode) =>
            VehicleLayoutMountingPositions.FirstOrDefault(mp => mp.MountingPositionCode == mountingPositionCode);

        private VehicleLayoutAxle AxleForMountingPosition(VehicleLayoutMountingPosition mountingPosition) =>
            VehicleLayoutAxles.FirstOrDefault(x => x.AxleNumber == mountingPosition.AxleNumber);

        /// <summary>
        /// Returns the US description when the preference is US, and the default description
        /// otherwise. Either is null when the code is not in the layout.
        /// </summary>
        private string GetMountingPositionDescriptionByCode(string mountingPositionCode)
        {
            var mountingPosition = VehicleLayoutMountingPositions.FirstOrDefault(x => x.MountingPositionCode == mountingPositionCode);

           if (_preferredMountingPositionDesc != null && _preferredMountingPositionDesc == (byte)MountingPositionDesc.US)
            {
               return mountingPosition?.USDescription;
            }

            return mountingPosition?.Description;
        }

        /// <summary>
        /// Spare tires are skipped. Both RTD conditions come from the same axle standard, and the
        /// dual partner's values are written into both.
        /// </summary>
        private void UpdateTreadDepthConditionsForMountingPosition(string mountingPosition, List<TrackedTireInspection> existingInspections)
        {
            if (!IsSpareTire)
            {
                TreadDepthConditionRtd1 = TreadDepthCondition.Get(StandardFor((int)MountingPositionFor(mountingPosition).AxleNumber));
                TreadDepthConditionRtd2 = TreadDepthCondition.Get(StandardFor((int)MountingPositionFor(mountingPosition).AxleNumber));

                var dualInspection = DualInspectionFor(MountingPositionFor(mountingPosition), existingInspections);
                // Assume the RTD values are the same across dual wheels
                if (dualInspection != null)
                {
                    // For each dual partner value, the last inspection reading wins, with the
                    // fitment reading used when it is null.
                    var rtd1 = dualInspection.LastInspectionRtd1  ?? dualInspection.FitmentRtd1;
                    var rtd2 = dualInspection.LastInspectionRtd2  ?? dualInspection.FitmentRtd2;
                    TreadDepthConditionRtd1.DualDepths.DepthOne = rtd1;
                    TreadDepthConditionRtd1.DualDepths.DepthTwo = rtd2;
                    TreadDepthConditionRtd2.DualDepths.DepthOne = rtd1;
                    TreadDepthConditionRtd2.DualDepths.DepthTwo = rtd2;
                }
            }
        }

        private void UpdatePressureConditionForMountingPosition(string mountingPosition, List<TrackedTireInspection> existingInspections)
        {
            if (!IsSpareTire)
            {
                // The condition is built from the axle standard together with the vehicle
                // defaults.
                PressureCondition = PressureCondition.Get(StandardFor((int)MountingPositionFor(mountingPosition).AxleNumber), VehicleDefaults);

                var dualInspection = DualInspectionFor(MountingPositionFor(mountingPosition), existingInspections);
                // Assume the Pressure andRTD values are the same across dual wheels
                if (dualInspection != null)
                {
                    // The partner's last pressure is used, or its fitment pressure when the last
                    // one is null.
                    var pressure = dualInspection.LastInspectionPressure ?? dualInspection.FitmentPressure;
                    PressureCondition.UpdateDualValue(pressure);
                }
            }
        }

        /// <summary>
        /// RTD1 updates only DepthOne and RTD2 only DepthTwo. The notifications are raised even
        /// when the condition is null.
        /// </summary>
        private void UpdateRtd1Condition(double? newValue)
        {
            if (TreadDepthConditionRtd1 != null)
            {
                TreadDepthConditionRtd1.CurrentDepths.DepthOne = newValue;
            }

            RaisePropertyChanged(nameof(HasTreadDepthMismatch));
            RaisePropertyChanged(nameof(TreadDepthConditionRtd1));
            RaisePropertyChanged(nameof(ShouldShowRtdValidation));
        }

        private void UpdateRtd2Condition(double? newValue)
        {
            if (TreadDepthConditionRtd2 != null)
            {
                TreadDepthConditionRtd2.CurrentDepths.DepthTwo = newValue;
            }

            RaisePropertyChanged(nameof(HasTreadDepthMismatch));
            RaisePropertyChanged(nameof(TreadDepthConditionRtd2));
            RaisePropertyChanged(nameof(ShouldShowRtdValidation));
        }
        
        /// <summary>
        /// When there is no pressure condition, the mismatch flag falls back to false.
        /// </summary>
        private void UpdatePressureCondition(double? newValue)
        {
            PressureCondition?.UpdateCurrentValue(newValue);
            HasPressureMismatch = PressureCondition?.HasMismatch ?? false;
            RaisePropertyChanged(nameof(PressureCondition));
        }

        /// <summary>
        /// A new valve cap condition is built from this view model each time, so it reads the
        /// current state.
        /// </summary>
        private void UpdateValveCapConditionsForMountingPosition()
        {
            ValveCapCondition = new ValveCapCondition(this);
        }

        /// <summary>
        /// After a tire change, pushes the current pressure and RTD inputs into the existing
        /// conditions and rebuilds the valve cap condition. Conditions that are null are left as
        /// they are.
        /// </summary>
        private void RefreshConditionValuesForSelectedTire()
        {
            if (PressureCondition != null)
            {
                PressureCondition.UpdateCurrentValue(FitmentPressure);
                HasPressureMismatch = PressureCondition.HasMismatch; 
            }

            if (TreadDepthConditionRtd1 != null)
            {
                TreadDepthConditionRtd1.CurrentDepths.DepthOne = FitmentRTD1;
            }

            if (TreadDepthConditionRtd2 != null)
            {
                TreadDepthConditionRtd2.CurrentDepths.DepthTwo = FitmentRTD2;
            }

            UpdateValveCapConditionsForMountingPosition();

            RaisePropertyChanged(nameof(HasTreadDepthMismatch));
            RaisePropertyChanged(nameof(ShouldShowRtdValidation));

        }

        /// <summary>
        /// Maps each TrackedTireStatus value to its localized string through the value's resource
        /// code.
        /// </summary>
        private Dictionary<TrackedTireStatus, string> TrackedTireStatusResourceStrings() =>
            EnumHelper.GetEnumArrayList<TrackedTireStatus>().ToDictionary(x => x, x => ResourceLoader.GetString(x.GetResourceCode()));
    }
}
