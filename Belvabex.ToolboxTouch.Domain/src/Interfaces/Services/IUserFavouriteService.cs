/*
 * Declares the user favourite contract: downloading favourites, reading them per user or per user
 * and fleet, marking a fleet or depot as favourite, and removing one. Its sync-up members return
 * Result lists, list updated items, swap an existing id for a new one and take a
 * UserFavoriteSyncModel on failure.
 */
using Belvabex.ToolboxTouch.Domain.Model;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Belvabex.ToolboxTouch.Domain.Interfaces.Services
{
    public interface IUserFavouriteService
    {
        Task DownloadUserFavourites();
        Task<UserFavourite> GetUserFavouriteForFleet(User user, int fleetId);
        Task<List<UserFavourite>> GetAllUserFavourites(User user);
        Task<UserFavourite> SetFleetAsUserFavourite(User user, int fleetId);
        Task<UserFavourite> SetDepotAsUserFavourite(User user, int depotId);
        Task RemoveUserFavourite(UserFavourite userFavourite);

        Task<bool> IsSyncUpRequiredAsync();

        Task<List<Result>> DoSyncUpUserFavouritesAsync();
        Task<List<UserFavourite>> GetUpdatedUserFavouritesAsync();
        Task ReplaceNewWithActualUserFavouriteAsync(int existingId, int newId);
        Task ProcessUpSyncFailed(UserFavoriteSyncModel userFavoriteSyncModel);

    }
}
