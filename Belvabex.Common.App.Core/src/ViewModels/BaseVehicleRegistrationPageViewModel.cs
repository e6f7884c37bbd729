/*
 * Drives a two-step vehicle registration screen: a general step (vehicle number, depot, fleet
 * vehicle type, maker, model, tire size group) and a maintenance-policy step, ending with a save
 * that closes the page and returns the Vehicle. Initialize loads master data, lets a subclass fill
 * in an existing vehicle through InitializeFromNavigationArgs, then loads axle details,
 * permissions and the layout drawing. Most setters and loaders write straight into the shared
 * Vehicle object, which is the save payload. Policies flow from allPoliciesForSelectedLayout
 * through a tire-size filter into FilteredMaintenancePolicies; a chosen policy fills
 * VehicleStandards, AxleInfo and the Vehicle's limits. MoveNextCommand validates and advances,
 * then saves.
 */
using Belvabex.Common.App.Core.Dialogs;
using Belvabex.Common.App.Core.Messages;
using Belvabex.Common.App.Core.Utilities;
using Belvabex.Common.App.Core.Validations;
using Belvabex.Common.App.Core.ViewModels.NavigationArgs;
using Belvabex.Common.App.Core.ViewModels.Policy;
using Belvabex.Common.App.Core.ViewModels.Profile;
using Belvabex.Common.App.Core.ViewModels.Selection;
using Belvabex.Common.App.Core.ViewModels.VehicleDetails;
using Belvabex.ToolboxTouch.Domain;
using static Belvabex.ToolboxTouch.Domain.Data.Constants;
using Belvabex.ToolboxTouch.Domain.Exceptions;
using Belvabex.ToolboxTouch.Domain.Helpers;
using Belvabex.ToolboxTouch.Domain.Interfaces.Platform;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services.Formatting;
using Belvabex.ToolboxTouch.Domain.Model.Interfaces;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using TPMS = Belvabex.ToolboxTouch.Domain.Model;
using PressureUnit = Belvabex.ToolboxTouch.Domain.Model.PressureUnit;
using TreadDepthUnit = Belvabex.ToolboxTouch.Domain.Model.TreadDepthUnit;

namespace Belvabex.Common.App.Core.ViewModels
{
    /// <summary>
    /// Abstract base for the register and edit pages. Subclasses supply IsEditVehicle,
    /// GeneralPageTitle and InitializeFromNavigationArgs. The page receives RegisterVehicleArgs in
    /// Prepare and returns the saved Vehicle when SaveVehicle closes it. DoGoBack closes it with
    /// null instead.
    /// </summary>
    public abstract class BaseVehicleRegistrationPageViewModel : MvxViewModel<RegisterVehicleArgs, TPMS.Vehicle>
    {
        #region Constants
        /// <summary>
        /// SearchCommand passes these values as its parameter, and SourceList switches on them.
        /// OnSelectedMessage upper-cases the Key before matching, so "VehicleMaker" arrives as
        /// "VEHICLEMAKER"; a new action needs both a SourceList case and an upper-case case there.
        /// </summary>
        public const string VEHICLE_MAKER_SEARCH_ACTION = "VehicleMaker";
        public const string VEHICLE_MODEL_SEARCH_ACTION = "VehicleModel";
        public const string DEPOT_SEARCH_ACTION = "Depot";
        public const string VEHICLE_SIZE_GROUP_BINDING_KEY = "SelectedFleetVehicleSizeGroup";
        #endregion

        /// <summary>
        /// Stored by Prepare and read later. Initialize takes the starting vehicle number from it,
        /// and SaveVehicle takes FromYardCheckId from it to mark a vehicle created during an
        /// inspection.
        /// </summary>
        private RegisterVehicleArgs registerVehicleArgs;
        private readonly IUntrackedInspectionService _untrackedInspectionService;
        private readonly IMasterService _masterService;
        private readonly IMvxMessenger _messenger;
        private readonly IMvxNavigationService navigationService;
        private readonly IPressureFormatService pressureFormatService;
        private readonly ITreadDepthFormatService treadDepthFormatService;
        private readonly IAnalyticsService analyticsService;
        private readonly Selection.ISelectableObjectFactory selectableObjectFactory;
        private readonly IPlatformService platformService;
        private readonly IUnknownTireService unknownTireService;
        private readonly IRoleFeaturePermissionService roleFeaturePermissionService;

        /// <summary>
        /// Created in the constructor and never replaced, so the Errors dictionary taken from it
        /// stays the one the view is bound to. ConfigureValidationRules adds its rules on
        /// Initialize and again on each forward move from the general step.
        /// </summary>
        protected LegacyValidation validator;
        protected readonly IResourceLoader ResourceLoader;
        protected readonly IDialogManager DialogManager;
        protected readonly IVehicleService VehicleService;
        protected readonly IFleetService FleetService;
        protected readonly IAccountService AccountService;

        private string title;
        /// <summary>
        /// Stays null until Initialize creates it. Anything that redraws the layout, such as
        /// UpdateVehicleLayoutControl, therefore has to run after Initialize has started.
        /// </summary>
        protected VehicleLayoutUserControlViewModel vehicleLayoutUserControlViewModel;
        /// <summary>
        /// Static, so one token is shared by every instance of every subclass. Subscribing first
        /// unsubscribes whatever token exists, so the newest instance built on Windows takes over
        /// the message. Any instance's ViewDestroy drops it for all of them.
        /// </summary>
        protected static MvxSubscriptionToken _searchToken;

        /// <summary>
        /// Set by BuildMaintenancePolicies to the fleet layout whose policies were last loaded. It
        /// may be null when the fleet has no layout for the type's VehicleLayoutId.
        /// </summary>
        private TPMS.FleetVehicleLayout fleetVehicleLayout;
        /// <summary>
        /// Starts at -1. SetExistingVehicleLayout sets it from the loaded vehicle. In edit mode
        /// UpdateVehicleBasedOnFleetVehicleTypeSelection writes it back onto
        /// Vehicle.VehicleStuctureId after a type change.
        /// </summary>
        private int? VehicleStructureIDFromVehicle = -1;
        /// <summary>
        /// makerId and modelId are read only in edit mode, by SelectMakerValueByMakerId and
        /// SelectModelValueByModelId. While they hold -1, no maker or model with a positive Id can
        /// match, so the current selection is left unchanged.
        /// </summary>
        protected int? makerId = -1;
        protected int? modelId = -1;
        /// <summary>
        /// The policy Id the loaded vehicle had, captured by SetExistingMaintenancePolicy. When an
        /// edit changes the fleet type but keeps the same layout, this Id is put back on the
        /// Vehicle.
        /// </summary>
        private int? FleetVehicleDefaultIdFromVehicle;

        /// <summary>
        /// Events for the platform view. onImageRequest follows each layout redraw. onLoaded fires
        /// during Initialize once permissions and layout rights are known. onMoveNextExecuted fires
        /// after a successful move to the policy step. onVehicleAxleDetailsLoaded fires after
        /// VehicleAxleDetails is rebuilt.
        /// </summary>
        public event EventHandler onImageRequest;
        public event EventHandler onLoaded;
        public event EventHandler onMoveNextRequested;
        public event EventHandler onMoveNextExecuted;
        public event EventHandler onVehicleTypeSaveSuccess;
        public event EventHandler onVehicleAxleDetailsLoaded;

        public IMvxAsyncCommand<string> SearchCommand { get; set; }
        public IMvxAsyncCommand SelectPolicyCommand { get; set; }
        /// <summary>
        /// Reflects the state left by the last ValidateAllProperties call. It is not re-evaluated
        /// on read.
        /// </summary>
        public bool HasErrors => this.validator.HasErrors;

        public IMvxAsyncCommand MoveNextCommand { get; set; }
        public IMvxCommand MovePreviousCommand { get; set; }
        public IMvxCommand CloseVehicleTypeCommand { get; set; }
        public IMvxCommand VehicleTypeNewCommand { get; set; }
        public IMvxAsyncCommand CreateVehiclePolicyCommand { get; set; }
        public IMvxAsyncCommand CreateFleetMaintenancePolicyCommand { get; set; }

        #region Properties

        /// <summary>
        /// Each label calls ResourceLoader on every read; nothing is cached.
        /// </summary>
        public string PolicyDetailsLabel => this.ResourceLoader.GetString("PolicyDetails");
        public string WarningLimitLabel => this.ResourceLoader.GetString("WarningLimit");
        public string CriticalLimitLabel => this.ResourceLoader.GetString("CriticalLimit");
        public string DualPressureMismatchLabel => this.ResourceLoader.GetString("DualPressureMismatch");
        public string VehicleNotSeenLabel => this.ResourceLoader.GetString("VehicleNotSeen");
        public string AxlePressureMismatchLabel => this.ResourceLoader.GetString("AxlePressureMismatch");
        public string DaysLabel => this.ResourceLoader.GetString("Days");
        public string AxleSectionPrompt => this.ResourceLoader.GetString("axles");
        public string AxleLinePrompt => this.ResourceLoader.GetString("Axle");
        public string GeneralInformationSectionPrompt => this.ResourceLoader.GetString("General");
        public string AutoInflationPrompt => this.ResourceLoader.GetString("AutoInflation");
        public string PolicyNamePrompt => this.ResourceLoader.GetString("PolicyName");
        public string PolicyNameHint => this.ResourceLoader.GetString("SelectAPolicy");
        public string ModelPrompt => this.ResourceLoader.GetString("Model");
        public string MakerPrompt => this.ResourceLoader.GetString("MAKER");
        public string HpPrompt => this.ResourceLoader.GetString("HP");
        public string CreatePolicyPrompt => this.ResourceLoader.GetString("CreateMaintenancePolicy");
        public string VehicleID => this.ResourceLoader.GetString("VehicleID");
        public string Location => this.ResourceLoader.GetString("Location");
        public string Type => this.ResourceLoader.GetString("Type");
        public string TrackByMileage => this.ResourceLoader.GetString("TrackByMileage");
        public string TrackByHours => this.ResourceLoader.GetString("TrackByHours");
        public string Layout => this.ResourceLoader.GetString("LAYOUT");
        public string Tirematic_Equip => this.ResourceLoader.GetString("TirematicsEquip");
        public string ApplyPolicy => this.ResourceLoader.GetString("ApplyPolicy");
        public string Maker => this.ResourceLoader.GetString("MAKER");
        public string Model => this.ResourceLoader.GetString("Model");
        public string HP => this.ResourceLoader.GetString("HP");
        public string TireSizes => this.ResourceLoader.GetString("TireSizes");
        public string ShowSpareTireLabel => this.ResourceLoader.GetString("ShowSpare");

        public string Hint { get { return "--"; } }

        /// <summary>
        /// The base answers false, so the flow behaves as new registration. When true,
        /// UpdateSelectedFleetSize stops auto-applying a sole policy, and a type change restores
        /// the vehicle's original policy, structure, maker and model.
        /// </summary>
        public virtual bool IsEditVehicle { get { return false; } }
        /// <summary>
        /// ViewAppeared checks this, so the busy indicator is not shown over another dialog while
        /// Initialize is still running.
        /// </summary>
        protected bool IsAnotherDialogShowing { get; set; }

        private TPMS.Maker _selectedMaker;
        public TPMS.Maker SelectedMaker
        {
            get { return _selectedMaker; }
            set { this.SetProperty(ref _selectedMaker, value); }
        }

        private TPMS.Model _selectedModel;
        public TPMS.Model SelectedModel
        {
            get { return _selectedModel; }
            set { this.SetProperty(ref _selectedModel, value); }
        }

        public VehicleLayoutUserControlViewModel VehicleLayoutViewModel
        {
            get => vehicleLayoutUserControlViewModel;
            set => SetProperty(ref vehicleLayoutUserControlViewModel, value);
        }

        private TPMS.Depot selectedDepot;
        public TPMS.Depot SelectedDepot
        {
            get { return this.selectedDepot; }
            set
            {
                this.SetProperty(ref selectedDepot, value);
            }
        }

        private string _selectedVehicleTypeName;
        public string SelectedVehicleTypeName
        {
            get { return _selectedVehicleTypeName; }
            set
            {
                this.SetProperty(ref _selectedVehicleTypeName, value);
            }
        }

        private string _selectedVehicleStructure;
        public string SelectedVehicleStructure
        {
            get { return _selectedVehicleStructure; }
            set
            {
                this.SetProperty(ref _selectedVehicleStructure, value);
            }
        }

        private int _selectedDepotId;
        public int SelectedDepotId
        {
            get { return this._selectedDepotId; }
            set
            {
                this.SetProperty(ref _selectedDepotId, value);
            }
        }

        private IReadOnlyCollection<TPMS.FleetVehicleType> _fleetVehicleTypes;
        public IReadOnlyCollection<TPMS.FleetVehicleType> FleetVehicleTypes
        {
            get { return this._fleetVehicleTypes; }
            set
            {
                this.SetProperty(ref _fleetVehicleTypes, value);
            }
        }

        private IReadOnlyCollection<TPMS.Depot> _depots;
        public IReadOnlyCollection<TPMS.Depot> Depots
        {
            get { return this._depots; }
            set
            {
                this.SetProperty(ref _depots, value);
            }
        }

        private IReadOnlyCollection<TPMS.Maker> _makers;
        public IReadOnlyCollection<TPMS.Maker> Makers
        {
            get { return this._makers; }
            private set
            {
                this.SetProperty(ref _makers, value);
            }
        }

        private IReadOnlyCollection<TPMS.Model> _models;
        public IReadOnlyCollection<TPMS.Model> Models
        {
            get { return this._models; }
            set
            {
                this.SetProperty(ref _models, value);
            }
        }

