/*
 * Builds a read-only list of the photos taken in one untracked inspection. Prepare stores the
 * fleet, inspection, layout and selected mounting position. Initialize loads damages, fleet tires,
 * retreads, the inspection, the user's country preference and the layout's mounting positions, and
 * then fills InspectionPhotos. Each detail that has an image becomes one item with casing,
 * condition and position text, and the item for the selected position is moved to the front.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Belvabex.Common.App.Core.Utilities;
using Belvabex.Common.App.Core.ViewModels;
using Belvabex.ToolboxTouch.App.Core.Models.UntrackedInspection;
using Belvabex.ToolboxTouch.App.Core.ModelExtensionMethods;
using Belvabex.ToolboxTouch.App.Core.ViewModels.NavigationArgs.UntrackedInspection;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Model;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels.UntrackedInspections
{
    public class UntrackedInspectionPhotoViewModel : BaseViewModel,
        IMvxViewModel<UntrackedInspectionPhotoArgs>
    {
        private readonly IMvxNavigationService navigationService;
        private readonly IMasterService masterService;
        private readonly IFleetService fleetService;
        private readonly IUntrackedInspectionService untrackedInspectionService;
        private readonly IAccountService accountService;

        private int inspectionId;
        private UntrackedInspection inspection;
        private int fleetId;
        private string selectedMountingPosition;
        /// <summary>
        /// The country's naming preference; null when no country is returned, and then the plain
        /// description is used.
        /// </summary>
        private byte? preferredMountingPositionDesc;
        private IEnumerable<VehicleLayoutMountingPosition> mountingPositions;
        private int vehicleLayoutId;

        private List<Damage> damages;
        private List<FleetNewTire> fleetNewTires;
        private List<FleetRetread> fleetRetreads;

        public MvxAsyncCommand GoBackCommand { get; }
        public ObservableCollection<UntrackedInspectionPhotoItem> InspectionPhotos { get; set; }
        public string BackArrowIcon => "\uF060";

        public UntrackedInspectionPhotoViewModel(IMvxNavigationService navigationService,
            IMasterService masterService, IFleetService fleetService, IUntrackedInspectionService untrackedInspectionService,
            IResourceLoader resourceLoader, IAccountService accountService)
        {
            this.navigationService = navigationService;
            this.masterService = masterService;
            this.fleetService = fleetService;
            this.untrackedInspectionService = untrackedInspectionService;
            ResourceLoader = resourceLoader;
            this.accountService = accountService;

            InspectionPhotos = new ObservableCollection<UntrackedInspectionPhotoItem>();
            GoBackCommand = new MvxAsyncCommand(GoBack);
        }

        /// <summary>
        /// Only ids are stored here; Initialize loads the inspection itself by inspectionId.
        /// </summary>
        public void Prepare(UntrackedInspectionPhotoArgs parameter)
        {
            fleetId = parameter.FleetId;
            inspectionId = parameter.InspectionId;
            selectedMountingPosition = parameter.MountingPositionCode;
            vehicleLayoutId = parameter.VehicleLayoutId;
        }

        public override async Task Initialize()
        {
            await base.Initialize();

            damages = await masterService.GetDamagesAsync();
            fleetNewTires = await fleetService.GetFleetNewTiresWithoutUnknownCasingAsync(fleetId);
            fleetRetreads = await fleetService.GetFleetRetreadsAsync(fleetId);
            // If no inspection is found, PopulateInspectionPhotoList returns early through its
            // null-conditional checks and the list stays empty.
            inspection = await untrackedInspectionService.GetInspectionAsync(inspectionId);

            var country = await accountService.GetUserCountryAsync();
            preferredMountingPositionDesc = country?.PreferredMountingPositionDesc;
            mountingPositions = await masterService.GetVehicleLayoutMountingPositionsAsync(vehicleLayoutId);

            Title = ResourceLoader.GetString("InspectionPhotos");

            PopulateInspectionPhotoList();
        }

        /// <summary>
        /// The loading flag stays on until the base class's initialize task completes, so the view
        /// can show progress while the lookups run.
        /// </summary>
        public override async void ViewAppearing()
        {
            base.ViewAppearing();

            IsLoading = true;
            await InitializeTask.TaskCompleted;
            IsLoading = false;
        }

        private void PopulateInspectionPhotoList()
        {
            // Only details with a non-whitespace ImagePath count; a null inspection or null
            // Details gives an empty list.
            var inspectionDetails = inspection?.Details?
                .Where(d => !string.IsNullOrWhiteSpace(d.ImagePath));

            if (inspectionDetails?.Any() != true)
            {
                return;
            }

            var photoItems = new List<UntrackedInspectionPhotoItem>();

            foreach (var inspectionDetail in inspectionDetails)
            {
                var mountingPositionCodeDescription = string.Empty;
                var casing = string.Empty;
                var condition = string.Empty;

                var productCasing = inspectionDetail.GetCasingProductName(fleetNewTires);
                var newRetread = inspectionDetail.GetRetreadProductNameWithCount(fleetRetreads);
                // The retread name with count is preferred when it is not blank; otherwise the
                // casing product name is used.
                casing = !string.IsNullOrWhiteSpace(newRetread) ? newRetread : productCasing;

                mountingPositionCodeDescription = GetMountingPositionCodeDescription(inspectionDetail.MountingPositionCode);

                // Condition stays empty when no damage is set, and becomes null when the DamageId
                // matches no loaded damage.
                if (inspectionDetail.DamageId.HasValue)
                {
                    condition = damages
                        .FirstOrDefault(d => d.Id == inspectionDetail.DamageId.Value)?.Name;
                }

                photoItems.Add(new UntrackedInspectionPhotoItem
                {
                    Casing = casing,
                    Condition = condition,
                    MountingPositionCode = inspectionDetail.MountingPositionCode,
                    MountingPositionCodeDescription = mountingPositionCodeDescription,
                    PhotoPath = inspectionDetail.ImagePath
                });

                // The match is repeated after each add, so the selected item moves to index 0 and
                // stays there. Example: positions A, B, C with B selected give [A], then [B, A],
                // then [B, A, C]. When several items share the code, only the first one found is
                // moved.
                var selectedItem = photoItems.FirstOrDefault(p =>
                    p.MountingPositionCode == selectedMountingPosition);
                if (selectedItem != null && photoItems.Remove(selectedItem))
                {
                    photoItems.Insert(0, selectedItem);
                }
            }

            // The items are added only after ordering, so the bound collection receives them in
            // their final order.
            photoItems.ForEach(i => InspectionPhotos.Add(i));
        }

        /// <summary>
        /// Returns null when the layout has no position with that code.
        /// </summary>
        private string GetMountingPositionCodeDescription(string mountingPositionCode)
        {
            var mountingPos = mountingPositions
                .FirstOrDefault(p => p.MountingPositionCode == mountingPositionCode);

            // The US description is used only when the country preference equals US_NAME; any
            // other value, including null, falls back to Description.
            if (preferredMountingPositionDesc == (byte)UsPreferredPositionNameOption.US_NAME)
            {
                return mountingPos?.USDescription;
            }

            return mountingPos?.Description;
        }

        private async Task GoBack()
        {
            await navigationService.Close(this);
        }
    }
}
