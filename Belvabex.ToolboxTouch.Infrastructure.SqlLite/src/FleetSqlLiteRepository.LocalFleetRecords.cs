/*
 * Stores and reads a fleet's local SQLite records, including visits, vehicle types and layouts,
 * new tires, retreads, contacts and depots. Each method first obtains a connection through
 * VerifyTableAndGetConnection or VerifyTablesAndGetConnection, then queries or writes through it.
 * Records created on the device get negative temporary Ids from the GetNext…IdAsync methods. The
 * Replace… methods later swap those temporary records for the server's versions. When visits are
 * downloaded, rows flagged IsUpdated are left untouched, so local edits are not overwritten by
 * server data.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Belvabex.ToolboxTouch.Domain.Interfaces.SqlLite;
using Belvabex.ToolboxTouch.Domain.Model;
using Belvabex.ToolboxTouch.Domain.Model.Enums;
using System;
using Belvabex.ToolboxTouch.Infrastructure.SqlLite.FleetVehiceLayouts;

namespace Belvabex.ToolboxTouch.Infrastructure.SqlLite
{
    public partial class FleetSqlLiteRepository : BaseSqlLiteRepository
        , IFleetSqlLiteRepository
    {
        /// <summary>
        /// Merges downloaded visits into the local table and returns how many were written through
        /// the incremental path. An empty lastDate is treated as a first download: the whole list
        /// is bulk-inserted and the method ends by returning 0. Otherwise each server record whose
        /// Id matches a locally edited row is removed from the caller's own list, and the rest are
        /// upserted one at a time. For example, if the server sends Ids 1, 2 and 3 and local row 2
        /// has IsUpdated set, rows 1 and 3 are written and 2 is returned.
        /// </summary>
        public async Task<int> SaveAllFleetVisitsAsync(List<FleetVisit> fleetVisits,string lastDate)
        {
            //to resolve concurrency issue keep locally modified records
            var connection = await VerifyTableAndGetConnection<FleetVisit>();
            if (string.IsNullOrEmpty(lastDate) && fleetVisits.Any())
            {
                await InsertAllAsync(fleetVisits);
            }
            else if (fleetVisits.Any())
            {
                // Only rows still flagged IsUpdated count as local edits that must survive the
                // download.
                var locallyModifiedRecords = await connection.Table<FleetVisit>().Where(x => x.IsUpdated).ToListAsync();
                if (locallyModifiedRecords != null && locallyModifiedRecords.Any())
                {
                    foreach (var locallyModifiedRecord in locallyModifiedRecords)
                    {
                        // A local edit with no server counterpart gives null here, and removing
                        // null from the list changes nothing.
                        var matchingServerRecord = fleetVisits.Where(x => x.Id == locallyModifiedRecord.Id).FirstOrDefault();
                        fleetVisits.Remove(matchingServerRecord);
                    }
                }

                foreach (var record in fleetVisits)
                {
                    // Awaited one at a time, so each upsert's existence check sees the rows
                    // written before it.
                    await UpdateFleetVisit(record);
                }
                // The count is taken after the removals, so skipped local edits are not counted.
                return fleetVisits.Count;
            }
            return 0;
        }

        /// <summary>
        /// Upserts a single visit by Id. It updates the row if one with that Id exists and inserts
        /// it otherwise. Returns true when the write changed at least one row.
        /// </summary>
        private async Task<bool> UpdateFleetVisit(FleetVisit fleetVisit)
        {
            var connection = await VerifyTableAndGetConnection<FleetVisit>();
            var existingRecord = await connection.Table<FleetVisit>().Where(x => x.Id == fleetVisit.Id).FirstOrDefaultAsync();
            if (existingRecord != null)
            {
                return await connection.UpdateAsync(fleetVisit) > 0;
            }
            else {
                return await connection.InsertAsync(fleetVisit)>0;
            }
        }
        #region Local methods

        /// <summary>
        /// Delegates to SaveFleetVisitLocallyAsync; the fleetId argument is not passed on.
        /// </summary>
        public async Task<bool> ReplaceLocalFleetVisitAsync(FleetVisit fleetVisit, int fleetId)
        {
            return await SaveFleetVisitLocallyAsync(fleetVisit);
        }

        /// <summary>
        /// Delegates to SaveFleetVehicleLocallyAsync; the fleetId argument is not passed on.
        /// </summary>
        public async Task<bool> ReplaceLocalFleetVehicleAsync(FleetVehicleType fleetVehicleType, int fleetId)
        {
            return await SaveFleetVehicleLocallyAsync(fleetVehicleType);
        }

        /// <summary>
        /// Returns the number of rows deleted, or 0 when no visit has that Id.
        /// </summary>
        public async Task<int> DeleteFleetVisitLocallyAsync(int fleetVisitId)
        {
            var connection = await VerifyTableAndGetConnection<FleetVisit>();
            var result = await connection.Table<FleetVisit>().Where(x => x.Id == fleetVisitId).FirstOrDefaultAsync();
            if (result != null)
            {
                return await connection.DeleteAsync(result);
            }
            else {
                return 0;
            }
        }

        public async Task<Fleet> GetFleetAsync(int fleetId)
        {
            var connection = await VerifyTableAndGetConnection<Fleet>();
            return await connection.Table<Fleet>().Where(x => x.Id == fleetId).FirstOrDefaultAsync();
        }

        /// <summary>
        /// Upserts a fleet coming from a download and returns the same object after changing it. On
        /// update, the stored CompanyName replaces the incoming one, so the local value is kept.
        /// HasDownloadedData is set to true in both branches before the write.
        /// </summary>
        public async Task<Fleet> SaveFleetAsync(Fleet fleet)
        {
            var connection = await VerifyTableAndGetConnection<Fleet>();
            var existingFleet = await connection.Table<Fleet>().Where(x => x.Id == fleet.Id).FirstOrDefaultAsync();
            if (existingFleet != null)
            {
                fleet.CompanyName = existingFleet.CompanyName;
                fleet.HasDownloadedData = true;
                await connection.UpdateAsync(fleet);
            }
            else {
                fleet.HasDownloadedData = true;
                await connection.InsertAsync(fleet);
            }
            return fleet;
        }

        public async Task<bool> ReplaceLocalFleetAsync(Fleet fleet)
        {
            return await SaveFleetLocallyAsync(fleet);
        }

        /// <summary>
        /// Upserts the fleet exactly as given, without the CompanyName and HasDownloadedData
        /// handling of SaveFleetAsync. Returns whether a row was written.
        /// </summary>
        public async Task<bool> SaveFleetLocallyAsync(Fleet fleet)
        {
            var connection = await VerifyTableAndGetConnection<Fleet>();
            var existingFleet = await connection.Table<Fleet>().Where(x => x.Id == fleet.Id).FirstOrDefaultAsync();
            if (existingFleet != null)
            {
                return await connection.UpdateAsync(fleet) > 0;
            }
            else {
                return await connection.InsertAsync(fleet) > 0;
            }
        }

        /// <summary>
        /// Replaces a locally created new tire (_fleetNewTire) with its server version
        /// (fleetNewTire). The server record is saved first. Only when that succeeds are references
        /// moved from the old Id to the new one and the temporary row deleted, so a failed save
        /// leaves the local record in place. A null server record returns false without any change.
        /// </summary>
        public async Task<bool> ReplaceLocalFleetNewTire(FleetNewTire _fleetNewTire, FleetNewTire fleetNewTire)
        {
            if (fleetNewTire != null)
            {
                var hasSaved = await SaveFleetNewTireLocallyAsync(fleetNewTire);
                if (hasSaved)
                {
                    // References are moved before the delete so nothing is left pointing at an Id
                    // that no longer exists.
                    await ReplaceNewWithActualFleetNewTireAsync(_fleetNewTire.Id, fleetNewTire.Id);
                    await DeleteFleetNewTireAsync(_fleetNewTire.Id);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the number of rows deleted, or 0 when the Id is not found.
        /// </summary>
        public async Task<int> DeleteFleetNewTireAsync(int fleetNewTireId)
        {
            var connection = await VerifyTableAndGetConnection<FleetNewTire>();
            var result = await connection.Table<FleetNewTire>().Where(x => x.Id == fleetNewTireId).FirstOrDefaultAsync();
            if (result != null)
            {
                return await connection.DeleteAsync(result);
            }
            else{
                return 0;
            }
        }

        /// <summary>
        /// Same sequence as ReplaceLocalFleetNewTire, applied to retreads: save the server record,
        /// move references to its Id, then delete the temporary row.
        /// </summary>
        public async Task<bool> ReplaceLocalFleetRetread(FleetRetread _fleetRetread, FleetRetread fleetRetread)
        {
            if (fleetRetread != null)
            {
                var hasSaved = await SaveFleetRetreadLocallyAsync(fleetRetread);
                if (hasSaved)
                {
                    await ReplaceNewWithActualFleetRetread(_fleetRetread.Id, fleetRetread.Id);
                    await DeleteFleetRetreadAsync(_fleetRetread.Id);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the number of rows deleted, or 0 when no retread has that Id.
        /// </summary>
        public async Task<int> DeleteFleetRetreadAsync(int fleetRetreadId)
        {
            var connection = await VerifyTableAndGetConnection<FleetRetread>();
            var result = await connection.Table<FleetRetread>().Where(x => x.Id == fleetRetreadId).FirstOrDefaultAsync();
            if (result != null)
            {
                return await connection.DeleteAsync(result);
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Wraps the percentage in a new GlobalValue, with no other fields set, and passes it to
        /// InsertAllAsync as a one-element array.
        /// </summary>
        public async Task SaveGlobalValuesAsync(int IncompleteFleetListPercentage)
        {
            var globalValue = new GlobalValue();
            globalValue.IncompleteFleetListPercentage = IncompleteFleetListPercentage;
            await InsertAllAsync(new[] { globalValue });
        }

        /// <summary>
        /// Returns the fleet's vehicle types that are not deleted, largest NoOfUnit first. The list
        /// is then passed through FleetVehicleTypeNamePopulator before it is returned.
        /// </summary>
        public async Task<List<FleetVehicleType>> GetFleetVehicleTypesAsync(int fleetId)
        {
            var connection = await VerifyTableAndGetConnection<FleetVehicleType>();
            var fleetVehicleTypes = await connection.Table<FleetVehicleType>().Where(x => x.FleetId == fleetId && x.IsDeleted==false).OrderByDescending(x => x.NoOfUnit).ToListAsync();
            return await new FleetVehicleTypeNamePopulator(connection).Populate(fleetVehicleTypes);
        }

        /// <summary>
        /// Same as GetFleetVehicleTypesAsync, but rows marked IsDeleted are included.
        /// </summary>
        public async Task<List<FleetVehicleType>> GetAllFleetVehicleTypesAsync(int fleetId)
        {
            var connection = await VerifyTableAndGetConnection<FleetVehicleType>();
            var fleetVehicleTypes = await connection.Table<FleetVehicleType>().Where(x => x.FleetId == fleetId).OrderByDescending(x => x.NoOfUnit).ToListAsync();
            return await new FleetVehicleTypeNamePopulator(connection).Populate(fleetVehicleTypes);
        }

        /// <summary>
        /// Loads the fleet's layouts that are not deleted and runs two populators in sequence. The
        /// axle-details populator works on the list returned by VehicleLayoutPopulator, which is
        /// the list this method returns.
        /// </summary>
        public async Task<List<FleetVehicleLayout>> GetFleetVehicleLayoutsAsync(int fleetId)
        {
            var connection = await VerifyTableAndGetConnection<FleetVehicleLayout>();
            var layouts= await connection.Table<FleetVehicleLayout>().Where(x => x.FleetId == fleetId && x.IsDeleted==false).ToListAsync();
            var populator = new VehicleLayoutPopulator(connection);

            var result = await populator.Populate(layouts);
            await new VehicleLayoutAxleDetailsPopulator(connection).Populate(result);

            return result;
        }

        /// <summary>
        /// Returns the vehicle type that is not deleted, with its size groups that are not deleted,
        /// or null when none matches. Each group that has a FleetVehicleSizeGroupRefId gets its
        /// reference resolved through PopulateSizeGroups with the given languageCode. Groups whose
        /// ref Id is null keep no reference.
        /// </summary>
        public async Task<FleetVehicleType> GetFleetVehicleTypeAsync(int? fleetVehicleTypeId,string languageCode)
        {
            var connection = await VerifyTablesAndGetConnection<FleetVehicleType, FleetVehicleSizeGroup>();
            var fleetVehicleType = await connection.Table<FleetVehicleType>().Where(x => x.Id == fleetVehicleTypeId && !x.IsDeleted).FirstOrDefaultAsync();
            if (fleetVehicleType != null)
            {
                fleetVehicleType.FleetVehicleSizeGroups = await connection.Table<FleetVehicleSizeGroup>().Where(x => x.FleetVehicleId == fleetVehicleTypeId && !x.IsDeleted).ToListAsync();

                // The lookups for all groups run concurrently, and the method waits until every
                // one has finished.
                await Task.WhenAll(fleetVehicleType.FleetVehicleSizeGroups.Select(async (group) =>
                {
                    if (group.FleetVehicleSizeGroupRefId.HasValue)
                    {
                        group.FleetVehicleSizeGroupRef = await PopulateSizeGroups(group.FleetVehicleSizeGroupRefId.Value, languageCode);
                    }
                }));

            }
            return fleetVehicleType;
        }

        /// <summary>
        /// Upserts a vehicle type, matching on both FleetId and Id. On update, only the vehicle row
        /// is written and the attached layout is left alone. On insert, an attached layout with an
        /// Id of zero or less first gets a new Id from GetNextNewId. That Id is copied to
        /// FleetVehicleLayoutId, and the layout is inserted before the vehicle.
        /// </summary>
        public async Task<bool> SaveFleetVehicleLocallyAsync(FleetVehicleType fleetVehicle)
        {
            var connection = await VerifyTablesAndGetConnection<FleetVehicleType, FleetVehicleLayout>();
            var existingFleetVehicleType = await connection.Table<FleetVehicleType>().FirstOrDefaultAsync(x => x.FleetId == fleetVehicle.FleetId && x.Id == fleetVehicle.Id);
            if (existingFleetVehicleType != null)
            {
                return await connection.UpdateAsync(fleetVehicle) > 0;
            }
            else {
                if (fleetVehicle.FleetVehicleLayout != null && fleetVehicle.FleetVehicleLayout.Id <= 0)
                {
                    fleetVehicle.FleetVehicleLayout.Id = await GetNextNewId<FleetVehicleLayout>();
                    // The link is set before the vehicle insert, so the stored vehicle row carries
                    // the layout's new Id.
                    fleetVehicle.FleetVehicleLayoutId = fleetVehicle.FleetVehicleLayout.Id;
                    await connection.InsertAsync(fleetVehicle.FleetVehicleLayout);
                }
                return await connection.InsertAsync(fleetVehicle) > 0;
            }
        }

        /// <summary>
        /// Returns the fleet's new tires that are not deleted, highest YearlyPurchase first.
        /// </summary>
        public async Task<List<FleetNewTire>> GetFleetNewTiresAsync(int fleetId)
        {
            var connection = await VerifyTableAndGetConnection<FleetNewTire>();
            return await connection.Table<FleetNewTire>().Where(x => x.IsDeleted == false && x.FleetId == fleetId).OrderByDescending(x => x.YearlyPurchase).ToListAsync();
        }

        /// <summary>
        /// Returns the fleet's contacts that are not deleted, ordered by FirstName.
        /// </summary>
        public async Task<List<FleetContact>> GetFleetContactsAsync(int fleetId)
        {
            var connection = await VerifyTableAndGetConnection<FleetContact>();
            return await connection.Table<FleetContact>().Where(c => c.FleetId == fleetId && !c.IsDeleted).OrderBy(x => x.FirstName).ToListAsync();
        }

        /// <summary>
        /// Looks the contact up by Id alone, so a row marked IsDeleted is still returned.
        /// </summary>
        public async Task<FleetContact> GetFleetContactByIdAsync(int fleetContactId)
        {
            var connection = await VerifyTableAndGetConnection<FleetContact>();
            return await connection.Table<FleetContact>().FirstOrDefaultAsync(x => x.Id == fleetContactId);
        }


        /// <summary>
        /// Returns the number of rows deleted, or 0 when no depot has that Id.
        /// </summary>
        public async Task<int> DeleteFleetDepotAsync(int fleetDepotId)
        {
            var connection = await VerifyTableAndGetConnection<Depot>();
            var selectedFleetDepot = await connection.Table<Depot>().FirstOrDefaultAsync(x => x.Id == fleetDepotId);
            if (selectedFleetDepot != null)
            {
                return await connection.DeleteAsync(selectedFleetDepot);
            }
            return 0;
        }

        /// <summary>
        /// Filters on IsDelete, the flag name this type uses, and orders by YearlyPurchase, highest
        /// first.
        /// </summary>
        public async Task<List<FleetRetread>> GetFleetRetreadsAsync(int fleetId)
        {
            var connection = await VerifyTableAndGetConnection<FleetRetread>();
            return await connection.Table<FleetRetread>().Where(x => x.IsDelete == false && x.FleetId == fleetId).OrderByDescending(x => x.YearlyPurchase).ToListAsync();
        }

        /// <summary>
        /// Returns a temporary Id one below the lowest negative Id in the table. For example, with
        /// Ids 7, -1 and -4 present it returns -5. An empty table, or one with no negative Ids,
        /// gives -1.
        /// </summary>
        public async Task<int> GetNextRetreadProductIdAsync()
        {
            var connection = await VerifyTableAndGetConnection<RetreadProduct>();
            if (await connection.Table<RetreadProduct>().CountAsync() > 0)
            {
                // Ordering ascending puts the most negative Id first, so FirstOrDefault picks the
                // lowest one.
                var minimumValue = await connection.Table<RetreadProduct>().Where(x => x.Id < 0).OrderBy(x => x.Id).FirstOrDefaultAsync();
                if (minimumValue != null)
                {
                    return minimumValue.Id - 1;
                }
                else
                {
                    return -1;
                }


            }
            else
            {
                return -1;
            }
        }


        #region NewTireProductPending

        /// <summary>
        /// Uses the same negative-Id scheme as GetNextRetreadProductIdAsync, but for pending
        /// new-tire products. The table is created here before it is counted.
        /// </summary>
        public async Task<int> GetNextNewTireProductPendingIdAsync()
        {
            var connection = await VerifyTableAndGetConnection<NewTireProductpending>();
            await connection.CreateTableAsync<NewTireProductpending>();
            if (await connection.Table<NewTireProductpending>().CountAsync() > 0)
            {
                var minimumValue = await connection.Table<NewTireProductpending>().Where(x => x.Id < 0).OrderBy(x => x.Id).FirstOrDefaultAsync();
                if (minimumValue != null)
                {
                    return minimumValue.Id - 1;
                }
                else
                {
                    return -1;
                }


            }
            else
            {
                return -1;
            }
        }
        #endregion

        #region RetreadProductPending

        /// <summary>
        /// Uses the same negative-Id scheme as GetNextRetreadProductIdAsync, but for pending
        /// retread products. The table is created here before it is counted.
        /// </summary>
        public async Task<int> GetNextRetreadProductPendingIdAsync()
        {
            var connection = await VerifyTableAndGetConnection<RetreadProductPending>();
            await connection.CreateTableAsync<RetreadProductPending>();
            if (await connection.Table<RetreadProductPending>().CountAsync() > 0)
            {
                var minimumValue = await connection.Table<RetreadProductPending>().Where(x => x.Id < 0).OrderBy(x => x.Id).FirstOrDefaultAsync();
                if (minimumValue != null)
                {
                    return minimumValue.Id - 1;
                }
                else
                {
                    return -1;
                }


            }
            else
            {
                return -1;
            }
        }
        /// <summary>
        /// Returns the next temporary Id for a locally created fleet new tire: one below the lowest
        /// negative Id, or -1 when there is none.
        /// </summary>
        public async Task<int> GetNextNewFleetNewTireIdAsync()
        {
            var connection = await VerifyTableAndGetConnection<FleetNewTire>();
            if (await connection.Table<FleetNewTire>().CountAsync() > 0)
            {
                //here it is assumed that id with negative value will be assigned
                var minimumValue = await connection.Table<FleetNewTire>().Where(x => x.Id < 0).OrderBy(x => x.Id).FirstOrDefaultAsync();
                if (minimumValue != null)
                {
                    return minimumValue.Id - 1;
                }
                else
                {
                    return -1;
                }
            }
            else
            {
                return -1;
            }
        }
        #endregion

        /// <summary>
        /// Returns the next temporary Id for a locally created depot. With depot Ids 3 and -2
        /// present it returns -3; with no negative Ids it returns -1.
        /// </summary>
        public async Task<int> GetNextNewFleetDepotIdAsync()
        {
            var connection = await VerifyTableAndGetConnection<Depot>();
            if (await connection.Table<Depot>().CountAsync() > 0)
            {
                //here it is assumed that id with negative value will be assigned
                var minimumValue = await connection.Table<Depot>().Where(x => x.Id < 0).OrderBy(x => x.Id).FirstOrDefaultAsync();
                if (minimumValue != null)
                {
                    return minimumValue.Id - 1;
                }
                else
                {
                    return -1;
                }
            }
            else
            {
                return -1;
            }
        }


        /// <summary>
        /// Returns true when another row, one with a different Id, in the same fleet already uses
        /// the same NewTireProductId. Rows marked IsDeleted are not filtered out, so they also
        /// count as matches.
        /// </summary>
        public async Task<bool> IsFleetNewTireExistOnLocallyAsync(FleetNewTire fleetNewTire)
        {
            var connection = await VerifyTableAndGetConnection<FleetNewTire>();

            var result = await connection.Table<FleetNewTire>().FirstOrDefaultAsync(x => x.FleetId == fleetNewTire.FleetId && x.NewTireProductId == fleetNewTire.NewTireProductId && x.Id != fleetNewTire.Id);
            return result != null ? true : false;
        }

        /// <summary>
        /// Replaces the temporary (negative) id of a locally created depot
        /// with the id assigned by the server.
        /// </summary>
        /// <param name="newlyInsertedFleetDepotId"></param>
        /// <param name="actualFleetDepotId"></param>
        /// <returns></returns>
        public async Task ReplaceNewWithActualFleetDepotAsync(int newlyInsertedFleetDepotId, int actualFleetDepotId)
        {
            var connection = await VerifyTableAndGetConnection<Depot>();
            // ToListAsync returns a list, so when no row has the temporary Id the loop simply does
            // nothing.
            var fleetDepots = await connection.Table<Depot>().Where(x => x.Id == newlyInsertedFleetDepotId).ToListAsync();
            if (fleetDepots != null)
            {
                foreach (var fleetDepot in fleetDepots)
                {
                    // The row under the temporary Id is removed, the Id is changed in memory and
                    // the row is then written back under the new Id.
                    await connection.DeleteAsync(fleetDepot);
                    fleetDepot.Id = actualFleetDepotId;
                    // InsertOrReplaceAsync overwrites any row that already holds the server Id
                    // instead of failing on a duplicate key.
                    await connection.InsertOrReplaceAsync(fleetDepot);
                }
            }
        }

        /// <summary>
        /// Upserts the depot by Id and returns whether a row was written.
        /// </summary>
        public async Task<bool> SaveFleetDepotLocallyAsync(Depot Depot)
        {
            var connection = await VerifyTableAndGetConnection<Depot>();
            var existingDepot = await connection.Table<Depot>().FirstOrDefaultAsync(x => x.Id == Depot.Id);
            if (existingDepot != null)
            {
                return await connection.UpdateAsync(Depot) > 0;
            }
            else {
                return await connection.InsertAsync(Depot) > 0;
            }
        }

        #endregion
    }
}
