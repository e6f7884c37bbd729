/*
 * Holds the validation and display helpers of the untracked inspection details view model.
 * ConfigureValidationRules registers rules with the shared Validator: required and length rules on
 * the detail's audit and comment fields, retread-dependent rules for life and fleet retread, and
 * format and range rules for tread depths and pressure. The string validators for the RTD and
 * pressure fields parse the user's text and store the numbers on UntrackedInspectionDetail as a
 * side effect of being evaluated. The other helpers color mounting positions by inspection status,
 * toggle the landscape edit panel, build the damage condition and turn SuggestedServices enum
 * values into localized SuggestedService items.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Belvabex.Common.App.Core.ViewModels;
using Belvabex.Common.App.Core.ViewModels.Selection.Models;
using Belvabex.ToolboxTouch.App.Core.ModelExtensionMethods;
using Belvabex.ToolboxTouch.App.Core.ViewModels.NavigationArgs.UntrackedInspection;
using Belvabex.ToolboxTouch.Domain.Enums;
using Belvabex.ToolboxTouch.Domain.Helpers;
using Belvabex.ToolboxTouch.Domain.Interfaces.Platform;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services.Formatting;
using Belvabex.ToolboxTouch.Domain.Model;
using Belvabex.ToolboxTouch.Domain.Model.Interfaces;
using FluentValidation;
using FluentValidation.Results;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels.UntrackedInspections
{
    public partial class UntrackedInspectionDetailsViewModel : BaseViewModel, IMvxViewModel<UntrackedInspectionDetailsArgs>
    {
        /// <summary>
        /// Flips the external valve cap replaced flag, so two calls restore the original value.
        /// </summary>
        private void HandleReplacedExtValveCapCommand()
        {
            IsExtValveReplace = !IsExtValveReplace;
        }

        /// <summary>
        /// Derives DamageCondition from the selected damage name. A change notification is raised
        /// explicitly only when a condition is built; clearing it to null relies on whatever the
        /// property setter does.
        /// </summary>
        private void CreateDamageCondition()
        {
            if (SelectedDamageName != null)
            {
                DamageCondition = SelectedDamageName.ToCondition();

                RaisePropertyChanged(() => DamageCondition);
            }
            else
            {
                DamageCondition = null;
            }
        }

        /// <summary>
        /// Acts only in landscape. It opens the edit panel when at least one mounting position is
        /// selected and closes it when the selection is null or empty. Each branch checks the
        /// current panel state first, so the property is only set when it would change. In portrait
        /// the panel state is left as it is.
        /// </summary>
        public void ShowInspectionDetailsEditIfEligible()
        {
            if (IsLandscape && !IsShowInspectionDetailsEdit && _selectedMountingPositions?.Any() == true)
            {
                IsShowInspectionDetailsEdit = true;
            }

            if (IsLandscape && IsShowInspectionDetailsEdit && _selectedMountingPositions?.Any() != true)
            {
                IsShowInspectionDetailsEdit = false;
            }
        }

        /// <summary>
        /// Builds position-to-color pairs in two steps. First come status colors computed from the
        /// inspection's non-blank details, then the supplied selected positions are overlaid with
        /// the highlight color. The result goes to UpdateMountingPositionsColor. With a null
        /// inspection or no details, the list starts empty, so only selected positions receive a
        /// color.
        /// </summary>
        private void SetInspectionStatusColors(UntrackedInspection untrackedInspection, List<string> selectedMountingPositions = null)
        {
            var keyValuePairs = new List<KeyValuePair<string, string>>();
            if (untrackedInspection != null)
            {
                // If there is no untracked data, don't attempt to set status colors
                if (untrackedInspection.Details?.Any() == true)
                {
                    // A throwaway inspection holding only detail rows with at least one reading,
                    // damage, serial number, comment or suggested service. Blank rows are kept out
                    // of the status color calculation.
                    var csvInspection = new UntrackedInspection
                    {
                        Details = untrackedInspection.Details.Where(d =>
                                d.RTD1 != null || d.RTD2 != null || d.RTD3 != null || d.RTD4 != null || d.Pressure != null ||
                                d.DamageId != null || !string.IsNullOrEmpty(d.SerialNumber) || !string.IsNullOrEmpty(d.Comments) || d.SuggestedServices?.Any() == true
                            )
                            .ToList()
                    };

                    VehicleConditionLookups lookUp = CreateVehicleConditionLookup();

                    // The result is used directly as a list here, with no await, despite the
                    // method's name.
                    keyValuePairs = csvInspection.GetInServiceTireInspectionStatusColorsAsync(lookUp, VehicleLayoutMountingPositions);
                }
            }

            // Add the newly supplied mounting positions
            if (selectedMountingPositions != null && selectedMountingPositions.Any())
            {
                foreach (var mountingPosition in selectedMountingPositions)
                {
                    // FirstOrDefault on a KeyValuePair list returns a default pair with a null Key
                    // when nothing matches. That null Key, not a null pair, signals that the
                    // position was not found.
                    var tiresStatus = keyValuePairs.FirstOrDefault(s => s.Key == mountingPosition);
                    if (tiresStatus.Key != null)
                    {
                        // Only the first pair for this position is removed. The highlight pair is
                        // then appended, so the selected position ends up with the highlight entry
                        // at the end of the list.
                        keyValuePairs.Remove(tiresStatus);
                    }

                    // The highlight color replaces any status color for every selected position.
                    keyValuePairs.Add(new KeyValuePair<string, string>(mountingPosition,
                        "#64A3D3"));
                }
            }

            UpdateMountingPositionsColor(keyValuePairs);
        }

        /// <summary>
        /// Registers all field rules, with error messages loaded from resources. Any exception
        /// while registering is sent to analytics and rethrown, so a failed setup is not silently
        /// ignored.
        /// </summary>
        private void ConfigureValidationRules()
        {
            try
            {
                var fsRequiredMessage = ResourceLoader.GetString("Message_FS_Required");

                var minRtditvInvalid = ResourceLoader.GetString("ErrorRTDInvalidRange");
                var minPtitvInvalid = ResourceLoader.GetString("ErrorPressureInvalidRange");
                var formatInvalidRTD = ResourceLoader.GetString("InvalidRTDValue");
                var formatInvalidPressure = ResourceLoader.GetString("InvalidPressureValue");
                var invalidCommentLength = ResourceLoader.GetString("ErrorUntrackedInspectionCommentsInvalidLength");

                // The identifier and the created/updated audit fields are required for the detail
                // to validate.
                Validator.AddRequiredRule(() => UntrackedInspectionDetail.UntrackedInspectionId, fsRequiredMessage);
                Validator.AddRequiredRule(() => UntrackedInspectionDetail.CreatedBy, fsRequiredMessage);
                Validator.AddRequiredRule(() => UntrackedInspectionDetail.LastUpdatedBy, fsRequiredMessage);
                Validator.AddRequiredRule(() => UntrackedInspectionDetail.CreatedDateTime, fsRequiredMessage);
                Validator.AddRequiredRule(() => UntrackedInspectionDetail.LastUpdatedDateTime, fsRequiredMessage);
                // Comments longer than 200 characters fail with the length message.
                Validator.StringLengthRule(() => UntrackedInspectionDetail.Comments, maxLength: 200,
                    message: invalidCommentLength);
                // Life and fleet retread rules only enforce anything when the detail is marked as
                // a retread. Both report the generic required message.
                AddValidationRule(() => StrLife, () => ValidateLife(), fsRequiredMessage);
                AddValidationRule(() => UntrackedInspectionDetail.FleetRetreadId, () => ValidateFleetRetread(), fsRequiredMessage);

                // Format checks on the entered strings are skipped on Windows,
                // but the numeric range rules below are still registered.
                if (ApplicationHelper.SelectedPlatform != ApplicationHelper.ApplicationPlatform.Windows)
                {
                    AddValidationRule(() => StrRTD1, () => ValidateMinRTD1(), formatInvalidRTD);
                    AddValidationRule(() => StrRTD2, () => ValidateMinRTD2(), formatInvalidRTD);
                    AddValidationRule(() => StrRTD3, () => ValidateMinRTD3(), formatInvalidRTD);
                    AddValidationRule(() => StrRTD4, () => ValidateMinRTD4(), formatInvalidRTD);
                    AddValidationRule(() => StrPressure, () => ValidateMinPressure(), formatInvalidPressure);
                }

                // Numeric range rules use the format services' maximum values, the same upper
                // bounds the string validators check after parsing.
                Validator.AddRangeRule(() => UntrackedInspectionDetail.RTD1, 0, _treadDepthFormatService.MaxValue,
                    minRtditvInvalid);
                Validator.AddRangeRule(() => UntrackedInspectionDetail.RTD2, 0, _treadDepthFormatService.MaxValue,
                    minRtditvInvalid);
                Validator.AddRangeRule(() => UntrackedInspectionDetail.RTD3, 0, _treadDepthFormatService.MaxValue,
                    minRtditvInvalid);
                Validator.AddRangeRule(() => UntrackedInspectionDetail.RTD4, 0, _treadDepthFormatService.MaxValue,
                    minRtditvInvalid);
                Validator.AddRangeRule(() => UntrackedInspectionDetail.Pressure, 0, _pressureFormatService.MaxValue,
                    minPtitvInvalid);
            }
            catch (Exception ex)
            {
                analyticsService.TrackError(ex);
                throw;
            }
        }

        /// <summary>
        /// An empty or null entry passes, so pressure is optional. The regex allows either 1 to 4
        /// digits, or one digit from 1 to 9 followed by the culture's group separator and exactly
        /// three digits. Either form may end with the currency decimal separator and one or two
        /// digits. With "," as group and "." as decimal, "120", "1,200" and "35.5" match, while
        /// "12345", "0,500" and "35.555" do not.
        /// </summary>
        private bool ValidateMinPressure()
        {
            var retVal = true;
            var pressureRegex = new Regex("^((\\d{1,4})|([1-9]{1}\\" + _userCultureInfo.NumberFormat.NumberGroupSeparator +
                                         "\\d{3}))(\\" + _userCultureInfo.NumberFormat.CurrencyDecimalSeparator + "(\\d\\d?))?$");

            try
            {
                if (!string.IsNullOrEmpty(StrPressure))
                {
                    if (pressureRegex.IsMatch(StrPressure))
                    {
                        if (!string.IsNullOrEmpty(StrPressure))
                        {
                            // The parsed value is written to the detail before the range check, so
                            // an out-of-range number such as one above MaxValue is still stored,
                            // and the method then returns false.
                            UntrackedInspectionDetail.Pressure = Convert.ToDouble(StrPressure, _userCultureInfo);
                            if (UntrackedInspectionDetail.Pressure < 0 ||
                                UntrackedInspectionDetail.Pressure > _pressureFormatService.MaxValue)
                            {
                                retVal = false;
                            }
                        }
                    }
                    else
                    {
                        retVal = false;
                    }
                }
            }
            catch (FormatException ex)
            {
                analyticsService.TrackError(ex);
                retVal = false;
            }

            return retVal;
        }

        /// <summary>
        /// Applies the pressure pattern to the first tread depth: empty text passes, and text
        /// failing IsValidTreadDepthFormat fails. Otherwise the text is parsed with the user's
        /// culture into RTD1 and must lie between 0 and the tread depth service's MaxValue.
        /// </summary>
        private bool ValidateMinRTD1()
        {
            var retVal = true;

            try
            {
                if (!string.IsNullOrEmpty(StrRTD1))
                {
                    if (IsValidTreadDepthFormat(StrRTD1))
                    {
                        if (!string.IsNullOrEmpty(StrRTD1))
                        {
                            UntrackedInspectionDetail.RTD1 = Convert.ToDouble(StrRTD1, _userCultureInfo);
                            if (UntrackedInspectionDetail.RTD1 < 0 ||
                                UntrackedInspectionDetail.RTD1 > _treadDepthFormatService.MaxValue)
                            {
                                retVal = false;
                            }
                        }
                    }
                    else
                    {
                        retVal = false;
                    }
                }
            }
            catch (FormatException ex)
            {
                analyticsService.TrackError(ex);
                retVal = false;
            }

            return retVal;
        }

        /// <summary>
        /// Same steps as ValidateMinRTD1, writing the parsed value into RTD2.
        /// </summary>
        private bool ValidateMinRTD2()
        {
            var retVal = true;

            try
            {
                if (!string.IsNullOrEmpty(StrRTD2))
                {
                    if (IsValidTreadDepthFormat(StrRTD2))
                    {
                        if (!string.IsNullOrEmpty(StrRTD2))
                        {
                            UntrackedInspectionDetail.RTD2 = Convert.ToDouble(StrRTD2, _userCultureInfo);
                            if (UntrackedInspectionDetail.RTD2 < 0 ||
                                UntrackedInspectionDetail.RTD2 > _treadDepthFormatService.MaxValue)
                            {
                                retVal = false;
                            }
                        }
                    }
                    else
                    {
                        retVal = false;
                    }
                }
            }
            catch (FormatException ex)
            {
                analyticsService.TrackError(ex);
                retVal = false;
            }

            return retVal;
        }

        /// <summary>
        /// Same steps as ValidateMinRTD1, writing the parsed value into RTD3.
        /// </summary>
        private bool ValidateMinRTD3()
        {
            var retVal = true;

            try
            {
                if (!string.IsNullOrEmpty(StrRTD3))
                {
                    if (IsValidTreadDepthFormat(StrRTD3))
                    {
                        if (!string.IsNullOrEmpty(StrRTD3))
                        {
                            UntrackedInspectionDetail.RTD3 = Convert.ToDouble(StrRTD3, _userCultureInfo);
                            if (UntrackedInspectionDetail.RTD3 < 0 ||
                                UntrackedInspectionDetail.RTD3 > _treadDepthFormatService.MaxValue)
                            {
                                retVal = false;
                            }
                        }
                    }
                    else
                    {
                        retVal = false;
                    }
                }
            }
            catch (FormatException ex)
            {
                analyticsService.TrackError(ex);
                retVal = false;
            }

            return retVal;
        }

        /// <summary>
        /// Same steps as ValidateMinRTD1, writing the parsed value into RTD4.
        /// </summary>
        private bool ValidateMinRTD4()
        {
            var retVal = true;

            try
            {
                if (!string.IsNullOrEmpty(StrRTD4))
                {
                    if (IsValidTreadDepthFormat(StrRTD4))
                    {
                        if (!string.IsNullOrEmpty(StrRTD4))
                        {
                            UntrackedInspectionDetail.RTD4 = Convert.ToDouble(StrRTD4, _userCultureInfo);
                            if (UntrackedInspectionDetail.RTD4 < 0 ||
                                UntrackedInspectionDetail.RTD4 > _treadDepthFormatService.MaxValue)
                            {
                                retVal = false;
                            }
                        }
                    }
                    else
                    {
                        retVal = false;
                    }
                }
            }
            catch (FormatException ex)
            {
                analyticsService.TrackError(ex);
                retVal = false;
            }

            return retVal;
        }

        /// <summary>
        /// Only a detail whose IsRetread is true is checked. Its Life must be non-null and between
        /// 1 and 20 inclusive, so 1 and 20 pass while 0, 21 and null fail. An IsRetread of false or
        /// null always passes.
        /// </summary>
        private bool ValidateLife()
        {
            bool isValid;

            if (UntrackedInspectionDetail.IsRetread is true)
            {
                if (UntrackedInspectionDetail.Life != null && (UntrackedInspectionDetail.Life >= 1 && UntrackedInspectionDetail.Life <= 20))
                {
                    isValid = true;
                }
                else
                {
                    isValid = false;
                }
            }
            else if (UntrackedInspectionDetail.IsRetread is false)
            {
                isValid = true;
            }
            else
            {
                isValid = true;
            }

            return isValid;
        }

        /// <summary>
        /// For a retread, FleetRetreadId must be set and non-zero, so null and 0 both fail. Details
        /// that are not retreads, or have an unknown retread state, always pass.
        /// </summary>
        private bool ValidateFleetRetread()
        {
            if (UntrackedInspectionDetail.IsRetread is true)
            {
                return UntrackedInspectionDetail.FleetRetreadId != 0 && UntrackedInspectionDetail.FleetRetreadId is not null;
            }

            return true;
        }

        private async Task PlaySound()
        {
            // Plays the pressure sound through the platform service.
            await _platformService.PlaySound("pressure.wav", 1);
        }

        /// <summary>
        /// The enum's numeric value, cast to byte, becomes the service id. The display name is the
        /// localized resource looked up by the enum's resource code.
        /// </summary>
        private SuggestedService GetSuggestedService(SuggestedServices s)
        {
            return new SuggestedService((byte)s, ResourceLoader.GetString(s.GetResourceCode()));
        }
    }
}
