using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Belvabex.Common.App.Core.Utilities;
using Belvabex.Common.App.Core.ViewModels;
using Belvabex.ToolboxTouch.Domain.Enums;
using Belvabex.ToolboxTouch.Domain.Exceptions;
using Belvabex.ToolboxTouch.Domain.Interfaces.Platform;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Model;
using Belvabex.ToolboxTouch.Domain.Model.Report;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Newtonsoft.Json;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels
{
    /// <summary>
    /// The upload screen. It gathers every pending local change into one UpSyncModel, saves it as
    /// a JSON file with an UpSyncLog, sends it through Sync Initialize, polls Sync Result until the
    /// server has processed it, hands each reply section to the service that owns it, and then
    /// uploads the queued photos.
    /// Opened without a parameter (hamburger upload, start-up, logout) it also refreshes the
    /// selected fleet afterwards and, when the session holds "LogOut", logs out. With true the
    /// caller does its own download and only the upload runs. With a TireMaintenanceEmail_Param or
    /// YardCheckReportRequest the e-mail or report is sent once the upload has succeeded.
    /// The result handed back is whether everything succeeded. On failure the errors stay on
    /// screen and the close button (GoBackCommand) returns false.
    /// </summary>
    public class SyncPageViewModel : BaseViewModel,
        IMvxViewModel<bool, bool>,
        IMvxViewModel<TireMaintenanceEmail_Param, bool>,
        IMvxViewModel<YardCheckReportRequest, bool>
    {
        private const string LogOutSessionKey = "LogOut";
        private const string SelectedFleetSessionKey = "SELECTED_FLEET_ID";
        private const string InspectionGroupSessionKey = "UNTRACKED_INSPECTION_GROUP_SYNC_UPDATED_ID";
        private const string UpSyncFolder = "UpSync";
        private const int ResultPollIntervalMilliseconds = 2000;
        private const int MaxResultPolls = 90;

        private readonly IMvxNavigationService navigationService;
        private readonly IUpSyncService upSyncService;
        private readonly IDownSyncService downSyncService;
        private readonly IPhotoUploadService photoUploadService;
        private readonly IUnSyncPhotoService unSyncPhotoService;
        private readonly IFleetService fleetService;
        private readonly IVehicleService vehicleService;
        private readonly IUntrackedInspectionService untrackedInspectionService;
        private readonly IScrappedInspectionService scrappedInspectionService;
        private readonly ITirematicsService tirematicsService;
        private readonly ITrackedTireService trackedTireService;
        private readonly ITestTrackedTireInspectionService testTrackedTireInspectionService;
        private readonly IUserFavouriteService userFavouriteService;
        private readonly IAccountService accountService;
        private readonly ISessionService sessionService;
        private readonly IPlatformService platformService;
        private readonly IDialogManager dialogManager;
        private readonly IAnalyticsService analyticsService;

        private bool isUploadOnly;
        private TireMaintenanceEmail_Param tireMaintenanceEmailParam;
        private YardCheckReportRequest yardCheckReportRequest;

        /// <summary>
        /// Raised whenever an error is added, so the view can show its close button.
        /// </summary>
        public event EventHandler onErrorListUpdated;

        public SyncPageViewModel(IMvxNavigationService navigationService,
            IUpSyncService upSyncService,
            IDownSyncService downSyncService,
            IPhotoUploadService photoUploadService,
            IUnSyncPhotoService unSyncPhotoService,
            IFleetService fleetService,
            IVehicleService vehicleService,
            IUntrackedInspectionService untrackedInspectionService,
            IScrappedInspectionService scrappedInspectionService,
            ITirematicsService tirematicsService,
            ITrackedTireService trackedTireService,
            ITestTrackedTireInspectionService testTrackedTireInspectionService,
            IUserFavouriteService userFavouriteService,
            IAccountService accountService,
            ISessionService sessionService,
            IPlatformService platformService,
            IDialogManager dialogManager,
            IAnalyticsService analyticsService,
            IResourceLoader resourceLoader)
        {
            this.navigationService = navigationService;
            this.upSyncService = upSyncService;
            this.downSyncService = downSyncService;
            this.photoUploadService = photoUploadService;
            this.unSyncPhotoService = unSyncPhotoService;
            this.fleetService = fleetService;
            this.vehicleService = vehicleService;
            this.untrackedInspectionService = untrackedInspectionService;
            this.scrappedInspectionService = scrappedInspectionService;
            this.tirematicsService = tirematicsService;
            this.trackedTireService = trackedTireService;
            this.testTrackedTireInspectionService = testTrackedTireInspectionService;
            this.userFavouriteService = userFavouriteService;
            this.accountService = accountService;
            this.sessionService = sessionService;
            this.platformService = platformService;
            this.dialogManager = dialogManager;
            this.analyticsService = analyticsService;
            ResourceLoader = resourceLoader;

            Title = ResourceLoader.GetString("lblUpload");
            GoBackCommand = new MvxAsyncCommand(DoGoBack);
        }

        public void Prepare(bool parameter)
        {
            isUploadOnly = parameter;
        }

        /// <summary>
        /// Null (the "upload only" menu entry of the vehicle list) means a plain upload.
        /// </summary>
        public void Prepare(TireMaintenanceEmail_Param parameter)
        {
            tireMaintenanceEmailParam = parameter;
            isUploadOnly = true;
        }

        public void Prepare(YardCheckReportRequest parameter)
        {
            yardCheckReportRequest = parameter;
            isUploadOnly = true;
        }

        public override async Task Initialize()
        {
            await base.Initialize();
            // Lets the navigation show this screen before the sync runs and may close it.
            await Task.Yield();

            var isSuccessful = await RunSync();

            if (isSuccessful)
            {
                if (await IsLogOutRequested())
                {
                    await LogOut();
                    return;
                }

                await navigationService.Close(this, true);
            }
        }

        private async Task<bool> RunSync()
        {
            try
            {
                if (!await platformService.IsConnectedToNetwork())
                {
                    throw new NoInternetConnectionException();
                }

                dialogManager.ShowSyncBusyIndicator(ResourceLoader.GetString("Syncing"), ResourceLoader.GetString("lblUpload"), ResourceLoader.GetString("PleaseWait"));

                var isUploaded = await UploadPendingData();
                if (!isUploaded)
                {
                    return false;
                }

                await UploadPhotos();

                if (tireMaintenanceEmailParam != null && !await fleetService.SendTireMaintainanceIssueEmailAsync(tireMaintenanceEmailParam))
                {
                    AddError("Report", ResourceLoader.GetString("ErrorSendingReport"));
                    return false;
                }

                if (yardCheckReportRequest != null && !await SendYardCheckReport())
                {
                    AddError("Report", ResourceLoader.GetString("ErrorSendingReport"));
                    return false;
                }

                if (!isUploadOnly && !await IsLogOutRequested())
                {
                    await DownloadSelectedFleet();
                }

                return !HasErrors;
            }
            catch (NoInternetConnectionException)
            {
                AddError("Connection", ResourceLoader.GetString("InternetConnetionRequired"));
                return false;
            }
            catch (Exception exception)
            {
                analyticsService.TrackError(exception);
                AddError("Sync", ResourceLoader.GetString("SyncIncomplete"));
                return false;
            }
            finally
            {
                dialogManager.HideSyncBusyIndicator();
            }
        }

        /// <summary>
        /// An upload left in progress (the app closed while the server was working) is resumed
        /// first; otherwise a new one is made when anything is pending. True when there was
        /// nothing to send or the server processed the upload.
        /// </summary>
        private async Task<bool> UploadPendingData()
        {
            var upSyncLog = await upSyncService.GetUpSyncLogByProcessing();
            UpSyncModel upSyncModel;
            var isResumed = false;

            if (upSyncLog != null && File.Exists(GetUpSyncFilePath(upSyncLog)))
            {
                upSyncModel = JsonConvert.DeserializeObject<UpSyncModel>(File.ReadAllText(GetUpSyncFilePath(upSyncLog)));
                isResumed = true;
            }
            else
            {
                if (upSyncLog != null)
                {
                    // The file of an unfinished upload is gone, so it cannot be sent again.
                    upSyncLog.Status = UpSyncLogStatus.Failed.ToString();
                    await upSyncService.UpdateUpSyncLog(upSyncLog);
                }

                if (!await upSyncService.CheckForUnsyncDataAsync())
                {
                    return true;
                }

                upSyncModel = await BuildUpSyncModel();
                upSyncLog = new UpSyncLog
                {
                    Id = Guid.NewGuid(),
                    Status = UpSyncLogStatus.Initialize.ToString(),
                    LastSyncInitiated = DateTime.UtcNow
                };
                upSyncLog.FileName = upSyncLog.Id + ".json";
                SaveUpSyncFile(upSyncLog, upSyncModel);
                await upSyncService.CreateUpSyncLog(upSyncLog);
            }

            // A log still in Initialize was never accepted by the server, so the file is sent
            // (again); an accepted one is only polled.
            if (upSyncLog.Status == UpSyncLogStatus.Initialize.ToString())
            {
                using (var stream = File.OpenRead(GetUpSyncFilePath(upSyncLog)))
                {
                    var initialized = await upSyncService.Initialize(upSyncLog, stream);
                    upSyncLog.Status = initialized?.Status ?? upSyncLog.Status;
                }

                if (upSyncLog.Status == UpSyncLogStatus.Initialize.ToString() || upSyncLog.Status == UpSyncLogStatus.Failed.ToString())
                {
                    // The server did not take the file: the log is closed and the data stays
                    // pending, to be built afresh on the next try.
                    await FailUpload(upSyncLog, upSyncModel, false);
                    return false;
                }

                await upSyncService.UpdateUpSyncLog(upSyncLog);
            }

            var result = await WaitForResult(upSyncLog);
            if (result == null)
            {
                // Still processing on the server: the log stays open and is polled the next time
                // this screen opens.
                AddError("Sync", ResourceLoader.GetString("SyncTimedOut"));
                return false;
            }

            if (result.Status != UpSyncLogStatus.Processed.ToString())
            {
                // The server processed the file and rejected it: each service rolls its part back.
                await FailUpload(upSyncLog, upSyncModel, true);
                return false;
            }

            var response = string.IsNullOrEmpty(result.Response)
                ? new UpSyncResponseModel()
                : JsonConvert.DeserializeObject<UpSyncResponseModel>(result.Response);
            await ProcessUpSyncResponse(response ?? new UpSyncResponseModel());

            upSyncLog.Status = UpSyncLogStatus.Processed.ToString();
            await upSyncService.UpdateUpSyncLog(upSyncLog);
            DeleteUpSyncFile(upSyncLog);

            // Changes made after the resumed upload was built are still pending: they go next.
            return isResumed ? await UploadPendingData() : true;
        }

        private async Task<UpSyncModel> BuildUpSyncModel()
        {
            var deviceId = platformService.GetDeviceId();
            var upSyncModel = new UpSyncModel
            {
                CreatedDeviceID = deviceId,
                DeviceId = deviceId,
                // The services add to these sections; only the fleet service makes its own.
                VehicleSyncModel = new VehicleSyncModel(),
                INSTASyncModel = new INSTASyncModel(),
                OOSTASyncModel = new OOSTASyncModel(),
                TMSensorSyncModel = new TMSensorSyncModel(),
                TrackerSyncModel = new TrackerSyncModel(),
                TOdometerReadingSyncModel = new TOdometerReadingSyncModel { TestOdometerReadings = new List<TestOdometerReading>() },
                TTrackedTireInspectionSyncModel = new TTrackedTireInspectionSyncModel()
            };

            await fleetService.SetUpdatedFleetsandFleetData(upSyncModel);
            await vehicleService.SetUpdatedVehiclesData(upSyncModel);
            await untrackedInspectionService.SetUpdatedINSTAData(upSyncModel);
            await scrappedInspectionService.SetUpdatedOOSTAData(upSyncModel);
            await tirematicsService.SetUpdatedTirematicsData(upSyncModel);
            await trackedTireService.SetUpdateTrackerData(upSyncModel);
            await testTrackedTireInspectionService.SetUpdatedOdometerData(upSyncModel);
            await testTrackedTireInspectionService.SetUpdatedTrackTireInspectionData(upSyncModel);

            var userFavourites = await userFavouriteService.GetUpdatedUserFavouritesAsync();
            if (userFavourites != null && userFavourites.Any())
            {
                upSyncModel.UserFavoriteSyncModel = new UserFavoriteSyncModel { UserFavourites = userFavourites };
            }

            return upSyncModel;
        }

        private async Task<UpSyncLog> WaitForResult(UpSyncLog upSyncLog)
        {
            for (var poll = 0; poll < MaxResultPolls; poll++)
            {
                var result = await upSyncService.UpSyncResponse(upSyncLog);
                if (result != null &&
                    (result.Status == UpSyncLogStatus.Processed.ToString() || result.Status == UpSyncLogStatus.Failed.ToString()))
                {
                    return result;
                }

                if (result != null && result.Status != upSyncLog.Status && !string.IsNullOrEmpty(result.Status))
                {
                    upSyncLog.Status = result.Status;
                    await upSyncService.UpdateUpSyncLog(upSyncLog);
                }

                await Task.Delay(ResultPollIntervalMilliseconds);
            }

            return null;
        }

        private async Task ProcessUpSyncResponse(UpSyncResponseModel response)
        {
            if (response.FleetProfileSyncResponseModel != null)
                await fleetService.DoProcessUpSyncResponse(response.FleetProfileSyncResponseModel);
            if (response.VehicleSyncResponseModel != null)
                await vehicleService.DoProcessUpSyncResponse(response.VehicleSyncResponseModel);
            if (response.INSTASyncResponseModel != null)
                await untrackedInspectionService.DoProcessUpSyncResponse(response.INSTASyncResponseModel);
            if (response.OOSTASyncResponseModel != null)
                await scrappedInspectionService.DoProcessUpSyncResponse(response.OOSTASyncResponseModel);
            if (response.TMSensorSyncResponseModel != null)
                await tirematicsService.DoProcessUpSyncResponse(response.TMSensorSyncResponseModel);
            if (response.TrackerSyncResponseModel != null)
                await trackedTireService.DoProcessUpSyncResponse(response.TrackerSyncResponseModel);
            if (response.TOdometerReadingSyncResponseModel != null)
                await testTrackedTireInspectionService.DoProcessOdometerUpSyncResponse(response.TOdometerReadingSyncResponseModel);
            if (response.TTrackedTireInspectionSyncResponseModel != null)
                await testTrackedTireInspectionService.DoProcessTestTrackedTireInspectionUpSyncResponse(response.TTrackedTireInspectionSyncResponseModel);

            foreach (var favourite in response.UserFavoriteSyncResponseModel?.UserFavouriteResponses ?? new List<UserFavouriteResponseModel>())
            {
                if (favourite.IsSuccess && favourite.UserFavourite != null)
                {
                    await userFavouriteService.ReplaceNewWithActualUserFavouriteAsync(favourite.LocalRecordId, favourite.UserFavourite.Id);
                }
            }

            // Photo logs the server has accepted come back as Initialize, ready for the photo
            // upload.
            foreach (var photoUploadLog in response.PhotoUploadSyncModelResponseModel?.PhotoUploadLogs ?? new List<PhotoUploadLog>())
            {
                await photoUploadService.UpdateUnSyncPhotoAsync(photoUploadLog);
            }
        }

        /// <summary>
        /// Closes the log. Only an upload the server rejected is rolled back through the services
        /// (records made on the device are dropped, the others are no longer pending); one that
        /// never reached the server leaves the data pending.
        /// </summary>
        private async Task FailUpload(UpSyncLog upSyncLog, UpSyncModel upSyncModel, bool rollBack)
        {
            upSyncLog.Status = UpSyncLogStatus.Failed.ToString();
            await upSyncService.UpdateUpSyncLog(upSyncLog);
            DeleteUpSyncFile(upSyncLog);
            AddError("Sync", ResourceLoader.GetString("SyncIncomplete"));

            if (!rollBack)
            {
                return;
            }

            if (upSyncModel.FleetProfileSyncModel != null)
                await fleetService.ProcessUpSyncFailed(upSyncModel.FleetProfileSyncModel);
            if (upSyncModel.VehicleSyncModel != null)
                await vehicleService.ProcessUpSyncFailed(upSyncModel.VehicleSyncModel);
            if (upSyncModel.INSTASyncModel != null)
                await untrackedInspectionService.ProcessUpSyncFailed(upSyncModel.INSTASyncModel);
            if (upSyncModel.OOSTASyncModel != null)
                await scrappedInspectionService.ProcessUpSyncFailed(upSyncModel.OOSTASyncModel);
            if (upSyncModel.TrackerSyncModel != null)
                await trackedTireService.ProcessUpSyncFailed(upSyncModel.TrackerSyncModel);
            if (upSyncModel.TOdometerReadingSyncModel != null)
                await testTrackedTireInspectionService.ProcessUpSyncFailed(upSyncModel.TOdometerReadingSyncModel);
            if (upSyncModel.TTrackedTireInspectionSyncModel != null)
                await testTrackedTireInspectionService.ProcessUpSyncFailed(upSyncModel.TTrackedTireInspectionSyncModel);
            if (upSyncModel.UserFavoriteSyncModel != null)
                await userFavouriteService.ProcessUpSyncFailed(upSyncModel.UserFavoriteSyncModel);
        }

        /// <summary>
        /// Sends the photos whose logs are ready, then the photos queued by the older per-record
        /// path.
        /// </summary>
        private async Task UploadPhotos()
        {
            try
            {
                await photoUploadService.ProcessUnsyncPhotosAsync();
#pragma warning disable CS0618
                await unSyncPhotoService.ProcessUnsyncPhotosAsync();
#pragma warning restore CS0618
            }
            catch (NoInternetConnectionException)
            {
                throw;
            }
            catch (Exception exception)
            {
                analyticsService.TrackError(exception);
                AddError("Photos", ResourceLoader.GetString("SyncIncomplete"));
            }
        }

        /// <summary>
        /// A group made on the device gets its server id in the upload, and the up-sync reply
        /// handling stores that id in the session; the report is asked for that id.
        /// </summary>
        private async Task<bool> SendYardCheckReport()
        {
            if (sessionService.ContainsKey<int>(InspectionGroupSessionKey))
            {
                yardCheckReportRequest.UntrackedVehicleInspectionGroupId = (await sessionService.Get<int>(InspectionGroupSessionKey)).ToString();
            }

            // Looked up only here, so the many uploads that send no report do not need it.
            var reportGenerator = DependencyManager.Resolve<IReportGenerator>();
            if (reportGenerator == null)
            {
                return false;
            }

            dialogManager.SetSyncBusyIndicatorContent(ResourceLoader.GetString("GeneratingReport"), ResourceLoader.GetString("PleaseWait"), string.Empty);
            return await reportGenerator.SendYardCheckReport(yardCheckReportRequest);
        }

        private async Task DownloadSelectedFleet()
        {
            if (!sessionService.ContainsKey<int>(SelectedFleetSessionKey))
            {
                return;
            }

            var fleetId = await sessionService.Get<int>(SelectedFleetSessionKey);
            if (fleetId == 0)
            {
                return;
            }

            downSyncService.LoadingTextUpdated += OnDownSyncLoadingTextUpdated;
            try
            {
                await downSyncService.SyncFleet(fleetId);
            }
            catch (Exception exception)
            {
                analyticsService.TrackError(exception);
                AddError("Download", ResourceLoader.GetString("ErrorDownloadingContents"));
            }
            finally
            {
                downSyncService.LoadingTextUpdated -= OnDownSyncLoadingTextUpdated;
            }
        }

        private void OnDownSyncLoadingTextUpdated(object sender, string text)
        {
            dialogManager.SetSyncBusyIndicatorContent(ResourceLoader.GetString("Syncing"), text, string.Empty);
        }

        private async Task<bool> IsLogOutRequested()
        {
            return sessionService.ContainsKey<bool>(LogOutSessionKey) && await sessionService.Get<bool>(LogOutSessionKey);
        }

        /// <summary>
        /// Same order as the direct logout of the main and fleet pages: sign out, reset the
        /// modules, then show login.
        /// </summary>
        private async Task LogOut()
        {
            await sessionService.Remove(LogOutSessionKey);
            await accountService.Logout();
            DependencyManager.Resolve<IModuleManager>()?.ResetModuleManager();
            await navigationService.Close(this, true);
            await navigationService.Navigate<LoginPageViewModel>();
        }

        /// <summary>
        /// Reached through the close button, shown only once there are errors. A pending logout
        /// is dropped, since the data it waited for was not sent.
        /// </summary>
        private async Task DoGoBack()
        {
            if (sessionService.ContainsKey<bool>(LogOutSessionKey))
            {
                await sessionService.Remove(LogOutSessionKey);
            }

            await navigationService.Close(this, !HasErrors);
        }

        private void AddError(string key, string message)
        {
            Errors[key] = message;
            RaisePropertyChanged(() => HasErrors);
            onErrorListUpdated?.Invoke(this, EventArgs.Empty);
        }

        private static string GetUpSyncFilePath(UpSyncLog upSyncLog)
        {
            var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), UpSyncFolder);
            return Path.Combine(folder, upSyncLog.FileName ?? upSyncLog.Id + ".json");
        }

        private static void SaveUpSyncFile(UpSyncLog upSyncLog, UpSyncModel upSyncModel)
        {
            var path = GetUpSyncFilePath(upSyncLog);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, JsonConvert.SerializeObject(upSyncModel));
        }

        private static void DeleteUpSyncFile(UpSyncLog upSyncLog)
        {
            var path = GetUpSyncFilePath(upSyncLog);
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }
    }
}
