/*
 * Handles the commands and helper steps of the screen that edits one untracked inspection detail
 * at one mounting position. Most handlers follow the same path: open a dialog or navigate to a
 * selection or registration screen, wait for the result, then write it both into
 * UntrackedInspectionDetail and into the view model's mirrored properties (selected ids, product
 * names, HasPhoto, HasComment). Moving to another position first saves through AddInspectionOnly
 * and continues only when that call returns false. Tread-depth and pressure condition objects are
 * built from the vehicle standard of the current position's axle. CreateTreadDepthConditions must
 * run before UpdateTreadDepthCondition, which dereferences those objects without a null check.
 */
using Belvabex.Common.App.Core.Utilities;
using Belvabex.Common.App.Core.Utilities.Dialogs;
using Belvabex.Common.App.Core.ViewModels;
using Belvabex.Common.App.Core.ViewModels.Selection;
using Belvabex.Common.App.Core.ViewModels.Selection.Models;
using Belvabex.ToolboxTouch.App.Core.Models.Conditions;
using Belvabex.ToolboxTouch.App.Core.Resources;
using Belvabex.ToolboxTouch.App.Core.Services;
using Belvabex.ToolboxTouch.App.Core.Utilities;
using Belvabex.ToolboxTouch.App.Core.ViewModels.NavigationArgs;
using Belvabex.ToolboxTouch.App.Core.ViewModels.NavigationArgs.UntrackedInspection;
using Belvabex.ToolboxTouch.App.Core.ViewModels.Selection;
using Belvabex.ToolboxTouch.Domain.Data;
using Belvabex.ToolboxTouch.Domain.Helpers;
using Belvabex.ToolboxTouch.Domain.Model;
using Belvabex.ToolboxTouch.Domain.Model.Interfaces;
using Belvabex.ToolboxTouch.Services;
using MvvmCross.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;
using Belvabex.ToolboxTouch.App.Core.Models;
using Belvabex.Common.App.Core.Messages;