        private TPMS.FleetVehicleDefault _selectedMaintenancePolicies;
        /// <summary>
        /// The setter also updates SelectedMaintenancePolicyName. Setting null clears the name,
        /// which IsMaintenancePolicyInvalid then treats as no policy chosen.
        /// </summary>
        public TPMS.FleetVehicleDefault SelectedMaintenancePolicy
        {
            get { return this._selectedMaintenancePolicies; }
            set
            {
                this.SetProperty(ref _selectedMaintenancePolicies, value);
                SelectedMaintenancePolicyName = _selectedMaintenancePolicies?.Name;
            }
        }

        private string _selectedMaintenancePolicyName;
        public string SelectedMaintenancePolicyName
        {
            get { return this._selectedMaintenancePolicyName; }
            set
            {
                this.SetProperty(ref _selectedMaintenancePolicyName, value);
            }
        }

        /// <summary>
        /// Every policy for the fleet layout of the selected vehicle type, before any tire-size
        /// filtering. BuildMaintenancePolicies and LoadPoliciesForType replace it; the filter
        /// methods only read it.
        /// </summary>
        private IReadOnlyCollection<TPMS.FleetVehicleDefault> allPoliciesForSelectedLayout;
        /// <summary>
        /// The subset offered to the user in SelectFleetPolicy. It is rebuilt from
        /// allPoliciesForSelectedLayout by the filter methods and set to the full list by
        /// BuildMaintenancePolicies.
        /// </summary>
        private List<TPMS.FleetVehicleDefault> filteredMaintenancePolicies;
        public List<TPMS.FleetVehicleDefault> FilteredMaintenancePolicies
        {
            get { return this.filteredMaintenancePolicies; }
            set
            {
                this.SetProperty(ref filteredMaintenancePolicies, value);
            }
        }

        /// <summary>
        /// The vehicle being built or edited. Property setters such as VehicleMakerId,
        /// FormattedVehicleId and VehicleHP write into it directly, and SaveVehicle sends this same
        /// instance.
        /// </summary>
        private TPMS.Vehicle _vehicle = new TPMS.Vehicle();

        public TPMS.Vehicle Vehicle
        {
            get { return _vehicle; }
            set
            {
                this.SetProperty(ref _vehicle, value);
            }
        }

        /// <summary>
        /// The vehicle as loaded for editing. It is the baseline for IsModifiedRecords and for the
        /// layout comparison in UpdateVehicleBasedOnFleetVehicleTypeSelection; null means a new
        /// registration.
        /// </summary>
        private TPMS.Vehicle _existingVehicle;
        public TPMS.Vehicle ExistingVehicle
        {
            get { return _existingVehicle; }
            set
            {
                this.SetProperty(ref _existingVehicle, value);
            }
        }

        private string _vehicleHP;
        public string VehicleHP
        {
            get { return _vehicleHP; }
            set
            {
                this.SetProperty(ref _vehicleHP, value);
                // Text that is not a whole number, or empty text, clears the HP on the vehicle.
                if (int.TryParse(_vehicleHP, out var hp))
                {
                    Vehicle.HP = hp;
                }
                else
                {
                    Vehicle.HP = default;
                }
            }
        }

        /// <summary>
        /// These five limits are computed: a selected fleet policy wins, otherwise the Vehicle's
        /// own values show. They have no backing field, so RaisePolicyProperties must be called
        /// whenever either source changes.
        /// </summary>
        public double? CriticalLimit => SelectedMaintenancePolicy != null ? SelectedMaintenancePolicy.CriticalLimit : Vehicle.CriticalLimit;

        public double? WarningLimit => SelectedMaintenancePolicy != null ? SelectedMaintenancePolicy.WarningLimit : Vehicle.WarningLimit;

        public double? PressureDiffAcrossAxle => SelectedMaintenancePolicy != null ? SelectedMaintenancePolicy.PressureDiffAcrossAxle : Vehicle.PressureDiffAcrossAxle;

        public int? NoOfDaysVehicleNotSeen => SelectedMaintenancePolicy != null ? SelectedMaintenancePolicy.NoOfDaysVehicleNotSeen : Vehicle.NoOfDaysVehicleNotSeen;

        public double? MaxPressureMismatch => SelectedMaintenancePolicy != null ? SelectedMaintenancePolicy.MaxPressureMismatch : Vehicle.MaxPressureMismatch;

        /// <summary>
        /// -1 works as "no change": the value is stored, but the Vehicle and SelectedMaker are left
        /// alone. Any other value, null included, is copied to Vehicle.MakerId and used to pick the
        /// matching loaded maker. For example, 7 gives MakerId 7 and selects the maker with Id 7
        /// when Makers holds one, or null when it does not.
        /// </summary>
        public int? VehicleMakerId
        {
            get { return _vehicleMaker; }
            set
            {
                this.SetProperty(ref _vehicleMaker, value);
                if (_vehicleMaker != -1)
                {
                    Vehicle.MakerId = _vehicleMaker;
                    if (Makers != null)
                    {
                        SelectedMaker = Makers.FirstOrDefault(x => x.Id == Vehicle.MakerId);
                    }
                }
            }
        }

        /// <summary>
        /// Same rule as VehicleMakerId, but for the model. -1 leaves Vehicle.VehicleModelId and
        /// SelectedModel unchanged; any other value is copied and matched against the loaded
        /// Models.
        /// </summary>
        public int? VehicleModelId
        {
            get { return _vehicleModel; }
            set
            {
                this.SetProperty(ref _vehicleModel, value);
                if (_vehicleModel != -1)
                {
                    Vehicle.VehicleModelId = _vehicleModel;
                    if (Models != null)
                    {
                        SelectedModel = Models.FirstOrDefault(x => x.Id == Vehicle.VehicleModelId);
                    }
                }
            }
        }

        private IReadOnlyCollection<TPMS.VehicleLayout> _allVehicleLayouts;

        public IReadOnlyCollection<TPMS.VehicleLayout> AllVehicleLayouts
        {
            get { return this._allVehicleLayouts; }
            private set
            {
                this.SetProperty(ref _allVehicleLayouts, value);
            }
        }

        private IReadOnlyCollection<TPMS.ViewVehicleTypeNewVehicleLayoutMapping> _vehicleLayoutMappings;
        /// <summary>
        /// Backing fields for VehicleMakerId and VehicleModelId. They start null, unlike the -1
        /// defaults of makerId and modelId.
        /// </summary>
        private int? _vehicleMaker;
        private int? _vehicleModel;

        public IReadOnlyCollection<TPMS.ViewVehicleTypeNewVehicleLayoutMapping> VehicleLayoutMappings
        {
            get { return this._vehicleLayoutMappings; }
            private set
            {
                this.SetProperty(ref _vehicleLayoutMappings, value);
            }
        }

        private TPMS.ViewVehicleTypeNewVehicleLayoutMapping _vehicleLayoutSelected;
        public TPMS.ViewVehicleTypeNewVehicleLayoutMapping VehicleLayoutSelected
        {
            get { return this._vehicleLayoutSelected; }
            set
            {
                this.SetProperty(ref _vehicleLayoutSelected, value);
            }
        }

        private List<TPMS.VehicleStandard> _vehicleStandards;
        public List<TPMS.VehicleStandard> VehicleStandards
        {
            get { return this._vehicleStandards; }
            set
            {
                this.SetProperty(ref _vehicleStandards, value);
            }
        }

        /// <summary>
        /// Filled by SetFleetCountryPressureUnit. GetPressureInBar reads it, and it is passed to
        /// each AxlePolicyDetailsViewModel; until it is set it holds the enum's default value.
        /// </summary>
        public PressureUnit CountryPressureUnit { get; set; }

        private bool _isDepotSelectable;
        private IReadOnlyCollection<TPMS.VehicleTypeNew> _allvehicleTypeNew;
        private IReadOnlyCollection<TPMS.VehicleTypeNew> _vehicleTypeNews;
        private int _vehicleTypeNewSelected;
        private TPMS.FleetVehicleType _vehicleTypeNewSelectedObj;
        private IReadOnlyCollection<TPMS.ViewVehicleTypeNewVehicleLayoutMapping> _viewVehicleTypeNewVehicleLayoutMapping;
        private List<TPMS.VehicleAxleDetail> vehicleAxleDetails;

        public bool IsDepotSelectable
        {
            get { return this._isDepotSelectable; }
            set
            {
                this.SetProperty(ref _isDepotSelectable, value);
            }
        }

        /// <summary>
        /// Child view model for the general step, created in the constructor with a reference back
        /// to this page. It owns the tire size group selection and raises FleetVehicleSizeSelected,
        /// which Initialize hooks to UpdateSelectedFleetSize.
        /// </summary>
        public VehicleRegistrationGeneralViewModel VehicleDetailsGeneralViewModel { get; private set; }

        /// <summary>
        /// Public field behind IsFleetPolicyRequired. Assigning the field directly skips everything
        /// the property setter does.
        /// </summary>
        public bool isFleetPolicyRequired;
        private bool _isUserTrackByHourVisible;

