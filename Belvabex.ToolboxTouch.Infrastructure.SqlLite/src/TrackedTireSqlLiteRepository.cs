/*
 * Keeps the device's local SQLite copy of tracked tires and their related rows: inspections,
 * fitment, retread and movement histories, other costs, odometer readings, inspection photos,
 * suggested services and rim mappings, plus the download log for the tracker module. Rows created
 * on the device get negative ids from the GetNext methods, while rows from the server keep
 * positive ids. Rows awaiting upload carry IsUpdated; after the server accepts a new tire or
 * odometer reading, the Replace methods repoint child references from the temporary id to the real
 * one, and the failure and delete methods unflag or remove local rows. The tire lookups rebuild
 * computed fields such as last touch date, average remaining tread depth and current-life original
 * tread depth. Most methods get their connection from a base-class verify helper, and most writes
 * look a row up by id and then update or insert it.
 */
namespace Belvabex.ToolboxTouch.Infrastructure.SqlLite
{
    using Belvabex.ToolboxTouch.Domain.Data;
    using Belvabex.ToolboxTouch.Domain.Helpers;
    using Belvabex.ToolboxTouch.Domain.Interfaces.SqlLite;
    using Belvabex.ToolboxTouch.Domain.Model;
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using System.Linq;

    /// <summary>
    /// Connection handling and the bulk insert helpers come from BaseSqlLiteRepository. The class
    /// declares no fields, so nothing is cached between calls and each method gets its connection
    /// again before querying.
    /// </summary>
    public class TrackedTireSqlLiteRepository : BaseSqlLiteRepository, ITrackedTireSqlLiteRepository
    {
        /// <summary>
        /// Only tires created on the device (negative id) with pending changes are returned. Tires
        /// changed after getting a server id are not returned.
        /// </summary>
        public async Task<List<TrackedTire>> GetLocallyUpdatedTrackedTire()
        {
            var connection = await VerifyTableAndGetConnection<TrackedTire>();
            // Both conditions must hold. Example: id -5 with IsUpdated true is returned; id 12
            // with IsUpdated true is skipped, and so is id -5 with IsUpdated false.
            return await connection.Table<TrackedTire>().Where(x => x.Id < 0 && x.IsUpdated == true).ToListAsync();
        }

        public async Task InsertAllTrackedTire(List<TrackedTire> trackedTires)
        {
            // No lookup or id check happens here; the list goes straight to the base helper, which
            // decides what happens with an empty list or an id already stored.
            await InsertAllNoDeleteAsync(trackedTires);
        }

        /// <summary>
        /// Upsert by id: an existing row is updated, otherwise the row is inserted. The result is
        /// true when a row was written.
        /// </summary>
        public async Task<bool> InsertOrUpdateTrackedTire(TrackedTire trackedTire)
        {
            var connection = await VerifyTableAndGetConnection<TrackedTire>();
            // The fetched row only chooses between update and insert and is then discarded. Every
            // column written comes from the caller's object, so fields the caller left unset
            // overwrite the stored values.
            var trackedTireResult = await connection.Table<TrackedTire>().FirstOrDefaultAsync(x => x.Id == trackedTire.Id);
            if (trackedTireResult != null)
            {
                // The write call reports how many rows it changed; comparing that count with zero
                // gives the boolean result.
                return await connection.UpdateAsync(trackedTire) > 0;
            }
            else
            {
                return await connection.InsertAsync(trackedTire) > 0;
            }
        }

        /// <summary>
        /// Per-row upsert by id. Nothing is removed for ids missing from the list.
        /// </summary>
        public async Task InsertOrUpdateTrackedTireInspection(List<TrackedTireInspection> trackedTireInspections)
        {
            var connection = await VerifyTableAndGetConnection<TrackedTireInspection>();
            foreach (TrackedTireInspection _trackedTireInspections in trackedTireInspections)
            {
                // Each element costs one lookup and one write, so a list of n inspections issues
                // 2n statements one after another with no transaction around them. If one fails,
                // the rows written before it stay written. An empty list does nothing.
                var trackedTireInspectionResult = await connection.Table<TrackedTireInspection>().FirstOrDefaultAsync(x => x.Id == _trackedTireInspections.Id);
                if (trackedTireInspectionResult != null)
                {
                    // Unlike the single-row upserts, the write counts here are neither checked nor
                    // returned.
                    await connection.UpdateAsync(_trackedTireInspections);
                }
                else
                {
                    await connection.InsertAsync(_trackedTireInspections);
                }
            }
        }

        public async Task InsertAllTrackedTireInspection(List<TrackedTireInspection> trackedTireInspections)
        {
            await InsertAllNoDeleteAsync(trackedTireInspections);
        }

        /// <summary>
        /// Stamps the vehicle's download log row with the current time. The fleet id comes from the
        /// vehicle's depot. A vehicle with no depot row leaves the log unchanged.
        /// </summary>
        public async Task UpdateLastDownloadTrackedTireInspectionByVehicleId(int vehicleId)
        {
            // Vehicle and depot are verified for the join below, and the download log for the
            // update that follows it.
            var connection = await VerifyTablesAndGetConnection<Vehicle, Depot, DownSyncLog>();
            // The vehicle id is formatted into the SQL text. DISTINCT and LIMIT 1 leave at most
            // one depot, the one named by the vehicle's DepotId.
            var query = $@"SELECT DISTINCT d.* FROM vehicle v
                                                            INNER JOIN  depot d ON  v.DepotId =d.Id
                                                            WHERE v.Id={vehicleId} LIMIT 1";
            var depots = await connection.QueryAsync<Depot>(query);

            // An empty result means the vehicle id is unknown or its DepotId matches no depot, and
            // the update is skipped.
            if (depots.Any())
            {
                // Only the row for this fleet and this exact vehicle is touched. The fleet-wide
                // row, created without a vehicle id, keeps its earlier time. The timestamp text
                // from Utility.GetUpdatedDateTime is quoted into the statement. If no matching row
                // exists, nothing is inserted; log rows are created only by DownSyncLogicByFleet.
                var q = $" UPDATE DOWNSYNCLOG SET LASTDOWNLOAD='{Utility.GetUpdatedDateTime()}' WHERE FLEETID={depots.FirstOrDefault().FleetId} AND VehicleId={vehicleId}";
                await connection.ExecuteAsync(q);
            }
        }

        public async Task InsertAllTrackedTireRetreadHistory(List<TrackedTireRetreadHistory> trackedTireRetreadHistorys)
        {
            // Bulk insert through the base helper, with no per-row lookup. Compare
            // SaveTrackedTireRetreadHistoryLocallyAsync, which upserts a single row.
            await InsertAllNoDeleteAsync(trackedTireRetreadHistorys);
        }

        public async Task<List<TrackedTireRetreadHistory>> GetLocalUpdatedTrackedTireRetreadHistory()
        {
            var connection = await VerifyTableAndGetConnection<TrackedTireRetreadHistory>();
            // Same id-sign and flag rule as GetLocallyUpdatedTrackedTire. Example: a flagged
            // retread with id -3 is returned, while a flagged retread with id 45 is not.
            return await connection.Table<TrackedTireRetreadHistory>().Where(x => x.Id < 0 && x.IsUpdated == true).ToListAsync();
        }

        public async Task<bool> SaveTrackedTireRetreadHistoryLocallyAsync(TrackedTireRetreadHistory trackedTireRetreadHistory)
        {
            var connection = await VerifyTableAndGetConnection<TrackedTireRetreadHistory>();
            // The same lookup-then-write upsert as InsertOrUpdateTrackedTire. It returns true when
            // the write touched a row. No audit fields are stamped, unlike
            // SaveTrackedTireLocallyAsync.
            var ttrhResult = await connection.Table<TrackedTireRetreadHistory>().FirstOrDefaultAsync(x => x.Id == trackedTireRetreadHistory.Id);
            if (ttrhResult != null)
            {
                return await connection.UpdateAsync(trackedTireRetreadHistory) > 0;
            }
            else
            {
                return await connection.InsertAsync(trackedTireRetreadHistory) > 0;
            }
        }

        public async Task InsertAllTrackedTireFitmentHistory(List<TrackedTireFitmentHistory> trackedTireFitmentHistory)
        {
            await InsertAllNoDeleteAsync(trackedTireFitmentHistory);
        }

        /// <summary>
        /// Unlike the retread and cost variants, this returns updated fitment rows whatever their
        /// id sign.
        /// </summary>
        public async Task<List<TrackedTireFitmentHistory>> GetLocalUpdatedTrackedTireFitmentHistory()
        {
            var connection = await VerifyTableAndGetConnection<TrackedTireFitmentHistory>();
            // Example: a server fitment row 88 edited on the device is returned here, while the
            // same edit on a retread row would be left out by the retread query.
            return await connection.Table<TrackedTireFitmentHistory>().Where(x => x.IsUpdated == true).ToListAsync();
        }

        public async Task<bool> SaveTrackedTireFitmentHistoryLocallyAsync(TrackedTireFitmentHistory trackedTireFitmentHistory)
        {
            var connection = await VerifyTableAndGetConnection<TrackedTireFitmentHistory>();
            // The fitment variant of the single-row upsert. The stored row is only used to choose
            // between update and insert.
            var tfhResult = await connection.Table<TrackedTireFitmentHistory>().FirstOrDefaultAsync(x => x.Id == trackedTireFitmentHistory.Id);
            if (tfhResult != null)
            {
                return await connection.UpdateAsync(trackedTireFitmentHistory) > 0;
            }
            else
            {
                return await connection.InsertAsync(trackedTireFitmentHistory) > 0;
            }
        }

        /// <summary>
        /// Uses the no-delete variant, as the other histories do, so a fleet's first download keeps
        /// the other costs of the fleets downloaded before it.
        /// </summary>
        public async Task InsertAllTrackedTireOtherCost(List<TrackedTireOtherCost> trackedTireOtherCosts)
        {
            await InsertAllNoDeleteAsync(trackedTireOtherCosts);
        }

        public async Task<List<TrackedTireOtherCost>> GetLocalUpdatedTrackedTireOthetCost()
        {
            var connection = await VerifyTableAndGetConnection<TrackedTireOtherCost>();
            // The same negative-id and IsUpdated filter as the tire and retread readers.
            return await connection.Table<TrackedTireOtherCost>().Where(x => x.Id < 0 && x.IsUpdated == true).ToListAsync();
        }

        public async Task<bool> SaveTrackedTireOtherCostLocallyAsync(TrackedTireOtherCost trackedTireOtherCost)
        {
            var connection = await VerifyTableAndGetConnection<TrackedTireOtherCost>();
            // The single-row upsert for other costs. The result is true when a row was inserted or
            // updated.
            var ttocResult = await connection.Table<TrackedTireOtherCost>().FirstOrDefaultAsync(x => x.Id == trackedTireOtherCost.Id);
            if (ttocResult != null)
            {
                return await connection.UpdateAsync(trackedTireOtherCost) > 0;
            }
            else
            {
                return await connection.InsertAsync(trackedTireOtherCost) > 0;
            }
        }

        /// <summary>
        /// InsertAllAsync from the base class is used here rather than the no-delete variant, so
        /// existing rows may not survive.
        /// </summary>
        public async Task InsertAllOdometerReading(List<OdometerReading> odometerReadings)
        {
            await InsertAllAsync(odometerReadings);
        }

