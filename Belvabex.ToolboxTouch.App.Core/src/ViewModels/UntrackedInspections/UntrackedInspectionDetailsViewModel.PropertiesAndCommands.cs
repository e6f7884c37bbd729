/*
 * Holds the bindable state of the untracked inspection detail screen and pushes edits into the
 * UntrackedInspectionDetail model. Text entries for pressure, the RTD readings and life are parsed
 * with the user's culture into nullable model values. Each entry then triggers the matching
 * condition update and validation. Several flags are coupled: for valve caps, replaced always
 * implies missing, and turning retread off clears every retread selection. Computed visibility
 * properties depend on the position code, the multiple-position flag, orientation and edit mode,
 * so the setters they depend on raise change events for them. The view lifecycle connects to and
 * subscribes to the LDL and STE dongle services when the view appears, and undoes this when it
 * disappears.
 */
using Belvabex.Common.App.Core;
using Belvabex.Common.App.Core.Messages;
using Belvabex.Common.App.Core.ViewModels;
using Belvabex.ToolboxTouch.App.Core.Helper;
using Belvabex.ToolboxTouch.App.Core.Messages;
using Belvabex.ToolboxTouch.App.Core.ViewModels.NavigationArgs.UntrackedInspection;
using Belvabex.ToolboxTouch.Domain.Data;
using Belvabex.ToolboxTouch.Domain.Enums;
using Belvabex.ToolboxTouch.Domain.Helpers;
using Belvabex.ToolboxTouch.Domain.Model;
using MvvmCross.Commands;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels.UntrackedInspections
{
    public partial class UntrackedInspectionDetailsViewModel : BaseViewModel, IMvxViewModel<UntrackedInspectionDetailsArgs>
    {
        #region Fields
        /// <summary>
        /// Private auto-properties kept in the Fields region; neither one raises change
        /// notification.
        /// </summary>
        private int SelectedFleetId { get; set; }
        private List<VehicleLayoutMountingPosition> VehicleLayoutMountingPositions { get; set; }

        #endregion Fields

        #region Public Properties

        /// <summary>
        /// Setting this to true invokes onRTDFocusUpdated with a null sender and null args, if a
        /// handler is attached. Setting it to false only stores the value and notifies.
        /// </summary>
        public bool IsFocusedRTD3
        {
            get
            {
                return _isFocusedRTD3;
            }
            set
            {
                _isFocusedRTD3 = value;
                // The null check lets the flag be set while no handler is attached.
                if (value && onRTDFocusUpdated != null)
                    this.onRTDFocusUpdated(null, null);

                RaisePropertyChanged(nameof(IsFocusedRTD3));
            }
        }

        /// <summary>
        /// Second tread-depth focus flag; fires the same onRTDFocusUpdated callback as
        /// IsFocusedRTD3 when it becomes true.
        /// </summary>
        public bool IsFocusedRTD4
        {
            get
            {
                return _isFocusedRTD4;
            }
            set
            {
                _isFocusedRTD4 = value;
                if (value && onRTDFocusUpdated != null)
                    this.onRTDFocusUpdated(null, null);

                RaisePropertyChanged(nameof(IsFocusedRTD4));
            }
        }

        /// <summary>
        /// Reuses the RTD focus callback, so focusing the pressure field fires the same handler as
        /// the tread depth fields.
        /// </summary>
        public bool IsFocusedPressure
        {
            get
            {
                return _isFocusedPressure;
            }
            set
            {
                _isFocusedPressure = value;
                if (value && onRTDFocusUpdated != null)
                    this.onRTDFocusUpdated(null, null);

                RaisePropertyChanged(nameof(IsFocusedPressure));
            }
        }


        public bool IsMobileSource
        {
            get { return _IsMobileSource; }
            set
            {
                _IsMobileSource = value;
                RaisePropertyChanged(nameof(IsMobileSource));
            }
        }
        /// <summary>
        /// Plain auto-property: unlike the surrounding properties, assigning it raises no
        /// PropertyChanged.
        /// </summary>
        public string Device { get; set; }

        public string PreviousPosition
        {
            get
            {
                return _previousPosition;
            }
            set
            {
                _previousPosition = value;
                RaisePropertyChanged(nameof(PreviousPosition));
            }
        }

        /// <summary>
        /// SetProperty raises CurrentPosition only when the value changes. CurrentSelectedPosition
        /// is raised on every assignment because it returns CurrentPosition while
        /// IsMultipleMountingPositionSelected is true.
        /// </summary>
        public string CurrentPosition
        {
            get
            {
                return _currentPosition;
            }
            set
            {
                SetProperty(ref _currentPosition, value);
                RaisePropertyChanged(nameof(CurrentSelectedPosition));
            }
        }

        /// <summary>
        /// IsSpareTire compares this code with "SP". The visibility properties built on IsSpareTire
        /// are therefore raised here on every assignment, even when the code is unchanged.
        /// </summary>
        public string CurrentPositionCode
        {
            get
            {
                return _currentPositionCode;
            }
            set
            {
                _currentPositionCode = value;
                RaisePropertyChanged(nameof(CurrentPositionCode));
                RaisePropertyChanged(nameof(ShowPreviousNextPositionButton));
                // HideSpareTire also depends on IsLandscape, so it needs raising from there as
                // well when orientation changes.
                RaisePropertyChanged(nameof(HideSpareTire));
                RaisePropertyChanged(nameof(ShowVehicleInfoGroup));
            }
        }

        public string CurrentPositionCodeDescription
        {
            get
            {
                return _currentPositionCodeDescription;
            }
            set
            {
                _currentPositionCodeDescription = value;
                RaisePropertyChanged(nameof(CurrentPositionCodeDescription));
            }
        }

        public bool IsVehicleOnly
        {
            get
            {
                return _isVehicleOnly;
            }
            set
            {
                _isVehicleOnly = value;
                RaisePropertyChanged(nameof(IsVehicleOnly));
            }
        }

        public bool IsVehicleInfoOnly
        {
            get
            {
                return _isVehicleInfoOnly;
            }
            set
            {
                _isVehicleInfoOnly = value;
                RaisePropertyChanged(nameof(IsVehicleInfoOnly));
            }
        }

        public string NextPosition
        {
            get
            {
                return _nextPosition;
            }
            set
            {
                _nextPosition = value;
                RaisePropertyChanged(nameof(NextPosition));
            }
        }

        /// <summary>
        /// Parses the text with UserCultureInfo into UntrackedInspectionDetail.Pressure; empty or
        /// null text sets the pressure to null. UntrackedInspectionDetail must already be set,
        /// because it is dereferenced without a null check.
        /// </summary>
        public string StrPressure
        {
            get { return _strPressure; }
            set
            {
                _strPressure = value;

                if (!string.IsNullOrEmpty(_strPressure))
                {
                    try
                    {
                        // With a culture whose decimal separator is a comma, "8,5" becomes 8.5.
                        this.UntrackedInspectionDetail.Pressure = Convert.ToDouble(_strPressure, UserCultureInfo);
                    }
                    catch (FormatException fex)
                    {
                        // A FormatException is only reported to analytics. The new text is still
                        // kept in _strPressure while the model keeps its previous pressure, until
                        // valid text is entered.
                        analyticsService.TrackError(fex);
                    }
                }
                else
                {
                    this.UntrackedInspectionDetail.Pressure = null;
                }

                // The refresh button check and the pressure condition run before PropertyChanged
                // and validation. Both see the value just parsed, or the prior value after a
                // failed parse.
                CheckToShowPressureRefreshButton();
                UpdatePressureCondition(this.UntrackedInspectionDetail.Pressure);
                RaisePropertyChanged(nameof(StrPressure));
                // manually raise the value validation
                this.ValidateProperty(nameof(StrPressure));
            }
        }
        /// <summary>
        /// Same parse-or-clear pattern as StrPressure, for the first tread depth reading. Unlike
        /// pressure, PropertyChanged is raised before UpdateTreadDepthCondition, which receives
        /// this property's name.
        /// </summary>
        public string StrRTD1
        {
            get { return _strRTD1; }
            set
            {
                _strRTD1 = value;

                if (!string.IsNullOrEmpty(_strRTD1))
                {
                    // On unparsable text the model keeps its previous RTD1 value while the field
                    // shows the new text.
                    try
                    {
                        this.UntrackedInspectionDetail.RTD1 = Convert.ToDouble(_strRTD1, UserCultureInfo);
                    }
                    catch (FormatException fex)
                    {
                        analyticsService.TrackError(fex);
                    }
                }
                else
                {
                    this.UntrackedInspectionDetail.RTD1 = null;
                }

                RaisePropertyChanged(nameof(StrRTD1));
                // Validation runs last, after the condition has been recomputed from the updated
                // model value.
                UpdateTreadDepthCondition(nameof(StrRTD1));
                // manually raise the value validation
                this.ValidateProperty(nameof(StrRTD1));

            }
        }

        /// <summary>
        /// Second tread depth reading; identical to StrRTD1 apart from the model field and the name
        /// passed to UpdateTreadDepthCondition.
        /// </summary>
        public string StrRTD2
        {
            get { return _strRTD2; }
            set
            {
                _strRTD2 = value;

                if (!string.IsNullOrEmpty(_strRTD2))
                {
                    try
                    {
                        this.UntrackedInspectionDetail.RTD2 = Convert.ToDouble(_strRTD2, UserCultureInfo);
                    }
                    catch (FormatException fex)
                    {
                        analyticsService.TrackError(fex);
                    }
                }
                else
                {
                    this.UntrackedInspectionDetail.RTD2 = null;
                }

                RaisePropertyChanged(nameof(StrRTD2));
                UpdateTreadDepthCondition(nameof(StrRTD2));
                // manually raise the value validation
                this.ValidateProperty(nameof(StrRTD2));

            }
        }

        /// <summary>
        /// Third tread depth reading, following the same parse, notify, condition and validate
        /// order as StrRTD1.
        /// </summary>
        public string StrRTD3
        {
            get { return _strRTD3; }
            set
            {
                _strRTD3 = value;

                if (!string.IsNullOrEmpty(_strRTD3))
                {
                    try
                    {
                        this.UntrackedInspectionDetail.RTD3 = Convert.ToDouble(_strRTD3, UserCultureInfo);
                    }
                    catch (FormatException fex)
                    {
                        analyticsService.TrackError(fex);
                    }
                }
                else
                {
                    this.UntrackedInspectionDetail.RTD3 = null;
                }

                RaisePropertyChanged(nameof(StrRTD3));
                UpdateTreadDepthCondition(nameof(StrRTD3));
                // manually raise the value validation
                this.ValidateProperty(nameof(StrRTD3));
            }
        }
        /// <summary>
        /// Fourth tread depth reading, following the same pattern; empty text sets RTD4 to null.
        /// </summary>
        public string StrRTD4
        {
            get { return _strRTD4; }
            set
            {
                _strRTD4 = value;

                if (!string.IsNullOrEmpty(_strRTD4))
                {
                    try
                    {
                        this.UntrackedInspectionDetail.RTD4 = Convert.ToDouble(_strRTD4, UserCultureInfo);
                    }
                    catch (FormatException fex)
                    {
                        analyticsService.TrackError(fex);
                    }
                }
                else
                {
                    this.UntrackedInspectionDetail.RTD4 = null;
                }

                RaisePropertyChanged(nameof(StrRTD4));
                UpdateTreadDepthCondition(nameof(StrRTD4));
                // manually raise the value validation
                this.ValidateProperty(nameof(StrRTD4));
            }
        }
        /// <summary>
        /// Runs the text through RetreadTimesHelper.GetFormattedRetreadTimes and stores the byte
        /// result both as text and in UntrackedInspectionDetail.Life.
        /// </summary>
        public string StrLife
        {
            get { return _strLife; }
            set
            {
                byte? resultNumber = RetreadTimesHelper.GetFormattedRetreadTimes(value);
                // When the helper returns null for non-empty text, neither the field nor the model
                // changes. PropertyChanged is still raised below, so the bound text goes back to
                // the previous value.
                if (resultNumber != null)
                {
                    // The stored text is the byte's own ToString, so the field shows the helper's
                    // number rather than what was typed.
                    _strLife = resultNumber != null ? resultNumber.ToString() : null;
                    this.UntrackedInspectionDetail.Life = resultNumber;
                }

                // Empty or null text sets both the stored text and Life to null.
                if (string.IsNullOrEmpty(value))
                {
                    this._strLife = value;
                    this.UntrackedInspectionDetail.Life = null;
                }

                RaisePropertyChanged(nameof(StrLife));

                // manually raise the value validation
                this.ValidateProperty(nameof(StrLife));
            }
        }

        public bool IsShowPressureProgressRing
        {
            get { return _isShowPressureProgressRing; }
            set
            {
                _isShowPressureProgressRing = value;
                RaisePropertyChanged(nameof(IsShowPressureProgressRing));
            }
        }

        /// <summary>
        /// Also raises ShowPressureRefresh, which combines this flag with the TireMatics and
        /// multiple-position checks.
        /// </summary>
        public bool IsShowPressureRefresh
        {
            get { return _isShowPressureRefresh; }
            set
            {
                _isShowPressureRefresh = value;
                RaisePropertyChanged(nameof(IsShowPressureRefresh));
                RaisePropertyChanged(nameof(ShowPressureRefresh));
            }
        }

        /// <summary>
        /// Read-only culture used by every numeric text setter above; the same digits can parse
        /// differently for different user cultures.
        /// </summary>
        public CultureInfo UserCultureInfo
        {
            get
            {
                return _userCultureInfo;
            }
        }

        public string VehicleLayoutMPBackgroundBrush
        {
            get
            {
                return _VehicleLayoutMPBackgroundBrush;
            }
            set
            {
                _VehicleLayoutMPBackgroundBrush = value;
                RaisePropertyChanged(nameof(VehicleLayoutMPBackgroundBrush));
            }
        }

        /// <summary>
        /// Mirrors the toggle into UntrackedInspectionDetail.IsRetread and keeps Life and the
        /// retread selection consistent with it. When the detail is null, only the flag and the
        /// notifications change.
        /// </summary>
        public bool IsRetreadOn
        {
            get
            {
                return _isRetreadOn;
            }
            set
            {
                _isRetreadOn = value;

                if (UntrackedInspectionDetail != null)
                {
                    UntrackedInspectionDetail.IsRetread = _isRetreadOn;

                    if (UntrackedInspectionDetail.IsRetread.Value)
                    {
                        // Turning retread on with no life, or a life below 1, sets life to 1
                        // through StrLife, so the text, the model value and validation update
                        // together. An existing life of 3 is kept.
                        if (UntrackedInspectionDetail.Life == null || UntrackedInspectionDetail.Life < 1)
                        {
                            //set default 1
                            StrLife = string.Format("{0}", 1);
                        }
                    }
                    else
                    {
                        //life should be always set null if it is not a retread
                        StrLife = null;
                        // SelectedRetread's setter copies a product name only when the retread is
                        // non-null, so the name and id are cleared explicitly here.
                        UntrackedInspectionDetail.FleetRetreadId = null;
                        SelectedRetread = null;
                        SelectedRetreadProductName = null;
                        SelectedRetreadId = 0;
                    }
                }

                RaisePropertyChanged(nameof(IsRetreadOn));
                // ShowRetreadLayout is ShowCasingLayout and this flag combined, so it must be
                // re-read whenever retread toggles.
                RaisePropertyChanged(nameof(ShowRetreadLayout));
            }
        }

        /// <summary>
        /// If true, Valve Cap missing is true. Correspond to MISSING button on untracked entry UI
        /// </summary>
        public bool IsMissingValveCap
        {
            get
            {
                return _isMissingValveCap;
            }
            set
            {
                _isMissingValveCap = value;
                // Keeps the rule that replaced implies missing: clearing missing also clears
                // replaced. The nested call cannot loop, because the replaced setter only sets
                // missing when replaced becomes true.
                if (!_isMissingValveCap && IsValveCapReplace)
                {
                    IsValveCapReplace = !IsValveCapReplace;
                }
                if (UntrackedInspectionDetail != null) //filter out layoutview data loading
                {
                    // The model stores presence, the inverse of this flag: missing true becomes
                    // IsCapPresent false.
                    UntrackedInspectionDetail.IsCapPresent = !_isMissingValveCap;
                }
                RaisePropertyChanged(nameof(IsMissingValveCap));
            }
        }

        /// <summary>
        /// If true, Valve Cap replace is true. Correspond to Yes button on untracked entry UI
        /// </summary>
        public bool IsValveCapReplace
        {
            get
            {
                return _isValveCapReplace;
            }
            set
            {
                _isValveCapReplace = value;
                // Setting replaced while the cap is not missing also sets missing. Setting
                // replaced to false leaves missing untouched.
                if (_isValveCapReplace && !IsMissingValveCap)
                {
                    IsMissingValveCap = !IsMissingValveCap;
                }
                RaisePropertyChanged(nameof(IsValveCapReplace));
            }
        }

        /// <summary>
        /// If true, External Valve missing is true. Correspond to MISSING button on untracked entry UI
        /// </summary>
        public bool IsMissingExtValve
        {
            get
            {
                return _isMissingExtValve;
            }
            set
            {
                _isMissingExtValve = value;
                // Same coupling as the valve cap pair, applied to the external valve: clearing
                // missing also clears replaced.
                if (!_isMissingExtValve && IsExtValveReplace)
                {
                    IsExtValveReplace = !IsExtValveReplace;
                }
                if (UntrackedInspectionDetail != null) //filter out layoutview data loading
                {
                    // Inverse mapping again: missing true is stored as IsExtValvePresent false.
                    UntrackedInspectionDetail.IsExtValvePresent = !_isMissingExtValve;
                }
                RaisePropertyChanged(nameof(IsMissingExtValve));
            }
        }

        /// <summary>
        /// If true, External Valve replace is true. Correspond to Yes button on untracked entry UI
        /// </summary>
        public bool IsExtValveReplace
        {
            get
            {
                return _isExtValveReplace;
            }
            set
            {
                _isExtValveReplace = value;
                // Setting replaced for the external valve forces missing to true, keeping the same
                // rule as for the valve cap.
                if (_isExtValveReplace && !IsMissingExtValve)
                {
                    IsMissingExtValve = !IsMissingExtValve;
                }
                RaisePropertyChanged(nameof(IsExtValveReplace));
            }
        }

        /// <summary>
        /// Private setters on this and the following state properties mean only this view model
        /// assigns them; the view just reads them.
        /// </summary>
        public bool IsNoDateVisible
        {
            get
            {
                return _isNoDateVisible;
            }
            private set
            {
                _isNoDateVisible = value;
                RaisePropertyChanged(nameof(IsNoDateVisible));
            }
        }
        public bool IsDuplicate
        {
            get
            {
                return _isDuplicate;
            }
            private set
            {
                _isDuplicate = value;
                RaisePropertyChanged(nameof(IsDuplicate));
            }
        }
        public bool IsDDopen
        {
            get
            {
                return _isDDopen;
            }
            set
            {
                _isDDopen = value;
                RaisePropertyChanged(nameof(IsDDopen));
            }
        }
        public string MountingPositionDescription
        {
            get
            {
                return _mountingPositionDescription;
            }
            private set
            {
                _mountingPositionDescription = value;
                RaisePropertyChanged(nameof(MountingPositionDescription));
            }
        }

        [RestorableState]
        public int SelectedDepotId
        {
            get
            {
                return _selectedDepotId;
            }
            private set
            {
                _selectedDepotId = value;
                RaisePropertyChanged(nameof(SelectedDepotId));
            }
        }

        public int SelectMountingPositionCount
        {
            get
            {
                return this._selectMountingPositionCount;
            }
            set
            {
                this._selectMountingPositionCount = value;
                RaisePropertyChanged(nameof(SelectMountingPositionCount));
            }
        }

        /// <summary>
        /// SetProperty raises PropertyChanged only when the vehicle number actually changes.
        /// </summary>
        public string SelectedVehicleNumber
        {
            get
            {
                return _selectedVehicleNumber;
            }
            private set
            {
                SetProperty(ref _selectedVehicleNumber, value);
            }
        }

        public List<FleetNewTire> FleetNewTires
        {
            get
            {
                return _fleetNewTires;
            }
            private set
            {
                _fleetNewTires = value;
                RaisePropertyChanged(nameof(FleetNewTires));
            }
        }
        public List<FleetRetread> FleetRetreads
        {
            get
            {
                return _fleetRetreads;
            }
            private set
            {
                _fleetRetreads = value;
                RaisePropertyChanged(nameof(FleetRetreads));
            }
        }

        public IReadOnlyCollection<Damage> Damages
        {
            get
            {
                return _damages;
            }
            private set
            {
                _damages = value;
                RaisePropertyChanged(nameof(Damages));
            }
        }

        /// <summary>
        /// SensorDatas and SensorsList are two separate SensorData lists with independent
        /// notifications. SelectedSensorDataId holds an id string, not a list item.
        /// </summary>
        public List<SensorData> SensorDatas
        {
            get
            {
                return _sensorDatas;
            }
            set
            {
                _sensorDatas = value;
                RaisePropertyChanged(nameof(SensorDatas));
            }
        }

        public List<SensorData> SensorsList
        {
            get
            {
                return _sensorsList;

            }
            set
            {
                _sensorsList = value;
                RaisePropertyChanged(nameof(SensorsList));
            }
        }

        public string SelectedSensorDataId
        {
            get { return _selectedsensorDataId; }
            set
            {
                _selectedsensorDataId = value;
                RaisePropertyChanged(nameof(SelectedSensorDataId));
            }
        }


        public Damage SelectedDamageName
        {
            get
            {
                return _selectedDamage;
            }
            set
            {
                // Acts only when the selection actually changes. The display name follows the
                // damage, becoming null when cleared, and CreateDamageCondition runs, so
                // reselecting the same damage does nothing.
                if (SetProperty(ref _selectedDamage, value))
                {
                    SelectedDamageDisplayName = value?.DisplayName;
                    CreateDamageCondition();
                }
            }
        }

        public int SelectedDamageId
        {
            get
            {
                return _selectedDamageId;
            }
            private set
            {
                _selectedDamageId = value;
                RaisePropertyChanged(nameof(SelectedDamageId));
            }
        }

        public int SelectedCasingId
        {
            get
            {
                return _selectedCasingId;
            }
            private set
            {
                _selectedCasingId = value;
                RaisePropertyChanged(nameof(SelectedCasingId));
            }
        }

        public FleetNewTire SelectedCasing
        {
            get
            {
                return selectedCasing;
            }
            set
            {
                // The product name is copied only for a non-null casing; setting null leaves the
                // previous name in SelectedCasingProductName.
                SetProperty(ref selectedCasing, value);

                if (value != null)
                {
                    SelectedCasingProductName = selectedCasing.ProductName;
                }
            }
        }

        public string SelectedCasingProductName
        {
            get
            {
                return selectedCasingProductName;
            }
            set
            {
                // Both product names feed SelectedCasingValueForCollapsedView, so each one raises
                // it when its own value changes.
                if (SetProperty(ref selectedCasingProductName, value))
                {
                    RaisePropertyChanged(nameof(SelectedCasingValueForCollapsedView));
                }
            }
        }

        public string SelectedRetreadProductName
        {
            get
            {
                return _selectedRetreadProductName;
            }
            set
            {
                if (SetProperty(ref _selectedRetreadProductName, value))
                {
                    RaisePropertyChanged(nameof(SelectedCasingValueForCollapsedView));
                }
            }
        }

        public FleetRetread SelectedRetread
        {
            get
            {
                return _selectedRetread;
            }
            private set
            {
                _selectedRetread = value;
                // A null retread leaves SelectedRetreadProductName as it was; IsRetreadOn clears
                // the name itself.
                if (_selectedRetread != null)
                {
                    SelectedRetreadProductName = _selectedRetread.ProductName;
                }
                RaisePropertyChanged(nameof(SelectedRetread));
            }
        }

        public int SelectedRetreadId
        {
            get
            {
                return _selectedRetreadId;
            }
            private set
            {
                _selectedRetreadId = value;
                RaisePropertyChanged(nameof(SelectedRetreadId));
            }
        }

        /// <summary>
        /// Assigning this re-evaluates SaveInspectionCommand's CanExecute. SaveInspectionCommand
        /// must therefore already exist whenever this is set, or the setter throws a
        /// NullReferenceException.
        /// </summary>
        [RestorableState]
        public UntrackedInspection UntrackedInspection
        {
            get
            {
                return _untrackedInspectionProp;
            }
            private set
            {
                _untrackedInspectionProp = value;
                this.SaveInspectionCommand.RaiseCanExecuteChanged();
                RaisePropertyChanged(nameof(UntrackedInspection));
            }
        }

        /// <summary>
        /// Used on the binding(interface) of mobile untracked inspection
        /// </summary>
        [RestorableState]
        public UntrackedInspectionDetail UntrackedInspectionDetail
        {
            get
            {
                return _untrackedInspectionDetail;
            }
            // Replacing the detail object only raises PropertyChanged; the Str* text properties
            // keep their own backing strings and are not refreshed from it here.
            set { SetProperty(ref _untrackedInspectionDetail, value); }
        }

        /// <summary>
        /// Is External Valve required
        /// </summary>
        [RestorableState]
        public bool IsExtValveRequired
        {
            get
            {
                return _isExtValveRequired;
            }
            private set
            {
                // ShowExtValve is raised only when the requirement actually changes.
                if (SetProperty(ref _isExtValveRequired, value))
                {
                    RaisePropertyChanged(nameof(ShowExtValve));
                }
            }
        }

        [RestorableState]
        public int NewTireId
        {
            get
            {
                return _newTireId;
            }
            private set
            {
                _newTireId = value;
                RaisePropertyChanged(nameof(NewTireId));
            }
        }

        [RestorableState]
        public int NewRetreadId
        {
            get
            {
                return _newRetreadId;
            }
            private set
            {
                _newRetreadId = value;
                RaisePropertyChanged(nameof(NewRetreadId));
            }
        }

        /// <summary>
        /// SuggestedServices and SuggestedServiceList are distinct collections of different element
        /// types; SelectedSuggestedServices holds a string, not an item.
        /// </summary>
        public IReadOnlyCollection<SuggestedServices> SuggestedServices
        {
            get
            {
                return _suggestedServices;
            }
            set
            {
                _suggestedServices = value;
                RaisePropertyChanged(nameof(SuggestedServices));
            }
        }

        public string SelectedSuggestedServices
        {
            get
            {
                return _selectedSuggestedServices;
            }
            set
            {
                _selectedSuggestedServices = value;
                RaisePropertyChanged(nameof(SelectedSuggestedServices));
            }
        }

        public IReadOnlyCollection<SuggestedService> SuggestedServiceList
        {
            get
            {
                return _suggestedServiceList;
            }
            set
            {
                _suggestedServiceList = value;
                RaisePropertyChanged(nameof(SuggestedServiceList));
            }
        }

        public string SelectedDamageDisplayName
        {
            get
            {
                return _selectedDamageDisplayName;
            }
            set
            {
                _selectedDamageDisplayName = value;
                RaisePropertyChanged(nameof(SelectedDamageDisplayName));
            }
        }

        /// <summary>
        /// Exact, case-sensitive match against "SP"; a null code gives false.
        /// </summary>
        public bool IsSpareTire => CurrentPositionCode == "SP";

        public bool ShowConfirm
        {
            get
            {
                // ShowConfirm and ShowPreviousNextPositionButton are never both true. Both need
                // IsShowInspectionDetailsEdit, but they require opposite values of
                // IsMultipleMountingPositionSelected.
                return (IsShowInspectionDetailsEdit && !IsMultipleMountingPositionSelected);
            }
        }
        public bool ShowPreviousNextPositionButton
        {
            get
            {
                // The spare position hides the previous and next buttons even in edit mode.
                return (IsShowInspectionDetailsEdit && IsMultipleMountingPositionSelected && !IsSpareTire);
            }
        }

        public bool ShowRetreadLayout
        {
            get
            {
                return ShowCasingLayout && IsRetreadOn;
            }
        }

        public bool ShowSerialLayout
        {
            get
            {
                return ShowCasingLayout && IsMultipleMountingPositionSelected;
            }
        }

        public bool ShowPressureBtn
        {
            // Comparing with true treats a null IsTireMaticsEquippedVehicle as false, if that
            // property is nullable.
            get { return IsTireMaticsEquippedVehicle == true && IsMultipleMountingPositionSelected; }
        }
        public bool ShowPressureRefresh
        {
            get { return IsTireMaticsEquippedVehicle == true && IsShowPressureRefresh && IsMultipleMountingPositionSelected; }
        }

        public bool ShowExtValve
        {
            get { return IsExtValveRequired && IsMultipleMountingPositionSelected; }
        }

        /// <summary>
        /// Always returns false.
        /// </summary>
        public bool ViewWillClose
        {
            get { return false; }
        }

        public string CurrentSelectedPosition
        {
            get
            {
                // Shows the current position name while IsMultipleMountingPositionSelected is
                // true, and the localized multiple-positions label otherwise.
                return IsMultipleMountingPositionSelected ? CurrentPosition : MultiplePositionsText;
            }
        }

        /// <summary>
        /// In landscape the large layout always shows; in portrait it shows only while the detail
        /// editor is hidden. For example, portrait with IsShowInspectionDetailsEdit true gives
        /// false.
        /// </summary>
        public bool ShowLargeVehicleLayout
        {
            get
            {
                if (IsLandscape)
                    return IsLandscape;
                else
                    return !IsShowInspectionDetailsEdit;
            }
        }

        /// <summary>
        /// A null Vehicle gives false through the null-coalescing fallback.
        /// </summary>
        public bool IsVehicleAllowSpareTracking => this.Vehicle?.AllowSpareTracking ?? false;

        /// <summary>
        /// Always false in landscape. In portrait it is false only when the current code is "SP"
        /// and IsMultipleMountingPositionSelected is true; a non-spare position in portrait gives
        /// true.
        /// </summary>
        public bool HideSpareTire => (!IsSpareTire || !IsMultipleMountingPositionSelected) && !IsLandscape;

        /// <summary>
        /// True for a non-spare position while IsMultipleMountingPositionSelected holds; raised
        /// from CurrentPositionCode's setter.
        /// </summary>
        public bool ShowVehicleInfoGroup => IsMultipleMountingPositionSelected && !IsSpareTire;

        /// <summary>
        /// Callbacks that take the selected item as an object; their private setters mean only this
        /// view model assigns them.
        /// </summary>
        public Action<object> DamageSelectedAction { get; private set; }
        public Action<object> SuggestedServicesSelectedAction { get; private set; }
        public Action<object> SensorDatasSelectedAction { get; private set; }


        #region Commands
        /// <summary>
        /// Commands bound by the view. Those with public setters can be replaced from outside; the
        /// ones with private setters only by this class.
        /// </summary>
        public MvxCommand SaveInspectionCommand { get; set; }
        public MvxAsyncCommand ModifyNotesCommand { get; set; }
        public MvxAsyncCommand AddCommand { get; set; }
        public MvxCommand DamageSelectedCommand { get; set; }
        public MvxCommand ReTreadToggleSwitchToggledCommand { get; set; }
        public MvxCommand MoveNextCommand { get; set; }
        public MvxCommand MovePreviousCommand { get; set; }
        public IMvxCommand ShowDetailsCommand { get; set; }
        public MvxCommand SensorLockCommand { get; set; }
        public MvxCommand PressureLockCommand { get; set; }
        public MvxCommand MultipleSelectionCommand { get; set; }
        public IMvxAsyncCommand SensorSearchCommand { get; set; }
        public MvxCommand ScanRFIDCommand { get; set; }
        public IMvxCommand ShowConditionsCommand { get; set; }
        public IMvxCommand ReadPressureValueFromLdlCommand { get; set; }
        public IMvxAsyncCommand TakePhotoCommand { get; set; }
        public IMvxCommand ToggleShowCasingLayoutCommand { get; private set; }
        public IMvxAsyncCommand SelectCasingCommand { get; private set; }
        public IMvxAsyncCommand SelectRetreadProductCommand { get; private set; }
        public IMvxAsyncCommand SelectSuggestedServicesCommand { get; private set; }
        public IMvxCommand MissingValveCapCommand { get; private set; }
        public IMvxCommand ReplacedValveCapCommand { get; private set; }
        public IMvxCommand MissingExtValveCapCommand { get; private set; }
        public IMvxCommand ReplacedExtValveCapCommand { get; private set; }
        #endregion
        #endregion Public Properties

        #region label
        public string CloseMenuText
        {
            get
            {
                // Each label is looked up through ResourceLoader on every get, not cached.
                return this.ResourceLoader.GetString("Close");
            }
        }
        public string ChooseMultiplePositionText
        {
            get
            {
                return this.ResourceLoader.GetString("ChoosePosition");
            }
        }
        public string PullPointText
        {
            get
            {
                return this.ResourceLoader.GetString("PullPointTextBlock");
            }
        }
        public string TargetText
        {
            get
            {
                // TargetText and PressureText both read the "Pressure" resource.
                return this.ResourceLoader.GetString("Pressure");
            }
        }
        public string CasingLabel
        {
            get
            {
                return this.ResourceLoader.GetString("Casing");
            }
        }
        public string DepthText
        {
            get
            {
                return this.ResourceLoader.GetString("Depth");
            }
        }
        public string RetreadText
        {
            get
            {
                return this.ResourceLoader.GetString("Retread");
            }
        }
        public string TimesRetreadText
        {
            get
            {
                return this.ResourceLoader.GetString("TimesRetreaded");
            }
        }
        public string SerialLabel
        {
            get
            {
                return this.ResourceLoader.GetString("SerialNumber");
            }
        }
        public string IsRegroovedText
        {
            get
            {
                return this.ResourceLoader.GetString("IsRegrooved");
            }
        }
        public string PressureText
        {
            get
            {
                return this.ResourceLoader.GetString("Pressure");
            }
        }
        public string IVText
        {
            get
            {
                return this.ResourceLoader.GetString("IV");
            }
        }
        public string SensorIdText
        {
            get
            {
                return this.ResourceLoader.GetString("SensorId");
            }
        }
        public string ValveCapText
        {
            get
            {
                return this.ResourceLoader.GetString("ValveCap");
            }
        }
        public string ExtValueText
        {
            get
            {
                return this.ResourceLoader.GetString("ExtValve");
            }
        }
        public string ConditionText
        {
            get
            {
                return this.ResourceLoader.GetString("Condition");
            }
        }
        public string SuggestionText
        {
            get
            {
                return this.ResourceLoader.GetString("SuggestedServices");
            }
        }
        public string MissingText
        {
            get
            {
                return this.ResourceLoader.GetString("Missing");
            }
        }
        public string ReplacedText
        {
            get
            {
                return this.ResourceLoader.GetString("Replaced");
            }
        }
        public string ConfirmText
        {
            get
            {
                return this.ResourceLoader.GetString("Confirm");
            }
        }
        public string MultiplePositionsText
        {
            get
            {
                return this.ResourceLoader.GetString("MultiplePositions");
            }
        }
        public string PlaceHolderText
        {
            get
            {
                // The only label not taken from resources: a fixed two-dash placeholder.
                return "--";
            }
        }
        public string SpareText
        {
            get
            {
                // Upper-cased with the current culture; the null-conditional keeps a null lookup
                // result as null instead of throwing.
                return this.ResourceLoader.GetString("Spare")?.ToUpper();
            }
        }
        #endregion
        #region Icon
        public string SaveIcon
        {
            get
            {
                // Each icon property returns a fixed one-character string for the view to bind.
                return "\uF00C";
            }
        }
        public string BackArrowIcon
        {
            get
            {
                return "\uF060";
            }
        }
        public string CameraIcon
        {
            get
            {
                return "\uF030";
            }
        }
        public string ImagesIcon
        {
            get
            {
                return "\uF302";
            }
        }
        public string EmptyCommentIcon
        {
            get
            {
                return "\uF4A8";
            }
        }
        public string CommentIcon
        {
            get
            {
                return "\uF4A4";
            }
        }
        #endregion
        #region Interface Methods

        /// <summary>
        /// MvvmCross calls this with the navigation parameter before initialization. It stores the
        /// args and caches IsNewInspection, so the parameter must not be null.
        /// </summary>
        public void Prepare(UntrackedInspectionDetailsArgs parameter)
        {
            navigationArgs = parameter;
            isNewInspection = navigationArgs.IsNewInspection;
        }

        /// <summary>
        /// async void as the override requires: the caller does not wait, and the STE connect
        /// continues after ViewAppeared returns.
        /// </summary>
        public override async void ViewAppeared()
        {
            base.ViewAppeared();

            // The LDL status handler is attached before connecting, so status changes during the
            // connect reach LdlDongleConnectionStatusChanged.
            SubscribeToLdlServiceEvents();
            LdlDongleConnectionViewModel.SubscribeToAllLdlServiceEvents();
            ConnectLdlDongle();

            // STE service events are subscribed only after the connect attempt has finished.
            await SteDongleConnectionViewModel.ConnectToSteDongleAsync();
            SteDongleConnectionViewModel.SubscribeToAllSteServiceEvents();
        }

        /// <summary>
        /// Undoes ViewAppeared's subscriptions; the STE dongle is disconnected before its events
        /// are unsubscribed.
        /// </summary>
        public override void ViewDisappeared()
        {
            base.ViewDisappeared();

            LdlDongleConnectionViewModel.UnsubscribeToAllLdlServiceEvents();
            UnsubscribeToLdlServiceEvents();

            SteDongleConnectionViewModel.DisconnectFromSteDongle();
            SteDongleConnectionViewModel.UnsubscribeToAllSteServiceEvents();
        }


        public void SubscribeToLdlServiceEvents()
        {
            // Android only. Detaching first means repeated ViewAppeared calls leave exactly one
            // subscription, since removing a handler that is not attached does nothing.
            if (ApplicationHelper.SelectedPlatform == ApplicationHelper.ApplicationPlatform.Android)
            {
                UnsubscribeToLdlServiceEvents();
                LdlDongleConnectionViewModel.ConnectionStatusChanged += LdlDongleConnectionStatusChanged;
            }
        }

        public void UnsubscribeToLdlServiceEvents()
        {
            // Uses the same platform check as subscribing, so on other platforms both calls do
            // nothing.
            if (ApplicationHelper.SelectedPlatform == ApplicationHelper.ApplicationPlatform.Android)
            {
                LdlDongleConnectionViewModel.ConnectionStatusChanged -= LdlDongleConnectionStatusChanged;
            }
        }
        /// <summary>
        /// Unsubscribes each messenger token that is set and then nulls it, so a second call skips
        /// everything and a later subscription starts from null.
        /// </summary>
        private void UnsubscribeMessages()
        {
            if (token != null)
            {
                _messenger.Unsubscribe<VehicleControlMessage>(token);
                token = null;
            }
            if (bluetoothLEtoken != null)
            {
                _messenger.Unsubscribe<BluetoothLEMessageReceived>(bluetoothLEtoken);
                bluetoothLEtoken = null;
            }
            if (registerNewTiretoken != null)
            {
                _messenger.Unsubscribe<RegisterTireMessage>(registerNewTiretoken);
                registerNewTiretoken = null;
            }

            if (RFIDtoken != null)
            {
                _messenger.Unsubscribe<RFIDMessage>(RFIDtoken);
                RFIDtoken = null;
            }
        }
        #endregion Interface Methods

    }
}