        public bool IsFleetPolicyRequired
        {
            get
            {
                return isFleetPolicyRequired;
            }

            // Order matters here. Turning the flag off drops the selected fleet policy. Any real
            // change wipes the vehicle-level limits and standards; the comparison reads the old
            // value because the field is only stored afterwards. The control visibility is then
            // recomputed, and CreateVehiclePolicyCommand, which runs only while the flag is false,
            // is told to re-check.
            set
            {
                if (!value)
                {
                    SelectedMaintenancePolicy = null;
                }

                if (value != IsFleetPolicyRequired)
                {
                    ClearVehicleLevelPolicyDetails();
                }

                this.SetProperty(ref isFleetPolicyRequired, value);
                var doPoliciesExist = FilteredMaintenancePolicies.Any();
                ApplyShouldShowSelectPolicyControl(doPoliciesExist, false, false);
                CreateVehiclePolicyCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Set from the selected depot's FleetIsUsingTPMS. When true, SetTirematicsValues and
        /// ApplyTirematicsValuesFromPolicy copy the critical and warning limits into the Vehicle's
        /// low and high pressure limits.
        /// </summary>
        public bool _isDepotTPMSEnabled;
        public bool IsDepotTPMSEnabled
        {
            get { return _isDepotTPMSEnabled; }
            set
            {
                this.SetProperty(ref _isDepotTPMSEnabled, value);
            }
        }

        /// <summary>
        /// Set by UpdateIsMaintenancePolicyRequired to whether the Vehicle has a tire size group.
        /// IsMaintenancePolicyInvalid uses it to demand a named policy.
        /// </summary>
        private bool isMaintenancePolicyRequired;
        public bool IsMaintenancePolicyRequired
        {
            get { return isMaintenancePolicyRequired; }
            set
            {
                this.SetProperty(ref isMaintenancePolicyRequired, value);
            }
        }

        public IReadOnlyCollection<TPMS.VehicleTypeNew> AllVehicleTypeNews
        {
            get { return this._allvehicleTypeNew; }
            set
            {
                this.SetProperty(ref _allvehicleTypeNew, value);
            }
        }

        public IReadOnlyCollection<TPMS.VehicleTypeNew> VehicleTypeNews
        {
            get { return this._vehicleTypeNews; }
            set
            {
                this.SetProperty(ref _vehicleTypeNews, value);
            }
        }

        public int VehicleTypeNewSelected
        {
            get { return this._vehicleTypeNewSelected; }
            set
            {
                this.SetProperty(ref _vehicleTypeNewSelected, value);
            }
        }

        public TPMS.FleetVehicleType VehicleTypeNewSelectedObj
        {
            get { return this._vehicleTypeNewSelectedObj; }
            set
            {
                this.SetProperty(ref _vehicleTypeNewSelectedObj, value);
            }
        }

        public IReadOnlyCollection<TPMS.ViewVehicleTypeNewVehicleLayoutMapping> AllViewVehicleTypeNewVehicleLayoutMapping
        {
            get { return this._viewVehicleTypeNewVehicleLayoutMapping; }
            set
            {
                this.SetProperty(ref _viewVehicleTypeNewVehicleLayoutMapping, value);
            }
        }

        public List<TPMS.VehicleAxleDetail> VehicleAxleDetails
        {
            get { return vehicleAxleDetails; }
            set
            {
                this.SetProperty(ref vehicleAxleDetails, value);
            }
        }

        public bool IsUserTrackByHourVisible
        {
            get { return _isUserTrackByHourVisible; }
            set
            {
                this.SetProperty(ref _isUserTrackByHourVisible, value);
            }
        }

        private bool _isGeneral;
        private bool _isNoVehicleTypeNew;
        private bool _isVehicleTypeNewEdit;
        private bool _isMaintenancePolicy;
        private bool _isTractor;
        private bool _canChangeVehicleLayout;
        private bool _canChangeConfiguration;
        public string CreateVehiclePolicyPrompt => ResourceLoader.GetString("CreateVehiclePolicy");

        /// <summary>
        /// IsGeneral and IsMaintenancePolicy mark the current step. Setting either one true forces
        /// the other false; setting one false does not turn the other on.
        /// </summary>
        public bool IsGeneral
        {
            get { return this._isGeneral; }
            set
            {
                this.SetProperty(ref _isGeneral, value);
                if (value)
                {
                    IsMaintenancePolicy = false;
                }
            }
        }

        public bool IsNoVehicleTypeNew
        {
            get { return _isNoVehicleTypeNew; }
            set { SetProperty(ref _isNoVehicleTypeNew, value); }
        }

        public bool IsVehicleTypeNewEdit
        {
            get { return this._isVehicleTypeNewEdit; }
            set
            {
                this.SetProperty(ref _isVehicleTypeNewEdit, value);
            }
        }

        public bool IsMaintenancePolicy
        {
            get { return this._isMaintenancePolicy; }
            set
            {
                this.SetProperty(ref _isMaintenancePolicy, value);
                if (value)
                {
                    IsGeneral = false;
                }
            }
        }

        public bool IsTractor
        {
            get { return _isTractor; }
            private set { SetProperty(ref _isTractor, value); }
        }

        public bool CanChangeVehicleLayout
        {
            get => _canChangeVehicleLayout;
            private set => SetProperty(ref _canChangeVehicleLayout, value);
        }

        public bool CanChangeConfiguration
        {
            get => _canChangeConfiguration;
            private set => SetProperty(ref _canChangeConfiguration, value);
        }

        public int MaxPressure => pressureFormatService.MaxValue;
        public int MaxTreadDepth => treadDepthFormatService.MaxValue;

        /// <summary>
        /// Initialize reads Fleet for permissions and for AllowSpareTracking, so a subclass has to
        /// set it by the end of InitializeFromNavigationArgs. SetSelectedDepot replaces it with the
        /// depot's fleet.
        /// </summary>
        public TPMS.Fleet Fleet { get; set; }

        /// <summary>
        /// One row per axle standard, sorted by numeric axle code. Only PopulateAxleInfo rebuilds
        /// it, and PopulateAxleInfoForCurrentLayout reads its axles back.
        /// </summary>
        private List<AxlePolicyDetailsViewModel> axleInfo;
        public List<AxlePolicyDetailsViewModel> AxleInfo
        {
            get { return axleInfo; }
            set { SetProperty(ref axleInfo, value); }
        }

        /// <summary>
        /// These six flags have private setters and are set together by
        /// ApplyShouldShowSelectPolicyControl, which first resets all of them to false.
        /// </summary>
        private bool isApplyFleetPolicyControlVisible;
        public bool IsApplyFleetPolicyControlVisible
        {
            get { return isApplyFleetPolicyControlVisible; }
            private set { SetProperty(ref isApplyFleetPolicyControlVisible, value); }
        }

        private bool isApplyFleetPolicyControlEnabled;
        public bool IsApplyFleetPolicyControlEnabled
        {
            get { return isApplyFleetPolicyControlEnabled; }
            private set { SetProperty(ref isApplyFleetPolicyControlEnabled, value); }
        }

        private bool isCreateVehiclePolicyButtonEnabled;
        public bool IsCreateVehiclePolicyButtonEnabled
        {
            get { return isCreateVehiclePolicyButtonEnabled; }
            private set { SetProperty(ref isCreateVehiclePolicyButtonEnabled, value); }
        }

        private bool isCreateFleetPolicyButtonVisible;
        public bool IsCreateFleetPolicyButtonVisible
        {
            get { return isCreateFleetPolicyButtonVisible; }
            private set { SetProperty(ref isCreateFleetPolicyButtonVisible, value); }
        }

        private bool isCreateVehiclePolicyButtonVisible;
        public bool IsCreateVehiclePolicyButtonVisible
        {
            get { return isCreateVehiclePolicyButtonVisible; }
            private set { SetProperty(ref isCreateVehiclePolicyButtonVisible, value); }
        }

        /// <summary>
        /// Starts true, so the policy picker is visible before ApplyShouldShowSelectPolicyControl
        /// runs for the first time.
        /// </summary>
        private bool isSelectFleetPolicyControlVisible = true;
        public bool IsSelectFleetPolicyControlVisible
        {
            get { return isSelectFleetPolicyControlVisible; }
            set { SetProperty(ref isSelectFleetPolicyControlVisible, value); }
        }

        private bool isLoading;
        /// <summary>
        /// The setter does not use SetProperty, so every assignment shows or hides the busy
        /// indicator, even when the value is unchanged. Setting false always hides it, including
        /// the one ViewAppeared showed.
        /// </summary>
        public virtual bool IsLoading
        {
            get { return isLoading; }
            set
            {
                isLoading = value;
                if (!isLoading)
                {
                    this.DialogManager.HideBusyIndicator();
                }
                else
                {
                    this.DialogManager.ShowBusyIndicator(this.ResourceLoader.GetString("Loading"), string.Empty, false);
                }
                this.RaisePropertyChanged(() => IsLoading);
            }
        }

        public string Title
        {
            get { return title; }
            set { this.SetProperty(ref title, value); }
        }

        protected virtual string GeneralPageTitle => ResourceLoader.GetString("RegisterVehicle");
        private string MaintenancePolicyTitle => ResourceLoader.GetString("SetupPolicy");

        /// <summary>
        /// Points to the validator's own Errors dictionary, assigned in the constructor.
        /// </summary>
        public ObservableDictionary<string, string> Errors { get; set; }

        private string formattedVehicleId;
        public string FormattedVehicleId
        {
            get { return formattedVehicleId; }
            // Runs of whitespace collapse to one space, and a single trailing space is kept so the
            // user can keep typing. Vehicle.Number gets the trimmed text. For example, "  AB   12
            // " displays as "AB 12 " and stores "AB 12"; null stores null.
            set
            {
                if (value != null)
                {
                    var endsWithWhiteSpace = value.EndsWith(" ");
                    value = string.Join(" ", value.Split((char[])null, StringSplitOptions.RemoveEmptyEntries));
                    if (endsWithWhiteSpace)
                        value += " ";
                }

                formattedVehicleId = value;
                RaisePropertyChanged(() => FormattedVehicleId);
                Vehicle.Number = formattedVehicleId?.Trim();
            }
        }

        private bool allowSpareTracking;
        public bool AllowSpareTracking
        {
            get { return allowSpareTracking; }
            set { SetProperty(ref allowSpareTracking, value); }
        }

        private bool isSpareTireEnabledOnFleet;
        public bool IsSpareTireEnabledOnFleet
        {
            get { return isSpareTireEnabledOnFleet; }
            set { SetProperty(ref isSpareTireEnabledOnFleet, value); }
        }

        /// <summary>
        /// Both are set by SetFleetPermissionSettings during Initialize and stay false until then.
        /// </summary>
        public bool CanAddVehicleConfiguration { get; private set; }
        public bool CanAddMaintenancePolicy { get; private set; }

        /// <summary>
        /// The unsubscribe always runs first and clears the shared token, so the null check then
        /// always passes and the subscription moves to this instance.
        /// </summary>
        private void SubscribeSearchOptionSelectedMessage()
        {
            UnsubscribeSearchOptionSelectedMessage();
            if (_searchToken == null)
                _searchToken = _messenger.Subscribe<SearchOptionSelectedMessage>(OnSelectedMessage);
        }

        private void UnsubscribeSearchOptionSelectedMessage()
        {
            if (_searchToken != null)
            {
                _messenger.Unsubscribe<SearchOptionSelectedMessage>(_searchToken);
                _searchToken = null;
            }
        }

        private void InitializeVehicleDetailsGeneralViewModel()
        {
            VehicleDetailsGeneralViewModel = new VehicleRegistrationGeneralViewModel(this, VehicleService, navigationService, ResourceLoader, selectableObjectFactory);
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Creates the validator and the commands that do not depend on Initialize. MoveNextCommand
        /// and MovePreviousCommand are only created in Initialize, so they are null before it runs.
        /// On Windows, search results arrive through the messenger; elsewhere GoSearchCommand calls
        /// OnSelectedMessage directly. IsGeneral is set last, so the page opens on the general step
        /// with IsMaintenancePolicy false.
        /// </summary>
        public BaseVehicleRegistrationPageViewModel(IResourceLoader resourceLoader,
                                                    IVehicleService vehicleService,
                                                    IFleetService fleetService,
                                                    IMasterService masterService,
                                                    IMvxMessenger messenger,
                                                    IAccountService accountService,
                                                    IUntrackedInspectionService untrackedInspectionService,
                                                    IMvxNavigationService navigationService,
                                                    IPressureFormatService pressureFormatService,
                                                    ITreadDepthFormatService treadDepthFormatService,
                                                    IAnalyticsService analyticsService,
                                                    Selection.ISelectableObjectFactory selectableObjectFactory,
                                                    IDialogManager dialogManager,
                                                    IPlatformService platformService,
                                                    IUnknownTireService unknownTireService,
                                                    IRoleFeaturePermissionService roleFeaturePermissionService)
        {
            _untrackedInspectionService = untrackedInspectionService;
            _masterService = masterService;
            _messenger = messenger;
            this.navigationService = navigationService;
            this.pressureFormatService = pressureFormatService;
            this.treadDepthFormatService = treadDepthFormatService;
            this.analyticsService = analyticsService;
            this.selectableObjectFactory = selectableObjectFactory;
            this.platformService = platformService;
            this.roleFeaturePermissionService = roleFeaturePermissionService;
            ResourceLoader = resourceLoader;
            VehicleService = vehicleService;
            FleetService = fleetService;
            AccountService = accountService;
            DialogManager = dialogManager;
            this.unknownTireService = unknownTireService;

            validator = new LegacyValidation();
            Errors = validator.Errors;
            CloseVehicleTypeCommand = new MvxCommand(DoCloseVehicleTypeCommand);
            VehicleTypeNewCommand = new MvxCommand(DoVehicleTypeNewCommand);
            CreateVehiclePolicyCommand = new MvxAsyncCommand(CreateVehiclePolicy, () => !IsFleetPolicyRequired);
            SearchCommand = new MvxAsyncCommand<string>(GoSearchCommand);
            SelectPolicyCommand = new MvxAsyncCommand(SelectFleetPolicy);
            CreateFleetMaintenancePolicyCommand = new MvxAsyncCommand(CreateFleetPolicyOnline);
            // These lists start empty rather than null, so the IsFleetPolicyRequired setter and
            // UpdateIsMaintenancePolicyRequired can call Any() on them before any policy has
            // loaded.
            FilteredMaintenancePolicies = new List<TPMS.FleetVehicleDefault>();
            VehicleStandards = new List<TPMS.VehicleStandard>();
            allPoliciesForSelectedLayout = new List<TPMS.FleetVehicleDefault>();

            if (ApplicationHelper.SelectedPlatform == ApplicationHelper.ApplicationPlatform.Windows)
            {
                SubscribeSearchOptionSelectedMessage();
            }

            InitializeVehicleDetailsGeneralViewModel();

            IsGeneral = true;
        }
        #endregion

        /// <summary>
        /// MvvmCross calls this before Initialize; the args are only stored here and read later.
        /// </summary>
        public override void Prepare(RegisterVehicleArgs parameter)
        {
            registerVehicleArgs = parameter;
        }

        /// <summary>
        /// Layouts, vehicle types and mappings are loaded before InitializeFromNavigationArgs
        /// because SetExistingVehicleLayout looks types and layouts up in them. Axle details follow
        /// the subclass step because they pair with the VehicleStandards it loads. Permissions
        /// follow because they read Fleet. Hiding the busy indicator comes last, after the layout
        /// is drawn.
        /// </summary>
        public override async Task Initialize()
        {
            IsVehicleTypeNewEdit = false;
            IsNoVehicleTypeNew = false;
            IsDepotTPMSEnabled = false;
            Title = GeneralPageTitle;

            MoveNextCommand = new MvxAsyncCommand(DoNextCommmand);
            MovePreviousCommand = new MvxCommand(DoPreviousCommand);

            ConfigureValidationRules();

            vehicleLayoutUserControlViewModel = new VehicleLayoutUserControlViewModel(_masterService, _messenger, this.AccountService);



            AllVehicleLayouts = await _masterService.GetVehicleLayoutAsync();
            AllVehicleTypeNews = await _masterService.GetAllVehicleTypeNews();
            AllViewVehicleTypeNewVehicleLayoutMapping = await FleetService.GetVehicleTypeNewVehicleLayoutMapping();
            IsUserTrackByHourVisible = AccountService.CurrentUser.IsTrackByHours ?? false;
            IsDepotSelectable = false;
            await InitializeFromNavigationArgs(registerVehicleArgs);
            // Assigned after the subclass step, so the number from the args goes through the
            // whitespace rules and overwrites Vehicle.Number. A null VehicleNumber leaves
            // Vehicle.Number null.
            FormattedVehicleId = registerVehicleArgs.VehicleNumber;

            await LoadVehicleAxleDetails(Vehicle.Id);

            await SetFleetPermissionSettings(Fleet);

            CanChangeVehicleLayout = await CanChangeVehicleLayoutAsync();

            onLoaded?.Invoke(null, null);

            if (ExistingVehicle != null)
            {
                // Makes the loaded layout the baseline for IsModifiedRecords and for the
                // layout-change check in UpdateVehicleBasedOnFleetVehicleTypeSelection.
                ExistingVehicle.VehicleLayoutId = Vehicle.VehicleLayoutId;
                AllowSpareTracking = Vehicle.AllowSpareTracking;
            }

            SetInitialPropertyValues();

            await vehicleLayoutUserControlViewModel.RedrawLayoutAsync(Vehicle.VehicleLayoutId, false);
            vehicleLayoutUserControlViewModel.UpdateButtonsBackground(new List<KeyValuePair<string, string>>());

            onImageRequest?.Invoke(null, null);
            // Hooked only now, so tire size selections made by the subclass during
            // InitializeFromNavigationArgs do not re-filter policies through
            // UpdateSelectedFleetSize.
            VehicleDetailsGeneralViewModel.FleetVehicleSizeSelected += OnFleetVehicleSizeSelected;
            IsSpareTireEnabledOnFleet = Fleet.AllowSpareTracking;

            IsLoading = false;
            RaisePolicyProperties();
        }

        /// <summary>
        /// Shows the busy indicator only while Initialize is still running and no other dialog is
        /// open. Initialize hides it again when it finishes.
        /// </summary>
        public override void ViewAppeared()
        {
            if (InitializeTask.IsNotCompleted && !IsAnotherDialogShowing)
            {
                IsLoading = true;
            }
        }

        /// <summary>
        /// Releases the shared static search subscription before the base teardown.
        /// </summary>
        public override void ViewDestroy(bool viewFinishing = true)
        {
            UnsubscribeSearchOptionSelectedMessage();
            base.ViewDestroy(viewFinishing);
        }

        /// <summary>
        /// Joins the localized axle word and the code with a space, for example "Axle" and "3" give
        /// "Axle 3".
        /// </summary>
        public string GetFormattedAxleDetailPrompt(string axleCode)
        {
            return AxleLinePrompt + " " + axleCode;
        }

        /// <summary>
        /// Matches the child's size groups by the Vehicle's FleetVehicleSizeGroupId. With no Id
        /// set, the selection is left as it is; with no match it becomes null.
        /// </summary>
        protected void AssignExistingTireSizes()
        {
            if (Vehicle.FleetVehicleSizeGroupId.HasValue)
            {
                VehicleDetailsGeneralViewModel.SelectedFleetVehicleSizeGroup = VehicleDetailsGeneralViewModel.FleetVehicleSizeGroups.FirstOrDefault(x => x.Id == Vehicle.FleetVehicleSizeGroupId);
            }
        }

        /// <summary>
        /// async void because it is an event handler; it only forwards to UpdateSelectedFleetSize.
        /// </summary>
        private async void OnFleetVehicleSizeSelected(object sender, EventArgs e)
        {
            await UpdateSelectedFleetSize();
        }

        /// <summary>
        /// Runs after the tire size group changes. A vehicle-level policy is dropped, and the list
        /// is re-filtered. On a new vehicle a single remaining policy is applied at once, which
        /// also sets IsFleetPolicyRequired. Otherwise a selection no longer in the list is cleared;
        /// with an empty list All returns true, so it is cleared too. For example, if filtering
        /// leaves only policy A on a new vehicle, A is applied.
        /// </summary>
        private async Task UpdateSelectedFleetSize()
        {
            if (!IsFleetPolicyRequired)
            {
                SelectedMaintenancePolicy = null;
            }

            FilterAvailablePolicies();

            if (FilteredMaintenancePolicies.Count == 1 && !IsEditVehicle)
            {
                var policy = FilteredMaintenancePolicies.First();
                Vehicle.FleetVehicleDefaultId = policy.Id;
                await ApplyMaintenancePolicy(policy.Id);
            }
            else if (FilteredMaintenancePolicies.All(p => !(SelectedMaintenancePolicy?.Id == p.Id)))
            {
                SelectedMaintenancePolicy = null;
            }
        }

        /// <summary>
        /// Copies the selected group's Id onto the Vehicle, then filters. No group keeps only
        /// policies with no group ref. A group with ref 12 keeps only policies whose
        /// FleetVehicleSizeGroupRefId is 12. A group without a ref leaves the list unchanged.
        /// </summary>
        protected void FilterAvailablePolicies()
        {
            var selectedVehicleConfiguration = VehicleDetailsGeneralViewModel.SelectedFleetVehicleSizeGroup;
            Vehicle.FleetVehicleSizeGroupId = selectedVehicleConfiguration?.Id;
            if (selectedVehicleConfiguration == null)
            {
                FilterPoliciesByLayoutWithoutTireSizes();
                return;
            }

            if (selectedVehicleConfiguration.FleetVehicleSizeGroupRefId != null)
            {
                FilterPoliciesByLayoutAndTireSizes(selectedVehicleConfiguration.FleetVehicleSizeGroupRefId.Value);
            }
        }

        /// <summary>
        /// Nulls the five vehicle-level limits, refreshes the computed limit properties, and blanks
        /// the per-axle standard values.
        /// </summary>
        private void ClearVehicleLevelPolicyDetails()
        {
            Vehicle.WarningLimit = null;
            Vehicle.CriticalLimit = null;
            Vehicle.MaxPressureMismatch = null;
            Vehicle.NoOfDaysVehicleNotSeen = null;
            Vehicle.PressureDiffAcrossAxle = null;
            RaisePolicyProperties();
            ClearAllPressureAndPullPointStandards();
        }

        /// <summary>
        /// Keeps one standard per axle but empties its values, so the axle rows stay while
        /// pressures and pullpoints must be re-entered. The rebuild takes axles from the current
        /// AxleInfo, so AxleInfo has to exist whenever there are standards.
        /// </summary>
        private void ClearAllPressureAndPullPointStandards()
        {
            foreach (var standard in VehicleStandards)
            {
                standard.Pressure = null;
                standard.Pullpoint = null;
                standard.MinPSI = null;
                standard.AllowRetread = false;
            }
            if (VehicleStandards.Any())
            {
                PopulateAxleInfoForCurrentLayout(VehicleStandards);
            }
        }

        /// <summary>
        /// Only policies with no tire size group ref remain; a null source list leaves
        /// FilteredMaintenancePolicies as it was.
        /// </summary>
        private void FilterPoliciesByLayoutWithoutTireSizes()
        {
            if (allPoliciesForSelectedLayout != null)
            {
                FilteredMaintenancePolicies = allPoliciesForSelectedLayout
                                                 .Where(policy => !policy.FleetVehicleSizeGroupRefId.HasValue)
                                                 .ToList();

            }
        }

        /// <summary>
        /// Only policies whose group ref equals the given value remain; a null source list leaves
        /// FilteredMaintenancePolicies unchanged.
        /// </summary>
        private void FilterPoliciesByLayoutAndTireSizes(int fleetVehicleSizeGroupRefId)
        {
            if (allPoliciesForSelectedLayout != null)
            {
                FilteredMaintenancePolicies = allPoliciesForSelectedLayout
                                                     .Where(policy => policy.FleetVehicleSizeGroupRefId == fleetVehicleSizeGroupRefId)
                                                     .ToList();
            }
        }

        /// <summary>
        /// Opens the vehicle type editor panel; DoCloseVehicleTypeCommand closes it.
        /// </summary>
        private void DoVehicleTypeNewCommand()
        {
            IsVehicleTypeNewEdit = true;
        }

        /// <summary>
        /// Reloads the current Fleet's vehicle types, keeping only those with a VehicleTypeNewId.
        /// </summary>
        public Task RefreshFleetVehicleTypes()
        {
            return BuildFleetVehicleTypes(Fleet.Id);
        }

        private void DoCloseVehicleTypeCommand()
        {
            IsVehicleTypeNewEdit = false;
        }

        /// <summary>
        /// Changes SelectedMaker only when a loaded maker matches and its Id is positive. A null,
        /// -1 or unknown Id keeps the previous selection.
        /// </summary>
        public void SelectMakerValueByMakerId(int? makerId)
        {
            if (Makers != null)
            {
                var selectedValue = Makers.FirstOrDefault(x => x.Id == makerId);
                if (selectedValue != null && selectedValue.Id > 0)
                {
                    this.SelectedMaker = selectedValue;
                }
            }
        }

        /// <summary>
        /// Same rule as SelectMakerValueByMakerId for models: only a loaded model with a matching
        /// positive Id replaces the selection.
        /// </summary>
        public void SelectModelValueByModelId(int? modelId)
        {
            if (Models != null)
            {
                var selectedValue = Models.FirstOrDefault(x => x.Id == modelId);
                if (selectedValue != null && selectedValue.Id > 0)
                {
                    this.SelectedModel = selectedValue;
                }
            }
        }

        /// <summary>
        /// Runs only when both the structure name and the type name are filled in. It takes the
        /// first fleet type matching both names, records it on the Vehicle, then cascades through
        /// layout, standards, policies and makers.
        /// </summary>
        public async Task SetSelectedVehicleType()
        {
            if (!string.IsNullOrEmpty(SelectedVehicleStructure) && !string.IsNullOrEmpty(SelectedVehicleTypeName))
            {
                var fleetVehicleType = FleetVehicleTypes.FirstOrDefault(fvt =>
                   fvt.VehicleStructureName == SelectedVehicleStructure
                   && fvt.VehicleTypeName == SelectedVehicleTypeName);

                Vehicle.FleetVehicleTypeId = fleetVehicleType.Id;
                VehicleTypeNewSelectedObj = fleetVehicleType;
                await UpdateVehicleBasedOnFleetVehicleTypeSelection(fleetVehicleType);
            }
        }

        /// <summary>
        /// Applies a search pick by its upper-cased Key. A maker pick stores the Id and name,
        /// reloads that maker's models and clears the model, which may belong to the old maker; a
        /// null Id skips the reload. A model pick stores the Id and name. A depot pick loads the
        /// depot and its fleet. Errors are tracked, and the busy indicator is hidden in finally.
        /// async void lets it serve as the messenger callback.
        /// </summary>
        public async void OnSelectedMessage(SearchOptionSelectedMessage selectedMessage)
        {
            if (selectedMessage.Helper != null && selectedMessage.Helper.Key != null)
            {
                switch (selectedMessage.Helper.Key.ToUpper())
                {
                    case "VEHICLEMAKER":
                        this.VehicleMakerId = selectedMessage.Helper.Id;
                        Vehicle.MakerId = selectedMessage.Helper.Id;
                        Vehicle.MakerName = selectedMessage.Helper.Value;
                        if (selectedMessage.Helper.Id != null)
                        {
                            IsLoading = true;
                            try
                            {
                                await LoadModelsForType(selectedMessage.Helper.Id);
                                SelectedModel = null;
                                this.Vehicle.VehicleModelId = null;
                            }
                            catch (Exception ex)
                            {
                                analyticsService.TrackError(ex);
                            }
                            finally
                            {
                                IsLoading = false;
                            }
                        }
                        break;
                    case "VEHICLEMODEL":
                        this.VehicleModelId = selectedMessage.Helper.Id;
                        Vehicle.VehicleModelId = selectedMessage.Helper.Id;
                        Vehicle.ModelName = selectedMessage.Helper.Value;
                        break;
                    case "DEPOT":
                        if (selectedMessage.Helper.Id != null)
                        {
                            IsLoading = true;
                            try
                            {
                                await SetSelectedDepot(selectedMessage.Helper.Id.Value);
                            }
                            catch (Exception ex)
                            {
                                analyticsService.TrackError(ex);
                            }
                            finally
                            {
                                IsLoading = false;
                            }
                        }
                        break;
                    default:
                        break;
                }

            }
        }

        /// <summary>
        /// Shows the filtered policies in a picker. The create-policy header button shows only with
        /// permission, and its check keeps the user in the list with an offline notice when there
        /// is no network. A header tap then creates a fleet policy, and a picked row is applied by
        /// matching its display text to a policy name, so the first policy with that name wins.
        /// </summary>
        private async Task SelectFleetPolicy()
        {
            if (FilteredMaintenancePolicies != null)
            {
                var navArgs = Selection.BaseSelectionArgs.Create(
                            FilteredMaintenancePolicies.Select(p => selectableObjectFactory.Build(p)),
                            null,
                            ResourceLoader.GetString("Search"),
                            null,
                            ResourceLoader.GetString("Search"),
                            shouldShowHeaderActionButton: true,
                            canReturnHeaderButton: async () =>
                            {
                                bool validToContinue = true;
                                if (!(await platformService.IsConnectedToNetwork()))
                                {
                                    await new OkDialog(DialogManager, ResourceLoader, "MaintenancePolicyCreatedOffline").ExecuteAsync();
                                    validToContinue = false;
                                }

                                return validToContinue;
                            });

                navArgs.HeaderActionButtonText = CreatePolicyPrompt;
                navArgs.ShouldShowHeaderActionButton = CanAddMaintenancePolicy;

                var selectedItem = await navigationService.Navigate<SingleSelectionViewModel, Selection.BaseSelectionArgs, Selection.BaseSelectionResult>(navArgs);

                if (selectedItem.DidSelectHeaderButtonAction)
                {
                    await CreateFleetPolicy();
                }

                if (selectedItem.SelectedItem != null)
                {
                    await AssignPolicy(a => a.Name == selectedItem.SelectedItem.DisplayText);
                }
            }
        }

        /// <summary>
        /// Entry for the standalone create button: shows the offline notice and stops when there is
        /// no network, otherwise goes on to CreateFleetPolicy.
        /// </summary>
        private async Task CreateFleetPolicyOnline()
        {
            if (!(await platformService.IsConnectedToNetwork()))
            {
                await new OkDialog(DialogManager, ResourceLoader, "MaintenancePolicyCreatedOffline").ExecuteAsync();
                return;
            }

            await CreateFleetPolicy();
        }

        /// <summary>
        /// Checks permission, then opens the policy editor prefilled with the current layout and
        /// tire size group ref. When an Id comes back, the policies for the Vehicle's type are
        /// reloaded and filtered, the new policy is applied, and the controls are recomputed with a
        /// policy now known to exist.
        /// </summary>
        private async Task CreateFleetPolicy()
        {
            if (!CanAddMaintenancePolicy)
            {
                await new OkDialog(DialogManager, ResourceLoader, "NoPermissionForUser").ExecuteAsync();
                return;
            }

            var defaultToCreate = new TPMS.FleetVehicleDefault()
            {
                FleetVehicleLayout = new TPMS.FleetVehicleLayout
                {
                    VehicleLayout = new TPMS.VehicleLayout()
                    {
                        Id = Vehicle.VehicleLayoutId
                    }
                },
                FleetVehicleSizeGroupRefId = VehicleDetailsGeneralViewModel.SelectedFleetVehicleSizeGroup?.FleetVehicleSizeGroupRef?.Id
            };

            var result = await navigationService.Navigate<AddMaintenancePolicyDetailsPageViewModel, NavigationArgs.Policies.AddPolicyNavigationArgs, PolicyNavigationReturnArgs>(new NavigationArgs.Policies.AddPolicyNavigationArgs(Fleet.Id, defaultToCreate));
            if (result.FleetVehicleDefaultId != null)
            {
                await BuildMaintenancePolicies(Vehicle);
                FilterAvailablePolicies();
                await AssignPolicy(a => a.Id == result.FleetVehicleDefaultId);
                IsCreateFleetPolicyButtonVisible = false;
                ApplyShouldShowSelectPolicyControl(true, VehicleDetailsGeneralViewModel.SelectedFleetVehicleSizeGroup != null, CanAddMaintenancePolicy);
            }
        }

        /// <summary>
        /// Opens the editor for a vehicle-level policy. Only a result with standards is applied:
        /// the fleet policy is dropped, VehicleStandards and AxleInfo are rebuilt from the returned
        /// standards against the current layout, and axle details are reloaded. Both lists hold the
        /// same standard objects. The limit properties are refreshed even on cancel.
        /// </summary>
        private async Task CreateVehiclePolicy()
        {
            FullPolicyNavigationReturnArgs axleDetails = await navigationService.Navigate<AddMaintenancePolicyDetailsPageViewModel, NavigationArgs.Policies.AddPolicyNavigationArgs, FullPolicyNavigationReturnArgs>(new NavigationArgs.Policies.AddPolicyNavigationArgs(Fleet.Id, Vehicle));

            if (axleDetails.VehicleDefault != null && axleDetails.VehicleDefault.VehicleDefaultStandards.Any())
            {
                SelectedMaintenancePolicy = null;
                VehicleStandards = axleDetails.VehicleDefault.VehicleDefaultStandards.OfType<TPMS.VehicleStandard>().ToList();
                PopulateAxleInfoForCurrentLayout(axleDetails.VehicleDefault.VehicleDefaultStandards.OfType<TPMS.VehicleStandard>().ToList());
                await LoadVehicleAxleDetails(Vehicle.Id);
                await RaisePropertyChanged(() => Vehicle);
            }
            RaisePolicyProperties();
        }

        /// <summary>
        /// Takes the first filtered policy matching the query and records it on the selection and
        /// the Vehicle. LoadVehicleStandards then copies its standards, limits and tirematics
        /// values before the limit properties are refreshed.
        /// </summary>
        private async Task AssignPolicy(Func<TPMS.FleetVehicleDefault, bool> policyQuery)
        {
            TPMS.FleetVehicleDefault policy = FilteredMaintenancePolicies.FirstOrDefault(policyQuery);

            SelectedMaintenancePolicy = policy;
            Vehicle.FleetVehicleDefaultId = policy.Id;
            await LoadVehicleStandards(policy);
            RaisePolicyProperties();
        }

        /// <summary>
        /// Notifies the view about all six policy control flags at once.
        /// </summary>
        private void RaisePolicyControlVisibilityProperties()
        {
            RaisePropertyChanged(() => IsApplyFleetPolicyControlEnabled);
            RaisePropertyChanged(() => IsApplyFleetPolicyControlVisible);
            RaisePropertyChanged(() => IsSelectFleetPolicyControlVisible);
            RaisePropertyChanged(() => IsCreateFleetPolicyButtonVisible);
            RaisePropertyChanged(() => IsCreateVehiclePolicyButtonEnabled);
            RaisePropertyChanged(() => IsCreateVehiclePolicyButtonVisible);
        }

        /// <summary>
        /// The five limits are computed from the policy or the Vehicle, so they only update in the
        /// view when notified here.
        /// </summary>
        private void RaisePolicyProperties()
        {
            RaisePropertyChanged(() => WarningLimit);
            RaisePropertyChanged(() => CriticalLimit);
            RaisePropertyChanged(() => MaxPressureMismatch);
            RaisePropertyChanged(() => NoOfDaysVehicleNotSeen);
            RaisePropertyChanged(() => PressureDiffAcrossAxle);
        }

        /// <summary>
        /// Builds picker options for the given action and, if the user picks one, wraps the choice
        /// with the action as Key and hands it to OnSelectedMessage. That call is async void and
        /// not awaited, so this command can finish before the model or depot loading does.
        /// </summary>
        private async Task GoSearchCommand(string param)
        {
            var source = SourceList(param);
            if (source == null)
            {
                return;
            }

            var navArgs = Selection.BaseSelectionArgs.Create(
                            source.OrderBy(c => c.Key).Select(c => selectableObjectFactory.Build(c)),
                            null,
                            ResourceLoader.GetString("Search"),
                            null,
                            ResourceLoader.GetString("Search"),
                            shouldShowHeaderActionButton: true);

            var selectedItem = await navigationService.Navigate<SingleSelectionViewModel, Selection.BaseSelectionArgs, Selection.BaseSelectionResult>(navArgs);

            if (selectedItem.SelectedItem == null)
            {
                return;
            }

            var selectedHelper = new SearchViewHelper() { Key = param, Id = selectedItem.SelectedItem.Id, Value = selectedItem.SelectedItem.DisplayText };

            var message = new SearchOptionSelectedMessage(this, selectedHelper);

            OnSelectedMessage(message);
        }

        /// <summary>
        /// Turns the loaded depots, makers or models into picker entries tagged with the action. An
        /// unknown action or a list not yet loaded gives an empty list.
        /// </summary>
        public List<SearchViewHelper> SourceList(string source)
        {
            var searchOptions = new List<SearchViewHelper>();

            switch (source)
            {
                case DEPOT_SEARCH_ACTION:
                    if (Depots != null)
                    {
                        foreach (var depot in Depots)
                        {
                            searchOptions.Add(new SearchViewHelper()
                            {
                                Id = depot.Id,
                                Key = source,
                                Value = depot.DisplayName
                            });
                        }
                    }
                    break;
                case VEHICLE_MAKER_SEARCH_ACTION:
                    if (Makers != null)
                    {
                        foreach (var maker in Makers)
                        {
                            searchOptions.Add(new SearchViewHelper()
                            {
                                Id = maker.Id,
                                Key = source,
                                Value = maker.Name
                            });
                        }
                    }
                    break;
                case VEHICLE_MODEL_SEARCH_ACTION:
                    if (Models != null)
                    {
                        foreach (var model in Models)
                        {
                            searchOptions.Add(new SearchViewHelper()
                            {
                                Id = model.Id,
                                Key = source,
                                Value = model.Name
                            });
                        }
                    }
                    break;
            }

            return searchOptions;
        }

        /// <summary>
        /// Depots must contain the Id, since the found depot is dereferenced. The depot's TPMS flag
        /// is copied to the page and the Vehicle, and Fleet is replaced with the depot's fleet,
        /// which later permissions, policy creation and validation read.
        /// </summary>
        public async Task SetSelectedDepot(int depotId)
        {
            SelectedDepot = Depots.FirstOrDefault(depot => depot.Id == depotId);
            IsDepotTPMSEnabled = SelectedDepot.FleetIsUsingTPMS;
            if (Vehicle != null)
            {
                Vehicle.DepotId = depotId;
                Vehicle.IsTirematicsEquipped = IsDepotTPMSEnabled;
            }

            Fleet = await FleetService.GetFleetByIdAsync(SelectedDepot.FleetId);
        }

        /// <summary>
        /// Both permissions are asked for the given fleet and cached for the rest of the page's
        /// life.
        /// </summary>
        private async Task SetFleetPermissionSettings(TPMS.Fleet fleet)
        {
            CanAddVehicleConfiguration = await roleFeaturePermissionService.CanAddEditVehicleConfiguration(fleet);
            CanAddMaintenancePolicy = await roleFeaturePermissionService.CanAddEditMaintenancePolicy(fleet);
        }

        /// <summary>
        /// Rules are re-added only while on the general step.
        /// </summary>
        private void SetandResetRules()
        {
            if (IsGeneral)
            {
                ConfigureValidationRules();
            }
        }

        private void BackSetandResetRules()
        {
            if (IsGeneral)
            {
                ConfigureValidationRules();
            }
        }

        /// <summary>
        /// Invalid only when a policy is required, because a tire size group is set, and no policy
        /// name is selected.
        /// </summary>
        private bool IsMaintenancePolicyInvalid()
        {
            var isMaintenancePolicyInvalid = IsMaintenancePolicyRequired && string.IsNullOrEmpty(SelectedMaintenancePolicyName);

            return isMaintenancePolicyInvalid;
        }

        /// <summary>
        /// True only when there is at least one standard and every one has both a pressure and a
        /// pullpoint. An empty list counts as invalid, so a vehicle with no axle standards cannot
        /// be saved.
        /// </summary>
        private bool IsVehicleStandardsValid()
        {
            if (VehicleStandards.Any())
            {
                return VehicleStandards.All(std => std.Pressure != null && std.Pullpoint != null);
            }

            return false;
        }

        /// <summary>
        /// Switches to the policy step and its title, then decides which policy controls apply.
        /// </summary>
        protected async Task MoveToMaintenancePolicy()
        {
            IsMaintenancePolicy = true;
            Title = MaintenancePolicyTitle;
            await UpdateIsMaintenancePolicyRequired();
        }

        /// <summary>
        /// With permission, no policies and no tire size group, only the controls are set.
        /// Otherwise incomplete standards force a fleet policy and retry auto-selection, and a
        /// policy is required when a group is set. Without permission or policies, a support dialog
        /// shows and the method returns early. Last, a policy without a group on a grouped vehicle,
        /// or a dangling policy Id, is cleared.
        /// </summary>
        private async Task UpdateIsMaintenancePolicyRequired()
        {
            var doPoliciesExist = FilteredMaintenancePolicies.Any();

            if (CanAddMaintenancePolicy && doPoliciesExist == false && Vehicle.FleetVehicleSizeGroupId == null)
            {
                ApplyShouldShowSelectPolicyControl(doPoliciesExist, false, CanAddMaintenancePolicy);
            }
            else
            {
                // doPoliciesExist was read before this call re-filters, so the later checks use
                // the count from before auto-selection.
                if (IsVehicleStandardsValid() == false)
                {
                    IsFleetPolicyRequired = true;
                    await UpdateSelectedFleetSize();
                }

                IsMaintenancePolicyRequired = Vehicle.FleetVehicleSizeGroupId != null;

                if (CanAddMaintenancePolicy == false && doPoliciesExist == false)
                {
                    // If they cannot add a policy, and there are no pre-existing policies
                    // show them the no policies exist dialog.
                    DisplayNoPoliciesExistDialog();
                    return;
                }

                ApplyShouldShowSelectPolicyControl(doPoliciesExist, Vehicle.FleetVehicleSizeGroupId != null, CanAddMaintenancePolicy);
                if (IsSelectedPolicyToTireSizeMismatch() || IsCreateFleetPolicyButtonVisible)
                {
                    // The selected policy / mismatch with tire size selection
                    // So reset it to avoid the policy and therefore vehicle
                    // settings from being incorrect.
                    this.SelectedMaintenancePolicy = null;
                    this.Vehicle.FleetVehicleDefaultId = null;
                    this.ClearVehicleLevelPolicyDetails();
                }

                if (IsVehicleKeyToSelectedPolicyMismatch())
                {
                    this.Vehicle.FleetVehicleDefaultId = null;
                    this.ClearVehicleLevelPolicyDetails();
                }
            }

            RaisePolicyProperties();
        }

        /// <summary>
        /// All flags start false. Without a required fleet policy, the vehicle-policy button and
        /// the apply-fleet-policy toggle show. With one, the toggle shows only when no tire size
        /// group is chosen, and the picker or the create-fleet button shows depending on whether
        /// policies exist. For example: required, group chosen, policies exist gives the picker
        /// alone.
        /// </summary>
        private void ApplyShouldShowSelectPolicyControl(bool isAPolicyExists, bool isTireSizeGroupSelected, bool canCreateMaintenancePolicy)
        {
            IsApplyFleetPolicyControlEnabled = false;
            IsApplyFleetPolicyControlVisible = false;
            IsSelectFleetPolicyControlVisible = false;
            IsCreateFleetPolicyButtonVisible = false;
            IsCreateVehiclePolicyButtonEnabled = false;
            IsCreateVehiclePolicyButtonVisible = false;

            if (IsFleetPolicyRequired == false)
            {
                IsCreateVehiclePolicyButtonEnabled = true;
                IsCreateVehiclePolicyButtonVisible = true;
                IsApplyFleetPolicyControlEnabled = true;
                IsApplyFleetPolicyControlVisible = true;
                return;
            }

            if (isTireSizeGroupSelected == false)
            {
                IsApplyFleetPolicyControlEnabled = true;
                IsApplyFleetPolicyControlVisible = true;
            }

            if (isAPolicyExists)
            {
                IsSelectFleetPolicyControlVisible = true;
            }
            else
            {
                IsCreateFleetPolicyButtonVisible = true;
            }

            if (canCreateMaintenancePolicy == false && isAPolicyExists == false)
            {
                IsCreateFleetPolicyButtonVisible = true;
            }

            RaisePolicyControlVisibilityProperties();
        }

        /// <summary>
        /// True when the selected policy has no tire size group ref while the Vehicle has a tire
        /// size group.
        /// </summary>
        private bool IsSelectedPolicyToTireSizeMismatch()
        {
            if (this.SelectedMaintenancePolicy != null)
            {
                return SelectedMaintenancePolicy.FleetVehicleSizeGroupRefId == null && this.Vehicle.FleetVehicleSizeGroupId != null;
            }

            return false;
        }

        /// <summary>
        /// True when the Vehicle still carries a policy Id but nothing is selected in the picker.
        /// </summary>
        private bool IsVehicleKeyToSelectedPolicyMismatch()
        {
            bool result = this.Vehicle.FleetVehicleDefaultId != null && this.SelectedMaintenancePolicy == null;

            return result;
        }

        /// <summary>
        /// The dialog call is not awaited, so the caller continues while the message is still open.
        /// </summary>
        private void DisplayNoPoliciesExistDialog()
        {
            this.DialogManager.ShowMessageAsync(ResourceLoader.GetString("ContactSupportToAddPolicyDesc"), ResourceLoader.GetString("ContactSupportToAddPolicy"));
        }

        /// <summary>
        /// The pressure is stored as converted by the format service for the user's preferred unit;
        /// the pullpoint setter below does the same for tread depth.
        /// </summary>
        public void SetVehicleStandardPressure(TPMS.VehicleStandard vehicleStandard, double pressure)
        {
            vehicleStandard.Pressure = pressureFormatService.GetPressureByUserPreference(pressure);
        }

        public void SetVehicleStandardPullpoint(TPMS.VehicleStandard vehicleStandard, double? pullpoint)
        {
            vehicleStandard.Pullpoint = treadDepthFormatService.GetFormattedTreadDepth(pullpoint);
        }

        /// <summary>
        /// Hook for subclasses to load an existing vehicle or defaults. It runs after master data
        /// is loaded and before the vehicle number, axle details and permissions are set.
        /// </summary>
        protected virtual Task InitializeFromNavigationArgs(RegisterVehicleArgs args)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Fills the structure and type name pickers from the Vehicle's fleet type, when that type
        /// is among FleetVehicleTypes.
        /// </summary>
        private void SetInitialPropertyValues()
        {
            if (this.FleetVehicleTypes != null)
            {
                var vehicleType = FleetVehicleTypes.FirstOrDefault(a => a.Id == Vehicle.FleetVehicleTypeId);
                if (vehicleType != null)
                {
                    this.SelectedVehicleStructure = vehicleType.VehicleStructureName;
                    this.SelectedVehicleTypeName = vehicleType.VehicleTypeName;
                }
            }
        }

        /// <summary>
        /// Needs SelectedDepot and a fleet type for fromVehicle, as both are dereferenced. When the
        /// type has no known VehicleTypeNew, the page is flagged and candidate new types are built
        /// from mappings whose tractor flag, wheel count and chassis match the layout; the old type
        /// is kept in the picker list. Otherwise makers load. Then the type, layout and structure
        /// Id are recorded.
        /// </summary>
        protected async Task SetExistingVehicleLayout(TPMS.Vehicle fromVehicle)
        {
            this.FleetVehicleTypes = await this.FleetService.GetAllFleetVehicleTypesAsync(this.SelectedDepot.FleetId);

            var fleetVehicleType = this.FleetVehicleTypes.FirstOrDefault(a => a.Id == fromVehicle.FleetVehicleTypeId);

            TPMS.VehicleTypeNew vehicleTypeNew1 = this.AllVehicleTypeNews.FirstOrDefault(x => x.Id == fleetVehicleType.VehicleTypeNewId);

            TPMS.VehicleLayout vehicleLayout1 = this.AllVehicleLayouts.FirstOrDefault(x => x.Id == fleetVehicleType.VehicleLayoutId);
            var filterlist = FleetVehicleTypes.Where(x => x.VehicleTypeNewId.HasValue).ToList();
            if (vehicleTypeNew1 == null)
            {
                this.IsNoVehicleTypeNew = true;
                if (fleetVehicleType != null && vehicleLayout1 != null)
                {
                    var mappingsTemp = this.AllViewVehicleTypeNewVehicleLayoutMapping.Where(x => x.VehicleLayoutId == fleetVehicleType.VehicleLayoutId).ToList();
                    this.VehicleTypeNews = mappingsTemp.Join(this.AllVehicleTypeNews, mapping => mapping.VehicleTypeNewId, vehicleType => vehicleType.Id, (mapping, vehicleType) => new { mapping, vehicleType })
                        .Where(a => a.vehicleType.IsTractor == a.mapping.VehicleStructureIsTractor && a.mapping.WheelCountId == vehicleLayout1.WheelCountId && a.mapping.ChasisTypeId == vehicleLayout1.ChassisTypeId).Select(a => a.vehicleType).Distinct().ToList();
                    filterlist.Add(fleetVehicleType);
                }
            }
            else
            {
                await LoadMakersForType(fleetVehicleType);
            }

            this.FleetVehicleTypes = filterlist;
            this.VehicleTypeNewSelectedObj = fleetVehicleType;
            Vehicle.FleetVehicleTypeId = fleetVehicleType.Id;
            Vehicle.VehicleLayoutId = fleetVehicleType.VehicleLayoutId;
            VehicleStructureIDFromVehicle = fromVehicle.VehicleStuctureId;
            await VehicleDetailsGeneralViewModel.SetFleetVehicleType(fleetVehicleType);
        }

        /// <summary>
        /// Loads the policies for fromVehicle's layout. Without a policy Id the vehicle's own
        /// standards are used, copied onto this Vehicle's Id when asCopy is true; with one, that
        /// policy is applied. The Id is kept for restoring after a type change.
        /// </summary>
        protected async Task SetExistingMaintenancePolicy(TPMS.Vehicle fromVehicle, bool asCopy)
        {
            await BuildMaintenancePolicies(fromVehicle);
            if (fromVehicle.FleetVehicleDefaultId == null)
            {
                await LoadVehicleStandards(fromVehicle, asCopy);
            }
            else
            {
                await ApplyMaintenancePolicy(fromVehicle.FleetVehicleDefaultId.Value);
            }
            FleetVehicleDefaultIdFromVehicle = fromVehicle.FleetVehicleDefaultId;
        }

        /// <summary>
        /// Resolves fleet type, then the fleet's layouts, then the layout matching the type's
        /// VehicleLayoutId, then its policies. FilteredMaintenancePolicies is reset to the full
        /// list, so callers filter afterwards; a missing layout passes a null Id to the service.
        /// </summary>
        private async Task BuildMaintenancePolicies(TPMS.Vehicle fromVehicle)
        {
            var fleetVehicleType = await FleetService.GetFleetVehicleTypeAsync(fromVehicle.FleetVehicleTypeId);
            var fleetvehiclelayouts = await FleetService.GetFleetVehicleLayoutsAsync(fleetVehicleType.FleetId);
            fleetVehicleLayout = fleetvehiclelayouts.FirstOrDefault(x => x.VehicleLayoutId == fleetVehicleType.VehicleLayoutId);
            var policies = await VehicleService.GetMaintenancePoliciesByVehicleTypeId(fleetVehicleLayout?.Id);
            allPoliciesForSelectedLayout = policies;
            FilteredMaintenancePolicies = allPoliciesForSelectedLayout.ToList();
        }

        /// <summary>
        /// IsFleetPolicyRequired is set first because its setter clears vehicle-level limits and
        /// standards on a change; done later, it would wipe what LoadVehicleStandards writes. When
        /// the policy has a tire size group ref but none is selected, the list is narrowed to that
        /// ref and the matching group is selected in the child.
        /// </summary>
        private async Task ApplyMaintenancePolicy(int fleetVehicleDefaultId)
        {
            IsFleetPolicyRequired = true;
            SelectedMaintenancePolicy = FilteredMaintenancePolicies.FirstOrDefault(a => a.Id == fleetVehicleDefaultId);
            await LoadVehicleStandards(SelectedMaintenancePolicy);

            if (FilteredMaintenancePolicies.Count > 0)
            {
                if (SelectedMaintenancePolicy.FleetVehicleSizeGroupRefId != null
                    && VehicleDetailsGeneralViewModel.SelectedFleetVehicleSizeGroup == null)
                {
                    FilterPoliciesByLayoutAndTireSizes(SelectedMaintenancePolicy.FleetVehicleSizeGroupRefId.Value);
                    VehicleDetailsGeneralViewModel.SelectedFleetVehicleSizeGroup = VehicleDetailsGeneralViewModel.FleetVehicleSizeGroups.FirstOrDefault(group => group.FleetVehicleSizeGroupRefId == SelectedMaintenancePolicy.FleetVehicleSizeGroupRefId);
                }
            }
        }

        /// <summary>
        /// Fleet types without a VehicleTypeNewId are left out of the picker list.
        /// </summary>
        protected async Task BuildFleetVehicleTypes(int fleetId)
        {
            var fleetVehicleTypes = await FleetService.GetFleetVehicleTypesAsync(fleetId);
            FleetVehicleTypes = fleetVehicleTypes.Where(x => x.VehicleTypeNewId.HasValue).ToList();
        }

        /// <summary>
        /// Builds one standard per axle of the vehicle's fleet type. A saved standard is reused, or
        /// copied onto this Vehicle's Id when isCopy is true; a missing axle gets a blank one. For
        /// example, axles 1, 2 and 3 with saved standards for 1 and 3 give saved 1, blank 2, saved
        /// 3. Without a fleet type the list is empty. AxleInfo uses the layout of this.Vehicle, not
        /// of the vehicle argument.
        /// </summary>
        protected async Task LoadVehicleStandards(TPMS.Vehicle vehicle, bool isCopy = false)
        {
            var existingVehicleStandards = await VehicleService.GetVehicleStandardsByVehicleIdAsync(vehicle.Id);

            var vehicleStandards = new List<TPMS.VehicleStandard>();
            if (vehicle.FleetVehicleTypeId != null)
            {
                var axles = await FleetService.GetFleetVehicleTypeAxlesAsync(vehicle.FleetVehicleTypeId);
                foreach (var axle in axles)
                {
                    var standard = existingVehicleStandards?.FirstOrDefault(x => x.AxleCode == axle.AxleCode);
                    if (standard != null)
                    {
                        if (isCopy)
                        {
                            vehicleStandards.Add(new TPMS.VehicleStandard
                            {
                                AxleCode = axle.AxleCode,
                                IndividualVehicleId = Vehicle.Id,
                                AllowRetread = standard.AllowRetread,
                                MinPSI = standard.MinPSI,
                                Pressure = standard.Pressure,
                                Pullpoint = standard.Pullpoint
                            });
                        }
                        else
                        {
                            vehicleStandards.Add(standard);
                        }
                    }
                    else
                    {
                        vehicleStandards.Add(new TPMS.VehicleStandard
                        {
                            AxleCode = axle.AxleCode,
                            IndividualVehicleId = isCopy ? Vehicle.Id : vehicle.Id
                        });
                    }
                }
            }
            var allAxles = await _masterService.GetVehicleLayoutAxlesAsync(Vehicle.VehicleLayoutId);
            PopulateAxleInfo(vehicleStandards, allAxles);

            VehicleStandards = vehicleStandards;
        }

        /// <summary>
        /// This function uses the current layout to inflate 
        /// all axles instead of inflating each axle with its 
        /// own layout. This is so that if the user selects a 
        /// different layout, all axles will update their 
        /// positions on the fly, instead of having each axle 
        /// restricted to its current layout.
        /// </summary>
        private void PopulateAxleInfoForCurrentLayout(List<TPMS.VehicleStandard> vehicleStandards)
        {
            // Each standard's AxleCode must match an axle already in AxleInfo, otherwise First
            // throws.
            PopulateAxleInfo(vehicleStandards, AxleInfo.Select(a => a.Axle).ToList());
        }

        /// <summary>
        /// This function uses the selected axles for inflation if specified.
        /// The standards and all axles are needed if requiring infalting
        /// each axle with its respective layout from its policy.
        /// </summary>
        protected void PopulateAxleInfo(List<TPMS.VehicleStandard> vehicleStandards, List<TPMS.VehicleLayoutAxle> axlesToInflate)
        {
            // Each standard is paired with the axle whose AxleNumber text equals its AxleCode;
            // First throws when none matches. Sorting parses the code as an integer, so "10"
            // follows "9" rather than "1", and a non-numeric code throws FormatException.
            AxleInfo = vehicleStandards.Select(axle => new AxlePolicyDetailsViewModel(axle, axlesToInflate.First(x => x.AxleNumber.ToString() == axle.AxleCode), ResourceLoader, AccountService, this.CountryPressureUnit))
                                       .OrderBy(axle => int.Parse(axle.AxleCode)).ToList();
        }

        /// <summary>
        /// Copies the policy's standards onto this Vehicle's Id, then its critical, warning and
        /// mismatch limits and tirematics values. It records the policy Id on the Vehicle and
        /// rebuilds AxleInfo from the current layout's axles.
        /// </summary>
        private async Task LoadVehicleStandards(TPMS.FleetVehicleDefault policy)
        {
            var policyStandards = await FleetService.GetFleetVehicleDefaultStandardsAsync(policy.Id);
            VehicleStandards = policyStandards.Select(x => GetVehicleStandardForFleetVehicleDefaultStandard(x, Vehicle.Id, AccountService)).ToList();

            if (policy != null)
            {
                Vehicle.CriticalLimit = policy.CriticalLimit;
                Vehicle.WarningLimit = policy.WarningLimit;
                Vehicle.MaxPressureMismatch = policy.MaxPressureMismatch;

                this.ApplyTirematicsValuesFromPolicy(policy);
            }

            Vehicle.FleetVehicleDefaultId = policy?.Id;
            var allAxles = await _masterService.GetVehicleLayoutAxlesAsync(Vehicle.VehicleLayoutId);
            PopulateAxleInfo(VehicleStandards, allAxles);
        }

        /// <summary>
        /// Copies one policy standard into a vehicle standard, adding display strings in the user's
        /// language. Pressure uses N2 and pullpoint N0, so 32.5 and 4.6 give "32.50" and "5" in
        /// en-US, and "32,50" and "5" in de-DE. An unknown LanguageCode makes CultureInfo throw.
        /// </summary>
        protected TPMS.VehicleStandard GetVehicleStandardForFleetVehicleDefaultStandard(TPMS.FleetVehicleDefaultStandard standard, int vehicleId, IAccountService accountService)
        {
            var vehicleStandard = new TPMS.VehicleStandard
            {
                AxleCode = standard.AxleCode,
                Pressure = standard.Pressure,
                Pullpoint = standard.Pullpoint,
                IndividualVehicleId = vehicleId,
                StrPressure = standard.Pressure.HasValue ? standard.Pressure.Value.ToString("N2", new CultureInfo(accountService.CurrentUser.LanguageCode)) : null,
                StrPullpoint = standard.Pullpoint.HasValue ? standard.Pullpoint.Value.ToString("N0", new CultureInfo(accountService.CurrentUser.LanguageCode)) : null,
                MinPSI = standard.MinPSI,
                AllowRetread = standard.AllowRetread
            };

            return vehicleStandard;
        }

        /// <summary>
        /// Builds one axle detail per standard. Saved details are reused by axle code and missing
        /// axles get blank ones. With no saved details, new ones keep the AutoInflation flag from
        /// the in-memory list, so it survives a reload in the same session. No standards gives an
        /// empty list. For example, standards 1 and 2 with a saved detail for 1 give saved 1 and
        /// blank 2.
        /// </summary>
        private async Task LoadVehicleAxleDetails(int vehicleId)
        {
            var vehicleAxleDetails = await VehicleService.GetVehicleAxleDetailsByVehicleAsync(vehicleId);

            var details = new List<TPMS.VehicleAxleDetail>();
            if ((vehicleAxleDetails?.Any() ?? false) && (VehicleStandards?.Any() ?? false))
            {
                foreach (var vehicleStandard in VehicleStandards)
                {
                    var vehicleAxleDetail = vehicleAxleDetails.FirstOrDefault(x => x.AxleCode == vehicleStandard.AxleCode);
                    if (vehicleAxleDetail != null)
                    {
                        details.Add(vehicleAxleDetail);
                        continue;
                    }
                    details.Add(new TPMS.VehicleAxleDetail
                    {
                        AxleCode = vehicleStandard.AxleCode,
                        IndividualVehicleId = vehicleStandard.IndividualVehicleId
                    });
                }
            }
            else if (VehicleStandards?.Any() ?? false)
            {
                details = VehicleStandards.Select(standard => new TPMS.VehicleAxleDetail()
                {
                    AxleCode = standard.AxleCode,
                    IndividualVehicleId = standard.IndividualVehicleId,
                    AutoInflation = GetAutoInflationFromExistingDetail(standard.AxleCode)
                }).ToList();
            }

            this.VehicleAxleDetails = details;
            onVehicleAxleDetailsLoaded?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Looks the axle up in the current in-memory details; a missing list or axle gives false.
        /// </summary>
        private bool GetAutoInflationFromExistingDetail(string axleCode)
        {
            if (VehicleAxleDetails != null && VehicleAxleDetails.Any())
            {
                var existingDetail = VehicleAxleDetails.FirstOrDefault(v => v.AxleCode == axleCode);
                return existingDetail?.AutoInflation ?? false;
            }
            return false;
        }

        /// <summary>
        /// In edit mode, any change to layout, depot, name, number, the three limits or structure
        /// against ExistingVehicle counts, and SelectedDepot must be set. For a new vehicle, any
        /// filled layout, type, number, depot or structure counts. For example, a new vehicle with
        /// only a number typed is modified.
        /// </summary>
        private bool IsModifiedRecords(TPMS.Vehicle updatedvehicle)
        {
            var modified = false;
            if (this.ExistingVehicle != null)
            {
                if (this.ExistingVehicle.VehicleLayoutId != updatedvehicle.VehicleLayoutId
                    || this.ExistingVehicle.DepotId != updatedvehicle.DepotId
                    || this.ExistingVehicle.VehicleLayoutName != updatedvehicle.VehicleLayoutName
                    || this.ExistingVehicle.Number != updatedvehicle.Number
                    || this.SelectedDepot.Id != updatedvehicle.DepotId
                    || this.ExistingVehicle.WarningLimit != updatedvehicle.WarningLimit
                    || this.ExistingVehicle.CriticalLimit != updatedvehicle.CriticalLimit
                    || this.ExistingVehicle.MaxPressureMismatch != updatedvehicle.MaxPressureMismatch
                    || this.ExistingVehicle.VehicleStuctureId != updatedvehicle.VehicleStuctureId)
                {
                    modified = true;
                }
            }
            else
            {
                if (updatedvehicle.VehicleLayoutId != 0
                    || (updatedvehicle.FleetVehicleTypeId != null && updatedvehicle.FleetVehicleTypeId != 0)
                    || !string.IsNullOrEmpty(updatedvehicle.Number)
                    || (updatedvehicle.DepotId != null && updatedvehicle.DepotId != 0)
                    || (updatedvehicle.VehicleStuctureId != null && updatedvehicle.VehicleStuctureId != 0))
                {
                    modified = true;
                }
            }
            return modified;
        }

        /// <summary>
        /// Each failing check shows its own dialog and returns true, and later checks are skipped.
        /// Limits are truncated to whole numbers before comparing. For example, critical 70 with
        /// warning 80 fails; critical 80.9 with warning 80.2 compares 80 with 80 and passes; a
        /// critical limit without a warning limit fails. A required fleet policy with no positive
        /// Id also fails.
        /// </summary>
        private async Task<bool> FailsCalculatedPresaveLogic()
        {
            if (IsVehicleStandardsValid() == false || IsMaintenancePolicyInvalid())
            {
                var buttons = new Dictionary<DialogResponse, string>
                {
                    { DialogResponse.Ok, this.ResourceLoader.GetString("OK") },
                };
                await this.DialogManager.ShowMessageAsync(ResourceLoader.GetString("PolicyMustBeAppliedToVehicle"), string.Empty, DialogButton.Ok, buttons);
                return true;
            }

            if (Vehicle.CriticalLimit != null
                && (Vehicle.WarningLimit == null
                    || (int)Vehicle.CriticalLimit < (int)Vehicle.WarningLimit))
            {
                var buttons = new Dictionary<DialogResponse, string>
                {
                    { DialogResponse.Ok, this.ResourceLoader.GetString("Close") },
                };
                await this.DialogManager.ShowMessageAsync(ResourceLoader.GetString("ErrorWarningLimitLessThan"), string.Empty, DialogButton.Ok, buttons);
                return true;
            }

            if (IsFleetPolicyRequired && (Vehicle.FleetVehicleDefaultId == null || Vehicle.FleetVehicleDefaultId <= 0))
            {
                var buttons = new Dictionary<DialogResponse, string>
                {
                    { DialogResponse.Ok, this.ResourceLoader.GetString("Close") },
                };
                await this.DialogManager.ShowMessageAsync(ResourceLoader.GetString("MainPolicyNotSelectedError"), string.Empty, DialogButton.Ok, buttons);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Validation runs first, and the presave checks only when it passes. Tirematics values are
        /// derived, and the picked maker, model and depot are copied onto the Vehicle. On success,
        /// unknown tires are mounted when the depot asks for it, and the page closes with the
        /// Vehicle. A false result shows a save error.
        /// </summary>
        private async Task SaveVehicle()
        {
            this.validator.ValidateAllProperties();

            var failsValidation = this.validator.HasErrors;
            if (failsValidation == false)
            {
                failsValidation = await FailsCalculatedPresaveLogic();
            }

            if (failsValidation)
            {
                return;
            }

            // Tirematics Set before we reset if false
            SetTirematicsValues();

            if (this.SelectedMaker != null)
            {
                this.Vehicle.MakerId = this.SelectedMaker.Id;
            }

            if (this.SelectedModel != null)
            {
                this.Vehicle.VehicleModelId = this.SelectedModel.Id;
            }

            if (this.SelectedDepot != null)
            {
                Vehicle.DepotId = this.SelectedDepot.Id;
            }

            if (IsVehicleStandardsValid())
            {
                IsLoading = true;

                bool isDuplicate = false;
                bool isUnauthorized = false;
                bool isHttpAuthenticationRequried = false;
                bool isHttpNotFound = false;
                bool hasError = false;

                try
                {
                    if (registerVehicleArgs != null && registerVehicleArgs.FromYardCheckId != null)
                    {
                        this.Vehicle.CreatedDuringInspectionId = registerVehicleArgs.FromYardCheckId;
                    }

                    Vehicle.IsActive = true;

                    // A vehicle-level policy must not send a fleet policy Id, so it is cleared
                    // here even if one was set earlier.
                    if (IsFleetPolicyRequired == false)
                    {
                        this.Vehicle.FleetVehicleDefaultId = null;
                    }

                    Vehicle.AllowSpareTracking = AllowSpareTracking;

                    var result = await this.VehicleService.SaveVehicleAsync(this.Vehicle, this.VehicleStandards, this.VehicleAxleDetails);
                    if (result)
                    {
                        if (SelectedDepot?.AddUnknownTireDuringRegistration ?? false)
                        {
                            await unknownTireService.MountUnknownTiresOnVehicle(Vehicle);
                        }

                        await navigationService.Close(this, Vehicle);
                    }
                    else
                    {
                        await DialogManager.ShowMessageAsync(this.ResourceLoader.GetString("SaveError"), Vehicle.Number);
                    }
                }
                catch (DuplicateRecordException e1)
                {
                    isDuplicate = true;
                    analyticsService.TrackError(e1);
                }
                catch (UnauthorizedAccessException e2)
                {
                    isUnauthorized = true;
                    analyticsService.TrackError(e2);
                }
                catch (HttpRequestException e3)
                {
                    // Classified by message text: "407" means proxy authentication, "404" or an
                    // inner "unable to connect" message means the server could not be reached, and
                    // anything else is a general error. Failures in mounting tires or closing the
                    // page also end up in these catches.
                    if (e3.Message.Contains("407"))
                    {
                        isHttpAuthenticationRequried = true;
                    }
                    else if (e3.Message.Contains("404"))
                    {
                        isHttpNotFound = true;
                    }
                    else if (e3.InnerException != null
                            && e3.InnerException.Message == "Unable to connect to the remote server")
                    {
                        isHttpNotFound = true;
                    }
                    else
                    {
                        hasError = true;
                    }

                    analyticsService.TrackError(e3);
                }
                catch (Exception ex)
                {
                    if (ex.Message.Contains("connection with the server could not be established"))
                    {
                        isHttpNotFound = true;
                    }
                    else
                    {
                        hasError = true;
                    }

                    analyticsService.TrackError(ex);
                }
                finally
                {
                    IsLoading = false;
                }

                // The dialogs run after finally has hidden the busy indicator. An unauthorized
                // error also logs the user out.
                if (isDuplicate)
                {
                    await DialogManager.ShowMessageAsync(this.ResourceLoader.GetString("DuplicateRecordError"), Vehicle.Number);
                }
                else if (isUnauthorized)
                {
                    await DialogManager.ShowMessageAsync(this.ResourceLoader.GetString("UnauthorizedAccess"), this.ResourceLoader.GetString("Warning"));
                    await AccountService.Logout();
                }
                else if (isHttpAuthenticationRequried)
                {
                    await DialogManager.ShowMessageAsync("Proxy Authentication Required", this.ResourceLoader.GetString("Warning"));
                }
                else if (isHttpNotFound)
                {
                    await DialogManager.ShowMessageAsync("Connection with the server could not be established", this.ResourceLoader.GetString("Warning"));
                }
                else if (hasError)
                {
                    await DialogManager.ShowMessageAsync(this.ResourceLoader.GetString("ErrorOccurred"), ResourceLoader.GetString("Warning"));
                }
            }
        }

        /// <summary>
        /// The order matters: the child view model and layout first, then redraw, then standards,
        /// axle details and policies for the new layout, then makers. In edit mode, ExistingVehicle
        /// is required. The original policy is kept only if the layout is unchanged, otherwise
        /// vehicle-level values are cleared. The structure, maker and model are restored last
        /// because loading makers replaced the list.
        /// </summary>
        private async Task UpdateVehicleBasedOnFleetVehicleTypeSelection(TPMS.FleetVehicleType selectedFleetVehicleType)
        {
            await this.VehicleDetailsGeneralViewModel.SetFleetVehicleType(selectedFleetVehicleType);
            Vehicle.VehicleLayoutId = selectedFleetVehicleType.VehicleLayoutId;
            VehicleTypeNewSelectedObj = selectedFleetVehicleType;
            Vehicle.FleetVehicleTypeId = VehicleTypeNewSelectedObj?.Id;
            await UpdateVehicleLayoutControl(selectedFleetVehicleType);
            await LoadPoliciesForType(selectedFleetVehicleType);
            await LoadMakersForType(selectedFleetVehicleType);
            if (IsEditVehicle)
            {
                Vehicle.FleetVehicleDefaultId = Vehicle.VehicleLayoutId != ExistingVehicle.VehicleLayoutId ? null : FleetVehicleDefaultIdFromVehicle;
                if (Vehicle.FleetVehicleDefaultId == null)
                {
                    ClearVehicleLevelPolicyDetails();
                }
                else
                {
                    await SetExistingMaintenancePolicy(Vehicle, false);
                }
                Vehicle.VehicleStuctureId = VehicleStructureIDFromVehicle;
                SelectMakerValueByMakerId(makerId);
                SelectModelValueByModelId(modelId);
            }
        }

        /// <summary>
        /// Redraws the new layout with no button colours, then asks the view for a fresh image.
        /// </summary>
        private async Task UpdateVehicleLayoutControl(TPMS.FleetVehicleType fleetVehicleType)
        {
            await vehicleLayoutUserControlViewModel.RedrawLayoutAsync(fleetVehicleType.VehicleLayoutId, false);
            vehicleLayoutUserControlViewModel.UpdateButtonsBackground(new List<KeyValuePair<string, string>>());
            onImageRequest?.Invoke(null, null);
        }

        /// <summary>
        /// Standards are loaded from the Vehicle, whose FleetVehicleTypeId is already the new type,
        /// so they follow its axles. A fleet without a layout for this type gets an empty policy
        /// list. UpdateSelectedFleetSize then filters and may auto-apply.
        /// </summary>
        private async Task LoadPoliciesForType(TPMS.FleetVehicleType fleetVehicleType)
        {
            await LoadVehicleStandards(Vehicle);
            await LoadVehicleAxleDetails(Vehicle.Id);
            var fleetVehicleLayout = await FleetService.GetFleetVehicleLayoutByVehicleLayout(fleetVehicleType.FleetId, fleetVehicleType.VehicleLayoutId);

            if (fleetVehicleLayout != null)
            {
                allPoliciesForSelectedLayout = await VehicleService.GetMaintenancePoliciesByVehicleTypeId(fleetVehicleLayout.Id);
            }
            else
            {
                allPoliciesForSelectedLayout = new List<TPMS.FleetVehicleDefault>();
            }
            await UpdateSelectedFleetSize();
        }

        /// <summary>
        /// Makers are cleared first, so an early return leaves an empty list. A named type whose
        /// VehicleTypeNew is a tractor loads power-unit makers; every other type loads trailer
        /// makers.
        /// </summary>
        private async Task LoadMakersForType(TPMS.FleetVehicleType fleetVehicleType)
        {
            this.Makers = new List<TPMS.Maker>();

            if (fleetVehicleType == null)
            {
                return;
            }

            TPMS.VehicleTypeNew vehicleTypeNew = AllVehicleTypeNews.FirstOrDefault(x => x.Id == fleetVehicleType.VehicleTypeNewId);

            if (vehicleTypeNew == null)
            {
                return;
            }

            if (fleetVehicleType.VehicleTypeName != null && vehicleTypeNew.IsTractor)
            {
                this.Makers = await VehicleService.GetMakersByLayoutAsync(VehicleLayoutType.PowerUnit, fleetVehicleType.VehicleLayoutId, vehicleTypeNew.Id);
            }
            else
            {
                this.Makers = await VehicleService.GetMakersByLayoutAsync(VehicleLayoutType.Trailer, fleetVehicleType.VehicleLayoutId, vehicleTypeNew.Id);
            }
        }

        /// <summary>
        /// Models are cleared before loading, so a null maker Id leaves an empty list rather than
        /// the previous maker's models.
        /// </summary>
        public async Task LoadModelsForType(int? markerId)
        {
            this.Models = new List<TPMS.Model>();
            if (markerId == null)
            {
                return;
            }

            this.Models = await this.VehicleService.GetModelByMakerIdAsync(markerId);
        }

        /// <summary>
        /// Any untracked inspection category locks the layout. A negative vehicle Id allows a
        /// change. Otherwise the answer comes from the server, and both being offline and a server
        /// error give false.
        /// </summary>
        private async Task<bool> CanChangeVehicleLayoutAsync()
        {
            var inspections = await _untrackedInspectionService.GetInspectionCategoriesAsync(Vehicle.Id);
            if (inspections != null && inspections.Any())
            {
                return false;
            }

            if (this.Vehicle.Id < 0)
            {
                return true;
            }

            if (await platformService.IsConnectedToNetwork())
            {
                try
                {
                    return await VehicleService.IsDeletableIndividualVehicleOnlineAsync(this.Vehicle.Id);
                }
                catch (Exception ex)
                {
                    analyticsService.TrackError(ex);
                    return false;
                }
            }

            return false;
        }

        /// <summary>
        /// Only for a vehicle-level policy; with a fleet policy, ApplyTirematicsValuesFromPolicy
        /// has already set these. After a reset, the critical and warning limits are mirrored into
        /// the low and high limits when the depot uses TPMS, and the two differences are converted
        /// to bar.
        /// </summary>
        private void SetTirematicsValues()
        {
            if (IsFleetPolicyRequired == false)
            {
                ResetTirematicsValues();

                if (IsDepotTPMSEnabled)
                {
                    Vehicle.PressureLowCriticalLimit = Vehicle.CriticalLimit;
                    Vehicle.PressureLowWarningLimit = Vehicle.WarningLimit;
                    Vehicle.PressureHighCriticalLimit = Vehicle.CriticalLimit;
                    Vehicle.PressureHighWarningLimit = Vehicle.WarningLimit;
                }

                if (Vehicle.PressureDiffAcrossAxle != null)
                {
                    Vehicle.PressureDiffAcrossAxleInBar = GetPressureInBar((double)Vehicle.PressureDiffAcrossAxle);
                }

                if (Vehicle.MaxPressureMismatch != null)
                {
                    Vehicle.MaxPressureMismatchInBar = GetPressureInBar((double)Vehicle.MaxPressureMismatch);
                }
            }
        }

        /// <summary>
        /// Resets, then copies the policy's limits into the low and high pressure limits when the
        /// depot uses TPMS. The not-seen days, axle difference and bar values are always copied.
        /// </summary>
        private void ApplyTirematicsValuesFromPolicy(TPMS.FleetVehicleDefault fleetVehicleDefault)
        {
            this.ResetTirematicsValues();

            if (IsDepotTPMSEnabled)
            {
                Vehicle.PressureLowCriticalLimit = fleetVehicleDefault.CriticalLimit;
                Vehicle.PressureLowWarningLimit = fleetVehicleDefault.WarningLimit;
                Vehicle.PressureHighCriticalLimit = fleetVehicleDefault.CriticalLimit;
                Vehicle.PressureHighWarningLimit = fleetVehicleDefault.WarningLimit;
            }

            Vehicle.NoOfDaysVehicleNotSeen = fleetVehicleDefault.NoOfDaysVehicleNotSeen;
            Vehicle.PressureDiffAcrossAxle = fleetVehicleDefault.PressureDiffAcrossAxle;
            Vehicle.PressureDiffAcrossAxleInBar = fleetVehicleDefault.PressureDiffAcrossAxleInBar;
            Vehicle.MaxPressureMismatchInBar = fleetVehicleDefault.MaxPressureMismatchInBar;
        }

        /// <summary>
        /// Clears every derived tirematics limit so values from an earlier policy cannot survive a
        /// policy change.
        /// </summary>
        private void ResetTirematicsValues()
        {
            Vehicle.PressureLowCriticalLimit = null;
            Vehicle.PressureLowWarningLimit = null;
            Vehicle.PressureHighCriticalLimit = null;
            Vehicle.PressureHighWarningLimit = null;
            Vehicle.PressureDiffAcrossAxleInBar = null;
            Vehicle.MaxPressureMismatchInBar = null;
            Vehicle.PressureDiffDualFit = null;
            Vehicle.AcrossAxleTemperatureDifferenceLimit = null;
            Vehicle.PressureFluctuationLimit = null;
            Vehicle.PressureLowCatastrophicLimit = null;
            Vehicle.PressureHighCatastrophicLimit = null;
            Vehicle.TemperatureHighCriticalLimit = null;
            Vehicle.TemperatureHighCatastrophicLimit = null;
            Vehicle.TemperatureHighWarningLimit = null;
        }

        /// <summary>
        /// Converts from the fleet country's unit. For example, 14.5 psi gives about 1.0 bar and
        /// 100 kPa gives 1.0 bar; any other unit is returned unchanged.
        /// </summary>
        private double? GetPressureInBar(double pressure)
        {
            switch (this.CountryPressureUnit)
            {
                case PressureUnit.Psi:
                    return PressureUnitConverter.ConvertFromPsi(pressure, PressureUnit.Bar);
                case PressureUnit.Kpa:
                    return PressureUnitConverter.ConvertFromKpa(pressure, PressureUnit.Bar);
                default:
                    return pressure;
            }
        }

        /// <summary>
        /// Also pushes the unit into the pressure format service, which SetVehicleStandardPressure
        /// and MaxPressure rely on.
        /// </summary>
        protected async Task SetFleetCountryPressureUnit(int fleetId)
        {
            this.CountryPressureUnit = await FleetService.GetCountryPressureUnitByFleetIdAsync(fleetId);
            this.pressureFormatService.SetPressureUnit(this.CountryPressureUnit);
        }

        protected async Task SetFleetCountryTreadDepthUnit(int fleetId)
        {
            TreadDepthUnit countryTreadDepthUnit = await FleetService.GetCountryTreadDepthUnitByFleetIdAsync(fleetId);
            this.treadDepthFormatService.SetTreadDepthUnit(countryTreadDepthUnit);
        }

        /// <summary>
        /// Rules cover the vehicle type, number, depot, tracking choice and tire size group. A
        /// failure while adding them is tracked and rethrown.
        /// </summary>
        private void ConfigureValidationRules()
        {
            try
            {
                var requiredFieldsMessage = this.ResourceLoader.GetString("Message_FS_Required");
                var isTrackingSelected = this.ResourceLoader.GetString("SelectTracking");

                this.validator.RequiredIffWithRangeRule(() => this.Vehicle.FleetVehicleTypeId, requiredFieldsMessage);

                this.validator.AddRequiredRule(() => this.Vehicle.Number, requiredFieldsMessage);
                this.validator.AddRequiredRule(() => this.Vehicle.DepotId, requiredFieldsMessage);
                // A depot Id of 0 or below fails, so an unset depot cannot pass as a number.
                this.validator.AddRangeRule((() => this.Vehicle.DepotId), 1, int.MaxValue, requiredFieldsMessage);

                this.validator.AddValidationRule(() => Vehicle.FleetVehicleTypeId, ValidateSelectedVehicleType, requiredFieldsMessage);

                this.validator.AddValidationRule(() => this.Vehicle.TrackByMileage, ValidateTrackByMileage, isTrackingSelected);

                this.validator.AddValidationRule(() => VehicleDetailsGeneralViewModel.SelectedFleetVehicleSizeGroup, ValidatePermittedTireSizeForFleet, requiredFieldsMessage);
            }
            catch (Exception ex)
            {
                analyticsService.TrackError(ex);
                throw;
            }
        }

        /// <summary>
        /// Passes when the fleet does not require a permitted tire size, or when a size group is
        /// chosen.
        /// </summary>
        private bool ValidatePermittedTireSizeForFleet()
        {
            return !Fleet.RequirePermittedTireSize || VehicleDetailsGeneralViewModel.SelectedFleetVehicleSizeGroup != null;
        }

        /// <summary>
        /// Passes when the vehicle is tracked by mileage, or by hours for users shown the hours
        /// option. For example, hours checked by a user without that option fails.
        /// </summary>
        private bool ValidateTrackByMileage()
        {
            var validated = false;

            if (this.Vehicle.TrackByMileage == true || (this.IsUserTrackByHourVisible && this.Vehicle.TrackByHours == true))
            {
                validated = true;
            }

            return validated;
        }

        /// <summary>
        /// The chosen type must be among the loaded fleet types and not deleted; an unloaded list
        /// fails.
        /// </summary>
        private bool ValidateSelectedVehicleType()
        {
            bool result = false;
            if (this.FleetVehicleTypes != null)
            {
                result = FleetVehicleTypes.Any(fv => !fv.IsDeleted && fv.Id == Vehicle?.FleetVehicleTypeId);
            }

            return result;
        }

        /// <summary>
        /// On the general step Back leaves the page, asking first if anything changed; on the
        /// policy step it returns to the general step.
        /// </summary>
        private void DoPreviousCommand()
        {
            if (IsGeneral)
            {
                GoBack();
                return;
            }

            NavigatePrevious();
        }

        /// <summary>
        /// On the general step Next validates and advances; on the policy step it saves.
        /// </summary>
        private async Task DoNextCommmand()
        {
            if (IsGeneral)
            {
                await NavigateForward();
                return;
            }

            await SaveVehicle();
        }

        /// <summary>
        /// async void so the command can call it without awaiting. Discard closes the page with a
        /// null result; Keep Editing leaves the page open.
        /// </summary>
        protected async void GoBack()
        {
            if (IsModifiedRecords(Vehicle))
            {
                var buttons = new Dictionary<DialogResponse, string>
                {
                    { DialogResponse.Cancel, this.ResourceLoader.GetString("KeepEditing") },
                    { DialogResponse.Discard, this.ResourceLoader.GetString("Discard") }
                };

                var response = await this.DialogManager.ShowMessageAsync(ResourceLoader.GetString("DiscardEditing"), string.Empty, DialogButton.DiscardCancel, buttons);

                if (response.Response == DialogResponse.Discard)
                {
                    DoGoBack();
                }
            }
            else
            {
                DoGoBack();
            }
        }

        private void DoGoBack()
        {
            this.navigationService.Close(this, null);
        }

        /// <summary>
        /// Re-adds the rules and copies the depot onto the Vehicle before validating. Only with no
        /// errors does it filter policies and move on; otherwise the Errors dictionary shows what
        /// failed.
        /// </summary>
        private async Task NavigateForward()
        {
            SetandResetRules();

            if (this.SelectedDepot != null)
            {
                this.Vehicle.DepotId = this.SelectedDepot.Id;
            }

            this.validator.ValidateAllProperties();
            if (this.validator.HasErrors == false)
            {
                FilterAvailablePolicies();
                await MoveToMaintenancePolicy();
                onMoveNextExecuted?.Invoke(null, null);
            }
        }

        /// <summary>
        /// Returns to the general step and restores its title; setting IsGeneral also clears
        /// IsMaintenancePolicy.
        /// </summary>
        private void NavigatePrevious()
        {
            BackSetandResetRules();
            IsGeneral = true;
            Title = GeneralPageTitle;
        }
    }
}
