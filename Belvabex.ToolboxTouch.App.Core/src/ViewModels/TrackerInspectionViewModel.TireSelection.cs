/*
 * Handles choosing which tracked tire sits at the current mounting position during a tracker
 * inspection, and keeps the inspection inputs in step with that choice.
 * PresentRegisterNewTireOrMountTireDialog loads the fleet's mountable tires, sorts them and opens
 * a single-selection view. HandleMountingSelectedTrackedTire then routes the result: to tire
 * registration, to an unknown tire, to a move prompt, or to SetSelectedTire, which fills tread
 * depth, pressure and condition values. Clearing or demounting moves tires to pending statuses.
 * UpdateDirtyChecks decides whether the position counts as edited, which drives validation and the
 * navigation and save commands.
 */
using Belvabex.Common.App.Core.Utilities;
using Belvabex.Common.App.Core.ViewModels;
using Belvabex.Common.App.Core.ViewModels.Interfaces;
using Belvabex.Common.App.Core.ViewModels.Selection;
using Belvabex.Common.App.Core.ViewModels.Selection.Models;
using Belvabex.ToolboxTouch.App.Core.ViewModels.Interfaces;
using Belvabex.ToolboxTouch.App.Core.ViewModels.NavigationArgs.Tracker;
using Belvabex.ToolboxTouch.App.Core.ViewModels.Selection.Models;
using Belvabex.ToolboxTouch.Domain.Attributes;
using Belvabex.ToolboxTouch.Domain.Data;
using Belvabex.ToolboxTouch.Domain.Enums;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Model;
using Belvabex.ToolboxTouch.Domain.Model.Interfaces;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels
{
    public partial class TrackerInspectionViewModel : BaseViewModel, IMvxViewModel<TrackerInspectionNavigationArgs>, IMismatchInspection, IVehicleLayoutChooserViewModel, IHasValveCap
    {
        #region Protected Methods

        /// <summary>
        /// IsLoading is turned off before navigating, so the loading state covers only the tire
        /// query and list building, not the time the selection view is open.
        /// </summary>
        private async Task PresentRegisterNewTireOrMountTireDialog()
        {
            IsLoading = true;
            var resourceKeys = TrackedTireStatusResourceStrings();
            // Status values not defined in TrackedTireStatus are replaced by the fixed value 9
            // before sorting and the text lookup. Tires are ordered by the status sort attribute,
            // then newest CreatedDateTime first, then by descending TireNumber when both earlier
            // keys tie.
            var selectableTires = (await _trackedTireService.GetKnownTrackedTiresByFleetId(_fleetId))
                                   .Where(x => Constants.MountableTireStatuses.Contains(x.Status))
                                   .Select(tt => new { TrackedTire = tt, StatusEnum = (TrackedTireStatus)(Enum.IsDefined(typeof(TrackedTireStatus), (int)tt.Status) ? tt.Status : 9) })
                                   .OrderBy(x => SortAttribute.GetSortOrder(x.StatusEnum))
                                   .ThenByDescending(x => x.TrackedTire.CreatedDateTime)
                                   .ThenByDescending(x => x.TrackedTire.TireNumber)
                                   .Select(x => new SelectableTrackedTire(x.TrackedTire) { AdditionalText = resourceKeys[x.StatusEnum] })
                                   .ToList();

            // With no SelectedTire, the lookup compares each Id against 0, so normally nothing is
            // preselected.
            var selectedTireId = selectableTires.FirstOrDefault(t => t.Id == (SelectedTire?.Id).GetValueOrDefault());
            var args = BaseSelectionArgs.Create(availableItems: selectableTires,
                                                currentSelection: selectedTireId,
                                                title: null,
                                                searchPlaceholder: ResourceLoader.GetString("TireDatabase"),
                                                shouldShowHeaderActionButton: true,
                                                shouldShowFooterActionButton: true,
                                                headerActionButtonText: ResourceLoader.GetString("RegisterTire"),
                                                footerActionButtonText: ResourceLoader.GetString("UnknownTire"));
            IsLoading = false;
            // A null result means the view closed without any action, and the current tire is left
            // unchanged.
            var result = await navigationService.Navigate<SingleSelectionViewModel, BaseSelectionArgs, BaseSelectionResult>(args);
            if (result != null)
            {
                await HandleMountingSelectedTrackedTire(result);
            }
        }

        /// <summary>
        /// The checks run in order: the header button (register, passing the typed search text)
        /// wins over the footer button (unknown tire), and either wins over a selected list item.
        /// </summary>
        private async Task HandleMountingSelectedTrackedTire(BaseSelectionResult selectTrackedTireResult)
        {
            if (selectTrackedTireResult.DidSelectHeaderButtonAction)
            {
                await NavigateToRegisterNewTireFromSelectionView(selectTrackedTireResult.SearchText);
            }
            else if (selectTrackedTireResult.DidSelectFooterButtonAction)
            {
                await SetUnknownTireAtMountingPosition();
            }
            else if (selectTrackedTireResult.SelectedItem != null)
            {
                // The tire is fetched again by Id instead of using the list entry, so the status
                // checked below comes from the service.
                var selectedTrackedTire = await _trackedTireService.GetTrackedTireByIdAsync(selectTrackedTireResult.SelectedItem.Id.Value);
                // An inspection on this vehicle means the tire is already at another position
                // here, so the user is asked to move it rather than mounting it twice.
                var inspection = await InspectionOnCurrentVehicleForTire(selectedTrackedTire.Id);
                if (inspection != null)
                {
                    await PromptToMoveScannedTireOnCurrentVehicleToCurrentPosition(inspection, selectedTrackedTire);
                }
                else if (selectedTrackedTire.Status == (int)TrackedTireStatus.OnVehicle)
                {
                    var individualVehicle = await _vehicleService.GetVehicleBasedOnTrackedTireNumber(selectedTrackedTire.Id);
                    await PromptToMoveScannedTireOnOtherVehicleToCurrentPosition(selectedTrackedTire, individualVehicle);
                }
                else
                {
                    await SetSelectedTire(selectedTrackedTire);
                }
            }
        }

        private async Task SetUnknownTireAtMountingPosition()
        {
            // The unknown tire is generated for this fleet, vehicle and position. A null return is
            // reported with an empty dialog title.
            var unknownTire = await unknownTireService.GenerateUnknownTire(_fleetId, SelectedVehicle, CurrentPosition);

            if (unknownTire == null)
            {
                await dialogManager.ShowMessageAsync(string.Empty, ResourceLoader.GetString("UnknownTireCreationFailed"));
            }
            else
            {
                await SetSelectedTire(unknownTire);
            }
            // Validation, IsCurrentTireUnknown and ScanCommand are refreshed whether creation
            // succeeded or failed.
            ValidateAllProperties();
            await RaisePropertyChanged(nameof(IsCurrentTireUnknown));
            ScanCommand.RaiseCanExecuteChanged();
        }

        private async Task SetSelectedTire(TrackedTire tire)
        {
            // The tire is looked up again by Id. An Id of 0 skips selection, so the previous
            // selection stays in place.
            await SelectTireValueByTireId(tire.Id);
            // Condition values come from all tracked-tire inspections on this individual vehicle,
            // narrowed to the current position's code.
            var inspections = await _inspectionService.GetTrackedTireInspectionsByIndividualVehicleIdAsync(_individualVehicleId);
            var positionCode = GetMountingPositionCodeById(CurrentPosition);
            UpdatePressureConditionForMountingPosition(positionCode, inspections);
            UpdateTreadDepthConditionsForMountingPosition(positionCode, inspections);
            UpdateValveCapConditionsForMountingPosition();
            LaunchCameraCommand.RaiseCanExecuteChanged();
            await RaisePropertyChanged(nameof(IsNavigationAllowed));
            await RaisePropertyChanged(nameof(IsTireTemperatureCool));
        }

        private async Task SelectTireValueByTireId(int tireId)
        {
            if (tireId != 0)
            {
                var tire = await _trackedTireService.GetTrackedTireByIdAsync(tireId);
                SelectTireValueByTire(tire);
            }
        }

        /// <summary>
        /// A null tire resets every tire-dependent field, including InaccessibleValve. A real tire
        /// updates the selection and inspection link.
        /// </summary>
        private void SelectTireValueByTire(TrackedTire tire)
        {
            if (tire != null)
            {
                SelectedTire = tire;
                TrackedTireFullName = tire.DisplayTireNumber;
                TrackedTireInspection.TrackedTireId = tire.Id;
                // Stock tread depths seed both the watermarks and the fitment values only when all
                // wheel positions are being inspected and nothing is mounted yet. A mounted tire
                // keeps its entered values.
                if (IsInspectingAllWheelPositions && !IsMounted)
                {
                    Watermark_RTD1 = tire.StockRtd1;
                    FitmentRTD1 = tire.StockRtd1;
                    Watermark_RTD2 = tire.StockRtd2;
                    FitmentRTD2 = tire.StockRtd2;
                    Watermark_Pressure = TPMSPressure;
                    ResetPressureFromTPMS();
                }
                this.RaisePropertyChanged(nameof(IsTireIdClearable));
            }
            else
            {
                SelectedTire = null;
                Watermark_RTD1 = null;
                Watermark_RTD2 = null;
                Watermark_Pressure = TPMSPressure;
                ResetPressureFromTPMS();
                FitmentRTD2 = null;
                FitmentRTD1 = null;
                TrackedTireInspection.TrackedTireId = 0;
                TrackedTireFullName = string.Empty;
                InaccessibleValve = false;
            }
            // Validation errors are cleared in both branches, so a new or empty selection starts
            // without stale messages.
            ClearValidateProperty();
        }

        private async Task PresentRemoveOrMoveToPendingDialog()
        {
            // The OK label reads MoveToPending for a mounted tire and Clear otherwise. Only an OK
            // response changes anything.
            var values = new Dictionary<DialogResponse, string>
            {
                { DialogResponse.Ok, IsMounted ? ResourceLoader.GetString("MoveToPending") : ResourceLoader.GetString("Clear")},
                { DialogResponse.Cancel, ResourceLoader.GetString("Cancel")}
            };
            var response = await dialogManager.ShowMessageAsync(null, null, DialogButton.OkCancel, values);
            if (response.Response == DialogResponse.Ok)
            {
                await DeselectCurrentInspectionTire();
            }
        }

        private async Task DeselectCurrentInspectionTire()
        {
            // An unknown tire goes to PendingRemoval and a known tire goes to PendingDecision. This
            // applies to demounting and also to clearing an unknown tire that was never mounted.
            if (IsMounted)
            {
                if (IsCurrentTireUnknown)
                {
                    await DoDemountAndMoveToStatus(TrackedTireStatus.PendingRemoval);
                }
                else
                {
                    await DoDemountAndMoveToStatus(TrackedTireStatus.PendingDecision);
                }
            }
            else
            {
                // Clearing a never-mounted unknown tire sets its status to PendingRemoval and
                // flags it deleted. A known unmounted tire is only deselected by reselecting the
                // same mounting position.
                if (IsCurrentTireUnknown)
                {
                    await UpdateTireStatus(TrackedTireStatus.PendingRemoval);
                    SelectedTire.IsDeleted = true;
                }
                await SelectMountingPosition(GetMountingPositionCodeById(CurrentPosition));
            }
        }

        private void UpdateNavigationCapabilities()
        {
            // Dirty checks run first because they set IsMountingPositionDirty and the validation
            // state that the commands below read.
            UpdateDirtyChecks();
            RaisePropertyChanged(nameof(IsNavigationAllowed));
            MoveNextCommand.RaiseCanExecuteChanged();
            MovePreviousCommand.RaiseCanExecuteChanged();
            SaveCommand.RaiseCanExecuteChanged();
        }

        private void UpdateDirtyChecks()
        {
            // For a mounted tire, damage is dirty when it differs from the last inspection's
            // damage, or the fitment damage if there is none. For an unmounted position, any
            // selected damage is dirty.
            var isDamageDirty = IsMounted ? SelectedDamage?.Id != GetDamageId()
                                          : SelectedDamage?.Id != null;
            var isNotesDirty = IsMounted ? NotesNewNoteContent != GetInitialNoteContent()
                                         : !string.IsNullOrEmpty(NotesNewNoteContent);
            // The stored valve flag prefers the last inspection value and falls back to the
            // fitment value.
            var isInaccessibleValveDirty = InaccessibleValve != (TrackedTireInspection?.LastInspectionInaccessibleValve ?? TrackedTireInspection?.FitmentInaccessibleValve);
            // Any temperature other than Cool counts as a change.
            var isTireTemperatureDirty = InspectionTemperature != TireTemperature.Cool;
            // The position is never dirty while loading, or when no tire with a nonzero Id is
            // selected and nothing is mounted. Otherwise, any single entered or changed value
            // makes it dirty.
            IsMountingPositionDirty = !IsLoading
                                   && TireHasBeenSelectedOrTireAlreadyMounted()
                                      && (IsDemount
                                          || FitmentRTD1 != null
                                          || FitmentRTD2 != null
                                          || FitmentPressure != null
                                          || IsMissingValveCap
                                          || IsReplacedValveCap
                                          || isDamageDirty
                                          || isNotesDirty
                                          || IsImageDirty
                                          || isInaccessibleValveDirty
                                          || isTireTemperatureDirty);
            // A clean position drops its validation errors. A dirty one is fully validated and its
            // condition values are recomputed.
            if (!IsMountingPositionDirty)
            {
                ClearValidateProperty();
            }
            else
            {
                ValidateAllProperties();
                RefreshConditionValuesForSelectedTire();
            }
        }

        private bool TireHasBeenSelectedOrTireAlreadyMounted()
        {
            // A selected tire with Id 0 counts as no selection.
            return (SelectedTire != null && SelectedTire.Id != 0) || IsMounted;
        }

        private int? GetDamageId()
        {
            return TrackedTireInspection?.LastInspectionDamageId ?? TrackedTireInspection?.FitmentDamageId;
        }

        private string GetComment()
        {
            // The comment source depends on whether the last inspection has an odometer reading
            // Id, not on whether its comment is empty.
            return TrackedTireInspection?.LastInspectionOdometerReadingId != null ? TrackedTireInspection?.LastInspectionComment : TrackedTireInspection?.FitmentComment;
        }

        private async Task ReloadDamagesIfRequired()
        {
            int? damageId = GetDamageId();
            // Damage groups are refetched only when the stored damage Id is nonzero, Damages is
            // loaded, and that Id is missing from it. For example, a stored Id of 12 absent from
            // Damages requests groups for just [12].
            if (damageId.GetValueOrDefault() != 0 && Damages != null && !Damages.Any(d => d.Id == damageId))
            {
                var damageIds = new List<int> { damageId.Value };
                DamageGroups = await _masterService.GetDamageGroupsAsync(damageIds);
            }
        }

        /// <summary>
        /// Formats with the user's culture. On a FormatException, the error is tracked and the
        /// default ToString text is kept. A null value shows "--".
        /// </summary>
        private string GetWatermarkString(double? value)
        {
            if (value != null)
            {
                var output = value.ToString();
                try
                {
                    output = Convert.ToString(value.Value, UserCultureInfo);
                }
                catch (FormatException ex)
                {
                    analyticsService.TrackError(ex);
                }
                return output;
            }
            return "--";
        }

        private void SetAxleStandardsInfo(int axleIndex)
        {
            IVehicleStandard standard = StandardFor(axleIndex);

            PullPointValue = standard.Pullpoint;
            // The text is the standard pressure, a slash, then the factory's MinPSI. For example,
            // 110 and 100 give "110/100". When the factory returns null, the text ends after the
            // slash, as in "110/".
            PressureTypeValue = string.Format("{0}/{1}", standard.Pressure, new Helper.PressureInfo.Factory.PressureInfoFactory().Get(VehicleDefaults, standard)?.MinPSI);
        }

        #endregion

        /// <summary>
        /// Any orientation other than Portrait switches to portrait. Portrait switches to the
        /// landscape view for the mounting position.
        /// </summary>
        public void ToggleVehicleLayoutRotation()
        {
            if (VehicleLayoutViewModel.LayoutDisplayOrientation != VehicleLayoutDisplayOrientation.Portrait)
            {
                SetPortraitOrientation();
            }
            else
            {
                SetLandscapeOrientationForMountingPosition();
            }
        }

        public void ClearInputFocuses()
        {
            IsFocusedRTD1 = false;
            IsFocusedRTD2 = false;
        }

        /// <summary>
        /// Declared async void, so a caller cannot await the navigation confirmation. The call
        /// returns once the first await yields, and exceptions do not reach the caller.
        /// </summary>
        public async void SetSelectedMountingPosition(string mountingPositionCode)
        {
            var mountingPositionDesc = GetMountingPositionDescriptionByCode(mountingPositionCode);
            await ConfirmPositionNavigationWithMountingPositionCodeLookup(mountingPositionDesc);
        }
    }
}
