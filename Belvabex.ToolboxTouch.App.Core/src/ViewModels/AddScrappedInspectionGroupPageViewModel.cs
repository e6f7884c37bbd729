/*
 * Runs the page that creates or edits a scrapped-inspection group for a depot. MvvmCross calls
 * Prepare first to store the depot, fleet, new-record flag and any existing group, then calls
 * Initialize, which builds a fresh group with the next id when the record is new. Save marks
 * groups with a positive id as updated, persists through the service, then either closes and opens
 * the details page for a new record, or closes with the group as the page result for an edit.
 * Cancel closes with a null result.
 */
using System;
using System.Threading.Tasks;
using Belvabex.Common.App.Core.ViewModels;
using Belvabex.ToolboxTouch.App.Core.ViewModels.NavigationArgs;
using Belvabex.ToolboxTouch.Domain;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Model;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels
{
    public class AddScrappedInspectionGroupPageViewModel : BaseViewModel, IMvxViewModel<AddScrappedInspectionGroupArgs>, IMvxViewModel<AddScrappedInspectionGroupArgs, ScrappedInspectionGroup>, IMvxViewModelResult<ScrappedInspectionGroup>
    {
        /// <summary>
        /// Exposed to the view through ParticipantsMaxLength. Nothing in this class checks the
        /// participants text against it.
        /// </summary>
        const int PARTICIPANTS_MAX_LENGTH = 200;

        readonly IResourceLoader resourceLoader;
        readonly IMvxNavigationService navigationService;
        readonly IScrappedInspectionService scrappedInspectionService;

        ScrappedInspectionGroup scrappedInspectionGroup;

        int depotId;
        int fleetId;
        bool isNewRecord;

        public AddScrappedInspectionGroupPageViewModel(IResourceLoader resourceLoader, IMvxNavigationService navigationService, IScrappedInspectionService scrappedInspectionService)
        {
            this.resourceLoader = resourceLoader;
            this.navigationService = navigationService;
            this.scrappedInspectionService = scrappedInspectionService;

            CancelCommand = new MvxAsyncCommand(CancelAddScrappedInspectionGroup);
            SaveCommand = new MvxAsyncCommand(SaveScrappedInspectionGroup);
        }

        public IMvxCommand CancelCommand { get; private set; }
        public IMvxCommand SaveCommand { get; private set; }

        public string PageTitle => resourceLoader.GetString("OutOfServiceAudit");
        public string DateLabelText => resourceLoader.GetString("Date");
        public string ParticipantsLabelText => resourceLoader.GetString("Participants");
        public string CancelButtonText => resourceLoader.GetString("Cancel");
        public string SaveButtonText => resourceLoader.GetString("Save");

        public ScrappedInspectionGroup ScrappedInspectionGroup
        {
            get => scrappedInspectionGroup;
            set
            {
                SetProperty(ref scrappedInspectionGroup, value);
                // ScrappedInspectionGroupDate reads through the group, so replacing the group must
                // refresh the date binding as well.
                RaisePropertyChanged(() => ScrappedInspectionGroupDate);
            }
        }

        /// <summary>
        /// Re-evaluated on each read, so it tracks the current day as the latest selectable date.
        /// </summary>
        public DateTime MaximumScrappedInspectionGroupDate => DateTime.Today;

        public DateTime ScrappedInspectionGroupDate
        {
            // Dereferences the group with no null check, so this getter throws until Prepare
            // supplies a group or Initialize creates one.
            get => ScrappedInspectionGroup.Date;
            set
            {
                ScrappedInspectionGroup.Date = value;
                RaisePropertyChanged(() => ScrappedInspectionGroupDate);
            }
        }

        public int ParticipantsMaxLength => PARTICIPANTS_MAX_LENGTH;

        public void Prepare(AddScrappedInspectionGroupArgs parameter)
        {
            depotId = parameter.DepotId;
            fleetId = parameter.FleetId;

            isNewRecord = parameter.IsNewRecord;
            // Writes the field directly, so no change is raised here; for a new record, Initialize
            // replaces this value through the property.
            scrappedInspectionGroup = parameter.ScrappedInspectionGroup;
        }

        public async override Task Initialize()
        {
            await base.Initialize();

            if (isNewRecord)
            {
                // The service supplies the id before the group exists, so the group has its id
                // from the start.
                int scrappedInspectionGroupId = await scrappedInspectionService.GetNextNewScrappedInspectionGroupIdAsync();

                // Going through the property setter notifies both the group and the date bindings.
                ScrappedInspectionGroup = new ScrappedInspectionGroup
                {
                    Id = scrappedInspectionGroupId,
                    Date = DateTime.Today,
                    FleetDepotId = depotId
                };
            }
            
        }

        async Task CancelAddScrappedInspectionGroup()
        {
            // The null result tells a caller awaiting this page that nothing was saved.
            await navigationService.Close(this, null);
        }

        async Task SaveScrappedInspectionGroup()
        {
            // For now all IDs are being created from application.
            // When we introduce sync, technician will be able to do an update of the record.
            // For that reason, we are checking our IsUpdated field.
            if (ScrappedInspectionGroup?.Id > 0)
            {
                ScrappedInspectionGroup.IsUpdated = true;
            }

            await scrappedInspectionService.SaveScrappedInspectionGroupAsync(ScrappedInspectionGroup);
            await HandleNavigation();
        }

        async Task HandleNavigation()
        {
            // A new record does not return the group to its caller. The page closes without a
            // result, and the group is handed to the details page instead.
            if (isNewRecord)
            {
                await navigationService.Close(this);
                // Runs only after this page's close has completed.
                await NavigaetToScrappedInspectionDetailsPage();
            }
            else
            {
                await navigationService.Close(this, ScrappedInspectionGroup);
            }
        }

        async Task NavigaetToScrappedInspectionDetailsPage()
        {
            // IsNavigateFromAddScrappedInspectionGroupPage and IsNewInspection tell the details
            // page it was opened straight after a new group was created.
            ScrappedInspectionDetailsPageArgs args = new ScrappedInspectionDetailsPageArgs
            {
                IsNewInspection = true,
                FleetId = fleetId,
                DepotId = depotId,
                IsNavigateFromAddScrappedInspectionGroupPage = true,
                ScrappedInspectionGroup = ScrappedInspectionGroup
            };

            await navigationService.Navigate<ScrappedInspectionDetailsPageViewModel, ScrappedInspectionDetailsPageArgs>(args);
        }
    }
}
