using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;
using Belvabex.ToolboxTouch.Domain.Interfaces.SqlLite;
using Belvabex.ToolboxTouch.Domain.Model;
using Belvabex.ToolboxTouch.Domain.Data;

namespace Belvabex.ToolboxTouch.Infrastructure.SqlLite
{
    /// <summary>
    /// FleetRetread Sqlite Repository
    /// </summary>
    public partial class FleetSqlLiteRepository : BaseSqlLiteRepository, IFleetSqlLiteRepository
    {
      
        /// <summary>
        /// Get Fleet Visits by fleet id
        /// </summary>
        /// <param name="fleetId"></param>
        /// <returns></returns>
        public async Task<List<FleetVisit>> GetFleetVisitsByIdAsync(int fleetId)
        {
            IToolboxAsyncSqliteConnection conn = await VerifyTableAndGetConnection<FleetVisit>();
            // Soft-deleted visits are left out, and the rest are ordered by deadline with the
            // earliest first.
            return await conn.Table<FleetVisit>().Where(x => x.IsDeleted == false && x.FleetId == fleetId).OrderBy(x => x.Deadline).ToListAsync();
        }

        /// <summary>
        /// Get a FleetRetread By Id
        /// </summary>
        /// <param name="fleetRetreadId"></param>
        /// <returns></returns>
        public async Task<FleetRetread> GetFleetRetreadByIdAsync(int fleetRetreadId)
        {
            IToolboxAsyncSqliteConnection conn = await VerifyTableAndGetConnection<FleetRetread>();
            return await conn.Table<FleetRetread>().FirstOrDefaultAsync(x => x.Id == fleetRetreadId);
        }

        /// <summary>
        /// Get a FleetNewTire By Id
        /// </summary>
        /// <param name="fleetNewTireId"></param>
        /// <returns></returns>
        public async Task<FleetNewTire> GetFleetNewTireByIdAsync(int fleetNewTireId)
        {
            IToolboxAsyncSqliteConnection conn = await VerifyTableAndGetConnection<FleetNewTire>();
            return await conn.Table<FleetNewTire>().FirstOrDefaultAsync(x => x.Id == fleetNewTireId);
        }       

        /// <summary>
        /// Get a Depot by Id
        /// </summary>
        /// <param name="fleetDepotId"></param>
        /// <returns></returns>
        public async Task<Depot> GetFleetDepotsByIdAsync(int fleetDepotId)
        {
            IToolboxAsyncSqliteConnection conn = await VerifyTableAndGetConnection<Depot>();
            return await conn.Table<Depot>().FirstOrDefaultAsync(x => x.Id == fleetDepotId);
        }       

        /// <summary>
        /// Get next fleet retread id to create new
        /// </summary>
        /// <returns></returns>
        public async Task<int> GetNextNewFleetRetreadIdAsync()
        {
            //Get the connection as we are performing multiple sql operations
            var connection = await VerifyTableAndGetConnection<FleetRetread>();
            // Local-only retread rows get negative ids so they never clash with server ids, which
            // are assumed positive. An empty table always starts the sequence at -1.
            if(await connection.Table<FleetRetread>().CountAsync() > 0)
            {
                // Ordering ascending puts the most negative id first, so subtracting one gives the
                // next free id below it. For example, existing ids -1, -3 and 12 return -4.
                FleetRetread fleetRetread = await connection.Table<FleetRetread>().Where(x => x.Id < 0).OrderBy(x => x.Id).FirstOrDefaultAsync();
                if (fleetRetread != null)
                {
                    return fleetRetread.Id - 1;
                }
                else
                {
                    // The table has rows but none are negative, so the first local id is -1.
                    return -1;
                }
            }
            else
            {
                return -1;
            }            
        }

