/*
 * Drives the home screen's start-up. Initialize calls InitMethod with the parameter saved by
 * Prepare, and calls it again each time the user picks Reconnect after a failure. InitMethod
 * checks the store for a different app version and checks for unsynced local data. It then either
 * routes to the sync page or upgrades the local database after an app update, downloads master and
 * fleet data if they are not yet marked downloaded, and loads the user's header data and theme.
 * Finally it opens the default fleet's main page or the fleets list, while an unauthorized error
 * logs the user out to the login page.
 */
using Belvabex.Common.App.Core;
using Belvabex.Common.App.Core.Models;
using Belvabex.Common.App.Core.Utilities;
using Belvabex.Common.App.Core.ViewModels;
using Belvabex.ToolboxTouch.App.Core.PresentationHint;
using Belvabex.ToolboxTouch.Domain.Helpers;
using Belvabex.ToolboxTouch.Domain.Interfaces;
using Belvabex.ToolboxTouch.Domain.Interfaces.Platform;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Model;
using MvvmCross;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Essentials;
using static Belvabex.ToolboxTouch.Domain.Helpers.ApplicationHelper;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels
{
    /// <summary>
    /// The string parameter comes through Prepare; the value "CHANGE_FLEET_HAMBURGER" stops
    /// InitMethod from jumping to the user's default fleet.
    /// </summary>
    public class HomePageViewModel : BaseViewModel, IMvxViewModel<string>
    {
        private readonly IAccountService _accountService;
        private readonly IFleetService _fleetService;
        private readonly IPlatformService _platformService;
        private readonly IMasterService _masterService;
        private readonly ISessionService _sessionService;
        private readonly IDownSyncService _downSyncService;
        private readonly IMvxNavigationService navigationService;
        private readonly IDialogManager _dialogManager;
        private readonly IAnalyticsService analyticsService;
        private readonly IUpSyncService upSyncService;

        /// <summary>
        /// Set by CheckForUnsyncDataAsync; inside InitMethod it chooses between the upload prompt
        /// branch and the app-update branch.
        /// </summary>
        private bool _isSyncUpRequired = false;
        private string _hamburgerFullName = null;
        private string _hamburgerImage = null;
        private string _hamburgerLocation = null;
        /// <summary>
        /// Saved by Prepare and passed unchanged to every InitMethod attempt made by Initialize.
        /// </summary>
        private string prepareParameter = null;

        public bool IsSyncUpRequired
        {
            get { return _isSyncUpRequired; }
            private set { SetProperty(ref _isSyncUpRequired, value); }
        }

        public string HamburgerFullName
        {
            get { return _hamburgerFullName; }
            set { SetProperty(ref _hamburgerFullName, value); }
        }
        public string HamburgerImage
        {
            get { return _hamburgerImage; }
            set { SetProperty(ref _hamburgerImage, value); }
        }
        public string HamburgerLocation
        {
            get { return _hamburgerLocation; }
            set { SetProperty(ref _hamburgerLocation, value); }
        }

        public List<MenuItem> MenuItems { get; set; }

        /// <summary>
        /// Created at most once by SetPermissionRequestTask; NavigateItem awaits it before opening
        /// the fleets page, so that navigation waits until the permission request has finished.
        /// </summary>
        public MvxNotifyTask PermissionRequestTask { get; private set; }

        /// <summary>
        /// Reset at the start of each InitMethod run and set only when the user taps Reconnect on
        /// the error dialog, which makes Initialize run InitMethod again.
        /// </summary>
        private bool IsReconnect { get; set; }

        public HomePageViewModel(ISessionService sessionService, IAccountService accountService,
            IResourceLoader resourceLoader, IFleetService fleetService, IPlatformService platformService, IMasterService masterService,
            IDownSyncService downSyncService, IMvxNavigationService navigationService, IDialogManager dialogManager, IAnalyticsService analyticsService, IUpSyncService upSyncService) : base()
        {
            _sessionService = sessionService;
            _accountService = accountService;
            ResourceLoader = resourceLoader;
            _fleetService = fleetService;
            _platformService = platformService;
            _masterService = masterService;
            _downSyncService = downSyncService;
            this.navigationService = navigationService;
            _dialogManager = dialogManager;
            this.analyticsService = analyticsService;
            this.upSyncService = upSyncService;

            // The menu holds a single entry, and its Arguments string is the same value InitMethod
            // passes to NavigateItem when it opens the fleets list.
            MenuItems = new List<MenuItem>
            {
                
                new MenuItem()
                {
                    Label = "Fleets",
                    DestinationPage = typeof(FleetsPageViewModel),
                    Glyph = "&#xf10c;",
                    DisplayedImage = "FleetsIcon",
                    Arguments =  "NAVIGATE_TO_FLEET_AS_FLEET"
                },
            };
        }

        /// <summary>
        /// Does nothing when no user is signed in. Otherwise it stores the user in the shared
        /// DownloadedDataHelper, fills the hamburger name, company and photo fields, and sets the
        /// application theme.
        /// </summary>
        private async Task GetUserInfo()
        {
            var currentUser = _accountService.CurrentUser;
            if (currentUser != null)
            {
                DownloadedDataHelper.GetInstance().UserInfo = currentUser;
                HamburgerFullName = currentUser.FullName;
                HamburgerLocation = await _masterService.GetCompanyNameByCompanyId(currentUser.CompanyId);
                HamburgerImage = await _accountService.GetUserPhoto(currentUser.UserName);
                // With no local photo it tries one download, which happens only when online, then
                // reads the photo again; HamburgerImage can still be empty afterwards.
                if (String.IsNullOrEmpty(HamburgerImage))
                {
                    await DownloadUserPhoto(currentUser);
                    HamburgerImage = await _accountService.GetUserPhoto(currentUser.UserName);
                }

                // The comparison ignores case through ToUpper, so "dark" or "Dark" selects Dark,
                // while null, empty or any other value selects Light.
                if (!string.IsNullOrEmpty(currentUser.AppTheme) && currentUser.AppTheme.ToUpper() == "DARK")
                {
                    ApplicationHelper.SelectedTheme = ApplicationTheme.Dark;
                }
                else
                {
                    ApplicationHelper.SelectedTheme = ApplicationTheme.Light;
                }
            }
        }

        private async Task DownloadUserPhoto(User currentuser)
        {
            if (await _platformService.IsConnectedToNetwork() && currentuser != null)
            {
                await _accountService.DownloadUserPhoto(currentuser.UserName);
            }
        }

        /// <summary>
        /// Only clears the navigation stack; no new page is pushed.
        /// </summary>
        private void DoHamburgerHomeNavigation()
        {
            ChangeFleetAndClearBackNavStack();
        }

        private async Task DoNavigateToSyncCommand()
        {
            await navigationService.Navigate<SyncPageViewModel>();
        }

        /// <summary>
        /// Only the fleets page is reached by name; any other page name just clears the back stack.
        /// On Android this view model then closes itself. Any exception, including one from a null
        /// arguments value, is sent to analytics and not rethrown.
        /// </summary>
        public async Task NavigateItem(string pageFullName, object arguments)
        {
            try
            {
                if (pageFullName == typeof(FleetsPageViewModel).FullName)
                {
                    if (PermissionRequestTask != null)
                    {
                        await PermissionRequestTask.Task;
                    }
                    await navigationService.Navigate<FleetsPageViewModel, string>(arguments.ToString());
                }
                else
                {
                    
                    ChangeFleetAndClearBackNavStack();
                }

                if (ApplicationHelper.SelectedPlatform == ApplicationHelper.ApplicationPlatform.Android)
                {
                    await navigationService.Close(this);
                }
            }
            catch (Exception ex)
            {
                analyticsService.TrackError(ex);
            }
        }

        /// <summary>
        /// The new ModuleManager is registered as the IModuleManager instance only after its
        /// Initialize has finished.
        /// </summary>
        async Task InitializeModuleManager(IResourceLoader _resourceLoader, IAccountService accountService)
        {
            ModuleManager moduleManager = new ModuleManager();
            await moduleManager.Initialize(_resourceLoader, accountService);
            DependencyManager.RegisterInstance<IModuleManager>(moduleManager);
        }

        /// <summary>
        /// Runs one full start-up attempt. Failures other than unauthorized access end in a
        /// Reconnect dialog that sets IsReconnect for Initialize.
        /// </summary>
        public async Task InitMethod(string value)
        {
            IsReconnect = false;
            IsLoading = true;
            try
            {
                // Do force update check
                if (await _platformService.IsConnectedToNetwork())
                {
                    // Show up syncing screen if there is UpSync log in processing status

                    if (await upSyncService.GetUpSyncLogByProcessing() != null)
                    {
                        await DoNavigateToSyncCommand();
                    }

                    var currentVersion = _platformService.GetVersionNumber();
                    var latestVersion = await _accountService.GetVersionNumber(ApplicationHelper.SelectedPlatform.ToString(), ApplicationHelper.SelectedApplication.ToString());

                    // Any difference from the store version counts as an update, not only a higher
                    // one. For example, installed "1.2" against latest "1.3" shows the prompt,
                    // while a null latest skips it.
                    if (latestVersion != null && currentVersion != latestVersion)
                    {
                        var forceupdateinfo = await _accountService.GetForceUpdateInfo();
                        IsLoading = false;


                        var updateresult = new Dictionary<DialogResponse, string>()
                                {
                                   {DialogResponse.Ok,ResourceLoader.GetString("Update")}
                                };

                        DialogButton button = DialogButton.Ok;

                        // A null or "0" value adds a Cancel button and an OkCancel dialog; any
                        // other value leaves Update as the only choice.
                        if (forceupdateinfo == null || forceupdateinfo == "0")
                        {
                            updateresult.Add(DialogResponse.Cancel, ResourceLoader.GetString("Cancel"));
                            button = DialogButton.OkCancel;
                        }


                        DialogResult dialogresult = await _dialogManager.ShowMessageAsync(ResourceLoader.GetString("UpdateAvailableForAppinAppstore"), ResourceLoader.GetString("Update"), button, updateresult);



                        // Choosing Update opens the store and ends start-up here, and on iOS the
                        // back stack is cleared as well. Cancel restores the busy state and
                        // start-up continues.
                        if (dialogresult.Response == DialogResponse.Ok)
                        {

                            await _platformService.OpenAppStore();
                            if (ApplicationHelper.SelectedPlatform == ApplicationHelper.ApplicationPlatform.iOS)
                            {
                                DoHamburgerHomeNavigation();
                            }
                            return;
                        }
                        else
                        {
                            IsLoading = true;
                        }
                    }
                }

                // Decides whether the fleets list opens at the end when there is no preferred
                // fleet to navigate to.
                bool isUnauthorized = false;
                bool isNavigateToFleets = false;

                    await CheckForUnsyncDataAsync();
                    await analyticsService.ClearCachedSelectedData();
                    // Check if sync up required
                    try
                    {
                        // Unsynced data exists and the device is online: the stored version record
                        // decides whether to sync right away or ask the user first.
                        if (IsSyncUpRequired && await _platformService.IsConnectedToNetwork())
                        {
                            // If version number changes during download, just download this version
                            var currentVersion = await _masterService.GetVersionAsync();
                            var latestVersion = await _accountService.GetVersionNumber(ApplicationHelper.SelectedPlatform.ToString(), ApplicationHelper.SelectedApplication.ToString());

                            // A missing stored version, or a stored platform version that differs
                            // from the store's latest, goes straight to the sync page. For
                            // example, stored Android "1.2" against latest "1.3" syncs
                            // immediately.
                            if (currentVersion == null || (latestVersion != null && latestVersion != GetVersionNumber(currentVersion)))
                            {
                                await DoNavigateToSyncCommand();
                            }
                            else
                            {
                                // The busy indicator is hidden so the upload prompt is not
                                // covered.
                                _dialogManager.HideBusyIndicator();
                                Dictionary<DialogResponse, string> d = new Dictionary<DialogResponse, string>()
                                {
                                    {DialogResponse.Ok,ResourceLoader.GetString("lblUpload")},
                                    {DialogResponse.Cancel, ResourceLoader.GetString("Cancel")}
                                };
                                var res = await _dialogManager.ShowMessageAsync(ResourceLoader.GetString("UpSyncRequired"), ResourceLoader.GetString("UnsyncDataTextBlock"), DialogButton.OkCancel, d);
                                IsLoading = false;
                                // Upload goes to the sync page if still online, otherwise shows an
                                // internet-required message and clears the back stack. Cancel lets
                                // start-up go on to the fleets list.
                                if (res.Response == DialogResponse.Ok)
                                {
                                    if (ApplicationHelper.SelectedPlatform == ApplicationPlatform.Android)
                                    {
                                        isNavigateToFleets = false;
                                    }
                                    if (await _platformService.IsConnectedToNetwork())
                                    {
                                        await DoNavigateToSyncCommand();

                                    }
                                    else
                                    {
                                        Dictionary<DialogResponse, string> tmp = new Dictionary<DialogResponse, string>()
                                        {
                                            {DialogResponse.Ok, ResourceLoader.GetString("OK")}
                                        };
                                        var reportError = await _dialogManager.ShowMessageAsync("", ResourceLoader.GetString("InternetConnetionRequired"), DialogButton.Ok, tmp);
                                        if (reportError.Response == DialogResponse.Ok)
                                        {
                                            DoHamburgerHomeNavigation();
                                        }
                                    }
                                }
                                else
                                {
                                    isNavigateToFleets = true;
                                }
                            }
                        }
                        else if (!IsSyncUpRequired || (IsSyncUpRequired && !(await _platformService.IsConnectedToNetwork())))
                        {
                            var currentVersion = await _masterService.GetVersionAsync();

                            // For example, installed "2.0" against stored "1.9" runs the upgrade
                            // steps, and so does a missing stored version; equal values skip them.
                            if (currentVersion == null || _platformService.GetVersionNumber() != GetVersionNumber(currentVersion))
                            {
                              
                                // The local user is read before the database update and saved
                                // again afterwards, which carries the signed-in user across the
                                // update.
                                var localuser = await _accountService.GetLocalDBUserAsync();
                                await _platformService.UpdateLocalDatabase();

                                _platformService.CopyVehicleLayoutImages();
                                // Marking master data as not downloaded makes the download check
                                // further down run DownloadMasterandFleetData in this same pass.
                                await _masterService.SaveInitialMasterDataDownload(
                                      new InitialMasterDownload()
                                      {
                                          IsMasterDataDownloaded = false
                                      }
                                      );
                                await _accountService.SaveUserWhileAppUpdateAsync(localuser);

                                // A missing version row gets a new Version. Only the current
                                // platform's field is set to the installed version, so the next
                                // start compares equal and skips these steps. Resource data is
                                // then downloaded again.
                                currentVersion = await _masterService.GetVersionAsync();

                                if (currentVersion == null)
                                {
                                    currentVersion = new Domain.Model.Version();
                                }
                                if (ApplicationHelper.SelectedPlatform == ApplicationPlatform.iOS)
                                {
                                    currentVersion.IOSVersionNumber = _platformService.GetVersionNumber();
                                }
                                else if (ApplicationHelper.SelectedPlatform == ApplicationPlatform.Android)
                                {
                                    currentVersion.AndroidVersionNumber = _platformService.GetVersionNumber();
                                }
                                await _masterService.SaveVersion(currentVersion);
                                await _masterService.DownloadResourceDataLanguageChanged(true);

                            }
                            // Set on this path whether or not the upgrade steps ran.
                            isNavigateToFleets = true;
                        }

                        if (await _platformService.IsConnectedToNetwork())
                        {
                            // A migrated user is sent to the reset password page first, with
                            // IsLoading off while that page is shown.
                            if (await _accountService.CheckUserMigrated(_accountService.CurrentUser.UserName))
                            {
                                IsLoading = false;
                                await navigationService.Navigate<ResetPasswordViewModel, ResetPasswordArgs, ResetPasswordArgs>(new ResetPasswordArgs());
                                IsLoading = true;
                            }
                        }
                        //Download Master and Fleet data


                        var initialMasterDownload = await _masterService.GetInitialMasterDataDownloadAsync();
                        // Downloads when no record exists or its flag is false, which includes
                        // right after the upgrade steps above.
                        if (initialMasterDownload == null || !initialMasterDownload.IsMasterDataDownloaded)
                        {
                            await DownloadMasterandFleetData();
                        }

                        await GetUserInfo();


                        // A module manager is built only when none resolves or the resolved one
                        // returns no split-view modules.
                        if (DependencyManager.Resolve<IModuleManager>() == null || DependencyManager.Resolve<IModuleManager>().GetModulesForSplitView() == null)
                        {
                            await InitializeModuleManager(ResourceLoader, _accountService);
                        }

                        // A DefaultFleet of 0 counts the same as no preferred fleet.
                        bool hasPreferredFleet = _accountService.CurrentUser.DefaultFleet.HasValue && _accountService.CurrentUser.DefaultFleet.Value != 0;

                        //If preferred fleet is available navigate to the main page of that fleet
                        if (IsNotNavigatingFromHamburgerMenu(value) && hasPreferredFleet)
                        {
                            var fl = await _fleetService.GetFleetByIdAsync(_accountService.CurrentUser.DefaultFleet.Value);
                            await navigationService.Navigate<MainPageViewModel, FleetModel>(new FleetModel(fl));
                            await navigationService.ChangePresentation(new ClearNavigationStackPresentationHint());
                        }
                        else if (isNavigateToFleets)
                        {
                            await NavigateItem(typeof(FleetsPageViewModel).FullName, "NAVIGATE_TO_FLEET_AS_FLEET");
                        }

                        IsLoading = false;
                    }
                    catch (UnauthorizedAccessException unauthorizedex)
                    {
                        // Only unauthorized access is handled here, followed by a message, logout
                        // and a return to login. Any other exception reaches the outer catch.
                        isUnauthorized = true;
                        analyticsService.TrackError(unauthorizedex);
                    }

                    if (isUnauthorized)
                    {
                        await _dialogManager.ShowMessageAsync(ResourceLoader.GetString("UnauthorizedAccess"), ResourceLoader.GetString("WarningTextBlock.Text"));
                        await _accountService.Logout();
                        ReturnToLoginAndClearBackNavStack();
                    }
            }
            catch (Exception ex)
            {
                // Any other failure shows a connection error with one Reconnect button, and OK
                // sets IsReconnect so Initialize runs another attempt.
                IsLoading = false;
                analyticsService.TrackError(ex);
                Dictionary<DialogResponse, string> tmp = new Dictionary<DialogResponse, string>()
                                {
                                    {DialogResponse.Ok, ResourceLoader.GetString("Reconnect")}
                                };
                var reportError = await _dialogManager.ShowMessageAsync(ResourceLoader.GetString("InternetConnetionRequired"), ResourceLoader.GetString("Error"), DialogButton.Ok, tmp);
                IsLoading = false;
                if (reportError.Response == DialogResponse.Ok)
                {
                    IsReconnect = true;

                }
            }
        }

        /// <summary>
        /// Repeats InitMethod until an attempt ends without the user choosing Reconnect.
        /// </summary>
        public override async Task Initialize()
        {            
            do
            {
                await InitMethod(prepareParameter);
            }
            while (IsReconnect);
        }

        /// <summary>
        /// Only the first call creates the task, and later calls are ignored while one exists.
        /// </summary>
        public void SetPermissionRequestTask(Func<Task> task)
        {
            if (PermissionRequestTask.IsNull())
            {
                PermissionRequestTask = MvxNotifyTask.Create(task);
            }
        }

        private static bool IsNotNavigatingFromHamburgerMenu(string value)
        {
            // True for every value except "CHANGE_FLEET_HAMBURGER", including null.
            return value == null || value != "CHANGE_FLEET_HAMBURGER";
        }

        /// <summary>
        /// Returns the stored version for the running platform; for example, on Android with
        /// AndroidVersionNumber "1.4" it returns "1.4". A null record or another platform yields
        /// the empty string.
        /// </summary>
        private string GetVersionNumber(Domain.Model.Version currentVersion)
        {
            string v = string.Empty;
            if (currentVersion != null)
            {
                if (ApplicationHelper.SelectedPlatform == ApplicationPlatform.iOS)
                {
                    v = currentVersion.IOSVersionNumber;
                }
                else if (ApplicationHelper.SelectedPlatform == ApplicationPlatform.Android)
                {
                    v = currentVersion.AndroidVersionNumber;
                }
            }

            return v;
        }

        /// <summary>
        /// Makes sure an InitialMasterDownload record exists with a non-null MasterRecordList, and
        /// downloads master and fleet data if the record is not marked downloaded. It then marks
        /// the record downloaded and caches the abridged fleets as FleetModel objects in
        /// DownloadedDataHelper. On failure IsSyncLoading is reset and the exception is rethrown to
        /// InitMethod.
        /// </summary>
        private async Task DownloadMasterandFleetData()
        {
            try
            {
                IsSyncLoading = true;
                // Progress text from the down-sync service is shown through
                // OnDownSyncLoadingTextUpdated while the download runs.
                _downSyncService.LoadingTextUpdated += OnDownSyncLoadingTextUpdated;
                var initialMasterDownload = await _masterService.GetInitialMasterDataDownloadAsync();
                if (initialMasterDownload == null)
                {
                    initialMasterDownload = new InitialMasterDownload()
                    {
                        MasterRecordList = string.Empty
                    };
                    await _masterService.SaveInitialMasterDataDownload(initialMasterDownload);
                }
                else if (initialMasterDownload.MasterRecordList == null)
                {
                    initialMasterDownload.MasterRecordList = string.Empty;
                    await _masterService.SaveInitialMasterDataDownload(initialMasterDownload);
                }

                if (!initialMasterDownload.IsMasterDataDownloaded)
                {
                    await _downSyncService.DownloadMasterAndFleetData();
                }

                // The flag is set and saved after a successful download or when it was already
                // true, so later starts skip the download.
                initialMasterDownload.IsMasterDataDownloaded = true;
                await _masterService.SaveInitialMasterDataDownload(initialMasterDownload);

                _downSyncService.LoadingTextUpdated -= OnDownSyncLoadingTextUpdated;


                DownloadedDataHelper temp = DownloadedDataHelper.GetInstance();
                var saveFleets = await _fleetService.GetAllAbridgedFleetsAsync();
                temp.Savedfleets = (from abridgedFleetModel in saveFleets
                                    select new FleetModel(abridgedFleetModel)).ToList();

                IsSyncLoading = false;
            }
            catch (Exception)
            {
                IsSyncLoading = false;
                throw;
            }
        }

        /// <summary>
        /// On Android the text update is posted to the main thread; on other platforms it is set on
        /// the calling thread.
        /// </summary>
        private void OnDownSyncLoadingTextUpdated(object sender, string e)
        {
            if (ApplicationHelper.SelectedPlatform ==  ApplicationHelper.ApplicationPlatform.Android)
            {
                this.InvokeOnMainThread(() =>
                {
                    SyncLoadingText = e;
                });
            }
            else
            {
                SyncLoadingText = e;
            }
        }

        public async Task CheckForUnsyncDataAsync()
        {
            // Stores the result in IsSyncUpRequired, which selects InitMethod's sync branch.
            IsSyncUpRequired = await upSyncService.CheckForUnsyncDataAsync();
        }

        private void ReturnToLoginAndClearBackNavStack()
        {
            // Login is opened before the stack is cleared, so back cannot return to the signed-out
            // session's pages.
            navigationService.Navigate<LoginPageViewModel>();
            navigationService.ChangePresentation(new ClearNavigationStackPresentationHint());
        }

        private void ChangeFleetAndClearBackNavStack()
        {
            navigationService.ChangePresentation(new ClearNavigationStackPresentationHint());
        }

        /// <summary>
        /// MvvmCross calls Prepare before Initialize, so the parameter is in place for the first
        /// InitMethod run.
        /// </summary>
        public void Prepare(string parameter)
        {
            this.prepareParameter = parameter;
        }
    }
}