        /// <summary>
        /// Upsert by id, one row at a time. Readings whose ids are not in the list are kept, unlike
        /// InsertAllOdometerReading.
        /// </summary>
        public async Task InsertAllNoDeleteOdometerReading(List<OdometerReading> odometerReadings)
        {
            // The connection is taken once and reused for each reading in the list.
            var connection = await VerifyTableAndGetConnection<OdometerReading>();
            foreach (OdometerReading odometerReading in odometerReadings)
            {
                // Existence is tested by loading every row with this id into a list instead of
                // using FirstOrDefault. An empty list means insert, and any match means update.
                var odometerReadingResult = await connection.Table<OdometerReading>().Where(x => x.Id == odometerReading.Id).ToListAsync();
                if (!odometerReadingResult.Any())
                {
                    await connection.InsertAsync(odometerReading);
                }
                else
                {
                    await connection.UpdateAsync(odometerReading);
                }
            }
        }

        public async Task<List<OdometerReading>> GetLocalUpdatedOdometerReading()
        {
            var connection = await VerifyTableAndGetConnection<OdometerReading>();
            // Includes server-id readings with pending changes, not only locally created ones.
            return await connection.Table<OdometerReading>().Where(x => x.IsUpdated).ToListAsync();
        }

        public async Task<bool> SaveOdoMeterReadingLocallyAsync(OdometerReading odometerReading)
        {
            // The same upsert as InsertOrUpdateOdometerReading further down, but this one reports
            // whether a row was written.
            var connection = await VerifyTableAndGetConnection<OdometerReading>();
            var odometerResult = await connection.Table<OdometerReading>().FirstOrDefaultAsync(x => x.Id == odometerReading.Id);
            if (odometerResult != null)
            {
                return await connection.UpdateAsync(odometerReading) > 0;
            }
            else
            {
                return await connection.InsertAsync(odometerReading) > 0;
            }
        }

        /// <summary>
        /// True if the number exists in the fleet, whether or not the tire is deleted.
        /// </summary>
        public async Task<bool> IsTireNumberExistLocally(int fleetId, string tireNumber)
        {
            // This simply checks the including-deleted lookup for null, so the two methods always
            // agree on which numbers are taken.
            return await GetDeletedTireNumberExistLocally(fleetId, tireNumber) != null;
        }

        /// <summary>
        /// Matches the tire number exactly within the fleet through its fleet new tire. Deleted
        /// tires are included, so a number in use by a deleted tire still counts as taken.
        /// </summary>
        public async Task<TrackedTire> GetDeletedTireNumberExistLocally(int fleetId, string tireNumber)
        {
            // Fleet membership is read from FleetNewTire, so both tables are verified before the
            // join.
            var connection = await VerifyTablesAndGetConnection<TrackedTire, FleetNewTire>();
            // The tire number is bound through the ? placeholder, and the fleet id is formatted
            // into the text. SQLite accepts == as equality, and a plain text comparison is
            // case-sensitive, unlike GetTrackedTireByNumberAsync, which upper-cases both sides.
            var query = $@" 
                    SELECT t.* FROM TrackedTire t
                    INNER JOIN FleetNewTire f
                        ON t.FleetNewTireId = f.Id
                    WHERE t.TireNumber==? AND f.FleetId={fleetId} LIMIT 1";
            var trTiires = await connection.QueryAsync<TrackedTire>(query, tireNumber);

            // LIMIT 1 caps the list at one tire, so the first element is the only candidate.
            if (trTiires != null && trTiires.Any())
            {
                return trTiires.FirstOrDefault();
            }

            return null;
        }

        /// <summary>
        /// Unlike GetTrackedTireByIdAsync, this does not filter the tire on IsDeleted and fills in
        /// no product display names.
        /// </summary>
        public async Task<TrackedTire> GetTrackedTireIncludingDeletedByIdAsync(int trackedTireId)
        {
            // Only the first verify call's connection is kept and used for every query below. The
            // second call is awaited for the retread tables, and its return value is dropped.
            var connection = await VerifyTablesAndGetConnection<TrackedTire, FleetNewTire, NewTireProduct>();
            await VerifyTablesAndGetConnection<TrackedTireRetreadHistory, FleetRetread, RetreadProduct>();

            var trackedTire = await connection.Table<TrackedTire>().FirstOrDefaultAsync(x => x.Id == trackedTireId);
            // The fleet new tire must be non-deleted. If it is missing or deleted, the product
            // stays null and the OTD fallback further down keeps the tire's stored OTD.
            var fleetNewTire = await connection.Table<FleetNewTire>().FirstOrDefaultAsync(x => x.Id == trackedTire.FleetNewTireId && x.IsDeleted == false);
            var newTireProduct = fleetNewTire == null ? null : await connection.Table<NewTireProduct>().FirstOrDefaultAsync(x => x.Id == fleetNewTire.NewTireProductId);
            // Both fields are overwritten on the object being returned, using the private helpers
            // below, rather than taken as loaded.
            trackedTire.LastTouchDate = await GetLastTouchDate(trackedTire);
            trackedTire.LastInspectionAvgRTD = await GetLatestTrackedTireInspectionRTD(trackedTire);

            // The retread row with the highest Life is the tire's current life. At life 0 the
            // depth comes from the new tire product; at any other life, including a null Life, it
            // comes from the retread product.
            TrackedTireRetreadHistory trackedTireRetreadHistory = await connection.Table<TrackedTireRetreadHistory>().Where(x => x.TrackedTireId == trackedTireId && x.IsDeleted == false).OrderByDescending(a => a.Life).FirstOrDefaultAsync();

            // With no non-deleted retread row, OTD and the last retread DOT week and year keep
            // their loaded values.
            if (trackedTireRetreadHistory != null)
            {
                FleetRetread fleetretread = await connection.Table<FleetRetread>().FirstOrDefaultAsync(x => x.Id == trackedTireRetreadHistory.FleetRetreadId);
                // The retread product is reached through the fleet retread row that the
                // current-life history points to.
                RetreadProduct retreadProduct = await connection.Table<RetreadProduct>().FirstOrDefaultAsync(x => x.Id == fleetretread.RetreadProductId);
                byte? life = trackedTireRetreadHistory.Life;
                // Widening a byte? to an int? keeps null as null, and in C# a null int? compared
                // with 0 is false. Example: Life 0 gives 0 and the new tire OTD; Life 2 gives 2
                // and the retread product's OTD.
                int? retreadcount = life == null ? (int?)null : (int)life;

                if (retreadcount == 0)
                {
                    // When the new tire product could not be resolved, OTD falls back to the
                    // loaded value instead of being cleared.
                    trackedTire.OTD = newTireProduct != null ? newTireProduct.OTD : trackedTire.OTD;
                }
                else
                {
                    trackedTire.OTD = retreadProduct.OTD;
                }

                // DOT week and year come from the highest-Life retread row, not from the most
                // recent retread by date as in GetRetreadViewByTrackedTireIdAsync.
                trackedTire.LastRetreadDOTWeek = trackedTireRetreadHistory.DOTWeek;
                trackedTire.LastRetreadDOTYear = trackedTireRetreadHistory.DOTYear;
            }

            return trackedTire;
        }

        public async Task<TrackedTire> GetTrackedTireByIdAsync(int trackedTireId)
        {
            // Four verify calls cover the eleven tables read in this method. Only the first call's
            // connection is kept, and it serves every query. The two private helpers verify their
            // own tables.
            var connection = await VerifyTablesAndGetConnection<TrackedTire, FleetNewTire, NewTireProduct>();
            await VerifyTablesAndGetConnection<TrackedTireRetreadHistory, FleetRetread, RetreadProduct>();
            await VerifyTablesAndGetConnection<Size, NewTireBrand, NewTirePattern>();
            await VerifyTablesAndGetConnection<RetreadBrand, RetreadPattern>();

            // Only tires not marked deleted are returned here.
            // GetTrackedTireIncludingDeletedByIdAsync applies no deleted filter to the tire.
            var trackedTire = await connection.Table<TrackedTire>().FirstOrDefaultAsync(x => x.Id == trackedTireId && x.IsDeleted == false);
            // A missing or deleted tire returns null before any related lookup runs.
            if (trackedTire == null)
            {
                return null;
            }

            var fleetNewTire = await connection.Table<FleetNewTire>().FirstOrDefaultAsync(x => x.Id == trackedTire.FleetNewTireId && x.IsDeleted == false);
            // The product is fetched through the fleet new tire's NewTireProductId. The fleet new
            // tire is found only if it is not deleted.
            var newTireProduct = await connection.Table<NewTireProduct>().FirstOrDefaultAsync(x => x.Id == fleetNewTire.NewTireProductId);
            // The same computed fields as the including-deleted lookup, from the same two helpers.
            trackedTire.LastTouchDate = await GetLastTouchDate(trackedTire);
            trackedTire.LastInspectionAvgRTD = await GetLatestTrackedTireInspectionRTD(trackedTire);

            // Same current-life rule as the including-deleted lookup. Here the retread's size,
            // brand and pattern names are also filled in from the retread product.
            TrackedTireRetreadHistory trackedTireRetreadHistory = await connection.Table<TrackedTireRetreadHistory>().Where(x => x.TrackedTireId == trackedTireId && x.IsDeleted == false).OrderByDescending(a => a.Life).FirstOrDefaultAsync();

            if (trackedTireRetreadHistory != null)
            {
                FleetRetread fleetRetread = await connection.Table<FleetRetread>().FirstOrDefaultAsync(x => x.Id == trackedTireRetreadHistory.FleetRetreadId);
                // The retread product is reached through the fleet retread. It supplies both the
                // OTD and the display names set below.
                RetreadProduct retreadProduct = await connection.Table<RetreadProduct>().FirstOrDefaultAsync(x => x.Id == fleetRetread.RetreadProductId);
                byte? life = trackedTireRetreadHistory.Life;
                int? retreadcount = life == null ? (int?)null : (int)life;

                if (retreadcount == 0)
                {
                    // At life 0 the OTD is read from the new tire product found above, with no
                    // fallback to the loaded value.
                    trackedTire.OTD = newTireProduct.OTD;
                }
                else
                {
                    trackedTire.OTD = retreadProduct.OTD;
                }

                trackedTire.LastRetreadDOTWeek = trackedTireRetreadHistory.DOTWeek;
                trackedTire.LastRetreadDOTYear = trackedTireRetreadHistory.DOTYear;
                // Null-conditional access leaves a name null when its size, brand or pattern row
                // is missing. Size comes from the shared Size table, while brand and pattern come
                // from the retread-specific tables.
                fleetRetread.Size = (await connection.Table<Size>().FirstOrDefaultAsync(x => x.Id == retreadProduct.SizeId))?.Name;
                fleetRetread.BrandName = (await connection.Table<RetreadBrand>().FirstOrDefaultAsync(brand => brand.Id == retreadProduct.BrandId))?.Name;
                fleetRetread.PatternName = (await connection.Table<RetreadPattern>().FirstOrDefaultAsync(pattern => pattern.Id == retreadProduct.PatternId))?.Name;
                // FleetRetread is set on the tire only inside this branch; with no retread row
                // this method leaves it untouched.
                trackedTire.FleetRetread = fleetRetread;
            }

            // Display names for the new tire are filled in only when its product row is found.
            if (newTireProduct != null)
            {
                // New tire names use the same Size table as retreads but the new-tire brand and
                // pattern tables.
                fleetNewTire.Size = (await connection.Table<Size>().FirstOrDefaultAsync(size => size.Id == newTireProduct.SizeId))?.Name;
                fleetNewTire.BrandName = (await connection.Table<NewTireBrand>().FirstOrDefaultAsync(brand => brand.Id == newTireProduct.BrandId))?.Name;
                fleetNewTire.PatternName = (await connection.Table<NewTirePattern>().FirstOrDefaultAsync(pattern => pattern.Id == newTireProduct.PatternId))?.Name;
                // FleetNewTire is attached only here, so a tire whose product row is missing is
                // returned without it.
                trackedTire.FleetNewTire = fleetNewTire;
            }

            return trackedTire;
        }

