/*
 * Lists the scrapped inspections of one inspection group for a depot and sends the user on to
 * detail, photo and group-editing pages. Prepare stores the depot id and group from the navigation
 * arguments. Initialize then loads the depot and the damage list, records the depot in
 * NavigationHelper and fills the observable collection, and ViewAppearing reloads that collection
 * once the first load has finished. Each inspection record is enriched with display fields
 * (formatted date, product names, removal cause, colour, photos) and wrapped in a
 * ScrappedInspectionViewModel that carries the page's navigation callbacks. Page-action messages
 * are handled through a single static subscription token shared by every instance of this class.
 */
using Belvabex.Common.App.Core.ViewModels;
using Belvabex.ToolboxTouch.App.Core.Helper;
using Belvabex.ToolboxTouch.App.Core.Messages;
using Belvabex.ToolboxTouch.App.Core.ViewModels.NavigationArgs;
using Belvabex.ToolboxTouch.App.Core.ViewModels.ScrappedInspections;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Model;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels
{
    public class ScrappedInspectionsPageViewModel : BaseViewModel,
        IMvxViewModel<ScrappedInspectionArgs>
    {
        private readonly IMvxMessenger messenger;
        private IMvxNavigationService navigationService;
        private readonly IResourceLoader resourceLoader;
        private readonly IAccountService accountService;
        private readonly IFleetService fleetService;
        private readonly IScrappedInspectionService scrappedInspectionService;
        private readonly IMasterService masterService;

        /// <summary>
        /// Depot id from Prepare; used to load the depot, and passed on as DepotId to the
        /// new-inspection and group pages.
        /// </summary>
        private int selectedDepot;
        private Depot depot;
        /// <summary>
        /// Group whose inspections are listed; it is replaced only when the group page returns a
        /// non-null result.
        /// </summary>
        private ScrappedInspectionGroup selectedScrappedInspectionGroup;
        /// <summary>
        /// Built once in the constructor from the current user's language code and used to format
        /// each inspection date.
        /// </summary>
        private CultureInfo currentUserCultureInfo;
        private List<Damage> damages;
        /// <summary>
        /// Stays false until Initialize completes, so ViewAppearing does not start a second load
        /// while the first is still running.
        /// </summary>
        private bool isRequiredDataLoaded;
        private bool isInspectionUnavailable;
        /// <summary>
        /// Static, so the token is shared by all instances; subscribing from any instance replaces
        /// the previous subscription.
        /// </summary>
        protected static MvxSubscriptionToken pageActionMessageToken;

        public ScrappedInspectionsPageViewModel(IMvxMessenger messenger,
            IResourceLoader resourceLoader,
            IMasterService masterService,
            IFleetService fleetService,
            IScrappedInspectionService scrappedInspectionService,
            IAccountService accountService,
            IMvxNavigationService navigationService)
        {
            this.navigationService = navigationService;
            this.resourceLoader = ResourceLoader = resourceLoader;
            this.accountService = accountService;
            this.scrappedInspectionService = scrappedInspectionService;
            this.fleetService = fleetService;
            this.masterService = masterService;
            this.messenger = messenger;
            this.isRequiredDataLoaded = false;
            // The CultureInfo constructor throws if LanguageCode is null or not a recognised
            // culture name, so construction fails in that case.
            this.currentUserCultureInfo = new CultureInfo(this.accountService.CurrentUser.LanguageCode);

            // Bound to the object overload, which casts to ScrappedInspectionViewModel and does
            // nothing for any other type.
            this.ActivityNavigationAction = new Action<object>(NavigaetToScrappedInspectionDetailsPage);

            this.GoBackCommand = new MvxAsyncCommand(DoGoBack);
            this.NewScrappedInspectionCommand = new MvxCommand(NavigateToAddNewScrappedInspectionDetailsPage);
            this.EditScrappedInspectionCommand = new MvxCommand<ScrappedInspectionViewModel>(NavigaetToScrappedInspectionDetailsPage);
            this.EditScrappedInspectionGroupCommand = new MvxAsyncCommand(NavigateToAddScrappedInspectionGroupPage);
            this.ShowScrappedInspectionPhotosCommand = new MvxCommand<ScrappedInspection>(NavigateToPhotoReport);
        }

        public IMvxCommand NewScrappedInspectionCommand { get; private set; }

        public IMvxCommand<ScrappedInspectionViewModel> EditScrappedInspectionCommand { get; private set; }

        public IMvxCommand EditScrappedInspectionGroupCommand { get; private set; }

        public IMvxCommand<ScrappedInspection> ShowScrappedInspectionPhotosCommand { get; private set; }

        public string PageTitle => this["OutOfServiceAudit"];

        public string EditButtonText => this["Edit"];

        public string BackButtonText => this["Back"];

        public string StartInspectionLableText => this["StartInspection"];

        public Action<object> ActivityNavigationAction { get; private set; }

        public bool HasScrappedInspections => ScrappedInspections.Count > 0;

        public string EmptyScrappedInspectionsText => this["NoScrappedInspectionsToDisplay"];

        public MvxObservableCollection<ScrappedInspectionViewModel> ScrappedInspections { get; set; } = new MvxObservableCollection<ScrappedInspectionViewModel>();

        public bool IsInspectionUnavailable
        {
            get => isInspectionUnavailable;
            set => SetProperty(ref isInspectionUnavailable, value);
        }

        /// <summary>
        /// MvvmCross calls Prepare before Initialize; the values are only stored here.
        /// </summary>
        public void Prepare(ScrappedInspectionArgs parameter)
        {
            this.selectedDepot = parameter.DepotId;
            this.selectedScrappedInspectionGroup = parameter.ScrappedInspectionGroup;
        }

        public override async Task Initialize()
        {
            await base.Initialize();
            // The damages must be loaded before PopulateScrappedInspections, because
            // FillRequiredInformation looks up removal causes in that list.
            this.depot = await this.fleetService.GetDepotAsync(this.selectedDepot);
            this.damages = await masterService.GetDamageByUserPreferenceAsync();
            this.depot.Name = this.depot.Name.ToUpper();
            // Stores the depot and a fixed view key in the static NavigationHelper.
            NavigationHelper.LastSelectedDepot = depot;
            NavigationHelper.LastSelectedView = "SCRAPPEDINSPECTIONDETAILS";

            await PopulateScrappedInspections();
            IsInspectionUnavailable = !ScrappedInspections.Any();
            isRequiredDataLoaded = true;
        }

        /// <summary>
        /// Reloads whenever the page reappears, for example after returning from a details page, so
        /// changes made there show up in the list.
        /// </summary>
        public override async void ViewAppearing()
        {
            base.ViewAppearing();
            if (isRequiredDataLoaded)
            {
                await PopulateScrappedInspections();
                IsInspectionUnavailable = !ScrappedInspections.Any();
            }
        }

        private async Task PopulateScrappedInspections()
        {
            // Fetches the group's inspections and enriches them concurrently; Task.WhenAll returns
            // results in input order. The outer Select is lazy, so the wrappers are only created
            // in the foreach below, after Clear.
            var scrappedInspectionViewModels = (await Task.WhenAll((await this.scrappedInspectionService.GetScrappedInspectionsByGroupAsync(this.selectedScrappedInspectionGroup)).Select(async scrappedInspection => await FillRequiredInformation(scrappedInspection)))).Select(scrappedInspection =>
            {
                return GetScrappedInspectionViewModel(scrappedInspection);
            });

            // The collection is cleared and refilled on every load rather than merged, so each
            // item raises its own change notification.
            this.ScrappedInspections.Clear();

            foreach (var scrappedInspectionViewModel in scrappedInspectionViewModels)
            {
                this.ScrappedInspections.Add(scrappedInspectionViewModel);
            }
        }

        private async Task<ScrappedInspection> FillRequiredInformation(ScrappedInspection scrappedInspection)
        {
            // The Id is kept as a string and is converted back to int further down to fetch the
            // photos.
            scrappedInspection.ScrappedInspectionId = scrappedInspection.Id.ToString();

            if (scrappedInspection.InspectionDateTime != null)
            {
                // "d" is the culture's short date pattern, so the date text follows the user's
                // language setting.
                scrappedInspection.DateString = scrappedInspection.InspectionDateTime?.ToString("d", this.currentUserCultureInfo);
            }

            if (scrappedInspection.FleetRetreadId.HasValue)
            {
                var fleetRetread = await this.fleetService.GetFleetRetreadByIdAsync(scrappedInspection.FleetRetreadId.Value);
                scrappedInspection.FleetRetreadName = fleetRetread.ProductName;
            }
            // Fetched for every inspection; the same value later becomes the first argument of the
            // photo report page.
            scrappedInspection.Casing = await this.fleetService.GetFleetNewTireProductNameAsync(scrappedInspection.FleetNewTireId);

            if (scrappedInspection.DamageId != null)
            {
                // RemovalCause is null when no damage in the user's list has a matching Id.
                scrappedInspection.RemovalCause = damages.FirstOrDefault(p => p.Id == scrappedInspection.DamageId)?.DisplayName;
            }
            // Red when IsRetreadable is null or false; green only when it is true.
            scrappedInspection.IsRetreadableColor = scrappedInspection.IsRetreadable == null || !scrappedInspection.IsRetreadable.Value ? "#FF0000" : "#00FF00";

            if (!string.IsNullOrEmpty(scrappedInspection.ScrappedInspectionId))
            {
                scrappedInspection.ScrappedInspectionPhotos = await this.scrappedInspectionService.GetScrappedInspectionPhotosAsync(Convert.ToInt32(scrappedInspection.ScrappedInspectionId));
            }

            // IsPhotoAvailable is true only when the photo list has at least one item.
            scrappedInspection.IsPhotoAvailable = scrappedInspection.ScrappedInspectionPhotos.Any();

            return scrappedInspection;
        }

        /// <summary>
        /// The wrapper receives the ScrappedInspection overload for detail navigation and the photo
        /// navigation as callbacks.
        /// </summary>
        private ScrappedInspectionViewModel GetScrappedInspectionViewModel(ScrappedInspection scrappedInspection)
            => new ScrappedInspectionViewModel(NavigaetToScrappedInspectionDetailsPage, NavigateToPhotoReport) { ScrappedInspection = scrappedInspection };

        private async Task NavigateToAddScrappedInspectionGroupPage()
        {
            // The group page returns a ScrappedInspectionGroup; a null result leaves the current
            // group unchanged.
            var scrappedInspectionGroup = await navigationService.Navigate<AddScrappedInspectionGroupPageViewModel, AddScrappedInspectionGroupArgs, ScrappedInspectionGroup>(new AddScrappedInspectionGroupArgs(depotId: selectedDepot, scrappedInspectionGroup: selectedScrappedInspectionGroup));
            if (scrappedInspectionGroup != null)
            {
                selectedScrappedInspectionGroup = scrappedInspectionGroup;
            }
        }

        private async Task DoGoBack()
        {
            await navigationService.Close(this);
        }

        /// <summary>
        /// Passes the casing name and the photos already loaded by FillRequiredInformation, so the
        /// report page receives them directly.
        /// </summary>
        private void NavigateToPhotoReport(ScrappedInspection scrappedInspection)
            => navigationService.Navigate<ScrappedInspectionPhotoReportPageViewModel, ScrappedInspectionPhotoReportPageArgs>(new ScrappedInspectionPhotoReportPageArgs(scrappedInspection.Casing, scrappedInspection.ScrappedInspectionPhotos));

        /// <summary>
        /// Reads depot.FleetId, so the depot must already be loaded by Initialize when this is
        /// called.
        /// </summary>
        private void NavigateToAddNewScrappedInspectionDetailsPage()
            => navigationService.Navigate<ScrappedInspectionDetailsPageViewModel, ScrappedInspectionDetailsPageArgs>(new ScrappedInspectionDetailsPageArgs
            {
                IsNewInspection = true,
                FleetId = depot.FleetId,
                DepotId = selectedDepot,
                ScrappedInspectionGroup = selectedScrappedInspectionGroup
            });

        /// <summary>
        /// The overload chain goes from object to view model to inspection, and each step returns
        /// silently on null.
        /// </summary>
        private void NavigaetToScrappedInspectionDetailsPage(object parameter) => NavigaetToScrappedInspectionDetailsPage(parameter as ScrappedInspectionViewModel);

        private void NavigaetToScrappedInspectionDetailsPage(ScrappedInspectionViewModel scrappedInspectionViewModel)
        {
            if (scrappedInspectionViewModel == null) { return; }
            NavigaetToScrappedInspectionDetailsPage(scrappedInspectionViewModel.ScrappedInspection);
        }

        private void NavigaetToScrappedInspectionDetailsPage(ScrappedInspection scrappedInspection)
        {
            if (scrappedInspection == null) { return; }
            // For an existing inspection, the fleet and depot ids come from the inspection itself
            // rather than from the page's selectedDepot.
            navigationService.Navigate<ScrappedInspectionDetailsPageViewModel, ScrappedInspectionDetailsPageArgs>(new ScrappedInspectionDetailsPageArgs
            {
                IsNewInspection = false,
                FleetId = scrappedInspection.FleetId,
                DepotId = scrappedInspection.FleetDepotId,
                ScrappedInspectionId = scrappedInspection.Id,
                ScrappedInspectionGroup = selectedScrappedInspectionGroup
            });
        }

        private void OnSelectedMessage(PageActionMessage pageDetail)
        {
            // Only the "ADDOUTSERVICEINSPECTION" header triggers an action; any other header is
            // ignored.
            if (pageDetail.Header == "ADDOUTSERVICEINSPECTION")
            {
                NavigateToAddNewScrappedInspectionDetailsPage();
            }
        }

        private void UnsubscribePageActionMessage()
        {
            if (pageActionMessageToken != null)
            {
                messenger.Unsubscribe<PageActionMessage>(pageActionMessageToken);
                pageActionMessageToken = null;
            }
        }

        private void SubscribePageActionMessage()
        {
            // After this call the token is null, so a fresh subscription is always made and at
            // most one remains active across all instances.
            UnsubscribePageActionMessage();
            if (pageActionMessageToken == null)
            {
                pageActionMessageToken = messenger.Subscribe<PageActionMessage>(OnSelectedMessage);
            }
        }
    }
}
