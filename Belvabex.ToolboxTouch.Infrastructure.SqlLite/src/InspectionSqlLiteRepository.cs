/*
 * Keeps tire inspections, odometer readings, tracked tires and their history rows in the local
 * SQLite database, and checks new odometer readings against the readings dated before and after
 * them. Mounting stores a new inspection for a vehicle position and marks the tire as on the
 * vehicle. Saving an inspection goes one of two ways: it updates the inspection and may snapshot
 * the old state into a fitment history row, or it demounts the tire by writing closing and demount
 * history rows and soft-deleting the inspection. Each new history row takes over the current
 * photos, suggested services, movement histories and rim mappings of that mount or inspection.
 * Rows created locally get negative ids, one below the smallest id stored so far, and are flagged
 * IsUpdated so the sync getters at the end of the class can find them.
 */
using Belvabex.ToolboxTouch.Domain.Enums;
using Belvabex.ToolboxTouch.Domain.Helpers;
using Belvabex.ToolboxTouch.Domain.Interfaces.SqlLite;

using Belvabex.ToolboxTouch.Domain.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Belvabex.ToolboxTouch.Infrastructure.SqlLite
{
    /// <summary>
    /// This class contains all the SqlLite operation related to tire inspections
    /// </summary>
    public class InspectionSqlLiteRepository : BaseSqlLiteRepository, IInspectionSqlLiteRepository
    {
        #region Private Veriable

        /// <summary>
        /// Used only when inspection photos are saved: it logs a newly inserted photo for upload
        /// and drops that log when a local photo is deleted before it was uploaded.
        /// </summary>
        private readonly IPhotoSyncSqlLiteRepository photoSyncSqlLiteRepository;

        #endregion

        #region Constructor

        public InspectionSqlLiteRepository(IPhotoSyncSqlLiteRepository photoSyncSqlLiteRepository)
        {
            this.photoSyncSqlLiteRepository = photoSyncSqlLiteRepository;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Check if the Odometer delta between reading is valid
        /// </summary>
        /// <param name="odometerReading">parameter odometer reading details.</param>
        /// <returns>Returns success flag with error based on validation.</returns>
        public async Task<OdometerReadingSaveStatus> IsOdometerReadingDeltaValidForUpdateAsync(OdometerReading odometerReading)
        {
            // The distance check runs first and the hours check runs only if it passed, so at most
            // one error status comes back and a distance error takes precedence over an hours
            // error.
            var dbConnection = await VerifyTableAndGetConnection<OdometerReading>();

            // Picks the latest earlier reading of the same vehicle that is not deleted and has a
            // distance value. The strictly-less date test leaves out the reading being validated
            // and any other reading on the same date, so the day gap used below is never negative.
            var otherOdometer = await dbConnection.Table<OdometerReading>().Where(x => x.DateTime < odometerReading.DateTime && x.IndividualVehicleId == odometerReading.IndividualVehicleId && !x.IsDeleted && x.Odometer != null).OrderByDescending(x => x.DateTime).FirstOrDefaultAsync();
            // Distance may grow by at most 2400 per elapsed day. The estimated old reading is
            // passed along with the new reading so that ValidateOdometerDelta can switch to the
            // replaced-meter check when an estimate is present.
            var validationResult = ValidateOdometerDelta(odometerReading, otherOdometer, 2400, otherOdometer?.Odometer, odometerReading.EstimatedOldReading, odometerReading.Odometer);

            // For vehicles tracked by hours, a second neighbour is searched among readings that
            // have an hours value, and the limit drops to 24 per day. Example: 80 hours over 3
            // days exceeds 72, so the result becomes TrackerOdometerReadingLimitExceeded, the same
            // status the distance check uses.
            if (odometerReading.IsVehicleTrackedByHours && validationResult == OdometerReadingSaveStatus.Success)
            {
                var otherOdometerByHours = await dbConnection.Table<OdometerReading>().Where(x => x.DateTime < odometerReading.DateTime && x.IndividualVehicleId == odometerReading.IndividualVehicleId && !x.IsDeleted && x.OdometerByHours != null).OrderByDescending(x => x.DateTime).FirstOrDefaultAsync();
                validationResult = ValidateOdometerDelta(odometerReading, otherOdometerByHours, 24, otherOdometerByHours?.OdometerByHours, odometerReading.EstimatedOldReadingByHours, odometerReading.OdometerByHours);
            }
            return validationResult;
        }

        /// <summary>
        /// Bounds how far a meter may have moved since the previous reading: the rise may not
        /// exceed maxPerDayLimit times the whole days between the two readings. With no previous
        /// reading there is nothing to compare against, and the result is Success. A fall in the
        /// value always passes here, because the order of values is checked separately by
        /// ValidateOdometerValue.
        /// </summary>
        private OdometerReadingSaveStatus ValidateOdometerDelta(OdometerReading newOdometer, OdometerReading previousOdometer, int maxPerDayLimit,double? previousReading,double? estimatedReading,double? reading)
        {
            if (previousOdometer != null)
            {
                // TimeSpan.Days counts only whole days and drops any remainder.
                // SaveOdometerReading stores dates at midnight, so stored readings differ by whole
                // days. Two readings less than a day apart give 0, which makes deltaMax 0, so any
                // rise at all then fails.
                var readingDayDifference = (newOdometer.DateTime - previousOdometer.DateTime).Days;
                var deltaMax = maxPerDayLimit * readingDayDifference;

                // When the meter was replaced, the estimated old reading is checked against the
                // previous stored value instead of the new meter's reading.
                if (estimatedReading != null)
                {
                    // Example: previous 10000 and estimate 15000 gives 5000. With one day allowed
                    // (2400), this returns TrackerEstimatedOdometerReadingLimitExceeded.
                    var deltaOdometer = estimatedReading - previousReading;
                    // Comparisons on nullable doubles are false when either side is null. A
                    // missing previous value or missing estimate therefore makes the subtraction
                    // null, and the check passes.
                    if (deltaOdometer > deltaMax)
                    {
                        return OdometerReadingSaveStatus.TrackerEstimatedOdometerReadingLimitExceeded;
                    }
                    
                }
                else
                {
                    
                    // Example: previous 10000 and new 19000 over 3 days gives 9000, which is above
                    // 7200, so the result is TrackerOdometerReadingLimitExceeded.
                    var deltaOdometer = reading - previousReading;
                    // Same lifted comparison as the estimate branch: a null reading or a null
                    // previous value lets the check pass.
                    if (deltaOdometer > deltaMax)
                    {
                        return OdometerReadingSaveStatus.TrackerOdometerReadingLimitExceeded;
                    }
                   
                }
            }
            return OdometerReadingSaveStatus.Success;
        }

        /// <summary>
        /// Check if the Odometer value fits between the previous and the next reading
        /// </summary>
        /// <param name="odometerReading">parameter odometer reading details.</param>
        /// <returns>Returns success flag with error based on validation.</returns>
        public async Task<OdometerReadingSaveStatus> IsOdometerReadingValueValidForUpdateAsync(OdometerReading odometerReading)
        {
            // Validates the order of values: the reading must not be below the nearest earlier
            // reading and must not be above the nearest later one. validationResult carries the
            // outcome of the distance check into the hours checks, so it survives unless an hours
            // check itself fails.
            var dbConnection = await VerifyTableAndGetConnection<OdometerReading>();
            var validationResult = OdometerReadingSaveStatus.Success;

            // The stored row with the same Id decides which hours check runs below. A null row
            // means the reading is new and has not been saved yet.
            var savedOdometer = await dbConnection.Table<OdometerReading>().FirstOrDefaultAsync(x => x.Id == odometerReading.Id);
            var previousOdometer = await dbConnection.Table<OdometerReading>().Where(x => x.DateTime < odometerReading.DateTime && x.IndividualVehicleId == odometerReading.IndividualVehicleId && !x.IsDeleted && x.Odometer != null).OrderByDescending(x => x.DateTime).FirstOrDefaultAsync();
            // The later neighbour is the earliest reading dated after this one. Both neighbour
            // queries require a distance value, and the hours checks reuse these same two rows; an
            // hours value that is null on them makes the comparisons pass.
            var nextOdometer = await dbConnection.Table<OdometerReading>().Where(x => x.DateTime > odometerReading.DateTime && x.IndividualVehicleId == odometerReading.IndividualVehicleId && !x.IsDeleted && x.Odometer != null).OrderBy(x => x.DateTime).FirstOrDefaultAsync();

            // For a replaced meter, the estimated final value of the old meter is what has to fit
            // between the neighbours. The reading of the new meter starts over and cannot be
            // ordered against them.
            if (odometerReading.IsReplaced == true)
            {
                validationResult = ValidateOdometerValue(previousOdometer?.Odometer, nextOdometer?.Odometer, nextOdometer?.IsReplaced, odometerReading.EstimatedOldReading, OdometerReadingSaveStatus.TrackerOdometerEstimatedOdometerValueMustBeGreaterThanPrevious, validationResult);
            }
            else
            {
                validationResult = ValidateOdometerValue(previousOdometer?.Odometer, nextOdometer?.Odometer, nextOdometer?.IsReplaced, odometerReading.Odometer, OdometerReadingSaveStatus.TrackerOdometerOdometerValueMustBeGreaterThanPrevious, validationResult);
            }

            // For a stored reading, the hours check is chosen by the distance replacement flag
            // together with the stored row's hours tracking. For a new reading, it is chosen by
            // the reading's own hours tracking and its hours replacement flag. In each path, an
            // hours failure overwrites an earlier distance failure.
            if (savedOdometer != null)
            {
                if (odometerReading.IsReplaced == true)
                {
                    if (savedOdometer.IsVehicleTrackedByHours)
                    {
                        validationResult = ValidateOdometerValue(previousOdometer?.OdometerByHours, nextOdometer?.OdometerByHours, nextOdometer?.isReplacedByHours, odometerReading.EstimatedOldReadingByHours, OdometerReadingSaveStatus.TrackerOdometerEstimatedOdometerValueMustBeGreaterThanPrevious, validationResult);
                    }
                }
                else if (odometerReading.IsVehicleTrackedByHours)
                {
                    validationResult = ValidateOdometerValue(previousOdometer?.OdometerByHours, nextOdometer?.OdometerByHours, nextOdometer?.isReplacedByHours, odometerReading.OdometerByHours, OdometerReadingSaveStatus.TrackerOdometerOdometerValueMustBeGreaterThanPrevious, validationResult);
                }
            }
            else if (odometerReading.IsVehicleTrackedByHours)
            {
                if (odometerReading.isReplacedByHours == true)
                {
                    validationResult = ValidateOdometerValue(previousOdometer?.OdometerByHours, nextOdometer?.OdometerByHours, nextOdometer?.isReplacedByHours, odometerReading.EstimatedOldReadingByHours, OdometerReadingSaveStatus.TrackerOdometerEstimatedOdometerValueMustBeGreaterThanPrevious, validationResult);
                }
                else
                {
                    validationResult = ValidateOdometerValue(previousOdometer?.OdometerByHours, nextOdometer?.OdometerByHours, nextOdometer?.isReplacedByHours, odometerReading.OdometerByHours, OdometerReadingSaveStatus.TrackerOdometerOdometerValueMustBeGreaterThanPrevious, validationResult);
                }
            }

            return validationResult;
        }

        /// <summary>
        /// Returns belowPreviousStatus when the value is below the previous reading, the
        /// smaller-than-next status when it is above a next reading that was not a meter
        /// replacement, and currentStatus otherwise. Example: previous 1000, next 5000. A value of
        /// 900 gives belowPreviousStatus and 6000 gives the smaller-than-next status. When the next
        /// reading is replaced, 6000 passes, because that meter started over at a lower count.
        /// </summary>
        private OdometerReadingSaveStatus ValidateOdometerValue(double? previousReading, double? nextReading, bool? isNextReplaced, double? reading, OdometerReadingSaveStatus belowPreviousStatus, OdometerReadingSaveStatus currentStatus)
        {
            // Lifted comparison: a missing previous reading or a null value skips this bound.
            if (previousReading > reading)
            {
                return belowPreviousStatus;
            }

            // The smaller-than-next status is returned for plain readings as well as for
            // estimates, whatever status the caller passed for the lower bound.
            if (isNextReplaced != true && nextReading < reading)
            {
                return OdometerReadingSaveStatus.TrackerOdometerEstimatedOdometerValueMustBeSmallerThanNext;
            }

            return currentStatus;
        }

        /// <summary>
        /// Get Tire inspection list by vehicleId.
        /// </summary>
        /// <param name="individualVehicleId">Describing the current list tire inspection item.</param>
        /// <returns>
        ///     Returns list of tire inspection on success.
        /// </returns>
        public async Task<List<TrackedTireInspection>> GetTrackedTireInspectionsByIndividualVehicleIdAsync(int individualVehicleId)
        {
            // Loads the vehicle's non-deleted inspections, then fills their display fields with
            // separate lookups per inspection. A vehicle with N inspections therefore costs up to
            // four further queries each.
            var dbConnection = await VerifyTablesAndGetConnection<TrackedTireInspection, Damage,OdometerReading, TrackedTire, FleetNewTire>();

            var trackedTireInspections = await dbConnection.Table<TrackedTireInspection>().Where(x => x.IndividualVehicleId == individualVehicleId && x.IsDeleted == false).ToListAsync();

            foreach (var tti in trackedTireInspections)
            {
                // When the damage id matches no Damage row, the damage name is left null.
                tti.LatestDamageName = (await dbConnection.Table<Damage>().FirstOrDefaultAsync(d => d.Id == tti.LatestDamageId))?.DisplayName;
                // The tyre's number and its casing (the fleet's new tyre product), as the tyre card shows them.
                var tire = await dbConnection.Table<TrackedTire>().FirstOrDefaultAsync(t => t.Id == tti.TrackedTireId);
                // A tire that cannot be found leaves both the number and the casing description
                // null, and the casing lookup is skipped.
                tti.TireNumber = tire?.TireNumber;
                tti.TireCasingDescription = tire == null ? null : (await dbConnection.Table<FleetNewTire>().FirstOrDefaultAsync(f => f.Id == tire.FleetNewTireId))?.ProductName;
               
                // Only an inspection without a stored date gets one derived. The date is taken
                // from its last inspection odometer reading, or from its fitment reading if it has
                // never been inspected. When that reading is absent, the date stays null.
                if(!tti.LastInspectionDate.HasValue)
                {
                    var odometerReadingId = tti.LastInspectionOdometerReadingId.HasValue ? tti.LastInspectionOdometerReadingId.Value : tti.FitmentOdometerReadingId;
                    tti.LastInspectionDate = (await dbConnection.Table<OdometerReading>().FirstOrDefaultAsync(d => d.Id == odometerReadingId))?.DateTime;
                }

               
            }

            return trackedTireInspections;
        }

        /// <summary>
        /// Get Tire inspection details by mounting position.
        /// </summary>
        /// <param name="vehicleId">Describing the current vehicle.</param>
        /// <param name="mountingPositionCode">Describing the current list tire inspection item.</param>
        /// <returns>
        ///     Returns tire inspection on success.
        /// </returns>
        public async Task<TrackedTireInspection> GetTrackedTireInspectionByMountingPositionAsync(int vehicleId, string mountingPositionCode)
        {
            var dbConnection = await VerifyTableAndGetConnection<TrackedTireInspection>();
            // FirstAsync throws when no non-deleted inspection sits at the given position, unlike
            // the FirstOrDefaultAsync lookups elsewhere in this class, so callers must expect an
            // exception rather than null.
            return await dbConnection.Table<TrackedTireInspection>().FirstAsync(x => x.IndividualVehicleId == vehicleId && x.MountingPositionCode == mountingPositionCode && x.IsDeleted == false);
        }

        /// <summary>
        /// Get list of tires in vehicle.
        /// </summary>
        /// <param name="individualVehicleId">Describing the current tracked tire inspection.</param>
        /// <returns>
        ///     Returns successstatus.
        /// </returns>
        public async Task<List<TrackedTire>> GetTrackedTiresInVehicle(int individualVehicleId)
        {
            // Returns the tires behind the vehicle's non-deleted inspections, in the order of
            // those inspections. Tires that are deleted or not found are skipped. A tire
            // referenced by two inspections appears twice.
            var dbConnection = await VerifyTablesAndGetConnection<TrackedTireInspection, TrackedTire>();
            var trackedTires = new List<TrackedTire>();

            var inspections = await dbConnection.Table<TrackedTireInspection>().Where(x => x.IndividualVehicleId == individualVehicleId && x.IsDeleted == false).ToListAsync();
            foreach (var inspection in inspections)
            {
                var trackedTire = await dbConnection.Table<TrackedTire>().FirstOrDefaultAsync(x => x.Id == inspection.TrackedTireId && x.IsDeleted == false);
                if (trackedTire != null)
                {                    
                    trackedTires.Add(trackedTire);
                }
            }            

            return trackedTires;
        }

        /// <summary>
        /// Get Tire inspection details by mounting position.
        /// </summary>
        /// <param name="trackedTireInspectionId">Describing the current list tire inspection item.</param>
        /// <returns>
        ///     Returns tire inspection on success.
        /// </returns>
        public async Task<TrackedTireInspection> GetTrackedTireInspectionsByIdAsync(int trackedTireInspectionId)
        {
            var dbConnection = await VerifyTableAndGetConnection<TrackedTireInspection>();
            // Does not filter on IsDeleted, so soft-deleted inspections are returned too. Returns
            // null when the id is unknown.
            return await dbConnection.Table<TrackedTireInspection>().FirstOrDefaultAsync(x => x.Id == trackedTireInspectionId);
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Writes the inspection as an update when a row with its Id exists, and as an insert
        /// otherwise. Returns true only when at least one row was affected.
        /// </summary>
        private async Task<bool> UpdateInspectionLocallyAsync(TrackedTireInspection inspection)
        {
            var success = false;
            var dbConnection = await VerifyTableAndGetConnection<TrackedTireInspection>();
            var savedInspection = await dbConnection.Table<TrackedTireInspection>().FirstOrDefaultAsync(x => x.Id == inspection.Id);
            if (savedInspection != null)
            {
                var result = await dbConnection.UpdateAsync(inspection);
                if (result > 0)
                {
                    success = true;
                }
                else
                {
                    return false;
                }


            }
            else
            {
                var result = await dbConnection.InsertAsync(inspection);
                return result > 0;
            }

            return success;
        }

        /// <summary>
        /// Update tire inspection details to SQLLite db.
        /// </summary>
        /// <param name="inspection">Describing the current tire inspection item.</param>
        /// <returns>
        ///     Returns success if tire inspection is updated in sql lite db.
        /// </returns>
        public async Task<Result> UpdateInspectionAsync(TrackedTireInspection inspection)
        {
            // A null inspection gives a null Result rather than an error Result, which is why
            // callers test result != null before reading HasError.
            Result result = null;

            if (inspection != null)
            {
                // The IsUpdated flag is set before the write so that the stored row is marked as a
                // local change.
                inspection.IsUpdated = true;
                var success = await UpdateInspectionLocallyAsync(inspection);
                if (success)
                {
                    result = new Result() { Id = inspection.Id, HasError = false };
                }
                else
                {
                    result = new Result() { Id = inspection.Id, HasError = true };
                }
            }

            return result;
        }

        /// <summary>
        /// Save odometer reading.
        /// </summary>
        /// <param name="reading">Describing the current tracked tire inspection.</param>
        /// <returns>
        ///     Returns successstatus.
        /// </returns>
        public async Task<bool> SaveOdometerReading(OdometerReading reading)
        {
            // Returns false for null. Otherwise the row is flagged as changed and written as an
            // update or an insert.
            bool success = false;
            if (reading != null)
            {
                reading.IsUpdated = true;
                // The time of day is dropped, which keeps stored readings exactly whole days apart
                // for the day-based delta limit in ValidateOdometerDelta.
                reading.DateTime = reading.DateTime.Date;
                success = await SaveOdometerReadingLocallyAsync(reading);                
            }

            return success;
        }

        /// <summary>
        /// Upserts by Id: a reading with no stored row is inserted, otherwise it is updated. The
        /// result is true when a row was affected.
        /// </summary>
        private async Task<bool> SaveOdometerReadingLocallyAsync(OdometerReading reading)
        {
            bool success = false;
            var dbConnection = await VerifyTableAndGetConnection<OdometerReading>();

            var odo = await dbConnection.Table<OdometerReading>().FirstOrDefaultAsync(x => x.Id == reading.Id);
            if (odo == null)
            {
                var result = await dbConnection.InsertAsync(reading);
                if (result > 0)
                {
                    success = true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                var result = await dbConnection.UpdateAsync(reading);
                return result > 0;
            }

            return success;
        }

        /// <summary>
        /// Delete Tracked Tire Inspection to SQLLite db.
        /// </summary>
        /// <param name="trackedTireInspectionId">Describing the current tires and its status.</param>
        /// <returns>
        ///     Returns successstatus.
        /// </returns>
        private async Task<int> DeleteTrackedTireInspectionLocallyAsync(int trackedTireInspectionId, DateTime lastUpdateDateTime)
        {
            // Soft delete: the row is kept, flagged IsDeleted and IsUpdated, and stamped with the
            // given time so the change can be synced. Returns the number of rows updated, or 0
            // when the id is not found.
            var dbConnection = await VerifyTableAndGetConnection<TrackedTireInspection>();
            var trackedTireInspection = await dbConnection.Table<TrackedTireInspection>().FirstOrDefaultAsync(x => x.Id == trackedTireInspectionId);
            if (trackedTireInspection != null)
            {
                trackedTireInspection.IsUpdated = true;
                trackedTireInspection.IsDeleted = true;
                trackedTireInspection.LastUpdateDateTime = lastUpdateDateTime;
                var result = await dbConnection.UpdateAsync(trackedTireInspection);
                return result;
            }

            return 0;
        }

        /// <summary>
        /// Save Tracked Tire.
        /// </summary>
        /// <param name="trackedTire">Describing the current tires and its status.</param>
        /// <returns>
        ///     Returns successstatus.
        /// </returns>
        private async Task<bool> SaveTrackedTireAsync(TrackedTire trackedTire)
        {
            // Returns false for a null tire. Otherwise the tire is flagged as a local change and
            // upserted by Id.
            bool success = false;
            if (trackedTire != null)
            {
                trackedTire.IsUpdated = true;
                success = await SaveTrackedTireLocallyAsync(trackedTire);
            }
            return success;
        }

        /// <summary>
        /// Update when a tire with this Id is stored, insert otherwise; true when a row was
        /// affected.
        /// </summary>
        private async Task<bool> SaveTrackedTireLocallyAsync(TrackedTire trackedTire)
        {
            var dbConnection = await VerifyTableAndGetConnection<TrackedTire>();
            var savedTrackedTire = await dbConnection.Table<TrackedTire>().FirstOrDefaultAsync(x => x.Id == trackedTire.Id);
            if (savedTrackedTire != null)
            {
                var result = await dbConnection.UpdateAsync(trackedTire);
                return result > 0;
            }
            else
            {
                var result = await dbConnection.InsertAsync(trackedTire);
                return result > 0;
            }
        }

        /// <summary>
        /// Upload tire fitment history to SQLLite db.
        /// </summary>
        /// <param name="trackedTireFitmentHistory">Describing the current tire fitment history.</param>
        /// <returns>
        ///     Returns success if the fitment history is saved.
        /// </returns>
        public async Task<bool> UploadTrackedTireFitmentHistoryAsync(TrackedTireFitmentHistory trackedTireFitmentHistory)
        {
            // Flags the history as a local change and upserts it by Id. A null argument returns
            // false.
            var success = false;
            if (trackedTireFitmentHistory != null)
            {
                trackedTireFitmentHistory.IsUpdated = true;
                success = await SaveTrackedTireFitmentHistoryLocallyAsync(trackedTireFitmentHistory);
            }

            return success;
        }

        /// <summary>
        /// Insert when no history row has this Id, update otherwise; true when a row was affected.
        /// </summary>
        private async Task<bool> SaveTrackedTireFitmentHistoryLocallyAsync(TrackedTireFitmentHistory trackedTireFitmentHistory)
        {
            var dbConnection = await VerifyTableAndGetConnection<TrackedTireFitmentHistory>();

            var history = await dbConnection.Table<TrackedTireFitmentHistory>().FirstOrDefaultAsync(x => x.Id == trackedTireFitmentHistory.Id);
            if (history == null)
            {
                var result = await dbConnection.InsertAsync(trackedTireFitmentHistory);
                return result > 0;
            }
            else
            {
                var result = await dbConnection.UpdateAsync(trackedTireFitmentHistory);
                return result > 0;
            }
        }

        /// <summary>
        /// Handles a save that keeps the tire mounted. The inspection is upserted first, and only
        /// after that succeeds may the previous state be archived into a fitment history row, with
        /// the dependent rows moved to it. When the update fails, the failed Result is returned and
        /// nothing else is written.
        /// </summary>
        private async Task<Result> AddInspection(TrackedTireInspection inspection, TrackedTireInspection existInspection, string currentUser)
        {
            var dbConnection = await VerifyTableAndGetConnection<TrackedTireFitmentHistory>();

            // A new transaction id is generated on every save, including updates of an existing
            // inspection. The closing history below keeps the old id from the stored row.
            inspection.UniqueTransactionId = GenerateSurrogateId;

            var result = await UpdateInspectionAsync(inspection);
            if (result != null && !result.HasError)
            {
                // A history row is written only when ShouldCreateFitmentHistory says this save
                // starts a new inspection event; see that method for the cases.
                if (ShouldCreateFitmentHistory(inspection, existInspection))
                {                    
                    // The local id for the new history row is one below the smallest negative id
                    // stored. Example: with -1 and -3 stored, the smallest is -3 and the new row
                    // gets -4. With no negative row, it gets -1.
                    var saveHistory = await dbConnection.Table<TrackedTireFitmentHistory>().Where(x => x.Id < 0).OrderBy(x => x.Id).FirstOrDefaultAsync();

                    // When a stored inspection exists, the history is a Closing snapshot of its
                    // stored values as they were before this save; otherwise it is a Fitment
                    // record built from the new inspection. In that case the fitment depths come
                    // from the tire's stock depths, so inspection.TrackedTire must be loaded.
                    TrackedTireFitmentHistory fitmentHistory = new TrackedTireFitmentHistory
                    {
                        //Negetive id is assigned since once tire fitment history is uploaded it needs to be replaced with positive id
                        Id = saveHistory == null ? -1 : saveHistory.Id - 1,
                        FitmentRtd1 = existInspection != null ? existInspection.FitmentRtd1 : inspection.TrackedTire.StockRtd1,
                        FitmentRtd2 = existInspection != null ? existInspection.FitmentRtd2 : inspection.TrackedTire.StockRtd2,
                        FitmentPressure = existInspection == null ? inspection.FitmentPressure : existInspection.FitmentPressure,
                        FitmentOdometerReadingId = existInspection != null ? existInspection.FitmentOdometerReadingId : inspection.FitmentOdometerReadingId,
                        LastInspectionOdometerReadingId = existInspection != null ? existInspection.LastInspectionOdometerReadingId : inspection.LastInspectionOdometerReadingId,
                        LastInspectionRtd1 = existInspection != null ? existInspection.LastInspectionRtd1 : inspection.LastInspectionRtd1,
                        LastInspectionRtd2 = existInspection != null ? existInspection.LastInspectionRtd2 : inspection.LastInspectionRtd2,
                        LastInspectionPressure = existInspection != null ? existInspection.LastInspectionPressure : inspection.LastInspectionPressure,
                        LastInspectionInaccessibleValve = existInspection != null ? existInspection.LastInspectionInaccessibleValve : inspection.LastInspectionInaccessibleValve,
                        InaccessibleValve = existInspection != null ? existInspection.FitmentInaccessibleValve : inspection.FitmentInaccessibleValve,
                        IndividualVehicleId = existInspection != null ? existInspection.IndividualVehicleId : inspection.IndividualVehicleId,
                        TrackedTireId = existInspection != null ? existInspection.TrackedTireId : inspection.TrackedTireId,
                        MountingPositionCode = existInspection != null ? existInspection.MountingPositionCode : inspection.MountingPositionCode,
                        MountGUID = existInspection != null ? existInspection.MountGUID : inspection.MountGUID,
                        FitmentDamageId = existInspection != null ? existInspection.FitmentDamageId : inspection.FitmentDamageId,
                        LastInspectionDamageId = existInspection != null ? existInspection.LastInspectionDamageId : inspection.LastInspectionDamageId,
                        FitmentComment = existInspection != null ? existInspection.FitmentComment : inspection.FitmentComment,
                        LastInspectionComment = existInspection != null ? existInspection.LastInspectionComment : inspection.LastInspectionComment,
                        FitmentIsCapPresent = existInspection != null ? existInspection.FitmentIsCapPresent : inspection.FitmentIsCapPresent,
                        LastInspectionIsCapPresent = existInspection != null ? existInspection.LastInspectionIsCapPresent : inspection.LastInspectionIsCapPresent,
                        FitmentIsExtValve = existInspection != null ? existInspection.FitmentIsExtValve : inspection.FitmentIsExtValve,
                        LastInspectionIsExtValve = existInspection != null ? existInspection.LastInspectionIsExtValve : inspection.LastInspectionIsExtValve,
                        FitmentIsReplace = existInspection != null ? existInspection.FitmentIsReplace : inspection.FitmentIsReplace,
                        LastInspectionIsReplace = existInspection != null ? existInspection.LastInspectionIsReplace : inspection.LastInspectionIsReplace,
                        FitmentIsExtValveReplace = existInspection != null ? existInspection.FitmentIsExtValveReplace : inspection.FitmentIsExtValveReplace,
                        LastInspectionIsExtValveReplace = existInspection != null ? existInspection.LastInspectionIsExtValveReplace : inspection.LastInspectionIsExtValveReplace,
                        IsRotation = existInspection != null ? existInspection.IsRotation : inspection.IsRotation,
                        IsUpdated = true,
                        InspectionType = existInspection != null ? (int)TrackedTireInspectionType.Closing : (int)TrackedTireInspectionType.Fitment,
                        LastUpdateDateTime = inspection.LastUpdateDateTime,
                        LastUpdateBy = currentUser,
                        CreatedBy = currentUser,
                        CreatedDateTime = inspection.LastUpdateDateTime,
                        TireTemperature = existInspection != null ? existInspection.TireTemperature : inspection.TireTemperature,
                        UniqueTransactionId = existInspection != null ? existInspection.UniqueTransactionId : inspection.UniqueTransactionId
                    };

                    // The history row is saved before anything points to it. Current suggested
                    // services and photos of the mount are then moved onto it.
                    await UploadTrackedTireFitmentHistoryAsync(fitmentHistory);
                    await UpdateFitmentHistoryIdForSuggestedServices(fitmentHistory.MountGUID, fitmentHistory.Id, DateTime.UtcNow);
                    await UpdateFitmentHistoryIdForInspectionPhotos(fitmentHistory.MountGUID, fitmentHistory.Id, DateTime.UtcNow);
                    // Movement histories and rim mappings that reference the inspection are moved
                    // to the history first. Only then are the new movement and mapping rows
                    // created for the inspection; in the opposite order, the new rows would be
                    // moved to the history as well.
                    await UpdateFitmentHistoryIdForTrackedTireMovementHistory(inspection.Id, fitmentHistory.Id, DateTime.UtcNow);
                    await UpdateFitmentHistoryIdForTrackedTireRimInspectionMapping(inspection.Id, fitmentHistory.Id, DateTime.UtcNow);
                    await CreateAndSaveTrackedTireMovementHistoryAsync(inspection.TrackedTireId, TrackedTireMovementActivityStatus.Inspection, 
                                                                       DateTime.UtcNow, inspection.Id, null,default, inspection.LastUpdateBy);
                    await CreateAndSaveTrackedTireRimInspectionMappingAsync(inspection.Id, null, inspection.MountGUID, inspection.LastUpdateBy);
                }

                // Photos are saved after every successful update, even when no history row was
                // created.
                await UpdateTrackedTireInspectionPhotoAsync(inspection.TrackedTireInspectionPhotos);
            }

            return result;
        }

        /// <summary>
        /// Cases: no last-inspection reading means the tire was only fitted, so false. No stored
        /// inspection, or a last-inspection reading different from the stored one, means true. Same
        /// reading and a stored row not flagged IsUpdated means true. Same reading on a stored row
        /// that is still flagged IsUpdated means false, so repeated edits to an unsynced inspection
        /// on one reading add no further history.
        /// </summary>
        private bool ShouldCreateFitmentHistory(TrackedTireInspection inspection, TrackedTireInspection existInspection)
        {
            if (inspection.LastInspectionOdometerReadingId == null) return false;
            // When existInspection is null, the comparison against null is already true, and the
            // short-circuit keeps the IsUpdated read from running on a null reference.
            if (inspection.LastInspectionOdometerReadingId != existInspection?.LastInspectionOdometerReadingId
                || !existInspection.IsUpdated) return true;

            return false;
        }

        /// <summary>
        /// Requires a stored inspection, which SaveTrackedTiresInspectionAsync guarantees. Writes a
        /// Closing history of the stored state and then a Demount history that includes the demount
        /// reading. Both rows take over the dependent rows in turn. It then creates the movement
        /// pair, soft-deletes the inspection and updates the tire. Failures of the individual
        /// writes are not checked.
        /// </summary>
        private async Task<Result> DemountTireAsync(OdometerReading reading, TrackedTireInspection inspection, TrackedTireInspection existInspection, string currentUser, bool isTireMove)
        {
            var dbConnection = SqlConnection;

            // CreateTableAsync creates the history table if it does not exist yet, because this
            // method uses the plain connection and not the verifying helper.
            await dbConnection.CreateTableAsync<TrackedTireFitmentHistory>();
            var saveHistory = await dbConnection.Table<TrackedTireFitmentHistory>().Where(x => x.Id < 0).OrderBy(x => x.Id).FirstOrDefaultAsync();

            // The Closing row copies the stored inspection unchanged and keeps its transaction id,
            // so it records the tire's state before the demount.
            var currentRecordHistory = new TrackedTireFitmentHistory
            {
                Id = saveHistory == null ? -1 : saveHistory.Id - 1,
                FitmentRtd1 = existInspection.FitmentRtd1,
                FitmentRtd2 = existInspection.FitmentRtd2,
                FitmentPressure = existInspection.FitmentPressure,
                FitmentOdometerReadingId = existInspection.FitmentOdometerReadingId,
                LastInspectionOdometerReadingId = existInspection.LastInspectionOdometerReadingId,
                LastInspectionRtd1 = existInspection.LastInspectionRtd1,
                LastInspectionRtd2 = existInspection.LastInspectionRtd2,
                LastInspectionPressure = existInspection.LastInspectionPressure,
                IndividualVehicleId = existInspection.IndividualVehicleId,
                TrackedTireId = existInspection.TrackedTireId,
                MountingPositionCode = existInspection.MountingPositionCode,                
                InaccessibleValve = existInspection.FitmentInaccessibleValve,
                LastInspectionInaccessibleValve = existInspection.LastInspectionInaccessibleValve,
                MountGUID = existInspection.MountGUID,                
                FitmentDamageId = existInspection.FitmentDamageId,
                LastInspectionDamageId = existInspection.LastInspectionDamageId,
                FitmentComment = existInspection.FitmentComment,
                LastInspectionComment = existInspection.LastInspectionComment,
                FitmentIsCapPresent = existInspection.FitmentIsCapPresent,
                LastInspectionIsCapPresent = existInspection.LastInspectionIsCapPresent,
                FitmentIsExtValve = existInspection.FitmentIsExtValve,
                LastInspectionIsExtValve = existInspection.LastInspectionIsExtValve,
                FitmentIsReplace = existInspection.FitmentIsReplace,
                LastInspectionIsReplace = existInspection.LastInspectionIsReplace,
                FitmentIsExtValveReplace = existInspection.FitmentIsExtValveReplace,
                LastInspectionIsExtValveReplace = existInspection.LastInspectionIsExtValveReplace,
                IsRotation =existInspection.IsRotation,
                IsUpdated = true,
                InspectionType = (int)TrackedTireInspectionType.Closing,
                CreatedDateTime = inspection.LastUpdateDateTime,
                LastUpdateDateTime = inspection.LastUpdateDateTime,
                LastUpdateBy = currentUser,
                CreatedBy = currentUser,
                TireTemperature = existInspection.TireTemperature,
                UniqueTransactionId = existInspection.UniqueTransactionId
            };

            await UploadTrackedTireFitmentHistoryAsync(currentRecordHistory);
            await UpdateFitmentHistoryIdForSuggestedServices(currentRecordHistory.MountGUID, currentRecordHistory.Id, inspection.LastUpdateDateTime);
            await UpdateFitmentHistoryIdForInspectionPhotos(currentRecordHistory.MountGUID, currentRecordHistory.Id, inspection.LastUpdateDateTime);
            // inspection.Id equals existInspection.Id here, since the stored row was looked up by
            // that id, so the dependent rows of the inspection being demounted are moved.
            await UpdateFitmentHistoryIdForTrackedTireMovementHistory(inspection.Id, currentRecordHistory.Id, DateTime.UtcNow);
            await UpdateFitmentHistoryIdForTrackedTireRimInspectionMapping(inspection.Id, currentRecordHistory.Id, DateTime.UtcNow);
            // These changes to existInspection stay in memory and only feed the Demount row. The
            // later soft delete reloads the row from the database and does not write them.
            existInspection.LastInspectionOdometerReadingId = reading.Id;
            // If the demount supplies no last-inspection depth or pressure, its fitment values are
            // used instead.
            existInspection.LastInspectionRtd1 = inspection.LastInspectionRtd1 == null ? inspection.FitmentRtd1 : inspection.LastInspectionRtd1;
            existInspection.LastInspectionRtd2 = inspection.LastInspectionRtd2 == null ? inspection.FitmentRtd2 : inspection.LastInspectionRtd2;
            existInspection.LastInspectionPressure = inspection.LastInspectionPressure == null ? inspection.FitmentPressure : inspection.LastInspectionPressure;
            existInspection.LastUpdateDateTime = inspection.LastUpdateDateTime;
            // Queried again because the Closing row has just taken the smallest id. Example:
            // Closing got -1, so the smallest is now -1 and the Demount row gets -2.
            saveHistory = await dbConnection.Table<TrackedTireFitmentHistory>().Where(x => x.Id < 0).OrderBy(x => x.Id).FirstOrDefaultAsync();

            // For a tire move, the last-inspection depths, pressure and valve flag are cleared, so
            // the Demount row carries no inspection readings. The row gets a transaction id of its
            // own.
            var demountHistory = new TrackedTireFitmentHistory
            {
                Id = saveHistory == null ? -1 : saveHistory.Id - 1,                
                FitmentRtd1 = existInspection.FitmentRtd1,
                FitmentRtd2 = existInspection.FitmentRtd2,
                FitmentPressure = existInspection.FitmentPressure,
                FitmentOdometerReadingId = existInspection.FitmentOdometerReadingId,
                LastInspectionOdometerReadingId = existInspection.LastInspectionOdometerReadingId,
                LastInspectionRtd1 = isTireMove ? null : existInspection.LastInspectionRtd1,
                LastInspectionRtd2 = isTireMove ? null : existInspection.LastInspectionRtd2,
                LastInspectionPressure = isTireMove ? null : existInspection.LastInspectionPressure,
                IndividualVehicleId = existInspection.IndividualVehicleId,
                TrackedTireId = existInspection.TrackedTireId,
                MountingPositionCode = existInspection.MountingPositionCode,
                InaccessibleValve = existInspection.FitmentInaccessibleValve,
                LastInspectionInaccessibleValve = isTireMove ? null : existInspection.LastInspectionInaccessibleValve,
                MountGUID = existInspection.MountGUID,                
                FitmentDamageId = existInspection.FitmentDamageId,
                LastInspectionDamageId = existInspection.LastInspectionDamageId,
                FitmentComment = existInspection.FitmentComment,
                LastInspectionComment = existInspection.LastInspectionComment,
                FitmentIsCapPresent = existInspection.FitmentIsCapPresent,
                LastInspectionIsCapPresent = existInspection.LastInspectionIsCapPresent,
                FitmentIsExtValve = existInspection.FitmentIsExtValve,
                LastInspectionIsExtValve = existInspection.LastInspectionIsExtValve,
                FitmentIsReplace = existInspection.FitmentIsReplace,
                LastInspectionIsReplace = existInspection.LastInspectionIsReplace,
                FitmentIsExtValveReplace = existInspection.FitmentIsExtValveReplace,
                LastInspectionIsExtValveReplace = existInspection.LastInspectionIsExtValveReplace,
                IsUpdated = true,
                IsRotation = existInspection.IsRotation,
                InspectionType = (int)TrackedTireInspectionType.Demount,
                LastUpdateDateTime = inspection.LastUpdateDateTime,
                CreatedDateTime = inspection.LastUpdateDateTime,
                LastUpdateBy = currentUser,
                CreatedBy = currentUser,
                TireTemperature = existInspection.TireTemperature,
                UniqueTransactionId = GenerateSurrogateId
            };

            // The Demount row takes over anything created since the Closing row. Rim mappings are
            // not moved here; a mapping pointing at this history is created further down.
            await UploadTrackedTireFitmentHistoryAsync(demountHistory);
            await UpdateFitmentHistoryIdForSuggestedServices(demountHistory.MountGUID, demountHistory.Id, inspection.LastUpdateDateTime);
            await UpdateFitmentHistoryIdForInspectionPhotos(demountHistory.MountGUID, demountHistory.Id, inspection.LastUpdateDateTime);
            await UpdateFitmentHistoryIdForTrackedTireMovementHistory(inspection.Id, demountHistory.Id, DateTime.UtcNow);
            // One link id ties together the Demount movement and the movement to the new location,
            // so the two rows can be read as a single move.
            Guid linkId = Guid.NewGuid();
            // A numeric status string parses to the enum member with that value. If parsing fails,
            // the default enum value is used for the movement to the new location.
            Enum.TryParse(inspection.TrackedTireStatusId, out TrackedTireMovementActivityStatus newTireLocation);
            
            // The Demount movement points at the Demount history, while the movement to the new
            // location carries no history id; both share linkId.
            await CreateAndSaveTrackedTireMovementHistoryAsync(demountHistory.TrackedTireId, 
                                                               TrackedTireMovementActivityStatus.Demount, DateTime.UtcNow,null, demountHistory.Id,linkId, currentUser);
            await CreateAndSaveTrackedTireMovementHistoryAsync(demountHistory.TrackedTireId, 
                                                               newTireLocation, DateTime.UtcNow,null, null,linkId, currentUser);
            await CreateAndSaveTrackedTireRimInspectionMappingAsync(null, demountHistory.Id, demountHistory.MountGUID, currentUser);
            // The inspection is soft-deleted with the same timestamp as the history rows.
            await DeleteTrackedTireInspectionLocallyAsync(existInspection.Id, inspection.LastUpdateDateTime);

            // The tire record takes its new status, damage and depths from the demounting
            // inspection.
            await UpdateTrackedTireFromInspection(reading, inspection);

            // This is a success Result in every case, whatever the outcome of the writes above.
            return new Result() { Id = inspection.Id, HasError = false };
        }

        /// <summary>
        /// The tire must exist, since its properties are set without a null check.
        /// TrackedTireStatusId must be a numeric string that fits in a byte, or byte.Parse throws.
        /// </summary>
        private async Task UpdateTrackedTireFromInspection(OdometerReading reading, TrackedTireInspection inspection)
        {
            var dbConnection = await VerifyTableAndGetConnection<TrackedTire>();
            var tire = await dbConnection.Table<TrackedTire>().FirstOrDefaultAsync(x => x.Id == inspection.TrackedTireId);

            // if demounting, Set Tire Damge with latest damage from this Inspection.
            tire.DamageId = inspection.LastInspectionOdometerReadingId == null
                ? inspection.FitmentDamageId
                : inspection.LastInspectionDamageId;
            // Set Tire's status to the Inpsections new status.
            // Set Tire's stock rtd1 to the latest rtd1 reading, or fitment rtd1 reading if it is the first inspection
            tire.Status = byte.Parse(inspection.TrackedTireStatusId);
            tire.StockRtd1 = inspection.LastInspectionOdometerReadingId == null
                ? inspection.FitmentRtd1
                : inspection.LastInspectionRtd1;
            // Set Tire's stock rtd2 to the latest rtd2 reading, or fitment rtd2 reading if it is the first inspection
            tire.StockRtd2 = inspection.LastInspectionOdometerReadingId == null
                ? inspection.FitmentRtd2
                : inspection.LastInspectionRtd2;
            // The stock date is the date of the reading the tire was demounted at.
            tire.StockDateTime = reading.DateTime;
            tire.LastUpdateDateTime = inspection.LastUpdateDateTime;
            await SaveTrackedTireAsync(tire);
        }

        /// <summary>
        /// Removes a tire from its position without writing any history or movement rows: the
        /// inspection is soft-deleted and the tire goes back to stock. Both the tire and the
        /// fitment odometer reading must exist, since they are used without null checks.
        /// </summary>
        public async Task DemountTireAndSetInspectionDelete(TrackedTireInspection existInspection)
        {
            var dbConnection = await VerifyTablesAndGetConnection<TrackedTire, OdometerReading>();

            existInspection.IsUpdated = true;
            existInspection.IsDeleted = true;
            existInspection.LastUpdateDateTime = DateTime.UtcNow;
            await dbConnection.UpdateAsync(existInspection);

            var tire = await dbConnection.Table<TrackedTire>().FirstOrDefaultAsync(t => t.Id == existInspection.TrackedTireId);
            var odometer = await dbConnection.Table<OdometerReading>().FirstOrDefaultAsync(o => o.Id == existInspection.FitmentOdometerReadingId);

            // A tire flagged unknown is marked Removed; any other tire goes back to inventory.
            if (tire.IsUnknownTire) { tire.Status = (byte)TireStatus.Removed; }
            else { tire.Status = (byte)TireStatus.OnInventory; }
            tire.StockRtd1 = existInspection.LastInspectionRtd1;
            tire.StockRtd2 = existInspection.LastInspectionRtd2;
            tire.LastUpdateDateTime = DateTime.UtcNow;
            tire.DamageId = existInspection.LatestDamageId;
            // The stock date comes from the fitment reading, not from any demount reading.
            tire.StockDateTime = odometer.DateTime;

            await SaveTrackedTireAsync(tire);
        }

        /// <summary>
        /// Mount tire
        /// </summary>
        /// <param name="reading">Describing the odometereading entered when tire is mounted.</param>
        /// <param name="inspection">Describing the tire details.</param>
        /// <returns>
        ///     Returns success or failure status depending on result.
        /// </returns>
        public async Task<Result> MountTireAsync(OdometerReading reading, TrackedTireInspection inspection)
        {
            // One timestamp is shared by the inspection and the tire, so both show the same update
            // time.
            var lastUpdatedDateTime = DateTime.UtcNow;
            // An existing transaction id is kept, so a retried mount keeps its id.
            if (string.IsNullOrEmpty(inspection.UniqueTransactionId))
            {
                inspection.UniqueTransactionId = GenerateSurrogateId;
            }

            var dbConnection = await VerifyTablesAndGetConnection<TrackedTireInspection, OdometerReading, TrackedTire>();
            bool success = true;
            // The reading is reused when a row with its Id is already stored. Otherwise it gets a
            // fresh negative id and is saved. If that save fails, the Result constructed below is
            // returned without any further writes.
            if (await dbConnection.Table<OdometerReading>().FirstOrDefaultAsync(x => x.Id == reading.Id) == null)
            {
                var localId = await dbConnection.Table<OdometerReading>().Where(x => x.Id < 0).OrderBy(x => x.Id).FirstOrDefaultAsync();
                // Generate ids for local uploads to avoid conflict with ids coming from backend.
                // If the local id ends up getting saved in the backend, the Id is recognized as part of the upload request
                // but the object with that same Id will not be saved in SqlLite, resulting in lost data.

                //Negetive id is assigned since inspection will get updated once history is uploaded so it needs to be replaced with positive id.
                reading.Id = localId == null ? -1 : localId.Id - 1;
                success = await SaveOdometerReading(reading);
            }

            Result result = new Result();
            if (success)
            {
                // The inspection points at the reading's final id, which may have just been made
                // negative.
                inspection.FitmentOdometerReadingId = reading.Id;
                // A new mount GUID is created on every mount. It links the inspection, the tire,
                // the fitment photos and the rim mapping of this mounting.
                inspection.MountGUID = Guid.NewGuid().ToString();
                // The inspection always receives a new negative id by the same smallest-minus-one
                // rule, replacing any id it arrived with.
                var localInspectionId = await dbConnection.Table<TrackedTireInspection>().Where(x => x.Id < 0).OrderBy(x => x.Id).FirstOrDefaultAsync();

                //Negetive id is assigned since inspection will get updated once history is uploaded so it needs to be replaced with positive id.

                inspection.Id = localInspectionId == null ? -1 : localInspectionId.Id - 1;

                // Check if there is already a tire at the current position. If there is an inspection saved for the IndividualVehicleId and MountingPositionCode,
                // return an error status. The UI will then handle the situation by either exchanging the tires or asking the user to change the inspection    

                var query = @" SELECT ti.* FROM TrackedTireInspection tt
					                            JOIN TrackedTire ti ON tt.TrackedTireId=ti.Id
				                                WHERE tt.IndividualVehicleId==? AND tt.MountingPositionCode=? AND tt.IsDeleted=0 AND ti.IsDeleted=0 LIMIT 1";
                // Returns the non-deleted tire already mounted at this vehicle position, if any,
                // via a join from inspection to tire limited to one row.
                var trackedTireQuery = await dbConnection.QueryAsync<TrackedTire>(query, inspection.IndividualVehicleId, inspection.MountingPositionCode);
                TrackedTire trackedTire = null;

                if (trackedTireQuery != null && trackedTireQuery.Any())
                {
                    trackedTire = trackedTireQuery.FirstOrDefault();
                }
                // The mount goes ahead only when the position is free and the tire to mount is
                // found.
                if (trackedTire == null)
                {
                    // Check if mounted tire still exists
                    var mountedTire = await dbConnection.Table<TrackedTire>().FirstOrDefaultAsync(x => x.Id == inspection.TrackedTireId);

                    if (mountedTire != null)
                    {
                        inspection.IsDeleted = false;
                        inspection.LastUpdateDateTime = lastUpdatedDateTime;
                        inspection.CreatedDateTime = lastUpdatedDateTime;
                        // The inspection is written before the tire changes. If it fails, the tire
                        // and photos are left untouched and an error result is returned.
                        var resultOfInspection = await UpdateInspectionAsync(inspection) ;
                        if (resultOfInspection != null && !resultOfInspection.HasError)
                        {
                            // update tire
                            var tire = await dbConnection.Table<TrackedTire>().FirstOrDefaultAsync(t => t.Id == inspection.TrackedTireId);
                            tire.Status = (byte)TireStatus.OnVehicle;
                            tire.StockDateTime = reading.DateTime;
                            tire.MountGUID = inspection.MountGUID;
                            tire.LastUpdateDateTime = lastUpdatedDateTime;
                            // When the inspection has a last-inspection reading, its latest depths
                            // and damage become the tire's stock values; otherwise the fitment
                            // values are used.
                            tire.StockRtd1 = inspection.LastInspectionOdometerReadingId == null ? inspection.FitmentRtd1 : inspection.LastInspectionRtd1;
                            tire.StockRtd2 = inspection.LastInspectionOdometerReadingId == null ? inspection.FitmentRtd2 : inspection.LastInspectionRtd2;
                            tire.DamageId = inspection.LastInspectionOdometerReadingId == null ? inspection.FitmentDamageId : inspection.LastInspectionDamageId;
                            // For an unknown tire, the fitment depths also become its initial
                            // stock depths.
                            if (tire.IsUnknownTire)
                            {
                                tire.InitialStockRtd1 = inspection.FitmentRtd1;
                                tire.InitialStockRtd2 = inspection.FitmentRtd2;
                            }                           
                            await SaveTrackedTireAsync(tire);
                            // Each photo is stamped with the mount GUID and the Fitment category
                            // before saving, so later history rows can take them over by mount
                            // GUID.
                            if (inspection.TrackedTireInspectionPhotos?.Any() == true)
                            {
                                foreach (var image in inspection.TrackedTireInspectionPhotos)
                                {
                                    image.MountGUID = inspection.MountGUID;
                                    image.InspectionCategory = (int)PhotoCategory.Fitment;
                                }

                                //save mount photos
                                await UpdateTrackedTireInspectionPhotoAsync(inspection.TrackedTireInspectionPhotos);

                            }
                            // A rotation is logged as Rotate; any other mount is logged as
                            // OnVehicle.
                            var activity = inspection.IsRotation? TrackedTireMovementActivityStatus.Rotate : TrackedTireMovementActivityStatus.OnVehicle;
                            await CreateAndSaveTrackedTireMovementHistoryAsync(inspection.TrackedTireId, activity, DateTime.UtcNow, inspection.Id, default, default, inspection.LastUpdateBy);
                            await CreateAndSaveTrackedTireRimInspectionMappingAsync(inspection.Id, default, inspection.MountGUID, inspection.LastUpdateBy);
                        }
                        else
                        {
                            // The inspection could not be written, so SaveInspection is reported.
                            result = new Result() { Id = result.Id, HasError = true, ErrorCode = (int)ErrorCodes.SaveInspection };
                        }
                    }
                    else
                    {
                        // No tire with the given TrackedTireId was found.
                        result = new Result() { Id = inspection.Id, HasError = true, ErrorCode = (int)ErrorCodes.MountedTireNotFound };
                    }
                }
                else
                {
                    // The position is occupied. SaveInspection is reported with the id of the tire
                    // already there, which the caller can use to swap tires or change the
                    // inspection.
                    result = new Result() { Id = trackedTire.Id, HasError = true, ErrorCode = (int)ErrorCodes.SaveInspection };
                }
            }

            return result;
        }

        /// <summary>
        /// Entry point for saving an inspection. It chooses between demounting and a plain update,
        /// after stamping the audit fields.
        /// </summary>
        public async Task<Result> SaveTrackedTiresInspectionAsync(OdometerReading reading, TrackedTireInspection inspection, string currentUserName, bool isTireMove = false)
        {
            Result result = null;
            // The stored version is looked up by Id, so an inspection that was never saved gets
            // null here and is always handled by AddInspection.
            var existInspection = await (await VerifyTableAndGetConnection<TrackedTireInspection>()).Table<TrackedTireInspection>().FirstOrDefaultAsync(x => x.Id == inspection.Id);
            // The creator is set only when the inspection has none; the last updater is always the
            // current user.
            inspection.LastUpdateDateTime = DateTime.UtcNow;
            inspection.CreatedBy = inspection.CreatedBy ?? currentUserName;
            inspection.LastUpdateBy = currentUserName;
            // Demount applies only when a status is given, it differs from the numeric string of
            // OnVehicle, and the inspection is already stored. An empty status or the OnVehicle
            // value leads to AddInspection.
            if (!string.IsNullOrEmpty(inspection.TrackedTireStatusId) && inspection.TrackedTireStatusId != ((int)TireStatus.OnVehicle).ToString() &&
                 existInspection != null)
            {
                result = await DemountTireAsync(reading, inspection, existInspection, currentUserName, isTireMove);
            }
            else
            {
                result = await AddInspection(inspection, existInspection, currentUserName);
            }
            return result;
        }

        /// <summary>
        /// Get odometer reading with minimum Id
        /// </summary>
        /// <returns></returns>

        public async Task<OdometerReading> GetOdometerReadingWithMinimumId()
        {
            // Returns the stored reading with the most negative id, or null when no local reading
            // exists. The next local id is derived from it.
            var dbConnection = await VerifyTableAndGetConnection<OdometerReading>();
            return await dbConnection.Table<OdometerReading>().Where(x => x.Id < 0).OrderBy(x => x.Id).FirstOrDefaultAsync();
        }

        /// <summary>
        /// Closes the current, non-deleted suggested services of a mount: each is marked not
        /// current, linked to the history id and flagged for sync. All of them are written in one
        /// transaction.
        /// </summary>
        private async Task UpdateFitmentHistoryIdForSuggestedServices(string mountGuid, int fitmentHistoryId, DateTime lastUpdatedDateTime)
        {
            var dbConnection = await VerifyTableAndGetConnection<TrackedTireInspectionSuggestedService>();
            var photos = await dbConnection.Table<TrackedTireInspectionSuggestedService>().Where(s => s.IsCurrent == true && s.IsDeleted == false && s.MountGUID == mountGuid).ToListAsync();
            if (photos.Any())
            {
                photos.ForEach(s => { s.IsCurrent = false; s.TrackedTireFitmentHistoryId = fitmentHistoryId; s.LastUpdateDateTime = lastUpdatedDateTime; s.IsUpdated = true; });
                await dbConnection.UpdateAllAsync(photos, runInTransaction: true);
            }

        }

        /// <summary>
        /// Same as for suggested services, but this photo query has no IsDeleted filter, so deleted
        /// current photos are moved to the history as well.
        /// </summary>
        private async Task UpdateFitmentHistoryIdForInspectionPhotos(string mountGuid, int fitmentHistoryId, DateTime lastUpdatedDateTime)
        {
            var dbConnection = await VerifyTableAndGetConnection<TrackedTireInspectionPhoto>();
            var photos = await dbConnection.Table<TrackedTireInspectionPhoto>().Where(s => s.IsCurrent == true && s.MountGUID == mountGuid).ToListAsync();
            if (photos.Any())
            {
                photos.ForEach(s => { s.IsCurrent = false; s.TrackedTireFitmentHistoryId = fitmentHistoryId; s.LastUpdateDateTime = lastUpdatedDateTime; s.IsUpdated = true; });
                await dbConnection.UpdateAllAsync(photos, runInTransaction: true);
            }

        }

        /// <summary>
        /// Update TrackedTireMovementHistories With SavedHistoryId if it had the TrackedTireInspectionId
        /// </summary>
        /// <param name="inspectionId"></param>
        /// <param name="fitmentHistoryId"></param>
        /// <param name="lastUpdatedDateTime"></param>
        private async Task UpdateFitmentHistoryIdForTrackedTireMovementHistory(int inspectionId, int fitmentHistoryId, DateTime lastUpdatedDateTime)
        {
            // Moves the links of non-deleted movement histories from the inspection to the fitment
            // history. The inspection id is cleared so that each row references only the history.
            var dbConnection = await VerifyTableAndGetConnection<TrackedTireMovementHistory>();
            var histories = await dbConnection.Table<TrackedTireMovementHistory>().Where(s => !s.IsDeleted && s.TrackedTireInspectionId == inspectionId).ToListAsync();
            if (histories.Any())
            {
                histories.ForEach(s => { s.TrackedTireInspectionId = null; s.TrackedTireFitmentHistoryId = fitmentHistoryId; s.LastUpdateDateTime = lastUpdatedDateTime; s.IsUpdated = true; });
                await dbConnection.UpdateAllAsync(histories, runInTransaction: true);
            }
        }

        /// <summary>
        /// Update TrackedTireRimInspectionMapping With SavedHistoryId if it had the TrackedTireInspectionId
        /// </summary>
        /// <param name="inspectionId"></param>
        /// <param name="fitmentHistoryId"></param>
        /// <param name="lastUpdatedDateTime"></param>
        private async Task UpdateFitmentHistoryIdForTrackedTireRimInspectionMapping(int inspectionId, int fitmentHistoryId, DateTime lastUpdatedDateTime)
        {
            // Same move for rim mappings: the inspection link is cleared and replaced by the
            // history id, in one transaction.
            var dbConnection = await VerifyTableAndGetConnection<TrackedTireRimInspectionMapping>();
            var mappings = await dbConnection.Table<TrackedTireRimInspectionMapping>().Where(s => !s.IsDeleted && s.TrackedTireInspectionId == inspectionId).ToListAsync();
            if (mappings.Any())
            {
                mappings.ForEach(s => { s.TrackedTireInspectionId = null; s.TrackedTireFitmentHistoryId = fitmentHistoryId; s.LastUpdateDateTime = lastUpdatedDateTime; s.IsUpdated = true; });
                await dbConnection.UpdateAllAsync(mappings, runInTransaction: true);
            }
        }

        public async Task<IEnumerable<TrackedTireInspectionPhoto>> GetCurrentTrackedTireInspectionPhotos(string mountGuid)
        {
            var dbConnection = await VerifyTableAndGetConnection<TrackedTireInspectionPhoto>();
            // Only current, non-deleted photos of the mount that have a file path are returned.
            return await dbConnection.Table<TrackedTireInspectionPhoto>().Where(s => s.IsCurrent == true && s.MountGUID == mountGuid && s.IsDeleted == false && s.PhotoPath != null).ToListAsync();
        }

        /// <summary>
        /// Handles each photo by its Id. An Id of 0 marks a photo not yet stored, which is inserted
        /// unless it is deleted. A negative Id that is deleted was never uploaded, so its row and
        /// upload log are removed. Every other photo is updated, which keeps a deleted server photo
        /// as a soft-deleted row for sync.
        /// </summary>
        public async Task UpdateTrackedTireInspectionPhotoAsync(IEnumerable<TrackedTireInspectionPhoto> inspectionPhotos)
        {
            if (inspectionPhotos?.Any() == true)
            {
                var dbConnection = await VerifyTableAndGetConnection<TrackedTireInspectionPhoto>();
                foreach (var inspectionPhoto in inspectionPhotos)
                {
                    if (inspectionPhoto.Id == 0)
                    {
                        // A photo added and then deleted before any save is simply skipped.
                        if (!inspectionPhoto.IsDeleted)
                        {
                            // The creation and update times get the same value.
                            var inspectionDateTime = DateTime.UtcNow;

                            /*** Update New Photo Id And Surrogate Id, just like a inspection to create new rim inspection mapping records to keep the reference ***/
                            inspectionPhoto.Id = await GetNextNewTrackedTireInspectionPhotoIdAsync();
                            inspectionPhoto.CreatedDateTime = inspectionDateTime;
                            inspectionPhoto.LastUpdateDateTime = inspectionDateTime;
                            inspectionPhoto.SurrogateId = GenerateSurrogateId;

                            await dbConnection.InsertAsync(inspectionPhoto);
                            // The upload log is keyed by the photo's surrogate id. That key is
                            // what lets a later local delete find and remove the log entry.
                            var photoUploadLog = new PhotoUploadLog
                            {
                                Id = GenerateNewGuid,
                                TransactionSurrogateId = inspectionPhoto.SurrogateId,
                                FileName = inspectionPhoto.PhotoPath,
                                Module = Module.TireInspection.ToString(),
                                Status = Domain.Enums.PhotoUplodStatus.Initialize.ToString()
                            };
                            await photoSyncSqlLiteRepository.SaveUnSyncPhoto(photoUploadLog);
                        }

                    }
                    /***New record that was deleted before upload to server***/
                    else if (inspectionPhoto.Id < 0 && inspectionPhoto.IsDeleted)
                    {
                        await dbConnection.DeleteAsync(inspectionPhoto);
                        await photoSyncSqlLiteRepository.DeleteUnSyncPhotoByTransactionSurrogateIdAsync(inspectionPhoto.SurrogateId);
                    }
                    else
                    {
                        await dbConnection.UpdateAsync(inspectionPhoto);
                    }
                }
            }
        }

        /// <summary>
        /// Returns one below the smallest negative photo id: with no negative id, 0 - 1 = -1; with
        /// -4 stored, -5.
        /// </summary>
        private async Task<int> GetNextNewTrackedTireInspectionPhotoIdAsync()
        {
            var dbConnection = await VerifyTableAndGetConnection<TrackedTireInspectionPhoto>();
            var trackedTireInspectionPhoto = await dbConnection.Table<TrackedTireInspectionPhoto>().Where(photo => photo.Id < 0).OrderBy(photo => photo.Id).FirstOrDefaultAsync();
            return (trackedTireInspectionPhoto?.Id ?? 0) - 1;
        }

        /// <summary>
        /// To get the next new id for tracked tire movement history
        /// </summary>
        /// <returns>Next new Id for TrackedTireMovementHistory</returns>
        private async Task<int> GetNextNewTrackedTireMovementHistoryIdAsync()
        {
            // Same rule as for photo ids: an empty table and a table without negative ids both
            // give -1; otherwise the smallest negative id minus one.
            var dbConnection = await VerifyTableAndGetConnection<TrackedTireMovementHistory>();
            var trackedTireInspectionPhotos = await dbConnection.Table<TrackedTireMovementHistory>().CountAsync();
            if (trackedTireInspectionPhotos > 0)
            {
                var trackedTireInspectionPhoto = await dbConnection.Table<TrackedTireMovementHistory>().Where(x => x.Id < 0).OrderBy(x => x.Id).FirstOrDefaultAsync();
                if (trackedTireInspectionPhoto != null)
                {
                    return trackedTireInspectionPhoto.Id - 1;
                }
                else
                {
                    return -1;
                }
            }
            return -1;
        }

        /// <summary>
        /// To create and save a new tracked tire movement history
        /// </summary>
        /// <returns>Success status of the save</returns>
        public async Task<bool> CreateAndSaveTrackedTireMovementHistoryAsync(int trackedTireId, TrackedTireMovementActivityStatus activity,
                                                                             DateTime? movementDateTime, int? trackedTireInspectionId, int? trackedTireFitmentHistoryId,
                                                                             Guid? linkId, string userName)
        {
            // The id is computed before the row is saved, so each call takes the next free local
            // id.
            var history = new TrackedTireMovementHistory
            {
                Id = await GetNextNewTrackedTireMovementHistoryIdAsync(),
                TrackedTireId = trackedTireId,
                MovementDateTime = movementDateTime,
                TrackedTireInspectionId = trackedTireInspectionId,
                TrackedTireFitmentHistoryId = trackedTireFitmentHistoryId,
                Activity = (byte)activity,
                CreatedBy = userName,
                LastUpdateBy = userName,
                IsUpdated = true,
                LinkId = linkId?.ToString()
            };
            Utility.UpdateCommonFieldsForAdd(history);
            return await SaveTrackedTireMovementHistoryLocallyAsync(history);
        }

        /// <summary>
        /// Upserts by Id; true when a row was inserted or updated.
        /// </summary>
        public async Task<bool> SaveTrackedTireMovementHistoryLocallyAsync(TrackedTireMovementHistory trackedTireMovementHistory)
        {
            var dbConnection = await VerifyTableAndGetConnection<TrackedTireMovementHistory>();
            var savedTrackedTireMovementHistory = await dbConnection.Table<TrackedTireMovementHistory>().FirstOrDefaultAsync(x => x.Id == trackedTireMovementHistory.Id);
            if (savedTrackedTireMovementHistory != null)
            {
                var result = await dbConnection.UpdateAsync(trackedTireMovementHistory);
                return result > 0;
            }
            else
            {
                var result = await dbConnection.InsertAsync(trackedTireMovementHistory);
                return result > 0;
            }
        }

        /// <summary>
        /// To get the next new id for tracked tire rim inspection mapping
        /// </summary>
        /// <returns>Next new Id for TrackedTireRimInspectionMapping</returns>
        private async Task<int> GetNextNewTrackedTireRimInspectionMappingIdAsync()
        {
            // Same id rule as for movement histories: -1 when the table is empty or has no
            // negative id, otherwise the smallest negative id minus one.
            var dbConnection = await VerifyTableAndGetConnection<TrackedTireRimInspectionMapping>();
            var trackedTireInspectionPhotos = await dbConnection.Table<TrackedTireRimInspectionMapping>().CountAsync();
            if (trackedTireInspectionPhotos > 0)
            {
                var trackedTireInspectionPhoto = await dbConnection.Table<TrackedTireRimInspectionMapping>().Where(x => x.Id < 0).OrderBy(x => x.Id).FirstOrDefaultAsync();
                if (trackedTireInspectionPhoto != null)
                {
                    return trackedTireInspectionPhoto.Id - 1;
                }
                else
                {
                    return -1;
                }
            }
            return -1;
        }

        /// <summary>
        /// To create and save a new tracked tire rim inspection mapping
        /// </summary>
        /// <returns>Success status of the save</returns>
        public async Task<bool> CreateAndSaveTrackedTireRimInspectionMappingAsync(int? trackedTireInspectionId, int? trackedTireFitmentHistoryId,
                                                                 string trackedTireMountGUID, string userName)
        {
            // A mapping is linked either to an inspection or to a fitment history; the callers
            // pass one of them and leave the other null.
            var trackedTireRimInspectionMapping = new TrackedTireRimInspectionMapping
            {
                Id = await GetNextNewTrackedTireRimInspectionMappingIdAsync(),
                TrackedTireInspectionId = trackedTireInspectionId,
                TrackedTireFitmentHistoryId = trackedTireFitmentHistoryId,
                TrackedTireMountGUID = trackedTireMountGUID,
                CreatedBy = userName,
                LastUpdateBy = userName,
                IsUpdated = true
            };
            Utility.UpdateCommonFieldsForAdd(trackedTireRimInspectionMapping);
            return await SaveTrackedTireRimInspectionMappingLocallyAsync(trackedTireRimInspectionMapping);
        }

        /// <summary>
        /// Upserts by Id; true when a row was affected.
        /// </summary>
        public async Task<bool> SaveTrackedTireRimInspectionMappingLocallyAsync(TrackedTireRimInspectionMapping trackedTireRimInspectionMapping)
        {
            var dbConnection = await VerifyTableAndGetConnection<TrackedTireRimInspectionMapping>();
            var savedTrackedTireRimInspectionMapping = await dbConnection.Table<TrackedTireRimInspectionMapping>().FirstOrDefaultAsync(x => x.Id == trackedTireRimInspectionMapping.Id);
            if (savedTrackedTireRimInspectionMapping != null)
            {
                var result = await dbConnection.UpdateAsync(trackedTireRimInspectionMapping);
                return result > 0;
            }
            else
            {
                var result = await dbConnection.InsertAsync(trackedTireRimInspectionMapping);
                return result > 0;
            }
        }

        /// <summary>
        /// Returns every movement history flagged IsUpdated, whether its id is local and negative
        /// or comes from the server.
        /// </summary>
        public async Task<List<TrackedTireMovementHistory>> GetTrackedTireMovementHistoryIsUpdated()
        {
            var dbConnection = await VerifyTableAndGetConnection<TrackedTireMovementHistory>();
            return await dbConnection.Table<TrackedTireMovementHistory>().Where(history => history.IsUpdated == true).ToListAsync();
        }
        /// <summary>
        /// Restricted to rows created locally (negative id) that are still flagged as changed.
        /// </summary>
        public async Task<List<TrackedTireMovementHistory>> GetLocalUpdatedTrackedTireMovementHistory()
        {
            var dbConnection = await VerifyTableAndGetConnection<TrackedTireMovementHistory>();
            return await dbConnection.Table<TrackedTireMovementHistory>().Where(x => x.Id < 0 && x.IsUpdated == true).ToListAsync();
        }
        /// <summary>
        /// Bulk insert through the base repository's InsertAllNoDeleteAsync.
        /// </summary>
        public async Task InsertAllTrackedTireMovementHistory(List<TrackedTireMovementHistory> trackedTireMovementHistories)
        {
            await InsertAllNoDeleteAsync<TrackedTireMovementHistory>(trackedTireMovementHistories);
            return;
        }
        /// <summary>
        /// Returns every rim mapping flagged IsUpdated, with negative or positive id.
        /// </summary>
        public async Task<List<TrackedTireRimInspectionMapping>> GetTrackedTireRimInspectionMappingIsUpdated()
        {
            var dbConnection = await VerifyTableAndGetConnection<TrackedTireRimInspectionMapping>();
            return await dbConnection.Table<TrackedTireRimInspectionMapping>().Where(mapping => mapping.IsUpdated == true).ToListAsync();
        }
        /// <summary>
        /// Restricted to locally created mappings (negative id) still flagged as changed.
        /// </summary>
        public async Task<List<TrackedTireRimInspectionMapping>> GetLocalUpdatedTrackedTireRimInspectionMapping()
        {
            var dbConnection = await VerifyTableAndGetConnection<TrackedTireRimInspectionMapping>();
            return await dbConnection.Table<TrackedTireRimInspectionMapping>().Where(x => x.Id < 0 && x.IsUpdated == true).ToListAsync();
        }
        /// <summary>
        /// Bulk insert of mappings through the base repository's InsertAllNoDeleteAsync.
        /// </summary>
        public async Task InsertAllTrackedTireRimInspectionMapping(List<TrackedTireRimInspectionMapping> trackedTireRimInspectionMappings)
        {
            await InsertAllNoDeleteAsync<TrackedTireRimInspectionMapping>(trackedTireRimInspectionMappings);
            return;
        }
        #endregion
    }
}
