/*
 * Reads and writes a vehicle's performance-tracking data in the local SQLite store: tires fitted
 * at mounting positions, their fitment odometer readings, inspections, and tire performance
 * history. Each method first asks the base repository to verify the tables it touches and give it
 * a connection, then runs sqlite-net queries against that connection. New rows get ids from
 * GetNextNewId, counting down by list position when several rows are inserted at once. Save
 * methods return true only when the number of rows written matches the number of items passed in.
 * The odometer eligibility checks compare a new reading with the most recent valid one for the
 * same vehicle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Belvabex.ToolboxTouch.Domain.Interfaces.SqlLite;
using Belvabex.ToolboxTouch.Domain.Model;
using Belvabex.ToolboxTouch.Domain.Model.Interfaces.Tires;
using Belvabex.ToolboxTouch.Domain.PerformanceTracking.Args;
using Belvabex.ToolboxTouch.Domain.PerformanceTracking.Model;
using Belvabex.ToolboxTouch.Domain.PerformanceTracking.Interfaces.Sqlite;
using Belvabex.ToolboxTouch.Domain.PerformanceTracking.Result;
using Belvabex.ToolboxTouch.Infrastructure.SqlLite.PerformanceTracking.Logic;

namespace Belvabex.ToolboxTouch.Infrastructure.SqlLite.PerformanceTracking
{
    public class PerformanceTrackingSqliteRepository : BaseSqlLiteRepository, IPerformanceTrackingSqliteRepository
    {
        /// <summary>
        /// True when at least one tire row for the vehicle is both active and not deleted.
        /// </summary>
        public async Task<bool> VehicleHasPerformanceTrackedTires(int vehicleId)
        {
            var connection = await VerifyTableAndGetConnection<Domain.PerformanceTracking.Model.PerformanceTrackingTire>();

            return await connection.Table<Domain.PerformanceTracking.Model.PerformanceTrackingTire>()
                                   .FirstOrDefaultAsync(x => x.IndividualVehicleId == vehicleId && x.IsActive && !x.IsDeleted) != null;
        }

        /// <summary>
        /// Finds the active tire at the given position. That query does not filter on IsDeleted.
        /// </summary>
        public async Task<PerformanceTrackingStatusResult> GetPerformanceTrackingStatus(int vehicleId, string mountingPositionCode)
        {
            var connection = await VerifyTablesAndGetConnection<Domain.PerformanceTracking.Model.PerformanceTrackingTire,
                                                      FleetNewTire,
                                                      FleetRetread,
                                                      PerformanceTrackingOdometerReading>();

            var tire = await connection.Table<Domain.PerformanceTracking.Model.PerformanceTrackingTire>()
                                       .Where(x => x.IndividualVehicleId == vehicleId 
                                                   && x.MountingPositionCode == mountingPositionCode 
                                                   && x.IsActive)
                                       .FirstOrDefaultAsync();

            // With no active tire at the position, the result has only a status and no Tire.
            if (tire == null)
            {
                return new PerformanceTrackingStatusResult
                {
                    Status = Domain.PerformanceTracking.Model.PerformanceTrackingStatus.NotStarted
                };
            }

            // Attaches the linked new tire and retread records to the tire; either stays null when
            // no row matches its id.
            tire.FleetNewTire = await connection.Table<FleetNewTire>().FirstOrDefaultAsync(fnt => fnt.Id == tire.FleetNewTireId);
            tire.FleetRetread = await connection.Table<FleetRetread>().FirstOrDefaultAsync(fr => fr.Id == tire.FleetRetreadId);

            if (tire.FitmentPerformanceTrackingOdometerReadingId.HasValue)
            {
                tire.FitmentPerformanceTrackingOdometerReading = await connection.Table<PerformanceTrackingOdometerReading>()
                                                                                .FirstOrDefaultAsync(x => x.Id == tire.FitmentPerformanceTrackingOdometerReadingId);
            }

            // Counts as inspected only when the fitment reading was found and carries a date.
            bool hasBeenInspected = tire.FitmentPerformanceTrackingOdometerReading != null 
                                    && tire.FitmentPerformanceTrackingOdometerReading.OdometerDate.HasValue
                                    && tire.FitmentPerformanceTrackingOdometerReadingId.HasValue;

            // Fitment is complete only when a tread depth is also present. For example, a dated
            // reading with a null FitmentTreadDepth gives StartedFitmentIncomplete.
            return new PerformanceTrackingStatusResult
            {
                Tire = tire,
                Status = tire.FitmentTreadDepth is not null && hasBeenInspected
                         ? Domain.PerformanceTracking.Model.PerformanceTrackingStatus.StartedFitmentComplete
                         : Domain.PerformanceTracking.Model.PerformanceTrackingStatus.StartedFitmentIncomplete
            };
        }

        public async Task<bool> SavePerformanceTrackingTire(IEnumerable<Domain.PerformanceTracking.Model.PerformanceTrackingTire> tires)
        {
            int recordsSaved = 0;

            var connection = await VerifyTablesAndGetConnection<Domain.PerformanceTracking.Model.PerformanceTrackingTire,
                                                      PerformanceTrackingOdometerReading>();

            // A non-zero Id marks a tire that already has a row. Those tires are updated; tires
            // with Id 0 are inserted below.
            var existingLocalTires = tires.Where(t => t.Id != 0).ToList();

            if (existingLocalTires.Any())
            {
                // Existing tires and their fitment readings are updated, and the tire row count is
                // added to the total.
                recordsSaved = await connection.UpdateAllAsync(existingLocalTires, true);
                await connection.UpdateAllAsync(existingLocalTires.Select(x => x.FitmentPerformanceTrackingOdometerReading), true);
            }

            var newTires = tires.Where(t => t.Id == 0).ToList();

            if (newTires.Any())
            {
                var nextTireId = await GetNextNewId<Domain.PerformanceTracking.Model.PerformanceTrackingTire>();
                var nextOdometerId = await GetNextNewId<PerformanceTrackingOdometerReading>();

                // Ids count down by position from the next free id. If GetNextNewId returns 10,
                // the first three tires get 10, 9 and 8. A reading takes the same offset as its
                // tire, so a tire without a reading leaves a gap in the reading ids. This Select
                // is lazy and runs again for each enumeration, but every run assigns the same ids.
                var tiresWithUpdatedIds = newTires.Select((tire, index) =>
                {
                    if (tire.FitmentPerformanceTrackingOdometerReading != null)
                    {
                        tire.FitmentPerformanceTrackingOdometerReading.Id = nextOdometerId - index;
                        tire.FitmentPerformanceTrackingOdometerReadingId = tire.FitmentPerformanceTrackingOdometerReading.Id;
                    }

                    tire.Id = nextTireId - index;
                    return tire;
                });

                recordsSaved += await connection.InsertAllAsync(tiresWithUpdatedIds);
                // Readings are inserted after their tires. Their count is not added to
                // recordsSaved.
                await connection.InsertAllAsync(tiresWithUpdatedIds.Select(x => x.FitmentPerformanceTrackingOdometerReading));
            }

            // Succeeds only when the total tire rows written by the updates and inserts above equals
            // the number of tires passed in.
            return recordsSaved == tires.Count();
        }

        public async Task<bool> SavePerformanceTrackingInspections(IEnumerable<PerformanceTrackingInspectionSaveArgs> args)
        {
            var connection = await VerifyTableAndGetConnection<Domain.PerformanceTracking.Model.PerformanceTrackingInspection>();
            var getInspectionsFromArgsJob = new GetInspectionsFromArgs(args, connection);
            var inspections = await getInspectionsFromArgsJob.GetInspections();

            // Inspections with Id 0 are new; all others are updated in place.
            var newInspections = inspections.Where(x => x.Id == 0);

            var id = await GetNextNewId<Domain.PerformanceTracking.Model.PerformanceTrackingInspection>();

            // The ToList fixes the set of new inspections before their ids change. Otherwise
            // re-running the Id == 0 filter after the ids are assigned would find none, and Except
            // would treat them as existing rows.
            newInspections = newInspections.Select((arg, index) =>
            {
                arg.Id = id - index;
                return arg;
            }).ToList();

            int recordsSaved = await connection.InsertAllAsync(newInspections);
            recordsSaved += await connection.UpdateAllAsync(inspections.Except(newInspections), true);

            // True only when inserted plus updated rows equal the number of inspections built from
            // the args.
            return inspections.Count() == recordsSaved;
        }

        public async Task<bool> CheckOdometerMileageSaveEligibility(PerformanceTrackingOdometerReading odometer)
        {
            var getMostRecentPerformanceTrackingOdometerReadingQuery =
                new GetMostRecentPerformanceTrackingOdometerReadingQuery(await VerifyTableAndGetConnection<PerformanceTrackingOdometerReading>());
            var mostRecentReading = await getMostRecentPerformanceTrackingOdometerReadingQuery.ForVehicleIdWithValidReading(odometer.IndividualVehicleId);

            // A mileage is eligible when there is no earlier valid reading or when either value is
            // missing. Otherwise it must be strictly greater: previous 1000 and new 1000 gives
            // false.
            if (mostRecentReading != null && mostRecentReading.Odometer != null && odometer.Odometer != null)
                return mostRecentReading.Odometer < odometer.Odometer;

            return true;
        }

        public async Task<bool> CheckOdometerHoursSaveEligibility(PerformanceTrackingOdometerReading odometer)
        {
            var getMostRecentPerformanceTrackingOdometerReadingQuery =
                new GetMostRecentPerformanceTrackingOdometerReadingQuery(await VerifyTableAndGetConnection<PerformanceTrackingOdometerReading>());
            var mostRecentReading = await getMostRecentPerformanceTrackingOdometerReadingQuery.ForVehicleIdWithValidReading(odometer.IndividualVehicleId);

            // Same rule as the mileage check, applied to hour readings.
            if (mostRecentReading != null && mostRecentReading.OdometerByHours != null && odometer.OdometerByHours != null)
                return mostRecentReading.OdometerByHours < odometer.OdometerByHours;

            return true;
        }

        public async Task<PerformanceTrackingOdometerReading> GetOdometerForTodayOrDefault(int vehicleId)
        {
            var connection = await VerifyTableAndGetConnection<PerformanceTrackingOdometerReading>();
            var odometer = await new GetMostRecentPerformanceTrackingOdometerReadingQuery(connection).ForVehicleId(vehicleId);

            // Returns the vehicle's latest reading only if its date falls on the local current
            // day. An undated reading yields null.
            return odometer?.OdometerDate?.Date == DateTime.Today ? odometer : default;
        }

        public async Task<bool> SavePerformanceTrackingOdometerReading(PerformanceTrackingOdometerReading odometerReading)
        {
            var connection = await VerifyTableAndGetConnection<PerformanceTrackingOdometerReading>();

            // Id 0 means a reading not yet stored, so it is given the next new id and inserted.
            // Any other id is updated. Either path returns true only if a row was affected.
            if(odometerReading.Id == 0)
            {
                odometerReading.Id = await GetNextNewId<PerformanceTrackingOdometerReading>();

                return await connection.InsertAsync(odometerReading) > 0;
            }

            return await connection.UpdateAsync(odometerReading) > 0;
        }

        /// <summary>
        /// Looks up by id alone, with no active or deleted filter. Returns null when no row
        /// matches.
        /// </summary>
        public async Task<PerformanceTrackingTire> GetPerformanceTrackingTire(int performanceTrackingTireId)
        {
            var connection = await VerifyTableAndGetConnection<PerformanceTrackingTire>();

            return await connection.Table<PerformanceTrackingTire>()
                                   .FirstOrDefaultAsync(x => x.Id == performanceTrackingTireId);
        }

        /// <summary>
        /// Loads the tire through GetPerformanceTrackingTire, which verifies its table, and hands
        /// it to the populator. The populator is built on the base SqlConnection.
        /// </summary>
        public async Task<ITireProductInfo> PopulateTireProductInfo(int performancetrackingTireId)
        {
            var tireProductInfoPopulator = new TireProductInfoPopulator(SqlConnection);
            return await tireProductInfoPopulator.GetTireProductInfo(await GetPerformanceTrackingTire(performancetrackingTireId));
        }

        /// <summary>
        /// For each inspection tied to the detail id, deletes its odometer reading, then its tire,
        /// then the inspection itself. Each delete is a separate call.
        /// </summary>
        public async Task DeletePerformanceTrackingInspectionDetailsByInspectionDetailId(int inspectionDetailId)
        {
            var connection = await VerifyTablesAndGetConnection<Domain.PerformanceTracking.Model.PerformanceTrackingInspection,
                                                                PerformanceTrackingOdometerReading,
                                                                PerformanceTrackingTire>();

            var inspections = await connection.Table<Domain.PerformanceTracking.Model.PerformanceTrackingInspection>()
                                              .Where(x => x.UntrackedVehicleInspectionDetailId == inspectionDetailId)
                                              .ToListAsync();

            foreach (var pt in inspections)
            {
                await connection.Table<PerformanceTrackingOdometerReading>()
                                .DeleteAsync(x => x.Id == pt.PerformanceTrackingOdometerReadingId);

                await connection.Table<PerformanceTrackingTire>()
                                .DeleteAsync(x => x.Id == pt.PerformanceTrackingTireId);

                await connection.DeleteAsync(pt);
            }
        }

        /// <summary>
        /// Returns the vehicle's mileage and hour tracking flags in that order. Both are null when
        /// no active, undeleted vehicle has the id.
        /// </summary>
        public async Task<(bool?,bool?)> GetVehicleTrackByStatus(int vehicleId)
        {
            var connection = await VerifyTableAndGetConnection<Vehicle>();

            var vehicle = await connection.Table<Vehicle>()
                                 .FirstOrDefaultAsync(x => x.Id == vehicleId && x.IsActive ==  true && x.IsDeleted == false);

          return new(vehicle?.TrackByMileage, vehicle?.TrackByHours);
        }

        /// <summary>
        /// Returns every history row for the tire, or an empty list when there are none.
        /// </summary>
        public async Task<List<TirePerformanceHistory>> GetTirePerformanceHistoryByPerformanceTrackingTireId(int performanceTrackingTireId)
        {
             var connection = await VerifyTableAndGetConnection<TirePerformanceHistory>();

             return await connection.Table<TirePerformanceHistory>()
                               .Where(x=> x.PerformanceTrackingTireId == performanceTrackingTireId)
                               .ToListAsync();
        }
    }
}
