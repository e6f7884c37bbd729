/*
 * Holds the bindable state of a single tracked-tire inspection screen: injected services,
 * commands, localized labels, and the tread depth and pressure values the user enters. A new tread
 * depth or pressure value is formatted and written into TrackedTireInspection, as either a fitment
 * value or a last-inspection value depending on IsFitmentInspection. The same value is then passed
 * to a condition object that drives mismatch display. Many setters also raise change notifications
 * for dependent computed properties and re-query command CanExecute, so the view stays in step.
 * TrackedTireInspection and the notified commands must exist before these setters run, because
 * they are dereferenced without null checks.
 */
using Belvabex.Common.App.Core.Utilities;
using Belvabex.Common.App.Core.ViewModels;
using Belvabex.Common.App.Core.ViewModels.Interfaces;
using Belvabex.Common.App.Core.ViewModels.Selection;
using Belvabex.ToolboxTouch.App.Core.Models;
using Belvabex.ToolboxTouch.App.Core.Models.Conditions;
using Belvabex.ToolboxTouch.App.Core.ViewModels.Bluetooth;
using Belvabex.ToolboxTouch.App.Core.ViewModels.Interfaces;
using Belvabex.ToolboxTouch.App.Core.ViewModels.NavigationArgs.Tracker;
using Belvabex.ToolboxTouch.App.Core.ViewModels.Tirematics;
using Belvabex.ToolboxTouch.Domain.Constants;
using Belvabex.ToolboxTouch.Domain.Data;
using Belvabex.ToolboxTouch.Domain.Enums;
using Belvabex.ToolboxTouch.Domain.Exceptions;
using Belvabex.ToolboxTouch.Domain.Helpers;
using Belvabex.ToolboxTouch.Domain.Interfaces.Platform;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services.Formatting;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services.UnitConverter;
using Belvabex.ToolboxTouch.Domain.Model;
using Belvabex.ToolboxTouch.Domain.Model.Interfaces;
using FluentValidation.Results;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels
{
    public partial class TrackerInspectionViewModel : BaseViewModel, IMvxViewModel<TrackerInspectionNavigationArgs>, IMismatchInspection, IVehicleLayoutChooserViewModel, IHasValveCap
    {
        #region Fields

        private const int MAXIMUM_NOTE_LENGTH = 500;

        private readonly IVehicleService _vehicleService;
        private readonly IMasterService _masterService;
        private readonly IFleetService _fleetService;
        private readonly IInspectionService _inspectionService;
        private readonly ITrackedTireService _trackedTireService;
        private readonly IAccountService _accountService;
        private readonly IPlatformService _platformService;
        private readonly IMvxNavigationService navigationService;
        private readonly IPressureFormatService pressureFormatService;
        private readonly ITreadDepthFormatService treadDepthFormatService;
        private readonly IMaintenancePolicyService _maintenancePolicyService;
        private readonly ISelectableObjectFactory selectableObjectFactory;
        private readonly IDialogManager dialogManager;
        private readonly IUnknownTireService unknownTireService;
        private readonly ITireMoveService tireMoveService;
        private readonly IMvxMessenger _messenger;
        private readonly IAnalyticsService analyticsService;
        private readonly IPressureUnitConverterService pressureUnitConverterService;
        private readonly ITreadDepthUnitConverterService treadDepthUnitConverterService;
        private readonly ITirematicsService tirematicsService;
        private readonly IMediaService mediaService;

        /// <summary>
        /// Not readonly, so unlike the injected services above it can be replaced during the view
        /// model's life.
        /// </summary>
        private TirematicsDownloader tirematicsDownloader;
        /// <summary>
        /// Messenger subscription tokens; the subscriptions last only while these tokens are kept
        /// alive, since MvvmCross messenger subscriptions are weakly held by default.
        /// </summary>
        private MvxSubscriptionToken vehicleControlToken;
        private MvxSubscriptionToken bluetoothLEtoken;
        protected int _individualVehicleId;
        protected int _fleetId;
        protected string requestedMountingPositionCodeNavigationArg;
        /// <summary>
        /// Backing field for IsInspectingAllWheelPositions, raised through SetProperty.
        /// </summary>
        private bool isInspectingAllWheelPositions;

        #endregion

        #region Properties

        public BluetoothConnectionViewModel BluetoothConnectionViewModel { get; }

        private TirematicsSensorGeneralViewModel TirematicsSensorGeneralViewModel { get; set; }

        protected HashSet<string> SessionInspections { get; set; }

        protected List<SensorData> SensorDatas { get; set; }

        public IMvxCommand SensorLockCommand { get; set; }
        public IMvxCommand PressureLockCommand { get; set; }
        public IMvxCommand TireIdFieldTapped { get; set; }
        public IMvxAsyncCommand DemountToggleCommand { get; set; }
        public IMvxAsyncCommand LaunchCameraCommand { get; set; }
        public IMvxCommand ShowConditionsCommand { get; set; }
        public IMvxAsyncCommand ModifyCommentsCommand { get; set; }
        public IMvxAsyncCommand SensorSearchCommand { get; set; }

        /// <summary>
        /// Every label below looks up the resource on each read, so the text is not cached and
        /// reflects the current resource set.
        /// </summary>
        public string InaccessibleValveLabelText => ResourceLoader.GetString("IV");

        public string MismatchText => ResourceLoader.GetString("Mismatch");

        public string TireIdLabel => ResourceLoader.GetString("TireID");

        public string PressureLabel => ResourceLoader.GetString("Pressure");

        /// <summary>
        /// Lowercases the resource text before ToTitleCase, because ToTitleCase leaves
        /// all-uppercase words unchanged; for example "DEPTH" becomes "depth" and then "Depth".
        /// </summary>
        private string TitleCasedDepth => UserCultureInfo.TextInfo.ToTitleCase(ResourceLoader.GetString("DepthTextBlock").ToLower());

        /// <summary>
        /// Appends the probe index to the shared title-cased word, so both tread depth labels stay
        /// consistent.
        /// </summary>
        public string TreadDepthOneLabel => TitleCasedDepth +  " 1";

        public string TreadDepthTwoLabel => TitleCasedDepth + " 2";

        public string ConditionsLabel => ResourceLoader.GetString("Condition");

        public string SensorLabel => ResourceLoader.GetString("SensorId");

        public string DemountButtonText => ResourceLoader.GetString("Demount");

        public string TireStatusLabel => ResourceLoader.GetString("Destination");

        public string NotesTitle => ResourceLoader.GetString("Notes");

        public string CloseButtonText => ResourceLoader.GetString("Close");

        public string MissingValveCapText => ResourceLoader.GetString("MissingValveCapAbbreviation");

        public string ReplacedText => ResourceLoader.GetString("Replaced");

        /// <summary>
        /// Uppercased with the current culture's rules.
        /// </summary>
        public string SpareLabel => ResourceLoader.GetString("Spare").ToUpper();

        public string LastLabel => ResourceLoader.GetString("LastValue");

        public string TireTemperatureCoolText => ResourceLoader.GetString("Cool");

        public string TireTemperatureHotText => ResourceLoader.GetString("Hot");

        public string TirematicsPressureFontAwesomeIcon => "\uF8DD";

        /// <summary>
        /// Uses the enum name of the user's preferred pressure unit as the resource key, then
        /// uppercases the localized text.
        /// </summary>
        public string PressureTypeLabel => ResourceLoader.GetString(pressureFormatService.GetPressureUnitByUserPreference().ToString()).ToUpper();

        /// <summary>
        /// The pull point label followed by the user's tread depth unit string in parentheses.
        /// </summary>
        public string PullPointLabel => ResourceLoader.GetString("PullPointTextBlock") + " (" + treadDepthFormatService.GetTreadDepthUnitString() + ")";

        #region Inspection Fields

        protected byte? _preferredMountingPositionDesc { get; set; }

        protected bool IsShowEdit { get; set; }

        protected bool IsImageDirty { get; set; }

        protected IEnumerable<IVehicleStandard> Standards { get; set; }

        protected IVehicleDefaults VehicleDefaults { get; set; }

        protected IEnumerable<VehicleLayoutAxle> VehicleLayoutAxles { get; set; }

        protected OdometerReading SelectedOdometerReading { get; set; }

        protected List<VehicleLayoutMountingPosition> VehicleLayoutMountingPositions { get; set; }

        protected List<DamageGroup> DamageGroups { get; set; }

        protected TrackedTire SelectedTire { get; set; }

        public IVehicleLayoutUserControlViewModel VehicleLayoutViewModel { get; set; }

        /// <summary>
        /// Flattens every damage group into one sequence by treating each group as an IEnumerable
        /// of Damage; DamageGroups must be loaded first or SelectMany throws.
        /// </summary>
        protected IEnumerable<Damage> Damages => DamageGroups.SelectMany(d => d as IEnumerable<Damage>);

        /// <summary>
        /// True only when at least one photo is not flagged deleted; a null inspection or a null
        /// photo collection yields false.
        /// </summary>
        public bool HasInspectionPhotos => TrackedTireInspection?.TrackedTireInspectionPhotos?.Any(photo => !photo.IsDeleted) ?? false;

        /// <summary>
        /// Any Id other than 0 counts as mounted; with a null inspection the lifted comparison null
        /// != 0 is true, so this also reports true.
        /// </summary>
        private bool IsMounted => TrackedTireInspection?.Id != 0;

        /// <summary>
        /// Only positive Ids count as uploaded, so a negative Id is mounted but not uploaded, and a
        /// null inspection gives false.
        /// </summary>
        private bool IsUploaded => TrackedTireInspection?.Id > 0;

        /// <summary>
        /// Decides whether entered values go to the fitment fields or the last-inspection fields.
        /// </summary>
        private bool IsFitmentInspection
        {
            get
            {
                // An unmounted inspection (Id 0) is always a fitment. An uploaded one never is. A
                // mounted but not uploaded one is a fitment only when the selected odometer
                // reading is its fitment reading; for example, Id -3 with odometer Id 12 and
                // FitmentOdometerReadingId 12 gives true.
                return IsMounted ?
                    !IsUploaded && SelectedOdometerReading?.Id == TrackedTireInspection?.FitmentOdometerReadingId :
                    true;
            }
        }

        /// <summary>
        /// The inspection is linked to a tire (TrackedTireId set) but has no Id yet, so the tire
        /// was assigned in this session and can still be cleared.
        /// </summary>
        private bool TireWasMountedDuringTheCurrentInspection => TrackedTireInspection != null && TrackedTireInspection.TrackedTireId != 0 && !IsMounted;
        public bool IsTireIdClearable => TireWasMountedDuringTheCurrentInspection;
        /// Basically -- can the pressure be edited via keyboard or grayed out
        public bool IsPressureUnlockable => CanInputValues && !InaccessibleValve;
        //Should the ability to edit the value be present. (keyboard or inspection value preferred toggle)
        public bool IsPressureTextFieldEnabled => CanInputValues && IsPressureEnabled && !InaccessibleValve;

        /// <summary>
        /// Lock icon follows the same editability test as the pressure text field, so the icon and
        /// the field state never disagree.
        /// </summary>
        public string PressureLockIcon => IsPressureTextFieldEnabled ? "\uF3C1" : "\uF023";
        /// <summary>
        /// Lock icon reflects IsSensorEnabled and is refreshed from that property's setter.
        /// </summary>
        public string SensorLockIcon => IsSensorEnabled ? "\uF3C1" : "\uF023";

        /// <summary>
        /// False when no tire is selected.
        /// </summary>
        public bool IsCurrentTireUnknown => SelectedTire != null && SelectedTire.IsUnknownTire;

        protected Damage SelectedDamage
        {
            get { return _selectedDamage; }
            set
            {
                // SetProperty returns true only on a real change, so the dependent name and valve
                // properties are raised only then.
                if (SetProperty(ref _selectedDamage, value))
                {
                    RaisePropertyChanged(() => SelectedDamageName);
                    RaisePropertyChanged(() => IsInaccessibleValveEnabled);
                }
            }
        }

        /// <summary>
        /// Disabled when no tire name is set or when the selected damage has Id 330; with no damage
        /// selected, null != 330 is true, so the option stays enabled.
        /// </summary>
        public bool IsInaccessibleValveEnabled => CanInputValues && SelectedDamage?.Id != 330;

        /// <summary>
        /// Validation area shows either for ordinary validation errors or for a tread depth
        /// mismatch.
        /// </summary>
        public bool ShouldShowRtdValidation => HasErrors || HasTreadDepthMismatch;

        /// <summary>
        /// Navigation is allowed for an unknown tire being demounted, when no tire is selected or
        /// mounted, or when a tire is present and its required tread depth has been entered.
        /// </summary>
        public bool IsNavigationAllowed =>
            IsTireUnknownAndDemount()
            || !TireHasBeenSelectedOrTireAlreadyMounted()
            || TireHasBeenSelectedOrTireAlreadyMounted() && InspectionContainsTreadDepthValueIfNeeded();

        /// <summary>
        /// Condition objects may be null; HasTreadDepthMismatch checks each before reading
        /// HasMismatch.
        /// </summary>
        public TreadDepthCondition TreadDepthConditionRtd1 { get; set; }

        public TreadDepthCondition TreadDepthConditionRtd2 { get; set; }

        public PressureCondition PressureCondition { get; set; }

        public ValveCapCondition ValveCapCondition { get; set; }

        /// <summary>
        /// Determines if the mismatch text field should be visible.
        ///
        /// This is set to true if any condition has a mismatch.  Any changes to mismatch conditions
        /// should cause this property to be evaluated.
        /// </summary>
        public bool HasTreadDepthMismatch => !IsLoading && ((TreadDepthConditionRtd1 != null && TreadDepthConditionRtd1.HasMismatch) || (TreadDepthConditionRtd2 != null && TreadDepthConditionRtd2.HasMismatch));

        public bool IsInspectingAllWheelPositions
        {
            get { return isInspectingAllWheelPositions; }
            set { SetProperty(ref isInspectingAllWheelPositions, value); }
        }

        #endregion

        #region Change Notification Properties

        /// <summary>
        /// The change notifications for the display string and the Last visibility are raised on
        /// every assignment, even if SetProperty found the value unchanged.
        /// </summary>
        public double? Watermark_RTD1
        {
            get
            {
                return _watermark_RTD1;
            }
            set
            {
                SetProperty(ref _watermark_RTD1, value);
                RaisePropertyChanged(() => Watermark_RTD1Str);
                RaisePropertyChanged(() => IsRtd1LastVisible);
            }
        }

        /// <summary>
        /// Display form of the previous reading; "--" is the text treated as having no previous
        /// value.
        /// </summary>
        public string Watermark_RTD1Str => GetWatermarkString(Watermark_RTD1);

        /// <summary>
        /// The previous reading is shown only while no current value is entered and a previous
        /// value exists.
        /// </summary>
        public bool IsRtd1LastVisible => !FitmentRTD1.HasValue && Watermark_RTD1Str != "--";

        /// <summary>
        /// Same pattern as Watermark_RTD1, for the second tread depth reading.
        /// </summary>
        public double? Watermark_RTD2
        {
            get
            {
                return _watermark_RTD2;
            }
            set
            {
                SetProperty(ref _watermark_RTD2, value);
                RaisePropertyChanged(() => Watermark_RTD2Str);
                RaisePropertyChanged(() => IsRtd2LastVisible);
            }
        } 
        
        public string Watermark_RTD2Str => GetWatermarkString(Watermark_RTD2);

        /// <summary>
        /// Shown only while FitmentRTD2 is empty and the watermark is not "--".
        /// </summary>
        public bool IsRtd2LastVisible => !FitmentRTD2.HasValue && Watermark_RTD2Str != "--";

        /// <summary>
        /// Same pattern for pressure; its Last label depends on FitmentPressure instead of the
        /// tread depth values.
        /// </summary>
        public double? Watermark_Pressure
        {
            get
            {
                return _watermark_pressure;
            }
            set
            {
                SetProperty(ref _watermark_pressure, value);
                RaisePropertyChanged(() => Watermark_PressureStr);
                RaisePropertyChanged(() => IsPressureLastVisible);
            }
        }

        public string Watermark_PressureStr => GetWatermarkString(Watermark_Pressure);

        public bool IsPressureLastVisible => !FitmentPressure.HasValue && Watermark_PressureStr != "--";

        /// <summary>
        /// The tire name gates all value entry, so a new name re-evaluates every command's
        /// CanExecute and the dependent enable flags. The commands must already be created, as they
        /// are called without null checks.
        /// </summary>
        public string TrackedTireFullName
        {
            get { return _trackedTireFullName; }
            set
            {
                SetProperty(ref _trackedTireFullName, value);
                RaisePropertyChanged(() => CanInputValues);
                LaunchCameraCommand.RaiseCanExecuteChanged();
                ModifyCommentsCommand.RaiseCanExecuteChanged();
                ShowConditionsCommand.RaiseCanExecuteChanged();
                SensorSearchCommand.RaiseCanExecuteChanged();
                MissingValveCapCommand.RaiseCanExecuteChanged();
                ValveCapReplacedCommand.RaiseCanExecuteChanged();
                ToggleTireTemperatureCommand.RaiseCanExecuteChanged();
                PressureLockCommand.RaiseCanExecuteChanged();
                RaisePropertyChanged(() => IsPressureTextFieldEnabled);
                RaisePropertyChanged(() => PressureLockIcon);
                RaisePropertyChanged(() => IsInaccessibleValveEnabled);
            }
        }

        /// <summary>
        /// A null or empty tire name blocks all input.
        /// </summary>
        public bool CanInputValues => !string.IsNullOrEmpty(TrackedTireFullName);

        /// <summary>
        /// RTD1 and RTD2 focus are kept mutually exclusive.
        /// </summary>
        public bool IsFocusedRTD1
        {
            get { return _isFocusedRTD1; }
            set
            {
                SetProperty(ref _isFocusedRTD1, value);
                // Writes the other backing field directly, so no change notification is raised for
                // it. For example, with RTD2 focused, setting RTD1 true gives true && false, which
                // clears RTD2; setting false leaves RTD2 as it was.
                _isFocusedRTD2 = IsFocusedRTD2 && !value;
            }
        }

        public bool IsFocusedRTD2
        {
            get { return _isFocusedRTD2; }
            set
            {
                SetProperty(ref _isFocusedRTD2, value);
                // Mirror of the RTD1 rule: focusing RTD2 silently clears RTD1's backing field.
                _isFocusedRTD1 = IsFocusedRTD1 && !value;
            }
        }

        public bool IsUsingProbe
        {
            get { return _isUsingProbe; }
            set { SetProperty(ref _isUsingProbe, value); }
        }

        public string SelectedDamageName => SelectedDamage?.DisplayName;

        public bool IsDemount
        {
            get { return _isDemount; }
            set { SetProperty(ref _isDemount, value); }
        }

        public List<TrackedTireStatus> TireStatuses
        {
            get { return tireStatuses; }
            set { SetProperty(ref tireStatuses, value); }
        }

        public TrackedTireStatus SelectedTireStatus
        {
            get { return _selectedTireStatus; }
            set { SetProperty(ref _selectedTireStatus, value); }
        }

        public string PreviousPosition
        {
            get { return _previousPosition; }
            set { SetProperty(ref _previousPosition, value); }
        }

        public string CurrentPosition
        {
            get { return _currentPosition; }
            set { SetProperty(ref _currentPosition, value); }
        }

        /// <summary>
        /// The spare flag is derived from this code, so it is re-raised on every assignment.
        /// </summary>
        public string CurrentPositionCode
        {
            get { return _currentPositionCode; }
            set
            {
                SetProperty(ref _currentPositionCode, value);
                RaisePropertyChanged(() => IsSpareTire);
            }
        }

        public string NextPosition
        {
            get { return _nextPosition; }
            set { SetProperty(ref _nextPosition, value); }
        }

        #endregion

        #region Vehicle & Inspection

        /// <summary>
        /// Setting the inspection refreshes the tire ID command, the camera command and the valve
        /// cap and temperature flags. TireIdFieldTapped and LaunchCameraCommand must be non-null by
        /// then.
        /// </summary>
        public TrackedTireInspection TrackedTireInspection
        {
            get { return _trackedTireInspection; }
            set
            {
                SetProperty(ref _trackedTireInspection, value);
                TireIdFieldTapped.RaiseCanExecuteChanged();
                LaunchCameraCommand.RaiseCanExecuteChanged();
                RaisePropertyChanged(() => IsTireIdClearable);
                RaisePropertyChanged(() => IsMissingValveCap);
                RaisePropertyChanged(() => IsReplacedValveCap);
                RaisePropertyChanged(() => IsTireTemperatureCool);
            }
        }

        /// <summary>
        /// Entry point for the first tread depth; the value is stored already formatted, so the
        /// getter returns the formatted value rather than the raw input.
        /// </summary>
        public double? FitmentRTD1
        {
            get { return _fitmentRTD1; }
            set
            {
                _fitmentRTD1 = treadDepthFormatService.GetFormattedTreadDepth(value);
                // Fitment inspections keep the value as fitment data; otherwise it becomes the
                // last-inspection reading. TrackedTireInspection must be non-null here.
                if (IsFitmentInspection)
                {
                    TrackedTireInspection.FitmentRtd1 = _fitmentRTD1;
                }
                else
                {
                    TrackedTireInspection.LastInspectionRtd1 = _fitmentRTD1;
                }

                // The condition is updated from the formatted value, so the mismatch check
                // compares what is actually stored.
                UpdateRtd1Condition(_fitmentRTD1);
                RaisePropertyChanged(() => FitmentRTD1);
                // Validation runs only once a tire is selected or already mounted, so an empty
                // screen shows no tread depth errors.
                if (TireHasBeenSelectedOrTireAlreadyMounted())
                    ValidateProperty(nameof(FitmentRTD1));
                RaisePropertyChanged(() => ShouldShowRtdValidation);
                RaisePropertyChanged(() => IsRtd1LastVisible);
            }
        }

        /// <summary>
        /// Same flow as FitmentRTD1, writing to the second tread depth fields and condition.
        /// </summary>
        public double? FitmentRTD2
        {
            get { return _fitmentRTD2; }
            set
            {
                _fitmentRTD2 = treadDepthFormatService.GetFormattedTreadDepth(value);
                if (IsFitmentInspection)
                {
                    TrackedTireInspection.FitmentRtd2 = _fitmentRTD2;
                }
                else
                {
                    TrackedTireInspection.LastInspectionRtd2 = _fitmentRTD2;
                }

                UpdateRtd2Condition(_fitmentRTD2);
                RaisePropertyChanged(() => FitmentRTD2);
                if(TireHasBeenSelectedOrTireAlreadyMounted())
                    ValidateProperty(nameof(FitmentRTD2));
                RaisePropertyChanged(() => ShouldShowRtdValidation);
                RaisePropertyChanged(() => IsRtd2LastVisible);
            }
        }

        public double? FitmentPressure
        {
            get { return _fitmentPressure; }
            set
            {
                // A value is converted through the user's pressure preference; null passes through
                // unchanged, which clears the stored pressure.
                _fitmentPressure = value.HasValue ? pressureFormatService.GetPressureByUserPreference(value.GetValueOrDefault()) : value;

                // Routed the same way as tread depth, to FitmentPressure or
                // LastInspectionPressure, and TrackedTireInspection must be non-null here.
                if (IsFitmentInspection)
                {
                    TrackedTireInspection.FitmentPressure = _fitmentPressure;
                }
                else
                {
                    TrackedTireInspection.LastInspectionPressure = _fitmentPressure;
                }

                UpdatePressureCondition(_fitmentPressure);
                RaisePropertyChanged(() => FitmentPressure);
                RaisePropertyChanged(() => IsPressureLastVisible);
                // Any assignment marks the pressure as not coming from Tirematics. Code that
                // stores a sensor reading must therefore set IsPressureFromTirematics back to true
                // after setting this property.
                IsPressureFromTirematics = false;
            }
        }

        /// <summary>
        /// Measured Tire Pressure Value of the eTRM Sensor Attached to the Tire
        /// </summary>
        protected double? TPMSPressure { get; set; }

        protected bool IsMountingPositionDirty
        {
            get { return isMountingPositionDirty; }
            set { SetProperty(ref isMountingPositionDirty, value); }
        }

        public Depot SelectedDepot { get; set; }

        /// <summary>
        /// Besides storing the vehicle, copies its number into the display text and the title, and
        /// copies its Tirematics flag.
        /// </summary>
        protected Vehicle SelectedVehicle
        {
            get { return _selectedVehicle; }
            set
            {
                SetProperty(ref _selectedVehicle, value);

                // Assigning null clears the vehicle but leaves the number text, title and
                // Tirematics flag at their previous values.
                if (value != null)
                {
                    SelectedVehicleNumberText = value.Number;
                    IsTireMaticsEquippedVehicle = value.IsTirematicsEquipped;
                    Title = value.Number;
                }

            }
        }

        public string SelectedSensorDataId
        {
            get { return _selectedSensorDataId; }
            set { SetProperty(ref _selectedSensorDataId, value); }
        }

        public bool IsSensorEnabled
        {
            get { return _isSensorEnabled; }
            set
            {
                // Dependents are raised only on a real change; the null-conditional call lets this
                // run before SensorSearchCommand is created.
                if(SetProperty(ref _isSensorEnabled, value))
                {
                    SensorSearchCommand?.RaiseCanExecuteChanged();
                    RaisePropertyChanged(() => SensorLockIcon);
                }
            }
        }

        public string SelectedVehicleNumberText
        {
            get { return _selectedVehicleNumberText; }
            set { SetProperty(ref _selectedVehicleNumberText, value); }
        }

        public bool IsDemountVisible
        {
            get { return _isDemountVisible; }
            set { SetProperty(ref _isDemountVisible, value); }
        }

        public bool UseQRCode
        {
            // Read from the current user on each access, so CurrentUser must be set whenever the
            // view binds this.
            get { return _accountService.CurrentUser.UseQRCode; }
        }

        /// <summary>
        /// Returns a TreadDepthUnit that represents the user's selected measurment standard.
        /// </summary>
        public TreadDepthUnit TreadDepthUnit => _accountService.CurrentUser.TreadDepthEnum;

        /// <summary>
        /// Returns a PressureUnit that represents the user's selected measurment standard.
        /// </summary>
        public PressureUnit PressureUnit => _accountService.CurrentUser.PressureUnitEnum;

        /// <summary>
        /// Private toggle behind the pressure lock; always re-raises the text-field enable flag and
        /// the icon, because both depend on it.
        /// </summary>
        private bool IsPressureEnabled
        {
            get { return _isPressureEnabled; }
            set
            {
                SetProperty(ref _isPressureEnabled, value);
                RaisePropertyChanged(() => IsPressureTextFieldEnabled);
                RaisePropertyChanged(() => PressureLockIcon);
            }
        }

        public bool IsTireMaticsEquippedVehicle
        {
            get { return _isTireMaticsEquippedVehicle; }
            set { SetProperty(ref _isTireMaticsEquippedVehicle, value); }
        }

        #endregion

        /// <summary>
        /// Backing fields for the notifying properties above; set them only through those
        /// properties, or the dependent notifications and inspection updates are skipped.
        /// </summary>
        private double? _watermark_RTD1;
        private double? _watermark_RTD2;
        private double? _watermark_pressure;
        private string _trackedTireFullName;
        private bool _isFocusedRTD1;
        private bool _isFocusedRTD2;
        private bool _isUsingProbe;
        private Damage _selectedDamage;
        private bool _isDemount;
        private List<TrackedTireStatus> tireStatuses;
        private TrackedTireStatus _selectedTireStatus;
        private string _previousPosition;
        private string _currentPosition;
        private string _currentPositionCode;
        private string _nextPosition;
        private TrackedTireInspection _trackedTireInspection;
        private double? _fitmentRTD1;
        private double? _fitmentRTD2;
        private double? _fitmentPressure;
        private bool isMountingPositionDirty;
        private Vehicle _selectedVehicle;
        private string _selectedSensorDataId;
        private string _selectedVehicleNumberText;
        private bool _isDemountVisible;
        private bool _isPressureEnabled;
        private bool _isTireMaticsEquippedVehicle;
        #endregion
    }

}
