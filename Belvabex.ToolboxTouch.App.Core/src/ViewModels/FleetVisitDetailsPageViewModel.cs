/*
 * Backs a page for viewing, creating and editing one fleet visit. Initialize loads fleets, online
 * users and notify recipients. It then loads the visit given by the navigation argument, starts a
 * new visit for a given fleet, or starts a blank visit. Choices made on a separate search page
 * come back as SearchOptionSelectedMessage and update the assignee, the notify recipients or the
 * status. Saving copies the selected recipient ids into the visit, stores it and closes the page
 * with the visit as the result. Going back compares the visit with the stored copy and asks before
 * discarding changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Belvabex.Common.App.Core.Messages;
using Belvabex.Common.App.Core.Utilities;
using Belvabex.Common.App.Core.Utilities.Dialogs;
using Belvabex.Common.App.Core.ViewModels;
using Belvabex.ToolboxTouch.App.Core.ViewModels.NavigationArgs;
using Belvabex.ToolboxTouch.Domain;
using Belvabex.ToolboxTouch.Domain.Helpers;
using Belvabex.ToolboxTouch.Domain.Interfaces.Platform;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Model;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels
{
    /// <summary>
    /// Implements both MvvmCross argument interfaces, so callers can open it with
    /// FleetVisitDetailsArgs alone or also await a FleetVisit result. Close returns the saved
    /// visit, or null when the user leaves without saving.
    /// </summary>
    public class FleetVisitDetailsPageViewModel : BaseViewModel,
        IMvxViewModel<FleetVisitDetailsArgs>,
        IMvxViewModel<FleetVisitDetailsArgs, FleetVisit>
    {
        private readonly IFleetService _fleetService;
        private readonly IAccountService _accountService;
        private readonly IAnalyticsService analyticsService;
        private readonly IPlatformService platformService;
        private readonly IMvxNavigationService navigationService;
        private readonly IMvxMessenger _messenger;

        /// <summary>
        /// Stored by Prepare and read later by Initialize; it stays null when the page is opened
        /// without arguments.
        /// </summary>
        private FleetVisitDetailsArgs navigationParameter;

        /// <summary>
        /// Static, so every instance shares one subscription slot. Each new instance drops the
        /// previous instance's subscription and takes its place, so only the newest page handles
        /// search selections. Holding the token in a field also keeps the MvvmCross subscription
        /// alive, because the messenger drops a subscription once its token is collected.
        /// </summary>
        protected static MvxSubscriptionToken _searchToken;

        private FleetVisit _fleetVisit;

        private Fleet _fleet;
        private IReadOnlyCollection<Fleet> _fleets;
        private IReadOnlyCollection<User> _user;

        private FleetVisitStatus? _selectedFleetVisitStatus;
        private string _selectedFleetVisitStatusString;
        private string _selectedFleetVisitAssignedTo;

        private string _selectedNotifyTo;
        private List<UserProfileUserNotify> _notifyToList;

        private FleetVisitStatus[] _fleetVisitStatusList;

        /// <summary>
        /// Raised once at the end of Initialize with null sender and null arguments, whichever
        /// branch Initialize took.
        /// </summary>
        public event EventHandler onLoaded;


        public FleetVisitDetailsPageViewModel(IMvxMessenger messenger, IResourceLoader resourceLoader,
            IFleetService fleetService, IAccountService accountService, IAnalyticsService analyticsService, IPlatformService platformService, IMvxNavigationService navigationService)
        {
            _messenger = messenger;
            this.ResourceLoader = resourceLoader;
            _fleetService = fleetService;
            _accountService = accountService;
            this.analyticsService = analyticsService;
            this.platformService = platformService;
            this.navigationService = navigationService;

            this.GoBackCommand = new MvxCommand(DoGoBack);

            SaveFleetVisitCommand = new MvxCommand(SaveFleetVisit);

            // The statuses come back ordered by name, not by numeric value. The STATUS search list
            // shows them in this order.
            FleetVisitStatusList = GetEnumArray<FleetVisitStatus>();


            SearchCommand = new MvxCommand<string>((string param) => {
                GoSearchCommand(param);
            });

            // Unsubscribing first stops an earlier instance from also reacting to selections meant
            // for this page.
            if (_searchToken != null)
            {
                _messenger.Unsubscribe<SearchOptionSelectedMessage>(_searchToken);
                _searchToken = null;
            }
            if (_searchToken == null)
            {
                _searchToken = _messenger.Subscribe<SearchOptionSelectedMessage>(OnSelectedMessage);
            }
        }

        public IMvxCommand SaveFleetVisitCommand { get; private set; }
        public IMvxCommand SearchCommand { get; private set; }

        /// <summary>
        /// Set only when an existing visit is loaded. For a new or blank visit it stays 0, so
        /// IsVisitModifiedAsync then looks up visit id 0.
        /// </summary>
        public int FleetVisitId { get; set; }

        public FleetVisit FleetVisit
        {
            get => _fleetVisit;
            private set => SetProperty(ref _fleetVisit, value);
        }

        public Fleet Fleet
        {
            get => _fleet;
            private set => SetProperty(ref _fleet, value);
        }

        public IReadOnlyCollection<Fleet> Fleets
        {
            get => _fleets;
            private set => SetProperty(ref _fleets, value);
        }

        public IReadOnlyCollection<User> User
        {
            get => _user;
            private set => SetProperty(ref _user, value);
        }

        public FleetVisitStatus? SelectedFleetVisitStatus
        {
            get => _selectedFleetVisitStatus;
            // FleetVisit must already be assigned before this setter runs, because the last step
            // writes into it. Initialize therefore creates or loads the visit before it sets a
            // status.
            set {
                SetProperty(ref _selectedFleetVisitStatus, value);
                // Keeps the display text in step with the enum value by passing the status name to
                // the base class indexer.
                SelectedFleetVisitStatusString = this[_selectedFleetVisitStatus.ToString()];

                // The visit stores the status as a nullable byte, so clearing the selection also
                // clears the stored status.
                FleetVisit.FleetVisitStatus = (byte?)value;
            }
        }
        public string SelectedFleetVisitStatusString
        {
            get => _selectedFleetVisitStatusString;
            set => SetProperty(ref _selectedFleetVisitStatusString, value);
        }

        public string SelectedFleetVisitAssignedTo
        {
            get => _selectedFleetVisitAssignedTo;
            set => SetProperty(ref _selectedFleetVisitAssignedTo, value);
        }

        public string SelectedNotifyTo
        {
            get => _selectedNotifyTo;
            set => SetProperty(ref _selectedNotifyTo, value);
        }

        public List<UserProfileUserNotify> NotifyToList
        {
            get => _notifyToList;
            set => SetProperty(ref _notifyToList, value);
        }

        public FleetVisitStatus[] FleetVisitStatusList
        {
            get => _fleetVisitStatusList;
            set => SetProperty(ref _fleetVisitStatusList, value);
        }

        /// <summary>
        /// Only records the argument. All loading happens in Initialize, which reads this field.
        /// </summary>
        public void Prepare(FleetVisitDetailsArgs parameter)
        {
            navigationParameter = parameter;
        }

        /// <summary>
        /// Users and notify recipients are loaded before the branch, so the assignee and recipient
        /// pickers work in every case. If no fleets come back, no visit is created and FleetVisit
        /// stays null.
        /// </summary>
        public override async Task Initialize()
        {
            await base.Initialize();

            Fleets = await _fleetService.GetFleetsAsync();

            await SetUserList();
            await GenerateNotifyToList();

            if (Fleets != null && Fleets.Any())
            {

                if (navigationParameter != null)
                {
                    // A non-zero visit id wins over FleetId. The visit is shown only when its
                    // FleetId matches one of the loaded fleets; otherwise FleetVisit stays null.
                    if (navigationParameter.FleetVisitId != 0)
                    {
                        FleetVisitId = navigationParameter.FleetVisitId;

                        var fleetVisit = await _fleetService.GetFleetVisitByIdAsync(navigationParameter.FleetVisitId);
                        Fleet = Fleets.FirstOrDefault(x => x.Id == fleetVisit.FleetId);
                        if (Fleet != null)
                        {
                            FleetVisit = fleetVisit;
                            SelectedFleetVisitAssignedTo = fleetVisit.AssignedToFullName;

                            FleetVisit.FleetName = Fleet.Name;

                            if (fleetVisit.FleetVisitStatus.HasValue)
                            {
                                // Set after FleetVisit is assigned, because the setter writes the
                                // value back into the visit.
                                SelectedFleetVisitStatus = (FleetVisitStatus)fleetVisit.FleetVisitStatus.Value;
                            }
                        }
                    }
                    else if (navigationParameter.FleetId > 0)
                    {
                        // A new visit for a known fleet gets the next id from the service, the
                        // current user as assignee and NotStarted as its status. FleetVisit is
                        // created before the status is set, for the same reason as above.
                        FleetVisit = new FleetVisit();
                        FleetVisit.Id = await _fleetService.GetNextNewFleetVisitIdAsync();

                        SelectedFleetVisitAssignedTo = _accountService.CurrentUser.FullName;
                        FleetVisit.AssignedToFullName = SelectedFleetVisitAssignedTo;
                        FleetVisit.AssignedTo = _accountService.CurrentUser.UserName;
                        SelectedFleetVisitStatus = FleetVisitStatus.NotStarted;

                        var fleet = await _fleetService.GetFleetByIdAsync(navigationParameter.FleetId);

                        FleetVisit.FleetId = fleet.Id;
                        FleetVisit.FleetName = fleet.Name;
                    }
                }
                else
                {
                    // With no argument the blank visit gets only an id and a status: it has no
                    // fleet and no assignee.
                    FleetVisit = new FleetVisit();
                    FleetVisit.Id = await _fleetService.GetNextNewFleetVisitIdAsync();
                    SelectedFleetVisitStatus = FleetVisitStatus.NotStarted;
                }
            }

            onLoaded?.Invoke(null, null);
        }

        /// <summary>
        /// When the view appears before loading has finished, the loading indicator stays on until
        /// InitializeTask completes.
        /// </summary>
        public async override void ViewAppeared()
        {
            base.ViewAppeared();
            if (this.InitializeTask.IsNotCompleted)
            {
                this.IsLoading = true;
                await this.InitializeTask.TaskCompleted;
                this.IsLoading = false;
            }
        }

        public async void GoSearchCommand(string param)
        {
            // Only the notify-recipient picker allows more than one choice. The comparison ignores
            // case, so "notifyTo" also counts.
            bool isMultiSelect = param.ToUpper() == "NOTIFYTO";
            // SourceList always returns a list. An unknown key gives an empty list, which is still
            // sent to the search page.
            var searchList = SourceList(param);

            if (searchList == null)
            {
                return;
            }

            // Other than iOS, the plain search view is opened. iOS also gets the page type and the
            // multi-select flag.
            if (ApplicationHelper.SelectedPlatform != ApplicationHelper.ApplicationPlatform.iOS)
            {
                await navigationService.Navigate<SearchViewModel, List<SearchViewHelper>>(searchList);
            }
            else
            {
                var searchViewWithPageTypeHelper = new SearchViewWithPageTypeHelper
                {
                    SearchViewHelperList = searchList,
                    PageType = param,
                    MultiSelect = isMultiSelect
                };
                await navigationService.Navigate<SearchWithAddViewModel, SearchViewWithPageTypeHelper>(searchViewWithPageTypeHelper);
            }
        }

        /// <summary>
        /// Clears every flag, so after a selection message only the entries it marks as selected
        /// remain selected. Recipients left out of the message end up unselected.
        /// </summary>
        private void ResetSelectedNotifyList()
        {
            NotifyToList.ForEach(n => {
                n.IsSelected = false;
            });
        }

        /// <summary>
        /// Helper.Key is compared in upper case, matching the keys SourceList put into the helpers.
        /// A message with no Helper, or with a Helper whose Key is null, is treated as a
        /// multi-select result from the notify picker. A known key with nothing to apply, and any
        /// unknown key, change nothing.
        /// </summary>
        public void OnSelectedMessage(SearchOptionSelectedMessage selectedMessage)
        {
            if (selectedMessage.Helper != null && selectedMessage.Helper.Key != null)
            {
                switch (selectedMessage.Helper.Key.ToUpper())
                {
                    case "ASSIGNEDTO":
                        {
                            // The assignee is matched by full name. If two users share a full
                            // name, the first one wins.
                            var user = User.FirstOrDefault(a => a.FullName == selectedMessage.Helper.Value);
                            if (user != null)
                            {
                                FleetVisit.AssignedToFullName = user.FullName;
                                FleetVisit.AssignedTo = user.UserName;
                                SelectedFleetVisitAssignedTo = user.FullName;
                            }
                            return;
                        }
                    case "NOTIFYTO":
                        {
                            // Recipients are matched by Id, which SourceList filled from
                            // UserProfileUserNotify.Id.
                            if (selectedMessage.HelpersList != null)
                            {
                                SelectedNotifyTo = string.Empty;
                                ResetSelectedNotifyList();

                                foreach (var searchValue in selectedMessage.HelpersList)
                                {
                                    var foundUser = NotifyToList.FirstOrDefault(a => a.Id == searchValue.Id);
                                    if (foundUser != null)
                                    {
                                        foundUser.IsSelected = searchValue.IsSelected;
                                    }
                                }
                                SetSelectedNotifyTos();
                            }
                            return;
                        }
                    case "STATUS":
                        {
                            // AdditionalKey holds the code that SourceList set from GetCode. Only
                            // N, P and C are mapped here; any other code leaves the status as it
                            // was.
                            switch (selectedMessage.Helper.AdditionalKey)
                            {
                                case "N":
                                    SelectedFleetVisitStatus = FleetVisitStatus.NotStarted;
                                    break;
                                case "P":
                                    SelectedFleetVisitStatus = FleetVisitStatus.Pending;
                                    break;
                                case "C":
                                    SelectedFleetVisitStatus = FleetVisitStatus.Completed;
                                    break;
                            }
                            return;
                        }
                }
            }
            else
            {
                if (selectedMessage.HelpersList != null)
                {
                    SelectedNotifyTo = string.Empty;
                    ResetSelectedNotifyList();

                    foreach (var searchValue in selectedMessage.HelpersList)
                    {
                        var foundUser = NotifyToList.FirstOrDefault(a => a.Id == searchValue.Id);
                        if (foundUser != null)
                        {
                            foundUser.IsSelected = searchValue.IsSelected;
                        }
                    }
                    SetSelectedNotifyTos();
                }
            }
        }

        /// <summary>
        /// Sorts the values by their names as strings, so Completed comes before NotStarted and
        /// before Pending.
        /// </summary>
        public FleetVisitStatus[] GetEnumArray<FleetVisitStatus>()
        {
            return Enum.GetValues(typeof(FleetVisitStatus)).OfType<FleetVisitStatus>().OrderBy(s => s.ToString()).ToArray();
        }

        /// <summary>
        /// After this runs, NotifyToList is never null. If the service returns null, the loop
        /// throws and the catch puts in an empty list. Save and the reset step depend on this.
        /// </summary>
        private async Task GenerateNotifyToList()
        {
            try
            {
                // If this call throws, the error is tracked and NotifyToList keeps its
                // previous value, or becomes an empty list on first load.
                NotifyToList = await _fleetService.GetUserProfileUserNotifyByUserId();

                List<UserProfileUserNotify> notifiyList = new List<UserProfileUserNotify>();

                foreach (var d in NotifyToList)
                {
                    // Builds the display name as the upper-cased last name, a space and then the
                    // first name: LastName "ab" and FirstName "Cd" give "AB Cd". Pre-selection in
                    // SourceList and the summary text both match recipients on this exact string.
                    d.UserFullName = d.LastName.ToUpper() + " " + d.FirstName;
                    notifiyList.Add(d);
                }

                NotifyToList = notifiyList;
            }
            catch (Exception ex)
            {
                NotifyToList = NotifyToList ?? new List<UserProfileUserNotify>();
                analyticsService.TrackError(ex);
            }
        }

        /// <summary>
        /// Returns true only when the user fetch throws nothing. Any exception is tracked, and User
        /// keeps its previous value.
        /// </summary>
        private async Task<bool> SetUserList()
        {
            bool isUnauthorized = false;
            bool isHttpAuthenticationRequried = false;
            bool isHttpNotFound = false;

            try
            {
                User = await _accountService.GetUsersOnlineAsync();
            }
            catch (UnauthorizedAccessException ex)
            {
                isUnauthorized = true;

                analyticsService.TrackError(ex);
            }
            catch (HttpRequestException ex)
            {
                // Failures are sorted by the text of the exception message. A 407 means proxy
                // authentication; a 404, or an inner "Unable to connect" message, counts as no
                // connection.
                if (ex.Message.Contains("407"))
                {
                    isHttpAuthenticationRequried = true;
                }
                else if (ex.Message.Contains("404"))
                {
                    isHttpNotFound = true;
                }
                else if (ex.InnerException != null && ex.InnerException.Message == "Unable to connect to the remote server")
                {
                    isHttpNotFound = true;
                }
                analyticsService.TrackError(ex);
            }
            catch (Exception ex)
            {
                if (ex.Message.Contains("connection with the server could not be established"))
                {
                    isHttpNotFound = true;
                }
                analyticsService.TrackError(ex);
            }

            // Only one dialog is shown, checked in this order. An unauthorized result also logs
            // out and goes to the login page. Exceptions that match none of the checks return
            // false without showing a dialog.
            if (isUnauthorized)
            {
                await UserDialogs.ShowMessageAsync(base.ResourceLoader.GetString("UnauthorizedAccess"), base.ResourceLoader.GetString("Warning"));
                await _accountService.Logout();
                await navigationService.Navigate<LoginPageViewModel>();
            }
            else if (isHttpAuthenticationRequried)
            {
                await UserDialogs.ShowMessageAsync("Proxy Authentication Required", base.ResourceLoader.GetString("Warning"));
            }
            else if (isHttpNotFound)
            {
                await UserDialogs.ShowMessageAsync("Connection with the server could not be established", base.ResourceLoader.GetString("Warning"));
            }
            else
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// A visit with no tracked changes closes at once. Either way the result is null, so the
        /// caller gets no saved visit from this path.
        /// </summary>
        private async void DoGoBack()
        {
            if(await IsVisitModifiedAsync())
            {
                var btns = new Dictionary<DialogResponse, string>()
                {
                    { DialogResponse.Discard, ResourceLoader.GetString("Discard")},
                    { DialogResponse.Cancel, ResourceLoader.GetString("KeepEditing")}
                };

                // The dialog body is the visit name and objective joined by a space.
                var response = await UserDialogs.ShowMessageAsync(ResourceLoader.GetString("WarningFleetNotSave"), this.FleetVisit.Name + " " + this.FleetVisit.Objective, DialogButton.DiscardCancel, btns);
                // Discard closes the page. Keep Editing leaves the page open without
                // changes.
                if (response.Response == DialogResponse.Discard)
                {
                    await navigationService.Close(this, (FleetVisit)null);
                }
            }
            else
            {
                await navigationService.Close(this, (FleetVisit)null);
            }
        }

        /// <summary>
        /// Reports a change only when both the stored visit and the current visit exist and one of
        /// the compared fields differs. Status, assignee and notify selections are not compared, so
        /// changing only those closes the page without a prompt.
        /// </summary>
        private async Task<bool> IsVisitModifiedAsync()
        {
            bool isModified = false;

            var databaseFleetVisit = await _fleetService.GetFleetVisitByIdAsync(FleetVisitId);
            if(databaseFleetVisit != null && FleetVisit != null)
            {
                if (databaseFleetVisit.FleetId != FleetVisit.FleetId || databaseFleetVisit.Name != FleetVisit.Name || 
                    databaseFleetVisit.Id != FleetVisit.Id || databaseFleetVisit.VisitDateTime != this.FleetVisit.VisitDateTime ||
                    databaseFleetVisit.OutCome != FleetVisit.OutCome || databaseFleetVisit.NextTarget != FleetVisit.NextTarget ||
                    databaseFleetVisit.Objective != FleetVisit.Objective || databaseFleetVisit.Deadline != FleetVisit.Deadline)
                {
                    isModified = true;
                }
            }

            return isModified;
        }

        /// <summary>
        /// Does nothing when no visit is loaded. On success it closes the page and passes the saved
        /// visit back to the caller. When the service reports failure, an error dialog is shown and
        /// the page stays open.
        /// </summary>
        private async void SaveFleetVisit()
        {
            if (FleetVisit != null)
            {
                IsLoading = true;
                LoadingText = "Saving";

                // Each save overwrites the visit date with today's date at midnight, whatever
                // value it held before.
                FleetVisit.VisitDateTime = DateTime.Today;

                // Collects the ids of the selected recipients in list order. Ids 4 and 9 give
                // NotifyTos [4, 9] and NotifyToString "4,9"; with none selected the string is
                // empty.
                List<int> userNotify = new List<int>();
                foreach (var notify in NotifyToList)
                {
                    if(notify.IsSelected)
                        userNotify.Add(notify.Id);
                }

                FleetVisit.NotifyTos = userNotify;
                FleetVisit.NotifyToString = string.Join(",", userNotify);

                bool isUnauthorized = false;
                bool isHttpAuthenticationRequried = false;
                bool isHttpNotFound = false;

                try
                {
                    // The assignee's full name is refreshed from the server only when the device
                    // is online and an assignee is set. Otherwise the name already on the visit is
                    // kept.
                    if (await platformService.IsConnectedToNetwork() && !string.IsNullOrEmpty(FleetVisit.AssignedTo))
                    {
                        FleetVisit.AssignedToFullName = await _accountService.GetUserFullNameOnlineAsync(FleetVisit.AssignedTo);
                    }

                    if (await _fleetService.SaveFleetVisitAsync(FleetVisit))
                    {
                        await navigationService.Close(this, FleetVisit);
                    }
                    else
                    {
                        await UserDialogs.ShowMessageAsync(ResourceLoader.GetString("SaveError"), this.FleetVisit.Name + " " + this.FleetVisit.Objective);
                    }
                }
                catch (UnauthorizedAccessException ex)
                {
                    isUnauthorized = true;

                    analyticsService.TrackError(ex);
                }
                catch (HttpRequestException ex)
                {
                    if (ex.Message.Contains("407"))
                    {
                        isHttpAuthenticationRequried = true;
                    }
                    else if (ex.Message.Contains("404"))
                    {
                        isHttpNotFound = true;
                    }
                    else if (ex.InnerException != null && ex.InnerException.Message == "Unable to connect to the remote server")
                    {
                        isHttpNotFound = true;
                    }
                    analyticsService.TrackError(ex);
                }
                catch (Exception ex)
                {
                    if (ex.Message.Contains("connection with the server could not be established"))
                    {
                        isHttpNotFound = true;
                    }
                    analyticsService.TrackError(ex);
                }
                finally
                {
                    // The loading indicator is turned off before any error dialog opens, and also
                    // after a successful close.
                    IsLoading = false;
                }

                // Errors are classified the same way as in SetUserList, and at most one dialog is
                // shown. Exceptions that fit no category are only tracked.
                if (isUnauthorized)
                {
                    await UserDialogs.ShowMessageAsync(ResourceLoader.GetString("UnauthorizedAccess"), ResourceLoader.GetString("Warning"));
                    await _accountService.Logout();

                    await navigationService.Navigate<LoginPageViewModel>();
                }
                else if (isHttpAuthenticationRequried)
                {
                    await UserDialogs.ShowMessageAsync("Proxy Authentication Required", base.ResourceLoader.GetString("Warning"));
                }
                else if (isHttpNotFound)
                {
                    await UserDialogs.ShowMessageAsync("Connection with the server could not be established", base.ResourceLoader.GetString("Warning"));
                }
            }
        }

        /// <summary>
        /// Setting null first makes sure a change notification fires even when the new summary
        /// equals the old one. NotifyToList is announced again because its items' IsSelected flags
        /// changed while the list itself stayed the same.
        /// </summary>
        public void SetSelectedNotifyTos()
        {
            if (SelectedNotifyTo != null) { SelectedNotifyTo = null; }
            SelectedNotifyTo = GetSelectedNotifyTos(NotifyToList);
            RaisePropertyChanged("NotifyToList");
        }

        /// <summary>
        /// Joins the names of the selected recipients with ", " in list order, for example "AB Cd,
        /// EF Gh". Returns an empty string when the list is null or nothing is selected.
        /// </summary>
        public string GetSelectedNotifyTos(List<UserProfileUserNotify> _notifyTos)
        {
            string result = string.Empty;

            if (_notifyTos != null)
            {
                foreach (var notify in _notifyTos)
                {
                    if (notify.IsSelected)
                    {
                        if (result == string.Empty)
                        {
                            result = notify.UserFullName;
                        }
                        else
                        {
                            result = result + ", " + notify.UserFullName;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Builds the options for the search page from the picker key, ignoring case. Each option
        /// keeps the caller's original key, which OnSelectedMessage later compares in upper case.
        /// </summary>
        public List<SearchViewHelper> SourceList(string source)
        {
            var resultList = new List<SearchViewHelper>();
            var sourceToUpper = source.ToUpper();

            switch (sourceToUpper)
            {
                case "ASSIGNEDTO":
                    {
                        if (User != null)
                        {
                            foreach (var user in User)
                            {
                                // Assignee options have no real id (-1) and are told apart only by
                                // full name.
                                resultList.Add(new SearchViewHelper { Id = -1, Value = user.FullName, Key = source });
                            }
                        }
                    }
                    break;
                case "NOTIFYTO":
                    {
                        if (NotifyToList != null)
                        {
                            foreach (var userNotify in NotifyToList)
                            {
                                bool isSelected = false;

                                // Pre-selection splits the current summary back into names on ",
                                // ". A recipient is pre-selected when its UserFullName equals one
                                // of the pieces, so every recipient sharing that name is
                                // pre-selected.
                                if (SelectedNotifyTo != null && SelectedNotifyTo.Split(new string[] { ", " }, StringSplitOptions.RemoveEmptyEntries).Contains(userNotify.UserFullName))
                                {
                                    isSelected = true;
                                }

                                resultList.Add(new SearchViewHelper { Id = userNotify.Id, Value = userNotify.UserFullName, IsSelected = isSelected, Key = source, IsMultipleOption = true });
                            }
                        }
                    }
                    break;
                case "STATUS":
                    {
                        foreach (var status in FleetVisitStatusList)
                        {
                            // Uses the name-sorted status list. AdditionalKey carries the code
                            // that the STATUS branch of OnSelectedMessage maps back to a status.
                            resultList.Add(new SearchViewHelper { Id = -1, AdditionalKey = status.GetCode(), Value = this[status.GetResourceCode()], Key = source });
                        }
                    }
                    break;
            }

            return resultList;
        }
    }
}
