/*
 * Handles taps on the vehicle layout's mounting positions. It keeps the list of selected positions
 * in step with the inspection's saved details, and it saves the whole inspection.
 * SelectAndConfirmMountingPosition may first commit the pending entry through Add(false). It then
 * either loads a position that already has a saved detail through LoadAddedMountingPositionAsync,
 * or toggles an unsaved position in _selectedMountingPositions, clearing the form with ResetInputs
 * when a fresh selection of one starts. The state these methods share is
 * _selectedMountingPositions, the UntrackedInspectionDetail being edited with its bound display
 * fields, and the isSave and IsShowInspectionDetails flags. SaveInspection commits the current
 * selection the same way, then checks for a duplicate before persisting through the inspection
 * service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Belvabex.Common.App.Core.Utilities.Dialogs;
using Belvabex.Common.App.Core.ViewModels;
using Belvabex.ToolboxTouch.App.Core.ModelExtensionMethods;
using Belvabex.ToolboxTouch.App.Core.ViewModels.NavigationArgs.UntrackedInspection;
using Belvabex.ToolboxTouch.Domain.Model;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels.UntrackedInspections
{
    public partial class
        UntrackedInspectionDetailsViewModel : BaseViewModel,
            MvvmCross.ViewModels.IMvxViewModel<UntrackedInspectionDetailsArgs>
    {
        /// <summary>
        /// Runs when a position code is tapped; a null or empty code does nothing. The code "SP"
        /// gets empty next and previous positions and reset conditions. Every other code gets its
        /// neighbours bound and its tread depth and pressure conditions built.
        /// </summary>
        private async Task SelectAndConfirmMountingPosition(string mountingPosition)
        {
            if (!string.IsNullOrEmpty(mountingPosition))
            {
                CurrentPosition = GetMountingPositionIdByCode(mountingPosition);

                // Compared exactly, so only the upper-case code takes this branch.
                if (mountingPosition == "SP")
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
                    // Looks up the sensor for the tapped position and refreshes whether sensor
                    // entry is enabled. This happens before the selection list is changed below.
                    await GetSensorId(mountingPosition);
                    UpdateSensorEnabled();
                }

                // Tapping a code outside the current selection commits the pending entry through
                // Add(false) and empties the list. For example, with [A, B] selected, tapping C
                // adds A and B, and C is then handled below as a fresh tap.
                if (_selectedMountingPositions.Count > 0 &&
                    !_selectedMountingPositions.Contains(mountingPosition))
                {
                    await Add(false);
                    _selectedMountingPositions.Clear();
                }
                else if (!IsMultiplePosition && _selectedMountingPositions.Count > 1 &&
                         _selectedMountingPositions.Contains(mountingPosition))
                {
                    // With multi-select off and more than one position already selected, tapping
                    // one of them also commits the group and empties the list.
                    await Add(false);
                    _selectedMountingPositions.Clear();
                }


                if (UntrackedInspection.Details != null)
                {
                    // Saved details are matched ignoring case, so "lo" and "LO" count as the same
                    // position here.
                    if (UntrackedInspection.Details.Exists(x =>
                        x.MountingPositionCode.ToLower() == mountingPosition.ToLower()))
                    {
                        if (_selectedMountingPositions.Contains(mountingPosition))
                        {
                            // Tapping a saved position that is already open hides the form. The
                            // list is then emptied at the end of the method because the details
                            // are hidden.
                            IsShowInspectionDetails = false;
                        }
                        else
                        {
                            // A saved position is always edited alone. The selection becomes just
                            // this code, and its stored values fill the form.
                            _selectedMountingPositions.Clear();
                            _selectedMountingPositions.Add(mountingPosition);

                            LoadAddedMountingPositionAsync(mountingPosition);
                            IsShowInspectionDetails = true;
                            IsMultipleMountingPositionSelected = true;
                            // isSave is true on this saved-position path and set false on the
                            // unsaved path below.
                            isSave = true;

                            // Casing and retread are prefilled from the service's stored info for
                            // this vehicle and position only when no casing is chosen yet and the
                            // position is not in the removed-casing map.
                            if (SelectedCasing == null &&
                                !_untrackedInspectionRemovedCasingDict.ContainsKey(mountingPosition))
                            {
                                UntrackedInspectionInfo data =
                                    await _untrackedInspectionService.GetInspectionInfoByVehicleIdandMPAsync(
                                        Vehicle.Id, mountingPosition);

                                if (data != null)
                                {
                                    FleetNewTire newTire = FleetNewTires.Where(x => x.Id == data.FleetNewTireId)
                                        .FirstOrDefault();

                                    // If the stored casing id is missing from FleetNewTires or
                                    // equals 0, the current casing selection is left untouched;
                                    // the retread check below works the same way.
                                    if (newTire != null && newTire.Id != 0)
                                    {
                                        SelectedCasingId = newTire.Id;
                                        SelectedCasing = newTire;
                                        UntrackedInspectionDetail.FleetNewTireId = newTire.Id;
                                    }

                                    FleetRetread retread = FleetRetreads.Where(x => x.Id == data.FleetRetreadId)
                                        .FirstOrDefault();

                                    if (retread != null && retread.Id != 0)
                                    {
                                        SelectedRetreadId = retread.Id;
                                        SelectedRetread = retread;
                                        UntrackedInspectionDetail.FleetRetreadId = retread.Id;
                                        // Life is shown with group separators and no decimals, for
                                        // example 12500 becomes "12,500" under an en-US culture; a
                                        // null life gives null.
                                        StrLife = data.Life?.ToString("N0");
                                        UntrackedInspectionDetail.IsRetread = data.IsRetread;

                                        if (data.IsRetread != null)
                                        {
                                            // IsRetreadOn changes only when the stored flag has a
                                            // value.
                                            IsRetreadOn = (bool) data.IsRetread;
                                        }
                                    }
                                }
                            }

                            // Tells listeners that the previous and next positions were updated,
                            // passing null sender and arguments.
                            onPrevLastPosUpdated?.Invoke(null, null);
                        }
                    }
                    else
                    {
                        if (_selectedMountingPositions != null)
                        {
                            // Positions that already have saved details are dropped, so a
                            // multi-selection holds only unsaved positions.
                            _selectedMountingPositions.RemoveAll(MountingPositionsThatAreAdded);
                        }
                        else
                        {
                            _selectedMountingPositions = new List<string>();
                        }

                        // A tap toggles the code: a selected unsaved code is removed and an
                        // unselected one is added.
                        if (_selectedMountingPositions.Contains(mountingPosition))
                        {
                            _selectedMountingPositions.Remove(mountingPosition);
                        }
                        else
                        {
                            _selectedMountingPositions.Add(mountingPosition);

                            // The form and the damage, casing and retread choices are cleared only
                            // when this add makes the selection exactly one. Adding a second or
                            // later position keeps the values already entered.
                            if (_selectedMountingPositions != null && _selectedMountingPositions.Count == 1)
                            {
                                ResetInputs();
                                SelectedDamageName = null;
                                SelectedDamageId = 0;
                                SelectedCasing = null;
                                SelectedCasingProductName = null;
                                SelectedCasingId = 0;
                                SelectedRetread = null;
                                SelectedRetreadId = 0;
                                SelectedRetreadProductName = null;
                            }
                        }

                        // With exactly one position left, the flag is set true and CurrentPosition
                        // follows the remaining code, which can differ from the tapped one. For
                        // example, with [A, B] selected, tapping B removes it and leaves A
                        // current.
                        if (_selectedMountingPositions.Count() == 1)
                        {
                            IsMultipleMountingPositionSelected = true;
                            var positionCode = _selectedMountingPositions.FirstOrDefault();
                            CurrentPosition = GetMountingPositionIdByCode(positionCode);

                            // The removed-casing check here uses CurrentPositionCode, while the
                            // service lookup uses the remaining code.
                            if (SelectedCasing == null && !_untrackedInspectionRemovedCasingDict.ContainsKey(CurrentPositionCode))
                            {
                                UntrackedInspectionInfo data =
                                    await _untrackedInspectionService.GetInspectionInfoByVehicleIdandMPAsync(
                                        Vehicle.Id, positionCode);

                                if (data != null)
                                {

                                    FleetNewTire newTire = FleetNewTires.Where(x => x.Id == data.FleetNewTireId)
                                        .FirstOrDefault();

                                    if (newTire != null && newTire.Id != 0)
                                    {
                                        SelectedCasingId = newTire.Id;
                                        SelectedCasing = newTire;
                                        UntrackedInspectionDetail.FleetNewTireId = newTire.Id;
                                    }

                                    FleetRetread retread = FleetRetreads.Where(x => x.Id == data.FleetRetreadId)
                                        .FirstOrDefault();

                                    if (retread != null && retread.Id != 0)
                                    {
                                        SelectedRetreadId = retread.Id;
                                        SelectedRetread = retread;
                                        UntrackedInspectionDetail.FleetRetreadId = retread.Id;
                                        StrLife = data.Life?.ToString("N0");
                                        UntrackedInspectionDetail.IsRetread = data.IsRetread;

                                        if (data.IsRetread != null)
                                        {
                                            IsRetreadOn = (bool) data.IsRetread;
                                        }
                                    }
                                }
                            }

                            if (!string.IsNullOrEmpty(mountingPosition))
                            {
                                // Next and previous are bound from the tapped code, not from the
                                // remaining one.
                                BindNextPostion(mountingPosition);
                            }

                            if (!string.IsNullOrEmpty(mountingPosition))
                            {
                                BindPreviousPosition(mountingPosition);
                            }
                        }
                        else if (_selectedMountingPositions.Count > 1)
                        {
                            // More than one selection sets the flag false, which turns off the
                            // external-valve requirement below.
                            IsMultipleMountingPositionSelected = false;
                        }

                        // Marks the form as editing unsaved positions.
                        isSave = false;
                    }
                }

                if (_selectedMountingPositions != null && _selectedMountingPositions.Any())
                {
                    // The selection count is published only when the list is non-empty; an empty
                    // selection hides the form instead.
                    SelectMountingPositionCount = _selectedMountingPositions.Count;
                }
                else
                {
                    IsShowInspectionDetails = false;
                }


                // Load all colors for mounting position as per saved to temp assembly Data
                if (UntrackedInspection != null)
                {
                    // Recomputes the status colours of all positions from the inspection's details
                    // and the current selection.
                    SetInspectionStatusColors(UntrackedInspection, _selectedMountingPositions);
                }

                //Ext validation changes.
                if (!IsMultipleMountingPositionSelected)
                {
                    IsExtValveRequired = false;
                }
                else if (IsMultipleMountingPositionSelected && _selectedMountingPositions.Count > 0)
                {
                    // Only the first selected code decides the requirement: an outer tire needs no
                    // external valve and an inner one does.
                    var position = VehicleLayoutMountingPositions.Where(x =>
                        x.MountingPositionCode == _selectedMountingPositions[0]).FirstOrDefault();

                    // A code missing from the vehicle layout or a null IsOuterTire counts as
                    // inner.
                    if ((position?.IsOuterTire).GetValueOrDefault())
                    {
                        IsExtValveRequired = false;
                    }
                    else
                    {
                        IsExtValveRequired = true;
                    }
                }


                if (!IsShowInspectionDetails)
                {
                    // A hidden form leaves no selection behind, so the next tap starts fresh.
                    _selectedMountingPositions.Clear();
                }
            }
        }

        /// <summary>
        /// Removes focus from all four tread depth entries; ResetInputs calls it as part of
        /// clearing the form.
        /// </summary>
        public void ResetRTDFocus()
        {
            IsFocusedRTD1 = false;
            IsFocusedRTD2 = false;
            IsFocusedRTD3 = false;
            IsFocusedRTD4 = false;
        }

        /// <summary>
        /// Replaces the edited detail with a new object and returns every bound field to its empty
        /// state. LoadAddedMountingPositionAsync calls this first, so values from a previously open
        /// position cannot remain.
        /// </summary>
        private void ResetInputs()
        {
            UntrackedInspectionDetail = new UntrackedInspectionDetail();
            UntrackedInspectionDetail.FleetNewTireId = null;
            UntrackedInspectionDetail.FleetRetreadId = null;
            // Each missing flag is the negation of the presence flag on the fresh detail, and a
            // null presence value maps to false; the replace flags copy their values, with null
            // also mapping to false.
            IsMissingValveCap = UntrackedInspectionDetail.IsCapPresent == null ? false : !(bool) UntrackedInspectionDetail.IsCapPresent;
            IsMissingExtValve = UntrackedInspectionDetail.IsExtValvePresent == null ? false : !(bool) UntrackedInspectionDetail.IsExtValvePresent;
            IsValveCapReplace = UntrackedInspectionDetail.IsReplace == null ? false : (bool) (UntrackedInspectionDetail.IsReplace);
            IsExtValveReplace = UntrackedInspectionDetail.IsExtValveReplace == null ? false : (bool) (UntrackedInspectionDetail.IsExtValveReplace);
            UntrackedInspectionDetail.SerialNumber = string.Empty;
            UntrackedInspectionDetail.IsRegrooved = false;
            IsRetreadOn = false;
            UntrackedInspectionDetail.IsRetread = false;
            UntrackedInspectionDetail.InAccessibleValve = InAccessibleValve = false;
            IsPressureEnabled = true;
            PressureLock = false;
            UntrackedInspectionDetail.DamageId = null;
            ResetRTDFocus();
            IsFocusedPressure = false;
            UntrackedInspectionDetail.SuggestedServices = null;
            ResetSuggestedServices();
            SelectedSuggestedServices = null;
            UntrackedInspectionDetail.Comments = string.Empty;
            UntrackedInspectionDetail.RTD1 = null;
            UntrackedInspectionDetail.RTD2 = null;
            UntrackedInspectionDetail.RTD3 = null;
            UntrackedInspectionDetail.RTD4 = null;
            StrRTD1 = string.Empty;
            StrRTD2 = string.Empty;
            StrRTD3 = string.Empty;
            StrRTD4 = string.Empty;
            StrPressure = string.Empty;
            SerialNumber = string.Empty;
            UntrackedInspectionDetail.Pressure = null;
            UntrackedInspectionDetail.ImagePath = string.Empty;
            UntrackedInspectionDetail.MountingPositionCode = string.Empty;
            // Creator and updater are the signed-in user's name, and the created time is now; the
            // last-updated time is copied from the inspection's CreatedDateTime.
            UntrackedInspectionDetail.CreatedBy = _accountService.CurrentUser.UserName;
            UntrackedInspectionDetail.LastUpdatedBy = _accountService.CurrentUser.UserName;
            UntrackedInspectionDetail.CreatedDateTime = DateTime.Now;
            UntrackedInspectionDetail.LastUpdatedDateTime = UntrackedInspection.CreatedDateTime;
            HasComment = false;
            HasPhoto = false;
            // Clears the selection mark on every suggested service offered in the list.
            foreach (SuggestedService serviceItem in SuggestedServiceList)
            {
                serviceItem.IsSelected = false;
            }
        }

        /// <summary>
        /// Predicate for List.RemoveAll. It is true when the code has a saved detail, ignoring
        /// case, and false when the inspection has no details list.
        /// </summary>
        private bool MountingPositionsThatAreAdded(string s)
        {
            if (UntrackedInspection.Details == null) return false;
            return
                UntrackedInspection.Details.Exists(
                    x => x.MountingPositionCode.ToLower() == s.ToLower());
        }

        /// <summary>
        /// Clears the form, then copies the saved detail for the code into the edited detail and
        /// its display strings and flags. The lookup takes the first detail whose code matches
        /// exactly.
        /// </summary>
        private void LoadAddedMountingPositionAsync(string mountingPositionCode)
        {
            ResetInputs();
            UntrackedInspectionDetail data =
                UntrackedInspection.Details
                    .Where(x => x.MountingPositionCode == mountingPositionCode)
                    .FirstOrDefault();
            if (data != null)
            {
                if (data.FleetNewTireId != null)
                {
                    SelectCasingValueById(data.FleetNewTireId);
                }
                else
                {
                    // When the saved detail has no casing id, 0 is passed instead; the retread and
                    // damage lookups below follow the same rule.
                    SelectCasingValueById(0);
                }

                UntrackedInspectionDetail.IsRetread = data.IsRetread;

                // A null retread flag is stored as false, so IsRetreadOn is set from a definite
                // value.
                if (UntrackedInspectionDetail.IsRetread == null)
                {
                    UntrackedInspectionDetail.IsRetread = false;
                }

                if (UntrackedInspectionDetail.IsRetread == true)
                {
                    IsRetreadOn = true;
                }
                else
                {
                    IsRetreadOn = false;
                }

                if (data.FleetRetreadId != null)
                {
                    SelectRetreadValueById(data.FleetRetreadId);
                }
                else
                {
                    SelectRetreadValueById(0);
                }

                // Life, tread depths and pressure are copied only when present. Otherwise the
                // values from ResetInputs stay, leaving the text fields empty.
                if (data.Life != null)
                {
                    UntrackedInspectionDetail.Life = data.Life;
                    StrLife = UntrackedInspectionDetail.Life?.ToString("N0");
                }

                if (data.RTD1 != null)
                {
                    UntrackedInspectionDetail.RTD1 = data.RTD1;
                    // Display text comes from the tread depth format service with the user's
                    // culture, not from the raw number.
                    StrRTD1 = _treadDepthFormatService.ToFormattedString(UntrackedInspectionDetail.RTD1, _userCultureInfo);
                }

                if (data.RTD2 != null)
                {
                    UntrackedInspectionDetail.RTD2 = data.RTD2;
                    StrRTD2 = _treadDepthFormatService.ToFormattedString(UntrackedInspectionDetail.RTD2, _userCultureInfo);
                }

                if (data.RTD3 != null)
                {
                    UntrackedInspectionDetail.RTD3 = data.RTD3;
                    StrRTD3 = _treadDepthFormatService.ToFormattedString(UntrackedInspectionDetail.RTD3, _userCultureInfo);
                }

                if (data.RTD4 != null)
                {
                    UntrackedInspectionDetail.RTD4 = data.RTD4;
                    StrRTD4 = _treadDepthFormatService.ToFormattedString(UntrackedInspectionDetail.RTD4, _userCultureInfo);
                }

                if (data.Pressure != null)
                {
                    // Here the lock is taken from the saved detail, whereas
                    // LoadAvailableMountingPositionAsync locks any present pressure.
                    PressureLock = data.PressureLock; //[NXGENDEV-387] Lock the pressure based from Assembly Data.
                    UntrackedInspectionDetail.Pressure = data.Pressure;
                    StrPressure = _pressureFormatService.ToFormattedString(UntrackedInspectionDetail.Pressure, _userCultureInfo);
                }

                if (data.DamageId != null)
                {
                    SelectDamageValueByDamageId(data.DamageId);
                }
                else
                {
                    SelectDamageValueByDamageId(0);
                }

                UntrackedInspectionDetail.SerialNumber = data.SerialNumber;

                UpdateSuggestedServices(data.SuggestedServices);

                UntrackedInspectionDetail.MountingPositionCode = data.MountingPositionCode;
                UntrackedInspectionDetail.Comments = data.Comments;

                // Valve flags are copied only when set, and the stored presence flag is rebuilt
                // from the negated missing flag. For example, a saved IsCapPresent of false gives
                // IsMissingValveCap true and IsCapPresent false.
                if (data.IsCapPresent != null)
                {
                    IsMissingValveCap = data.IsCapPresent == null ? false : !(bool) data.IsCapPresent;
                    UntrackedInspectionDetail.IsCapPresent = !IsMissingValveCap;
                }

                if (data.IsExtValvePresent != null)
                {
                    IsMissingExtValve = data.IsExtValvePresent == null ? false : !(bool) data.IsExtValvePresent;
                    UntrackedInspectionDetail.IsExtValvePresent = !IsMissingExtValve;
                }

                if (data.IsReplace != null)
                {
                    IsValveCapReplace = data.IsReplace == null ? false : (bool) data.IsReplace;
                    UntrackedInspectionDetail.IsReplace = IsValveCapReplace;
                }

                if (data.IsExtValveReplace != null)
                {
                    IsExtValveReplace = data.IsExtValveReplace == null ? false : (bool) data.IsExtValveReplace;
                    UntrackedInspectionDetail.IsExtValveReplace = IsExtValveReplace;
                }
               
                if (data.IsRegrooved != null)
                {
                    UntrackedInspectionDetail.IsRegrooved = data.IsRegrooved;
                }

                if (data.InAccessibleValve != null)
                {
                    // One assignment updates both the detail and the bound property.
                    UntrackedInspectionDetail.InAccessibleValve = InAccessibleValve = (bool) data.InAccessibleValve;
                }

                UntrackedInspectionDetail.ImagePath = data.ImagePath;

                SerialNumber = UntrackedInspectionDetail.SerialNumber;
                // HasComment and HasPhoto are computed after Comments and ImagePath have been
                // copied, so they reflect the loaded detail.
                HasComment = UntrackedInspectionDetail.HasComment();
                HasPhoto = UntrackedInspectionDetail.HasPhoto();
                // Audit fields come from the saved detail and replace the ones ResetInputs set.
                UntrackedInspectionDetail.CreatedBy = data.CreatedBy;
                UntrackedInspectionDetail.CreatedDateTime = data.CreatedDateTime;
                UntrackedInspectionDetail.LastUpdatedBy = data.LastUpdatedBy;
                UntrackedInspectionDetail.LastUpdatedDateTime = data.LastUpdatedDateTime;
            }
            else
            {
                // With no saved detail the form stays as reset, and the damage choice is cleared
                // as well.
                SelectedDamageId = 0;
                SelectedDamageName = null;
            }
        }

        /// <summary>
        /// Re-applies the values already held by the current UntrackedInspectionDetail to the bound
        /// display properties, without resetting first. Because data is the same object, the copies
        /// onto the detail leave it unchanged, while the strings, toggles and selections are
        /// refreshed. The one exception is a null retread flag, which becomes false.
        /// </summary>
        private void LoadAvailableMountingPositionAsync(string mountingPositionCode)
        {
            UntrackedInspectionDetail data = UntrackedInspectionDetail;
            if (data != null)
            {
                if (data.FleetNewTireId != null)
                {
                    SelectCasingValueById(data.FleetNewTireId);
                }
                else
                {
                    SelectCasingValueById(0);
                }

                UntrackedInspectionDetail.IsRetread = data.IsRetread;

                if (UntrackedInspectionDetail.IsRetread == null)
                {
                    UntrackedInspectionDetail.IsRetread = false;
                }

                if (UntrackedInspectionDetail.IsRetread == true)
                {
                    IsRetreadOn = true;
                }
                else
                {
                    IsRetreadOn = false;
                }

                if (data.FleetRetreadId != null)
                {
                    SelectRetreadValueById(data.FleetRetreadId);
                }
                else
                {
                    SelectRetreadValueById(0);
                }

                if (data.Life != null)
                {
                    UntrackedInspectionDetail.Life = data.Life;
                    StrLife = UntrackedInspectionDetail.Life?.ToString("N0");
                }

                if (data.RTD1 != null)
                {
                    UntrackedInspectionDetail.RTD1 = data.RTD1;
                    StrRTD1 = _treadDepthFormatService.ToFormattedString(UntrackedInspectionDetail.RTD1, _userCultureInfo);
                }

                if (data.RTD2 != null)
                {
                    UntrackedInspectionDetail.RTD2 = data.RTD2;
                    StrRTD2 = _treadDepthFormatService.ToFormattedString(UntrackedInspectionDetail.RTD2, _userCultureInfo);
                }

                if (data.RTD3 != null)
                {
                    UntrackedInspectionDetail.RTD3 = data.RTD3;
                    StrRTD3 = _treadDepthFormatService.ToFormattedString(UntrackedInspectionDetail.RTD3, _userCultureInfo);
                }

                if (data.RTD4 != null)
                {
                    UntrackedInspectionDetail.RTD4 = data.RTD4;
                    StrRTD4 = _treadDepthFormatService.ToFormattedString(UntrackedInspectionDetail.RTD4, _userCultureInfo);
                }

                if (data.Pressure != null)
                {
                    // A present pressure always locks the pressure field here, whatever lock value
                    // the detail holds.
                    PressureLock = true;
                    UntrackedInspectionDetail.Pressure = data.Pressure;
                    StrPressure = _pressureFormatService.ToFormattedString(UntrackedInspectionDetail.Pressure, _userCultureInfo);
                }

                if (data.DamageId != null)
                {
                    SelectDamageValueByDamageId(data.DamageId);
                }
                else
                {
                    SelectDamageValueByDamageId(0);
                }

                UntrackedInspectionDetail.SerialNumber = data.SerialNumber;

                UpdateSuggestedServices(data.SuggestedServices);

                UntrackedInspectionDetail.MountingPositionCode = data.MountingPositionCode;
                UntrackedInspectionDetail.Comments = data.Comments;

                if (data.IsCapPresent != null)
                {
                    IsMissingValveCap = data.IsCapPresent == null ? false : !(bool) data.IsCapPresent;
                    UntrackedInspectionDetail.IsCapPresent = !IsMissingValveCap;
                }

                if (data.IsExtValvePresent != null)
                {
                    IsMissingExtValve = data.IsExtValvePresent == null ? false : !(bool) data.IsExtValvePresent;
                    UntrackedInspectionDetail.IsExtValvePresent = !IsMissingExtValve;
                }

                if (data.IsReplace != null)
                {
                    IsValveCapReplace = data.IsReplace == null ? false : (bool)data.IsReplace;
                    UntrackedInspectionDetail.IsReplace = IsValveCapReplace;
                }

                if (data.IsExtValveReplace != null)
                {
                    IsExtValveReplace = data.IsExtValveReplace == null ? false : (bool)data.IsExtValveReplace;
                    UntrackedInspectionDetail.IsExtValveReplace = IsExtValveReplace;
                }

                if (data.IsRegrooved != null)
                {
                    UntrackedInspectionDetail.IsRegrooved = data.IsRegrooved;
                }

                if (data.InAccessibleValve != null)
                {
                    UntrackedInspectionDetail.InAccessibleValve = InAccessibleValve = (bool)data.InAccessibleValve;
                }

                UntrackedInspectionDetail.ImagePath = data.ImagePath;

                SerialNumber = UntrackedInspectionDetail.SerialNumber;
                HasComment = UntrackedInspectionDetail.HasComment();
                HasPhoto = UntrackedInspectionDetail.HasPhoto();

                UntrackedInspectionDetail.CreatedBy = data.CreatedBy;
                UntrackedInspectionDetail.CreatedDateTime = data.CreatedDateTime;
                UntrackedInspectionDetail.LastUpdatedBy = data.LastUpdatedBy;
                UntrackedInspectionDetail.LastUpdatedDateTime = data.LastUpdatedDateTime;
            }
            else
            {
                SelectedDamageId = 0;
                SelectedDamageName = null;
            }
        }

        /// <summary>
        /// Being async void, callers cannot await it; progress is shown through IsLoading and
        /// LoadingText. Any pending selection is committed first, and an error from Add stops
        /// before anything is persisted.
        /// </summary>
        public async void SaveInspection()
        {
            IsLoading = true;
            LoadingText = "Saving";
            //Save the inspection for the selected mounting position.
            if (_selectedMountingPositions != null && _selectedMountingPositions.Any())
            {
                isSave = true;
                await Add(false);
                if (isErrorOccured)
                {
                    IsLoading = false;
                    return;
                }
            }

            // Persisting happens only when the inspection holds at least one detail.
            if (UntrackedInspection != null && UntrackedInspection.Details.Any())
            {
                bool isDuplicated = false;
                // The duplicate check runs only for new inspections with a vehicle, so edits skip
                // it. InspectionDateTime is converted with Convert.ToDateTime before the check.
                if (!isEditInspection && Vehicle != null)
                {
                    isDuplicated = await _untrackedInspectionService.IsDuplicateInspection(Vehicle.Id, Convert.ToDateTime(UntrackedInspection.InspectionDateTime));
                }

                if (isDuplicated)
                {
                    // A duplicate only sets IsDuplicate; nothing is saved and the view stays open.
                    IsDuplicate = true;
                }
                else
                {
                    IsDuplicate = false;
                    if (await _untrackedInspectionService.SaveInspectionAsync(UntrackedInspection))
                    {
                        // Outside the odometer flow, a successful save unsubscribes messages and
                        // Bluetooth events, raises "ViewWillClose", then closes this view model.
                        // Inside the odometer flow, neither success nor failure triggers anything
                        // further here.
                        if (!IsFromOdometer)
                        {
                            UnsubscribeMessages();
                            BluetoothConnectionViewModel.UnsubscribeFromAllBluetoothEvents();

                            await RaisePropertyChanged("ViewWillClose");
                            await navigationService.Close(this);
                        }
                    }
                    else
                    {
                        if (!IsFromOdometer)
                        {
                            // Shows the localized save error together with the selected vehicle
                            // number.
                            await UserDialogs.ShowMessageAsync(
                                ResourceLoader.GetString("SaveError"), SelectedVehicleNumber);
                        }
                    }
                }
            }
            else if (UntrackedInspection != null && !UntrackedInspection.Details.Any())
            {
                // With no details recorded, the details panel is shown and onNoDataSaveClicked is
                // raised instead of saving.
                ShowDetailsCommand.Execute();
                onNoDataSaveClicked?.Invoke(null, null);
            }

            IsLoading = false;
        }

        /// <summary>
        /// Commits the current selection without saving the inspection. It returns true only when
        /// Add reported an error, and false when nothing was selected or Add succeeded. Unlike
        /// SaveInspection, it leaves isSave unchanged.
        /// </summary>
        private async Task<bool> AddInspectionOnly()
        {
            //Save the inspection for the selected mounting position.
            if (_selectedMountingPositions != null && _selectedMountingPositions.Any())
            {
                await Add(false);
                if (isErrorOccured)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
