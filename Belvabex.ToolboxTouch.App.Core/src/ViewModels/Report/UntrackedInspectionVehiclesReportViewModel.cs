/*
 * Drives a screen that emails a tire maintenance report for the untracked inspections of one
 * depot. Prepare stores the fleet, depot and tire counts, and Initialize then loads the fleet
 * contacts, the depot name, one inspection per date, and the fleet name, and adds required rules
 * on the recipient string and the date. Recipients and the date are picked on a shared search page
 * and return through messenger messages. Contacts added or edited there return through
 * ValueAddorUpdatedMessage, which reloads the list and keeps earlier selections. Sending
 * validates, checks the network, fills a resource template, and then goes through the sync page if
 * a sync-up is pending, or sends the report directly.
 */
using Belvabex.Common.App.Core.Dialogs;
using Belvabex.Common.App.Core.Messages;
using Belvabex.ToolboxTouch.App.Core.Messages;
using Belvabex.ToolboxTouch.App.Core.ViewModels.NavigationArgs;
using Belvabex.ToolboxTouch.App.Core.ViewModels.NavigationArgs.UntrackedInspection;
using Belvabex.ToolboxTouch.Domain;
using Belvabex.ToolboxTouch.Domain.Helpers;
using Belvabex.ToolboxTouch.Domain.Interfaces.Platform;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Model;
using Belvabex.Common.App.Core.Utilities;
using Belvabex.Common.App.Core.ViewModels.Selection;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels.Report
{
    /// <summary>
    /// Selection state lives on the FleetContact objects themselves (IsSelected, IsUpdated), so the
    /// To string is always rebuilt from whichever collection FleetContactWithEmails currently
    /// holds.
    /// </summary>
    public class UntrackedInspectionVehiclesReportViewModel : BaseVehiclesViewModel, IMvxViewModel<UntrackedInspectionVehiclesReportArgs>
    {
        /// <summary>
        /// Search page types and helper keys are upper-cased before they are compared with these
        /// values: TO marks the recipient picker and DATE the inspection date picker.
        /// </summary>
        private const string TO_SEARCH_ACTION = "TO";
        private const string DATE_SEARCH_ACTION = "DATE";
        /// <summary>
        /// Joins the emails of the selected contacts into the single To string, so two selected
        /// contacts give "first, second".
        /// </summary>
        private const string SELECTEDEMAIL_SEPARATOR_SYMBOL = ", ";
        /// <summary>
        /// Key on the first helper of a TO message that asks for that contact to be edited rather
        /// than for recipients to be picked.
        /// </summary>
        private const string EDIT_CONTACT_ACTION = "EDITCONTACT";
        private readonly IUntrackedInspectionService untrackedInspectionService;
        private readonly IPlatformService platformService;
        private readonly IMvxMessenger messenger;
        private readonly IAccountService accountService;
        /// <summary>
        /// These are static, so every instance of this view model shares them. The subscribe
        /// methods test them for null, which works because the unsubscribe methods reset each one
        /// to null.
        /// </summary>
        protected static MvxSubscriptionToken searchSelectedToken, valueAddUpdateToken, searchToken;
        private List<FleetContact> contacts;
        /// <summary>
        /// Comma-joined emails of the selected contacts; it is validated as required and sent as
        /// the To field.
        /// </summary>
        private string selectedFleetContactWithEmail;
        private bool isIncludePhoto;
        private string comments;

        private IReadOnlyCollection<FleetContact> fleetContactWithEmails;
        private string selectedDate;
        private string selectedDepot;
        private List<UntrackedInspection> untrackedInspections;
        private UntrackedInspection selectedUntrackedInspection;
        private bool isWarningCritical;

        private string selectedFleetName;
        /// <summary>
        /// Both counts come only from the navigation arguments and are used only as placeholders in
        /// the email body.
        /// </summary>
        private int selectedCriticalTireCount;
        private int selectedWarningTireCount;

        /// <summary>
        /// The add/update subscription is made here, in the constructor, while the search
        /// subscriptions wait for ViewAppeared.
        /// </summary>
        public UntrackedInspectionVehiclesReportViewModel(IMvxNavigationService navigationService, IResourceLoader resourceLoader, IVehicleService vehicleService,
                IUntrackedInspectionService untrackedInspectionService, IFleetService fleetService, IDialogManager dialogManager,
                IAnalyticsService analyticsService, ISelectableObjectFactory selectableObjectFactory, IPlatformService platformService,
                IMvxMessenger messenger, IAccountService accountService, IRoleFeaturePermissionService roleFeaturePermissionService) :
                base(navigationService, resourceLoader, vehicleService, fleetService, dialogManager, analyticsService, selectableObjectFactory, roleFeaturePermissionService)
        {
            this.untrackedInspectionService = untrackedInspectionService;
            this.messenger = messenger;
            this.accountService = accountService;
            this.platformService = platformService;
            GoBackCommand = new MvxCommand(DoGoBack);
            SearchCommand = new MvxAsyncCommand<string>(GoSearchCommand);
            SendEmailCommand = new MvxAsyncCommand(DoSendEmail);
            NewFleetContactCommand = new MvxAsyncCommand(DoNewFleetContactAsync);
            SubscribeAddUpdateMessage();
        }

        public List<FleetContact> Contacts
        {
            get { return contacts; }
            set { SetProperty(ref contacts, value); }
        }

        public string SelectedFleetContactWithEmail
        {
            get { return selectedFleetContactWithEmail; }
            set { SetProperty(ref selectedFleetContactWithEmail, value); }
        }

        public bool IsIncludePhoto
        {
            get { return isIncludePhoto; }
            set { SetProperty(ref isIncludePhoto, value); }
        }

        public string Comments
        {
            get { return comments; }
            set { SetProperty(ref comments, value); }
        }

        public IReadOnlyCollection<FleetContact> FleetContactWithEmails
        {
            get { return fleetContactWithEmails; }
            set { SetProperty(ref fleetContactWithEmails, value); }
        }

        public string SelectedDate
        {
            get { return selectedDate; }
            set { SetProperty(ref selectedDate, value); }
        }

        public string SelectedDepot
        {
            get { return selectedDepot; }
            set { SetProperty(ref selectedDepot, value); }
        }
        public List<UntrackedInspection> UntrackedInspections
        {
            get { return untrackedInspections; }
            set { SetProperty(ref untrackedInspections, value); }
        }

        public UntrackedInspection SelectedUntrackedInspection
        {
            get { return selectedUntrackedInspection; }
            // Picking an inspection sets SelectedDate to its short date string. A null value, or
            // one without a date, leaves SelectedDate as it was.
            set
            {
                SetProperty(ref selectedUntrackedInspection, value);
                if (value != null && value != null)
                {
                    if (value.InspectionDateTime.HasValue)
                    {
                        // The "d" format follows the current culture. OnSelectedMessage matches
                        // the same string and DoSendEmail parses it back with Convert.ToDateTime,
                        // so all three depend on the same culture.
                        SelectedDate = value.InspectionDateTime.Value.ToString("d");
                    }
                }
            }
        }

        public bool IsWarningCritical
        {
            get { return isWarningCritical; }
            set { SetProperty(ref isWarningCritical, value); }
        }

        public IMvxCommand GoBackCommand { get; set; }
        public IMvxAsyncCommand<string> SearchCommand { get; set; }
        public IMvxAsyncCommand SendEmailCommand { get; set; }
        public IMvxAsyncCommand NewFleetContactCommand { get; set; }
        public IMvxCommand EditContactCommand { get; set; }

        public string PageTitle => base.ResourceLoader.GetString("SendReport");
        public string ToPlaceholder => base.ResourceLoader.GetString("To");
        public string CommentPlaceholder => base.ResourceLoader.GetString("Comment");
        public string LocationPlaceholder => base.ResourceLoader.GetString("Location");
        public string DatePlaceholder => base.ResourceLoader.GetString("Date");
        public string IsWarningCriticalText => base.ResourceLoader.GetString("ShowWarningCritical");
        public string IsIncludePhotoText => base.ResourceLoader.GetString("IsIncludePhotoToggleSwitch");

        public string BackArrowIcon => "\uf060";
        public string SendEmailIcon => "\uF324";

        /// <summary>
        /// MvvmCross calls this with the navigation arguments before Initialize, and every load in
        /// Initialize uses the ids stored here.
        /// </summary>
        public void Prepare(UntrackedInspectionVehiclesReportArgs parameter)
        {
            selectedFleetId = parameter.FleetId;
            selectedDepotId = parameter.DepotId;
            selectedCriticalTireCount = parameter.CriticalTireCount;
            selectedWarningTireCount = parameter.WarningTireCount;
        }

        /// <summary>
        /// Any exception is logged and swallowed, so a failure part way through skips the steps
        /// after it, including the validation rules.
        /// </summary>
        public override async Task Initialize()
        {
            try
            {
                await base.Initialize();
                Contacts = await fleetService.GetFleetContactsAsync(selectedFleetId);
                FleetContactWithEmails = Contacts;
                var fleetDepot = await fleetService.GetDepotAsync(selectedDepotId);
                SelectedDepot = fleetDepot?.DisplayName;

                // This runs without being awaited, so the inspection list and SelectedDate can be
                // filled after the lines below have run.
                UpdateUntrackedInspectionsForSelectedDepot();

                IsWarningCritical = false;
                IsIncludePhoto = false;

                var fleet = await fleetService.GetFleetByIdAsync(selectedFleetId);
                selectedFleetName = fleet?.Name;

                ConfigureValidationRules();
            }
            catch (Exception ex)
            {
                analyticsService.TrackError(ex);
            }
        }

        public override void ViewAppeared()
        {
            // Search result messages are subscribed to only on Android, and only when no
            // subscription exists yet.
            if (ApplicationHelper.SelectedPlatform == ApplicationHelper.ApplicationPlatform.Android)
            {
                if (searchSelectedToken == null)
                {
                    SubscribeSearchOptionSelectedMessage();
                }
            }

            base.ViewAppeared();
        }

        /// <summary>
        /// Unsubscribing first clears both tokens, so the null checks that follow always pass and
        /// the subscriptions are made fresh.
        /// </summary>
        private void SubscribeSearchOptionSelectedMessage()
        {
            UnsubscribeSearchOptionSelectedMessage();

            if (searchSelectedToken == null)
            {
                searchSelectedToken = messenger.Subscribe<SearchOptionSelectedMessage>(OnSelectedMessage);
            }

            if (searchToken == null)
            {
                searchToken = messenger.Subscribe<SearchMessage>(SearchSelectedAsync);
            }
        }

        /// <summary>
        /// Unsubscribing first means a newly built instance always replaces the shared token with
        /// its own handler.
        /// </summary>
        private void SubscribeAddUpdateMessage()
        {
            UnsubscribeAddUpdateMessage();

            if (valueAddUpdateToken == null)
            {
                valueAddUpdateToken = messenger.Subscribe<ValueAddorUpdatedMessage>(OnValAddUpdateMessage);
            }
        }

        private void UnsubscribeSearchOptionSelectedMessage()
        {
            if (searchSelectedToken != null)
            {
                messenger.Unsubscribe<SearchOptionSelectedMessage>(searchSelectedToken);
                searchSelectedToken = null;
            }

            if (searchToken != null)
            {
                messenger.Unsubscribe<SearchMessage>(searchToken);
                searchToken = null;
            }
        }

        private void UnsubscribeAddUpdateMessage()
        {
            if (valueAddUpdateToken != null)
            {
                messenger.Unsubscribe<ValueAddorUpdatedMessage>(valueAddUpdateToken);
                valueAddUpdateToken = null;
            }
        }

        /// <summary>
        /// A helper with a key is treated as a date choice. With no key, a TO page type means
        /// either an edit request or the full recipient selection. Any other message is ignored.
        /// </summary>
        private void OnSelectedMessage(SearchOptionSelectedMessage selectedMessage)
        {
            if (selectedMessage.Helper != null && selectedMessage.Helper.Key != null)
            {
                if (selectedMessage.Helper.Key?.ToUpper() == DATE_SEARCH_ACTION)
                {
                    // Matches on the formatted date string. If nothing matches, the selection
                    // becomes null and SelectedDate keeps its old value.
                    SelectedUntrackedInspection = UntrackedInspections.FirstOrDefault(a =>
                    a.InspectionDateTime.HasValue && a.InspectionDateTime.Value.ToString("d") == selectedMessage.Helper?.Value
                     );
                }
            }
            else if (selectedMessage.pageType?.ToUpper() == TO_SEARCH_ACTION)
            {
                // Only the first helper is checked for the edit key. Its Id names the contact to
                // edit.
                if (selectedMessage.HelpersList.FirstOrDefault()?.Key == EDIT_CONTACT_ACTION)
                {
                    EditContact(selectedMessage.HelpersList.FirstOrDefault()?.Id);
                }
                else
                {
                    // Only helpers flagged IsSelected are passed on. UpdateSelectedEmails clears
                    // every contact first, so contacts the user deselected drop out.
                    var selectedHelpers = selectedMessage.HelpersList.Where(a => a.IsSelected);
                    UpdateSelectedEmails(selectedHelpers.ToList());
                }
            }
        }

        /// <summary>
        /// A TO search message comes from the add action on the recipient picker and opens the new
        /// contact page.
        /// </summary>
        private async void SearchSelectedAsync(SearchMessage obj)
        {
            if (obj.SearchPageType.ToUpper() == TO_SEARCH_ACTION)
            {
                await DoNewFleetContactAsync();
            }
        }

        /// <summary>
        /// Recipient helpers carry the contact name as Value, the email as AdditionalKey and the
        /// current IsSelected flag, so the picker opens with the existing selection. Date helpers
        /// carry the short date. Any other source gives an empty list.
        /// </summary>
        public List<SearchViewHelper> SourceList(string source)
        {
            var searchViewHelperList = new List<SearchViewHelper>();
            switch (source.ToUpper())
            {
                case TO_SEARCH_ACTION:
                    if (FleetContactWithEmails != null)
                    {
                        foreach (var email in FleetContactWithEmails)
                        {
                            searchViewHelperList.Add(new SearchViewHelper { Id = email.Id, Value = email.ContactFullName, Key = TO_SEARCH_ACTION, AdditionalKey = email.Email, IsSelected = email.IsSelected });
                        }
                    }
                    break;
                case DATE_SEARCH_ACTION:
                    if (UntrackedInspections != null)
                    {
                        foreach (var email in UntrackedInspections)
                        {
                            // UntrackedInspections is filtered to entries that have a date when it
                            // is loaded, so Value is present here.
                            searchViewHelperList.Add(new SearchViewHelper { Id = email.Id, Value = email.InspectionDateTime.Value.ToString("d"), Key = DATE_SEARCH_ACTION });
                        }
                    }
                    break;
            }
            return searchViewHelperList;
        }

        /// <summary>
        /// Reacts only when BasePage is TireMaintainanceIssueEmail, the From name this page sets
        /// when it opens contact details. For example: old ids 1 and 2 with 2 selected, reloaded
        /// ids 1, 2 and 3; contact 3 counts as new, contacts 2 and 3 become selected if they have
        /// emails, and To becomes their two emails.
        /// </summary>
        private async void OnValAddUpdateMessage(ValueAddorUpdatedMessage valAddUpdateMessage)
        {
            if (valAddUpdateMessage.BasePage == NavigationPageName.TireMaintainanceIssueEmail)
            {
                Contacts = await fleetService.GetFleetContactsAsync(selectedFleetId);
                // The new contact is the first reloaded contact whose id was not in the previous
                // list.
                int? newlyCreatedUpdatedContactId = Contacts.Where(x => !FleetContactWithEmails.Select(y => y.Id).Contains(x.Id)).FirstOrDefault()?.Id;
                if (!newlyCreatedUpdatedContactId.HasValue)
                {
                    // If no id is new, it falls back to the contact that EditContact flagged with
                    // IsUpdated before leaving for the edit page.
                    newlyCreatedUpdatedContactId = FleetContactWithEmails.FirstOrDefault(x => x.IsUpdated)?.Id;
                }
                var previousSelectedContactsId = FleetContactWithEmails.Where(fc => fc.IsSelected).Select(c => c.Id).ToList();
                // Selections are applied by id to the reloaded list, and a contact without an
                // email is never selected.
                Contacts.Where(x => (previousSelectedContactsId.Contains(x.Id) || x.Id == newlyCreatedUpdatedContactId)
                                       && !string.IsNullOrEmpty(x.Email)).ToList().ForEach(y => y.IsSelected = true);

                // The reloaded list is assigned before the join so the To string is built from it.
                FleetContactWithEmails = Contacts;
                SelectedFleetContactWithEmail = GetSelectedFleetContactWithEmails(FleetContactWithEmails);
                FleetContactWithEmails = Contacts;
            }
        }

        private void ResetEmail()
        {
            // IsSelected is cleared on every contact, which gives UpdateSelectedEmails a clean
            // start.
            FleetContactWithEmails?.ToList().ForEach(x => x.IsSelected = false);
        }

        /// <summary>
        /// A helper with a null Id maps to 0 and matches only a contact whose Id is 0.
        /// </summary>
        public void UpdateSelectedEmails(List<SearchViewHelper> TempEmails)
        {
            ResetEmail();
            if (TempEmails != null && TempEmails.Any())
            {
                foreach (var helper in TempEmails)
                {
                    SetSelectedEmails(helper.Id.GetValueOrDefault());
                }
            }

            // Clearing the property first means the final assignment raises a change even when the
            // joined string is the same as before.
            if (SelectedFleetContactWithEmail != null)
            {
                SelectedFleetContactWithEmail = null;
            }

            SelectedFleetContactWithEmail = GetSelectedFleetContactWithEmails(FleetContactWithEmails);
        }

        /// <summary>
        /// Selects the first contact with this id that has a non-empty email, so contacts without
        /// an email never reach the To string.
        /// </summary>
        private void SetSelectedEmails(int itemNo)
        {
            foreach (var fleetContact in FleetContactWithEmails)
            {
                if (fleetContact.Id == itemNo && !string.IsNullOrEmpty(fleetContact.Email))
                {
                    fleetContact.IsSelected = true;
                    break;
                }
            }
        }

        /// <summary>
        /// An error is logged and rethrown, and the catch in Initialize then handles it.
        /// </summary>
        private void ConfigureValidationRules()
        {
            try
            {
                var requiredFieldValidationMessage = base.ResourceLoader.GetString("Message_FS_Required");
                Validator.AddRequiredRule(() => SelectedFleetContactWithEmail, requiredFieldValidationMessage);
                Validator.AddRequiredRule(() => SelectedDate, requiredFieldValidationMessage);
            }
            catch (Exception ex)
            {
                this.analyticsService.TrackError(ex);
                throw ex;
            }
        }

        private async Task GoSearchCommand(string param)
        {
            // Only the recipient picker allows multiple selections; the date picker is
            // single-select.
            bool isMultiSelect = (param.ToUpper() == TO_SEARCH_ACTION) ? true : false;
            List<SearchViewHelper> searchViewHelperList = SourceList(param);
            if (searchViewHelperList != null)
            {
                // Off Android, the search page gets only the list, without the multi-select flag or
                // page type.
                if (ApplicationHelper.SelectedPlatform != ApplicationHelper.ApplicationPlatform.Android)
                {
                    SearchArgs searchArgs = new SearchArgs()
                    {
                        SearchViewHelperList = searchViewHelperList
                    };
                    await navigationService.Navigate<SearchWithAddViewModel, SearchArgs>(searchArgs);
                }
                else
                {
                    SearchArgs searchArgs = new SearchArgs()
                    {
                        EnableMultiSelect = isMultiSelect,
                        SearchViewHelperList = searchViewHelperList,
                        PageType = param
                    };
                    await navigationService.Navigate<SearchWithAddViewModel, SearchArgs>(searchArgs);
                }
            }
        }

        private bool CanSendEmail()
        {
            return !string.IsNullOrEmpty(SelectedFleetContactWithEmail)
                && !string.IsNullOrEmpty(SelectedDate);
        }

        /// <summary>
        /// ValidateAllProperties runs the required rules, and sending goes ahead only if both
        /// fields are filled and HasErrors is false. Any exception hides the busy indicator and is
        /// logged.
        /// </summary>
        private async Task DoSendEmail()
        {
            try
            {
                ValidateAllProperties();
                if (CanSendEmail() && !HasErrors)
                {
                    var isNetworkAvailable = await platformService.IsConnectedToNetwork();
                    if (!isNetworkAvailable)
                    {
                        await ShowInternetRequiredError();
                        return; ;
                    }

                    var From = base.ResourceLoader.GetString("FromEmailId");
                    var Subject = base.ResourceLoader.GetString("TireMaintainanceIssueEmailSubject");
                    var AllResourceString = base.ResourceLoader.GetString("All");

                    var FullName = string.Empty;
                    var UserName = accountService.CurrentUser.FirstName;

                    // More than one selected contact gives the "All" resource as the greeting
                    // name. Otherwise the first selected contact's name is used.
                    if (!FleetContactWithEmails.IsNull() && FleetContactWithEmails.Count(e => e.IsSelected) > 1)
                    {
                        FullName = base.ResourceLoader.GetString("All");
                    }
                    else
                    {
                        var selectedContacts = FleetContactWithEmails.FirstOrDefault(e => e.IsSelected);
                        // With no last name, the first name is used as it is, without
                        // title-casing. With no contact selected, FullName is null.
                        FullName = selectedContacts?.FirstName;
                        if (!String.IsNullOrWhiteSpace(selectedContacts?.LastName))
                        {
                            FullName = ToTitleCase(FullName) + " " + ToTitleCase(selectedContacts.LastName);
                        }
                    }

                    // The sender's last name is added only when it is present, so a first name
                    // alone stays as stored.
                    if (!String.IsNullOrEmpty(accountService.CurrentUser.LastName))
                    {
                        UserName = ToTitleCase(UserName) + " " + ToTitleCase(accountService.CurrentUser.LastName);
                    }

                    // Template positions: 0 greeting name, 1 report date, 2 critical count, 3
                    // warning count, 4 comments, 7 user email, 8 user name. Positions 5 and 6 are
                    // filled with the text "{0}" and "{1}", so the finished body still contains
                    // those two placeholders.
                    var Body = " " + base.ResourceLoader.GetString("TireMaintainanceIssueEmailContent");
                    Body = string.Format(Body,
                                 FullName,
                                 UtcDateForIncrementalSync.ToReportDateString(Convert.ToDateTime(SelectedDate)),
                                 selectedCriticalTireCount.ToString(),
                                 selectedWarningTireCount.ToString(),
                                 Comments,
                                 "{0}",
                                 "{1}",
                                 accountService.CurrentUser.Email,
                                 UserName);
                    // Replaces the two-character sequence backslash-n from the resource text, not
                    // real newlines, with an HTML line break.
                    Body = Body.Replace("\\n", "</br>");

                    // The report date is formatted the same way as in the body, and the depot id
                    // is sent as a string.
                    var param = new TireMaintenanceEmail_Param
                    {
                        LanguageCode = accountService.CurrentUser.LanguageCode,
                        FleetId = selectedFleetId,
                        From = From,
                        To = SelectedFleetContactWithEmail,
                        Subject = Subject,
                        FullName = FullName,
                        UserName = UserName,
                        UserEmail = accountService.CurrentUser.Email,
                        Body = Body,
                        IsPhotoIncluded = IsIncludePhoto,
                        ResourceString = AllResourceString,
                        SelectedInspectionDate = UtcDateForIncrementalSync.ToReportDateString(Convert.ToDateTime(SelectedDate)),
                        SelectedFleetName = selectedFleetName,
                        SelectedDepotListId = selectedDepotId.ToString(),
                        IsWarningCritical = IsWarningCritical
                    };
                    bool isSyncSuccessful = true;
                    // The cast throws InvalidCastException if the service lacks
                    // ISyncRequiredService, and the catch below logs it.
                    if (await ((ISyncRequiredService)untrackedInspectionService).IsSyncUpRequiredAsync())
                    {
                        // The sync page receives the email parameters and returns whether the sync
                        // succeeded. Search subscriptions are dropped either way, and only success
                        // closes this page.
                        isSyncSuccessful = await navigationService.Navigate<SyncPageViewModel, TireMaintenanceEmail_Param, bool>(param);
                        await Task.Delay(1000);
                        UnsubscribeSearchOptionSelectedMessage();
                        if (!isSyncSuccessful)
                        {
                            await dialogManager.ShowMessageAsync(base.ResourceLoader.GetString("ImmediateActionSyncIncomplete"),
                                base.ResourceLoader.GetString("SyncIncomplete"));
                        }
                        else
                        {
                            DoGoBack();
                        }
                    }
                    else
                    {
                        // The busy indicator is hidden after the send and also in the catch, so a
                        // failure does not leave it on screen.
                        dialogManager.ShowBusyIndicator(base.ResourceLoader.GetString("GeneratingReport"), base.ResourceLoader.GetString("PleaseWait"), true);
                        var isReportSendSuccessful = await fleetService.SendTireMaintainanceIssueEmailAsync(param);
                        await Task.Delay(1000);
                        dialogManager.HideBusyIndicator();

                        if (isReportSendSuccessful)
                        {
                            DoGoBack();
                        }
                        else
                        {
                            await dialogManager.ShowMessageAsync(base.ResourceLoader.GetString("ErrorSendingReport"),
                                base.ResourceLoader.GetString("ReportSendFailed"));
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                dialogManager.HideBusyIndicator();
                analyticsService.TrackError(ex);
            }
        }

        /// <summary>
        /// The first character is upper-cased and the rest lower-cased, so "sMITH" becomes "Smith".
        /// Strings of length 0 or 1 are returned unchanged, so "x" stays "x". A null input throws.
        /// </summary>
        private string ToTitleCase(string inputTxt)
        {
            if (inputTxt.Length > 1)
            {
                return inputTxt.Substring(0, 1).ToUpper() + inputTxt.Substring(1).ToLower();
            }
            else
            {
                return inputTxt;
            }
        }

        /// <summary>
        /// Takes the emails of contacts flagged IsSelected, in collection order, and joins them
        /// with the separator.
        /// </summary>
        private string GetSelectedFleetContactWithEmails(IReadOnlyCollection<FleetContact> contacts)
        {
            return string.Join(SELECTEDEMAIL_SEPARATOR_SYMBOL, contacts.Where(x => x.IsSelected).Select(x => x.Email));
        }

        /// <summary>
        /// The From page name is what OnValAddUpdateMessage checks when the contact page reports
        /// back. The search subscriptions are then dropped; ViewAppeared subscribes again on
        /// Android because the tokens are null.
        /// </summary>
        private async Task DoNewFleetContactAsync()
        {
            PageNavigationParameter navigationParameter = new PageNavigationParameter
            {
                From = NavigationPageName.TireMaintainanceIssueEmail,
                To = NavigationPageName.FleetContactDetails
            };

            navigationParameter.Parameters.Add("FleetId", selectedFleetId.ToString());
            var navigationArgs = new FleetContactDetailsArgs { PageNavigationParameter = navigationParameter };

            await navigationService.Navigate<FleetContactDetailsPageViewModel, FleetContactDetailsArgs>(navigationArgs);
            UnsubscribeSearchOptionSelectedMessage();
        }

        /// <summary>
        /// Keeps one inspection per calendar day, sorted ascending by date, and selects the last,
        /// which is the latest date and sets SelectedDate. For example, inspections on the 3rd at
        /// 09:00, the 3rd at 14:00 and the 1st give entries for the 1st and 3rd, with the 3rd
        /// selected.
        /// </summary>
        private async void UpdateUntrackedInspectionsForSelectedDepot()
        {
            var inspectionInspections = await untrackedInspectionService.GetDepotInspectionAsync(selectedDepotId);
            // A null or empty result leaves UntrackedInspections unchanged, so on the first load
            // nothing is selected.
            if (inspectionInspections != null && inspectionInspections.Count > 0)
            {
                this.UntrackedInspections = inspectionInspections.Where(x => x.InspectionDateTime.HasValue).DistinctBy(x => x.InspectionDateTime.Value.Date).OrderBy(x => x.InspectionDateTime).ToList();
            }
            if (this.UntrackedInspections != null)
            {
                SelectedUntrackedInspection = this.UntrackedInspections.LastOrDefault();
            }
        }

        /// <summary>
        /// Flags the contact with IsUpdated so that OnValAddUpdateMessage can reselect it after the
        /// reload. Navigation is not awaited, and the search subscriptions are dropped even when
        /// the id is null.
        /// </summary>
        public void EditContact(int? parameter)
        {
            if (parameter != null)
            {
                foreach (var fleetContact in FleetContactWithEmails)
                {
                    if (fleetContact.Id == parameter)
                    {
                        fleetContact.IsUpdated = true;
                        break;
                    }
                }

                PageNavigationParameter navigationParameter = new PageNavigationParameter
                {
                    From = NavigationPageName.TireMaintainanceIssueEmail,
                    To = NavigationPageName.FleetContactDetails
                };

                navigationParameter.Parameters.Add("FleetContactId", parameter.ToString());
                var fleetContactDetailsArgs = new FleetContactDetailsArgs { PageNavigationParameter = navigationParameter };

                navigationService.Navigate<FleetContactDetailsPageViewModel, FleetContactDetailsArgs>(fleetContactDetailsArgs);
            }
            UnsubscribeSearchOptionSelectedMessage();
        }

        /// <summary>
        /// Both subscriptions are released before closing, so the shared static tokens are null for
        /// the next instance.
        /// </summary>
        private async void DoGoBack()
        {
            UnsubscribeSearchOptionSelectedMessage();
            UnsubscribeAddUpdateMessage();
            await navigationService.Close(this);
        }

        /// <summary>
        /// The dialog text comes from the "InternetConnetionRequired" resource key, and the method
        /// waits until the dialog is dismissed.
        /// </summary>
        private async Task ShowInternetRequiredError()
        {
            var okDialog = new OkDialog(dialogManager, base.ResourceLoader, "InternetConnetionRequired");
            await okDialog.ExecuteAsync();
        }
    }
}