        /// <summary>
        /// The last touch date is the latest LastUpdateDateTime among the tire and its inspections,
        /// fitment, retread and cost rows. Deleted child rows are not filtered out here, so they
        /// also count.
        /// </summary>
        private async Task<DateTime> GetLastTouchDate(TrackedTire trackedtire)
        {
            var connection = await VerifyTablesAndGetConnection<TrackedTireInspection, TrackedTireFitmentHistory, TrackedTireRetreadHistory, TrackedTireOtherCost>();
            // The tire's own timestamp is the starting value and is only ever replaced by a later
            // one, so the result is never earlier than the tire's LastUpdateDateTime.
            DateTime lastTouchDate = trackedtire.LastUpdateDateTime;

            // Each query sorts descending and takes the first row, giving the newest row per child
            // table. Null means the tire has no rows in that table.
            var trkInspection = await connection.Table<TrackedTireInspection>().Where(x => x.TrackedTireId == trackedtire.Id).OrderByDescending(a => a.LastUpdateDateTime).FirstOrDefaultAsync();
            var trkFitHistory = await connection.Table<TrackedTireFitmentHistory>().Where(x => x.TrackedTireId == trackedtire.Id).OrderByDescending(a => a.LastUpdateDateTime).FirstOrDefaultAsync();
            var trkRetread = await connection.Table<TrackedTireRetreadHistory>().Where(x => x.TrackedTireId == trackedtire.Id).OrderByDescending(a => a.LastUpdateDateTime).FirstOrDefaultAsync();
            var trkCost = await connection.Table<TrackedTireOtherCost>().Where(x => x.TrackedTireId == trackedtire.Id).OrderByDescending(a => a.LastUpdateDateTime).FirstOrDefaultAsync();

            // The strict less-than keeps the current value on a tie. Example: tire 10:00,
            // inspection 12:00, fitment 11:00, no retread, cost 09:00 gives 12:00.
            if (trkInspection != null && (lastTouchDate < trkInspection.LastUpdateDateTime))
                lastTouchDate = trkInspection.LastUpdateDateTime;

            if (trkFitHistory != null && (lastTouchDate < trkFitHistory.LastUpdateDateTime))
                lastTouchDate = trkFitHistory.LastUpdateDateTime;

            if (trkRetread != null && (lastTouchDate < trkRetread.LastUpdateDateTime))
                lastTouchDate = trkRetread.LastUpdateDateTime;

            if (trkCost != null && (lastTouchDate < trkCost.LastUpdateDateTime))
                lastTouchDate = trkCost.LastUpdateDateTime;

            return lastTouchDate;
        }

        /// <summary>
        /// Average remaining tread depth from the two readings. Example: 8 and 6 give 7. If only
        /// one reading is present, that reading is used. If neither is present, the result is null.
        /// </summary>
        private async Task<double?> GetLatestTrackedTireInspectionRTD(TrackedTire trackedTire)
        {
            var connection = await VerifyTablesAndGetConnection<TrackedTireInspection, TrackedTireFitmentHistory, OdometerReading>();
            // The value starts null, so a tire with no qualifying inspection or fitment row
            // returns null.
            double? avgRTD = null;
            // An inspection row with a last-inspection odometer reading takes precedence. A
            // fitment history is consulted only when there is no such inspection.
            TrackedTireInspection trackedTireInspection = await connection.Table<TrackedTireInspection>().FirstOrDefaultAsync(x => x.TrackedTireId == trackedTire.Id && x.LastInspectionOdometerReadingId != null);
            // The first inspection with a last-inspection reading is used, with no ordering by
            // date. Unlike the fitment branch, the odometer reading is not looked up here, so its
            // deleted state does not matter.
            if (trackedTireInspection != null)
            {
                if (trackedTireInspection.LastInspectionRtd1 != null && trackedTireInspection.LastInspectionRtd2 != null)
                {
                    // The sum is held as double?, so dividing by 2 keeps the fraction. Example: 7
                    // and 6 give 6.5.
                    double? avgtotal = trackedTireInspection.LastInspectionRtd1 + trackedTireInspection.LastInspectionRtd2;
                    double? avg = 2;
                    avgRTD = avgtotal / avg;
                }
                else if (trackedTireInspection.LastInspectionRtd1 == null && trackedTireInspection.LastInspectionRtd2 == null)
                    avgRTD = null;
                else if (trackedTireInspection.LastInspectionRtd1 != null && trackedTireInspection.LastInspectionRtd2 == null)
                    avgRTD = trackedTireInspection.LastInspectionRtd1;
                else if (trackedTireInspection.LastInspectionRtd1 == null && trackedTireInspection.LastInspectionRtd2 != null)
                    avgRTD = trackedTireInspection.LastInspectionRtd2;
            }
            else
            {
                // This branch runs only when no inspection with a last-inspection reading exists.
                // Again the first matching fitment row is taken, without ordering.
                var trackedTireFHistory = await connection.Table<TrackedTireFitmentHistory>().FirstOrDefaultAsync(x => x.TrackedTireId == trackedTire.Id && x.LastInspectionOdometerReadingId != null);
                if (trackedTireFHistory != null)
                {
                    // The fitment value counts only while its odometer reading still exists and is
                    // not deleted. Otherwise the result stays null.
                    var odoReading = await connection.Table<OdometerReading>().FirstOrDefaultAsync(x => x.IsDeleted == false && x.Id == trackedTireFHistory.LastInspectionOdometerReadingId);
                    if (odoReading != null)
                    {
                        // The same averaging rules as the inspection branch. A change to one rule
                        // needs the same change in the other.
                        if (trackedTireFHistory.LastInspectionRtd1 != null && trackedTireFHistory.LastInspectionRtd2 != null)
                        {
                            double? avgtotal = trackedTireFHistory.LastInspectionRtd1 + trackedTireFHistory.LastInspectionRtd2;
                            double? avg = 2;
                            avgRTD = avgtotal / avg;
                        }
                        else if (trackedTireFHistory.LastInspectionRtd1 == null && trackedTireFHistory.LastInspectionRtd2 == null)
                            avgRTD = null;
                        else if (trackedTireFHistory.LastInspectionRtd1 != null && trackedTireFHistory.LastInspectionRtd2 == null)
                            avgRTD = trackedTireFHistory.LastInspectionRtd1;
                        else if (trackedTireFHistory.LastInspectionRtd1 == null && trackedTireFHistory.LastInspectionRtd2 != null)
                            avgRTD = trackedTireFHistory.LastInspectionRtd2;
                    }
                }
            }
            return avgRTD;
        }

        /// <summary>
        /// Comparison is case-insensitive by upper-casing both sides. Deleted tires are excluded,
        /// and no fleet filter applies.
        /// </summary>
        public async Task<TrackedTire> GetTrackedTireByNumberAsync(string trackedTireNumber)
        {
            var connection = await VerifyTableAndGetConnection<TrackedTire>();
            // With no fleet filter, tires in different fleets can share a number, and
            // FirstOrDefault returns whichever match the query yields first, with no ordering.
            return await connection.Table<TrackedTire>().Where(x => x.TireNumber.ToUpper() == trackedTireNumber.ToUpper() && x.IsDeleted == false).FirstOrDefaultAsync();
        }

        public async Task<OdometerReading> GetOdometerReadingByIdAsync(int odometerReadingId)
        {
            var connection = await VerifyTableAndGetConnection<OdometerReading>();
            // A deleted reading reads as null, the same as an unknown id.
            return await connection.Table<OdometerReading>().FirstOrDefaultAsync(x => x.Id == odometerReadingId && x.IsDeleted == false);
        }

        public async Task<List<OdometerReading>> GetOdometerReadingsByVehicleId(int vehicleId)
        {
            var connection = await VerifyTableAndGetConnection<OdometerReading>();
            // Only readings for this vehicle that are still flagged for upload are returned.
            return await connection.Table<OdometerReading>().Where(o => o.IndividualVehicleId == vehicleId && o.IsUpdated).ToListAsync();
        }

        public async Task<TrackedTireRetreadHistory> GetTrackedTireRetreadHistoryByIdAsync(int trackedTireRetreadHistoryId)
        {
            var connection = await VerifyTableAndGetConnection<TrackedTireRetreadHistory>();
            // A deleted retread row reads as null, the same as an unknown id.
            return await connection.Table<TrackedTireRetreadHistory>().FirstOrDefaultAsync(x => x.Id == trackedTireRetreadHistoryId && x.IsDeleted == false);
        }

        public async Task<TrackedTireFitmentHistory> GetTrackedTireFitmentHistoryByIdAsync(int trackedTireFitmentHistoryId)
        {
            var connection = await VerifyTableAndGetConnection<TrackedTireFitmentHistory>();
            // A deleted fitment row reads as null, the same as an unknown id.
            return await connection.Table<TrackedTireFitmentHistory>().FirstOrDefaultAsync(x => x.Id == trackedTireFitmentHistoryId && x.IsDeleted == false);
        }

        public async Task<List<TrackedTireRetreadHistory>> GetTrackedTireRetreadHistoriesByTrackedTireIdAsync(int trackedTireId)
        {
            var connection = await VerifyTableAndGetConnection<TrackedTireRetreadHistory>();
            // Rows come back in table order; the retread view query further down sorts by Life
            // instead.
            return await connection.Table<TrackedTireRetreadHistory>().Where(x => x.TrackedTireId == trackedTireId && x.IsDeleted == false).ToListAsync();
        }

        public async Task<TrackedTireInspection> GetTrackedTireInspectionByIdAsync(int trackedTireInspectionId)
        {
            var connection = await VerifyTableAndGetConnection<TrackedTireInspection>();
            // Unlike the retread and fitment lookups by id, there is no IsDeleted filter, so a
            // deleted inspection is still returned.
            return await connection.Table<TrackedTireInspection>().FirstOrDefaultAsync(x => x.Id == trackedTireInspectionId);
        }

        public async Task<TrackedTireOtherCost> GetTrackedTireOtherCostByIdAsync(int trackedTireOtherCostId)
        {
            var connection = await VerifyTableAndGetConnection<TrackedTireOtherCost>();
            // No IsDeleted filter applies, so a deleted cost row is still returned.
            return await connection.Table<TrackedTireOtherCost>().FirstOrDefaultAsync(x => x.Id == trackedTireOtherCostId);
        }

