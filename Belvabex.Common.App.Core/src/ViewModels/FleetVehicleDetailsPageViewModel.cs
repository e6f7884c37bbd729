/*
 * Drives a page for creating or editing a fleet vehicle configuration. The user picks a vehicle
 * type, then a chassis (the axle choice), a wheel count and a structure, and each pick narrows the
 * next list; the chosen structure fixes the vehicle layout whose axles take tire sizes. Initialize
 * loads layouts, vehicle types, sizes and the type-to-layout mappings, then either loads an
 * existing configuration or reserves a new id, decides whether editing is locked, and builds the
 * size-group rows. Selection commands open a single-selection page and feed the result into
 * cascading methods that rebuild the dependent lists kept in private fields and clear downstream
 * picks. Per-axle tire sizes are wrapped into size groups on the configuration, and saving
 * validates before handing off to a save-logic object that either reloads the page or closes it
 * with a result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Commands;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Model;
using MvvmCross.ViewModels;
using MvvmCross.Plugin.Messenger;
using Belvabex.Common.App.Core.Messages;
using Belvabex.ToolboxTouch.Domain.Interfaces.Platform;
using Belvabex.Common.App.Core.Validations;
using Belvabex.Common.App.Core.ViewModels.Selection.Models;
using Belvabex.Common.App.Core.ViewModels.Selection;
using FluentValidation;
using MvvmCross.Navigation;
using Belvabex.Common.App.Core.Utilities;
using Belvabex.Common.App.Core.Utilities.Dialogs;
using MvvmCross;
using UnitsNet.Units;

namespace Belvabex.Common.App.Core.ViewModels
{
    /// <summary>
    /// Receives its input in Prepare and, after a successful save, closes with
    /// FleetVehicleDetailsPageViewModelReturnArgs carrying the model's structure and vehicle type
    /// names. The back command closes without a result.
    /// </summary>
    public class FleetVehicleDetailsPageViewModel : MvxViewModel<FleetVehicleDetailsPageViewModelArgs, FleetVehicleDetailsPageViewModelReturnArgs>
    {
        // Services
        private readonly IFleetService _fleetService;
        private readonly IResourceLoader resourceLoader;
        private readonly IMasterService _masterService;
        private readonly IVehicleService _vehicleService;

        private readonly IAccountService _accountService;
        private readonly IMvxMessenger _messenger;

        private readonly IPlatformService _platformService;

        private readonly IAnalyticsService analyticsService;
        private readonly IMvxNavigationService navigationService;
        private readonly IDialogManager dialogManager;

        /// <summary>
        /// Upper bound of the range rule on FleetVehicleType.NoOfUnit in ConfigureValidationRules;
        /// the lower bound there is 1.
        /// </summary>
        private readonly int NoOfUnitsMaxValue = 1000000;

        /// <summary>
        /// Created on first use by the ServiceContainer property and passed to
        /// FleetVehicleDetailsSaveLogic on each save.
        /// </summary>
        private FleetVehicleServicesContainer serviceContainer;
        /// <summary>
        /// Stored by Prepare and read in Initialize without a null check, so Prepare must receive a
        /// non-null parameter before Initialize runs.
        /// </summary>
        private FleetVehicleDetailsPageViewModelArgs args;

        /// <summary>
        /// Raised with a null sender and null arguments every time FleetVehicleType is assigned a
        /// non-null value, after Title has been updated.
        /// </summary>
        public event EventHandler onTitleUpdated;

        /// <summary>
        /// Rows shown for the configuration's tire size groups. The same instance is cleared and
        /// refilled rather than replaced, so bindings to SizeGroupViewModels stay attached.
        /// </summary>
        private MvxObservableCollection<FleetVehicleSizeGroupViewModel> sizeGroupViewModels = new MvxObservableCollection<FleetVehicleSizeGroupViewModel>();
        
        public IMvxCommand GoBackCommand { get; set; }
        public IMvxAsyncCommand AddTireSizesCommand { get; set; }
        public IMvxCommand SaveFleetVehicleCommand { get; set; }
        public IMvxAsyncCommand<FleetVehicleAxleWithTires> AxleTappedCommand { get; set; }
        public IMvxAsyncCommand GoVehicleTypeSelectionCommand { get; set; }
        public IMvxAsyncCommand GoNumberOfAxlesSelectionCommand { get; set; }
        public IMvxAsyncCommand GoNumberOfWheelsSelectionCommand { get; set; }
        public IMvxAsyncCommand GoVehicleStructureSelectionCommand { get; set; }

        public MvxCommand PowerUnitSelectedCommand { get; set; }
        public MvxCommand PowerUnitTwinSelectedCommand { get; set; }
        public MvxCommand TrailerSelectedCommand { get; set;}
        /// <summary>
        /// The only one of these four commands that the constructor assigns; it refilters the
        /// vehicle type list and, unless loading, resets the whole selection chain.
        /// </summary>
        public MvxCommand VehicleTypeToggleCommand { get; set; }

        /// <summary>
        /// Raised after size-group rows or axle selections change so the view can resize its table;
        /// sender is always null.
        /// </summary>
        public event EventHandler OnTableSizeChange;
        /// <summary>
        /// ClearVehicleGraphic is raised when no layout is chosen; ClearAndReloadGraphic is raised
        /// only after the layout control has been redrawn for a non-zero layout id.
        /// </summary>
        public event EventHandler<ImageRequestType> OnImageRequest;
        public enum ImageRequestType
        {
            ClearVehicleGraphic,
            ClearAndReloadGraphic
        }

        public string NoPermittedTirePrompt =>  resourceLoader.GetString("NoPermittedTireSizes");
        public string PageTitle => resourceLoader.GetString("VehicleConfiguration");
        public string MotorizedUnit => resourceLoader.GetString("MotorizedUnit");
        public string Trailer => resourceLoader.GetString("Trailer");
        /// <summary>
        /// A literal placeholder, not a localized resource like the texts around it.
        /// </summary>
        public string Hint => "--";
        public string VehicleTypeText => resourceLoader.GetString("VehicleType");
        public string VehicleStructureText => resourceLoader.GetString("VehicleStructure");
        public string AddPermittedTireSizeText => resourceLoader.GetString("AddTireSizes");
        public string NumberOfAxlesText => resourceLoader.GetString("NumberOfAxles");
        public string NumberOfWheelsText => resourceLoader.GetString("NumberOfWheels");
        public string NumberOfUnitsText => resourceLoader.GetString("NumberOfUnits");
        public string TireSizeAndPolicyStatusText => resourceLoader.GetString("TireSizeAndPolicyStatus");
        public string Done => resourceLoader.GetString("Done");
        public string TireSizesAreDirtyErrorMessage => resourceLoader.GetString("TireSizesAreDirty");
        public string ConfigurationType => resourceLoader.GetString("ConfigurationType");

        /// <summary>
        /// Computed on each read and not raised automatically; Initialize and DoAddTireSizes raise
        /// "HasSizeGroupModels" themselves after changing the rows.
        /// </summary>
        public bool HasSizeGroupModels => SizeGroupViewModels.Any();

        public ObservableDictionary<string, string> Errors { get; set; }
        public IEnumerable<Size> Sizes { get; protected set; }

        /// <summary>
        /// Can-execute check of AddTireSizesCommand. False while no layout axles are loaded (null
        /// list); true only when every axle has a non-empty TireSizeText. An empty axle list also
        /// yields true, because All on an empty sequence is true. The value is re-queried only when
        /// AddTireSizesCommand.RaiseCanExecuteChanged is called after an axle tap or an add.
        /// </summary>
        public bool IsAddTiresizeButtonEnabled
        {
            get => FleetVehicleSizeGroupSelections != null && FleetVehicleSizeGroupSelections.All(fvsg => !string.IsNullOrEmpty(fvsg.TireSizeText));
        }
        
        public MvxObservableCollection<FleetVehicleSizeGroupViewModel> SizeGroupViewModels
        {
            get => sizeGroupViewModels;
            set => SetProperty(ref sizeGroupViewModels, value);
        }

        private IList<FleetVehicleAxleWithTires> fleetVehicleSizeGroupSelections;
        /// <summary>
        /// One entry per axle of the current layout, built by GetAxles; null when no layout is
        /// chosen. Each entry holds the tire size picked for that axle until DoAddTireSizes wraps
        /// the picks into a size group and clears them.
        /// </summary>
        public IList<FleetVehicleAxleWithTires> FleetVehicleSizeGroupSelections
        {
            get => fleetVehicleSizeGroupSelections;
            set => SetProperty(ref fleetVehicleSizeGroupSelections, value);
        }

        private bool _isEditMode;
        /// <summary>
        /// Set true by SetEditMode when any vehicle of the fleet uses this configuration, or by
        /// Initialize when args.IsPreventEdit is set. While true, the can-execute checks of the
        /// four Go...SelectionCommand return false, and PopulateVehicleTypeForEdit skips seeding
        /// the chassis and wheel lists.
        /// </summary>
        public bool IsEditMode
        {
            get => _isEditMode;
            private set { _isEditMode = value; RaisePropertyChanged("IsEditMode"); }
        }

        private bool _isVehicleTypeEdit;
        /// <summary>
        /// Set true only in Initialize when an existing configuration is loaded; ChangeVehicleType
        /// then tries to keep the current chassis and wheel names if the new vehicle type offers
        /// them.
        /// </summary>
        public bool IsVehicleTypeEdit
        {
            get => _isVehicleTypeEdit;
            set { _isVehicleTypeEdit = value; RaisePropertyChanged("IsVehicleTypeEdit"); }
        }

        private bool _isNoVehicleTypeNew;
        /// <summary>
        /// Set true by PopulateVehicleTypeForEdit when the loaded configuration has no
        /// VehicleTypeNewId, so its choices are derived from the layout alone.
        /// </summary>
        public bool IsNoVehicleTypeNew
        {
            get => _isNoVehicleTypeNew;
            private set { _isNoVehicleTypeNew = value; RaisePropertyChanged("IsNoVehicleTypeNew"); }
        }

        private bool _isVehicleTypeNewEditMode;
        /// <summary>
        /// Computed once at the end of PopulateVehicleTypeForEdit as IsEditMode &amp;&amp;
        /// !IsNoVehicleTypeNew.
        /// </summary>
        public bool IsVehicleTypeNewEditMode
        {
            get => _isVehicleTypeNewEditMode;
            private set { _isVehicleTypeNewEditMode = value; RaisePropertyChanged("IsVehicleTypeNewEditMode"); }
        }

        /// <summary>
        /// Every vehicle type from the master service, unfiltered by the user's size categories;
        /// kept so ReloadFleetVehicle can repopulate with the same data.
        /// </summary>
        private List<VehicleTypeNew> allVehicleTypeNews;
        /// <summary>
        /// Non-zero only when an existing configuration was opened; Initialize uses it to decide
        /// whether to run PopulateVehicleTypeForEdit, and ReloadFleetVehicle reloads by it.
        /// </summary>
        private int fleetVehicleId;

        /// <summary>
        /// Layout id of the loaded configuration, or 0 for a new one; PopulateVehicleTypeForEdit
        /// writes it back onto FleetVehicleType.VehicleLayoutId.
        /// </summary>
        private int layoutId;

        /// <summary>
        /// Holds the rules added by ConfigureValidationRules; its Errors dictionary is exposed
        /// directly as the Errors property.
        /// </summary>
        private readonly LegacyValidation validator;

        /// <summary>
        /// Ids of the current picks in the axle, wheel and structure dialogs, used to preselect the
        /// matching option when a dialog reopens; 0 means nothing picked.
        /// </summary>
        private int selectedAxleId;
        private int selectedWheelsId;
        private int selectedVehicleStructureId;

        // Fleet Type Selections
        private string currentWheelCountName;
        private string wheelCountName;
        /// <summary>
        /// The setter writes through to FleetVehicleType.WheelCountName, so FleetVehicleType must
        /// be non-null before this is set, and setting null also clears the model value.
        /// VehicleStructureName and ChassisName follow the same rule.
        /// </summary>
        public string WheelCountName
        {
            get => wheelCountName;
            set
            {
                wheelCountName = value;
                FleetVehicleType.WheelCountName = wheelCountName;
                RaisePropertyChanged("WheelCountName");
            }
        }

        private string vehicleStructureName;
        public string VehicleStructureName
        {
            get => vehicleStructureName;
            set
            {
                vehicleStructureName = value;
                FleetVehicleType.VehicleStructureName = vehicleStructureName;
                RaisePropertyChanged("VehicleStructureName");
            }
        }

        private string currentChasisName;
        private string chasisName;
        public string ChassisName
        {
            get => chasisName;
            set
            {
                chasisName = value;
                FleetVehicleType.ChassisTypeName = chasisName;
                RaisePropertyChanged("ChassisName");
            }
        }
        
        private string vehicleTypeName;        
        /// <summary>
        /// Unlike the neighbouring names this one does not write through; setVehicleType sets
        /// FleetVehicleType.VehicleTypeName separately.
        /// </summary>
        public string VehicleTypeName
        {
            get => vehicleTypeName;
            set
            {
                vehicleTypeName = value;
                RaisePropertyChanged("VehicleTypeName");
            }
        }

        private FleetVehicleType _fleetVehicleType;
        /// <summary>
        /// Maps 0 to null in both directions: a stored 0 displays as empty, and a cleared field
        /// stores 0. For example, clearing the field stores NoOfUnit = 0, which then fails the
        /// 1..1000000 range rule on save.
        /// </summary>
        public int? NoOfUnits
        {
            get
            {
                if (FleetVehicleType.NoOfUnit == 0)
                    return null;
                return FleetVehicleType.NoOfUnit;
            }
            set
            {
                FleetVehicleType.NoOfUnit = value ?? 0;
                RaisePropertyChanged("NoOfUnits");
            }
        }

        /// <summary>
        /// Assigning a non-null value copies its VehicleLayoutName into Title and raises
        /// onTitleUpdated; assigning null leaves Title as it was. Every assignment calls
        /// SaveFleetVehicleCommand.RaiseCanExecuteChanged, so the command must already exist; the
        /// constructor creates it before Initialize assigns this property.
        /// </summary>
        [RestorableState]
        public FleetVehicleType FleetVehicleType
        {
            get => _fleetVehicleType;
            set
            {
                _fleetVehicleType = value;
                if (_fleetVehicleType != null)
                {
                    Title = _fleetVehicleType.VehicleLayoutName;
                    onTitleUpdated?.Invoke(null, null);
                }
                
                SaveFleetVehicleCommand.RaiseCanExecuteChanged();
                RaisePropertyChanged("FleetVehicleType");
                
            }
        }

        private string title;
        public string Title
        {
            get => title;
            set => SetProperty(ref title, value);
        }

        private List<VehicleTypeNew> selectionListVehicleTypes;
        /// <summary>
        /// Source list for the vehicle type dialog, filled by FilterVehicleTypes or by
        /// PopulateVehicleTypeForEdit; null until one of them runs, and
        /// DoVehicleTypeSelectionCommand reads it without a null check.
        /// </summary>
        public List<VehicleTypeNew> SelectionListVehicleTypes
        {
            get => selectionListVehicleTypes;
            set
            {
                selectionListVehicleTypes = value;
                RaisePropertyChanged("SelectionListVehicleTypes");
            }
        }
        
        private List<VehicleTypeNew> allVehicleTypes;
        /// <summary>
        /// Vehicle types that have at least one non-deleted mapping within the user's size
        /// categories. A type appears once per matching mapping, which is why FilterVehicleTypes
        /// applies Distinct; the repeats are the same object instance, so default equality removes
        /// them.
        /// </summary>
        public List<VehicleTypeNew> AllVehicleTypes
        {
            get => allVehicleTypes;
            protected set
            {
                allVehicleTypes = value;
                RaisePropertyChanged("AllVehicleTypes");
            }
        }

        /// <summary>
        /// All layouts, loaded once in Initialize and used to resolve chassis, wheel count and
        /// photo data by layout id.
        /// </summary>
        private IReadOnlyCollection<VehicleLayout> VehicleLayouts;
        /// <summary>
        /// The full mapping list, not filtered by the user's size categories; the cascade lookups
        /// after Initialize all search this list.
        /// </summary>
        private IReadOnlyCollection<ViewVehicleTypeNewVehicleLayoutMapping> AllVehicleTypeNewVehicleLayoutMapping;
        
        /// <summary>
        /// Chassis options for the chosen vehicle type, wheel options for the chosen chassis, and
        /// structure options (layout id plus structure name) for the chosen chassis and wheel
        /// count. Each is rebuilt when the pick above it changes.
        /// </summary>
        private List<SimpleSelectable> selectionListAxles;        
        private List<SimpleSelectable> selectionListWheels;
        private List<SimpleSelectable> selectionListVehicleStructures;

        private VehicleLayoutUserControlViewModel _vehicleLayoutUserControlViewModel;
        /// <summary>
        /// Initialize assigns the backing field directly, so no change notification is raised for
        /// the first instance; StructureSelectionChange redraws it whenever a layout is chosen.
        /// </summary>
        public VehicleLayoutUserControlViewModel VehicleLayoutViewModel
        {
            get => _vehicleLayoutUserControlViewModel;
            set { _vehicleLayoutUserControlViewModel = value;  RaisePropertyChanged("VehicleLayoutViewModel"); }
        }

        private bool isEnabled;
        public bool IsEnabled
        {
            get => isEnabled;
            set { isEnabled = value; RaisePropertyChanged("IsEnabled"); }
        }

        private bool isTractor;
        public bool IsTractor
        {
            get => isTractor;
            set { isTractor = value; RaisePropertyChanged("IsTractor"); }
        }

        /// <summary>
        /// Only stores services and builds commands; nothing is loaded until Initialize. The
        /// can-execute lambdas read IsEditMode and IsAddTiresizeButtonEnabled each time they are
        /// queried.
        /// </summary>
        public FleetVehicleDetailsPageViewModel(IResourceLoader resourceLoader, IAccountService accountService, IVehicleService vehicleService, IFleetService fleetService, IMvxMessenger messenger, IMasterService masterService, IPlatformService platformService, IAnalyticsService analyticsService, IMvxNavigationService navigationService, IDialogManager dialogManager)
        {
            this._accountService = accountService;
            this.resourceLoader = resourceLoader;
            this._fleetService = fleetService;
            this._masterService = masterService;
            this._vehicleService = vehicleService;
            this._messenger = messenger;
            _platformService = platformService;
            this.analyticsService = analyticsService;
            this.navigationService = navigationService;
            this.dialogManager = dialogManager;

            GoBackCommand = new MvxCommand(DoGoBack);
            SaveFleetVehicleCommand = new MvxAsyncCommand(SaveFleetVehicle);
            AxleTappedCommand = new MvxAsyncCommand<FleetVehicleAxleWithTires>(DoAxleForPermittedTireSizeSelected);
            VehicleTypeToggleCommand = new MvxCommand(DoVehicleTypeToggleCommand);
            // The final false argument disables concurrent execution, so a second tap while a
            // selection page is still open is ignored.
            GoVehicleTypeSelectionCommand = new MvxAsyncCommand(DoVehicleTypeSelectionCommand, () => { return !IsEditMode; }, false);
            GoNumberOfAxlesSelectionCommand = new MvxAsyncCommand(DoNumbereOfAxlesSelectionCommand, () => { return !IsEditMode; }, false);
            GoNumberOfWheelsSelectionCommand = new MvxAsyncCommand(DoNumbereOfWheelsSelectionCommand, () => { return !IsEditMode; }, false);
            GoVehicleStructureSelectionCommand = new MvxAsyncCommand(DoVehicleStructureSelectionCommand, () => { return !IsEditMode; }, false);
            AddTireSizesCommand = new MvxAsyncCommand(DoAddTireSizes, () => { return IsAddTiresizeButtonEnabled; }, false);
            validator = new LegacyValidation();
            Errors = validator.Errors;
        }

        /// <summary>
        /// Fetches the groups stored for FleetVehicleType.Id, wraps each one as a row and sorts the
        /// rows by their tire size text with the default string comparer. For a new configuration
        /// the id comes from GetNextNewFleetVehicleTypeIdAsync.
        /// </summary>
        public async Task BuildFleetVehicleSizeViewModels()
        {
            var sizeGroupList = (await _vehicleService.GetFleetVehicleSizeGroupsByFleetVehicleIdAsync(FleetVehicleType.Id))
                .Select(s => new FleetVehicleSizeGroupViewModel(s, resourceLoader))
                .OrderBy(o => o.TireSizesText)
                .ToList();

            SizeGroupViewModels.Clear();
            SizeGroupViewModels.AddRange(sizeGroupList);
        }

        /// <summary>
        /// Returns null when no layout is chosen (VehicleLayoutId 0); otherwise returns one
        /// FleetVehicleAxleWithTires per axle of that layout. A null result disables the add button
        /// and makes HasUnaddedTireSizes return false.
        /// </summary>
        public async Task<IList<FleetVehicleAxleWithTires>> GetAxles()
        {
            if (FleetVehicleType.VehicleLayoutId != 0)
            {
                var axlesWithTires = (await _masterService.GetVehicleLayoutAxlesAsync(FleetVehicleType.VehicleLayoutId)).Select(g => new FleetVehicleAxleWithTires(g, resourceLoader)).ToList();

                return axlesWithTires; 
            }

            return null;
        }

        /// <summary>
        /// With an id, builds the chassis list from every layout mapped to that vehicle type. When
        /// exactly one chassis exists it is picked automatically through AxleSelectionChange, which
        /// can in turn auto-build the structure list when only one wheel count exists. With null,
        /// the whole chain of lists and names is reset.
        /// </summary>
        void SelectVehicleType(int? vehicleTypeId)
        {
            if (vehicleTypeId.HasValue)  // Vehicle Type has been selected
            {
                // Because the vehicle type id is positive here, GetSimpleSelectables ignores the
                // layout id argument of 0.
                selectionListAxles = GetSimpleSelectables(vehicleTypeId.Value, 0, true, 0);
                if (selectionListAxles.Count == 1)
                {
                    AxleSelectionChange(selectionListAxles[0]);
                }
            }
            else  // No Vehicle Type has been selected
            {
                selectionListAxles = new List<SimpleSelectable>();
                selectionListWheels = new List<SimpleSelectable>();
                selectionListVehicleStructures = new List<SimpleSelectable>(); 
                VehicleTypeName = null;
                FleetVehicleType.VehicleTypeNewId = null;
                ChassisName = null;
                WheelCountName = null;
                // Also drops unsaved size groups and tells the view to clear the layout graphic.
                ClearDependentSelections();
            }
        }

        /// <summary>
        /// Writes the id onto the model and takes the VehicleType name of the first mapping with
        /// that id from the full mapping list; the name becomes null when no mapping exists. Does
        /// nothing while FleetVehicleType is null.
        /// </summary>
        void setVehicleType(int vehicleTypeID)
        {
            // Fleet Type
            if (FleetVehicleType != null)
            {
                FleetVehicleType.VehicleTypeNewId = vehicleTypeID;
                FleetVehicleType.VehicleTypeName = AllVehicleTypeNewVehicleLayoutMapping.FirstOrDefault(x => x.VehicleTypeNewId == FleetVehicleType.VehicleTypeNewId)?.VehicleType;
                VehicleTypeName = FleetVehicleType.VehicleTypeName;
            }
        }

        /// <summary>
        /// Reflects only the last validation run; SaveFleetVehicle runs ValidateAllProperties and
        /// then raises "HasErrors".
        /// </summary>
        public bool HasErrors => validator.HasErrors;

        private string _loadingText;
        /// <summary>
        /// A non-empty value shows the busy indicator through UserDialogs with that text. Setting
        /// null or empty shows nothing and hides nothing.
        /// </summary>
        public string LoadingText
        {
            get => _loadingText;
            set
            {
                _loadingText = value;
                if (!string.IsNullOrEmpty(_loadingText))
                {
                    UserDialogs.ShowBusyIndicator(_loadingText, "");
                }

                RaisePropertyChanged("LoadingText");
            }
        }
        
        private bool isLoading;
        /// <summary>
        /// true shows the localized "Loading" busy indicator through the dialog manager; false
        /// hides it. While true, DoVehicleTypeToggleCommand only refilters the list and
        /// SaveFleetVehicle does nothing.
        /// </summary>
        public virtual bool IsLoading
        {
            get => isLoading;
            set
            {
                isLoading = value;

                if(!isLoading)
                {
                    dialogManager.HideBusyIndicator();
                }
                else
                {
                    dialogManager.ShowBusyIndicator(resourceLoader.GetString("Loading"), "", true);
                }

                RaisePropertyChanged("IsLoading");
            }
        }

        private int _vehicleTypeSelected;
        /// <summary>
        /// Id of the chosen vehicle type, 0 until one is chosen. GetSimpleSelectables and
        /// GetSelectionStructureList treat 0 as no vehicle type filter.
        /// </summary>
        public int VehicleTypeSelected
        {
            get => _vehicleTypeSelected;
            set
            {
                _vehicleTypeSelected = value;
                RaisePropertyChanged("VehicleTypeSelected");
            }
        }
        
        /// <summary>
        /// Refilters by the current IsTractor value before resetting, so the list already matches
        /// the tractor/trailer choice when the selection is cleared.
        /// </summary>
        void DoVehicleTypeToggleCommand()
        {
            FilterVehicleTypes();
            if (!IsLoading)
            {
                SelectVehicleType(null);
            }
        }
 
        /// <summary>
        /// If AllVehicleTypes is null, the null-conditional chain short-circuits and the list
        /// becomes null; otherwise it holds the distinct tractor or non-tractor types sorted by
        /// name.
        /// </summary>
        protected void FilterVehicleTypes()
        {
            if (IsTractor)
                SelectionListVehicleTypes = AllVehicleTypes?.Where(x => x.IsTractor == true)?.Distinct()?.OrderBy(x=>x.Name).ToList();
            else
                SelectionListVehicleTypes = AllVehicleTypes?.Where(x => x.IsTractor == false)?.Distinct()?.OrderBy(x=>x.Name).ToList();
        }

        /// <summary>
        /// Removes size groups whose Id is zero or negative and keeps those with positive ids;
        /// FleetVehicleType.FleetVehicleSizeGroups must be non-null. It then clears the structure
        /// pick, the axle selections and the rows, asks the view to clear its graphic and resize
        /// its table, and publishes a "REMOVELAYOUT" UI action message. It does not clear
        /// selectionListVehicleStructures or FleetVehicleType.VehicleLayoutId.
        /// </summary>
        protected void ClearDependentSelections()
        {
            FleetVehicleType.FleetVehicleSizeGroups.RemoveAll(grp => grp.Id <= 0);
            VehicleStructureName = null;
            selectedVehicleStructureId = 0;
            FleetVehicleSizeGroupSelections = null;
            SizeGroupViewModels?.Clear();
            OnImageRequest?.Invoke(null, ImageRequestType.ClearVehicleGraphic);
            OnTableSizeChange?.Invoke(null, EventArgs.Empty);
            _messenger.Publish(new UIActionMessage(this, "REMOVELAYOUT"));
        }

        /// <summary>
        /// The order matters: the id is stored first, setVehicleType writes it onto the model, and
        /// SelectVehicleType then rebuilds the chassis list, possibly auto-picking. For example, a
        /// configuration loaded with chassis "C" and wheel count "W" that switches to a type also
        /// offering "C" keeps "C" and rebuilds the wheel list for that chassis; "W" is kept only if
        /// that list contains it.
        /// </summary>
        public void ChangeVehicleType(VehicleTypeNew obj)
        {
            VehicleTypeNew item = obj;
            VehicleTypeSelected = item.Id;
            setVehicleType(VehicleTypeSelected);
            SelectVehicleType(VehicleTypeSelected);
            //update the edit field to chassis and structure when the fleet vehicle type is edit mode
            if (!IsEditMode && IsVehicleTypeEdit)
            {
                //get the chassis display text from the vehicle type change
                var chassis = selectionListAxles?.FirstOrDefault(a => a.Name == currentChasisName); //get the list of chassis
                // No matching chassis under the new vehicle type clears the name on both the view
                // model and the model; a match restores the remembered name and rebuilds the wheel
                // list for that chassis id.
                if (chassis is null)
                {
                    ChassisName = null;
                    FleetVehicleType.ChassisTypeName = null;
                }
                else
                {
                    ChassisName = currentChasisName;
                    FleetVehicleType.ChassisTypeName = currentChasisName;
                    selectionListWheels = GetSimpleSelectables(FleetVehicleType.VehicleTypeNewId.Value, 0, false, chassis.Id);
                }
                //get the wheel structure display text from the vehicle type change
                var wheel = selectionListWheels?.FirstOrDefault(a => a.Name == FleetVehicleType.WheelCountName); //get the list of wheels
                // The lookup matches on the model's current wheel count name, but a match restores
                // the remembered currentWheelCountName.
                if (wheel is null)
                {
                    WheelCountName = null;
                    FleetVehicleType.WheelCountName = null;
                }
                else
                {
                    WheelCountName = currentWheelCountName;
                    FleetVehicleType.WheelCountName = currentWheelCountName;
                }
            }

            // The structure list is rebuilt only when both chassis and wheel names are known;
            // otherwise it keeps its previous contents.
            if (!string.IsNullOrEmpty(FleetVehicleType.WheelCountName) && !string.IsNullOrEmpty(FleetVehicleType.ChassisTypeName))
            {
                selectionListVehicleStructures = GetSelectionStructureList(VehicleTypeSelected, FleetVehicleType.VehicleLayoutId, FleetVehicleType.WheelCountName, FleetVehicleType.ChassisTypeName);
            }
            // Axle selections, graphic and size-group rows are cleared on every vehicle type
            // change, whether or not the chassis and wheel names survived.
            FleetVehicleSizeGroupSelections = null;
            OnImageRequest?.Invoke(null, ImageRequestType.ClearVehicleGraphic);
            SizeGroupViewModels.Clear();
            OnTableSizeChange?.Invoke(null, EventArgs.Empty);
        }

        /// <summary>
        /// Built once on first access with the ??-assignment and reused for every later save.
        /// </summary>
        FleetVehicleServicesContainer ServiceContainer => serviceContainer ?? (serviceContainer = new FleetVehicleServicesContainer(_fleetService, dialogManager, this.resourceLoader, analyticsService, this._accountService, this._vehicleService, this._platformService, this.navigationService));

        #region Overrides

        /// <summary>
        /// Only stores the arguments; all loading happens in Initialize.
        /// </summary>
        public override void Prepare(FleetVehicleDetailsPageViewModelArgs parameter)
        {
            args = parameter;
        }

        /// <summary>
        /// The steps run in a fixed order. FleetVehicleType gets a fresh instance before any setter
        /// that writes through to it, reference data is loaded before types are filtered or an
        /// existing configuration is populated, SetEditMode runs after FleetId and Id are known,
        /// and axles are loaded last, once the layout is final. IsLoading stays true throughout, so
        /// the busy indicator covers the whole load.
        /// </summary>
        public override async Task Initialize()
        {
            IsLoading = true;
            IsEditMode = false;
            IsVehicleTypeNewEditMode = false;
            IsNoVehicleTypeNew = false;
            IsEnabled = true;
            // New configurations start with the vehicle type list filtered to tractor types.
            IsTractor = true;
            FleetVehicleType = new FleetVehicleType();
            FleetVehicleType.FleetVehicleSizeGroups = new List<FleetVehicleSizeGroup>();
            // Assigned to the backing field, so VehicleLayoutViewModel raises no change
            // notification here.
            _vehicleLayoutUserControlViewModel = new VehicleLayoutUserControlViewModel(_masterService, _messenger, _accountService);
            VehicleLayouts = await _masterService.GetVehicleLayoutAsync();
            allVehicleTypeNews = await _masterService.GetAllVehicleTypeNews();
            Sizes = await _masterService.GetSizesByCurrentUser();
            var currentUser = await _accountService.GetUserAsync();
            var currentUserProfileSizeCategoryModels = await _accountService.GetUserProfileSizeCategoryModels(currentUser);
            AllVehicleTypeNewVehicleLayoutMapping = await _fleetService.GetVehicleTypeNewVehicleLayoutMapping();
            // Keeps only the mappings whose GroupId equals one of the user's size categories, then
            // drops deleted ones. For example, a mapping with GroupId 3 is kept when the user has
            // category 3 and dropped when the user only has category 5. A mapping matching two
            // category entries appears twice.
            var vehicleTypeNewVehicleLayoutMappingList = AllVehicleTypeNewVehicleLayoutMapping.Join(currentUserProfileSizeCategoryModels, 
                VehicleTypeNewVehicleLayoutMapping => VehicleTypeNewVehicleLayoutMapping.GroupId, userProfileSizeCategoryModel => userProfileSizeCategoryModel.SizeCategory, 
                (VehicleTypeNewVehicleLayoutMapping, userProfileSizeCategoryModel) => VehicleTypeNewVehicleLayoutMapping).ToList().Where(x=>x.IsDeleted == false).ToList();
            
            PopulateAllVehicleTypes(allVehicleTypeNews, vehicleTypeNewVehicleLayoutMappingList);

            layoutId = 0;
            // An id in the arguments means an existing configuration: its id and layout id are
            // remembered and IsVehicleTypeEdit is set. Otherwise a new id is reserved and the
            // fleet id is taken from args.Fleet, which must then be non-null.
            if (args.FleetVehicleTypeId != null)
            {
                var vehicleId = args.FleetVehicleTypeId;
                fleetVehicleId = vehicleId ?? default(int);
                var fleetVehicleType = await _fleetService.GetFleetVehicleTypeAsync(vehicleId);
                layoutId = fleetVehicleType.VehicleLayoutId;
                FleetVehicleType = fleetVehicleType;
                FleetVehicleType.VehicleLayoutId = layoutId;
                IsVehicleTypeEdit = true;
            }
            else
            {
                var fleet = args.Fleet;
                FleetVehicleType.Id = await _fleetService.GetNextNewFleetVehicleTypeIdAsync();
                FleetVehicleType.FleetId = fleet.Id;
            }

            // Needs FleetVehicleType.FleetId and Id set above, because it filters the fleet's
            // vehicles by this configuration's id.
            await SetEditMode();

            // The argument can only lock editing; it never unlocks a configuration that
            // SetEditMode locked.
            IsEditMode = IsEditMode || args.IsPreventEdit;

            FilterVehicleTypes();
            // Skipped for a new configuration, whose fleetVehicleId stays 0.
            if (fleetVehicleId != 0)
            {
                // PopulateVehicleTypeForEdit fetches the configuration from the service again and
                // replaces the instance loaded above.
                await PopulateVehicleTypeForEdit(fleetVehicleId, allVehicleTypeNews, layoutId);
            }
            await BuildFleetVehicleSizeViewModels();
            ConfigureValidationRules();
            // Axles are loaded after the layout id is final; a new configuration with layout 0
            // gets null here.
            FleetVehicleSizeGroupSelections = await GetAxles();
            
            RaisePropertyChanged("HasSizeGroupModels");

            IsLoading = false;
        }

        /// <summary>
        /// Follows one of three paths. A vehicle type with a mapping for the stored layout builds
        /// every list from that mapping. A vehicle type without one derives the lists from the
        /// layout's chassis and wheel count. No vehicle type derives everything from the layout and
        /// sets IsNoVehicleTypeNew. Afterwards the names are copied into the displayed properties
        /// and remembered for ChangeVehicleType.
        /// </summary>
        public async Task PopulateVehicleTypeForEdit(int fleetVehicleId, List<VehicleTypeNew> allVehicleTypeNews, int _layoutId)
        {
            FleetVehicleType = await _fleetService.GetFleetVehicleTypeAsync(fleetVehicleId);
            IsEnabled = false; //need to be added after the FleetVehicleType is available
            if (FleetVehicleType != null)
            {
                if (FleetVehicleType.VehicleTypeNewId != null)
                {
                    var vehicleTypeNew = allVehicleTypeNews.Where(x => x.Id == FleetVehicleType.VehicleTypeNewId).FirstOrDefault();
                    // Takes IsTractor from the stored vehicle type so the tractor/trailer filter
                    // matches it.
                    IsTractor = vehicleTypeNew.IsTractor;
                    FleetVehicleType.VehicleTypeNewId = vehicleTypeNew.Id;
                    VehicleTypeName = allVehicleTypeNews.FirstOrDefault(x => x.Id == FleetVehicleType.VehicleTypeNewId)?.Name;
                    // Called with null, so it uses the layout already on the model: it loads the
                    // photo for the current theme, rebuilds axles and redraws the layout control.
                    await StructureSelectionChange(null);
                    var vehicleTypeNewVehicleLayoutMapping = AllVehicleTypeNewVehicleLayoutMapping.Where(x => x.VehicleLayoutId == FleetVehicleType.VehicleLayoutId && x.VehicleTypeNewId == FleetVehicleType.VehicleTypeNewId).FirstOrDefault();
                    if (vehicleTypeNewVehicleLayoutMapping != null)
                    {
                        // Every mapping is keyed on the current IsTractor value and every type on
                        // its own IsTractor flag. The result is therefore every type in
                        // allVehicleTypeNews whose flag equals IsTractor, as long as at least one
                        // mapping exists, and it is not limited to the user's size categories.
                        SelectionListVehicleTypes = AllVehicleTypeNewVehicleLayoutMapping.Join(allVehicleTypeNews, mapping => IsTractor, vehicleTypeNew => vehicleTypeNew.IsTractor, (mapping, vehicleTypeNew) => vehicleTypeNew).Distinct().OrderBy(x=>x.Name).ToList();
                        // The type id is positive, so both lists come from all layouts mapped to
                        // that type, and the layout id argument is ignored.
                        selectionListAxles = GetSimpleSelectables(FleetVehicleType.VehicleTypeNewId.Value, FleetVehicleType.VehicleLayoutId, true, vehicleTypeNewVehicleLayoutMapping.ChasisTypeId);
                        selectionListWheels = GetSimpleSelectables(FleetVehicleType.VehicleTypeNewId.Value, FleetVehicleType.VehicleLayoutId, false, vehicleTypeNewVehicleLayoutMapping.ChasisTypeId);
                        selectionListVehicleStructures = GetSelectionStructureList(FleetVehicleType.VehicleTypeNewId.Value, vehicleTypeNewVehicleLayoutMapping.VehicleLayoutId, vehicleTypeNewVehicleLayoutMapping.WheelCount, vehicleTypeNewVehicleLayoutMapping.ChassisType);
                        FleetVehicleType.ChassisTypeName = vehicleTypeNewVehicleLayoutMapping.ChassisType;
                        FleetVehicleType.WheelCountName = vehicleTypeNewVehicleLayoutMapping.WheelCount;
                        FleetVehicleType.VehicleStructureName = vehicleTypeNewVehicleLayoutMapping.Chassis;
                    }
                    else
                    {
                        // Offers the vehicle types whose mappings share this layout's wheel count
                        // id, chassis type id and tractor flag.
                        var vehicleLayout = VehicleLayouts.FirstOrDefault(x => x.Id == FleetVehicleType.VehicleLayoutId);
                        var wheelMatchingVehicleTypesList = AllVehicleTypeNewVehicleLayoutMapping.Where(x =>
                                x.WheelCountId == vehicleLayout.WheelCountId && x.ChasisTypeId == vehicleLayout.ChassisTypeId &&
                                x.VehicleTypeNewIsTractor == IsTractor)
                            .ToList(); //any one vehicle layout mapping of the same group
                        SelectionListVehicleTypes = allVehicleTypeNews
                                                    .Join(wheelMatchingVehicleTypesList, vehicleType => vehicleType.Id, mapping1 => mapping1.VehicleTypeNewId, (vehicleType, mapping1) => vehicleType)
                                                    .Distinct()
                                                    .OrderBy(x=>x.Name)
                                                    .ToList();
                        FleetVehicleType.ChassisTypeName = vehicleLayout.ChassisTypeName;
                        FleetVehicleType.VehicleStructureName = vehicleLayout.Chassis;
                        FleetVehicleType.WheelCountName = vehicleLayout.WheelCountName;
                        
                        // During the first load VehicleTypeSelected is still 0 here, because it is
                        // assigned further down, so the structure list draws on the mappings of
                        // every type.
                        selectionListVehicleStructures = GetSelectionStructureList(Convert.ToInt32(VehicleTypeSelected), vehicleLayout.Id, vehicleLayout.WheelCountName, vehicleLayout.ChassisTypeName); 
                    }
                }
                else
                {
                    // A layout whose IsTractor is null leaves IsTractor at its current value.
                    var vehicleLayout = VehicleLayouts.FirstOrDefault(x => x.Id == FleetVehicleType.VehicleLayoutId);
                    if (vehicleLayout != null && vehicleLayout.IsTractor != null)
                        IsTractor = (bool)vehicleLayout.IsTractor; 

                    // Locked configurations get no chassis or wheel options; unlocked ones get
                    // exactly the layout's own single chassis and wheel count.
                    if (!IsEditMode)
                    {
                        selectionListAxles = new List<SimpleSelectable>() { new SimpleSelectable(vehicleLayout.ChassisTypeId, vehicleLayout.ChassisTypeName) };
                        selectionListWheels = new List<SimpleSelectable>() { new SimpleSelectable(vehicleLayout.WheelCountId, vehicleLayout.WheelCountName) };
                    }
                    FleetVehicleType.ChassisTypeName = vehicleLayout.ChassisTypeName;
                    FleetVehicleType.VehicleStructureName = vehicleLayout.Chassis;
                    FleetVehicleType.WheelCountName = vehicleLayout.WheelCountName;  
                    var wheelMatchingVehicleTypesList = AllVehicleTypeNewVehicleLayoutMapping.Where(x =>
                            x.WheelCountId == vehicleLayout.WheelCountId && x.ChasisTypeId == vehicleLayout.ChassisTypeId &&
                            x.VehicleTypeNewIsTractor == IsTractor)
                        .ToList(); //any one vehicle layout mapping of the same group
                    SelectionListVehicleTypes = allVehicleTypeNews
                                                .Join(wheelMatchingVehicleTypesList, vehicleType => vehicleType.Id, mapping1 => mapping1.VehicleTypeNewId, (vehicleType, mapping1) => vehicleType)
                                                .Distinct()
                                                .OrderBy(x=>x.Name)
                                                .ToList();
                    selectionListVehicleStructures = GetSelectionStructureList(Convert.ToInt32(VehicleTypeSelected), vehicleLayout.Id, vehicleLayout.WheelCountName, vehicleLayout.ChassisTypeName); 
                                                
                    IsNoVehicleTypeNew = true;
                }
            }

            // The names are captured here, before VehicleLayoutId is overwritten with the
            // parameter, and re-applied through the property setters below so the displayed fields
            // show them.
            string chasisCombinedName = string.Empty;
            string wheelCountName = string.Empty;

            if ((FleetVehicleType.VehicleLayoutId) > 0)
            {
                chasisCombinedName = currentChasisName = FleetVehicleType.ChassisTypeName;
                wheelCountName = currentWheelCountName = FleetVehicleType.WheelCountName;
            }
            
            if (FleetVehicleType.VehicleTypeNewId != null) //get the current index of the vehicle type
            {
                this.VehicleTypeSelected = FleetVehicleType.VehicleTypeNewId.Value;
            }
            
            // In Initialize this is the layout id just loaded; on ReloadFleetVehicle it is the id
            // remembered from Initialize.
            FleetVehicleType.VehicleLayoutId = _layoutId;
            
            if (FleetVehicleType.VehicleLayoutId > 0) //on page reload, update with added values
            {
                this.ChassisName = currentChasisName = FleetVehicleType.ChassisTypeName = chasisCombinedName;
                this.WheelCountName = currentWheelCountName = FleetVehicleType.WheelCountName = wheelCountName;
                this.VehicleStructureName = FleetVehicleType.VehicleStructureName;
            }

            // Must run after both IsEditMode and IsNoVehicleTypeNew have their final values for
            // this load.
            IsVehicleTypeNewEditMode = IsEditMode && !IsNoVehicleTypeNew;
        }

        /// <summary>
        /// Yields each vehicle type once per filtered mapping that references it; types with no
        /// such mapping are left out.
        /// </summary>
        protected virtual void PopulateAllVehicleTypes(List<VehicleTypeNew> allVehicleTypeNews, List<ViewVehicleTypeNewVehicleLayoutMapping> vehicleTypeNewVehicleLayoutMappingList)
        { 
            AllVehicleTypes = allVehicleTypeNews.Join(vehicleTypeNewVehicleLayoutMappingList, VehicleTypeNews => VehicleTypeNews.Id, VehicleTypeNewVehicleLayoutMapping => VehicleTypeNewVehicleLayoutMapping.VehicleTypeNewId, (VehicleTypeNews, VehicleTypeNewVehicleLayoutMapping) => VehicleTypeNews).ToList();
        }

        /// <summary>
        /// A vehicleTypeId of 0 searches every mapping. Names are matched with exact,
        /// case-sensitive string equality, and Distinct on the anonymous layout id and structure
        /// name pair uses value equality. For example, mappings for layouts 10 "Long", 10 "Long"
        /// and 11 "Short" with the same wheel and chassis names give two options sorted by name: 10
        /// "Long", then 11 "Short".
        /// </summary>
        private List<SimpleSelectable> GetSelectionStructureList(int vehicleTypeId, int vehicleLayoutId, string WheelCountName, string ChassisTypeName)
        {
            List<ViewVehicleTypeNewVehicleLayoutMapping> buildStructures;
            if (vehicleTypeId != 0)
            {
                buildStructures = AllVehicleTypeNewVehicleLayoutMapping.Where(mapping => mapping.VehicleTypeNewId == vehicleTypeId).Distinct().ToList();
            }
            else
            {
                buildStructures = AllVehicleTypeNewVehicleLayoutMapping.Select(mapping => mapping).Distinct().ToList();
            }
                
            return buildStructures
                .Where(o => o.WheelCount == WheelCountName && o.ChassisType == ChassisTypeName)
                .Select(o => new { o.VehicleLayoutId, Chassis = o.Chassis })
                .Distinct()
                .ToList()
                .OrderBy(o => o.Chassis)
                .Select(s => new SimpleSelectable(s.VehicleLayoutId, s.Chassis))
                .ToList();
        }

        /// <summary>
        /// Source layouts are those mapped to the vehicle type when its id is positive (one per
        /// mapping, so repeats occur), otherwise only the layout with vehicleLayoutId. Chassis
        /// lists are distinct id/name pairs sorted by name. Wheel lists keep only layouts with the
        /// given chassis type id and are sorted by wheel count id. For example, layouts with wheel
        /// counts (2,"W2"), (1,"W1"), (2,"W2") under one chassis give 1 "W1", 2 "W2".
        /// </summary>
        private List<SimpleSelectable> GetSimpleSelectables(int vehicleTypeId, int vehicleLayoutId, bool isChasis, int? chasisTypeId)
        {
            IEnumerable<VehicleLayout> BuildSelectionList = null;
            if (vehicleTypeId > 0)
            {
                var vehicleTypeNewVehicleLayoutList = AllVehicleTypeNewVehicleLayoutMapping.Where(o => o.VehicleTypeNewId == vehicleTypeId).ToList();
                BuildSelectionList = VehicleLayouts.Join(vehicleTypeNewVehicleLayoutList, vehicleLayout => vehicleLayout.Id,
                    mapping => mapping.VehicleLayoutId, (vehicleLayout, mapping) => vehicleLayout);
            }
            else
            {
                BuildSelectionList = VehicleLayouts.Where(vehicleLayout => vehicleLayout.Id == vehicleLayoutId);
            }
            if (isChasis)
            {
                return BuildSelectionList
                    .Select(o => new { o.ChassisTypeId, o.ChassisTypeName })
                    .Distinct()
                    .ToList()
                    .OrderBy(o => o.ChassisTypeName)
                    .Select(o => new SimpleSelectable(o.ChassisTypeId, o.ChassisTypeName))
                    .OrderBy(o => o.Name)
                    .ToList();
            }

            return BuildSelectionList
                .Where(o => o.ChassisTypeId == chasisTypeId)
                .Select(o => new { o.WheelCountId, o.WheelCountName })
                .Distinct()
                .ToList()
                .OrderBy(o => o.WheelCountId)
                .Select(o => new SimpleSelectable(o.WheelCountId, o.WheelCountName))
                .OrderBy(o => o.Id)
                .ToList();
        }

        /// <summary>
        /// Rebuilds the wheel list for the picked chassis id and auto-picks when exactly one wheel
        /// count exists. With VehicleTypeSelected 0 the search falls back to the single current
        /// layout. The argument must be non-null.
        /// </summary>
        public void AxleSelectionChange(SimpleSelectable selectionListAxles)
        {
            var axleId = selectionListAxles.Id;
            
            selectionListWheels = GetSimpleSelectables(Convert.ToInt32(VehicleTypeSelected), FleetVehicleType.VehicleLayoutId, false, axleId);
            if (selectionListWheels.Count == 1)
            {
                WheelSelectionChange(selectionListWheels[0]);
            }
        }

        /// <summary>
        /// Takes the first mapping, of any vehicle type, with this wheel count id and the model's
        /// chassis type name, and uses its names to rebuild the structure list for
        /// VehicleTypeSelected. With no such mapping the list keeps its previous contents.
        /// </summary>
        private void WheelSelectionChange(SimpleSelectable selectionListWheels)
        {
            var WheelCountId = selectionListWheels.Id;
            var vehicleTypeNewVehicleLayoutMapping = AllVehicleTypeNewVehicleLayoutMapping.Where(x => x.WheelCountId == WheelCountId && x.ChassisType == FleetVehicleType.ChassisTypeName).FirstOrDefault();
            if (vehicleTypeNewVehicleLayoutMapping != null)
            {
                selectionListVehicleStructures = GetSelectionStructureList(Convert.ToInt32(VehicleTypeSelected), vehicleTypeNewVehicleLayoutMapping.VehicleLayoutId, vehicleTypeNewVehicleLayoutMapping.WheelCount, vehicleTypeNewVehicleLayoutMapping.ChassisType);
            }
        }

        /// <summary>
        /// Resolves the layout id from the picked structure, or from the model when none is given.
        /// The model's VehicleLayoutId and photo change only if a mapping pairs that layout with
        /// the model's vehicle type; otherwise the previous layout stays. Axles, graphic and rows
        /// are then refreshed for whatever layout the model holds.
        /// </summary>
        public async Task StructureSelectionChange(SimpleSelectable selectionListVehicleStructures)
        {
            int? VehicleLayoutId = null;
            if(selectionListVehicleStructures != null)
            {

                VehicleLayoutId = selectionListVehicleStructures.Id;
            }
            else
            {
                VehicleLayoutId = (FleetVehicleType != null) ? FleetVehicleType.VehicleLayoutId : (int?)null;
            }
       
            if (FleetVehicleType != null)
            {
                if (this.VehicleLayouts != null && this.VehicleLayouts.Any())
                {
                    var vehicleTypeNewVehicleLayoutMapping = AllVehicleTypeNewVehicleLayoutMapping.Where(x => x.VehicleTypeNewId == FleetVehicleType.VehicleTypeNewId && x.VehicleLayoutId == VehicleLayoutId).FirstOrDefault();

                    if (vehicleTypeNewVehicleLayoutMapping != null)
                    {
                        FleetVehicleType.VehicleLayoutId = vehicleTypeNewVehicleLayoutMapping.VehicleLayoutId;
                        var vehicleLayout = VehicleLayouts.FirstOrDefault(v => v.Id == FleetVehicleType.VehicleLayoutId);

                        // The light theme uses the layout's Photopath; any other theme uses
                        // PhotoPathDarkTheme.
                        if (Belvabex.ToolboxTouch.Domain.Helpers.ApplicationHelper.SelectedTheme == Belvabex.ToolboxTouch.Domain.Helpers.ApplicationHelper.ApplicationTheme.Light)
                            FleetVehicleType.ImageSource = await _platformService.GetVehicleLayoutPhoto(vehicleLayout.Photopath);
                        else
                            FleetVehicleType.ImageSource = await _platformService.GetVehicleLayoutPhoto(vehicleLayout.PhotoPathDarkTheme);
                    } 
                }

                FleetVehicleSizeGroupSelections = await GetAxles();
                if (FleetVehicleType.VehicleLayoutId != 0)
                {
                    // The layout control is redrawn before ClearAndReloadGraphic is raised, so the
                    // view reloads a graphic that is already drawn.
                    await _vehicleLayoutUserControlViewModel.RedrawLayoutAsync(FleetVehicleType.VehicleLayoutId, false);
                    _vehicleLayoutUserControlViewModel.UpdateButtonsBackground(new List<KeyValuePair<string, string>>());
                    OnImageRequest?.Invoke(null, ImageRequestType.ClearAndReloadGraphic);
                }
                else
                {
                    _messenger.Publish(new Messages.UIActionMessage(this, "REMOVELAYOUT"));
                    OnImageRequest?.Invoke(null, ImageRequestType.ClearVehicleGraphic);
                }

                OnTableSizeChange?.Invoke(null, EventArgs.Empty);
                // Only the rows are cleared; FleetVehicleType.FleetVehicleSizeGroups is left as it
                // is here.
                SizeGroupViewModels.Clear();
            }
        }

        #endregion

        #region Commands

        /// <summary>
        /// SelectionListVehicleTypes must be non-null here. A null result or no selected item, for
        /// example when the user backs out of the selection page, changes nothing.
        /// </summary>
        async Task DoVehicleTypeSelectionCommand()
        {
            var selectOptions = SelectionListVehicleTypes.Select(f => new Selectable() { DisplayText = f.Name, Id = f.Id });

            var args = BaseSelectionArgs.Create(selectOptions,
                selectOptions.FirstOrDefault(s => s.Id == FleetVehicleType.Id),
                resourceLoader.GetString("VehicleType"));

            var selectedItem = await navigationService.Navigate<SingleSelectionViewModel, BaseSelectionArgs, BaseSelectionResult>(args);

            if (selectedItem?.SelectedItem != null)
            {
                var item = selectionListVehicleTypes.Where(a => a.Id == selectedItem.SelectedItem.Id).FirstOrDefault();
                if (item != null)
                {
                    VehicleTypeSelected = item.Id;
                    ChangeVehicleType(item);
                }

                // These resets run after ChangeVehicleType, and even when the picked id is not
                // found, so any chassis and wheel names it kept are cleared too. The chassis and
                // wheel lists it built stay in place.
                FleetVehicleType.ChassisTypeName = null;
                FleetVehicleType.WheelCountName = null;
                FleetVehicleType.VehicleStructureName = null;
                FleetVehicleType.ImageSource = null;
                this.selectedAxleId = 0;
                ChassisName = null;
                this.selectedWheelsId = 0;
                WheelCountName = null;
                VehicleStructureName = null;
            }
        }

        /// <summary>
        /// A null list yields an empty option list rather than an error. After a pick,
        /// AxleSelectionChange rebuilds the wheel list and may auto-build the structure list; the
        /// wheel name, image and other dependent picks are then cleared, while the rebuilt lists
        /// remain.
        /// </summary>
        async Task DoNumbereOfAxlesSelectionCommand()
        {
            var selectOptions = (selectionListAxles != null) ? selectionListAxles.Select(f => new Selectable() { DisplayText = f.Name, Id = f.Id }) : new List<Selectable>();

            var args = BaseSelectionArgs.Create(selectOptions,
                 selectOptions.FirstOrDefault(s => s.Id == this.selectedAxleId),
                 resourceLoader.GetString("NumberOfAxles"));

            var selectedItem = await navigationService.Navigate<SingleSelectionViewModel, BaseSelectionArgs, BaseSelectionResult>(args);

            if (selectedItem?.SelectedItem != null)
            {
                var item = selectionListAxles.Where(a => a.Id == selectedItem.SelectedItem.Id).FirstOrDefault();
                if (item != null)
                {
                    ChassisName = item.Name;
                    this.selectedAxleId = selectedItem.SelectedItem.Id.GetValueOrDefault();
                }

                AxleSelectionChange(item);
                FleetVehicleType.ImageSource = null;
                FleetVehicleType.WheelCountName = null;
                WheelCountName = null;
                this.selectedWheelsId = 0;
                ClearDependentSelections();
            }
        }

        /// <summary>
        /// A pick whose id is not in the list does nothing; a valid pick stores the wheel name,
        /// rebuilds the structure options and clears structure, axle selections and unsaved size
        /// groups.
        /// </summary>
        async Task DoNumbereOfWheelsSelectionCommand()
        {
            var selectOptions = (selectionListWheels != null) ? selectionListWheels.Select(f => new Selectable() { DisplayText = f.Name, Id = f.Id }) : new List<Selectable>();

            var args = BaseSelectionArgs.Create(selectOptions,
                selectOptions.FirstOrDefault(s => s.Id == this.selectedWheelsId),
                resourceLoader.GetString("NumberOfWheels"));

            var selectedItem = await navigationService.Navigate<SingleSelectionViewModel, BaseSelectionArgs, BaseSelectionResult>(args);

            if (selectedItem?.SelectedItem != null)
            {
                var item = selectionListWheels.Where(a => a.Id == selectedItem.SelectedItem.Id).FirstOrDefault();
                if (item != null)
                {
                    this.selectedWheelsId = selectedItem.SelectedItem.Id.GetValueOrDefault();
                    WheelCountName = item.Name;
                    WheelSelectionChange(item);
                    ClearDependentSelections();
                }
            }
        }

        /// <summary>
        /// An unmatched pick still calls StructureSelectionChange with null, which falls back to
        /// the model's current layout.
        /// </summary>
        async Task DoVehicleStructureSelectionCommand()
        {
            var selectOptions = (selectionListVehicleStructures != null) ? selectionListVehicleStructures.Select(f => new Selectable() { DisplayText = f.Name, Id = f.Id }) : new List<Selectable>();

            var args = BaseSelectionArgs.Create(selectOptions,
                selectOptions.FirstOrDefault(s => s.Id == this.selectedVehicleStructureId),
                resourceLoader.GetString("VehicleStructure"));

            var selectedItem = await navigationService.Navigate<SingleSelectionViewModel, BaseSelectionArgs, BaseSelectionResult>(args);

            if (selectedItem?.SelectedItem != null)
            {
                var item = selectionListVehicleStructures.Where(a => a.Id == selectedItem.SelectedItem.Id).FirstOrDefault();
                if (item != null)
                {
                    FleetVehicleType.VehicleStructureName = item.Name;
                    VehicleStructureName = item.Name;
                    this.selectedVehicleStructureId = selectedItem.SelectedItem.Id.GetValueOrDefault();
                }
               await StructureSelectionChange(item);
            }
        }

        /// <summary>
        /// Options come from the current user's sizes loaded in Initialize. Backing out without a
        /// pick clears that axle's size rather than keeping it. Afterwards the add command's
        /// can-execute state is refreshed, because it depends on every axle having tire size text.
        /// </summary>
        protected async Task DoAxleForPermittedTireSizeSelected(FleetVehicleAxleWithTires fleetVehicleAxleWithTires)
        {
            var selectableSizes = Sizes.Select(s => new Selectable() { Id = s.Id, DisplayText = s.Name });
            var currentSelection = selectableSizes.FirstOrDefault(t => t.Id == fleetVehicleAxleWithTires.Size?.Id);

            var args = BaseSelectionArgs.Create(
                selectableSizes,
                currentSelection,
                resourceLoader.GetString("SelectTireSize"),
                searchPlaceholder: resourceLoader.GetString("SearchTireSize"));

            var selectedTireSize = await navigationService.Navigate<SingleSelectionViewModel, BaseSelectionArgs, BaseSelectionResult>(args);

            if (selectedTireSize?.SelectedItem != null)
                fleetVehicleAxleWithTires.UpdateSelectedSize(Sizes.FirstOrDefault(t => t.Id == selectedTireSize.SelectedItem.Id));
            else
                fleetVehicleAxleWithTires.ClearSelectedSize();

            AddTireSizesCommand.RaiseCanExecuteChanged();
        }


        #endregion


        /// <summary>
        /// Returns true only when some axle holds a pick not yet added as a group and the user
        /// answers with the Cancel response; returns false when there are no such picks or the
        /// answer is Discard.
        /// </summary>
        protected async Task<bool> ShouldContinueEditingOnUnaddedTireSizes()
        {
            if (HasUnaddedTireSizes())
            {
                var continueEditing = (await ShowUnaddedTireSizesMessage()).Response == DialogResponse.Cancel;

                if (continueEditing) {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// A pending pick is one that DoAddTireSizes has not yet wrapped into a group, since it
        /// clears every pick after adding.
        /// </summary>
        private bool HasUnaddedTireSizes()
        {
            if (FleetVehicleSizeGroupSelections is null) {
                return false;
            }

            return (FleetVehicleSizeGroupSelections.Any(x => x.HasSelection));
        }

        /// <summary>
        /// Does nothing while loading. If the user keeps editing, it returns before any busy
        /// indicator is shown. The layout is fetched for the model's VehicleLayoutId, and saving
        /// proceeds only when validation passes and a layout was returned. The save logic reloads
        /// the page on a concurrent update and closes it on success. IsLoading is set to false
        /// after every attempt that gets past the pending-size check.
        /// </summary>
        private async Task SaveFleetVehicle()
        {
            if (!IsLoading)
            {
            if (await ShouldContinueEditingOnUnaddedTireSizes()) {
                return;
            }

            LoadingText = resourceLoader.GetString("Saving");
            var vehicleLayout = await _masterService.GetVehicleLayoutAsync(FleetVehicleType.VehicleLayoutId);
            validator.ValidateAllProperties();
            this.RaisePropertyChanged("HasErrors");
            if (!HasErrors && vehicleLayout != null )
            {
                await new FleetVehicleDetailsSaveLogic(this, ServiceContainer)
                
                    .OnConcurrentUpdate(() => ReloadFleetVehicle())
                    .OnSuccessfulSave(() => OnSuccessfulSave()).ExecuteAsync(vehicleLayout.Id);
                }

                IsLoading = false; //Removes even if confirm alert message is not posting. so busy indcator can be removed. Issue with modal popup
            }
        }

        /// <summary>
        /// Reuses the configuration id and layout id remembered by Initialize. Many backing fields
        /// change without notification during repopulation, so every binding is refreshed at the
        /// end.
        /// </summary>
        public async Task ReloadFleetVehicle()
        {
            await PopulateVehicleTypeForEdit(fleetVehicleId, allVehicleTypeNews, layoutId);
            await BuildFleetVehicleSizeViewModels();
            RaiseAllPropertiesChanged();
        }

        /// <summary>
        /// The returned names are read from the model at close time.
        /// </summary>
        public async Task OnSuccessfulSave()
        {
           await navigationService.Close(this, new FleetVehicleDetailsPageViewModelReturnArgs(FleetVehicleType.VehicleStructureName, FleetVehicleType.VehicleTypeName));
        }
        
        /// <summary>
        /// Each rule reads FleetVehicleType through a lambda, so it validates whatever instance is
        /// current, including one replaced by ReloadFleetVehicle. The second vehicle type rule
        /// fails a 0 id as well as a null one. Any exception is reported to analytics and then
        /// rethrown.
        /// </summary>
        private void ConfigureValidationRules()
        {
            try
            {
                var requiredMessage = resourceLoader.GetString("Message_FS_Required");
                var rangeMessage = resourceLoader.GetString("Message_FS_Required");

                validator.AddRequiredRule(() => FleetVehicleType.VehicleTypeNewId, requiredMessage);
                validator.AddRequiredRule(() => FleetVehicleType.ChassisTypeName, requiredMessage);
                validator.AddRequiredRule(() => FleetVehicleType.WheelCountName, requiredMessage);
                validator.AddRequiredRule(() => FleetVehicleType.VehicleStructureName, requiredMessage);
                validator.AddRangeRule(() => FleetVehicleType.NoOfUnit, 1, this.NoOfUnitsMaxValue, rangeMessage);
                validator.AddRangeRule(() => FleetVehicleType.VehicleTypeNewId, 1, int.MaxValue, requiredMessage);
            }
            catch (Exception ex)
            {
                this.analyticsService.TrackError(ex);
                throw ex;
            }
        }

        /// <summary>
        /// The Cancel response is labelled with the "KeepEditing" text and the Discard response
        /// with the "Discard" text.
        /// </summary>
        async Task<DialogResult> ShowDiscardKeepEditingMessage(string message)
        {
            var buttons = new Dictionary<DialogResponse, string>
            {
                {DialogResponse.Cancel, resourceLoader.GetString("KeepEditing")},
                {DialogResponse.Discard, resourceLoader.GetString("Discard")}
            };

            return await this.dialogManager.ShowMessageAsync(message, "", DialogButton.DiscardCancel, buttons);
        }
        /// <summary>
        /// Cancel is labelled with the "DiscardEditing" text and Discard with the "DiscardandSave"
        /// text; ShouldContinueEditingOnUnaddedTireSizes treats only Cancel as keep editing.
        /// </summary>
        async Task<DialogResult> ShowUnaddedTireSizesMessage()
        {
            var message = resourceLoader.GetString("UnsavedAddTireSizeProgress");
            var buttons = new Dictionary<DialogResponse, string>
            {
                {DialogResponse.Cancel, resourceLoader.GetString("DiscardEditing")},
                {DialogResponse.Discard, resourceLoader.GetString("DiscardandSave")}
            };

            return await this.dialogManager.ShowMessageAsync(message, "", DialogButton.DiscardCancel, buttons);
        }
        /// <summary>
        /// async void because MvxCommand takes a synchronous action. The page closes without a
        /// result only when the Discard response is chosen.
        /// </summary>
        protected async void DoGoBack()
        {
            var goAction = (await ShowDiscardKeepEditingMessage(resourceLoader.GetString("DiscardEditing")));

            if (goAction.Response == DialogResponse.Discard)
            {
                await navigationService.Close(this);
            }
        }


        /// <summary>
        /// Checks run in order: every axle has a pick, the picks don't repeat an existing group,
        /// and the device is online. Going offline also clears the picks. On success the group is
        /// appended to the model and the rows, the picks are cleared and the button state is
        /// refreshed. The can-execute check is false while the axle list is null.
        /// </summary>
        private async Task DoAddTireSizes()
        {
            if (FleetVehicleSizeGroupSelections.Any(x => !x.HasSelection))
            {
                await UserDialogs.ShowMessageAsync(resourceLoader.GetString("PleaseAddTireSizeForEveryAxle"), resourceLoader.GetString("Warning"));
            }
            else if (DuplicateTireSizeGroupExists())
            {
                await UserDialogs.ShowMessageAsync(resourceLoader.GetString("SelectedTiresizeGroupingAlreadyAssigned"), resourceLoader.GetString("Warning"));
            }
            else if (!await _platformService.IsConnectedToNetwork())
            {
                await UserDialogs.ShowMessageAsync(resourceLoader.GetString("MustBeConnectedToInternetToAddTireSizes"), resourceLoader.GetString("Warning"));
                ClearSelectedTireSizes();
            }
            else
            {
                // The group is only added to FleetVehicleType.FleetVehicleSizeGroups here; nothing
                // is sent to a service by this method.
                var fleetVehicleSizeGroup = await BuildFleetVehicleSizeGroupForSave();
                FleetVehicleType.FleetVehicleSizeGroups.Add(fleetVehicleSizeGroup);
                SizeGroupViewModels.Add(new FleetVehicleSizeGroupViewModel(fleetVehicleSizeGroup,resourceLoader));
                ClearSelectedTireSizes();
                RaisePropertyChanged("HasSizeGroupModels");
                OnTableSizeChange?.Invoke(null, EventArgs.Empty);
               AddTireSizesCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// The group and its ref share the same permitted-size list object. The layout's axles are
        /// fetched again and wrapped in a new VehicleLayout that carries only AxleDetails, and the
        /// group is tied to this configuration's id.
        /// </summary>
        private async Task<FleetVehicleSizeGroup> BuildFleetVehicleSizeGroupForSave()
        {
            var fleetVehicleSizeGroup = WrapSizeSelectionsInSizeGroup();
            fleetVehicleSizeGroup.FleetVehiclePermittedSizes = fleetVehicleSizeGroup.FleetVehicleSizeGroupRef.FleetVehiclePermittedSizes;
            var vehicleLayoutAxleListCurrentVehicleSize = await this._masterService.GetVehicleLayoutAxlesAsync(FleetVehicleType.VehicleLayoutId);
            fleetVehicleSizeGroup.FleetVehicleLayout = new FleetVehicleLayout { VehicleLayout = new VehicleLayout() { AxleDetails = vehicleLayoutAxleListCurrentVehicleSize } };
            fleetVehicleSizeGroup.FleetVehicleId = FleetVehicleType.Id;
            return fleetVehicleSizeGroup;
        }

        /// <summary>
        /// True when some existing group has every one of its permitted sizes matched by a current
        /// pick on the same axle code and size id. For example, an existing group {A1: 7, A2: 9}
        /// with picks A1→7 and A2→9 is a duplicate, and so is an existing {A1: 7} with picks A1→7
        /// and A2→9.
        /// </summary>
        protected bool DuplicateTireSizeGroupExists()
        {
            return FleetVehicleType.FleetVehicleSizeGroups
                .Select(g => g.FleetVehicleSizeGroupRef)
                .Any(GroupWithSelectionsAlreadyExists);
        }

        /// <summary>
        /// A group with an empty permitted-size list matches any picks, because All on an empty
        /// sequence is true.
        /// </summary>
        private bool GroupWithSelectionsAlreadyExists(FleetVehicleSizeGroupRef groupRef) =>
            groupRef.FleetVehiclePermittedSizes.All(MatchesASelectionByAxleAndSizeId);

        private bool MatchesASelectionByAxleAndSizeId(FleetVehiclePermittedSize permittedSize)
        {
            // The axle code is compared as a string. Each pick's Size is read here, which relies
            // on DoAddTireSizes having already checked that every axle has a selection.
            return FleetVehicleSizeGroupSelections.Any(s => s.AxleCode.ToString() == permittedSize.AxleCode && s.Size.Id == permittedSize.SizeId);
        }

        /// <summary>
        /// Produces one permitted size per axle, in axle order, with the axle code converted to a
        /// string and both the size and its id copied from the pick.
        /// </summary>
        private FleetVehicleSizeGroup WrapSizeSelectionsInSizeGroup()
        {
            var fleetVehicleSizeGroup = new FleetVehicleSizeGroup()
            {
                FleetVehicleSizeGroupRef = new FleetVehicleSizeGroupRef()
            };

            fleetVehicleSizeGroup.FleetVehicleSizeGroupRef.FleetVehiclePermittedSizes = FleetVehicleSizeGroupSelections
                .Select(vm => new FleetVehiclePermittedSize() 
            {
                AxleCode = vm.AxleCode.ToString(),
                Size = vm.Size,
                SizeId = vm.Size.Id
            }).ToList();
            return fleetVehicleSizeGroup;
        }
        /// <summary>
        /// FleetVehicleSizeGroupSelections must be non-null here.
        /// </summary>
        private void ClearSelectedTireSizes()
        {
            foreach (var groupSelectionsViewModel in FleetVehicleSizeGroupSelections)
            {
                groupSelectionsViewModel.ClearSelectedSize();
            }
        }
        /// <summary>
        /// A null vehicle list unlocks editing; otherwise editing locks when any vehicle's
        /// FleetVehicleTypeId equals this configuration's id. For example, vehicles with type ids
        /// 12 and 15 lock configuration 12 but not configuration 14.
        /// </summary>
        protected async Task SetEditMode()
        {
            var vehiclesByFleet = await _vehicleService.GetVehiclesByFleet(FleetVehicleType.FleetId);
            if (vehiclesByFleet != null)
            {
                SetEditModeForConfigurationWithVehicles(vehiclesByFleet);
            }
            else
            {
                SetEditModeForConfigurationWithoutVehicles();
            }
        }
        private void SetEditModeForConfigurationWithoutVehicles()
        {
            IsEditMode = false;
        }
        
        private void SetEditModeForConfigurationWithVehicles(IReadOnlyCollection<Vehicle> vehicles)
        { 
            var vehiclesInCongig = vehicles != null ? vehicles.Where(v => v.FleetVehicleTypeId == FleetVehicleType.Id).ToList() : null;
            // Any count above zero sets IsEditMode true; zero sets it false.
            IsEditMode = vehiclesInCongig.Count > 0 ? true : false;
        }
    }
}
