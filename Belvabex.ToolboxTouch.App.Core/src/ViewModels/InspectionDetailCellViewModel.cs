/*
 * Backs one tire-position cell of a yard-check inspection. It wraps an inspection detail record
 * and takes pressure and tread-depth input through unit format services. It keeps condition
 * objects and validation flags in step with that input and reports an overall inspection status.
 * Commands and the read-only and performance-tracking flags are read from a swappable state
 * object, so calling one of the Set...State methods changes which commands the view binds to.
 * Pressure can come from a tire sensor and be locked; locking, the inaccessible-valve flag and the
 * Pressure setter all call into one another, so the order of those calls matters. Partner (dual)
 * readings are pushed in from outside to drive mismatch checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Belvabex.Common.App.Core;
using Belvabex.Common.App.Core.Utilities;
using Belvabex.Common.App.Core.ViewModels.Interfaces;
using Belvabex.ToolboxTouch.App.Core.Command.YardCheck;
using Belvabex.ToolboxTouch.App.Core.Models.Conditions;
using Belvabex.ToolboxTouch.App.Core.ModelExtensionMethods;
using Belvabex.ToolboxTouch.App.Core.ViewModels.Interfaces;
using Belvabex.ToolboxTouch.App.Core.ViewModels.NavigationArgs;
using Belvabex.ToolboxTouch.App.Core.ViewModels.Selection;
using Belvabex.ToolboxTouch.App.Core.ViewModels.Selection.Models;
using Belvabex.ToolboxTouch.App.Core.ViewModels.YardCheck;
using Belvabex.ToolboxTouch.App.Core.ViewModels.YardCheck.Inspections.InspectionDetail.States;
using Belvabex.ToolboxTouch.App.Core.ViewModels.YardCheck.PerformanceTracking.Args;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services.Formatting;
using Belvabex.ToolboxTouch.Domain.Model;
using Belvabex.ToolboxTouch.Domain.Model.Interfaces;
using Belvabex.ToolboxTouch.Domain.PerformanceTracking.Model;
using MvvmCross.Commands;
using MvvmCross.ViewModels;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels
{
    /// <summary>
    /// PressureCondition, TreadDepthCondition, ValveCapCondition, InspectionGroup and
    /// InspectionDetail are assigned from outside and are read without null checks by several
    /// members, so they are expected to be set before bindings read them.
    /// </summary>
    public class InspectionDetailCellViewModel : MvxNotifyPropertyChanged, IMismatchInspection
    {
        /// <summary>
        /// Passed to the text input dialog in ModifyNotes as the maximum note length.
        /// </summary>
        const int MAXIMUM_NOTE_LENGTH = 200;

        readonly IResourceLoader resourceLoader;
        readonly MvvmCross.Navigation.IMvxNavigationService navigationService;
        private readonly IAccountService accountService;
        private readonly IMasterService masterService;
        private readonly IPressureFormatService pressureFormatService;
        private readonly ITreadDepthFormatService treadDepthFormatService;
        private readonly IDialogManager dialogManager;
        /// <summary>
        /// Snapshot copied from the first InspectionDetail assigned; IsDirty compares the live
        /// record against it.
        /// </summary>
        private UntrackedInspectionDetail originalInspectionDetail;
        private UntrackedInspectionDetail inspectionDetail;
        private UntrackedVehicleInspectionGroup inspectionGroup;
        private VehicleAxleDetail axleDetail;
        private string conditionsValueText;
        private bool isCurrentInspection;
        private bool isUsingProbe;
        private bool isFocusedTreadDepth;
        private bool isFocusedPressure;
        private bool hasPressureMismatch;
        private bool isPressureFromTirematics;
        private bool isPressureLockable;
        private bool isPressureLocked;
        private IVehicleStandard standard;
        private Damage damage;
        private VehicleLayoutAxle vehicleLayoutAxle;
        private string mountingPositionLabel;
        private string permittedTireSizeLabel;
        /// <summary>
        /// Both validity flags start true, so no required-field error shows until ValidateForSave
        /// has run.
        /// </summary>
        private bool isPressureValid = true;
        private bool isTreadDepthValid = true;
        private PerformanceTrackingStatus performanceTrackingStatus;
        /// <summary>
        /// Current behaviour object; commands, IsReadonly and the performance-tracking flags are
        /// read through it on every access.
        /// </summary>
        private IInspectionDetailState state;

        public InspectionDetailCellViewModel(
            IResourceLoader resourceLoader, 
            MvvmCross.Navigation.IMvxNavigationService navigationService, 
            IAccountService accountService, 
            IMasterService masterService, 
            IPressureFormatService pressureFormatService,
            ITreadDepthFormatService treadDepthFormatService,
            IDialogManager dialogManager)
        {
            this.resourceLoader = resourceLoader;
            this.navigationService = navigationService;
            this.accountService = accountService;
            this.masterService = masterService;
            this.pressureFormatService = pressureFormatService;
            this.treadDepthFormatService = treadDepthFormatService;
            this.dialogManager = dialogManager;
            // Starts editable without performance tracking; each Set...State call below builds a
            // fresh command set through GetBaseNonReadOnlyStateCommands.
            state = new NonPerformanceTrackingState( GetBaseNonReadOnlyStateCommands() );
        }

        public void SetReadOnlyState()
        {
            // No command set is passed, so the read-only state provides its own commands.
            state = new ReadOnlyState();
            // Command and flag properties are computed from state, so bindings only pick up the
            // swap through these notifications.
            RaiseStateProperties();
        }

        public void SetNotRegisteredPerformanceTrackingState()
        {
            state = new NotRegisteredPerformanceTrackingState( this, masterService, navigationService, GetBaseNonReadOnlyStateCommands() );
            RaiseStateProperties();
        }

        public void SetActivePerformanceTrackingState()
        {
            state = new ActivePerformanceTrackingState( this, navigationService, GetBaseNonReadOnlyStateCommands() );
            RaiseStateProperties();
        }

        /// <summary>
        /// In this class it is only used to fetch the fleet id for performance tracking.
        /// </summary>
        public IBaseYardCheckInspectionViewModel ParentViewModel { get; set; }

        public bool ShouldShowPerformanceTracking => state.ShouldShowPerformanceTracking;

        public bool IsReadonly => state.IsReadonly;

        public PerformanceTrackingStatus PerformanceTrackingStatus
        {
            get => performanceTrackingStatus;
            set => SetProperty(ref performanceTrackingStatus, value);
        }

        /// <summary>
        /// Wraps the standard's pressure in parentheses, e.g. 100 gives "(100)"; Standard has to be
        /// set before this is read.
        /// </summary>
        public string RecommendedPressureString => $"({ standard.Pressure })";

        public string RecommendedPullPointString => $"({ standard.Pullpoint })";

        public bool HasPressureCondition
        {
            // A read-only cell with one pressure warning gives true, while the same cell in an
            // editable state gives false whatever the counts are.
            get => IsReadonly && (PressureCondition.WarningConditionCount > 0 || PressureCondition.CriticalConditionCount > 0);
        }

        public bool HasPullPointCondition
        {
            get => IsReadonly && (TreadDepthCondition.WarningConditionCount > 0 || TreadDepthCondition.CriticalConditionCount > 0);
        }

        public string PermittedTireSizeLabel
        {
            get => permittedTireSizeLabel;
            set => SetProperty(ref permittedTireSizeLabel, value);
        }

        public string MountingPositionLabel
        {
            get => mountingPositionLabel; set => SetProperty(ref mountingPositionLabel, value);
        }

        /// <summary>
        /// A missing axle detail counts as no auto-inflation.
        /// </summary>
        public bool IsAutoInflate => AxleDetail?.AutoInflation ?? false;

        public bool IsCurrentInspection { get => isCurrentInspection; set => SetProperty(ref isCurrentInspection, value); }

        public bool IsUsingProbe { get => isUsingProbe; set => SetProperty(ref isUsingProbe, value); }

        public bool IsFocusedTreadDepth { get => isFocusedTreadDepth; set => SetProperty(ref isFocusedTreadDepth, value); }

        public bool IsFocusedPressure { get => isFocusedPressure; set => SetProperty(ref isFocusedPressure, value); }

        public VehicleLayoutMountingPosition MountingPosition { get; set; }

        public IMvxCommand MissingValveCapCommand => state.MissingValveCapCommand;

        public IMvxCommand ReplacedCommand => state.ReplacedCommand;

        public IMvxAsyncCommand LaunchConditionsCommand => state.LaunchConditionsCommand;

        public IMvxAsyncCommand LaunchCameraCommand => state.LaunchCameraCommand;

        public IMvxAsyncCommand ModifyNotesCommand => state.ModifyNotesCommand;

        public IMvxAsyncCommand LaunchPerformanceTrackingCommand => state.DoPerformanceTrackingCommand;

        public IMvxCommand TogglePressureLockCommand => state.TogglePressureLockCommand;

        public string ConditionsValueText
        {
            get => conditionsValueText;
            set => SetProperty(ref conditionsValueText, value);
        }

        public UntrackedInspectionDetail InspectionDetail
        {
            get => inspectionDetail;
            set
            {
                // Only the first assignment is copied. Later assignments keep the first snapshot,
                // so IsDirty keeps measuring changes from the first record.
                originalInspectionDetail = originalInspectionDetail ?? value.Copy();
                SetProperty(ref inspectionDetail, value);
            }
        }

        public UntrackedVehicleInspectionGroup InspectionGroup
        {
            get => inspectionGroup;
            set => SetProperty(ref inspectionGroup, value);
        }

        public string ConditionsLabelText => resourceLoader.GetString("Conditions");

        public string MissingValveCapText => resourceLoader.GetString("MissingValveCapAbbreviation");

        public string ReplacedText => resourceLoader.GetString("Replaced");

        public string TreadDepthPlaceholder
        {
            get
            {
                var treadDepthLabel = resourceLoader.GetString("DepthTextBlock").ToLower();
                // Lowercases the whole resource string and then capitalises its first character,
                // e.g. "TREAD DEPTH" becomes "Tread depth".
                return treadDepthLabel[0].ToString().ToUpper() + treadDepthLabel.Substring(1);
            }
        }

        public string PressureLabelText => resourceLoader.GetString("Pressure");

        /// <summary>
        /// Auto-inflated axles show the localized "Auto" hint in place of the dash placeholder.
        /// </summary>
        public string PressurePlaceholder => IsAutoInflate ? resourceLoader.GetString("Auto") : "--";

        public string RetreadLabelText => resourceLoader.GetString("Retread");

        public string InaccessibleValveLabelText => resourceLoader.GetString("IV");

        public string RequiredFieldText => resourceLoader.GetString("Message_FS_Required");

        public string MismatchText => resourceLoader.GetString("Mismatch");

        public string IncreasedTreadLabel => resourceLoader.GetString("DepthHasIncreased");

        public VehicleAxleDetail AxleDetail
        {
            get => axleDetail;
            set => SetProperty(ref axleDetail, value);
        }

        public VehicleLayoutAxle VehicleLayoutAxle
        {
            get => vehicleLayoutAxle;
            set => SetProperty(ref vehicleLayoutAxle, value);
        }

        public double? Pressure
        {
            get => InspectionDetail.Pressure;
            set
            {
                // Writes are dropped while the cell is locked. IsPressureLocked and
                // SetTirematicsPressure rely on this by writing either before the lock field turns
                // true or after it has been cleared.
                if (IsPressureLocked)
                    return;

                // Input is converted by the format service according to the user's pressure
                // preference before it is stored.
                InspectionDetail.Pressure = pressureFormatService.GetPressureByUserPreference(value);
                
                UpdatePressureConditions();

                // Revalidates only after a save check has already failed, so a field flagged as
                // required clears its error as soon as a value is typed, while no errors show
                // before the first check.
                if (!IsValid)
                    ValidateForSave();

                RaisePropertyChanged();

                // Every accepted write clears the sensor flag, including writes made by the lock
                // logic, so those callers set the flag again afterwards.
                IsPressureFromTirematics = false;
            }
        }

        /// <summary>
        /// Last sensor reading from SetTirematicsPressure; it is written back into Pressure when
        /// the lock is turned on or the valve flag changes.
        /// </summary>
        protected double? TPMSPressure
        {
            get;
            set;
        }

        public double? TreadDepth
        {
            get => InspectionDetail.RTD1;
            set
            {
                // The value goes through the tread depth format service before being stored as
                // RTD1.
                InspectionDetail.RTD1 = treadDepthFormatService.GetFormattedTreadDepth(value);

                UpdateTreadDepthConditions();

                if (!IsValid)
                    ValidateForSave();

                RaisePropertyChanged();
            }
        }

        public Damage Damage
        {
            get => damage;
            set
            {
                // The id is written to the record first; a null damage clears DamageId.
                InspectionDetail.DamageId = value?.Id;

                SetProperty(ref damage, value);
            }
        }

        public bool IsDirty
        {
            get
            {
                // Compares eight fields of the record with the snapshot. Comments is not among
                // them, so editing only the notes leaves IsDirty false.
                return originalInspectionDetail.RTD1 != InspectionDetail.RTD1
                        || originalInspectionDetail.Pressure != InspectionDetail.Pressure
                        || originalInspectionDetail.IsRetread != InspectionDetail.IsRetread
                        || originalInspectionDetail.InAccessibleValve != InspectionDetail.InAccessibleValve
                        || originalInspectionDetail.IsCapPresent != InspectionDetail.IsCapPresent
                        || originalInspectionDetail.IsReplace != InspectionDetail.IsReplace
                        || originalInspectionDetail.DamageId != InspectionDetail.DamageId
                        || originalInspectionDetail.ImagePath != InspectionDetail.ImagePath;
            }
        }

        public bool? InaccessibleValve
        {
            get => inspectionDetail.InAccessibleValve;
            set
            {
                inspectionDetail.InAccessibleValve = value;
                // The lock and pressure side effects run before the change notification for this
                // property.
                HandleInaccessibleValve();
                RaisePropertyChanged();
            }
        }

        public bool IsInaccessibleValveEnabled
        {
            // Selecting misaligned hand holds drives the valve flag in
            // HandleLaunchConditionsAsync, so the manual switch is disabled while that damage is
            // selected.
            get => !(Damage?.IsMisalignedHandHolds() ?? false);
        }

        public bool IsMissingValveCap => ValveCapCondition.HasMissingOrReplacedValveCap();

        public bool IsValid
        {
            // Also fails while the performance-tracking state reports an increased tread depth,
            // even when both readings are present.
            get => IsTreadDepthValid && IsPressureValidForSave && !HasIncreasedPerformanceTrackingTreadDepth;
        }

        public bool IsPressureValidForSave
        {
            get => isPressureValid;
            set => SetProperty(ref isPressureValid, value);
        }

        public bool IsTreadDepthValid
        {
            get => isTreadDepthValid;
            set => SetProperty(ref isTreadDepthValid, value);
        }

        public IVehicleStandard Standard
        {
            get => standard;
            set => SetProperty(ref standard, value);
        }

        public bool IsPressureTextFieldEnabled
        {
            get 
            {
                // Closed when the group skips pressure, when the axle self-inflates or when a
                // sensor lock is on. An inaccessible valve also closes it, while a null valve flag
                // leaves it open.
                if (!InspectionGroup.PressureCheckNeeded || IsAutoInflate || IsPressureLocked)
                {
                    return false;
                }
                return !(InspectionDetail?.InAccessibleValve ?? false);
            }
        }

        public bool HasPressureMismatch
        {
            get => hasPressureMismatch;
            set => SetProperty(ref hasPressureMismatch, value);
        }

        public bool HasTreadDepthMismatch
        {
            // An increased performance-tracking depth hides any mismatch reported by the tread
            // depth condition.
            get => (!HasIncreasedPerformanceTrackingTreadDepth) && TreadDepthCondition.HasMismatch;
        }

        public bool IsPressureFromTirematics
        {
            get => isPressureFromTirematics;
            private set => SetProperty(ref isPressureFromTirematics, value);
        }

        public bool IsPressureLockable
        {
            get => isPressureLockable;
            private set => SetProperty(ref isPressureLockable, value);
        }

        private bool IsPressureUnlockable
        {
            // Used as the can-execute of the lock toggle: an inaccessible valve blocks toggling,
            // while false or null allow it.
            get => InaccessibleValve != true;
        }

        protected bool IsPressureLocked
        {
            get => isPressureLocked;
            set
            {
                // Runs while the lock field still holds its old value. Coming from unlocked, the
                // Pressure setter accepts the sensor value; if the cell was already locked, the
                // write is dropped.
                if (value)
                {
                    Pressure = TPMSPressure;
                    IsPressureFromTirematics = TPMSPressure != null;
                }

                SetProperty(ref isPressureLocked, value);

                // Runs after the field is cleared, so the Pressure setter accepts the null, and
                // unlocking empties the reading, e.g. a locked 100 becomes null.
                if (!value)
                {
                    Pressure = null;
                }

                // These values depend on the lock but are not covered by SetProperty, so they are
                // notified by hand, and the toggle command is asked to query its can-execute
                // again.
                RaisePropertyChanged(nameof(PresureLockIcon));
                RaisePropertyChanged(nameof(IsPressureTextFieldEnabled));
                TogglePressureLockCommand.RaiseCanExecuteChanged();
            }
        }

        public bool HasPhotoPath => !string.IsNullOrEmpty(InspectionDetail.ImagePath);

        public bool HasNotes => !string.IsNullOrEmpty(InspectionDetail.Comments);

        public string TirematicsIcon => "\uF8DD";

        /// <summary>
        /// Switches between two icon glyph strings depending on the lock.
        /// </summary>
        public string PresureLockIcon => IsPressureLocked ? "\uF023" : "\uF3C1";

        public PerformanceTrackingOdometerReading CurrentOdometer { get; set; }

        /// <summary>
        /// Read from the current user on every access.
        /// </summary>
        public PressureUnit PreferredPressureUnit => accountService.CurrentUser.PressureUnitEnum;

        public TreadDepthUnit TreadDepthUnit => accountService.CurrentUser.TreadDepthEnum;

        public System.Globalization.CultureInfo DeviceCultureInfo => System.Globalization.CultureInfo.CurrentCulture;

        public PressureCondition PressureCondition { get; set; }

        public TreadDepthCondition TreadDepthCondition { get; set; }

        public ValveCapCondition ValveCapCondition { get; set; }

        public EventHandler MoveCursorToPreviousInput { get; set; }

        public EventHandler MoveCursorToNextInput { get; set; }

        public EventHandler SetFocusOnTreadDepth { get; set; }

        public EventHandler SetFocusOnPressure { get; set; }

        public InspectionDetailCellViewModel DualPosition { get; set; }

        public StartPerformanceTrackingData PerformanceTrackingData { get; set; }

        public PerformanceTrackingTire TireToStopTracking { get; set; }

        public double? PerformanceTrackingLastInspectionRTD
        {
            get => TreadDepthCondition.LastInspectionRTD;
            // Passes straight through to the tread depth condition, which must already be set.
            set => TreadDepthCondition.LastInspectionRTD = value;
        }

        public bool HasIncreasedPerformanceTrackingTreadDepth => state.HasIncreasedPerformanceTrackingTreadDepth;

        public void ApplyDualPressure(double? dualPressure)
        {
            // The partner reading is passed on only when both positions have a pressure. For
            // example, own 100 with partner null sends null. Either way, the mismatch flag is
            // recomputed from the condition.
            if (InspectionDetail.Pressure != null && dualPressure != null)
            {
                PressureCondition.UpdateDualValue(dualPressure);
                HasPressureMismatch = PressureCondition.HasMismatch;
            } else 
            {
                PressureCondition.UpdateDualValue(null);
                HasPressureMismatch = PressureCondition.HasMismatch;
            }

            RaisePropertyChanged(nameof(PressureCondition));
        }

        public void ApplyDualTreadDepth(double? dualTreadDepth)
        {
            // Same rule as for pressure: the partner depth is kept only when both depths are
            // present.
            if (TreadDepth != null && dualTreadDepth != null)
            {
                TreadDepthCondition.DualDepths.DepthOne = dualTreadDepth;
            } else
            {
                TreadDepthCondition.DualDepths.DepthOne = null;
            }

            RaisePropertyChanged(nameof(TreadDepthCondition));
            // HasTreadDepthMismatch is computed, so it needs its own notification.
            RaisePropertyChanged(nameof(HasTreadDepthMismatch));
        }

        public void ValidateForSave()
        {
            // Both setters raise change notifications, so required-field markers update right
            // after this call.
            IsPressureValidForSave = GetIsValidPressure();
            IsTreadDepthValid = GetIsValidTreadDepth();
        }

        public bool PressureInputRequired()
        {
            // A null InAccessibleValve counts as accessible, and a locked sensor reading removes
            // the need for typed input.
            return !IsAutoInflate 
                && this.InspectionGroup.PressureCheckNeeded
                && InspectionDetail.InAccessibleValve != true
                && !IsPressureLocked;
        }

        public bool TreadDepthInputRequired()
        {
            return this.InspectionGroup.PullPointCheckNeeded;
        }

        public bool NeedsPressure()
        {
            // Pressure counts as missing only when input is required and the record holds no
            // value; zero counts as present.
            return this.PressureInputRequired()
                && InspectionDetail.Pressure == null;
        }

        public bool GetIsValidPressure()
        {
            return !NeedsPressure();
        }

        public bool GetIsValidTreadDepth()
        {
            // Any value, zero included, passes; groups that skip the pull-point check always pass.
            if (this.InspectionGroup.PullPointCheckNeeded)
            {
                return this.InspectionDetail.RTD1.HasValue;
            }
            return true;
        }

        /// <summary>
        /// Critical conditions outrank warnings, and either outranks completeness, so a tire can be
        /// Critical even with readings missing. Null entries (no damage selected) are skipped by
        /// the null-conditional checks.
        /// </summary>
        public InspectionStatus GetInspectionStatus()
        {
            var conditions = this.GetAllInspectionConditions();

            if (conditions.Any(c => c?.CriticalConditionCount > 0))
                return InspectionStatus.Critical;

            if (conditions.Any(c => c?.WarningConditionCount > 0))
                return InspectionStatus.Warning;

            // With no conditions, the result depends on the requirements: a group needing neither
            // pressure nor pull point is complete even with empty readings.
            if (GetIsValidPressure() && GetIsValidTreadDepth())
                return InspectionStatus.CompleteWithNoCondition;

            return InspectionStatus.NotInspectedOrIncomplete;
        }

        public void CallAllUpdates()
        {
            // Refreshes the conditions text and both condition objects from the current record;
            // the condition updates do nothing while Standard is null.
            UpdateConditionValue();
            UpdatePressureConditions();
            UpdateTreadDepthConditions();
        }

        public async Task InitializePerformanceTrackingData()
        {
            // A new data object is built on each call. Tread depth and odometer are copied as they
            // stand at call time, so later edits do not reach it.
            PerformanceTrackingData = new DefaultStartPerformanceTrackingData();
            // ParentViewModel and AxleDetail must be set before this runs; the fleet id is awaited
            // from the parent.
            PerformanceTrackingData.FleetId = await ParentViewModel.GetFleetId();
            PerformanceTrackingData.VehicleId = AxleDetail.IndividualVehicleId;
            PerformanceTrackingData.TreadDepth = TreadDepth;
            PerformanceTrackingData.CurrentOdometerReading = CurrentOdometer;
            PerformanceTrackingData.TrackingTire.IndividualVehicleId = AxleDetail.IndividualVehicleId;
        }

        private void RaiseStateProperties()
        {
            // Every property that reads through state is listed, so the view rebinds after a state
            // swap.
            RaisePropertyChanged(nameof(LaunchPerformanceTrackingCommand));
            RaisePropertyChanged(nameof(MissingValveCapCommand));
            RaisePropertyChanged(nameof(ReplacedCommand));
            RaisePropertyChanged(nameof(LaunchConditionsCommand));
            RaisePropertyChanged(nameof(LaunchCameraCommand));
            RaisePropertyChanged(nameof(ModifyNotesCommand));
            RaisePropertyChanged(nameof(TogglePressureLockCommand));
            RaisePropertyChanged(nameof(ShouldShowPerformanceTracking));
            RaisePropertyChanged(nameof(IsReadonly));
        }

        async Task HandleLaunchConditionsAsync()
        {
            // The screen title is the localized conditions label followed by the position
            // description chosen by the user's preference.
            var mountingPositionDescription = await this.MountingPosition.GetPreferredDescription(this.accountService);

            var damageGroups = await this.masterService.GetDamageGroupsAsync();
            var screenTitle = this.resourceLoader.GetString("Conditions") + " " + mountingPositionDescription;
            
            var args = DamageSelectionArgs.Create(damageGroups, Damage, screenTitle);
            // The result is the chosen damage, or null when nothing comes back.
            var newSelectedDamage = await navigationService.Navigate<DamageSelectionViewModel, DamageSelectionArgs, SelectableDamage>(args);

            // Old and new damage are compared before Damage is replaced. Leaving misaligned hand
            // holds, or a null result, resets the valve flag, while choosing it sets the flag; any
            // other change leaves the valve alone. Setting the flag also runs the pressure lock
            // logic.
            if (Damage.IsMisalignedHandHolds()
                && (newSelectedDamage == null || !newSelectedDamage.Damage.IsMisalignedHandHolds()))
            {
                InaccessibleValve = false;
            } 
            else if (newSelectedDamage != null && newSelectedDamage.Damage.IsMisalignedHandHolds())
            {
                InaccessibleValve = true;
            }

            // A null result clears the selection and DamageId.
            Damage = newSelectedDamage?.Damage;
            RaisePropertyChanged(nameof(IsInaccessibleValveEnabled));
            RaisePropertyChanged(nameof(InspectionDetail));
            UpdateConditionValue();
        }

        async Task HandleLaunchCameraAsync()
        {
            // A positive UntrackedInspectionId opens the photo screen read-only; zero or below
            // opens it editable.
            var args = InspectionDetail.UntrackedInspectionId > 0 ? PhotoSelectionArgs.CreateReadOnly(MountingPositionLabel,
                                                                                                      InspectionDetail.ImagePath) :
                                                                    PhotoSelectionArgs.CreateEditable(MountingPositionLabel,
                                                                                                      InspectionDetail.ImagePath);
            var photoPath = await navigationService.Navigate<PhotoSelectionViewModel, PhotoSelectionArgs, string>(args);
            // The returned path replaces the stored one, even when it is null.
            InspectionDetail.ImagePath = photoPath;

            RaisePropertyChanged(nameof(HasPhotoPath));
        }

        private async Task ModifyNotes()
        {
            var dialogResult = await dialogManager.ShowTextInputDialog(resourceLoader.GetString("Notes"), InspectionDetail.Comments, resourceLoader.GetString("Save"), resourceLoader.GetString("Cancel"), MAXIMUM_NOTE_LENGTH);

            // Only a confirmed dialog writes the input; any other response keeps the previous
            // comments.
            if (dialogResult.Response == DialogResponse.Confirm)
            {
                InspectionDetail.Comments = dialogResult.Input;
            }

            RaisePropertyChanged(nameof(HasNotes));
        }

        void HandleInaccessibleValve()
        {
            // Locks for an inaccessible valve and unlocks otherwise, with null counting as false;
            // unlocking empties Pressure.
            IsPressureLocked = InaccessibleValve.GetValueOrDefault();
            // Dropped when locked. When unlocked, it puts the sensor reading back over the null
            // left by unlocking, e.g. sensor 100 with the valve cleared ends at 100 with the text
            // field open.
            Pressure = TPMSPressure;
            // Set again after the Pressure write, which resets it; true only when a sensor reading
            // exists.
            IsPressureFromTirematics = TPMSPressure != null;
            RaisePropertyChanged(nameof(InspectionDetail));
            RaisePropertyChanged(nameof(IsPressureTextFieldEnabled));
            RaisePropertyChanged(nameof(PressurePlaceholder));
        }

        void HandleMissingValveCap()
        {
            // Each call flips the cap state on the valve cap condition, so two calls restore it.
            ValveCapCondition.ToggleIsCapPresent();
            RaisePropertyChanged(nameof(InspectionDetail));
            RaisePropertyChanged(nameof(IsMissingValveCap));
        }

        void HandleValveCapReplaced()
        {
            ValveCapCondition.ToggleValveCapReplaced();
            RaisePropertyChanged(nameof(InspectionDetail));
            RaisePropertyChanged(nameof(IsMissingValveCap));
        }

        private void UpdateConditionValue()
        {
            // Shows "--" when there is no damage id, or no record, and the localized yes text when
            // a damage id is set.
            ConditionsValueText = InspectionDetail?.DamageId == null ? "--" : resourceLoader.GetString("Yes");
        }

        private void UpdatePressureConditions()
        {
            // Without a standard, the condition is left untouched and no notification is raised.
            if (Standard != null)
            {
                // Both the current reading and the valve flag are passed to the condition before
                // the notification.
                PressureCondition.UpdateCurrentValue(Pressure);
                PressureCondition.UpdateInaccessibleValveValue(InaccessibleValve);
                RaisePropertyChanged(nameof(PressureCondition));
            }
        }

        private void UpdateTreadDepthConditions()
        {
            if (Standard != null)
            {
                TreadDepthCondition.CurrentDepths.DepthOne = TreadDepth;
                RaisePropertyChanged(nameof(TreadDepthCondition));
            }
            // Raised even without a standard, since the increased-depth flag is read from the
            // state.
            RaisePropertyChanged(nameof(HasIncreasedPerformanceTrackingTreadDepth));
        }

        private IEnumerable<InspectionCondition> GetAllInspectionConditions()
        {
            // Built fresh on each call; Damage adds a condition only when one is selected and
            // leaves a null entry otherwise.
            return new List<InspectionCondition>
            {
                TreadDepthCondition,
                PressureCondition,
                Damage?.ToCondition(),
                ValveCapCondition
            };
        }

        BaseNonReadOnlyStateCommands GetBaseNonReadOnlyStateCommands()
        {
            // Each call creates new command instances bound to this cell's handlers, so every
            // non-read-only state gets its own set.
            return new BaseNonReadOnlyStateCommands
            {
                MissingValveCapCommand = new YardCheckTrackedMvxCommand(HandleMissingValveCap),
                ReplacedCommand = new YardCheckTrackedMvxCommand(HandleValveCapReplaced),
                LaunchConditionsCommand = new YardCheckTrackedMvxAsyncCommand(HandleLaunchConditionsAsync),
                LaunchCameraCommand = new YardCheckTrackedMvxAsyncCommand(HandleLaunchCameraAsync),
                ModifyNotesCommand = new YardCheckTrackedMvxAsyncCommand(ModifyNotes),
                TogglePressureLockCommand = new YardCheckTrackedMvxCommand(HandleTogglePressureLock, () => IsPressureUnlockable)
            };
        }

        private void HandleTogglePressureLock()
        {
            // Goes through the IsPressureLocked setter, so locking writes the sensor reading and
            // unlocking empties Pressure.
            IsPressureLocked = !IsPressureLocked;
        }

        /// <summary>
        /// The Pressure write happens before locking, after the lock field is cleared.
        /// Locking then writes the sensor value again, so the value ends up stored whether or not
        /// the cell was already locked. The sensor flag is set after the write, since the Pressure
        /// setter clears it.
        /// </summary>
        public void SetTirematicsPressure(double? pressure)
        {
            // The field is written directly, skipping the setter's side effects.
            isPressureLocked = false;
            Pressure = pressure;
            // Stored so that a later lock or valve change brings this reading back.
            TPMSPressure = pressure;
            IsPressureFromTirematics = true;
            // Nothing in this class sets IsPressureLockable back to false once it is set here.
            IsPressureLockable = true;
            // Goes through the setter, so Pressure is written again, the sensor flag is reapplied
            // and the lock icon and text field state are notified.
            IsPressureLocked = true;
        }
    }
}