        public async Task<List<TrackedTireFitmentHistoryView>> GetFitmentHistoryViewsByTrackedTireIdAsync(int trackedTireId, string languageCode)
        {
            // The inspection half reports InspectionType 2 whenever a last-inspection reading
            // exists, while the fitment half keeps the stored type. UNION drops rows that are
            // identical across both halves. Rows sort by the derived date, so fitment-only rows
            // sort by their fitment reading date.
            var connection = await VerifyTablesAndGetConnection<TrackedTireFitmentHistory, Vehicle, OdometerReading, Damage, FleetVehicleType>();
            // Inner joins to vehicle, fleet vehicle type and mounting position drop rows whose
            // vehicle is deleted or missing, or whose position code has no match in the vehicle's
            // layout. Damage is a left join, so a missing damage or one with no entry in the
            // requested language leaves DamageName null.
            await VerifyTablesAndGetConnection<VehicleLayoutMountingPosition, TrackedTireInspection>();

            // Both fitment histories and inspections feed one timeline. When a row has no
            // last-inspection odometer reading, its fitment values, date and damage stand in, and
            // InspectionType becomes 99 to mark the entry as a fitment.
            string query = $@"
                SELECT DISTINCT 
                    (CASE WHEN ttfh.LastInspectionOdometerReadingId IS NULL THEN ior1.DateTime         ELSE ior.DateTime END) AS LastInspectionDateTime,
                    vlmp.Description AS MountingPositionDescription,
                    vlmp.USDescription AS USMountingPositionDescription,
                    v.Number AS VehicleNumber,
                    (CASE WHEN ttfh.LastInspectionOdometerReadingId IS NULL THEN ttfh.FitmentRtd1      ELSE ttfh.LastInspectionRtd1 END) AS LastInspectionRtd1,
                    (CASE WHEN ttfh.LastInspectionOdometerReadingId IS NULL THEN ttfh.FitmentRtd2      ELSE	ttfh.LastInspectionRtd2 END) AS LastInspectionRtd2,
                    (CASE WHEN ttfh.LastInspectionOdometerReadingId IS NULL THEN ttfh.FitmentPressure  ELSE ttfh.LastInspectionPressure END) AS LastInspectionPressure,
                    d.Name AS DamageName, 
                    ttfh.MountGUID,
                    (CASE WHEN ttfh.LastInspectionOdometerReadingId IS NULL THEN 99 else ttfh.InspectionType end) AS InspectionType
                FROM trackedtirefitmenthistory ttfh 
                LEFT OUTER JOIN OdometerReading ior ON ttfh.LastInspectionOdometerReadingId = ior.id 
                LEFT OUTER JOIN OdometerReading ior1 ON ttfh.FitmentOdometerReadingId = ior1.id 
                LEFT OUTER JOIN Damage d ON (CASE WHEN ttfh.LastInspectionOdometerReadingId IS NULL THEN ttfh.FitmentDamageId ELSE ttfh.LastInspectionDamageId END) = d.Id AND d.LanguageCode = ? 
                INNER JOIN Vehicle v ON ttfh.IndividualVehicleId = v.Id 
                INNER JOIN FleetVehicleType fvt ON fvt.Id = v.FleetVehicleTypeId
                INNER JOIN VehicleLayoutMountingPosition vlmp ON fvt.VehicleLayoutId = vlmp.VehicleLayoutId AND ttfh.MountingPositionCode = vlmp.MountingPositionCode
                WHERE ttfh.TrackedTireId = {trackedTireId}
                    AND ttfh.IsDeleted = 0 
                    AND v.IsDeleted = 0 

                UNION  

                SELECT DISTINCT 
                    (CASE WHEN ttfh.LastInspectionOdometerReadingId IS NULL THEN ior1.DateTime         ELSE ior.DateTime END) AS LastInspectionDateTime,
                    vlmp.Description AS MountingPositionDescription,
                    vlmp.USDescription AS USMountingPositionDescription,
                    v.Number AS VehicleNumber,
                    (CASE WHEN ttfh.LastInspectionOdometerReadingId IS NULL THEN ttfh.FitmentRtd1      ELSE ttfh.LastInspectionRtd1 END) AS LastInspectionRtd1,
                    (CASE WHEN ttfh.LastInspectionOdometerReadingId IS NULL THEN ttfh.FitmentRtd2      ELSE	ttfh.LastInspectionRtd2 END) AS LastInspectionRtd2,
                    (CASE WHEN ttfh.LastInspectionOdometerReadingId IS NULL THEN ttfh.FitmentPressure  ELSE ttfh.LastInspectionPressure END) AS LastInspectionPressure,
                    d.Name AS DamageName, 
                    ttfh.MountGUID,
                    (CASE WHEN ttfh.LastInspectionOdometerReadingId IS NULL THEN 99 else 2 end) AS InspectionType
                FROM trackedtireinspection ttfh 
                LEFT OUTER JOIN OdometerReading ior ON ttfh.LastInspectionOdometerReadingId = ior.id 
                LEFT OUTER JOIN OdometerReading ior1 ON ttfh.FitmentOdometerReadingId = ior1.id 
                LEFT OUTER JOIN Damage d ON (CASE WHEN ttfh.LastInspectionOdometerReadingId IS NULL THEN ttfh.FitmentDamageId ELSE ttfh.LastInspectionDamageId END) = d.Id AND d.LanguageCode = ? 
                INNER JOIN Vehicle v ON ttfh.IndividualVehicleId = v.Id 
                INNER JOIN FleetVehicleType fvt ON fvt.Id = v.FleetVehicleTypeId
                INNER JOIN VehicleLayoutMountingPosition vlmp ON fvt.VehicleLayoutId = vlmp.VehicleLayoutId AND ttfh.MountingPositionCode = vlmp.MountingPositionCode
                WHERE ttfh.TrackedTireId = {trackedTireId}
                    AND ttfh.IsDeleted = 0  
                    AND v.IsDeleted = 0

                order by LastInspectionDateTime";

            // The language code is passed twice because each half of the UNION has its own
            // placeholder.
            return await connection.QueryAsync<TrackedTireFitmentHistoryView>(query, languageCode, languageCode);
        }

        public async Task<List<TrackedTireRetreadHistoryView>> GetRetreadHistoryViewsByTrackedTireIdAsync(int trackedTireId)
        {
            var connection = await VerifyTablesAndGetConnection<TrackedTireRetreadHistory, FleetRetread, Currency>();
            // The inner join drops retread rows whose fleet retread is missing, and currency is a
            // left join, so CurrencyCode and CurrencySymbol can be null. Ordering by Life lists
            // the first life first.
            string query = $@"select ttrh.Id, 
                                        ttrh.RetreadDateTime, 
                                        ttrh.Life, 
                                        fr.ProductName as RetreadProductName, 
                                        ttrh.Cost, 
                                        c.Code as CurrencyCode, 
                                        c.Symbol as CurrencySymbol,
                                        ttrh.DOTYear,
                                        ttrh.DOTWeek
                                    from TrackedTireRetreadHistory ttrh 
                                    inner join FleetRetread fr on ttrh.FleetRetreadId = fr.Id 
                                    left outer join Currency c on ttrh.CostCurrencyId = c.Id 
                                    where ttrh.trackedtireid = {trackedTireId.ToString()} AND ttrh.IsDeleted=0 order by ttrh.Life";
            // No parameters are bound; the tire id is already part of the SQL text.
            return await connection.QueryAsync<TrackedTireRetreadHistoryView>(query);
        }

        public async Task<List<TrackedTireOtherCostView>> GetOtherCostViewsByTrackedTireIdAsync(int trackedTireId)
        {
            var connection = await VerifyTablesAndGetConnection<TrackedTireOtherCost, Currency>();
            // Only non-deleted costs are listed, oldest first by OtherCostDateTime. A missing
            // currency leaves the code and symbol null.
            string query = $@"select ttoc.Id, 
                                        ttoc.OtherCostDateTime, 
                                        ttoc.Description, 
                                        ttoc.Cost, 
                                        c.Code as CurrencyCode, 
                                        c.Symbol as CurrencySymbol, 
                                        ttoc.ServiceType 
                                    from TrackedTireOtherCost ttoc 
                                    left outer join Currency c on ttoc.CostCurrencyId = c.Id 
                                    where ttoc.trackedtireid = {trackedTireId.ToString()} AND ttoc.IsDeleted=0 order by ttoc.OtherCostDateTime";
            return await connection.QueryAsync<TrackedTireOtherCostView>(query);
        }

