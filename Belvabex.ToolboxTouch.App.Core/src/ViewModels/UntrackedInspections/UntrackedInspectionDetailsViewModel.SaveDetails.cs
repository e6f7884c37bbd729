/*
 * Writes the values in the UntrackedInspectionDetail form into UntrackedInspection.Details, one
 * new detail per selected mounting position, and replaces any detail already stored for that
 * position. When several positions are selected, the per-position readings, image and
 * suggested-service choices are reset first, so only the values left in the form are applied to
 * all of them. Validation runs before Details is touched. After the loop, the selection and view
 * flags are updated. Two small helpers wrap the photo move and read the user country's
 * mounting-position description setting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Belvabex.Common.App.Core.ViewModels;
using Belvabex.ToolboxTouch.App.Core.ViewModels.NavigationArgs.UntrackedInspection;
using Belvabex.ToolboxTouch.Domain.Enums;
using Belvabex.ToolboxTouch.Domain.Helpers;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Model;
using MvvmCross.ViewModels;

using MvvmCross.Plugin.Messenger;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels.UntrackedInspections
{
    /// <summary>
    /// UntrackedInspectionDetailsViewModel
    /// </summary>
    public partial class UntrackedInspectionDetailsViewModel : BaseViewModel, IMvxViewModel<UntrackedInspectionDetailsArgs>
    {
        /// <summary>
        /// save details
        /// </summary>
        /// <returns></returns>
        private async Task<bool> Add(bool IsReload = true)

        {
            try
            {
                // Read once before the loop. It decides whether the cap state alone is enough to
                // keep a detail in the empty-detail check.
                var UserValveCap = _accountService.CurrentUser.ValveCap;
                // A snapshot of the selection, taken because the live list may be cleared near the
                // end before the Windows close check needs the original count.
                var tempSelectedMPs = _selectedMountingPositions.ToList();
                // This reset runs before the null check and validation, so the form is cleared
                // even when the method then returns false. FleetNewTireId, FleetRetreadId,
                // DamageId, Life and SerialNumber are not cleared here and are copied to every
                // selected position.
                if (_selectedMountingPositions.Count > 1)
                {
                    UntrackedInspectionDetail.RTD1 = UntrackedInspectionDetail.RTD2 = UntrackedInspectionDetail.RTD3 = UntrackedInspectionDetail.RTD4 = null;
                    StrRTD1 = StrRTD2 = StrRTD3 = StrRTD4 = StrPressure = string.Empty;
                    UntrackedInspectionDetail.IsCapPresent = true;
                    UntrackedInspectionDetail.IsExtValvePresent = true;
                    UntrackedInspectionDetail.IsExtValveReplace = false;
                    UntrackedInspectionDetail.IsReplace = false;
                    UntrackedInspectionDetail.IsRegrooved = null;
                    UntrackedInspectionDetail.Pressure = null;
                    UntrackedInspectionDetail.IsPressureEnabled = false;
                    UntrackedInspectionDetail.SuggestedServices = null;
                    UntrackedInspectionDetail.InAccessibleValve = null;
                    UntrackedInspectionDetail.Comments = null;
                    UntrackedInspectionDetail.ImagePath = null;
                    UntrackedInspectionDetail.IsRetread = null;
                    // With multiple positions, no suggested service stays selected, so none are
                    // attached to the new details.
                    foreach (var suggestedService in SuggestedServiceList)
                    {
                        suggestedService.IsSelected = false;
                    }
                }

                if (UntrackedInspection != null)
                {

                    // Runs after the multi-position reset, so the cleared fields are what gets
                    // validated.
                    ValidateAllProperties();
                    if (!HasErrors)
                    {
                        // for single mounting positions there wil be only one detail, hence no effect in multiple
                        foreach (var mountingPositions in _selectedMountingPositions)
                        {
                            UntrackedInspectionDetail untrackedDetail = new UntrackedInspectionDetail();
                            // Only the first detail with this position code is removed. Its Id is
                            // reused so the replacement keeps the same identity.
                            var removeDetail = UntrackedInspection.Details.Where(x => x.MountingPositionCode == mountingPositions).FirstOrDefault();
                            if (removeDetail != null)
                            {
                                UntrackedInspection.Details.Remove(removeDetail);
                                untrackedDetail.Id = removeDetail.Id;
                            }

                            untrackedDetail.UntrackedInspectionId = UntrackedInspection.Id;
                            untrackedDetail.MountingPositionCode = mountingPositions;
                            // An id of 0 is treated as no selection and stored as null.
                            if (UntrackedInspectionDetail.FleetNewTireId.HasValue && UntrackedInspectionDetail.FleetNewTireId != 0)
                                untrackedDetail.FleetNewTireId = UntrackedInspectionDetail.FleetNewTireId;
                            else
                                untrackedDetail.FleetNewTireId = null;

                            // A retread id marks both the form and the new detail as retread,
                            // which later makes a Life value mandatory.
                            if (UntrackedInspectionDetail.FleetRetreadId.HasValue && UntrackedInspectionDetail.FleetRetreadId != 0)
                            {
                                untrackedDetail.FleetRetreadId = UntrackedInspectionDetail.FleetRetreadId;
                                UntrackedInspectionDetail.IsRetread = true;
                                untrackedDetail.IsRetread = true;
                            }
                            else
                                untrackedDetail.FleetRetreadId = null;

                            if (UntrackedInspectionDetail.DamageId.HasValue)
                            {
                                untrackedDetail.DamageId = UntrackedInspectionDetail.DamageId;
                            }

                            untrackedDetail.RTD1 = UntrackedInspectionDetail.RTD1;
                            untrackedDetail.RTD2 = UntrackedInspectionDetail.RTD2;
                            untrackedDetail.RTD3 = UntrackedInspectionDetail.RTD3;
                            untrackedDetail.RTD4 = UntrackedInspectionDetail.RTD4;
                            untrackedDetail.IsCapPresent = UntrackedInspectionDetail.IsCapPresent;
                            // The replace flag comes from IsValveCapReplace and is also written
                            // back into the form, so the form and the saved detail agree.
                            untrackedDetail.IsReplace = UntrackedInspectionDetail.IsReplace = IsValveCapReplace;
                            untrackedDetail.IsRegrooved = UntrackedInspectionDetail.IsRegrooved;
                            untrackedDetail.IsRetread = UntrackedInspectionDetail.IsRetread;
                            untrackedDetail.InAccessibleValve = UntrackedInspectionDetail.InAccessibleValve;
                            untrackedDetail.Pressure = UntrackedInspectionDetail.Pressure;
                            untrackedDetail.PressureLock = UntrackedInspectionDetail.PressureLock;
                            untrackedDetail.IsPressureEnabled = UntrackedInspectionDetail.IsPressureEnabled;
                            untrackedDetail.IsExtValvePresent = UntrackedInspectionDetail.IsExtValvePresent;
                            // IsExtValveReplace is handled the same way, and both the form and the
                            // new detail take its value.
                            untrackedDetail.IsExtValveReplace = UntrackedInspectionDetail.IsExtValveReplace = IsExtValveReplace;
                            untrackedDetail.Comments = UntrackedInspectionDetail.Comments;
                            untrackedDetail.ImagePath = UntrackedInspectionDetail.ImagePath;
                            untrackedDetail.SerialNumber = UntrackedInspectionDetail.SerialNumber;
                            //Move the file into our app's local folder
                            if (_selectedMountingPositions.Count == 1 && !String.IsNullOrEmpty(UntrackedInspectionDetail.ImagePath))
                            {
                                UntrackedInspectionDetail.ImagePath = await MoveToLocalFolder(UntrackedInspectionDetail.ImagePath, UntrackedInspectionDetail.Id);
                            }
                            else
                            {
                                UntrackedInspectionDetail.ImagePath = null;
                            }

                            untrackedDetail.ImagePath = UntrackedInspectionDetail.ImagePath;
                            untrackedDetail.CreatedBy = _accountService.CurrentUser.UserName;
                            untrackedDetail.LastUpdatedBy = _accountService.CurrentUser.UserName;
                            untrackedDetail.CreatedDateTime = DateTime.Now;
                            untrackedDetail.LastUpdatedDateTime = UntrackedInspection.CreatedDateTime;

                            // Reset for each position, so a failure flag left by an earlier call
                            // is cleared once a position gets this far.
                            isErrorOccured = false;
                            UntrackedInspectionDetailSuggestedServices suggestedService = new UntrackedInspectionDetailSuggestedServices();

                            if (untrackedDetail.SuggestedServices != null)
                            {
                                untrackedDetail.SuggestedServices.Clear();
                            }

                            List<UntrackedInspectionDetailSuggestedServices> suggestedServicesList = new List<UntrackedInspectionDetailSuggestedServices>();

                            // One child row is built for each selected service and linked by
                            // untrackedDetail.Id. That is the reused Id when a detail was
                            // replaced; otherwise it is whatever value a new
                            // UntrackedInspectionDetail starts with.
                            foreach (var item in SuggestedServiceList)
                            {
                                if (item.IsSelected)
                                {
                                    suggestedService = new UntrackedInspectionDetailSuggestedServices();
                                    suggestedService.UntrackedVehicleInspectionDetailId = untrackedDetail.Id;
                                    suggestedService.SuggestedService = item.Id;
                                    suggestedService.CreatedBy = _accountService.CurrentUser.UserName;
                                    suggestedService.LastUpdatedBy = _accountService.CurrentUser.UserName;
                                    suggestedService.CreatedDateTime = DateTime.Now;
                                    suggestedService.LastUpdatedDateTime = UntrackedInspection.CreatedDateTime;
                                    suggestedServicesList.Add(suggestedService);
                                }
                            }

                            untrackedDetail.SuggestedServices = suggestedServicesList;

                            // A detail that is not a retread never keeps a Life or a retread id,
                            // even if the form still holds them.
                            if (UntrackedInspectionDetail.IsRetread == null || UntrackedInspectionDetail.IsRetread == false)
                            {
                                untrackedDetail.Life = null;
                                untrackedDetail.FleetRetreadId = null;
                            }
                            else
                            {
                                // A retread needs a Life above zero. Returning here stops the loop
                                // partway. Positions handled earlier in this call are already
                                // added to Details, and the current position's old detail is
                                // put back before returning.
                                if (UntrackedInspectionDetail.Life == null || UntrackedInspectionDetail.Life == 0)
                                {
                                    if (removeDetail != null)
                                    {
                                        UntrackedInspection.Details.Add(removeDetail);
                                    }
                                    isErrorOccured = true;
                                    // Marks the Life field as invalid so the form shows the error.
                                    ValidateProperty("StrLife");
                                    return false;
                                }
                                else
                                {
                                    untrackedDetail.Life = UntrackedInspectionDetail.Life;
                                }
                            }

                            //Remove the serviceDetails if they are empty

                            if ((untrackedDetail.DamageId == null || untrackedDetail.DamageId <= 0)
                                && (untrackedDetail.Life == null || untrackedDetail.Life <= 0)
                                && (untrackedDetail.FleetRetreadId == null || untrackedDetail.FleetRetreadId == 0)
                                && (untrackedDetail.FleetNewTireId == null || untrackedDetail.FleetNewTireId == 0)
                                && (untrackedDetail.RTD1 == null || untrackedDetail.RTD1 <= 0)
                                && (untrackedDetail.RTD2 == null || untrackedDetail.RTD2 <= 0)
                                && (untrackedDetail.RTD3 == null || untrackedDetail.RTD3 <= 0)
                                && (untrackedDetail.RTD4 == null || untrackedDetail.RTD4 <= 0)
                                && string.IsNullOrEmpty(untrackedDetail.SerialNumber)
                                && (untrackedDetail.Pressure == null || untrackedDetail.Pressure < 0)
                                && String.IsNullOrEmpty(untrackedDetail.SelectedSuggestedServices)
                                && untrackedDetail.IsRegrooved != true
                                && untrackedDetail.IsExtValvePresent != false
                                && !(UserValveCap && untrackedDetail.IsCapPresent == false)
                                && !(UserValveCap && untrackedDetail.IsCapPresent == true)
                                && String.IsNullOrEmpty(untrackedDetail.Comments))
                            {
                                continue;
                            }

                            UntrackedInspection.Details.Add(untrackedDetail);
                        }
                        var pressureInSpec = new List<KeyValuePair<string, string>>();
                        var addedMountingPositions = UntrackedInspection.Details.Select(detail => detail.MountingPositionCode).ToList();

                        foreach (var addedMountingPosition in addedMountingPositions)
                        {
                            var addedDetail = UntrackedInspection.Details.Where(a => a.MountingPositionCode == addedMountingPosition).FirstOrDefault();

                            if ((addedDetail.DamageId.HasValue && addedDetail.DamageId > 0) || !string.IsNullOrEmpty(addedDetail.Comments))
                            {
                                pressureInSpec.Add(new KeyValuePair<string, string>(addedMountingPosition, "#00801A"));
                            }
                            else
                            {
                                pressureInSpec.Add(new KeyValuePair<string, string>(addedMountingPosition, ""));
                            }
                        }

                        // If a save leaves the inspection with no details at all, the details
                        // panel is hidden and the save flag and selection are reset.
                        if (isSave == true && addedMountingPositions.Count == 0)
                        {
                            IsShowInspectionDetails = false;
                            isSave = false;
                            _selectedMountingPositions.Clear();
                        }

                        // Runs after the save check above, which may already have emptied the
                        // selection. Passing IsReload false keeps the selected positions for the
                        // caller.
                        if (_selectedMountingPositions.Any() & IsReload)
                        {
                            _selectedMountingPositions.Clear();
                        }

                        SetSelectedSuggestedServices();

                        //Close the details if we update mulitiple mountingpositions
                        if (tempSelectedMPs.Count > 1 && _messenger != null && ApplicationHelper.SelectedPlatform == ApplicationHelper.ApplicationPlatform.Windows)
                        {
                            this.IsShowInspectionDetailsEdit = false;
                        }
                    }
                    else
                    {
                        // Validation errors leave Details unchanged and report failure through
                        // both isErrorOccured and the return value.
                        isErrorOccured = true;
                        return false;
                    }
                }
                else
                {
                    isErrorOccured = true;
                    return false;
                }
            }
            catch (Exception ex)
            {
                // An exception, for example from the photo move, can arrive after earlier
                // positions have already been added to or removed from Details. Those changes stay
                // in place.
                analyticsService.TrackError(ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Hands the path and id to the inspection service and returns the new location of the
        /// photo.
        /// </summary>
        private async Task<string> MoveToLocalFolder(string imagePath, int id)
        {
            return await _untrackedInspectionService.MoveToLocalInspectionDetailPhotoAsync(imagePath, id);
        }

        /// <summary>
        /// Returns null when the user's country comes back null, because of the null-conditional
        /// access, and also when the setting itself is null.
        /// </summary>
        private async Task<byte?> GetPreferredMountingPostionDescConfig()
        {
            return (await _accountService.GetUserCountryAsync())?.PreferredMountingPositionDesc;
        }
    }
}