        /// <summary>
        /// Does fleet retread already exist locally
        /// </summary>
        /// <param name="fleetRetread"></param>
        /// <returns></returns>
        public async Task<bool> IsFleetRetreadExistOnLocallyAsync(FleetRetread fleetRetread)
        {
            IToolboxAsyncSqliteConnection conn = await VerifyTableAndGetConnection<FleetRetread>();
            // The row with the same id is excluded so that saving an existing record is not
            // flagged as a duplicate of itself. Only the first match on fleet and product is
            // needed to answer.
            var item = await conn.Table<FleetRetread>().FirstOrDefaultAsync(x => x.FleetId == fleetRetread.FleetId && x.RetreadProductId == fleetRetread.RetreadProductId && x.Id != fleetRetread.Id);
            if(item != null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Get the New Tire Product by fleet new tire id
        /// </summary>
        /// <param name="fleetNewTireId"></param>
        /// <returns></returns>
        public async Task<NewTireProduct> GetNewTireProductByFleetNewTireIdAsync(int fleetNewTireId)
        {
            NewTireProduct tireProduct = null;

            //Get the connection as we are performing multiple sql operations
            var connection = await VerifyTablesAndGetConnection<FleetNewTire, NewTireProduct>();

            // When no fleet new tire has this id, the product lookup is skipped and null is
            // returned.
            FleetNewTire fleetNewTire = await connection.Table<FleetNewTire>().FirstOrDefaultAsync(x => x.Id == fleetNewTireId);
            if (fleetNewTire != null)
            {
                var newTireProductId = fleetNewTire.NewTireProductId;
                tireProduct = await connection.Table<NewTireProduct>().FirstOrDefaultAsync(x => x.Id == newTireProductId);
            }

            return tireProduct;
        }

        /// <summary>
        /// Get the FleetNewTire by New Tire Product id
        /// </summary>
        /// <returns>The fleet new tire by new tire product identifier.</returns>
        /// <param name="newTireProductId">New tire product identifier.</param>
        public async Task<FleetNewTire> GetFleetNewTireByNewTireProductIdAsync(int newTireProductId, int fleetId)
        {
            FleetNewTire fleetNewTire = null;
            var connection = await VerifyTablesAndGetConnection<NewTireProduct, FleetNewTire>();
            // The product must exist locally first. When it does not, null is returned even if a
            // fleet new tire row still points at that id.
            var tireProduct = await connection.Table<NewTireProduct>().FirstOrDefaultAsync(x => x.Id == newTireProductId);
            if (tireProduct != null)
            {
                // A product can belong to several fleets, so the fleet id narrows the result to
                // this fleet's row.
                fleetNewTire = await connection.Table<FleetNewTire>().FirstOrDefaultAsync(x => x.NewTireProductId == newTireProductId && x.FleetId == fleetId);
            }

            return fleetNewTire;
        }

        /// <summary>
        /// Get the Retread Product by fleet retread id
        /// </summary>
        /// <param name="fleetRetreadId"></param>
        /// <returns></returns>
        public async Task<RetreadProduct> GetRetreadProductByFleetRetreadIdAsync(int fleetRetreadId)
        {
            RetreadProduct retreadProduct = null;

            //Get the connection as we are performing multiple sql operations
            var connection = await VerifyTablesAndGetConnection<FleetRetread, RetreadProduct>();

            // When no fleet retread has this id, the product lookup is skipped and null is
            // returned.
            FleetRetread fleetRetread = await connection.Table<FleetRetread>().FirstOrDefaultAsync(x => x.Id == fleetRetreadId);
            if (fleetRetread != null)
            {
                var retreadProductId = fleetRetread.RetreadProductId;
                retreadProduct = await connection.Table<RetreadProduct>().FirstOrDefaultAsync(x => x.Id == retreadProductId);
            }

            return retreadProduct;
        }
        
        /// <summary>
        /// GetFleetByDepotId
        /// </summary>
        /// <returns>The fleet by depot</returns>
        /// <param name="depotId">Depot identifier.</param>
        public async Task<Fleet> GetFleetByDepotAsync(int? depotId)
        {
            //Get the connection as we are performing multiple sql operations
            var connection = await VerifyTablesAndGetConnection<Depot, Fleet>();
            // A null depotId matches no row, and a depot that is not found returns null.
            Depot depot = await connection.Table<Depot>().FirstOrDefaultAsync(x => x.Id == depotId);
            if (depot == null)
            {
                return null;
            }
            // The id is copied into a local so the query expression compares against a plain value
            // rather than a member of the depot object.
            int fleetId = depot.FleetId;
            return await connection.Table<Fleet>().FirstOrDefaultAsync(x => x.Id == fleetId);
        }

        /// <summary>
        /// Get the Country by depotId
        /// </summary>
        /// <returns>The country by depot</returns>
        /// <param name="depotId">Depot identifier.</param>
        public async Task<Country> GetCountryByDepotAsync(int? depotId)
        {
            //Get the connection as we are performing multiple sql operations
            var connection = await VerifyTablesAndGetConnection<Depot, Fleet, Country>();
            // As in the fleet lookup, a missing depot returns null.
            var depot = await connection.Table<Depot>().FirstOrDefaultAsync(x => x.Id == depotId);
            if (depot == null)
            {
                return null;
            }
            // The depot's own country takes priority. Only when it is null is the country of the
            // depot's fleet used, and a missing fleet leaves the country id null.
            var countryId = depot.CountryId ?? //if countryid is null
                            (await connection.Table<Fleet>().FirstOrDefaultAsync(x => x.Id == depot.FleetId))?.CountryId;
            // Returns null when the resolved country id has no local row, or when both the depot
            // and fleet country ids are null.
            return await connection.Table<Country>().FirstOrDefaultAsync(x => x.Id == countryId);
        }

        /// <summary>
        /// Deletes Fleet from local database.
        /// </summary>
        /// <returns>The delete fleet async.</returns>
        /// <param name="fleetId">Fleet identifier.</param>
        public async Task<int> DeleteFleetAsync(int fleetId)
        {
            // Zero is returned when no fleet matches. Otherwise the value is the row count
            // reported by the delete.
            int result = 0;

            //Get the connection as we are performing multiple sql operations
            var connection = await VerifyTableAndGetConnection<Fleet>();
            Fleet fleetItem = await connection.Table<Fleet>().FirstOrDefaultAsync(x => x.Id == fleetId);

            if (fleetItem != null)
            {
                // Only the fleet row is removed here. Its depots, vehicles and visits are not
                // touched by this method.
                result = await connection.DeleteAsync(fleetItem);
            }

            return result;
        }

        /// <summary>
        /// Get FleetNewTire product name
        /// </summary>
        /// <returns>Product name</returns>
        /// <param name="fleetNewTireId">Fleet new tire identifier.</param>
        public async Task<string> GetFleetNewTireProductNameAsync(int fleetNewTireId)
        {
            // Null, not an empty string, signals that no fleet new tire was found.
            string productName = null;
            var connection = await VerifyTableAndGetConnection<FleetNewTire>();
            FleetNewTire fleetNewTire = await connection.Table<FleetNewTire>().FirstOrDefaultAsync(x => x.Id == fleetNewTireId);
            if (fleetNewTire != null)
            {
                productName = fleetNewTire.ProductName;
            }

            return productName;
        }

        /// <summary>
        /// Gets retread brand   
        /// </summary>
        /// <param name="brandId">Retread brand identifier.</param>
        public async Task<string> GetRetreadBrandByIdAsync(int brandId)
        {
            // Unlike the product name lookup, a missing brand yields an empty string rather than
            // null.
            string retreadBrandCode = string.Empty;
            var connection = await VerifyTableAndGetConnection<RetreadBrand>();
            RetreadBrand retreadBrand = await connection.Table<RetreadBrand>().FirstOrDefaultAsync(x => x.Id == brandId);
            if (retreadBrand != null)
            {
                retreadBrandCode = retreadBrand.Code;
            }

            return retreadBrandCode;
        }

        /// <summary>
        /// Deletes New Tire Product from local database.
        /// </summary>
        /// <returns>delete New Tire Product</returns>
        /// <param name="NewTireProductId">NewTireProduct identifier.</param>
        public async Task<int> DeleteNewTireProductLocallyAsync(int NewTireProductId)
        {
            // Zero is returned when the product is absent, so callers can tell a no-op from a real
            // delete.
            int result = 0;

            //Get the connection as we are performing multiple sql operations
            var connection = await VerifyTableAndGetConnection<NewTireProduct>();
            NewTireProduct newtireProduct = await connection.Table<NewTireProduct>().FirstOrDefaultAsync(x => x.Id == NewTireProductId);

            if (newtireProduct != null)
            {
                result = await connection.DeleteAsync(newtireProduct);
            }

            return result;
        }

        /// <summary>
        /// Deletes Retread Product from local database.
        /// </summary>
        /// <returns>delete Retread Product</returns>
        /// <param name="RetreadProductId">RetreadProduct identifier.</param>
        public async Task<int> DeleteRetreadProductLocallyAsync(int RetreadProductId)
        {
            // Zero is returned when the product is absent. Otherwise the value is the number of
            // rows deleted.
            int result = 0;

            //Get the connection as we are performing multiple sql operations
            var connection = await VerifyTableAndGetConnection<RetreadProduct>();
            RetreadProduct retreadProduct = await connection.Table<RetreadProduct>().FirstOrDefaultAsync(x => x.Id == RetreadProductId);

            if (retreadProduct != null)
            {
                result = await connection.DeleteAsync(retreadProduct);
            }

            return result;
        }

        /// <summary>
        /// save the Retread product with Offline Pending Changes
        /// </summary>
        /// <param name="retreadProduct"></param>
        /// <returns></returns>
        public async Task<bool> SaveRetreadProductLocallyAsync(RetreadProduct retreadProduct)
        {
            // Upsert by id: the existing row decides between update and insert, so callers need
            // not know whether the product is already stored.
            IToolboxAsyncSqliteConnection conn = await VerifyTableAndGetConnection<RetreadProduct>();
            //Get product from local database
            RetreadProduct product = await conn.Table<RetreadProduct>().FirstOrDefaultAsync(x => x.Id == retreadProduct.Id);
            if (product != null)
            {
                // Update writes the passed object rather than the fetched copy, so every column
                // takes the caller's values.
                return (await conn.UpdateAsync(retreadProduct)) > 0;
            }
            else
            {
                return (await conn.InsertAsync(retreadProduct)) > 0;
            }
        }

        /// <summary>
        /// Update newly inserted new tire product to actual new tire product while making api call and getting previous product  
        /// </summary>
        /// <param name="newlyInsertedNewTireProductId"></param>
        /// <param name="actualNewTireProductId"></param>
        /// <returns></returns>
        public async Task ReplaceNewWithActualNewTireProductPeindingAsync(int newlyInsertedNewTireProductId, int actualNewTireProductId)
        {
            IToolboxAsyncSqliteConnection conn = await VerifyTableAndGetConnection<NewTireProductpending>();
            // Several pending rows may share the temporary id, so all of them are collected and
            // each one is moved to the server id.
            var newTireProductpending = await conn.Table<NewTireProductpending>().Where(x => x.Id == newlyInsertedNewTireProductId).ToListAsync();
            if (newTireProductpending != null)
            {
                foreach (var item in newTireProductpending)
                {
                    // The id is the key being changed here, so the row under the old id is removed
                    // and stored again under the new one.
                    await conn.DeleteAsync(item);
                    item.Id = actualNewTireProductId;
                    //Update the New Tire Product to reflect matching new tire product with server 
                    await conn.InsertOrReplaceAsync(item);
                }
            }
        }

        /// <summary>
        /// Deletes New Tire Product Pending from local database.
        /// </summary>
        /// <returns>delete New Tire Product Pending</returns>
        /// <param name="NewTireProductPedningId">NewTireProductpending identifier.</param>
        public async Task<int> DeleteNewTireProductPedningLocallyAsync(int NewTireProductPedningId)
        {
            // Zero is returned when the pending row is absent.
            int result = 0;

            //Get the connection as we are performing multiple sql operations
            var connection = await VerifyTableAndGetConnection<NewTireProductpending>();
            NewTireProductpending newtireProduct = await connection.Table<NewTireProductpending>().FirstOrDefaultAsync(x => x.Id == NewTireProductPedningId);

            if (newtireProduct != null)
            {
                result = await connection.DeleteAsync(newtireProduct);
            }

            return result;
        }

        /// <summary>
        /// save the New Tire product Pending with Offline Pending Changes
        /// </summary>
        /// <param name="newTireProductPending"></param>
        /// <returns></returns>
        public async Task<bool> SaveNewTireProductPendingLocallyAsync(NewTireProductpending newTireProductPending)
        {
            // Upsert by id for pending new tire changes. It returns true when at least one row was
            // written.
            IToolboxAsyncSqliteConnection conn = await VerifyTableAndGetConnection<NewTireProductpending>();
            //Get product from local database
            NewTireProductpending product = await conn.Table<NewTireProductpending>().FirstOrDefaultAsync(x => x.Id == newTireProductPending.Id);
            if (product != null)
            {
                return (await conn.UpdateAsync(newTireProductPending)) > 0;
            }
            else
            {
                return (await conn.InsertAsync(newTireProductPending)) > 0;
            }
        }

        /// <summary>
        /// Update newly inserted Retread product to actual Retread product while making api call and getting previous product  
        /// </summary>
        /// <param name="newlyInsertedRetreadProductId"></param>
        /// <param name="actualRetreadProductId"></param>
        /// <returns></returns>
        public async Task ReplaceNewWithActualRetreadProductPendingAsync(int newlyInsertedRetreadProductId, int actualRetreadProductId)
        {
            IToolboxAsyncSqliteConnection conn = await VerifyTableAndGetConnection<RetreadProductPending>();
            // Every pending retread row carrying the temporary id is moved to the server id.
            var retreadProductpending = await conn.Table<RetreadProductPending>().Where(x => x.Id == newlyInsertedRetreadProductId).ToListAsync();
            if (retreadProductpending != null)
            {
                foreach (var item in retreadProductpending)
                {
                    // The primary key itself is reassigned here, so the row under the old id is
                    // removed and stored again under the new one.
                    await conn.DeleteAsync(item);
                    item.Id = actualRetreadProductId;
                    //Update the Retread Product to reflect matching retread product with server 
                    await conn.InsertOrReplaceAsync(item);
                }
            }
        }


        /// <summary>
        /// Deletes Retread Product Pending from local database.
        /// </summary>
        /// <returns>delete Retread Product Pending</returns>
        /// <param name="RetreadProductPendingId">RetreadProductPending identifier.</param>
        public async Task<int> DeleteRetreadProductPendingLocallyAsync(int RetreadProductPendingId)
        {

            // Zero is returned when the pending row is absent.
            int result = 0;

            //Get the connection as we are performing multiple sql operations
            var connection = await VerifyTableAndGetConnection<RetreadProductPending>();
            RetreadProductPending retreadProductPending = await connection.Table<RetreadProductPending>().FirstOrDefaultAsync(x => x.Id == RetreadProductPendingId);

            if (retreadProductPending != null)
            {
                result = await connection.DeleteAsync(retreadProductPending);
            }
            return result;
        }

        /// <summary>
        /// save the Retread product Pending with Offline Pending Changes
        /// </summary>
        /// <param name="retreadProductPending"></param>
        /// <returns></returns>
        public async Task<bool> SaveRetreadProductPendingLocallyAsync(RetreadProductPending retreadProductPending)  
        {
            // Upsert by id for pending retread changes. It returns true when at least one row was
            // written.
            IToolboxAsyncSqliteConnection conn = await VerifyTableAndGetConnection<RetreadProductPending>();
            //Get product from local database
            RetreadProductPending product = await conn.Table<RetreadProductPending>().FirstOrDefaultAsync(x => x.Id == retreadProductPending.Id);
            if (product != null)
            {
                return (await conn.UpdateAsync(retreadProductPending)) > 0;
            }
            else
            {
                return (await conn.InsertAsync(retreadProductPending)) > 0;
            }
        }

        /// <summary>
        /// Get the list of all fleet visits  
        /// </summary>
        /// <returns></returns>
        public async Task<List<FleetVisit>> GetFleetVisitsAsync()
        {
            IToolboxAsyncSqliteConnection conn = await VerifyTableAndGetConnection<FleetVisit>();
            // Covers all fleets, with soft-deleted visits excluded and the earliest deadline
            // first.
            return await conn.Table<FleetVisit>().Where(x => x.IsDeleted == false).OrderBy(x => x.Deadline).ToListAsync();
        }

        /// <summary>
        /// Get the FleetVisit details by FleetVisitId  
        /// </summary>
        /// <param name="fleetVisitId"></param>
        /// <returns></returns>
        public async Task<FleetVisit> GetFleetVisitByIdAsync(int fleetVisitId)
        {
            IToolboxAsyncSqliteConnection conn = await VerifyTableAndGetConnection<FleetVisit>();
            return await conn.Table<FleetVisit>().FirstOrDefaultAsync(x => x.Id == fleetVisitId);
        }

        /// <summary>
        /// Gets UserProfile UserNotify items that are not deleted
        /// </summary>
        /// <returns></returns>
        public async Task<List<UserProfileUserNotify>> GetUserProfileUserNotifyByUserId()
        {
            IToolboxAsyncSqliteConnection conn = await VerifyTableAndGetConnection<UserProfileUserNotify>();
            // Only the soft-delete flag filters the rows, so the result includes every user's
            // entries despite the method name.
            return await conn.Table<UserProfileUserNotify>().Where(x => x.IsDeleted == false).ToListAsync();
        }

        /// <summary>
        /// Delete local product pending photo
        /// </summary>
        /// <param name="localPhoto"></param>
        /// <returns></returns>
        public async Task DeleteLocalProductPendingPhoto(LocalPhoto localPhoto)
        {
            IToolboxAsyncSqliteConnection conn = await VerifyTableAndGetConnection<LocalPhoto>();
            // The delete is keyed on the photo's primary key, so the passed object only needs a
            // correct id.
            await conn.DeleteAsync(localPhoto);
        }

        /// <summary>
        /// Get updated Retread pending items
        /// </summary>
        /// <returns></returns>
        public async Task<List<RetreadProductPending>> GetUpdatedRetreadProductPending()
        {
            IToolboxAsyncSqliteConnection conn = await VerifyTableAndGetConnection<RetreadProductPending>();
            // Negative ids mark items created locally that the server has not yet assigned an id
            // to.
            var items = await conn.Table<RetreadProductPending>().Where(x => x.Id < 0).ToListAsync();
            return items;
        }

        /// <summary>
        /// Get photo from a pending new tire item
        /// </summary>
        /// <param name="NewTireProductPending"></param>
        /// <returns></returns>
        public async Task<LocalPhoto> GetPhotoForNewTireProductPending(NewTireProductpending NewTireProductPending)
        {
            IToolboxAsyncSqliteConnection conn = await VerifyTableAndGetConnection<LocalPhoto>();
            // Photos are linked by table name plus row id, so the enum name must match the value
            // stored when the photo was saved.
            var tablename = PhotoUploadTable.NewTireProductpending.ToString();
            // Only photos flagged as updated are returned, so photos already uploaded are skipped.
            var items = await conn.Table<LocalPhoto>().Where(x => x.RowId == NewTireProductPending.Id && x.TableName == tablename && x.IsUpdated == true).ToListAsync();
            if (items != null && items.Any())
            {
                // When several photos match, the first one in query order is used.
                return items.FirstOrDefault();
            }

            return null;
        }

        /// <summary>
        /// Get updated Fleet Vehicle Type items
        /// </summary>
        /// <returns></returns>
        public async Task<List<FleetVehicleType>> GetUpdatedFleetVehicleType()
        {
            IToolboxAsyncSqliteConnection conn = await VerifyTableAndGetConnection<FleetVehicleType>();
            // Selects the vehicle types that still carry changes waiting to sync.
            var items = await conn.Table<FleetVehicleType>().Where(x => x.IsUpdated == true).ToListAsync();
            return items;
        }

        /// <summary>
        /// Get photo from a pending retread item
        /// </summary>
        /// <param name="RetreadProductPending"></param>
        /// <returns></returns>
        public async Task<LocalPhoto> GetPhotoForRetreadProductPending(RetreadProductPending RetreadProductPending)
        {
            IToolboxAsyncSqliteConnection conn = await VerifyTableAndGetConnection<LocalPhoto>();
            // Photos are linked by table name plus row id, so the enum name must match the value
            // stored when the photo was saved.
            var tablename = PhotoUploadTable.RetreadProductPending.ToString();
            var items = await conn.Table<LocalPhoto>().Where(x => x.RowId == RetreadProductPending.Id && x.TableName == tablename && x.IsUpdated == true).ToListAsync();
            if (items != null && items.Any())
            {
                return items.FirstOrDefault();
            }

            return null;
        }

        /// <summary>
        /// Update vehicles that use a newly inserted fleet vehicle type to the actual fleet vehicle type from the server  
        /// </summary>
        /// <param name="newlyInsertedFleetVehicleTypeId"></param>
        /// <param name="actualFleetVehicleTypeId"></param>
        /// <returns></returns>
        public async Task ReplaceNewWithActualFleetVehicleTypeAsync(int newlyInsertedFleetVehicleTypeId, int actualFleetVehicleTypeId)
        {
            IToolboxAsyncSqliteConnection conn = await VerifyTableAndGetConnection<Vehicle>();
            // Vehicles are re-pointed at the server's vehicle type id so they still reference it
            // after the temporary type id is replaced.
            var vehicles = await conn.Table<Vehicle>().Where(x => x.FleetVehicleTypeId == newlyInsertedFleetVehicleTypeId).ToListAsync();
            if (vehicles != null)
            {
                foreach (var item in vehicles)
                {
                    item.FleetVehicleTypeId = actualFleetVehicleTypeId;
                    //Update the Vehicle to reflect matching fleet vehicle type with server 
                    await conn.UpdateAsync(item);
                }
            }
        }

        /// <summary>
        /// Get Vehicle by id
        /// </summary>
        /// <param name="vehicleId"></param>
        /// <returns></returns>
        public async Task<Vehicle> GetVehicleByIdAsync(int vehicleId)
        {
            IToolboxAsyncSqliteConnection conn = await VerifyTableAndGetConnection<Vehicle>();
            // Inactive or soft-deleted vehicles return null, just as a missing id does.
            return await conn.Table<Vehicle>().FirstOrDefaultAsync(x => x.Id == vehicleId && x.IsActive == true && x.IsDeleted == false);
        }

        /// <summary>
        /// Get Vehicle type by FleetVehicleId.   
        /// </summary>
        /// <param name="fleetVehiceId">FleetVehiceId.</param>
        public async Task<FleetVehicleType> GetVehicleTypeByFleetVehicleIdAsync(int? fleetVehiceId)
        {
            IToolboxAsyncSqliteConnection conn = await VerifyTableAndGetConnection<FleetVehicleType>();
            // A null id matches no row, so null is returned.
            FleetVehicleType vehicle = await conn.Table<FleetVehicleType>().FirstOrDefaultAsync(x => x.Id == fleetVehiceId);
            return vehicle;
        }
    }
}