using Belvabex.ToolboxTouch.App.Core.ModelExtensionMethods;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels.UntrackedInspections {
    public partial class UntrackedInspectionDetailsViewModel : BaseViewModel, IMvxViewModel<UntrackedInspectionDetailsArgs> {

        #region Private Methods

        /// <summary>
        /// Builds the pattern on each call according to the tread-depth unit. In thirty-seconds
        /// only 1 to 3 digits are accepted ("12" passes, "12.5" fails). Otherwise 1 to 3 digits may
        /// be followed by the culture's currency decimal separator and at most one digit: with "."
        /// as separator, "7", "7." and "7.5" pass, while "7.55" and "1234" fail. An empty string
        /// fails both patterns.
        /// </summary>
        bool IsValidTreadDepthFormat(string depth) {
            var numberMatched = false;

            Regex numberInputFormat;
            if (this._treadDepthFormatService.IsTreadDepthInThirtySeconds()) {
                numberInputFormat = new Regex(@"^[0-9]{1,3}?$");
            } else {
                // The backslash before the separator makes a "." match only a literal dot rather
                // than any character.
                numberInputFormat = new Regex(@"^[0-9]{1,3}(\" + this._userCultureInfo.NumberFormat.CurrencyDecimalSeparator + @"[0-9]?)?$");
            }

            if (numberInputFormat.IsMatch(depth)) {
                numberMatched = true;
            }

            return numberMatched;
        }
        /// <summary>
        /// Ignores the reported state and lets CheckToShowPressureRefreshButton re-evaluate whether
        /// the pressure refresh button is shown.
        /// </summary>
        void LdlDongleConnectionStatusChanged(object sender, bool isConnected) {
            CheckToShowPressureRefreshButton();
        }

        /// <summary>
        /// Saves the current position first and switches to NextPosition only when
        /// AddInspectionOnly returns false. IsLoading is cleared on both branches, and before the
        /// selection call on the switching branch, because MountingPositionSelectedAsync is not
        /// awaited here.
        /// </summary>
        async void DoMoveNextCommand() {
            IsLoading = true;
            bool isEnded = await AddInspectionOnly();
            if(isEnded == false) {
                var message = new VehicleControlMessage(this, this.GetMountingPositionCodeById(this.NextPosition));
                this.IsLoading = false;
                this.MountingPositionSelectedAsync(message);
            } else {
                this.IsLoading = false;
            }           
        }

        /// <summary>
        /// Mirrors DoMoveNextCommand but targets PreviousPosition.
        /// </summary>
        async void DoMovePreviousCommand() {
            IsLoading = true;
            bool isEnded = await AddInspectionOnly();
            if (isEnded == false) {
                var message = new VehicleControlMessage(this, this.GetMountingPositionCodeById(this.PreviousPosition));
                this.IsLoading = false;
                this.MountingPositionSelectedAsync(message);
            } else {
                this.IsLoading = false;
            }           
        }       

        /// <summary>
        /// Has no effect in landscape. In portrait it flips the edit panel and raises ShowConfirm
        /// explicitly so its bindings are read again after the toggle.
        /// </summary>
        void DoShowDetailsCommand() {
            if (this.IsLandscape) {
                return;
            }
            this.IsShowInspectionDetailsEdit = !this.IsShowInspectionDetailsEdit;
            RaisePropertyChanged(() => ShowConfirm);
        }

        /// <summary>
        /// The dialog is prefilled with the current comments and capped at MAXIMUM_NOTE_LENGTH.
        /// Cancelling leaves both the comments and HasComment unchanged.
        /// </summary>
        private async Task HandleModifyNotesCommand() {

            var result = await UserDialogs.ShowInputDialogAsync(this.ResourceLoader.GetString(@"Notes"), UntrackedInspectionDetail.Comments, this.ResourceLoader.GetString(@"Save"), this.ResourceLoader.GetString(@"Cancel"), MAXIMUM_NOTE_LENGTH);
            if (result.Response == DialogResponse.Confirm) {
                UntrackedInspectionDetail.Comments = result.Input;
                // HasComment is recomputed from the detail rather than from the dialog text, so
                // the flag always follows the stored value.
                HasComment = UntrackedInspectionDetailExtensionMethods.HasComment(UntrackedInspectionDetail);
            }
        }

        /// <summary>
        /// The keyboard is dismissed before the photo screen opens.
        /// </summary>
        private async Task HandleTakePhotoCommand() {
            OnRequestKeyboardDismissalRequested();
            var navArgs = PhotoSelectionArgs.CreateEditable(CurrentPosition, UntrackedInspectionDetail.ImagePath, true, true);
            // The detail is captured before the await. The returned path is therefore written to
            // the detail that was current when the photo screen opened, even if
            // UntrackedInspectionDetail is replaced meanwhile.
            var currentDetail = UntrackedInspectionDetail;
            var photoPath = await this.navigationService.Navigate<UntrackedInspectionPhotoSelectionViewModel, PhotoSelectionArgs, string>(navArgs);
            // The returned path is assigned as is, without a check for an empty result.
            currentDetail.ImagePath = photoPath;
            this.HasPhoto = UntrackedInspectionDetailExtensionMethods.HasPhoto(UntrackedInspectionDetail);
        }

        void OnRequestKeyboardDismissalRequested() {
            // Without a subscriber, the null-conditional call does nothing.
            this.RequestKeyboardDismissal?.Invoke(this, EventArgs.Empty);
        }

        void ToggleShowCasingLayout() {
            this.ShowCasingLayout = !this.ShowCasingLayout;
        }

        /// <summary>
        /// Offers the sensors from SensorDatas. The current sensor is preselected by wrapping its
        /// id in a new SensorData, and a blank id means nothing is preselected.
        /// </summary>
        private async Task HandleSensorSearchCommand() {
            var sensors = TirematicsSensorGeneralViewModel.GetSensorsForSearch(this.SensorDatas);
            var selectedSensor = string.IsNullOrWhiteSpace(this.SelectedSensorDataId) ? null : this.selectableObjectFactory.Build(new SensorData { SensorId = this.SelectedSensorDataId });
            var selectionArgs =
                BaseSelectionArgs.Create(
                    sensors,
                    selectedSensor,
                    this.ResourceLoader.GetString(@"Sensor(s)"),
                    this.GetMountingPositionIdByCode(this.CurrentPositionCode),
                    this.ResourceLoader.GetString(@"Searchormanuallyenter"),
                    false, false, false, true);

            var result = await this.navigationService.Navigate<TirematicsSensorSelectionViewModel, BaseSelectionArgs, BaseSelectionResult>(selectionArgs);

            // Only an actual selection is applied. The chosen item's display text, not its id, is
            // passed on as the sensor value.
            if (result.MadeSelection) {
                await HandleSensorSelection((result.SelectedItem as IHasDisplayText).DisplayText);
            }
        }

        /// <summary>
        /// PressureLock and IsPressureEnabled are always set to opposite values, so locking
        /// pressure disables its editing and unlocking enables it.
        /// </summary>
        private void DoPressureLockCommand() {
            if (IsPressureEnabled) {
                PressureLock = true;
                IsPressureEnabled = false;
            } else {
                PressureLock = false;
                IsPressureEnabled = true;
            }
        }

        private void DoSensorLockCommand() {
            if (IsSensorEnabled) {
                IsSensorEnabled = false;
            } else {
                IsSensorEnabled = true;
            }
        }

        /// <summary>
        /// SetDoGoBack runs before the RFID page opens. The parameters tell that page it was opened
        /// for an untracked inspection and of which fleet. Exceptions raised here are reported to
        /// analytics instead of propagating.
        /// </summary>
        void DoScanRFIDCommand() {
            try {
                SetDoGoBack();
                var parameters = new SimpleNavigationParameter();
                parameters.Parameters.Add("NavigateFor", "UntrackedInspection");
                parameters.Parameters.Add("FLEETID", SelectedFleetId.ToString());
                this.navigationService.Navigate<RFIDPageViewModel, SimpleNavigationParameter>(parameters);
            } catch(Exception ex) {
                this.analyticsService.TrackError(ex);
            }           
        }

        /// <summary>
        /// ViewWillClose is raised and awaited before any navigation. The arguments carry the
        /// inspection, its id, the new flag and the current detail back to the inspection page.
        /// </summary>
        private async Task DoGoBack() {
            SetDoGoBack();
            await RaisePropertyChanged(() => ViewWillClose);
            var navArgs = UntrackedInspectionArgs.EditInspection(UntrackedInspection.Id, IsNewUntrackedInspection, UntrackedInspection, UntrackedInspectionDetail);
            // The order depends on the platform. On iOS this view closes first, and the inspection
            // page opens after a 100 ms pause. On other platforms the page opens first and this
            // view closes afterwards.
            if(ApplicationHelper.SelectedPlatform == ApplicationHelper.ApplicationPlatform.iOS) {
                await this.navigationService.Close(this);
                await Task.Delay(100);
                await  this.navigationService.Navigate<UntrackedInspectionPageViewModel, UntrackedInspectionArgs>(navArgs);
            } else {
                await this.navigationService.Navigate<UntrackedInspectionPageViewModel, UntrackedInspectionArgs>(navArgs);
                await this.navigationService.Close(this);
            }            
        }


        public void DoDamageSelectedCommand() {
            SelectDamageValueByDamageId(169);
        }

        /// <summary>
        /// The old navigation parameter is a "FleetId,&lt;id&gt;" string, for example "FleetId,42"
        /// for fleet 42.
        /// </summary>
        private async Task NavigateToRegisterRetread() {
            var navArgs = new RegisterRetreadPageArgs {
                OldNavigationParameter = $"FleetId,{this.SelectedFleetId}",
                FleetId = this.SelectedFleetId
            };

            var navResult = await this.navigationService.Navigate<RegisterRetreadPageViewModel, RegisterRetreadPageArgs, FleetRetread>(navArgs);
            // A null result means nothing was registered, and the list stays untouched. Otherwise
            // the new retread is appended and the list is reassigned as a new sorted list, so the
            // property setter runs. The new entry is then selected by id.
            if (navResult != null) {
                this.FleetRetreads.Add(navResult);
                this.FleetRetreads = this.FleetRetreads.OrderBy(retreadTire => retreadTire.ProductName).ToList();
                SelectRetreadValueById(navResult.Id);
            }
        }

        /// <summary>
        /// Works like NavigateToRegisterRetread, but the new tire is added to FleetNewTires and
        /// selected as the casing.
        /// </summary>
        private async Task NavigateToRegisterTire() {
            var navArgs = new RegisterNewTirePageArgs {
                OldNavigationParameter = $"FleetId,{this.SelectedFleetId}",
                FleetId = this.SelectedFleetId
            };

            var navResult = await this.navigationService.Navigate<RegisterNewTirePageViewModel, RegisterNewTirePageArgs, FleetNewTire>(navArgs);
            if (navResult != null) {
                this.FleetNewTires.Add(navResult);
                this.FleetNewTires = this.FleetNewTires.OrderBy(newTire => newTire.ProductName).ToList();
                this.SelectCasingValueById(navResult.Id);
            }
        }

        private void RefreshVehiclePolicyInfo() {
            // A spare tire has no target or pull point. For other positions, a position without a
            // standard returns early and keeps the previous values.
            if(this.IsSpareTire) {
                this.TargetValue = string.Empty;
                this.PullPointValue = string.Empty;
            } else {
                var vehicleConditionLookup = CreateVehicleConditionLookup(this.CurrentPositionCode);
                if (vehicleConditionLookup.Standard == null)
                    return;
                // Values are formatted by interpolation, so a null pressure or pull point becomes
                // an empty string.
                this.TargetValue = $"{vehicleConditionLookup.Standard.Pressure}";
                this.PullPointValue = $"{vehicleConditionLookup.Standard.Pullpoint}";
            }
        }

        VehicleConditionLookups CreateVehicleConditionLookup(string mountingPosition) {
            var vehicleLookup = CreateVehicleConditionLookup();
            // Standard is set to the one chosen for the axle of the given position.
            vehicleLookup.Standard = this.GetVehicleStandard(mountingPosition);
            return vehicleLookup;
        }

        VehicleConditionLookups CreateVehicleConditionLookup() {
            // Damages is copied into a list when the lookup is created.
            var vehicleConditionLookup = new VehicleConditionLookups(this.vehicleStandards, this.vehicleDefaults, this.Damages.ToList());
            return vehicleConditionLookup;
        }

        int? GetAxleNumber(string mountingPositionCode) {
            // Returns null when the code is not in the vehicle layout, and GetVehicleStandard
            // passes that null on.
            var mountingPosition = this.VehicleLayoutMountingPositions.FirstOrDefault(p => p.MountingPositionCode == mountingPositionCode);
            if (mountingPosition == null)
                return null;
            return mountingPosition.AxleNumber;
        }

        IVehicleStandard GetVehicleStandard(string mountingPosition) {
            var axleNumber = GetAxleNumber(mountingPosition);
            return this.vehicleStandards.GetAxleSpecificOrDefaultStandard(axleNumber);
        }

        private async Task SelectCasing() {
            // Select is deferred, so each enumeration builds new selectable objects. For that
            // reason the preselection below matches by Id rather than by reference.
            var selectableCasings = this.FleetNewTires.Select(casing => this.selectableObjectFactory.Build(casing));

            // The Clear header button appears only while a casing is selected. An extra
            // placeholder row offers registering a new casing.
            var selectionArgs =
                BaseSelectionArgs.Create(
                    selectableCasings,
                    selectableCasings.FirstOrDefault(item => item.Id == this.SelectedCasing?.Id),
                    this.ResourceLoader.GetString(@"Casing"),
                    searchPlaceholder: this.ResourceLoader.GetString(@"SearchForACasing"),
                    shouldShowHeaderActionButton: this.SelectedCasing != null,
                    headerActionButtonText: this.ResourceLoader.GetString("Clear"))
                .AddSelectableItemFor(this.selectableObjectFactory.BuildPlaceholderSelectable("AddNewCasing"));
            var selection =
                await this.navigationService.Navigate<SingleSelectionViewModel, BaseSelectionArgs, BaseSelectionResult>(selectionArgs);

            // Clearing uses 0 as the "no casing" id, both in the view model and in the detail.
            if (selection.DidSelectHeaderButtonAction) {
                SelectedCasing = null;
                this.SelectedCasingProductName = null;
                this.SelectedCasingId = 0;
                this.UntrackedInspectionDetail.FleetNewTireId = this.SelectedCasingId;
            } else if (selection.SelectedItem != null) {
                if (selection.SelectedItem is PlaceholderSelectable) {
                    // navigate to add a new casing 
                    await NavigateToRegisterTire();
                } else {
                    // The chosen row is mapped back to its fleet tire by id, and the product name,
                    // id and the detail's FleetNewTireId are all kept in step.
                    var matchingFleetCasing = this.FleetNewTires.Where(a => a.Id == selection.SelectedItem.Id).FirstOrDefault();
                    this.SelectedCasing = matchingFleetCasing;
                    this.SelectedCasingProductName = matchingFleetCasing.ProductName;
                    this.SelectedCasingId = matchingFleetCasing.Id;
                    this.UntrackedInspectionDetail.FleetNewTireId = this.SelectedCasingId;
                }
            }
        }

        private async Task SelectRetreadProduct() {
            // Same flow as SelectCasing, applied to FleetRetreads and the detail's FleetRetreadId.
            var selectableProducts = this.FleetRetreads.Select(product => this.selectableObjectFactory.Build(product));

            var selectionArgs =
                BaseSelectionArgs.Create(
                    selectableProducts,
                    selectableProducts.FirstOrDefault(item => item.Id == this.SelectedRetread?.Id),
                    this.ResourceLoader.GetString(@"RetreadProduct"),
                    searchPlaceholder: this.ResourceLoader.GetString(@"SearchForARetread"),
                    shouldShowHeaderActionButton: this.SelectedRetread != null,
                    headerActionButtonText: this.ResourceLoader.GetString("Clear"))
                .AddSelectableItemFor(this.selectableObjectFactory.BuildPlaceholderSelectable("AddRetreadProduct"));
            var selection =
                await this.navigationService.Navigate<SingleSelectionViewModel, BaseSelectionArgs, BaseSelectionResult>(selectionArgs);

            // Clearing sets the retread id to 0 in the view model and in the detail.
            if (selection.DidSelectHeaderButtonAction) {
                SelectedRetread = null;
                this.SelectedRetreadId = 0;
                this.SelectedRetreadProductName = null;
                this.UntrackedInspectionDetail.FleetRetreadId = this.SelectedRetreadId;
            } else if (selection.SelectedItem != null) {
                if (selection.SelectedItem is PlaceholderSelectable) {
                    // navigate to add a new retread product
                    await NavigateToRegisterRetread();
                } else {
                    // Maps the chosen row back to its fleet retread by id.
                    var matchingFleetRetread = this.FleetRetreads.Where(a => a.Id == selection.SelectedItem.Id).FirstOrDefault();
                    this.SelectedRetread = matchingFleetRetread;
                    this.SelectedRetreadId = matchingFleetRetread.Id;
                    this.SelectedRetreadProductName = matchingFleetRetread.ProductName;
                    this.UntrackedInspectionDetail.FleetRetreadId = this.SelectedRetreadId;
                }
            }
        }

        private async Task SelectSuggestedServices() {
            // All services are offered, and those already flagged IsSelected are preselected.
            var items = this.SuggestedServiceList.Select(service => this.selectableObjectFactory.Build(service));
            var selectedItems = this.SuggestedServiceList?.Where(s => s.IsSelected).Select(service => this.selectableObjectFactory.Build(service));

            var selectionArgs = BaseMultiSelectionArgs.CreateMultiSelect(items,
                                                                selectedItems,
                                                                this.ResourceLoader.GetString("SuggestedServices"),
                                                                searchPlaceholder: this.ResourceLoader.GetString("SearchForSuggestedServices"));

            var selectionResult = await this.navigationService.Navigate<BaseMultiSelectionViewModel, BaseMultiSelectionArgs, BaseMultiSelectionResult>(selectionArgs);

            // A confirmed non-empty selection resets every service and then marks each chosen id,
            // with a null id passed as 0. The parameterless SetSelectedSuggestedServices call runs
            // after the marking.
            if (selectionResult.MadeSelection && selectionResult.SelectedItems?.Any() == true) {
                ResetSuggestedServices();
                foreach (var selectedItem in selectionResult.SelectedItems) {
                    SetSelectedSuggestedServices(selectedItem.Id.GetValueOrDefault());
                }

                SetSelectedSuggestedServices();
            } else if (selectionResult.MadeSelection && selectionResult.SelectedItems?.Any() == false) {
                ResetSuggestedServices();
                SetSelectedSuggestedServices();
            }
        }

        /// <summary>
        /// Creates four separate condition objects from the same axle standard, one for each
        /// tread-depth reading, so each reading keeps its own current depth.
        /// </summary>
        private void CreateTreadDepthConditions(string mountingPosition) {
            var vehicleStandard = GetVehicleStandard(mountingPosition);
            this.TreadDepthConditionRTD1 = TreadDepthCondition.Get(vehicleStandard);
            this.TreadDepthConditionRTD2 = TreadDepthCondition.Get(vehicleStandard);
            this.TreadDepthConditionRTD3 = TreadDepthCondition.Get(vehicleStandard);
            this.TreadDepthConditionRTD4 = TreadDepthCondition.Get(vehicleStandard);
        }

        /// <summary>
        /// Each condition is nulled and announced, so bound views drop the previous position's
        /// state.
        /// </summary>
        private void ResetConditions() {
            TreadDepthConditionRTD1 = null;
            TreadDepthConditionRTD2 = null;
            TreadDepthConditionRTD3 = null;
            TreadDepthConditionRTD4 = null;
            PressureCondition = null;

            this.RaisePropertyChanged(() => TreadDepthConditionRTD1);
            this.RaisePropertyChanged(() => TreadDepthConditionRTD2);
            this.RaisePropertyChanged(() => TreadDepthConditionRTD3);
            this.RaisePropertyChanged(() => TreadDepthConditionRTD4);
            this.RaisePropertyChanged(() => PressureCondition);
        }

        /// <summary>
        /// CallerMemberName supplies the name of the calling member. For example, a call from
        /// StrRTD2 copies UntrackedInspectionDetail.RTD2 into the RTD2 condition. Any other caller
        /// falls through to the default case and changes nothing. Spare tires are skipped entirely.
        /// </summary>
        private void UpdateTreadDepthCondition([CallerMemberName] string conditionName = "") {
            if(this.IsSpareTire) {
                return;
            }
            switch (conditionName) {
                case "StrRTD1":
                    // Only DepthOne of the condition's current depths is set from the matching
                    // reading.
                    this.TreadDepthConditionRTD1.CurrentDepths.DepthOne = UntrackedInspectionDetail.RTD1;
                    this.RaisePropertyChanged(() => TreadDepthConditionRTD1);
                    break;
                case "StrRTD2":
                    this.TreadDepthConditionRTD2.CurrentDepths.DepthOne = UntrackedInspectionDetail.RTD2;
                    this.RaisePropertyChanged(() => TreadDepthConditionRTD2);
                    break;
                case "StrRTD3":
                    this.TreadDepthConditionRTD3.CurrentDepths.DepthOne = UntrackedInspectionDetail.RTD3;
                    this.RaisePropertyChanged(() => TreadDepthConditionRTD3);
                    break;
                case "StrRTD4":
                    this.TreadDepthConditionRTD4.CurrentDepths.DepthOne = UntrackedInspectionDetail.RTD4;
                    this.RaisePropertyChanged(() => TreadDepthConditionRTD4);
                    break;
                default:
                    break;
            }
        }

        private void CreatePressureCondition(string mountingPosition) {
            // Built from the axle-specific standard of the position together with the vehicle
            // defaults.
            PressureCondition = PressureCondition.Get(GetVehicleStandard(mountingPosition), this.vehicleDefaults);
        }

        /// <summary>
        /// Spare tires are skipped. Without a condition the update is skipped, but
        /// PressureCondition is still raised.
        /// </summary>
        private void UpdatePressureCondition(double? newValue) {
            if(this.IsSpareTire) {
                return;
            }
            PressureCondition?.UpdateCurrentValue(newValue);
            this.RaisePropertyChanged(() => PressureCondition);
        }

        /// <summary>
        /// Each of the valve-cap handlers below flips a single flag.
        /// </summary>
        private void HandleMissingValveCapCommand() {
            IsMissingValveCap = !IsMissingValveCap;
        }

        private void HandleReplacedValveCapCommand() {
            IsValveCapReplace = !IsValveCapReplace;
        }

        private void HandleMissingExtValveCapCommand() {
            IsMissingExtValve = !IsMissingExtValve;
        }

        #endregion
    }
}
