/*
 * Loads everything the untracked inspection detail screen needs each time it appears, then chooses
 * which mounting position to show first and fills the editable fields from the chosen detail. The
 * steps run in a fixed order: base initialization and validation rules, then vehicle, fleet,
 * units, policy standards and defaults, layout positions and tire product lists, layout and sensor
 * setup, new-versus-edit defaults, position selection, and finally dropdown selections and policy
 * info. Most steps read values set by earlier ones, such as the fleet id taken from the vehicle's
 * depot. A failure at any await skips the remaining steps; the error is reported to analytics and
 * the loading flag is cleared.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Belvabex.Common.App.Core.Messages;
using Belvabex.Common.App.Core.ModelExtensionMethods;
using Belvabex.Common.App.Core.ViewModels;
using Belvabex.ToolboxTouch.App.Core.Messages;
using Belvabex.ToolboxTouch.App.Core.ModelExtensionMethods;
using Belvabex.ToolboxTouch.App.Core.Services;
using Belvabex.ToolboxTouch.App.Core.ViewModels.NavigationArgs.UntrackedInspection;
using Belvabex.ToolboxTouch.Domain.Constants;
using Belvabex.ToolboxTouch.Domain.Data;
using Belvabex.ToolboxTouch.Domain.Helpers;
using Belvabex.ToolboxTouch.Domain.Model;
using Belvabex.ToolboxTouch.Domain.Model.Interfaces;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using Newtonsoft.Json;
using MvvmCross;


namespace Belvabex.ToolboxTouch.App.Core.ViewModels.UntrackedInspections
{
    public partial class UntrackedInspectionDetailsViewModel : BaseViewModel, IMvxViewModel<UntrackedInspectionDetailsArgs>
    {
        //初始化
        private async Task ViewAppearingAsyncEx()
        {
            // Everything runs inside one try, so an exception at any step stops the load there;
            // the catch only reports it and never rethrows.
            try
            {
                // Runs before IsLoading is raised, so a failure here reaches the catch before the
                // loading state is ever shown.
                await EnsureInitializedAsync();

                IsLoading = true;
                //初始化界面颜色
                VehicleLayoutMPBackgroundBrush = "#000000";
                ConfigureValidationRules();
                
                _preferredMountingPositionDesc = await GetPreferredMountingPostionDescConfig();

                IsShowInspectionDetails = false;
                // Fresh lists on every appearance, so selections and sensors from an earlier visit
                // to the screen do not carry over.
                _selectedMountingPositions = new System.Collections.Generic.List<string>();
                SensorsList = new System.Collections.Generic.List<SensorData>();
                //convert sugesst sugest service put into list
                ConvertSuggestedServicefromEnumToList();

                //DESCRIPTION : Get Damages
                Damages = await _masterService.GetDamageByUserPreferenceAsync(null);
                UseRFID = _accountService.CurrentUser.UseRFID;

                // With no inspection in the navigation args, the inspection already held by the
                // view model is kept; the vehicle lookup below reads it, so one must be present by
                // then.
                if (navigationArgs.UntrackedInspection != null)
                {
                    UntrackedInspection = navigationArgs.UntrackedInspection;
                }

                Vehicle = await _vehicleService.GetVehicleAsync(UntrackedInspection.IndividualVehicleId);
                IsTireMaticsEquippedVehicle = Vehicle.IsTirematicsEquipped;
                SelectedVehicleNumber = Vehicle.Number;
                // The fleet id comes from the vehicle's depot and feeds the unit lookups, the tire
                // product lists and the sensor load below.
                SelectedFleetId = await _fleetService.GetFleetIdByDepotIdAsync(Vehicle.DepotId);
                // Country units are turned into display strings through their resource codes,
                // while the user's own units are kept as enums cast from the stored numeric
                // settings.
                PressureUnit CountryPressure = await _fleetService.GetCountryPressureUnitByFleetIdAsync(SelectedFleetId);
                CountryPressureUnit = ResourceLoader.GetString(CountryPressure.GetResourceCode());
                TreadDepthUnit countryTreadDepthUnit = await _fleetService.GetCountryTreadDepthUnitByFleetIdAsync(SelectedFleetId);
                CountryTreadDepthUnit = ResourceLoader.GetString(countryTreadDepthUnit.GetResourceCode());
                UserTreadDepthUnit = (TreadDepthUnit)_accountService.CurrentUser.UOMTreadDepth;
                UserPressureUnit = (PressureUnit)_accountService.CurrentUser.PressureUnit;

                vehicleStandards = await maintenancePolicyService.GetStandardsByVehicle(Vehicle);
                vehicleDefaults = await maintenancePolicyService.GetDefaultsByVehicle(Vehicle);
                
                FleetVehicleType fleetVehicleType = await _fleetService.GetFleetVehicleTypeAsync(Vehicle.FleetVehicleTypeId);
                VehicleLayoutId = fleetVehicleType.VehicleLayoutId;
                {
                    List<VehicleLayoutMountingPosition> mountingPositionList ;
                    // The same flag decides both whether spare positions are loaded and whether
                    // their coordinates are filled in below.
                    if (IsVehicleAllowSpareTracking)
                    {
                        mountingPositionList = await _masterService.GetVehicleLayoutMountingPositionsAsync(VehicleLayoutId);
                    }
                    else
                    {
                        mountingPositionList = await _masterService.GetVehicleLayoutMountingPositionsWithoutSPAsync(VehicleLayoutId);
                    }
                    VehicleLayoutMountingPositions = mountingPositionList;
                }
                if (IsVehicleAllowSpareTracking)
                {
                    VehicleLayoutMountingPositions.PopulateSpareTireCoordinates();
                }
                {
                    List<FleetNewTire> _FleetNewTire = await _fleetService.GetFleetNewTiresWithoutUnknownCasingAsync(SelectedFleetId);
                    // Sorted by ProductName, so a list holding products named B and A comes out as
                    // A then B; retreads are sorted the same way.
                    FleetNewTires = _FleetNewTire.OrderBy(t => t.ProductName).ToList();
                }
                {
                    List<FleetRetread> _FleetRetreads = await _fleetService.GetFleetRetreadsAsync(SelectedFleetId);
                    FleetRetreads = _FleetRetreads.OrderBy(r => r.ProductName).ToList();
                }
                
                await SetupVehicleLayout(VehicleLayoutId);

                await TirematicsSensorGeneralViewModel.LoadInstockTirematicsSensors(SelectedFleetId);
                
                // An existing inspection opens with the detail panel hidden. A new one is stamped
                // with the current user as creator and updater and gets its dates.
                if (isNewInspection == false) 
                {
                    isEditInspection = true;
                    IsMultipleMountingPositionSelected = true;//First default showed
                    IsShowInspectionDetails = false;
                }
                else 
                {
                    IsNewUntrackedInspection = true;
                    if (Vehicle != null)
                    {
                        IsShowInspectionDetails = true;
                    }

                    //Default Inspection Details value
                    UntrackedInspection.CreatedBy = _accountService.CurrentUser.UserName;
                    UntrackedInspection.LastUpdatedBy = _accountService.CurrentUser.UserName;
                    UntrackedInspection.CreatedDateTime = DateTime.Now;
                    // Copies CreatedDateTime instead of reading the clock again, so both
                    // timestamps are exactly equal.
                    UntrackedInspection.LastUpdatedDateTime = UntrackedInspection.CreatedDateTime;
                    // Guarantees a non-null Details list for a new inspection, so it takes the
                    // empty-details branch below unless the args supply a current detail.
                    if (UntrackedInspection.Details == null)
                    {
                        UntrackedInspection.Details = new List<UntrackedInspectionDetail>();
                    }

                    if (UntrackedInspectionDetail != null)
                    {
                        UntrackedInspectionDetail = null;
                    }

                    IsMultipleMountingPositionSelected = true;//First default showed

                    this.SetSelectedSuggestedServices();
                }

                // Starting position, in order of priority: a detail passed in the args; else the
                // existing detail earliest in layout order; else, for empty details, the first
                // position by the user's starting side and tyre direction; else the default first
                // position.
                if (navigationArgs.CurrentUntrackedInspectionDetail != null)
                {
                    // Selection runs first and the detail from the args is assigned after it, so
                    // that object is the one all the fields below read from.
                    await SelectMountingPosition(navigationArgs.CurrentUntrackedInspectionDetail.MountingPositionCode);

                    // Isi data yang sudah direview sebelumnya
                    UntrackedInspectionDetail = navigationArgs.CurrentUntrackedInspectionDetail;
                    this.CurrentPositionCode = UntrackedInspectionDetail.MountingPositionCode;
                    this.CurrentPositionCodeDescription = UntrackedInspectionDetail.MountingPositionDescription;
                    this.UpdateSuggestedServices(UntrackedInspectionDetail.SuggestedServices);

                    // Stored readings become culture-formatted strings for the text fields, using
                    // the user's culture info.
                    StrRTD1 = _treadDepthFormatService.ToFormattedString(UntrackedInspectionDetail.RTD1, _userCultureInfo);
                    StrRTD2 = _treadDepthFormatService.ToFormattedString(UntrackedInspectionDetail.RTD2, _userCultureInfo);
                    StrRTD3 = _treadDepthFormatService.ToFormattedString(UntrackedInspectionDetail.RTD3, _userCultureInfo);
                    StrRTD4 = _treadDepthFormatService.ToFormattedString(UntrackedInspectionDetail.RTD4, _userCultureInfo);
                    StrPressure = _pressureFormatService.ToFormattedString(UntrackedInspectionDetail.Pressure, _userCultureInfo);
                    StrLife = $"{UntrackedInspectionDetail.Life}";
                    IsRetreadOn = UntrackedInspectionDetail.IsRetread == true ? true : false;
                    IsMissingValveCap = UntrackedInspectionDetail.IsCapPresent == false;
                    IsMissingExtValve = UntrackedInspectionDetail.IsExtValvePresent == false;
                    // A null replace flag reads as false.
                    IsValveCapReplace = UntrackedInspectionDetail.IsReplace ?? false;
                    IsExtValveReplace = UntrackedInspectionDetail.IsExtValveReplace ?? false;
                    SerialNumber = UntrackedInspectionDetail.SerialNumber;
                    HasPhoto = UntrackedInspectionDetail.HasPhoto();
                    HasComment = UntrackedInspectionDetail.HasComment();
                }
                else if(UntrackedInspection.Details != null && UntrackedInspection.Details.Any() == true)
                {
                    // Joins layout positions to details by position code and orders by layout
                    // Order, so with details at Order 3 and Order 1 the Order 1 detail wins;
                    // details whose code is not in the layout are dropped, and if none match
                    // nothing is selected.
                    UntrackedInspectionDetail _details = VehicleLayoutMountingPositions.Join(UntrackedInspection.Details,
                    _mounting => _mounting.MountingPositionCode,
                    details => details.MountingPositionCode,
                    (_mounting, details) => new
                    {
                        _mounting = _mounting,
                        details = details
                    })
                    .OrderBy(a => a._mounting.Order)
                    .Select(a => a.details)
                    .FirstOrDefault();
                    
                    if (_details != null)
                    {
                        this.CurrentPositionCode = _details.MountingPositionCode;
                        this.CurrentPositionCodeDescription = _details.MountingPositionDescription;

                        await SelectMountingPosition(_details.MountingPositionCode);

                        this.UpdateSuggestedServices(_details.SuggestedServices);
                    }

                    _details = null;
                }
                else if (UntrackedInspection.Details != null && UntrackedInspection.Details.Count == 0)
                {
                    // Both user settings are cast to enums to pick the first position, matching
                    // where the user starts walking around the vehicle.
                    var selectedPos = this.GetFirstMountingPositionCode(
                                                                             (StartingSide)_accountService.CurrentUser.StartingSide,
                                                                             (TyreDirection)_accountService.CurrentUser.TyreDirection);
                    
                    await SelectMountingPosition(selectedPos);
                }
                else 
                {
                    // Reached only when Details is null, using the overload with no user settings.
                    await SelectMountingPosition(this.GetFirstMountingPositionCode());
                }

                if (UntrackedInspectionDetail != null)
                {
                    // Any Life above zero marks the detail as retread, e.g. Life 2 sets IsRetread
                    // to true; a Life of zero leaves the flag as it was.
                    if(UntrackedInspectionDetail.Life > 0)
                        UntrackedInspectionDetail.IsRetread = true;
                }

                // An id of zero or below counts as unset, so the matching dropdown keeps its
                // default; the casing and retread checks below follow the same rule.
                if (UntrackedInspectionDetail != null && UntrackedInspectionDetail.DamageId > 0)
                {
                    this.SelectDamageValueByDamageId(UntrackedInspectionDetail.DamageId);
                }

                if (UntrackedInspectionDetail != null && UntrackedInspectionDetail.FleetNewTireId > 0)
                {
                    this.SelectCasingValueById(UntrackedInspectionDetail.FleetNewTireId);
                }

                if (UntrackedInspectionDetail != null && UntrackedInspectionDetail.FleetRetreadId > 0)
                {
                    this.SelectRetreadValueById(UntrackedInspectionDetail.FleetRetreadId);
                }
                
                // Runs last, after the vehicle, policy data and selected detail are all in place.
                this.RefreshVehiclePolicyInfo();
                this.ShowInspectionDetailsEditIfEligible();

                // Cleared only on the success path here; the catch clears it as well, so the
                // loading state cannot stay on after a failure.
                this.IsLoading = false;
            }
            catch (Exception ex)
            {
                // The exception is tracked with no extra data and swallowed, so callers see the
                // load finish normally even when it failed part-way.
                analyticsService.TrackError(ex, null);
                IsLoading = false;
            }
        }
    }
}
