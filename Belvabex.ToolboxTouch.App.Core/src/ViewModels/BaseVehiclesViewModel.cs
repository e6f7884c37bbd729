/*
 * Shared base for vehicle-list screens. It holds the navigation, vehicle, fleet, dialog,
 * analytics, selection-factory and permission services, plus search-focus state and two vehicle
 * lists that start empty. Derived classes fill the lists, set the permission flags and assign
 * VehicleSelectedCommand; this class supplies back navigation, label text and three helpers: an
 * already-registered dialog, a register-new-vehicle list item, and a no-permission dialog.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Belvabex.Common.App.Core;
using Belvabex.Common.App.Core.Dialogs;
using Belvabex.Common.App.Core.Utilities;
using Belvabex.Common.App.Core.ViewModels;
using Belvabex.Common.App.Core.ViewModels.Interfaces;
using Belvabex.Common.App.Core.ViewModels.Selection;
using Belvabex.ToolboxTouch.App.Core.Command;
using Belvabex.ToolboxTouch.App.Core.ViewModels.YardCheck.Vehicles;
using Belvabex.ToolboxTouch.Domain;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Model;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels
{
    public abstract class BaseVehiclesViewModel : BaseViewModel
    {
        protected readonly IMvxNavigationService navigationService;
        protected readonly IVehicleService vehicleService;
        protected readonly IFleetService fleetService;
        protected readonly IDialogManager dialogManager;
        protected readonly IAnalyticsService analyticsService;
        protected readonly ISelectableObjectFactory selectableObjectFactory;
        /// <summary>
        /// axi holds the roleFeaturePermissionService constructor argument for derived classes.
        /// </summary>
        protected readonly IRoleFeaturePermissionService axi;

        protected int selectedDepotId;
        protected int selectedFleetId;

        protected Fleet currentFleet;
        /// <summary>
        /// Both allVehicles and the bound Vehicles collection start empty in the constructor.
        /// Nothing in this class fills them or copies between them.
        /// </summary>
        protected List<IListItem> allVehicles;
        /// <summary>
        /// Both permission flags default to false; nothing in this class sets them.
        /// </summary>
        protected bool canRegisterNewVehicle;
        protected bool canEditVehicle;

        bool isSearchFocused;

        public BaseVehiclesViewModel(IMvxNavigationService navigationService, IResourceLoader resourceLoader,
            IVehicleService vehicleService, IFleetService fleetService, IDialogManager dialogManager,
            IAnalyticsService analyticsService, ISelectableObjectFactory selectableObjectFactory,
            IRoleFeaturePermissionService roleFeaturePermissionService)
        {
            this.navigationService = navigationService;
            ResourceLoader = resourceLoader;
            this.vehicleService = vehicleService;
            this.fleetService = fleetService;
            this.dialogManager = dialogManager;
            this.analyticsService = analyticsService;
            this.selectableObjectFactory = selectableObjectFactory;
            this.axi = roleFeaturePermissionService;
            // Wraps the virtual GoBack, so an override in a derived class changes what this
            // command does.
            GoBackCommand = new BaseTrackedMvxAsyncCommand(GoBack, "Shared");
            allVehicles = new List<IListItem>();
            Vehicles = new MvxObservableCollection<IListItem>();
        }

        public IMvxAsyncCommand GoBackCommand { get; set; }
        /// <summary>
        /// Never assigned here, so it stays null unless a derived class sets it.
        /// </summary>
        public IMvxAsyncCommand<IListItem> VehicleSelectedCommand { get; set; }

        #region Labels & Placeholders
        public string VehiclesLabel => ResourceLoader.GetString("Vehicles");

        public string VehicleSearchPrompt => ResourceLoader.GetString("YardCheckVehicleSearchPrompt");

        /// <summary>
        /// Uses the same resource key as VehicleSearchPrompt, so both properties return the same
        /// text.
        /// </summary>
        public string EnterVehicleIDToInspectOrRegister => ResourceLoader.GetString("YardCheckVehicleSearchPrompt");

        public string VehiclesSearchPlaceholder => ResourceLoader.GetString("VehicleNumberInWord");

        public string EditButtonText => ResourceLoader.GetString("Edit");
        #endregion

        public MvxObservableCollection<IListItem> Vehicles { get; set; }

        public bool IsSearchFocused
        {
            get => isSearchFocused;
            set => SetProperty(ref isSearchFocused, value);
        }

        protected virtual async Task GoBack()
        {
            await navigationService.Close(this);
        }

        /// <summary>
        /// After the base handling, it clears the focus flag; SetProperty notifies bindings, so the
        /// flag is false whenever the view has gone.
        /// </summary>
        public override void ViewDisappeared()
        {
            base.ViewDisappeared();

            IsSearchFocused = false;
        }

        /// <summary>
        /// The Yes button is labelled "Inspect" and No is labelled "Cancel". The caller gets the
        /// raw DialogResult and decides what each choice does.
        /// </summary>
        protected async Task<DialogResult> VehicleAlreadyRegisteredMessage()
        {
            var dialogResponses = new Dictionary<DialogResponse, string>
            {
                { DialogResponse.No, ResourceLoader.GetString("Cancel") },
                { DialogResponse.Yes, ResourceLoader.GetString("Inspect") }
            };

            DialogResult result = await dialogManager.ShowMessageAsync(
                message: ResourceLoader.GetString("EnterADifferentVehicle"),
                title: ResourceLoader.GetString("VehicleAlreadyRegistered"),
                button: DialogButton.YesNo,
                buttonLabels: dialogResponses);

            return result;
        }

        /// <summary>
        /// Builds a list entry that carries the user's search text. For example, searching "TR12"
        /// gives an item whose SearchValue is "TR12".
        /// </summary>
        protected RegisterVehicleViewModel GetRegisterNewVehicleOption(string searchText)
        {
            return new RegisterVehicleViewModel(ResourceLoader.GetString("RegisterNewVehicle"))
            {
                SearchValue = searchText
            };
        }

        /// <summary>
        /// Completes only when the OkDialog's ExecuteAsync completes, so callers can await the
        /// user's acknowledgement before going on.
        /// </summary>
        protected async Task DisplayNoPermissionDialog()
        {
            var dialog = new OkDialog(dialogManager, ResourceLoader, "NoPermissionForUser");
            await dialog.ExecuteAsync();
        }
    }
}
