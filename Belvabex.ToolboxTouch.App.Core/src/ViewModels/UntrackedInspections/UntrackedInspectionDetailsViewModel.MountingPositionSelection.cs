/*
 * Chooses where an untracked inspection starts on axle 1 and handles taps on mounting positions. A
 * tap arrives as a vehicle-control message or a code and goes to MountingPositionSelectedAsync,
 * which may first save pending input through Add(false). In single-position mode it then calls
 * SelectAndConfirmMountingPosition; in multiple mode it calls SelectMountingPosition, which
 * toggles the code in the shared _selectedMountingPositions list and rebinds neighbours,
 * conditions and sensor state. The fields CurrentPositionCode, isSave,
 * _untrackedInspectionDetailDict and _selectedMountingPositions carry state from one tap to the
 * next, and isSave decides whether the next tap saves first.
 */
using Belvabex.Common.App.Core.Messages;
using Belvabex.Common.App.Core.ViewModels;
using Belvabex.ToolboxTouch.App.Core.ViewModels.NavigationArgs.UntrackedInspection;
using Belvabex.ToolboxTouch.Domain.Data;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Model;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Logging;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels.UntrackedInspections
{
    public partial class UntrackedInspectionDetailsViewModel : BaseViewModel, IMvxViewModel<UntrackedInspectionDetailsArgs>
    {
        /// <summary>
        /// Picks the axle-1 position where an inspection starts. OuterFirst takes an outer tyre,
        /// InnerFirst prefers an inner tyre and falls back to an outer one; the left side walks
        /// Order ascending, the right side descending. Returns null when axle 1 has no positions.
        /// </summary>
        private string GetFirstMountingPositionCode(StartingSide startingSide = StartingSide.Left, TyreDirection tyreDirection = TyreDirection.OuterFirst)
        {
            string firstMountingPositionCode = null;
            // Worked case: axle 1 has Order 1 outer, 2 inner, 3 inner, 4 outer. Left OuterFirst
            // gives Order 1 and left InnerFirst gives Order 2. Right OuterFirst gives Order 4 and
            // right InnerFirst gives Order 3. A null IsOuterTire counts as inner in the inner
            // queries.
            if (startingSide == StartingSide.Left)
            {
                if (tyreDirection == TyreDirection.OuterFirst)
                {
                    firstMountingPositionCode = VehicleLayoutMountingPositions
                            .Where(v => v.AxleNumber == 1 && v.IsOuterTire.GetValueOrDefault())
                            .OrderBy(v => v.Order)
                            .FirstOrDefault()?.MountingPositionCode;
                }
                else if (tyreDirection == TyreDirection.InnerFirst)
                {
                    // Inner tyres come first with InnerFirst; a single-tyre axle has
                    // none, so the outer lookup below covers that case.
                    var firstClockWiseCode = VehicleLayoutMountingPositions
                        .Where(v => v.AxleNumber == 1 && !v.IsOuterTire.GetValueOrDefault())
                        .OrderBy(v => v.Order)
                        .FirstOrDefault()?.MountingPositionCode;
                    // A blank code counts as not found here, the same as null, so a
                    // whitespace-only inner code also falls back to the outer lookup.
                    if (!string.IsNullOrWhiteSpace(firstClockWiseCode))
                    {
                        firstMountingPositionCode = firstClockWiseCode;
                    }
                    else
                    {
                        firstMountingPositionCode = VehicleLayoutMountingPositions
                            .Where(v => v.AxleNumber == 1 && v.IsOuterTire.GetValueOrDefault())
                            .OrderBy(v => v.Order)
                            .FirstOrDefault()?.MountingPositionCode;
                    }
                }
            }
            else if (startingSide == StartingSide.Right)
            {
                if (tyreDirection == TyreDirection.OuterFirst)
                {

                    // Descending Order makes the right side start the highest-ordered outer tyre on
                    // axle 1.
                    firstMountingPositionCode = VehicleLayoutMountingPositions
                            .Where(v => v.AxleNumber == 1 && v.IsOuterTire.GetValueOrDefault()).OrderByDescending(v => v.Order)
                            .FirstOrDefault()?.MountingPositionCode;

                }
                else if (tyreDirection == TyreDirection.InnerFirst)
                {
                    var firstClockWiseCode = VehicleLayoutMountingPositions
                        .Where(v => v.AxleNumber == 1 && !v.IsOuterTire.GetValueOrDefault())
                        .OrderByDescending(v => v.Order)
                        .FirstOrDefault()?.MountingPositionCode;
                    if (!string.IsNullOrWhiteSpace(firstClockWiseCode))
                    {
                        firstMountingPositionCode = firstClockWiseCode;
                    }
                    else
                    {
                        firstMountingPositionCode = VehicleLayoutMountingPositions
                            .Where(v => v.AxleNumber == 1 && v.IsOuterTire.GetValueOrDefault()).OrderByDescending(v => v.Order)
                            .FirstOrDefault()?.MountingPositionCode;
                    }
                }
            }

            // Catch-all for any StartingSide or TyreDirection value not handled above: default to
            // the left-side, outer-first choice.
            if (string.IsNullOrWhiteSpace(firstMountingPositionCode))
            {
                firstMountingPositionCode = VehicleLayoutMountingPositions
                    .Where(v => v.AxleNumber == 1 && v.IsOuterTire.GetValueOrDefault())
                    .OrderBy(v => v.Order)
                    .FirstOrDefault()?.MountingPositionCode;
            }
            return firstMountingPositionCode;
        }

        /// <summary>
        /// Unwraps the code from the message and awaits the Task overload. Because this is async
        /// void, callers get no task and carry on before the selection finishes.
        /// </summary>
        public async void MountingPositionSelectedAsync(VehicleControlMessage vehicleControlMessage)
        {
            await MountingPositionSelectedAsync(vehicleControlMessage.MountingPositionCode);
        }

        public async Task MountingPositionSelectedAsync(string mountingPosition)
        {
            // The previous code is captured before it is overwritten, so the detail being edited
            // can be stored under the position it belonged to (see the dictionary update below).
            var previousPositionCode = CurrentPositionCode;
            CurrentPositionCode = mountingPosition;
            // Details are shown up front; SelectMountingPosition can set this back to false, for
            // example when the selection ends up empty.
            IsShowInspectionDetails = true;

            if (!IsMultiplePosition)
            {
                if (isSave)
                {
                    // Pending input is saved first, and the new position is selected only if Add
                    // reports success. On failure, CurrentPositionCode and IsShowInspectionDetails
                    // have still already been changed above.
                    var saveFlag = await Add(false);
                    if (saveFlag)
                    {
                        await SelectAndConfirmMountingPosition(mountingPosition);
                    }
                }
                else
                    await SelectAndConfirmMountingPosition(mountingPosition);
            }
            else
            {
                if (isSave)
                {
                    var saveFlag = await Add(false);
                    if (saveFlag)
                    {
                        await SelectMountingPosition(mountingPosition);
                    }
                }
                else
                {
                    // Stores the current UntrackedInspectionDetail under the previous code, adding
                    // it or overwriting it. On the first tap previousPositionCode is null, so
                    // nothing is stored.
                    if (previousPositionCode != null && !_untrackedInspectionDetailDict.ContainsKey(previousPositionCode))
                    {
                        _untrackedInspectionDetailDict.Add(previousPositionCode, UntrackedInspectionDetail);
                    }
                    else if (previousPositionCode != null &&_untrackedInspectionDetailDict.ContainsKey(previousPositionCode))
                    {
                        _untrackedInspectionDetailDict[previousPositionCode] = this.UntrackedInspectionDetail;
                    }

                    await SelectMountingPosition(mountingPosition);

                    // Example: tap A, then B, then B again, and the list is left as [A]. The list
                    // is cleared and A is selected again, so the toggle adds it back and its
                    // neighbours, conditions and sensors are rebuilt for A rather than B. A's
                    // stashed detail, if any, is then restored.
                    if (_selectedMountingPositions.Count == 1)
                    {
                        mountingPosition = _selectedMountingPositions[0];
                        _selectedMountingPositions.Clear();
                        await SelectMountingPosition(mountingPosition);

                        if (_untrackedInspectionDetailDict.ContainsKey(mountingPosition))
                        {
                            UntrackedInspectionDetail = _untrackedInspectionDetailDict[mountingPosition];
                            LoadAvailableMountingPositionAsync(mountingPosition);
                        }
                    }
                }
            }
            // These refreshes run on every path, including when the save failed and no selection
            // happened.
            RefreshVehiclePolicyInfo();
            CheckToShowPressureRefreshButton();
            ShowInspectionDetailsEditIfEligible();
        }

        /// <summary>
        /// Does nothing for a null or empty code. Otherwise it rebinds position data, updates the
        /// selection list, then sets the count, colours, extension-valve flag and sensor lists from
        /// the result.
        /// </summary>
        private async Task SelectMountingPosition(string mountingPosition)
        {
            if (!string.IsNullOrEmpty(mountingPosition))
            {
                CurrentPositionCode = mountingPosition;
                CurrentPosition = GetMountingPositionIdByCode(mountingPosition);
                // A spare tyre gets no previous or next neighbour and its conditions are reset
                // instead of being built.
                if (IsSpareTire)
                {
                    NextPosition = string.Empty;
                    PreviousPosition = string.Empty;
                    ResetConditions();
                }
                else
                {
                    BindNextPostion(mountingPosition);
                    BindPreviousPosition(mountingPosition);
                    CreateTreadDepthConditions(mountingPosition);
                    CreatePressureCondition(mountingPosition);
                }
                if (!string.IsNullOrEmpty(mountingPosition))
                {
                    await GetSensorId(mountingPosition);
                    UpdateSensorEnabled();
                }

                // The lookup against already-saved Details ignores case. Tapping a saved position
                // that is already selected hides the details, and the list is then cleared further
                // down. Otherwise the selection is replaced by this position alone, its saved
                // inputs are loaded, and isSave is set so the next tap saves the edits first.
                if (UntrackedInspection.Details != null && UntrackedInspection.Details.Exists(x => x.MountingPositionCode.ToLower() == mountingPosition.ToLower())) //isEdit
                {
                    if (_selectedMountingPositions.Contains(mountingPosition))
                    {
                        IsShowInspectionDetails = false;
                    }
                    else //keep inputs for edit
                    {
                        _selectedMountingPositions.Clear();
                        _selectedMountingPositions.Add(mountingPosition);
                        LoadAddedMountingPositionAsync(mountingPosition);
                        IsShowInspectionDetails = true;
                        IsMultipleMountingPositionSelected = true;
                        isSave = true;
                    }
                }
                else
                {
                    // The list is created if it is null. Otherwise any entries matching the
                    // MountingPositionsThatAreAdded predicate are removed before the tapped code
                    // is toggled.
                    if (_selectedMountingPositions != null)
                    {
                        _selectedMountingPositions.RemoveAll(MountingPositionsThatAreAdded);
                    }
                    else
                    {
                        _selectedMountingPositions = new List<string>();
                    }
                    // Toggle: a code that is already selected is removed, and any other code is
                    // appended.
                    if (_selectedMountingPositions.Contains(mountingPosition))
                    {
                        _selectedMountingPositions.Remove(mountingPosition);
                    }
                    else
                    {
                        _selectedMountingPositions.Add(mountingPosition);

                        // Starting a new selection with one position clears the inputs and the
                        // damage, casing and retread picks, so values from earlier positions do
                        // not carry over.
                        if (_selectedMountingPositions != null && _selectedMountingPositions.Count == 1)
                        {
                            ResetInputs();
                            SelectedDamageName = null;
                            SelectedDamageDisplayName = null;
                            SelectedDamageId = 0;
                            SelectedCasing = null;
                            SelectedCasingProductName = null;
                            SelectedCasingId = 0;
                            SelectedRetread = null;
                            SelectedRetreadId = 0;
                            SelectedRetreadProductName = null;
                        }
                    }

                    // The sensor and CurrentPosition use the one remaining selected code. This can
                    // differ from the tapped code when the tap removed one of two positions, while
                    // the neighbour bindings below still use the tapped code.
                    if (_selectedMountingPositions != null && _selectedMountingPositions.Count == 1) //try add existing value to edit value
                    {
                        IsMultipleMountingPositionSelected = true;
                        string mountingPositionCode = _selectedMountingPositions.FirstOrDefault();
                        if (!string.IsNullOrEmpty(mountingPositionCode))
                        {
                            await GetSensorId(mountingPositionCode);
                            UpdateSensorEnabled();
                        }
                        CurrentPosition = GetMountingPositionIdByCode(mountingPositionCode);

                        // Prefill runs only when no casing is chosen. Stored info for this vehicle
                        // and position is matched by Id against FleetNewTires and FleetRetreads,
                        // and an unmatched or zero Id leaves that field untouched.
                        if (SelectedCasing == null)
                        {
                            UntrackedInspectionInfo inspectionInfo = await _untrackedInspectionService.GetInspectionInfoByVehicleIdandMPAsync(Vehicle.Id, mountingPositionCode);

                            if (inspectionInfo != null)
                            {
                                FleetNewTire fleetNewTire = FleetNewTires.Where(x => x.Id == inspectionInfo.FleetNewTireId).FirstOrDefault();
                                if (fleetNewTire != null && fleetNewTire.Id != 0)
                                {
                                    SelectedCasingId = fleetNewTire.Id;
                                    SelectedCasing = fleetNewTire;
                                    UntrackedInspectionDetail.FleetNewTireId = fleetNewTire.Id;
                                }

                                FleetRetread fleetRetread = FleetRetreads.Where(x => x.Id == inspectionInfo.FleetRetreadId).FirstOrDefault();
                                if (fleetRetread != null && fleetRetread.Id != 0)
                                {
                                    SelectedRetreadId = fleetRetread.Id;
                                    SelectedRetread = fleetRetread;
                                    UntrackedInspectionDetail.FleetRetreadId = fleetRetread.Id;

                                    // Life and the retread flag are copied only when a retread was
                                    // matched. "N0" adds group separators and no decimals, e.g.
                                    // 12345 becomes "12,345" under an en-US culture, and a null
                                    // Life gives null.
                                    StrLife = inspectionInfo.Life?.ToString("N0");
                                    UntrackedInspectionDetail.IsRetread = inspectionInfo.IsRetread;
                                    if (inspectionInfo.IsRetread != null)
                                    {
                                        // A null IsRetread leaves IsRetreadOn unchanged.
                                        IsRetreadOn = (bool)inspectionInfo.IsRetread;

                                    }
                                }
                            }
                           
                        }
                        if (!string.IsNullOrEmpty(mountingPosition))
                        {
                            BindNextPostion(mountingPosition);
                        }
                        if (!string.IsNullOrEmpty(mountingPosition))
                        {
                            BindPreviousPosition(mountingPosition);
                        }
                        // The event is raised with null sender and null arguments, both for one
                        // selected position and for several.
                        onMultiplePositionSelected?.Invoke(null, null);
                    }
                    else if (_selectedMountingPositions != null && _selectedMountingPositions.Count > 1)
                    {
                        // With several positions selected this flag is false, so
                        // IsExtValveRequired is set to false below.
                        IsMultipleMountingPositionSelected = false;
                        onMultiplePositionSelected?.Invoke(null, null);
                    }
                    // Any toggle on a position without saved details clears isSave, so the next
                    // tap does not save first.
                    isSave = false;
                }
                // The count is updated only when the list is non-empty. An empty list hides the
                // details and leaves SelectMountingPositionCount at its earlier value.
                if (_selectedMountingPositions != null && _selectedMountingPositions.Any())
                {
                    SelectMountingPositionCount = _selectedMountingPositions.Count;
                }
                else
                {
                    IsShowInspectionDetails = false;
                }
                // Status colours are recomputed from the inspection and the current selection
                // after every change.
                SetInspectionStatusColors(UntrackedInspection, _selectedMountingPositions);

                if (!IsMultipleMountingPositionSelected)
                {
                    IsExtValveRequired = false;
                }
                else if (IsMultipleMountingPositionSelected && _selectedMountingPositions.Count > 0)
                {
                    // IsOuterTire of the first selected position sets whether an extension valve
                    // is needed: outer means none, inner means one is required. A code missing
                    // from the layout or a null IsOuterTire counts as inner.
                    if ((VehicleLayoutMountingPositions.Where(x => x.MountingPositionCode == _selectedMountingPositions[0]).FirstOrDefault()?.IsOuterTire).GetValueOrDefault())
                    {
                        IsExtValveRequired = false;
                    }
                    else
                    {
                        IsExtValveRequired = true;
                    }
                }

                // Hidden details always empty the selection. For example, a second tap on a
                // selected, already-saved position ends with nothing selected.
                if (!IsShowInspectionDetails)
                {
                    _selectedMountingPositions.Clear();
                }

                // Sensor lists are cleared after each selection; SensorsList is cleared only when
                // SensorDatas is not null.
                if (SensorDatas != null)
                {
                    SensorDatas.Clear();
                    SensorsList.Clear();
                }
            }
        }
    }
}
