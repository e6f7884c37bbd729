/*
 * Keeps a user's favourite fleets and depots in a local SQLite table and tracks which rows still
 * need syncing. Every method first calls VerifyTableAndGetConnection to get a connection for the
 * table. New favourites get negative ids from GetNextId, and every change sets IsUpdated.
 * GetUpdatedUserFavourites collects the rows that have IsUpdated set.
 * ReplaceNewWithActualUserFavouriteAsync later moves a row to its permanent id, and
 * SaveUserFavourites overwrites rows by id. Removal through RemoveUserFavourite is soft, so a
 * removed favourite can come back.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Belvabex.ToolboxTouch.Domain.Enums;
using Belvabex.ToolboxTouch.Domain.Interfaces.SqlLite;
using Belvabex.ToolboxTouch.Domain.Model;

namespace Belvabex.ToolboxTouch.Infrastructure.SqlLite
{
    public class UserFavouriteSqlLiteRepository : BaseSqlLiteRepository, IUserFavouriteSqlLiteRepository
    {
        /// <summary>
        /// The namespace code is the enum member's name.
        /// </summary>
        private readonly string userFavouriteComponent = CodeNamespaces.UserFavourites.ToString();
        /// <summary>
        /// The "D" format stores the enum's integer value as text rather than its name, so
        /// Component holds that number as a string.
        /// </summary>
        private readonly string fleetComponentValue = CodeNamespaceValues.Fleet.ToString("D");
        private readonly string depotComponentValue = CodeNamespaceValues.Depot.ToString("D");

        /// <summary>
        /// Rows marked deleted are skipped, and null is returned when no live favourite matches.
        /// </summary>
        public async Task<UserFavourite> GetUserFavouriteForFleet(User user, int fleetId)
        {
            var connection = await VerifyTableAndGetConnection<UserFavourite>();
            var userFavourite = await connection.Table<UserFavourite>()
                .FirstOrDefaultAsync(favourite => favourite.UserId == user.UserId
                    && favourite.Component == fleetComponentValue
                    && favourite.Value == fleetId
                    && favourite.IsDeleted != true);
            return userFavourite;
        }

        /// <summary>
        /// Fleet and depot rows are both returned, soft-deleted rows are excluded, and the result
        /// is an empty list when nothing matches.
        /// </summary>
        public async Task<List<UserFavourite>> GetAllUserFavourites(User user)
        {
            var connection = await VerifyTableAndGetConnection<UserFavourite>();
            var favourites = await connection.Table<UserFavourite>()
                .Where(favourite => favourite.UserId == user.UserId 
                    && (favourite.Component == fleetComponentValue || favourite.Component == depotComponentValue)
                    && favourite.IsDeleted != true)
                .ToListAsync();

            return favourites;
        }

        public Task<UserFavourite> SetFleetAsUserFavourite(User user, int fleetId)
        {
            return SetUserFavourite(user, fleetId, fleetComponentValue);
        }

        public Task<UserFavourite> SetDepotAsUserFavourite(User user, int depotId)
        {
            return SetUserFavourite(user, depotId, depotComponentValue);
        }

        /// <summary>
        /// The row stays in the table. IsUpdated makes GetUpdatedUserFavourites pick the removal
        /// up, and SetUserFavourite can later revive the row.
        /// </summary>
        public async Task RemoveUserFavourite(UserFavourite userFavourite)
        {
            var connection = await VerifyTableAndGetConnection<UserFavourite>();
            userFavourite.IsDeleted = true;
            userFavourite.IsUpdated = true;
            await connection.UpdateAsync(userFavourite);
        }

        /// <summary>
        /// Every row with IsUpdated set counts, deleted or not, so a single pending change makes
        /// this true.
        /// </summary>
        public async Task<bool> IsSyncUpRequiredAsync()
        {
            var connection = await VerifyTableAndGetConnection<UserFavourite>();

            var favourites = await connection.Table<UserFavourite>()
                .CountAsync(x => x.IsUpdated);
                
            return favourites > 0;
        }

        /// <summary>
        /// Soft-deleted rows are returned here as well, so their removals are included with the
        /// other changes.
        /// </summary>
        public async Task<List<UserFavourite>> GetUpdatedUserFavourites()
        {
            var connection = await VerifyTableAndGetConnection<UserFavourite>();

            var favourites = await connection.Table<UserFavourite>()
                .Where(x => x.IsUpdated)
                .ToListAsync();

            return favourites;
        }

        /// <summary>
        /// Rows are matched by Id. An existing row is deleted before the insert, which stops the
        /// insert from colliding with the same key. An empty sequence changes nothing.
        /// </summary>
        public async Task SaveUserFavourites(IEnumerable<UserFavourite> userFavourites)
        {
            var connection = await VerifyTableAndGetConnection<UserFavourite>();

            foreach (var userFavourite in userFavourites)
            {
                var currentUserFav = await connection.FindAsync<UserFavourite>(userFavourite.Id);
                if (currentUserFav != null) 
                {
                    await connection.DeleteAsync(currentUserFav);
                }
                await connection.InsertAsync(userFavourite);
            }
        }

        /// <summary>
        /// The key can't be changed with UpdateAsync because UpdateAsync finds the row by that key,
        /// so the row is deleted and inserted again under newId. Clearing IsUpdated keeps the row
        /// out of the next set of pending changes.
        /// </summary>
        public async Task ReplaceNewWithActualUserFavouriteAsync(int existingId, int newId)
        {
            var connection = await VerifyTableAndGetConnection<UserFavourite>();
            var existingUserFavourite = await connection.FindAsync<UserFavourite>(existingId);

            await connection.DeleteAsync(existingUserFavourite);

            existingUserFavourite.Id = newId;
            existingUserFavourite.IsUpdated = false;

            await connection.InsertAsync(existingUserFavourite);
        }

        /// <summary>
        /// The lookup does not filter on IsDeleted. That way a favourite that was removed before is
        /// revived, not inserted twice. Both branches set IsUpdated, so the change counts as
        /// pending.
        /// </summary>
        private async Task<UserFavourite> SetUserFavourite(User user, int id, string componentValue)
        {
            var connection = await VerifyTableAndGetConnection<UserFavourite>();
            var userFavourite = await connection.Table<UserFavourite>()
                .FirstOrDefaultAsync(favourite => favourite.UserId == user.UserId
                    && favourite.CodeNamespaceCode == userFavouriteComponent
                    && favourite.Component == componentValue
                    && favourite.Value == id);

            if (userFavourite != null)
            {
                userFavourite.IsDeleted = false;
                userFavourite.IsUpdated = true;
                await connection.UpdateAsync(userFavourite);
            }
            else
            {
                userFavourite = new UserFavourite
                {
                    Id = await GetNextId<UserFavourite>(),
                    UserId = user.UserId,
                    CodeNamespaceCode = userFavouriteComponent,
                    Component = componentValue,
                    Value = id,
                    IsUpdated = true
                };
                await connection.InsertAsync(userFavourite);
            }
            
            return userFavourite;
        }

        /// <summary>
        /// Local ids go down from -1. For example, if the lowest negative id is -3, the next id is
        /// -4. An empty table, or one with no negative ids, gives -1.
        /// </summary>
        private async Task<int> GetNextId<T>() where T : UserFavourite, new()
        {
            var connection = await VerifyTableAndGetConnection<T>();
            var tableItemsCount = await connection.Table<T>().CountAsync();

            if (tableItemsCount > 0)
            {
                var item = await connection.Table<T>().Where(x => x.Id < 0).OrderBy(x => x.Id).FirstOrDefaultAsync();
                return (item != null) ? (item.Id - 1) : -1;
            }

            return -1;
        }

        /// <summary>
        /// This is a hard delete with no IsUpdated flag, unlike RemoveUserFavourite. An unknown id
        /// is ignored.
        /// </summary>
        public async Task DeleteUserFavourites(int userFavouriteId)
        {
            var connection = await VerifyTableAndGetConnection<UserFavourite>();
            var existingUserFavourite = await connection.FindAsync<UserFavourite>(userFavouriteId);

            if (existingUserFavourite != null)
            {
                await connection.DeleteAsync(existingUserFavourite);
            }
        }
    }
}
