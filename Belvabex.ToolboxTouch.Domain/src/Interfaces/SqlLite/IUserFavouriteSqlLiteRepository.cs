/*
 * Declares the local SQLite store for a user's favourite fleets and depots. It covers reads by
 * user, marking a fleet or depot as a favourite, and removal. Its sync members report pending
 * changes, list updated rows, save incoming ones and swap one id for another.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Belvabex.ToolboxTouch.Domain.Model;

namespace Belvabex.ToolboxTouch.Domain.Interfaces.SqlLite
{
    public interface IUserFavouriteSqlLiteRepository
    {
        Task<UserFavourite> GetUserFavouriteForFleet(User user, int fleetId);
        Task<List<UserFavourite>> GetAllUserFavourites(User user);

        Task<UserFavourite> SetFleetAsUserFavourite(User user, int fleetId);
        Task<UserFavourite> SetDepotAsUserFavourite(User user, int depotId);
        Task RemoveUserFavourite(UserFavourite userFavourite);
        
        Task<bool> IsSyncUpRequiredAsync();
        Task<List<UserFavourite>> GetUpdatedUserFavourites();
        Task SaveUserFavourites(IEnumerable<UserFavourite> userFavourites);
        Task ReplaceNewWithActualUserFavouriteAsync(int existingId, int newId);
        Task DeleteUserFavourites(int userFavouriteId);
    }
}
