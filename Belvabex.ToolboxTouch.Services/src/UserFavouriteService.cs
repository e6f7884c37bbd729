/*
 * Manages user favourites for fleets and depots. Reads and edits go to the local SQLite
 * repository, and the server copy is exchanged through the HTTP repository. DownloadUserFavourites
 * saves the server list locally. DoSyncUpUserFavouritesAsync uploads each locally updated
 * favourite, swaps a successful record's local id for the id the server returns, and collects the
 * failures. ProcessUpSyncFailed rolls failed items back: records with a negative id are deleted,
 * and the rest are saved again with IsUpdated cleared.
 */
using System.Collections.Generic;
using Belvabex.ToolboxTouch.Domain.Exceptions;
using Belvabex.ToolboxTouch.Domain.Interfaces.Http;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Interfaces.SqlLite;
using Belvabex.ToolboxTouch.Domain.Model;
using System.Threading.Tasks;

namespace Belvabex.ToolboxTouch.Services
{
    public class UserFavouriteService : IUserFavouriteService
    {
        private readonly IUserFavouriteSqlLiteRepository userFavouriteSqlLiteRepository;
        private readonly IUserFavouriteHttpRepository userFavouriteHttpRepository;

        public UserFavouriteService(IUserFavouriteSqlLiteRepository userFavouriteSqlLiteRepository, IUserFavouriteHttpRepository userFavouriteHttpRepository)
        {
            this.userFavouriteSqlLiteRepository = userFavouriteSqlLiteRepository;
            this.userFavouriteHttpRepository = userFavouriteHttpRepository;
        }

        /// <summary>
        /// Fetches the server list and saves it locally with no network check here. Any failure
        /// from the HTTP call propagates before the local store is touched.
        /// </summary>
        public async Task DownloadUserFavourites()
        {
            var userFavourites = await this.userFavouriteHttpRepository.GetUserFavourites();
            await this.userFavouriteSqlLiteRepository.SaveUserFavourites(userFavourites);
        }

        public Task<UserFavourite> GetUserFavouriteForFleet(User user, int fleetId)
        {
            return this.userFavouriteSqlLiteRepository.GetUserFavouriteForFleet(user, fleetId);
        }

        public Task<List<UserFavourite>> GetAllUserFavourites(User user)
        {
            return this.userFavouriteSqlLiteRepository.GetAllUserFavourites(user);
        }

        public Task<UserFavourite> SetFleetAsUserFavourite(User user, int fleetId)
        {
            return this.userFavouriteSqlLiteRepository.SetFleetAsUserFavourite(user, fleetId);
        }

        public Task<UserFavourite> SetDepotAsUserFavourite(User user, int depotId)
        {
            return this.userFavouriteSqlLiteRepository.SetDepotAsUserFavourite(user, depotId);
        }

        public Task RemoveUserFavourite(UserFavourite userFavourite)
        {
            return this.userFavouriteSqlLiteRepository.RemoveUserFavourite(userFavourite);
        }
        public async Task<bool> IsSyncUpRequiredAsync()
        {
            return await this.userFavouriteSqlLiteRepository.IsSyncUpRequiredAsync();
        }

        /// <summary>
        /// Uploads run one at a time, and a failed upload does not stop the loop. The variable
        /// named tireLocation holds a UserFavourite. Only error results are returned, so an empty
        /// list means every pending favourite uploaded, or that none was pending.
        /// </summary>
        public async Task<List<Result>> DoSyncUpUserFavouritesAsync()
        {
            // get unsynced user favourites
            var syncFleetFavouriteList = await GetUpdatedUserFavouritesAsync();

            // keep track of failed sync
            List<Result> errorResults = new List<Result>();

            // upload FleetFavourite to server
            foreach (var tireLocation in syncFleetFavouriteList)
            {
                // upload
                var result = await this.userFavouriteHttpRepository.UploadUserFavourite(tireLocation);
                // check for errors
                if (result.HasError)
                {
                    // A failed record keeps its local id and state, so it remains available for
                    // ProcessUpSyncFailed or a later attempt.
                    errorResults.Add(result);
                }
                else
                {
                    // Swaps the local id for the server-assigned one. For example, a record with
                    // local id -3 that the server stores as 57 is replaced by id 57.
                    await ReplaceNewWithActualUserFavouriteAsync(tireLocation.Id, result.Id);
                }
            }

            return errorResults;
        }

        public async Task<List<UserFavourite>> GetUpdatedUserFavouritesAsync()
        {
            return await userFavouriteSqlLiteRepository.GetUpdatedUserFavourites();
        }

        public async Task ReplaceNewWithActualUserFavouriteAsync(int existingId, int newId)
        {
            await userFavouriteSqlLiteRepository.ReplaceNewWithActualUserFavouriteAsync(existingId, newId);
        }

        /// <summary>
        /// A null model is a no-op, and so is a model whose UserFavourites list is null.
        /// </summary>
        public async Task ProcessUpSyncFailed(UserFavoriteSyncModel userFavoriteSyncModel)
        {
            if (userFavoriteSyncModel == null)
            {
                return;
            }

            // check for null
            if (userFavoriteSyncModel.UserFavourites != null)
            {
                // A negative Id marks a favourite created locally that never received a server id,
                // so that record is deleted. Records with an Id of zero or more are kept and saved
                // back instead.
                foreach (UserFavourite userFavourite in userFavoriteSyncModel.UserFavourites)
                {
                    // check if UserFavoriteId is a new record
                    if (userFavourite.Id < 0)
                    {
                        // delete the new record
                        await userFavouriteSqlLiteRepository.DeleteUserFavourites(userFavourite.Id);
                    }
                    else
                    {
                        // update record
                        List<UserFavourite> updatedList = new List<UserFavourite>();
                        // Clears the updated flag and saves the item through the same
                        // SaveUserFavourites call used for downloads, wrapping it in a one-item
                        // list because that method takes a list.
                        userFavourite.IsUpdated = false;
                        updatedList.Add(userFavourite);
                        await userFavouriteSqlLiteRepository.SaveUserFavourites(updatedList);
                    }
                }
            }
        }
    }
}
