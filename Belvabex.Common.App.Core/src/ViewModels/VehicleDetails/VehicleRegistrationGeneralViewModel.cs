/*
 * Backs the general section of a vehicle registration screen: it holds a fleet vehicle type, the
 * size groups loaded for it and the chosen group, and opens selection pages for tire sizes,
 * vehicle layout and vehicle type. Selection state is read from and written to the page view model
 * given to the constructor, so structure name, type name and the loading flag set here are seen by
 * that page. The size-group list is filled only through SetFleetVehicleType and after returning
 * from the details page opened by the tire-size header button. The layout and type flows share one
 * result handler that either opens the fleet vehicle details page or applies the second-column
 * choice.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Belvabex.Common.App.Core.ViewModels.Selection;
using Belvabex.Common.App.Core.ViewModels.Selection.Models;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Model;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

namespace Belvabex.Common.App.Core.ViewModels.VehicleDetails
{
    public class VehicleRegistrationGeneralViewModel : MvxNotifyPropertyChanged
    {
        private readonly IVehicleService vehicleService;
        private readonly IMvxNavigationService navigationService;
        private readonly IResourceLoader resourceLoader;
        private readonly ISelectableObjectFactory selectableObjectFactory;

        /// <summary>
        /// Shared page view model; the layout and type flows mutate its SelectedVehicleStructure,
        /// SelectedVehicleTypeName and IsLoading directly.
        /// </summary>
        private BaseVehicleRegistrationPageViewModel vehicleRegistrationPageViewModel;
        private FleetVehicleType fleetVehicleType;
        private FleetVehicleSizeGroup selectedFleetVehicleSizeGroup;
        private bool canChangeSizeGroup;

        public VehicleRegistrationGeneralViewModel(BaseVehicleRegistrationPageViewModel vehicleRegistrationPageViewModel, IVehicleService vehicleService,
            IMvxNavigationService navigationService, IResourceLoader resourceLoader, ISelectableObjectFactory selectableObjectFactory)
        {
            this.vehicleRegistrationPageViewModel = vehicleRegistrationPageViewModel;
            this.vehicleService = vehicleService;
            this.navigationService = navigationService;
            this.resourceLoader = resourceLoader;
            this.selectableObjectFactory = selectableObjectFactory;

            // The tire-size picker can only run while CanChangeSizeGroup is true; the layout and
            // type commands have no can-execute condition here and guard on CanChangeVehicleLayout
            // inside instead.
            ShowTireSizesCommand = new MvxAsyncCommand(ShowTireSizes, () => CanChangeSizeGroup);
            ShowVehicleTypeCommand = new MvxAsyncCommand(DoVehicleType);
            ShowVehicleStructureCommand = new MvxAsyncCommand(DoVehicleStructure);
            CanChangeSizeGroup = true;
        }

        /// <summary>
        /// Raised only by the SelectedFleetVehicleSizeGroup setter, including when the selection is
        /// cleared to null.
        /// </summary>
        public event EventHandler FleetVehicleSizeSelected;

        public MvxObservableCollection<FleetVehicleSizeGroup> FleetVehicleSizeGroups { get; } = new MvxObservableCollection<FleetVehicleSizeGroup>();

        public bool CanChangeSizeGroup
        {
            get => canChangeSizeGroup;
            set => SetProperty(ref canChangeSizeGroup, value);
        }

        public IMvxCommand ShowTireSizesCommand { get; }

        public IMvxCommand ShowVehicleTypeCommand { get; }

        public IMvxCommand ShowVehicleStructureCommand { get; }

        public FleetVehicleType FleetVehicleType
        {
            get => fleetVehicleType;
            set => SetProperty(ref fleetVehicleType, value);
        }

        public FleetVehicleSizeGroup SelectedFleetVehicleSizeGroup
        {
            get => selectedFleetVehicleSizeGroup;
            set
            {
                // The guard keeps FleetVehicleSizeSelected from firing when the same group (by the
                // type's != operator) is assigned again.
                if (selectedFleetVehicleSizeGroup != value)
                {
                    SetProperty(ref selectedFleetVehicleSizeGroup, value);
                    FleetVehicleSizeSelected?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public string TireSizeText => resourceLoader.GetString("TireSizes");

        /// <summary>
        /// True only when all three are set: a type object plus non-empty structure and type names;
        /// it decides whether the tire-size picker offers its add button.
        /// </summary>
        private bool IsTypeStructurePopulated => vehicleRegistrationPageViewModel.VehicleTypeNewSelectedObj != null &&
                                                 !string.IsNullOrEmpty(vehicleRegistrationPageViewModel.SelectedVehicleStructure) &&
                                                 !string.IsNullOrEmpty(vehicleRegistrationPageViewModel.SelectedVehicleTypeName);

        /// <summary>
        /// Stores the type first because PopulateFleetVehicleSizeGroups reads FleetVehicleType.Id;
        /// a null argument therefore fails at that lookup.
        /// </summary>
        public async Task SetFleetVehicleType(FleetVehicleType fleetVehicleType)
        {
            FleetVehicleType = fleetVehicleType;

            await PopulateFleetVehicleSizeGroups();
        }

        private async Task PopulateFleetVehicleSizeGroups()
        {
            var fleetVehicleSizeGroups = await vehicleService.GetFleetVehicleSizeGroupsByFleetVehicleIdAsync(FleetVehicleType.Id);
            // Replacing from index 0 for the old Count swaps the whole contents in one range
            // operation instead of clearing and adding item by item.
            FleetVehicleSizeGroups.ReplaceRange(fleetVehicleSizeGroups, 0, FleetVehicleSizeGroups.Count);
            // Runs after the list is replaced so the current selection is checked against the new
            // groups.
            ResetSelectedTireSize();
        }

        /// <summary>
        /// Opens a single-selection page over the loaded size groups, preselecting the current
        /// group by Id, and either applies the choice or opens the details page to add sizes.
        /// </summary>
        private async Task ShowTireSizes()
        {
            var fleetVehicleSizeGroupSelectables = FleetVehicleSizeGroups.Select(f => selectableObjectFactory.Build(f));
            var selectParams = BaseSelectionArgs.Create(fleetVehicleSizeGroupSelectables, fleetVehicleSizeGroupSelectables.FirstOrDefault(s => s.Id == SelectedFleetVehicleSizeGroup?.Id), resourceLoader.GetString("TireSizes"), null, null, false, vehicleRegistrationPageViewModel.CanAddVehicleConfiguration);

            // The add button is shown only if the page allows adding configurations and type,
            // structure and type name are all filled in; otherwise it is forced off.
            if (!IsTypeStructurePopulated)
            {
                selectParams.ShouldShowHeaderActionButton = false;
            }

            // The label is set even when the button is hidden; visibility is controlled only by
            // ShouldShowHeaderActionButton.
            selectParams.HeaderActionButtonText = resourceLoader.GetString("AddTireSizes");

            var selectFleetVehicleSizeGroupResult = await navigationService.Navigate<SingleSelectionViewModel, BaseSelectionArgs, BaseSelectionResult>(selectParams);

            // A null result means the page closed without a choice; the current selection stays as
            // it is.
            if (selectFleetVehicleSizeGroupResult == null)
            {
                return;
            }

            if (selectFleetVehicleSizeGroupResult.DidSelectHeaderButtonAction)
            {
                // Opens details for the vehicle's current type id, then reloads the groups
                // whatever that page returns, so newly added sizes appear and a removed selection
                // is cleared.
                await navigationService.Navigate<FleetVehicleDetailsPageViewModel, FleetVehicleDetailsPageViewModelArgs, FleetVehicleDetailsPageViewModelReturnArgs>(new FleetVehicleDetailsPageViewModelArgs(fleet: null, fleetVehicleTypeId: vehicleRegistrationPageViewModel.Vehicle.FleetVehicleTypeId, isPreventEdit: false));
                await PopulateFleetVehicleSizeGroups();
            }
            else
            {
                // Maps the picked selectable back to the real group by Id; if nothing was picked
                // or no Id matches, the selection becomes null.
                SelectedFleetVehicleSizeGroup = FleetVehicleSizeGroups.FirstOrDefault(f => f.Id == selectFleetVehicleSizeGroupResult.SelectedItem?.Id);
            }
        }

        private void ResetSelectedTireSize()
        {
            // Keeps the selection when a group with the same Id is still listed; e.g. selected Id
            // 7 with new groups 3 and 7 is kept, with new groups 3 and 5 it is set to null. The
            // kept object is the previously selected instance.
            if (FleetVehicleSizeGroups.Any(group => group.Id == SelectedFleetVehicleSizeGroup?.Id))
            {
                return;
            }

            SelectedFleetVehicleSizeGroup = null;
        }

        /// <summary>
        /// Layout-first flow: the first column lists distinct structures, and picking one fills the
        /// second column with the types available for it.
        /// </summary>
        private async Task DoVehicleStructure()
        {
            if (!vehicleRegistrationPageViewModel.CanChangeVehicleLayout)
            {
                return;
            }

            var structureSelectables = CreateStructureSelectables();

            // The current structure is matched by display text, because the selectables carry
            // structure names rather than a structure key.
            var structure = structureSelectables.FirstOrDefault(s => s.DisplayText == vehicleRegistrationPageViewModel.SelectedVehicleStructure);
            var parameters = BuildMultiSelectParametersForVehicleStructure(structureSelectables, structure);

            var selectStructureAndTypeResult = await navigationService
                .Navigate<BaseDualSelectionViewModel, BaseSelectionArgs, BaseSelectionResult>(parameters);

            // The size group is cleared once the page returns, even when it was cancelled, since a
            // new layout or type can make the old group invalid.
            SelectedFleetVehicleSizeGroup = null;
            // In this flow the second column lists types, so AssignVehicleStructure receives a
            // type name.
            await HandleStructureAndLayoutSelectionResult(selectStructureAndTypeResult, AssignVehicleStructure);
        }

        /// <summary>
        /// Type-first mirror of DoVehicleStructure: types in the first column, structures for the
        /// chosen type in the second.
        /// </summary>
        private async Task DoVehicleType()
        {
            if (!vehicleRegistrationPageViewModel.CanChangeVehicleLayout)
            {
                return;
            }

            var typeSelectables = CreateTypeSelectables();

            var type = typeSelectables.FirstOrDefault(s => s.DisplayText == vehicleRegistrationPageViewModel.SelectedVehicleTypeName);
            var parameters = BuildMultiSelectParametersForVehicleType(typeSelectables, type);

            var selectStructureAndTypeResult = await navigationService.Navigate<BaseDualSelectionViewModel, BaseSelectionArgs, BaseSelectionResult>(parameters);

            SelectedFleetVehicleSizeGroup = null;
            // Here the second column lists structures, so AssignVehicleLayout receives a structure
            // name.
            await HandleStructureAndLayoutSelectionResult(selectStructureAndTypeResult, AssignVehicleLayout);
        }

        /// <summary>
        /// Applies a dual-selection result: the header button opens the details page to add a
        /// configuration, otherwise the second-column item is applied through
        /// secondarySelectionAction.
        /// </summary>
        private async Task HandleStructureAndLayoutSelectionResult(BaseSelectionResult selectionResult, Action<string> secondarySelectionAction)
        {
            // IsLoading stays true across the awaited navigation and reloads and is reset on both
            // exit paths.
            vehicleRegistrationPageViewModel.IsLoading = true;

            if (selectionResult?.DidSelectHeaderButtonAction == true)
            {
                var result = await navigationService.Navigate<FleetVehicleDetailsPageViewModel, FleetVehicleDetailsPageViewModelArgs,
                                                             FleetVehicleDetailsPageViewModelReturnArgs>(new FleetVehicleDetailsPageViewModelArgs(vehicleRegistrationPageViewModel.Fleet, null, false));
                // A null return from the details page clears both structure and type names instead
                // of keeping a partial choice.
                if (result == null)
                {
                    vehicleRegistrationPageViewModel.SelectedVehicleStructure = null;
                    vehicleRegistrationPageViewModel.SelectedVehicleTypeName = null;
                }
                else
                {
                    vehicleRegistrationPageViewModel.SelectedVehicleStructure = result.VehicleStructureName;
                    vehicleRegistrationPageViewModel.SelectedVehicleTypeName = result.VehicleTypeName;

                    // Types are refreshed before SetSelectedVehicleType so the newly created
                    // configuration can be found by the names just set.
                    await vehicleRegistrationPageViewModel.RefreshFleetVehicleTypes();

                    await vehicleRegistrationPageViewModel.SetSelectedVehicleType();
                }
            }
            else
            {
                // A null result or no second-column pick ends here; changes already made by the
                // first-column callback are not undone.
                if (selectionResult?.SecondarySelectedItem == null)
                {
                    vehicleRegistrationPageViewModel.IsLoading = false;
                    return;
                }

                secondarySelectionAction(selectionResult.SecondarySelectedItem.DisplayText);
                await vehicleRegistrationPageViewModel.SetSelectedVehicleType();
            }

            vehicleRegistrationPageViewModel.IsLoading = false;
        }

        /// <summary>
        /// Returns one selectable per distinct structure name, taking the first type that has it;
        /// e.g. types A (structure X, type T1), B (X, T2) and C (Y, T1) give X with A's Id and Y
        /// with C's Id, in first-seen order.
        /// </summary>
        private IEnumerable<ISelectable> CreateStructureSelectables(bool shouldFilterBySelectedType = false)
        {
            var filteredFleetVehicleTypes = vehicleRegistrationPageViewModel.FleetVehicleTypes;

            if (shouldFilterBySelectedType)
            {
                // Filtering applies only when a type name is selected; an empty or null name
                // leaves every type in the list.
                filteredFleetVehicleTypes = filteredFleetVehicleTypes.Where(vt =>
                                                                                string.IsNullOrEmpty(vehicleRegistrationPageViewModel.SelectedVehicleTypeName) || vt.VehicleTypeName == vehicleRegistrationPageViewModel.SelectedVehicleTypeName).ToList();
            }

            var selectables = filteredFleetVehicleTypes.GroupBy(vt => vt.VehicleStructureName).Select(vt => vt.First()).Select(x => new Selectable
            {
                Id = x.Id,
                DisplayText = x.VehicleStructureName,
                ImagePlaceholder = x.ImageSource
            });

            return selectables;
        }

        /// <summary>
        /// Same grouping as CreateStructureSelectables, keyed by type name and without an image.
        /// </summary>
        private IEnumerable<ISelectable> CreateTypeSelectables(bool shouldFilterBySelectedStructure = false)
        {
            var filteredFleetVehicleTypes = vehicleRegistrationPageViewModel.FleetVehicleTypes;

            if (shouldFilterBySelectedStructure)
            {
                filteredFleetVehicleTypes = filteredFleetVehicleTypes.Where(vt =>
                                                                                string.IsNullOrEmpty(vehicleRegistrationPageViewModel.SelectedVehicleStructure) || vt.VehicleStructureName == vehicleRegistrationPageViewModel.SelectedVehicleStructure).ToList();
            }

            var selectables = filteredFleetVehicleTypes.GroupBy(vt => vt.VehicleTypeName).Select(vt => vt.First()).Select(x => new Selectable
            {
                Id = x.Id,
                DisplayText = x.VehicleTypeName
            });

            return selectables;
        }

        /// <summary>
        /// Requires the name to match an entry in FleetVehicleTypes, otherwise structure is null
        /// and the property access throws.
        /// </summary>
        private void AssignVehicleLayout(string vehicleStructureName)
        {
            var structure = vehicleRegistrationPageViewModel.FleetVehicleTypes.FirstOrDefault(a => a.VehicleStructureName == vehicleStructureName);
            vehicleRegistrationPageViewModel.SelectedVehicleStructure = structure.VehicleStructureName;
        }

        /// <summary>
        /// Same lookup keyed by type name; an unmatched name throws the same way.
        /// </summary>
        private void AssignVehicleStructure(string vehicleTypeName)
        {
            var type = vehicleRegistrationPageViewModel.FleetVehicleTypes.FirstOrDefault(a => a.VehicleTypeName == vehicleTypeName);
            vehicleRegistrationPageViewModel.SelectedVehicleTypeName = type.VehicleTypeName;
        }

        private BaseDualSelectionArgs BuildMultiSelectParametersForVehicleStructure(IEnumerable<ISelectable> selectables, ISelectable selectedStructure)
        {
            // Called by the dual-selection page with the first-column item; it updates the shared
            // page view model while the user browses, before any result is returned.
            async Task<IList<ISelectable>> CreateSelectables(ISelectable firstSelectionItem)
            {
                if (firstSelectionItem == null)
                {
                    return null;
                }

                var structure = vehicleRegistrationPageViewModel.FleetVehicleTypes.FirstOrDefault(a => a.VehicleStructureName == firstSelectionItem.DisplayText);
                // The type name is cleared before SetSelectedVehicleType so a type from a
                // previously chosen structure is not combined with the new one.
                vehicleRegistrationPageViewModel.SelectedVehicleTypeName = null;
                vehicleRegistrationPageViewModel.SelectedVehicleStructure = structure.VehicleStructureName;
                await vehicleRegistrationPageViewModel.SetSelectedVehicleType();
                return CreateTypeSelectables(true).ToList();
            }

            // Columns are labeled layout then type; the add button depends only on
            // CanAddVehicleConfiguration here, not on IsTypeStructurePopulated.
            return BaseDualSelectionArgs.CreateDualSelect(selectables,
                                                          CreateSelectables,
                                                          selectedStructure,
                                                          resourceLoader.GetString("LAYOUT"),
                                                          resourceLoader.GetString("Type"),
                                                          searchPlaceholder: resourceLoader.GetString("Search"),
                                                          shouldShowHeaderActionButton: vehicleRegistrationPageViewModel.CanAddVehicleConfiguration,
                                                          headerActionButtonText: resourceLoader.GetString("AddVehicleConfiguration"),
                                                          headerActionButton2Text: resourceLoader.GetString("AddVehicleConfiguration"));
        }

        private BaseDualSelectionArgs BuildMultiSelectParametersForVehicleType(IEnumerable<ISelectable> selectables, ISelectable selectedType)
        {
            // Mirror of the structure callback: sets the chosen type, clears the structure, and
            // returns structures that exist for that type.
            async Task<IList<ISelectable>> CreateSelectables(ISelectable firstSelectionItem)
            {
                if (firstSelectionItem == null)
                {
                    return null;
                }

                var type = vehicleRegistrationPageViewModel.FleetVehicleTypes.FirstOrDefault(a => a.VehicleTypeName == firstSelectionItem.DisplayText);
                vehicleRegistrationPageViewModel.SelectedVehicleTypeName = type.VehicleTypeName;
                vehicleRegistrationPageViewModel.SelectedVehicleStructure = null;
                await vehicleRegistrationPageViewModel.SetSelectedVehicleType();
                return CreateStructureSelectables(true).ToList();
            }

            return BaseDualSelectionArgs.CreateDualSelect(selectables,
                                                          CreateSelectables,
                                                          selectedType,
                                                          resourceLoader.GetString("Type"),
                                                          resourceLoader.GetString("LAYOUT"),
                                                          searchPlaceholder: resourceLoader.GetString("Search"),
                                                          shouldShowHeaderActionButton: vehicleRegistrationPageViewModel.CanAddVehicleConfiguration,
                                                          headerActionButtonText: resourceLoader.GetString("AddVehicleConfiguration"),
                                                          headerActionButton2Text: resourceLoader.GetString("AddVehicleConfiguration"));
        }
    }
}