        /// <summary>
        /// Local rows that have no server id yet carry negative ids, so each new one takes the next
        /// id below the lowest negative id in the table. Example: if the lowest existing ids are -1
        /// and -4, this returns -5. With no rows, or only server-assigned positive ids, it starts
        /// at -1.
        /// </summary>
        public async Task<int> GetNextNewTrackedTireIdAsync()
        {
            var connection = await VerifyTableAndGetConnection<TrackedTire>();
            // The count only short-circuits an empty table. The result would be -1 either way,
            // because the negative-id query would find nothing.
            var rowCount = await connection.Table<TrackedTire>().CountAsync();
            if (rowCount > 0)
            {
                // Ordering ascending on negative ids puts the most negative first, so subtracting
                // one always yields an id no other local row holds.
                var trackedTire = await connection.Table<TrackedTire>().Where(x => x.Id < 0).OrderBy(x => x.Id).FirstOrDefaultAsync();
                if (trackedTire != null)
                {
                    // Example: if the lowest id is -7, the next id is -8, so new ids keep
                    // decreasing as local rows are added.
                    int id = trackedTire.Id - 1;
                    return id;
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
        /// Same negative-id scheme as tracked tires. Example: with retread rows -2 and -3 present,
        /// the next id is -4; with none below zero, the next id is -1.
        /// </summary>
        public async Task<int> GetNextNewTrackedTireRetreadHistoryIdAsync()
        {
            var connection = await VerifyTableAndGetConnection<TrackedTireRetreadHistory>();
            // Ids are unique within each table only; a retread row and a tire can both hold -1.
            var rowCount = await connection.Table<TrackedTireRetreadHistory>().CountAsync();
            if (rowCount > 0)
            {
                // The most negative retread id comes first in ascending order; the next id is one
                // below it.
                var trHistory = await connection.Table<TrackedTireRetreadHistory>().Where(x => x.Id < 0).OrderBy(x => x.Id).FirstOrDefaultAsync();
                if (trHistory != null)
                {
                    int id = trHistory.Id - 1;
                    return id;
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
        /// Only known, non-deleted tires of the fleet are listed, each with its new tire product
        /// name. Damage is a left join so tires without damage still appear.
        /// </summary>
        public async Task<List<TrackedTireView>> GetTrackedTireViewsWithoutUnknownTiresByFleetIdAsync(int fleetId)
        {
            var connection = await VerifyTablesAndGetConnection<TrackedTire, FleetNewTire, Damage>();
            // DamageName is filled from the damage Code column, not a localized name, and no
            // language filter applies to this join. The flags are compared with 0, matching
            // booleans stored as integers.
            var query = $@"SELECT 
	                                                        tt.id,
                                                            tt.FleetDepotId,
	                                                        tt.TireNumber, 
	                                                        tt.StockDateTime, 
	                                                        tt.StockRtd1, 
	                                                        tt.StockRtd2, 
	                                                        tt.Status AS TrackedTireStatus, 
	                                                        tt.DamageId,
	                                                        fnt.ProductName as NewTireProductName,
                                                            d.Code DamageName,
                                                            tt.CreatedDateTime
                                                            FROM TrackedTire tt 
	                                                        INNER JOIN FleetNewTire fnt 
	                                                            ON fnt.Id = tt.FleetNewTireId
                                                            LEFT JOIN Damage d
                                                                ON d.Id = tt.DamageId
	                                                        WHERE fnt.FleetId= {fleetId.ToString()} AND tt.IsUnknownTire=0 AND tt.IsDeleted=0";

            return await connection.QueryAsync<TrackedTireView>(query);
        }

        /// <summary>
        /// The most recent retread by date wins, not the highest Life. Returns null when the tire
        /// has no non-deleted retread.
        /// </summary>
        public async Task<TrackedTireView> GetRetreadViewByTrackedTireIdAsync(int trackedTireId)
        {
            var connection = await VerifyTablesAndGetConnection<TrackedTireRetreadHistory, FleetRetread>();
            // Only TrackedTireId, FleetRetreadId, Life and RetreadProductName are selected, so
            // every other field on the returned view keeps its default.
            string query = $@"select ttrh.TrackedTireId,
                                                                                ttrh.FleetRetreadId,  
                                                                                ttrh.Life, 
                                                                                fr.ProductName as RetreadProductName 
                                                                                from trackedtireretreadhistory ttrh 
                                                                                inner join fleetretread fr 
                                                                                on ttrh.FleetRetreadId = fr.Id 
                                                                                where trackedtireid = {trackedTireId.ToString()} AND ttrh.IsDeleted=0 order by RetreadDateTime desc limit 1";
            var trRetreadIterables = await connection.QueryAsync<TrackedTireView>(query);

            // LIMIT 1 leaves at most one row, so the first element is the whole result.
            if (trRetreadIterables != null && trRetreadIterables.Any())
            {
                return trRetreadIterables.FirstOrDefault();
            }

            return null;
        }

        /// <summary>
        /// Fleet membership comes through the fleet new tire, so a tire with no matching fleet new
        /// tire row is never returned.
        /// </summary>
        public async Task<List<TrackedTire>> GetKnownTrackedTiresByFleetId(int fleetId)
        {
            var connection = await VerifyTablesAndGetConnection<TrackedTire, FleetNewTire>();
            // The same fleet, deleted and unknown-tire filters as
            // GetTrackedTireViewsWithoutUnknownTiresByFleetIdAsync, but whole tire rows are
            // returned instead of the view.
            var query = $@"SELECT  tt.* FROM trackedtire tt 
                                                                INNER JOIN FleetNewTire fnt 
                                                                 ON tt.FleetNewTireId = fnt.Id 
                                                                WHERE fnt.FleetId={fleetId} AND tt.IsDeleted=0 AND tt.IsUnknownTire=0";
            return await connection.QueryAsync<TrackedTire>(query);
        }

        public async Task<TrackedTireInspection> GetTrackedTireInspectionByTrackedTireId(int trackedTireId)
        {
            var connection = await VerifyTableAndGetConnection<TrackedTireInspection>();
            // Only the first non-deleted inspection is returned, with no ordering, even if the
            // tire has several.
            return await connection.Table<TrackedTireInspection>().FirstOrDefaultAsync(x => x.TrackedTireId == trackedTireId && x.IsDeleted == false);
        }

        public async Task<int> DeleteTrackedTireRetreadHistoryLocallyAsync(int trackedTireRetreadHistoryId)
        {
            var connection = await VerifyTableAndGetConnection<TrackedTireRetreadHistory>();
            // A hard delete of the row found by id. The result is the count of rows removed, and 0
            // when the id is unknown. No IsUpdated or id-sign check applies, so server rows can be
            // removed too.
            var trackedtireRetreadHistory = await connection.Table<TrackedTireRetreadHistory>().FirstOrDefaultAsync(x => x.Id == trackedTireRetreadHistoryId);
            if (trackedtireRetreadHistory != null)
            {
                return await connection.DeleteAsync(trackedtireRetreadHistory);
            }

            return 0;
        }

        public async Task<int> DeleteTrackedTireFitmentHistoryLocallyAsync(int trackedTireFitmentHistoryId)
        {
            var connection = await VerifyTableAndGetConnection<TrackedTireFitmentHistory>();
            // The same hard delete by id for fitment rows; 0 means no row had the id.
            var trackedtireFitmentHistory = await connection.Table<TrackedTireFitmentHistory>().FirstOrDefaultAsync(x => x.Id == trackedTireFitmentHistoryId);
            if (trackedtireFitmentHistory != null)
            {
                return await connection.DeleteAsync(trackedtireFitmentHistory);
            }

            return 0;
        }

        public async Task<int> DeleteTrackedTireInspectionLocallyAsync(int trackedTireInspectionId)
        {
            var connection = await VerifyTableAndGetConnection<TrackedTireInspection>();
            // The same hard delete by id for inspections. Photos and suggested services that refer
            // to it are not touched here.
            var trackedtireInspection = await connection.Table<TrackedTireInspection>().FirstOrDefaultAsync(x => x.Id == trackedTireInspectionId);
            if (trackedtireInspection != null)
            {
                return await connection.DeleteAsync(trackedtireInspection);
            }

            return 0;
        }

        public async Task<int> DeleteTrackedTireOtherCostLocallyAsync(int trackedTireOtherCostId)
        {
            var connection = await VerifyTableAndGetConnection<TrackedTireOtherCost>();
            // The same hard delete by id for other costs; 0 means the id was not found.
            var ttoc = await connection.Table<TrackedTireOtherCost>().FirstOrDefaultAsync(x => x.Id == trackedTireOtherCostId);
            if (ttoc != null)
            {
                return await connection.DeleteAsync(ttoc);
            }

            return 0;
        }

        /// <summary>
        /// Vehicles with at least one inspection where either the inspection or its tire still has
        /// pending changes.
        /// </summary>
        public async Task<List<Vehicle>> GetVehicleByUpdatedTrackedTire()
        {
            var connection = await VerifyTablesAndGetConnection<Vehicle, TrackedTireInspection, TrackedTire>();
            // Environment.NewLine only separates the SQL lines. DISTINCT collapses a vehicle that
            // has many matching inspections into one row. Since only inspections link tires to
            // vehicles here, pending fitment, retread, cost or odometer rows alone do not bring a
            // vehicle back.
            var query = $"SELECT  distinct  v.* FROM Vehicle v {Environment.NewLine}" +
                                            $"INNER JOIN TrackedTireInspection tti On v.Id=tti.IndividualVehicleId {Environment.NewLine}" +
                                            $"INNER JOIN TrackedTire tt on tti.TrackedTireId=tt.Id {Environment.NewLine}" +
                                            $"WHERE tt.IsUpdated=1 OR tti.IsUpdated=1";
            return await connection.QueryAsync<Vehicle>(query);
        }

        /// <summary>
        /// Tires on this vehicle that have pending changes themselves or through an inspection. A
        /// tire appears once however many inspections match.
        /// </summary>
        public async Task<List<TrackedTire>> GetTrackedTireBasedOnVehicleId(int vehicleId)
        {
            var connection = await VerifyTablesAndGetConnection<TrackedTire, TrackedTireInspection, Vehicle>();
            // A flagged tire appears only if it has an inspection on this vehicle; tires linked
            // only through fitment history are left out.
            var query = $@"SELECT distinct tt.* FROM TrackedTire tt
	                                        INNER JOIN TrackedTireInspection tti On tti.TrackedTireId=tt.Id
	                                        INNER JOIN Vehicle v On v.Id = tti.IndividualVehicleId
	                                        WHERE (tt.IsUpdated=1 OR tti.IsUpdated=1) AND v.Id={vehicleId}";

            return await connection.QueryAsync<TrackedTire>(query);
        }

        /// <summary>
        /// Each count runs only while the earlier counts are all zero, so the first table with a
        /// pending change ends the checks. The result is true if any of the six tables has a row
        /// with IsUpdated set.
        /// </summary>
        public async Task<bool> IsSyncUpRequiredAsync()
        {
            var connection = await VerifyTablesAndGetConnection<TrackedTire, TrackedTireRetreadHistory, TrackedTireInspection, OdometerReading>();
            await VerifyTablesAndGetConnection<TrackedTireFitmentHistory, TrackedTireOtherCost>();

            // Each result carries the previous non-zero count forward. Example: tires 0, retreads
            // 3 gives result2 = 3, and result3 to result6 copy 3 without querying.
            var result1 = await connection.Table<TrackedTire>().Where(x => x.IsUpdated).CountAsync();
            var result2 = (result1 > 0) ? result1 : await connection.Table<TrackedTireRetreadHistory>().Where(x => x.IsUpdated).CountAsync();
            var result3 = (result2 > 0) ? result2 : await connection.Table<TrackedTireInspection>().Where(x => x.IsUpdated).CountAsync();
            var result4 = (result3 > 0) ? result3 : await connection.Table<OdometerReading>().Where(x => x.IsUpdated).CountAsync();
            var result5 = (result4 > 0) ? result4 : await connection.Table<TrackedTireFitmentHistory>().Where(x => x.IsUpdated).CountAsync();
            var result6 = (result5 > 0) ? result5 : await connection.Table<TrackedTireOtherCost>().Where(x => x.IsUpdated).CountAsync();

            // result6 alone would give the same answer, since any non-zero earlier count is
            // carried into it.
            if (result1 > 0 || result2 > 0 || result3 > 0 || result4 > 0 || result5 > 0 || result6 > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Once the server accepts a locally created tire, every child row still pointing at the
        /// temporary negative id is repointed at the server id. Rows are matched only by tracked
        /// tire id, so each child table is rewritten in full for that tire.
        /// </summary>
        public async Task ReplaceNewWithActualTrackedTireAsync(int newlyInsertedTrackedTireId, int actualTrackedTireId)
        {
            // The tire row is not touched here; only child rows are repointed. Movement history,
            // photo, suggested service and rim mapping rows are not repointed by this method.
            var connection = await VerifyTablesAndGetConnection<TrackedTireRetreadHistory, TrackedTireInspection, TrackedTireFitmentHistory, TrackedTireOtherCost>();

            // Each list is loaded first and then written row by row. Only TrackedTireId changes,
            // so a child with its own negative id keeps it.
            var trackedTireRetreadHistories = await connection.Table<TrackedTireRetreadHistory>().Where(x => x.TrackedTireId == newlyInsertedTrackedTireId).ToListAsync();
            if (trackedTireRetreadHistories != null)
            {
                foreach (var trackedTireRetreadHistory in trackedTireRetreadHistories)
                {
                    trackedTireRetreadHistory.TrackedTireId = actualTrackedTireId;
                    await connection.UpdateAsync(trackedTireRetreadHistory);
                }
            }

            // Inspections follow the same load-then-update pattern; an empty list simply skips the
            // loop.
            var trackedTireInspections = await connection.Table<TrackedTireInspection>().Where(x => x.TrackedTireId == newlyInsertedTrackedTireId).ToListAsync();
            if (trackedTireInspections != null)
            {
                foreach (var trackedTireInspection in trackedTireInspections)
                {
                    trackedTireInspection.TrackedTireId = actualTrackedTireId;
                    await connection.UpdateAsync(trackedTireInspection);
                }
            }

            // Fitment histories are repointed in the same way.
            var trackedTireFitmentHistories = await connection.Table<TrackedTireFitmentHistory>().Where(x => x.TrackedTireId == newlyInsertedTrackedTireId).ToListAsync();
            if (trackedTireFitmentHistories != null)
            {
                foreach (var trackedTireFitmentHistory in trackedTireFitmentHistories)
                {
                    trackedTireFitmentHistory.TrackedTireId = actualTrackedTireId;
                    await connection.UpdateAsync(trackedTireFitmentHistory);
                }
            }

            // Other costs are repointed last. The four passes are independent, so their order
            // affects only which rows are written first.
            var trackedTireOtherCosts = await connection.Table<TrackedTireOtherCost>().Where(x => x.TrackedTireId == newlyInsertedTrackedTireId).ToListAsync();
            if (trackedTireOtherCosts != null)
            {
                foreach (var trackedTireOtherCost in trackedTireOtherCosts)
                {
                    trackedTireOtherCost.TrackedTireId = actualTrackedTireId;
                    await connection.UpdateAsync(trackedTireOtherCost);
                }
            }
        }

        /// <summary>
        /// Swaps a temporary odometer reading id for the server id in both the fitment and the
        /// last-inspection references of inspections and fitment histories. Both columns are
        /// checked because one reading can be referenced through either.
        /// </summary>
        public async Task ReplaceNewWithActualOdometerReadingId(int newlyInsertedOdometerReadingId, int actualOdometerReadingId)
        {
            var connection = await VerifyTablesAndGetConnection<TrackedTireInspection, TrackedTireFitmentHistory>();

            // A row that holds the id in both columns is loaded and written twice, once in each
            // pass, and ends with both references swapped. The inspection passes run before the
            // fitment passes.
            var trackedTireInspections = await connection.Table<TrackedTireInspection>().Where(x => x.FitmentOdometerReadingId == newlyInsertedOdometerReadingId).ToListAsync();
            if (trackedTireInspections != null)
            {
                foreach (var trackedTireInspection in trackedTireInspections)
                {
                    trackedTireInspection.FitmentOdometerReadingId = actualOdometerReadingId;
                    await connection.UpdateAsync(trackedTireInspection);
                }
            }

            // The second pass finds the rows whose last-inspection reference holds the temporary
            // id.
            var trackedTireInspection1 = await connection.Table<TrackedTireInspection>().Where(x => x.LastInspectionOdometerReadingId == newlyInsertedOdometerReadingId).ToListAsync();
            if (trackedTireInspection1 != null)
            {
                foreach (var trackedTireInspection in trackedTireInspection1)
                {
                    trackedTireInspection.LastInspectionOdometerReadingId = actualOdometerReadingId;
                    await connection.UpdateAsync(trackedTireInspection);
                }
            }

            // The fitment reference on fitment histories is swapped without an id-sign check,
            // unlike the final pass.
            var trackedTireFitmentHistories = await connection.Table<TrackedTireFitmentHistory>().Where(x => x.FitmentOdometerReadingId == newlyInsertedOdometerReadingId).ToListAsync();
            if (trackedTireFitmentHistories != null)
            {
                foreach (var trackedTireFitmentHistory in trackedTireFitmentHistories)
                {
                    trackedTireFitmentHistory.FitmentOdometerReadingId = actualOdometerReadingId;
                    await connection.UpdateAsync(trackedTireFitmentHistory);
                }
            }

            var trackedTireFitmentHistory1 = await connection.Table<TrackedTireFitmentHistory>().Where(x => x.LastInspectionOdometerReadingId == newlyInsertedOdometerReadingId).ToListAsync();
            if (trackedTireFitmentHistory1 != null)
            {
                foreach (var trackedTireFitmentHistory in trackedTireFitmentHistory1)
                {
                    // The query already matched this id, so the negative check limits the swap to
                    // temporary ids. Every matched row is still written back, whether or not the
                    // id changed.
                    if (trackedTireFitmentHistory.LastInspectionOdometerReadingId != null)
                    {
                        if (trackedTireFitmentHistory.LastInspectionOdometerReadingId < 0)
                        {
                            trackedTireFitmentHistory.LastInspectionOdometerReadingId = actualOdometerReadingId;
                        }
                    }
                    await connection.UpdateAsync(trackedTireFitmentHistory);
                }
            }
        }

        /// <summary>
        /// When a new tire fails to upload, its locally created children (negative ids) stop being
        /// flagged for upload. They stay on the device but are no longer picked up by the upload
        /// queries.
        /// </summary>
        public async Task UpdateCorrespondingTrackedTireIdTrackedTireInsertFailed(int trackedTireId)
        {
            var connnection = await VerifyTablesAndGetConnection<TrackedTireRetreadHistory, TrackedTireInspection, TrackedTireFitmentHistory, TrackedTireOtherCost>();

            // Only negative-id rows are queried, so the inner Id < 0 test always holds and every
            // loaded row is unflagged. Children that already have server ids keep their flags, and
            // the tire row itself is not changed.
            var trackedTireRetreadHistoryResult = await connnection.Table<TrackedTireRetreadHistory>().Where(x => x.TrackedTireId == trackedTireId && x.Id < 0).ToListAsync();
            if (trackedTireRetreadHistoryResult != null && trackedTireRetreadHistoryResult.Any())
            {
                foreach (var trr in trackedTireRetreadHistoryResult)
                {
                    if (trr.Id < 0)
                        trr.IsUpdated = false;
                    await connnection.UpdateAsync(trr);
                }
            }

            // Inspections get the same treatment: local rows under this tire stop being flagged
            // for upload.
            var trackedTireInspectionResult = await connnection.Table<TrackedTireInspection>().Where(x => x.TrackedTireId == trackedTireId && x.Id < 0).ToListAsync();
            if (trackedTireInspectionResult != null && trackedTireInspectionResult.Any())
            {
                foreach (var tti in trackedTireInspectionResult)
                {
                    if (tti.Id < 0)
                        tti.IsUpdated = false;
                    await connnection.UpdateAsync(tti);
                }
            }

            var trackedTireFitmentHistoryResult = await connnection.Table<TrackedTireFitmentHistory>().Where(x => x.TrackedTireId == trackedTireId && x.Id < 0).ToListAsync();
            if (trackedTireFitmentHistoryResult != null && trackedTireFitmentHistoryResult.Any())
            {
                foreach (var tfh in trackedTireFitmentHistoryResult)
                {
                    if (tfh.Id < 0)
                        tfh.IsUpdated = false;
                    await connnection.UpdateAsync(tfh);
                }
            }

            var trackedTireOtherCost = await connnection.Table<TrackedTireOtherCost>().Where(x => x.TrackedTireId == trackedTireId && x.Id < 0).ToListAsync();
            if (trackedTireOtherCost != null && trackedTireOtherCost.Any())
            {
                foreach (var tff in trackedTireOtherCost)
                {
                    if (tff.Id < 0)
                        tff.IsUpdated = false;
                    await connnection.UpdateAsync(tff);
                }
            }
        }

        /// <summary>
        /// Same upsert as InsertOrUpdateTrackedTire, but common audit fields are stamped first,
        /// with the add variant for new rows and the update variant for existing ones.
        /// </summary>
        public async Task<bool> SaveTrackedTireLocallyAsync(TrackedTire trackedTire)
        {
            var connection = await VerifyTableAndGetConnection<TrackedTire>();
            // The stored row only decides between the add and update stamping below; the written
            // columns come from the argument.
            var response = await connection.Table<TrackedTire>().FirstOrDefaultAsync(x => x.Id == trackedTire.Id);
            if (response != null)
            {
                // Stamping happens before the write so that the stored row carries the audit
                // values. Which fields are set is decided by Utility.
                Utility.UpdateCommonFieldsForUpdate(trackedTire);
                return await connection.UpdateAsync(trackedTire) > 0;
            }
            else
            {
                Utility.UpdateCommonFieldsForAdd(trackedTire);
                return await connection.InsertAsync(trackedTire) > 0;
            }
        }

        public async Task<int> DeleteTrackedTireAsync(int trackedTireId)
        {
            var connection = await VerifyTableAndGetConnection<TrackedTire>();
            // A hard delete of the tire row only. Its inspections, histories and costs stay and
            // may still point at this id.
            var response = await connection.Table<TrackedTire>().FirstOrDefaultAsync(x => x.Id == trackedTireId);
            if (response != null)
            {
                return await connection.DeleteAsync(response);
            }

            return 0;
        }

        public async Task<int> DeleteOdoMeterReadingLocallyAsync(int odometerReadingId)
        {
            var connection = await VerifyTableAndGetConnection<OdometerReading>();
            // A hard delete. Inspections and fitment rows that refer to this reading are not
            // cleared, and the RTD helper then ignores any fitment row whose reading is gone.
            var odometerReading = await connection.Table<OdometerReading>().FirstOrDefaultAsync(x => x.Id == odometerReadingId);
            if (odometerReading != null)
            {
                return await connection.DeleteAsync(odometerReading);
            }

            return 0;
        }

        /// <summary>
        /// Removes only child rows still flagged for upload, then the tire itself. Children that
        /// were already uploaded stay. Any failure returns false, and rows deleted before the
        /// failure stay deleted, since the steps run outside a transaction.
        /// </summary>
        public async Task<bool> ForceToDeleteTrackedTireLocallyAsync(int trackedTireId)
        {
            // The flag starts true and only the catch clears it, so false means an exception
            // occurred somewhere in the steps.
            var response = true;
            // Costs, retreads, fitments and inspections are removed in that order, and the tire
            // last, after its flagged children.
            var connection = await VerifyTablesAndGetConnection<TrackedTireOtherCost, TrackedTireRetreadHistory, TrackedTireFitmentHistory, TrackedTireInspection, TrackedTire>();
            try
            {
                // Only flagged costs for the tire are removed; unflagged ones stay and keep
                // pointing at a tire that may be gone afterwards.
                var trackedTireOtherCosts = await connection.Table<TrackedTireOtherCost>()
                                                                                .Where(x => x.TrackedTireId == trackedTireId && x.IsUpdated == true).ToListAsync();
                if (trackedTireOtherCosts.Any())
                {
                    foreach (var trackedTireOtherCost in trackedTireOtherCosts)
                    {
                        await connection.DeleteAsync(trackedTireOtherCost);
                    }
                }

                var trackTireRetreadHistories = await connection.Table<TrackedTireRetreadHistory>().Where(x => x.TrackedTireId == trackedTireId && x.IsUpdated == true).ToListAsync();
                if (trackTireRetreadHistories.Any())
                {
                    foreach (var trackTireRetreadHistory in trackTireRetreadHistories)
                    {
                        await connection.DeleteAsync(trackTireRetreadHistory);
                    }
                }

                var trackedTireFitmentHistories = await connection.Table<TrackedTireFitmentHistory>().Where(x => x.TrackedTireId == trackedTireId && x.IsUpdated == true).ToListAsync();
                if (trackedTireFitmentHistories.Any())
                {
                    foreach (var trackedTireFitmentHistory in trackedTireFitmentHistories)
                    {
                        await connection.DeleteAsync(trackedTireFitmentHistory);
                    }
                }

                var trackedTireInspections = await connection.Table<TrackedTireInspection>().Where(x => x.TrackedTireId == trackedTireId && x.IsUpdated == true).ToListAsync();
                if (trackedTireInspections.Any())
                {
                    foreach (var trackedTireInspection in trackedTireInspections)
                    {
                        await connection.DeleteAsync(trackedTireInspection);
                    }
                }

                // The tire row is deleted whatever its IsUpdated value. An absent tire is not an
                // error, and the method still returns true.
                var trackedTire = await connection.Table<TrackedTire>().FirstOrDefaultAsync(x => x.Id == trackedTireId);
                if (trackedTire != null)
                {
                    await connection.DeleteAsync(trackedTire);
                }
            }
            catch
            {
                // The exception is swallowed, so the caller cannot tell which step failed.
                response = false;
            }

            return response;
        }

        public async Task<Vehicle> GetVehicleById(int vehicleId)
        {
            var connection = await VerifyTableAndGetConnection<Vehicle>();
            // An inactive or deleted vehicle reads as null, the same as an unknown id.
            return await connection.Table<Vehicle>().FirstOrDefaultAsync(x => x.Id == vehicleId && x.IsActive == true && x.IsDeleted == false);
        }

        /// <summary>
        /// Reads the fleet's tracker log row for the inspection table. This row's VehicleId is not
        /// checked, so any matching row for the fleet can answer.
        /// </summary>
        public async Task<DateTime?> GetLastDownloadDateTimeByUsingFleetId(int fleetId)
        {
            var connection = await VerifyTableAndGetConnection<DownSyncLog>();
            string tableName = Constants.GetTableName(Constants.TableName.TrackedTireInspection);
            // The first matching row in table order is returned, so it may be the fleet-wide row
            // or any vehicle row of that fleet.
            var downSyncLogs = await connection.Table<DownSyncLog>().FirstOrDefaultAsync(x => x.Module == "TRACKER" && x.TableName == tableName && x.FleetId == fleetId);
            if (downSyncLogs != null)
            {
                return downSyncLogs.LastDownload;
            }

            return null;
        }

        /// <summary>
        /// An empty string, not null, means no download has been logged for the vehicle.
        /// </summary>
        public async Task<string> GetLastDownloadDateTimeByUsingVehicleId(int vehicleId)
        {
            var connection = await VerifyTableAndGetConnection<DownSyncLog>();
            string tableName = Constants.GetTableName(Constants.TableName.TrackedTireInspection);
            // The vehicle filter uses only VehicleId, so a vehicle row from any fleet matches.
            var downSyncLogs = await connection.Table<DownSyncLog>().Where(x => x.Module == "TRACKER" && x.TableName == tableName && x.VehicleId == vehicleId).ToListAsync();
            if (downSyncLogs != null && downSyncLogs.Any())
            {
                // With several rows for the vehicle, the first in table order is used, and its
                // date is turned into text by DateString.
                return downSyncLogs[0].LastDownload.DateString();
            }

            return string.Empty;
        }

        /// <summary>
        /// Rebuilds the fleet's download log: existing rows are deleted first. One fleet-wide row
        /// plus one row per active vehicle are then inserted, all stamped with the same time so
        /// fleet and vehicles agree.
        /// </summary>
        public async Task DownSyncLogicByFleet(int fleetId)
        {
            var connection = await VerifyTableAndGetConnection<DownSyncLog>();
            // Vehicles are fetched before the delete, and the timestamp is computed once, so every
            // inserted row carries the same value.
            var vehicles = await GetVehicleByFleet(fleetId);
            var lastDownload = Convert.ToDateTime(Utility.GetUpdatedDateTime());

            // The delete and the insert run as separate statements with no transaction around
            // them. Every row for the fleet is removed, both the fleet-wide row and the
            // per-vehicle rows.
            var query = $@"Delete from downsynclog where fleetId={fleetId}";
            await connection.ExecuteAsync(query);

            var downsyncLogs = new List<DownSyncLog>()
            {
                new DownSyncLog()
                {
                    // The fleet-wide row leaves VehicleId at its default, which is what sets it
                    // apart from the per-vehicle rows.
                    FleetId = fleetId,
                    TableName = "TRACKEDTIREINSPECTION",
                    Module = "TRACKER",
                    LastDownload = lastDownload
                }
            };

            // Only active, non-deleted vehicles in depots of this fleet get a row. A vehicle added
            // later has no row until this runs again.
            foreach (var vehicle in vehicles)
            {
                // Example: a fleet with three active vehicles ends with four rows, one fleet-wide
                // and three per vehicle.
                downsyncLogs.Add(new DownSyncLog
                {
                    FleetId = fleetId,
                    VehicleId = vehicle.Id,
                    TableName = "TRACKEDTIREINSPECTION",
                    Module = "TRACKER",
                    LastDownload = lastDownload
                });
            }

            // This uses the connection's own InsertAllAsync rather than the base helpers,
            // inserting the new rows in one call.
            await connection.InsertAllAsync(downsyncLogs);
        }

        private async Task<List<Vehicle>> GetVehicleByFleet(int fleetId)
        {
            var connection = await VerifyTablesAndGetConnection<Vehicle, Depot>();
            // A vehicle belongs to the fleet of its depot, and the inner join drops vehicles whose
            // DepotId matches no depot.
            var query = $@"SELECT iv.* from Vehicle iv
	                                        INNER JOIN Depot fd ON iv.DepotId = fd.Id
	                                        WHERE iv.IsDeleted = 0 AND iv.IsActive = 1 AND fd.FleetId = {fleetId} ";

            return await connection.QueryAsync<Vehicle>(query);
        }

        public async Task InsertOrUpdateOdometerReading(OdometerReading odometerReading)
        {
            var connection = await VerifyTableAndGetConnection<OdometerReading>();
            // The same upsert as SaveOdoMeterReadingLocallyAsync, except that nothing is returned.
            var ometerReading = await connection.Table<OdometerReading>().FirstOrDefaultAsync(x => x.Id == odometerReading.Id);
            if (ometerReading != null)
            {
                await connection.UpdateAsync(odometerReading);
            }
            else
            {
                await connection.InsertAsync(odometerReading);
            }
        }

        /// <summary>
        /// True if the tire has any inspection or fitment row flagged for upload. Retread and cost
        /// rows are not considered.
        /// </summary>
        public async Task<bool> IsTrackedTireHasUpdatedTransaction(int trackedTireId)
        {
            bool isUpdated = false;
            var connection = await VerifyTablesAndGetConnection<TrackedTireInspection, TrackedTireFitmentHistory>();
            // The lists are loaded only to test whether they are empty. Fitment rows are queried
            // only when no flagged inspection is found, so at most two queries run.
            var trackedTireInspections = await connection.Table<TrackedTireInspection>().Where(x => x.TrackedTireId == trackedTireId && x.IsUpdated == true).ToListAsync();
            // A null or empty list means no flagged inspection, so the fitment rows decide the
            // result.
            if (trackedTireInspections == null || trackedTireInspections.Count == 0)
            {
                var trackedTireFitmentHistories = await connection.Table<TrackedTireFitmentHistory>().Where(x => x.TrackedTireId == trackedTireId && x.IsUpdated == true).ToListAsync();
                if (trackedTireFitmentHistories == null || trackedTireFitmentHistories.Count == 0)
                {
                    isUpdated = false;
                }
                else
                {
                    isUpdated = true;
                }
            }
            else
            {
                isUpdated = true;
            }

            return isUpdated;
        }

        public async Task<List<TrackedTireFitmentHistory>> GetTrackedTireFitmentHistoryByIndividualVehicleId(int individualVehicleId)
        {
            var connection = await VerifyTableAndGetConnection<TrackedTireFitmentHistory>();
            // Only flagged fitment rows on this vehicle are returned, with no id-sign filter.
            return await connection.Table<TrackedTireFitmentHistory>().Where(x => x.IndividualVehicleId == individualVehicleId && x.IsUpdated == true).ToListAsync();
        }

        public async Task<List<TrackedTireInspection>> GetTrackedTireInspectionByIndividualVehicleId(int individualVehicleId)
        {
            var connection = await VerifyTableAndGetConnection<TrackedTireInspection>();
            // The inspection counterpart: flagged rows on this vehicle, whatever their id sign.
            return await connection.Table<TrackedTireInspection>().Where(x => x.IndividualVehicleId == individualVehicleId && x.IsUpdated == true).ToListAsync();
        }

        public async Task<List<TrackedTire>> GetTrackedTireIsUpdated()
        {
            var connection = await VerifyTableAndGetConnection<TrackedTire>();
            // These IsUpdated readers return flagged rows with any id, unlike the negative-id
            // readers near the top of the class.
            return await connection.Table<TrackedTire>().Where(x => x.IsUpdated).ToListAsync();
        }

        public async Task<List<OdometerReading>> GetOdometerReadingIsUpdated()
        {
            var connection = await VerifyTableAndGetConnection<OdometerReading>();
            return await connection.Table<OdometerReading>().Where(x => x.IsUpdated).ToListAsync();
        }

        public async Task<List<TrackedTireInspection>> GetTrackedTireInspectionIsUpdated()
        {
            var connection = await VerifyTableAndGetConnection<TrackedTireInspection>();
            return await connection.Table<TrackedTireInspection>().Where(x => x.IsUpdated).ToListAsync();
        }

        public async Task<List<TrackedTireRetreadHistory>> GetTrackedTireRetreadHistoryIsUpdated()
        {
            var connection = await VerifyTableAndGetConnection<TrackedTireRetreadHistory>();
            return await connection.Table<TrackedTireRetreadHistory>().Where(x => x.IsUpdated).ToListAsync();
        }

        public async Task<List<TrackedTireOtherCost>> GetTrackedTireOtherCostIsUpdated()
        {
            var connection = await VerifyTableAndGetConnection<TrackedTireOtherCost>();
            return await connection.Table<TrackedTireOtherCost>().Where(x => x.IsUpdated).ToListAsync();
        }

        public async Task<List<TrackedTireFitmentHistory>> GetTrackedTireFitmentHistoryIsUpdated()
        {
            var connection = await VerifyTableAndGetConnection<TrackedTireFitmentHistory>();
            return await connection.Table<TrackedTireFitmentHistory>().Where(x => x.IsUpdated).ToListAsync();
        }

        public async Task<List<TrackedTireInspection>> GetTrackedTireInspectionWithIsUpdateByTrackedTire(int trackedTireId)
        {
            var connection = await VerifyTableAndGetConnection<TrackedTireInspection>();
            // The same flagged filter as the vehicle-based readers, but keyed by tire.
            return await connection.Table<TrackedTireInspection>().Where(x => x.TrackedTireId == trackedTireId && x.IsUpdated).ToListAsync();
        }

        public async Task<List<TrackedTireFitmentHistory>> GetTrackedTireFitmentHistoryWithIsUpdateByTrackedTire(int trackedTireId)
        {
            var connection = await VerifyTableAndGetConnection<TrackedTireFitmentHistory>();
            return await connection.Table<TrackedTireFitmentHistory>().Where(x => x.TrackedTireId == trackedTireId && x.IsUpdated).ToListAsync();
        }

        /// <summary>
        /// Clears every row not yet given a server id (negative id) across the tracker tables. Rows
        /// already holding server ids are kept.
        /// </summary>
        public async Task DeleteTrackerLocalRecords()
        {
            // Nine tables are cleared one row at a time, tires first and then the child tables.
            // Odometer readings and download log rows are not in the list. Child rows with server
            // ids that point at a removed negative tire are kept.
            var connection = await VerifyTablesAndGetConnection<TrackedTire, TrackedTireInspection, TrackedTireRetreadHistory, TrackedTireFitmentHistory>();
            await VerifyTablesAndGetConnection<TrackedTireInspectionPhoto, TrackedTireInspectionSuggestedService, TrackedTireMovementHistory, TrackedTireRimInspectionMapping, TrackedTireOtherCost>();

            // Each table is loaded in full before its rows are deleted, so the number of
            // statements grows with the number of local rows.
            var trackedTires = await connection.Table<TrackedTire>().Where(x => x.Id < 0).ToListAsync();
            foreach (TrackedTire trackedTire in trackedTires)
            {
                await connection.DeleteAsync(trackedTire);
            }

            var trackedTireInspections = await connection.Table<TrackedTireInspection>().Where(x => x.Id < 0).ToListAsync();
            foreach (TrackedTireInspection trackedTireInspection in trackedTireInspections)
            {
                await connection.DeleteAsync(trackedTireInspection);
            }

            var trackedTireRetreadHistories = await connection.Table<TrackedTireRetreadHistory>().Where(x => x.Id < 0).ToListAsync();
            foreach (TrackedTireRetreadHistory trackedTireRetreadHistory in trackedTireRetreadHistories)
            {
                await connection.DeleteAsync(trackedTireRetreadHistory);
            }

            var trackedTireFitmentHistories = await connection.Table<TrackedTireFitmentHistory>().Where(x => x.Id < 0).ToListAsync();
            foreach (TrackedTireFitmentHistory trackedTireFitmentHistory in trackedTireFitmentHistories)
            {
                await connection.DeleteAsync(trackedTireFitmentHistory);
            }

            var trackedTireOtherCosts = await connection.Table<TrackedTireOtherCost>().Where(x => x.Id < 0).ToListAsync();
            foreach (TrackedTireOtherCost trackedTireOtherCost in trackedTireOtherCosts)
            {
                await connection.DeleteAsync(trackedTireOtherCost);
            }

            // Photos, suggested services, movement histories and rim mappings use the same
            // negative-id rule as the core tracker tables.
            var trackedTireInspectionPhotos = await connection.Table<TrackedTireInspectionPhoto>().Where(x => x.Id < 0).ToListAsync();
            foreach (TrackedTireInspectionPhoto trackedTireInspectionPhoto in trackedTireInspectionPhotos)
            {
                await connection.DeleteAsync(trackedTireInspectionPhoto);
            }

            var trackedTireInspectionSuggestedServices = await connection.Table<TrackedTireInspectionSuggestedService>().Where(x => x.Id < 0).ToListAsync();
            foreach (TrackedTireInspectionSuggestedService trackedTireInspectionSuggestedService in trackedTireInspectionSuggestedServices)
            {
                await connection.DeleteAsync(trackedTireInspectionSuggestedService);
            }

            var trackedTireMovementHistories = await connection.Table<TrackedTireMovementHistory>().Where(x => x.Id < 0).ToListAsync();
            foreach (TrackedTireMovementHistory trackedTireMovementHistory in trackedTireMovementHistories)
            {
                await connection.DeleteAsync(trackedTireMovementHistory);
            }

            var trackedTireRimInspectionMappings = await connection.Table<TrackedTireRimInspectionMapping>().Where(x => x.Id < 0).ToListAsync();
            foreach (TrackedTireRimInspectionMapping trackedTireRimInspectionMapping in trackedTireRimInspectionMappings)
            {
                await connection.DeleteAsync(trackedTireRimInspectionMapping);
            }
        }

        /// <summary>
        /// Each returned log also gets its date as a display string in LastDownloadString.
        /// </summary>
        public async Task<List<DownSyncLog>> GetLastDownloadDateTimeForTracker()
        {
            var connection = await VerifyTableAndGetConnection<DownSyncLog>();
            string tableName = Constants.GetTableName(Constants.TableName.TrackedTireInspection);
            // Module is matched to the literal TRACKER, and the table name comes from Constants.
            var downSyncLogs = await connection.Table<DownSyncLog>().Where(x => x.Module == "TRACKER" && x.TableName == tableName).ToListAsync();
            if (downSyncLogs != null && downSyncLogs.Any())
            {
                // The statement lambda sets LastDownloadString on each loaded log in place and
                // returns it, so the same objects come back with the text filled in.
                return downSyncLogs.Select(c => { c.LastDownloadString = c.LastDownload.DateString(); return c; }).ToList();
            }

            // The result is a new empty list, never null, when nothing matches.
            return new List<DownSyncLog>();
        }

        public async Task InsertAllTrackedTireInspectionPhotos(List<TrackedTireInspectionPhoto> trackedTireInspectionPhotos)
        {
            await InsertAllNoDeleteAsync(trackedTireInspectionPhotos);
        }

        /// <summary>
        /// On update the stored PhotoPath is kept and the incoming path is discarded, so a server
        /// refresh does not overwrite the device's local file path.
        /// </summary>
        public async Task InsertOrUpdateTrackedTireInspectionPhotos(List<TrackedTireInspectionPhoto> trackedTireInspectionPhotos)
        {
            var connection = await VerifyTableAndGetConnection<TrackedTireInspectionPhoto>();
            foreach (TrackedTireInspectionPhoto trackedTireInspectionPhoto in trackedTireInspectionPhotos)
            {
                var existingRecord = await connection.Table<TrackedTireInspectionPhoto>().FirstOrDefaultAsync(x => x.Id == trackedTireInspectionPhoto.Id);
                if (existingRecord != null)
                {
                    // The incoming object is changed, so the caller also sees the stored path
                    // afterwards. Every other field, including IsPhotoPathUpdated, comes from the
                    // incoming object.
                    trackedTireInspectionPhoto.PhotoPath = existingRecord.PhotoPath;
                    await connection.UpdateAsync(trackedTireInspectionPhoto);
                }
                else
                {
                    await connection.InsertAsync(trackedTireInspectionPhoto);
                }
            }
        }

        public async Task InsertAllTrackedTireInspectionSuggestedServices(List<TrackedTireInspectionSuggestedService> trackedTireInspectionSuggestedServices)
        {
            await InsertAllNoDeleteAsync(trackedTireInspectionSuggestedServices);
        }

        public async Task InsertOrUpdateTrackedTireInspectionSuggestedServices(List<TrackedTireInspectionSuggestedService> trackedTireInspectionSuggestedServices)
        {
            var connection = await VerifyTableAndGetConnection<TrackedTireInspectionSuggestedService>();
            foreach (TrackedTireInspectionSuggestedService trackedTireInspectionSuggestedService in trackedTireInspectionSuggestedServices)
            {
                // A plain upsert by id; unlike photos, no stored field is carried over on update.
                var existingRecord = await connection.Table<TrackedTireInspectionSuggestedService>().FirstOrDefaultAsync(x => x.Id == trackedTireInspectionSuggestedService.Id);
                if (existingRecord != null)
                {
                    await connection.UpdateAsync(trackedTireInspectionSuggestedService);
                }
                else
                {
                    await connection.InsertAsync(trackedTireInspectionSuggestedService);
                }
            }
        }

        public async Task<List<TrackedTireInspectionPhoto>> GetTrackedTireInspectionPhotosIsUpdated()
        {
            var connection = await VerifyTableAndGetConnection<TrackedTireInspectionPhoto>();
            // A photo needs uploading if its data changed or only its local file path changed.
            return await connection.Table<TrackedTireInspectionPhoto>().Where(photo => photo.IsUpdated || photo.IsPhotoPathUpdated).ToListAsync();
        }

        public async Task<List<TrackedTireInspectionSuggestedService>> GetTrackedTireInspectionSuggestedServicesIsUpdated()
        {
            var connection = await VerifyTableAndGetConnection<TrackedTireInspectionSuggestedService>();
            return await connection.Table<TrackedTireInspectionSuggestedService>().Where(service => service.IsUpdated).ToListAsync();
        }

        public async Task<TrackedTireInspectionPhoto> GetTrackedTireInspectionPhotoAsync(int id)
        {
            var connection = await VerifyTableAndGetConnection<TrackedTireInspectionPhoto>();
            // There is no IsDeleted filter here; the photo is matched by id only.
            return await connection.Table<TrackedTireInspectionPhoto>().FirstOrDefaultAsync(photo => photo.Id == id);
        }

        /// <summary>
        /// Deletes by primary key; the result is false when no row had that id.
        /// </summary>
        public async Task<bool> DeleteTrackedTireInspectionPhotoAsync(int id)
        {
            var connection = await VerifyTableAndGetConnection<TrackedTireInspectionPhoto>();
            // Returns true only when a row was removed.
            return await connection.DeleteAsync<TrackedTireInspectionPhoto>(id) > 0;
        }

        public async Task<bool> InsertTrackedTireInspectionPhotoAsync(TrackedTireInspectionPhoto inspectionPhoto)
        {
            var connection = await VerifyTableAndGetConnection<TrackedTireInspectionPhoto>();
            // A plain insert with no existence check, unlike the upsert methods that look up the
            // id first.
            return await connection.InsertAsync(inspectionPhoto) > 0;
        }

        public async Task InsertOrUpdateTrackedTireMovementHistory(TrackedTireMovementHistory trackedTireMovementHistory)
        {
            var connection = await VerifyTableAndGetConnection<TrackedTireMovementHistory>();
            // A single-row upsert with no result. Movement history rows are not repointed by
            // ReplaceNewWithActualTrackedTireAsync.
            var existingRecord = await connection.Table<TrackedTireMovementHistory>().FirstOrDefaultAsync(x => x.Id == trackedTireMovementHistory.Id);
            if (existingRecord != null)
            {
                await connection.UpdateAsync(trackedTireMovementHistory);
            }
            else
            {
                await connection.InsertAsync(trackedTireMovementHistory);
            }
        }

        public async Task InsertOrUpdateTrackedTireRimInspectionMapping(TrackedTireRimInspectionMapping trackedTireRimInspectionMapping)
        {
            var connection = await VerifyTableAndGetConnection<TrackedTireRimInspectionMapping>();
            // The same single-row upsert for rim inspection mappings, again returning nothing to
            // the caller.
            var existingRecord = await connection.Table<TrackedTireRimInspectionMapping>().FirstOrDefaultAsync(x => x.Id == trackedTireRimInspectionMapping.Id);
            if (existingRecord != null)
            {
                await connection.UpdateAsync(trackedTireRimInspectionMapping);
            }
            else
            {
                await connection.InsertAsync(trackedTireRimInspectionMapping);
            }
        }
    }
}
