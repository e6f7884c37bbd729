/*
 * Coordinates uploading local changes to the server. It asks eight per-area checks whether
 * anything is waiting to be synced, and it stores and reads UpSyncLog records in the local SQLite
 * repository. The Initialize and UpSyncResponse calls go out through the HTTP sync repository only
 * while the platform reports a network connection; otherwise they throw
 * NoInternetConnectionException. Most methods pass straight through to one repository and add no
 * logic of their own.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Belvabex.ToolboxTouch.Domain.Exceptions;
using Belvabex.ToolboxTouch.Domain.Interfaces.Http;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Model;
using Belvabex.ToolboxTouch.Domain.Interfaces.Platform;
using Belvabex.ToolboxTouch.Domain.Interfaces.SqlLite;

namespace Belvabex.ToolboxTouch.Services
{
    public class UpSyncService : IUpSyncService
    {
        private readonly ISyncHttpRepository syncHttpRepository;
        private readonly IFleetService fleetService;
        private readonly IUntrackedInspectionService untrackedInspectionService;
        private readonly IVehicleService vehicleService;
        private readonly IScrappedInspectionService scrappedInspectionService;
        private readonly ITrackedTireService trackedTireService;
        private readonly IUserFavouriteService userFavouriteService;
        private readonly IPhotoUploadService photoUploadService;
        private readonly IPlatformService platformService;
        private readonly IUpSyncLogSqlLiteRepository upSyncLogSqlLiteRepository;

        public UpSyncService(ISyncHttpRepository _syncHttpRepository,
            IFleetService _fleetService,
            IUntrackedInspectionService _untrackedInspectionService,
            IVehicleService _vehicleService,
            IScrappedInspectionService _scrappedInspectionService,
            ITrackedTireService _trackedTireService,
            IUserFavouriteService _userFavouriteService,
            IPhotoUploadService photoUploadService,
            IPlatformService platformService,
            IUpSyncLogSqlLiteRepository upSyncLogSqlLiteRepository)
        {
            syncHttpRepository = _syncHttpRepository;
            fleetService = _fleetService;
            untrackedInspectionService = _untrackedInspectionService;
            vehicleService = _vehicleService;
            scrappedInspectionService = _scrappedInspectionService;
            trackedTireService = _trackedTireService;
            userFavouriteService = _userFavouriteService;
            this.photoUploadService = photoUploadService;
            this.platformService = platformService;
            this.upSyncLogSqlLiteRepository = upSyncLogSqlLiteRepository;
        }

        /// <summary>
        /// The stream and file name pass unchanged to the HTTP repository, and its string result is
        /// returned as is. Unlike Initialize and UpSyncResponse, this method checks no network
        /// connection first.
        /// </summary>
        public async Task<string> UploadUnsyncData(Stream fileStream, string fileName)
        {
            return await syncHttpRepository.UploadUnsyncData(fileStream, fileName);
        }

        /// <summary>
        /// The checks are joined with short-circuit ||, so they run one after another in the order
        /// written and stop at the first one that returns true. The later services are then never
        /// queried. The result is false only when all eight checks return false: fleet, untracked
        /// inspection, vehicle, tirematics sensor mapping, scrapped inspection, tracked tire, user
        /// favourite and photo upload.
        /// </summary>
        public async Task<bool> CheckForUnsyncDataAsync()
        {
            // check if there's any task needs to be sync
            return await fleetService.IsSyncUpRequiredAsync() ||
                await untrackedInspectionService.IsSyncUpRequiredAsync() ||
                await vehicleService.IsSyncUpRequiredAsync() ||
                await vehicleService.IsTirematicsSensorMappingSyncUpRequiredAsync() ||
                await scrappedInspectionService.IsSyncUpRequiredAsync() ||
                await trackedTireService.IsSyncUpRequiredAsync() ||
                await userFavouriteService.IsSyncUpRequiredAsync() ||
                await photoUploadService.IsSyncUpRequiredAsync();
        }

        /// <summary>
        /// Uses the same insert-or-update call as UpdateUpSyncLog, so creating a log whose id
        /// already exists updates that record instead of adding a second one.
        /// </summary>
        public async Task CreateUpSyncLog(UpSyncLog upSyncLog)
        {
            await upSyncLogSqlLiteRepository.InsertOrUpdateUpSyncLog(upSyncLog);
        }

        public async Task<UpSyncLog> GetUpSyncLogById(Guid id)
        {
            return await upSyncLogSqlLiteRepository.GetUpSyncLogById(id);
        }

        public async Task<UpSyncLog> GetUpSyncLogByInitialize()
        {
            return await upSyncLogSqlLiteRepository.GetUpSyncLogByInitialize();
        }

        public async Task<UpSyncLog> GetUpSyncLogByProcessing()
        {
            return await upSyncLogSqlLiteRepository.GetUpSyncLogByProcessing();
        }

        /// <summary>
        /// The network check runs before any request is sent. When there is no connection, the
        /// method throws instead of returning null, so callers must handle
        /// NoInternetConnectionException.
        /// </summary>
        public async Task<UpSyncLog> Initialize(UpSyncLog upSyncLog, Stream stream)
        {
            if (await platformService.IsConnectedToNetwork())
            {
                return await syncHttpRepository.Initialize(upSyncLog, stream);
            }
            throw new NoInternetConnectionException();
        }

        /// <summary>
        /// Behaves exactly like CreateUpSyncLog, since both go through InsertOrUpdateUpSyncLog.
        /// </summary>
        public async Task UpdateUpSyncLog(UpSyncLog upSyncLog)
        {
            await upSyncLogSqlLiteRepository.InsertOrUpdateUpSyncLog(upSyncLog);
        }

        /// <summary>
        /// Applies the same connectivity guard as Initialize, then returns the log that the HTTP
        /// repository returns.
        /// </summary>
        public async Task<UpSyncLog> UpSyncResponse(UpSyncLog upSyncLog)
        {
            if (await platformService.IsConnectedToNetwork())
            {
                return await syncHttpRepository.UpSyncResponse(upSyncLog);
            }
            throw new NoInternetConnectionException();
        }
    }
}
