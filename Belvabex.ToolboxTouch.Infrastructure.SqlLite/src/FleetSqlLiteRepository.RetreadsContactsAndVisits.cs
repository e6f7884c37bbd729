/*
 * Stores fleet data in local SQLite tables (new tires, retreads, contacts, target revenues, visits
 * and user notify settings) while keeping rows the user changed on the device. The new tire,
 * retread, visit and per-fleet contact methods drop incoming records whose Id matches a local row
 * flagged IsUpdated, and they do this by removing items from the caller's list in place. A
 * negative Id marks a row created locally. After new tires or retreads are written, a local row
 * whose product id now matches a positive-Id row has its references moved to that row and is then
 * deleted. The bulk "SaveAll" methods clear positive-Id rows first, while the per-fleet retread,
 * contact and visit methods upsert one record at a time.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using Belvabex.ToolboxTouch.Domain.Interfaces.SqlLite;
using Belvabex.ToolboxTouch.Domain.Model;
using System.Linq;

namespace Belvabex.ToolboxTouch.Infrastructure.SqlLite
{
    public partial class FleetSqlLiteRepository : BaseSqlLiteRepository, IFleetSqlLiteRepository
    {
        #region New Tire Methods

        /// <summary>
        /// Replaces the server copies of all new tires, keeps local edits, and folds locally
        /// created tires into their server versions. Example: local rows -3 (product 7), 12
        /// (IsUpdated) and 15, with incoming 12, 15 and 20 (product 7). The delete removes 15 and
        /// incoming 12 is dropped. Then 15 and 20 are inserted, and -3 is matched to 20 by product,
        /// its references are moved, and -3 is deleted.
        /// </summary>
        public async Task SaveAllFleetNewTiresAsync(List<FleetNewTire> fleetNewTires)
        {
            var connection = await VerifyTableAndGetConnection<FleetNewTire>();

            // The count only decides whether to run the delete; with no positive-Id rows the
            // delete would match nothing.
            var records = await connection.Table<FleetNewTire>().Where(x => x.Id > 0).CountAsync();
            if (records > 0)
            {
                // Removes server rows not changed on the device; rows with IsUpdated = 1 and
                // locally created rows with Id <= 0 survive.
                await connection.ExecuteAsync("DELETE FROM FleetNewTire WHERE Id > 0 AND IsUpdated != 1");
            }

            // Read after the delete, so this holds the surviving edited rows, including locally
            // created ones flagged IsUpdated.
            var locallyModifiedFleetNewTires = await connection.Table<FleetNewTire>().Where(x => x.IsUpdated == true).ToListAsync();
            if (locallyModifiedFleetNewTires != null && locallyModifiedFleetNewTires.Any())
            {
                foreach (var localFleetNewTire in locallyModifiedFleetNewTires)
                {
                    // When no incoming tire has this Id, FirstOrDefault gives null and Remove
                    // finds nothing, so the list is unchanged.
                    var newTireMatchingLocalRecord = fleetNewTires.Where(x => x.Id == localFleetNewTire.Id).FirstOrDefault();
                    // Mutates the caller's list so the insert below skips server versions of
                    // locally edited tires.
                    fleetNewTires.Remove(newTireMatchingLocalRecord);
                }
            }

            // Inserted before reconciliation so the product lookup below can find the server row a
            // local tire corresponds to.
            await connection.InsertAllAsync(fleetNewTires);

            var newlyInsertedFleetNewTires = await connection.Table<FleetNewTire>().Where(x => x.Id < 0).ToListAsync();
            if (newlyInsertedFleetNewTires != null && newlyInsertedFleetNewTires.Any())
            {
                foreach (var newlyInsertedFleetNewTire in newlyInsertedFleetNewTires)
                {
                    // Matches only by NewTireProductId and takes the first positive-Id row with
                    // that product.
                    var matchingNewTire = await connection.Table<FleetNewTire>().FirstOrDefaultAsync(x => x.Id > 0 && x.NewTireProductId == newlyInsertedFleetNewTire.NewTireProductId);
                    if (matchingNewTire != null)
                    {
                        // References are moved before the delete so nothing keeps pointing at the
                        // removed negative Id; unmatched local rows stay for a later sync.
                        await ReplaceNewWithActualFleetNewTireAsync(newlyInsertedFleetNewTire.Id, matchingNewTire.Id);
                        await connection.DeleteAsync(newlyInsertedFleetNewTire);
                    }
                }
            }
        }

        #endregion

        #region Retread Methods
        /// <summary>
        /// Merges one fleet's retreads without deleting server rows. Edited rows are kept, the rest
        /// are upserted one by one, and then negative-Id retreads are folded into server rows with
        /// the same RetreadProductId. An empty list skips all of this, including the
        /// reconciliation.
        /// </summary>
        public async Task SaveFleetRetreadsAsync(List<FleetRetread> fleetRetreads, int fleetId)
        {
            var connection = await VerifyTableAndGetConnection<FleetRetread>();

            if (fleetRetreads.Any())
            {
                // Scoped to fleetId, so edits in other fleets do not filter this list.
                var locallyModifiedFleetRetreads = await connection.Table<FleetRetread>().Where(x => x.FleetId == fleetId && x.IsUpdated == true).ToListAsync();
                if (locallyModifiedFleetRetreads != null && locallyModifiedFleetRetreads.Any())
                {
                    foreach (var localFleetRetread in locallyModifiedFleetRetreads)
                    {
                        var fleetRetreadMatchingLocalRecord = fleetRetreads.Where(x => x.Id == localFleetRetread.Id).FirstOrDefault();
                        fleetRetreads.Remove(fleetRetreadMatchingLocalRecord);
                    }
                }

                foreach (var fleetRetread in fleetRetreads)
                {
                    // Each record is upserted by Id; the boolean result is ignored.
                    await SaveFleetRetreadLocallyAsync(fleetRetread);
                }

                var newlyInsertedFleetRetreads = await connection.Table<FleetRetread>().Where(x => x.FleetId == fleetId && x.Id < 0).ToListAsync();
                if (newlyInsertedFleetRetreads != null && newlyInsertedFleetRetreads.Any())
                {
                    foreach (var newlyInsertedFleetRetread in newlyInsertedFleetRetreads)
                    {
                        // Same product matching as for new tires, but limited to this fleet.
                        var actualFleetRetread = await connection.Table<FleetRetread>().FirstOrDefaultAsync(x => x.FleetId == fleetId && x.Id > 0 && x.RetreadProductId == newlyInsertedFleetRetread.RetreadProductId);
                        if (actualFleetRetread != null)
                        {
                            await ReplaceNewWithActualFleetRetread(newlyInsertedFleetRetread.Id, actualFleetRetread.Id);
                            await connection.DeleteAsync(newlyInsertedFleetRetread);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Re-points every UntrackedInspectionDetail, ScrappedInspection and
        /// TrackedTireRetreadHistory row from the temporary retread Id to the server Id, with one
        /// UpdateAsync per row. Example: called with (-4, 31), an inspection detail with
        /// FleetRetreadId -4 is saved with 31. Callers delete the temporary retread only after this
        /// returns.
        /// </summary>
        public async Task ReplaceNewWithActualFleetRetread(int newlyInsertedFleetRetreadId, int actualFleetRetreadId)
        {
            // Ensures the three dependent tables exist before they are queried.
            var connection = await VerifyTablesAndGetConnection<UntrackedInspectionDetail, ScrappedInspection, TrackedTireRetreadHistory>();

            var untrackedInspectionDetails = await connection.Table<UntrackedInspectionDetail>().Where(x => x.FleetRetreadId == newlyInsertedFleetRetreadId).ToListAsync();

            if (untrackedInspectionDetails != null)
            {
                foreach (var item in untrackedInspectionDetails)
                {
                    item.FleetRetreadId = actualFleetRetreadId;
                    await connection.UpdateAsync(item);
                }
            }

            var scrappedInspections = await connection.Table<ScrappedInspection>().Where(x => x.FleetRetreadId == newlyInsertedFleetRetreadId).ToListAsync();

            if (scrappedInspections != null)
            {
                foreach (var item in scrappedInspections)
                {
                    item.FleetRetreadId = actualFleetRetreadId;
                    await connection.UpdateAsync(item);
                }
            }

            var retreadHistories = await connection.Table<TrackedTireRetreadHistory>().Where(x => x.FleetRetreadId == newlyInsertedFleetRetreadId).ToListAsync();

            if (retreadHistories != null)
            {
                foreach (var item in retreadHistories)
                {
                    item.FleetRetreadId = actualFleetRetreadId;
                    await connection.UpdateAsync(item);
                }
            }
        }

        /// <summary>
        /// Upserts one retread keyed by Id and returns true when the update or insert reports at
        /// least one row written.
        /// </summary>
        public async Task<bool> SaveFleetRetreadLocallyAsync(FleetRetread fleetRetread)
        {
            var connection = await VerifyTableAndGetConnection<FleetRetread>();

            // The lookup picks insert for a new Id, since an update of a missing row would write
            // nothing.
            var fleetRetreadResult = await connection.Table<FleetRetread>().FirstOrDefaultAsync(x => x.Id == fleetRetread.Id);

            if (fleetRetreadResult != null)
            {
                //Record was found, lets update
                var recordsAffected = await connection.UpdateAsync(fleetRetread);
                return recordsAffected > 0;
            }
            else
            {
                //Record was not found, lets Insert
                var recordsAffected = await connection.InsertAsync(fleetRetread);
                return recordsAffected > 0;
            }

        }

        /// <summary>
        /// Replaces server retreads for all fleets at once. Unedited positive-Id rows are deleted,
        /// incoming copies of edited rows are dropped, and the rest are bulk inserted. Negative-Id
        /// retreads are then matched to server rows by RetreadProductId.
        /// </summary>
        public async Task SaveAllFleetRetreadsAsync(List<FleetRetread> fleetRetreads)
        {
            var connection = await VerifyTableAndGetConnection<FleetRetread>();

            var records = await connection.Table<FleetRetread>().Where(x => x.Id > 0).CountAsync();
            if (records > 0)
            {
                // Same survival rule as for new tires: IsUpdated rows and Id <= 0 rows stay.
                await connection.ExecuteAsync("DELETE FROM FleetRetread WHERE Id > 0 AND IsUpdated != 1");
            }

            var locallyModifiedFleetRetreads = await connection.Table<FleetRetread>().Where(x => x.IsUpdated == true).ToListAsync();
            if (locallyModifiedFleetRetreads != null && locallyModifiedFleetRetreads.Any())
            {
                foreach (var localFleetRetread in locallyModifiedFleetRetreads)
                {
                    var fleetRetreadMatchingLocalRecord = fleetRetreads.Where(x => x.Id == localFleetRetread.Id).FirstOrDefault();
                    fleetRetreads.Remove(fleetRetreadMatchingLocalRecord);
                }
            }

            await connection.InsertAllAsync(fleetRetreads);
            
            var newlyInsertedFleetRetreads = await connection.Table<FleetRetread>().Where(x => x.Id < 0).ToListAsync();
            if (newlyInsertedFleetRetreads != null && newlyInsertedFleetRetreads.Any())
            {
                foreach (var newlyInsertedFleetRetread in newlyInsertedFleetRetreads)
                {
                    // With no FleetId filter, the first positive-Id retread with the product in
                    // any fleet is taken.
                    var actualFleetRetread = await connection.Table<FleetRetread>().FirstOrDefaultAsync(x => x.Id > 0 && x.RetreadProductId == newlyInsertedFleetRetread.RetreadProductId);
                    if (actualFleetRetread != null)
                    {
                        await ReplaceNewWithActualFleetRetread(newlyInsertedFleetRetread.Id, actualFleetRetread.Id);
                        await connection.DeleteAsync(newlyInsertedFleetRetread);
                    }
                }
            }
        }

        #endregion

        #region Contacts Methods

        /// <summary>
        /// Upserts one contact keyed by Id; success is true only when the chosen update or insert
        /// reports a row written.
        /// </summary>
        public async Task<bool> SaveFleetContactAsync(FleetContact fleetContact)
        {
            bool success = false;
            var connection = await VerifyTableAndGetConnection<FleetContact>();

            var fleetContactQuery = connection.Table<FleetContact>().Where(x => x.Id == fleetContact.Id);
            // A nonzero count means a row with this Id exists, so it is updated in place.
            if (fleetContactQuery != null && await fleetContactQuery.CountAsync() > 0)
            {
                var recordsEffected = await connection.UpdateAsync(fleetContact) > 0;
                if (recordsEffected)
                {
                    success = true;
                }
            }
            else
            {
                var recordsEffected = await connection.InsertAsync(fleetContact) > 0;
                if (recordsEffected)
                {
                    success = true;
                }
            }
            return success;
        }

        /// <summary>
        /// Upserts one fleet's contacts one by one, skipping incoming contacts whose Id matches a
        /// locally edited contact of that fleet. Existing rows absent from the list are left alone,
        /// and an empty list changes nothing. There is no negative-Id reconciliation here.
        /// </summary>
        public async Task SaveFleetContactsAsync(List<FleetContact> fleetContacts, int fleetId)
        {
            var connection = await VerifyTableAndGetConnection<FleetContact>();

            var records = await connection.Table<FleetContact>().Where(x => x.FleetId == fleetId).ToListAsync();

            if (fleetContacts.Any())
            {
                var locallyModifiedFleetContacts = await connection.Table<FleetContact>().Where(x => x.FleetId == fleetId && x.IsUpdated == true).ToListAsync();
                if (locallyModifiedFleetContacts != null && locallyModifiedFleetContacts.Any())
                {
                    foreach (var localFleetContact in locallyModifiedFleetContacts)
                    {
                        var fleetContactMatchingLocalRecord = fleetContacts.Where(x => x.Id == localFleetContact.Id).FirstOrDefault();
                        fleetContacts.Remove(fleetContactMatchingLocalRecord);
                    }
                }

                foreach (var fleetContact in fleetContacts)
                {
                    await SaveFleetContactAsync(fleetContact);
                }
            }
        }

        /// <summary>
        /// Replaces every positive-Id contact, edited or not, with the incoming list, which is
        /// inserted in full; only rows with Id &lt;= 0 survive.
        /// </summary>
        public async Task SaveAllFleetContactsAsync(List<FleetContact> fleetContacts)
        {
            var connection = await VerifyTableAndGetConnection<FleetContact>();

            var records = await connection.Table<FleetContact>().Where(x => x.Id > 0).ToListAsync();
            if (records != null && records.Any())
            {
                await connection.ExecuteAsync("DELETE FROM FleetContact WHERE Id > 0");
            }

            await connection.InsertAllAsync(fleetContacts);
        }

        #endregion

        #region Target Revenue

        /// <summary>
        /// Keeps one row per FleetId and TargetCategory by deleting the first existing match and
        /// inserting the new value; returns whether the insert wrote a row.
        /// </summary>
        public async Task<bool> UpdateFleetTargetRevenues(FleetTargetRevenue fleetTargetRevenue)
        {
            var connection = await VerifyTableAndGetConnection<FleetTargetRevenue>();

            var rowToUpdate = await connection.Table<FleetTargetRevenue>().FirstOrDefaultAsync(x => x.FleetId == fleetTargetRevenue.FleetId && x.TargetCategory == fleetTargetRevenue.TargetCategory);

            if (rowToUpdate != null)
            {
                // The match is by FleetId and TargetCategory, not by Id, so the old row is deleted
                // and the incoming object is inserted as is.
                await connection.DeleteAsync(rowToUpdate);
                return await connection.InsertAsync(fleetTargetRevenue) > 0;
            }
            else
            {
                return await connection.InsertAsync(fleetTargetRevenue) > 0;
            }
        }
        /// <summary>
        /// A null list is skipped; otherwise all records go to the base InsertAllAsync, with no
        /// lookup for existing rows in this method.
        /// </summary>
        public async Task SaveUserProfileUserNotifyByUserId(List<UserProfileUserNotify> UserProfileUserNotify)
        {
            if (UserProfileUserNotify != null)
            {
                await InsertAllAsync<UserProfileUserNotify>(UserProfileUserNotify);
            }
        }
        /// <summary>
        /// Replaces all target revenues of one fleet; an empty incoming list leaves existing rows
        /// untouched.
        /// </summary>
        public async Task SaveFleetTargetRevenuesAsync(List<FleetTargetRevenue> fleetTargetRevenues, int fleetId)
        {
            var connection = await VerifyTableAndGetConnection<FleetTargetRevenue>();

            var records = await connection.Table<FleetTargetRevenue>().Where(x => x.FleetId == fleetId).CountAsync();

            if (fleetTargetRevenues.Any())
            {
                if (records > 0)
                {
                    // fleetId is bound to the ? placeholder.
                    await connection.ExecuteAsync("DELETE FROM FLEETTARGETREVENUE WHERE FLEETID = ?", fleetId);
                }

                // Rows are inserted as given; their FleetId values are not checked against
                // fleetId.
                await connection.InsertAllAsync(fleetTargetRevenues);
            }
        }

        #endregion
        #region Fleet Visit

        /// <summary>
        /// Upserts one visit keyed by Id, returning true when the update or insert writes a row.
        /// </summary>
        public async Task<bool> SaveFleetVisitLocallyAsync(FleetVisit fleetVisit)
        {
            var connection = await VerifyTableAndGetConnection<FleetVisit>();

            var fleetVisitResult = await connection.Table<FleetVisit>().FirstOrDefaultAsync(x => x.Id == fleetVisit.Id);

            if (fleetVisitResult != null)
            {
                //Record was found, lets update
                var recordsAffected = await connection.UpdateAsync(fleetVisit);
                return recordsAffected > 0;
            }
            else
            {
                //Record was not found, lets Insert
                var recordsAffected = await connection.InsertAsync(fleetVisit);

                return recordsAffected > 0;
            }
        }

        /// <summary>
        /// Same merge as SaveFleetContactsAsync for one fleet's visits: incoming copies of locally
        /// edited visits are dropped and the rest are upserted. No rows are deleted, and an empty
        /// list does nothing.
        /// </summary>
        public async Task SaveFleetVisitsAsync(List<FleetVisit> fleetVisits, int fleetId)
        {
            var connection = await VerifyTableAndGetConnection<FleetVisit>();

            var records = await connection.Table<FleetVisit>().Where(x => x.FleetId == fleetId && x.Id > 0).ToListAsync();
            if (fleetVisits.Any())
            {
                var locallyModifiedFleetVisits = await connection.Table<FleetVisit>().Where(x => x.FleetId == fleetId && x.IsUpdated == true).ToListAsync();
                if (locallyModifiedFleetVisits != null && locallyModifiedFleetVisits.Any())
                {
                    foreach (var localFleetVisits in locallyModifiedFleetVisits)
                    {
                        var fleetRetreadMatchingLocalRecord = fleetVisits.Where(x => x.Id == localFleetVisits.Id).FirstOrDefault();
                        fleetVisits.Remove(fleetRetreadMatchingLocalRecord);
                    }
                }

                foreach (var fleetVisit in fleetVisits)
                {
                    // Each visit is upserted by Id; the result is ignored.
                    await SaveFleetVisitLocallyAsync(fleetVisit);
                }
            }
        }
        #endregion
    }
}
