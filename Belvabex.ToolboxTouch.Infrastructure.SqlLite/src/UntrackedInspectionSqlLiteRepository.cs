/*
 * Persists vehicle inspections, their per-position details, suggested services, inspection groups
 * and per-position info rows in a local SQLite database. Rows created on the device get negative
 * Ids from the GetNextNew* methods, each one below the lowest negative Id in its table, and the
 * pending-row queries select on a negative Id or the IsUpdated flag. SaveInspectionAsync is the
 * main write path: it upserts the inspection and each detail, replaces suggested services, queues
 * or removes photo upload entries through the injected photo sync repository, keeps info rows in
 * step and advances the vehicle's LastInspectionDateTime. InsertUpdateInspectionAndDetails upserts
 * downloaded rows by Id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Belvabex.ToolboxTouch.Domain;
using Belvabex.ToolboxTouch.Domain.Enums;
using Belvabex.ToolboxTouch.Domain.Interfaces.SqlLite;
using Belvabex.ToolboxTouch.Domain.Model;
using Belvabex.ToolboxTouch.Domain.PerformanceTracking.Model;
using Belvabex.ToolboxTouch.Infrastructure.SqlLite.QueryModels;
using Belvabex.ToolboxTouch.Infrastructure.SqlLite.UntrackedInspectionRepository;

namespace Belvabex.ToolboxTouch.Infrastructure.SqlLite
{
    /// <summary>
    /// Queries run on a connection returned by the base class helpers. The single collaborator held
    /// here is the photo sync repository, which owns the photo upload log rows that
    /// SaveInspectionAsync creates, renames and deletes, keyed by a detail's SurrogateId.
    /// </summary>
    public class UntrackedInspectionSqlLiteRepository : BaseSqlLiteRepository, IUntrackedInspectionSqlLiteRepository
    {
        private readonly IPhotoSyncSqlLiteRepository photoSyncSqlLiteRepository;
        
        public UntrackedInspectionSqlLiteRepository(IPhotoSyncSqlLiteRepository photoSyncSqlLiteRepository)
        {
            this.photoSyncSqlLiteRepository = photoSyncSqlLiteRepository;
        }

        /// <summary>
        /// Returns one less than the lowest negative group Id, so new local groups count down: with
        /// group Ids 4, -1 and -3 the query below finds -3 and the result is -4. An empty table, or
        /// one holding only positive Ids, yields -1.
        /// </summary>
        public async Task<int> GetNextNewInspectionGroupIdAsync()
        {
            var database = await this.VerifyTableAndGetConnection<UntrackedVehicleInspectionGroup>();

            // The count only short-circuits the empty table; a non-empty table without negative
            // Ids still falls through to the -1 at the end.
            var inspectionGroupCount = await database.Table<UntrackedVehicleInspectionGroup>().CountAsync();
            if (inspectionGroupCount > 0)
            {
                // Ascending order puts the most negative Id first, and FirstOrDefault takes it.
                var lastInspGroup = await database.Table<UntrackedVehicleInspectionGroup>()
                    .Where(x => x.Id < 0)
                    .OrderBy(x => x.Id)
                    .FirstOrDefaultAsync();

                if (lastInspGroup != null)
                {
                    return lastInspGroup.Id - 1;
                }
            }

            return -1;
        }

        /// <summary>
        /// Builds two candidates and returns the smaller: one less than the lowest negative
        /// inspection Id, and one less than the lowest detail Id among details whose
        /// UntrackedInspectionId is negative. Example: inspections down to -2 give -3, details of
        /// local inspections with Ids down to -5 give -6, so -6 is returned. When the inspection
        /// table is empty the detail table is not read and -1 is returned.
        /// </summary>
        public async Task<int> GetNextNewInspectionIdAsync()
        {
            var database = await this.VerifyTablesAndGetConnection<UntrackedInspection, UntrackedInspectionDetail>();

            var inspectionsCount = await database.Table<UntrackedInspection>().CountAsync();
            if (inspectionsCount > 0)
            {
                var latestNewUntrackedInspection = await database.Table<UntrackedInspection>()
                    .Where(x => x.Id < 0)
                    .OrderBy(x => x.Id)
                    .FirstOrDefaultAsync();

                // Ordered by the detail's own Id rather than its UntrackedInspectionId, so this
                // candidate comes from the detail Id sequence.
                var latestNewUntrackedInspectionDetail = await database.Table<UntrackedInspectionDetail>()
                    .Where(x => x.UntrackedInspectionId < 0)
                    .OrderBy(x => x.Id)
                    .FirstOrDefaultAsync();

                // Each candidate defaults to -1 when its query finds nothing. With a detail at Id
                // 10 belonging to a local inspection, that candidate is 9, and the inspection
                // candidate wins in the comparison below.
                var latestUntrackedInspectionId = -1;
                var latestUntrackedInspectionDetailId = -1;

                if (latestNewUntrackedInspection != null)
                {
                    latestUntrackedInspectionId = latestNewUntrackedInspection.Id - 1;
                }

                if (latestNewUntrackedInspectionDetail != null)
                {
                    latestUntrackedInspectionDetailId = latestNewUntrackedInspectionDetail.Id - 1;
                }

                // Taking the minimum keeps the result below both candidates; with both queries
                // empty it is -1.
                return latestUntrackedInspectionDetailId < latestUntrackedInspectionId ? latestUntrackedInspectionDetailId : latestUntrackedInspectionId;
            }

            return -1;
        }

        /// <summary>
        /// Same countdown as the group Id: with detail Ids 7, -2 and -6 the result is -7.
        /// SaveInspectionAsync inserts each detail before asking again, which is what makes
        /// consecutive calls return -7 and then -8; two calls without an insert in between return
        /// the same value.
        /// </summary>
        public async Task<int> GetNextNewInspectionDetailIdAsync()
        {
            var database = await this.VerifyTablesAndGetConnection<UntrackedInspection, UntrackedInspectionDetail>();

            var inspectionsCount = await database.Table<UntrackedInspectionDetail>().CountAsync();
            if (inspectionsCount > 0)
            {
                var lastNewUntrackedInspectionDetail = await database.Table<UntrackedInspectionDetail>()
                    .Where(x => x.Id < 0)
                    .OrderBy(x => x.Id)
                    .FirstOrDefaultAsync();

                if (lastNewUntrackedInspectionDetail != null)
                {
                    return lastNewUntrackedInspectionDetail.Id - 1;
                }
            }
            
            return -1;
        }

        /// <summary>
        /// Countdown for suggested service Ids, fetched once per service: each service is inserted
        /// before the next call, so a detail's services get consecutive Ids such as -3, -4, -5 when
        /// the lowest stored Id was -2.
        /// </summary>
        public async Task<int> GetNextNewInspectionDetailSuggestedServiceIdAsync()
        {
            var database = await this.VerifyTableAndGetConnection<UntrackedInspectionDetailSuggestedServices>();

            var suggestedServicesCount = await database.Table<UntrackedInspectionDetailSuggestedServices>().CountAsync();
            if (suggestedServicesCount > 0)
            {
                var lastNewUntrackedInspectionDetailService = await database.Table<UntrackedInspectionDetailSuggestedServices>()
                    .Where(x => x.Id < 0)
                    .OrderBy(x => x.Id)
                    .FirstOrDefaultAsync();

                if (lastNewUntrackedInspectionDetailService != null)
                {
                    return lastNewUntrackedInspectionDetailService.Id - 1;
                }
            }
            
            return -1;
        }
        
        /// <summary>
        /// Upserts an inspection with all its details and returns true when the inspection row was
        /// written. An Id already in the table takes the update path, which rewrites details, photo
        /// log entries, info rows and suggested services; any other Id is inserted as given,
        /// because nothing here assigns the inspection's Id. On success the vehicle's
        /// LastInspectionDateTime is advanced.
        /// </summary>
        public async Task<bool> SaveInspectionAsync(UntrackedInspection untrackedInspection)
        {
            var success = false;
            var database = await this.VerifyTablesAndGetConnection<UntrackedInspection, UntrackedInspectionInfo, UntrackedInspectionDetail, UntrackedInspectionDetailSuggestedServices, Vehicle>();
            
            // Keeps only the calendar date: a reading taken at 14:35 is stored as midnight of the
            // same day, with DateTimeKind.Unspecified from this constructor. Queries that compare
            // InspectionDateTime exactly must therefore pass a midnight value.
            if (untrackedInspection.InspectionDateTime != null)
                untrackedInspection.InspectionDateTime = new DateTime(untrackedInspection.InspectionDateTime.Value.Year, untrackedInspection.InspectionDateTime.Value.Month, untrackedInspection.InspectionDateTime.Value.Day);
            
            // Existence is decided by a matching Id, not by SurrogateId.
            var existingUntrackedInspection = await database.Table<UntrackedInspection>().Where(x => x.Id == untrackedInspection.Id).ToListAsync();
            if (existingUntrackedInspection != null && existingUntrackedInspection.Any())
            {
                // Update path: the row is flagged as changed and stamped with the UTC update time
                // before it is written.
                untrackedInspection.IsUpdated = true;
                untrackedInspection.LastUpdatedDateTime = DateTime.UtcNow;
                // Details are only processed when the inspection update reported at least one row;
                // otherwise success stays false and no detail, service, photo, info or vehicle row
                // is touched.
                if (await database.UpdateAsync(untrackedInspection) > 0)
                {
                    if (untrackedInspection.Details != null)
                    {
                        foreach (var detail in untrackedInspection.Details)
                        {
                            // A detail is matched by Id; one whose Id is not in the table takes
                            // the insert branch below and receives a fresh negative Id.
                            var existingDetail = await database.Table<UntrackedInspectionDetail>().FirstOrDefaultAsync(x => x.Id == detail.Id);
                            if (existingDetail != null)
                            {
                                // The stored SurrogateId wins over whatever the incoming detail
                                // carries, because photo log entries are keyed by it; only an
                                // empty stored value gets a newly generated one.
                                detail.SurrogateId = string.IsNullOrEmpty(existingDetail.SurrogateId) ? GenerateSurrogateId : existingDetail.SurrogateId;
                                await database.UpdateAsync(detail);

                                //Photo transactions
                                if (!string.IsNullOrEmpty(detail.ImagePath))
                                {
                                    // One unsynced photo entry is looked up per surrogate id: none
                                    // means a new entry with Initialize status is queued, while an
                                    // existing one only gets its FileName changed when the path
                                    // differs, keeping its status.
                                    var photoTransaction = await photoSyncSqlLiteRepository.GetUnSyncPhotoByTransactionSurrogateIdAsync(detail.SurrogateId);
                                    if (photoTransaction == null)
                                    {
                                        var photoLogEntryForUpdate = new PhotoUploadLog
                                        {
                                            Id = GenerateNewGuid,
                                            FileName = detail.ImagePath,
                                            Module = Module.UntrackedInspections.ToString(),
                                            Status = PhotoUplodStatus.Initialize.ToString(),
                                            TransactionSurrogateId = detail.SurrogateId
                                        };
                                        await photoSyncSqlLiteRepository.SaveUnSyncPhoto(photoLogEntryForUpdate);
                                    }
                                    else
                                    {
                                        if (photoTransaction.FileName != detail.ImagePath)
                                        {
                                            photoTransaction.FileName = detail.ImagePath;
                                            await photoSyncSqlLiteRepository.SaveUnSyncPhoto(photoTransaction);
                                        }
                                    }
                                }
                                else //Handle remove photo scenario
                                if (string.IsNullOrEmpty(detail.ImagePath) && !string.IsNullOrEmpty(existingDetail.ImagePath))
                                {
                                    // Photo removed: the incoming detail has no ImagePath but the
                                    // stored one had, so any still-unsynced upload entry for this
                                    // detail is deleted. When neither side has a path nothing
                                    // happens.
                                    var photoTransaction = await photoSyncSqlLiteRepository.GetUnSyncPhotoByTransactionSurrogateIdAsync(detail.SurrogateId);
                                    if (photoTransaction != null)
                                    {
                                        await photoSyncSqlLiteRepository.DeleteUnSyncPhotoByTransactionSurrogateIdAsync(photoTransaction.TransactionSurrogateId);
                                    }
                                }

                                // Info rows hold one record per vehicle and mounting position with
                                // the tire fields FleetNewTireId, FleetRetreadId, IsRetread and
                                // Life; the pair is updated in place when found and inserted
                                // otherwise, so repeated saves do not add a second row for the
                                // same position.
                                var record = await database.Table<UntrackedInspectionInfo>().FirstOrDefaultAsync(a =>
                                    a.VehicleId == untrackedInspection.IndividualVehicleId &&
                                    a.MountingPositionCode == detail.MountingPositionCode);
                                if (record != null)
                                {
                                    record.FleetNewTireId = detail.FleetNewTireId;
                                    record.FleetRetreadId = detail.FleetRetreadId;
                                    record.IsRetread = detail.IsRetread;
                                    record.Life = detail.Life;
                                    await database.UpdateAsync(record);
                                }
                                else
                                {
                                    var inspectionInfo = new UntrackedInspectionInfo();
                                    inspectionInfo.FleetNewTireId = detail.FleetNewTireId;
                                    inspectionInfo.MountingPositionCode = detail.MountingPositionCode;
                                    inspectionInfo.FleetRetreadId = detail.FleetRetreadId;
                                    inspectionInfo.VehicleId = untrackedInspection.IndividualVehicleId;
                                    inspectionInfo.IsRetread = detail.IsRetread;
                                    inspectionInfo.Life = detail.Life;
                                    await database.InsertAsync(inspectionInfo);
                                }
                            }
                            else
                            {
                                // New detail on an existing inspection: it gets the next negative
                                // Id and a new SurrogateId, and because it was just inserted no
                                // photo entry can exist for it yet, so one is created directly
                                // when an image path is set.
                                detail.Id = await GetNextNewInspectionDetailIdAsync();
                                detail.SurrogateId = GenerateSurrogateId;
                                await database.InsertAsync(detail);

                                // Photo transactions
                                if (!string.IsNullOrEmpty(detail.ImagePath))
                                {
                                    var photoLogEntryForUpdate = new PhotoUploadLog
                                    {
                                        Id = GenerateNewGuid,
                                        FileName = detail.ImagePath,
                                        Module = Module.UntrackedInspections.ToString(),
                                        Status = PhotoUplodStatus.Initialize.ToString(),
                                        TransactionSurrogateId = detail.SurrogateId
                                    };
                                    await photoSyncSqlLiteRepository.SaveUnSyncPhoto(photoLogEntryForUpdate);
                                }

                                // Same vehicle and mounting position upsert as in the branch
                                // above.
                                var record = await database.Table<UntrackedInspectionInfo>().FirstOrDefaultAsync(a =>
                                    a.VehicleId == untrackedInspection.IndividualVehicleId &&
                                    a.MountingPositionCode == detail.MountingPositionCode);
                                if (record != null)
                                {
                                    record.FleetNewTireId = detail.FleetNewTireId;
                                    record.FleetRetreadId = detail.FleetRetreadId;
                                    record.IsRetread = detail.IsRetread;
                                    record.Life = detail.Life;
                                    await database.UpdateAsync(record);
                                }
                                else
                                {
                                    var inspectionInfo = new UntrackedInspectionInfo();
                                    inspectionInfo.FleetNewTireId = detail.FleetNewTireId;
                                    inspectionInfo.MountingPositionCode = detail.MountingPositionCode;
                                    inspectionInfo.FleetRetreadId = detail.FleetRetreadId;
                                    inspectionInfo.VehicleId = untrackedInspection.IndividualVehicleId;
                                    inspectionInfo.IsRetread = detail.IsRetread;
                                    inspectionInfo.Life = detail.Life;
                                    await database.InsertAsync(inspectionInfo);
                                }
                            }

                            // Suggested services are replaced, not merged: every stored service
                            // for this detail Id is deleted, then the incoming list is inserted
                            // with fresh negative Ids. A null or empty incoming list therefore
                            // leaves the detail with no services. This runs after both branches so
                            // it uses the detail's final Id.
                            var suggestedServices = await database.Table<UntrackedInspectionDetailSuggestedServices>().Where(x => x.UntrackedVehicleInspectionDetailId == detail.Id).ToListAsync();
                            if (suggestedServices != null)
                            {
                                foreach (var suggestedService in suggestedServices)
                                {
                                    await database.DeleteAsync(suggestedService);
                                }
                            }

                            if (detail.SuggestedServices != null && detail.SuggestedServices.Any())
                            {
                                foreach (var SuggestedService in detail.SuggestedServices)
                                {
                                    // The Id is fetched per service after the previous insert,
                                    // which keeps the countdown unique; the link uses detail.Id
                                    // because a new detail's Id was assigned above.
                                    SuggestedService.Id = await GetNextNewInspectionDetailSuggestedServiceIdAsync();
                                    SuggestedService.UntrackedVehicleInspectionDetailId = detail.Id;
                                    await database.InsertAsync(SuggestedService);
                                }
                            }
                        }
                    }

                    // Set once the inspection row updated, whatever the outcome of the detail,
                    // photo, info and service writes.
                    success = true;
                }
            }
            else
            {
                // Insert path: both timestamps come from the UTC clock and IsUpdated is set, so
                // the new row is also returned by GetUntrackedInspectionByIsUpdated; a SurrogateId
                // already on the object is kept.
                untrackedInspection.LastUpdatedDateTime = DateTime.UtcNow.AddMilliseconds(0);
                untrackedInspection.CreatedDateTime = DateTime.UtcNow;
                untrackedInspection.IsUpdated = true;
                untrackedInspection.SurrogateId = string.IsNullOrEmpty(untrackedInspection.SurrogateId) ? GenerateSurrogateId : untrackedInspection.SurrogateId;
                
                if (await database.InsertAsync(untrackedInspection) > 0)
                {
                    success = true;
                }
                
                // Details are inserted even when the inspection insert returned 0, in which case
                // success remains false.
                if (untrackedInspection.Details != null)
                {
                    foreach (var detail in untrackedInspection.Details)
                    {
                        // Every detail of a new inspection gets a fresh negative Id and
                        // SurrogateId, whatever Id it carried.
                        detail.Id = await GetNextNewInspectionDetailIdAsync();
                        detail.SurrogateId = GenerateSurrogateId;
                        // A failed detail insert clears success and stops the loop, so later
                        // details are not written; earlier details and their services stay in the
                        // table.
                        if (await database.InsertAsync(detail) > 0)
                        {
                            //Photo transactions
                            if (!string.IsNullOrEmpty(detail.ImagePath))
                            {
                                var photoLogEntryForUpdate = new PhotoUploadLog
                                {
                                    Id = GenerateNewGuid,
                                    FileName = detail.ImagePath,
                                    Module = Module.UntrackedInspections.ToString(),
                                    Status = PhotoUplodStatus.Initialize.ToString(),
                                    TransactionSurrogateId = detail.SurrogateId
                                };
                                await photoSyncSqlLiteRepository.SaveUnSyncPhoto(photoLogEntryForUpdate);
                            } 
                            
                            if (detail.SuggestedServices != null && detail.SuggestedServices.Any())
                            {
                                foreach (var SuggestedService in detail.SuggestedServices)
                                {
                                    SuggestedService.Id = await GetNextNewInspectionDetailSuggestedServiceIdAsync();
                                    SuggestedService.UntrackedVehicleInspectionDetailId = detail.Id;
                                    // A failed service insert clears success but leaves only the
                                    // service loop; the info upsert and the remaining details
                                    // still run, and nothing sets success back to true.
                                    if (await database.InsertAsync(SuggestedService) <= 0)
                                    {
                                        success = false;
                                        break;
                                    }
                                }
                            }

                            var record = await database.Table<UntrackedInspectionInfo>().FirstOrDefaultAsync(a =>
                                a.VehicleId == untrackedInspection.IndividualVehicleId &&
                                a.MountingPositionCode == detail.MountingPositionCode);
                            if (record != null)
                            {
                                record.FleetNewTireId = detail.FleetNewTireId;
                                record.FleetRetreadId = detail.FleetRetreadId;
                                record.IsRetread = detail.IsRetread;
                                record.Life = detail.Life;
                                await database.UpdateAsync(record);
                            }
                            else
                            {
                                var inspectionInfo = new UntrackedInspectionInfo();
                                inspectionInfo.FleetNewTireId = detail.FleetNewTireId;
                                inspectionInfo.MountingPositionCode = detail.MountingPositionCode;
                                inspectionInfo.FleetRetreadId = detail.FleetRetreadId;
                                inspectionInfo.VehicleId = untrackedInspection.IndividualVehicleId;
                                inspectionInfo.IsRetread = detail.IsRetread;
                                inspectionInfo.Life = detail.Life;
                                await database.InsertAsync(inspectionInfo);
                            }
                        }
                        else
                        {
                            success = false;
                            break;
                        }
                    }
                }
            }
            
            // Runs on either path only when success is true. The vehicle's newest inspection by
            // InspectionDateTime, not necessarily the one just saved, sets the date: a vehicle
            // dated day 10 with a newest inspection on day 12 moves to day 12, one dated day 15
            // keeps day 15, and a null date is filled. The vehicle row is written in every case,
            // and unlike UpdateVehiclelastInspectionDate its IsUpdated flag is left as it was.
            if (success)
            {
                var untrackedIns = await  database.Table<UntrackedInspection>().Where(x => x.IndividualVehicleId == untrackedInspection.IndividualVehicleId).OrderByDescending(o=>o.InspectionDateTime).FirstOrDefaultAsync();
                var vehicles = await database.Table<Vehicle>().FirstOrDefaultAsync(e => e.Id == untrackedInspection.IndividualVehicleId);
                if (untrackedIns != null && vehicles != null)
                {
                    if (vehicles.LastInspectionDateTime != null && vehicles.LastInspectionDateTime <= untrackedIns.InspectionDateTime) {
                        vehicles.LastInspectionDateTime = untrackedIns.InspectionDateTime;
                    }
                    else if (vehicles.LastInspectionDateTime == null)
                    {
                        vehicles.LastInspectionDateTime = untrackedIns.InspectionDateTime;
                    }
                    await database.UpdateAsync(vehicles);
                }
            }

            return success;
        }

        /// <summary>
        /// Same date rule as the end of SaveInspectionAsync, run on its own, and it also sets
        /// Vehicle.IsUpdated so the change is flagged. Only the argument's IndividualVehicleId is
        /// used; nothing happens when the vehicle or all of its inspections are missing.
        /// </summary>
        public async Task UpdateVehiclelastInspectionDate(UntrackedInspection untrackedInspection)
        {
            var database = await this.VerifyTablesAndGetConnection<UntrackedInspection, Vehicle>();
            
            var untrackedIns = await  database.Table<UntrackedInspection>().Where(x => x.IndividualVehicleId == untrackedInspection.IndividualVehicleId).OrderByDescending(o=>o.InspectionDateTime).FirstOrDefaultAsync();
            var vehicles = await database.Table<Vehicle>().FirstOrDefaultAsync(e => e.Id == untrackedInspection.IndividualVehicleId);
            if (untrackedIns != null && vehicles != null)
            {
                if (vehicles.LastInspectionDateTime != null && vehicles.LastInspectionDateTime <= untrackedIns.InspectionDateTime) {
                    vehicles.LastInspectionDateTime = untrackedIns.InspectionDateTime;
                }
                else if (vehicles.LastInspectionDateTime == null)
                {
                    vehicles.LastInspectionDateTime = untrackedIns.InspectionDateTime;
                }
                vehicles.IsUpdated = true;                
                await database.UpdateAsync(vehicles);
            }   
        }

        /// <summary>
        /// Loads the whole inspection table and filters in memory. InspectionDateTime is compared
        /// for exact equality, so against dates stored at midnight by SaveInspectionAsync the
        /// inspectionDate argument must be midnight too; an empty vehicleId list returns an empty
        /// list.
        /// </summary>
        public async Task<List<UntrackedInspection>> GetUntrackedInspectionByVehicleIdAndInspectionDate(List<int> vehicleId, DateTime inspectionDate)
        {
            var db = await VerifyTableAndGetConnection<UntrackedInspection>();
            var lists = await db.Table<UntrackedInspection>().ToListAsync();
            return lists.Where(list1 => vehicleId.Contains(list1.IndividualVehicleId) && list1.InspectionDateTime == inspectionDate).ToList();
        }

        public async Task<List<UntrackedInspectionDetail>> GetUntrackedInspectionDetails(int untrackedInspectionId)
        {
            var database = await this.VerifyTableAndGetConnection<UntrackedInspectionDetail>();
            return await database.Table<UntrackedInspectionDetail>().Where(x => x.UntrackedInspectionId == untrackedInspectionId).ToListAsync();
        }

        /// <summary>
        /// Resolves the vehicle's layout position with the given description, then reads the
        /// standard pressure for that position's axle. Returns null when the position or the
        /// VehicleStandard row is missing.
        /// </summary>
        public async Task<double?> GetPressureByIndividualVehcleIdAndMountinPositionAsync(int individualVehicleId, string mountingPositionDescription)
        {
            double? pressure = null;
            var database = await this.VerifyTableAndGetConnection<VehicleStandard>();
            var vehicleLayoutMountingPosition = await GetVehicleLayoutMountingPosition(individualVehicleId, mountingPositionDescription);
            if (vehicleLayoutMountingPosition != null)
            {
                // AxleNumber must have a value, since .Value throws InvalidOperationException on
                // null; the number is turned into text to match AxleCode, so axle 2 is matched
                // against the AxleCode text 2.
                var axleNumber = vehicleLayoutMountingPosition.AxleNumber.Value.ToString();

                var vehicleStandard = await database.Table<VehicleStandard>().FirstOrDefaultAsync(x => x.IndividualVehicleId == individualVehicleId && x.AxleCode == axleNumber);
                if (vehicleStandard != null)
                {
                    pressure = vehicleStandard.Pressure;
                }               
            }
            return pressure;
        }

        /// <summary>
        /// Negative Ids are the ones handed out by the GetNextNew* methods, so this returns the
        /// vehicle's locally created inspections that belong to no group; IsDeleted is not checked.
        /// </summary>
        public async Task<List<UntrackedInspection>> GetNewInspectionsByIndividualVehicleId(int individualVehicleId)
        {
            var database = await this.VerifyTableAndGetConnection<UntrackedInspection>();
            return await database.Table<UntrackedInspection>().Where(x => x.IndividualVehicleId == individualVehicleId && x.Id < 0 && x.UntrackedVehicleInspectionGroupId == null).ToListAsync();
        }
        
        /// <summary>
        /// Counterpart with positive Ids, skipping rows flagged IsDeleted and rows that belong to a
        /// group.
        /// </summary>
        public async Task<List<UntrackedInspection>> GetPreviousInspectionsByIndividualVehicleId(int individualVehicleId)
        {
            var database = await this.VerifyTableAndGetConnection<UntrackedInspection>();
            return await database.Table<UntrackedInspection>().Where(x => x.IndividualVehicleId == individualVehicleId && x.Id > 0 && x.IsDeleted == false && x.UntrackedVehicleInspectionGroupId == null).ToListAsync();
        }

        /// <summary>
        /// Returns the inspection with its non-deleted details and each detail's non-deleted
        /// suggested services, or null when the Id is unknown; one service query is issued per
        /// detail.
        /// </summary>
        public async Task<UntrackedInspection> GetInspectionAsync(int inspectionId)
        {
            var database = await this.VerifyTablesAndGetConnection<UntrackedInspection, UntrackedInspectionDetail, UntrackedInspectionDetailSuggestedServices>();

            var inspection = await database.Table<UntrackedInspection>().FirstOrDefaultAsync(x => x.Id == inspectionId);

            if (inspection != null)
            {
                inspection.Details = await database.Table<UntrackedInspectionDetail>().Where(x => x.UntrackedInspectionId == inspectionId && x.IsDeleted == false).ToListAsync();
                if (inspection.Details != null)
                {
                    foreach (var UntrackedInspectionDetail in inspection.Details)
                    {
                        UntrackedInspectionDetail.SuggestedServices =
                            await database
                                .Table<UntrackedInspectionDetailSuggestedServices>()
                                .Where(x => x.UntrackedVehicleInspectionDetailId == UntrackedInspectionDetail.Id && x.IsDeleted == false)
                                .ToListAsync();
                    }
                }
            }
            return inspection;
        }

        /// <summary>
        /// The key is the vehicle and mounting position pair that SaveInspectionAsync upserts on;
        /// returns null when no row exists.
        /// </summary>
        public async Task<UntrackedInspectionInfo> GetInspectionInfoByVehicleIdandMPAsync(int vehicleId, string mountingPosCode)
        {
            var database = await this.VerifyTableAndGetConnection<UntrackedInspectionInfo>();
            return await database.Table<UntrackedInspectionInfo>().FirstOrDefaultAsync(x  =>  x.VehicleId == vehicleId && x.MountingPositionCode == mountingPosCode);
        }

        /// <summary>
        /// Bulk insert through the base class helper with no existence check, so rows are added as
        /// given.
        /// </summary>
        public async Task InsertUntrackedInspectionInfos(List<UntrackedInspectionInfo> untrackedInspectionInfos)
        {
            await this.InsertAllAsync(untrackedInspectionInfos);
        }

        /// <summary>
        /// Replaces the stored set for a fleet: every row whose FleetId matches is deleted, then
        /// the list is inserted. The int FleetId is formatted into the statement as its decimal
        /// text, and rows in the list are inserted whatever FleetId they carry.
        /// </summary>
        public async Task InsertUntrackedInspectionInfosByFleetId(List<UntrackedInspectionInfo> untrackedInspectionInfos, int FleetId)
        {
            var database = await this.VerifyTableAndGetConnection<UntrackedInspectionInfo>();

            string query = string.Format("DELETE FROM UntrackedInspectionInfo WHERE FleetId = {0}", FleetId);
           await database.ExecuteAsync(query);
           await database.InsertAllAsync(untrackedInspectionInfos);
        }

        /// <summary>
        /// Ungrouped inspections of a vehicle, deleted or not; the next method returns the
        /// complementary grouped ones.
        /// </summary>
        public async Task<List<UntrackedInspection>> GetInstaUntrackedInspectionsByVehicleId(int vehicleId)
        {
            var database = await this.VerifyTableAndGetConnection<UntrackedInspection>();
            return await database.Table<UntrackedInspection>().Where(x => x.IndividualVehicleId == vehicleId && x.UntrackedVehicleInspectionGroupId == null).ToListAsync();
        }

        public async Task<List<UntrackedInspection>> GetYardCheckUntrackedInspectionsByVehicleId(int vehicleId)
        {
            var database = await this.VerifyTableAndGetConnection<UntrackedInspection>();
            return await database.Table<UntrackedInspection>().Where(x => x.IndividualVehicleId == vehicleId && x.UntrackedVehicleInspectionGroupId != null).ToListAsync();
        }

        /// <summary>
        /// SQL join limited to active, non-deleted vehicles of the depot and to inspections without
        /// a group, newest InspectionDateTime first. The int depotId is written into the SQL text.
        /// </summary>
        public async Task<List<UntrackedInspection>> GetDepotInspectionAsync(int depotId)
        {
            var database = await this.VerifyTablesAndGetConnection<UntrackedInspection, Vehicle>();
            var query = $@" SELECT u.* from UntrackedInspection u 
                            join Vehicle v on u.IndividualVehicleId = v.Id
                            WHERE v.DepotId={depotId} AND v.IsActive =1 AND  v.IsDeleted=0 AND u.UntrackedVehicleInspectionGroupId IS NULL ORDER BY u.InspectionDateTime DESC ";
            return await database.QueryAsync<UntrackedInspection>(query);
        }

        /// <summary>
        /// Loads the full inspection table and the depot's active, non-deleted vehicles, joins them
        /// in memory on vehicle Id and keeps ungrouped inspections, then those on selectedDate's
        /// calendar day, ignoring the time part of both values. Each kept inspection gets its
        /// details attached with one query per inspection.
        /// </summary>
        public async Task<List<UntrackedInspection>> GetDepotInspectionByDateAsync(int depotId, DateTime selectedDate)
        {
            var database = await this.VerifyTablesAndGetConnection<UntrackedInspection, Vehicle, UntrackedInspectionDetail>();

            var inspections = await database.Table<UntrackedInspection>().ToListAsync();
            var vehicle = await database.Table<Vehicle>().Where(x => x.DepotId == depotId && x.IsActive == true && x.IsDeleted == false).ToListAsync();

            var inspecionsByVehicle = from i in inspections
                                      join v in vehicle on i.IndividualVehicleId equals v.Id
                                      where v.DepotId == depotId && i.UntrackedVehicleInspectionGroupId == null
                                      select i;

            List<UntrackedInspection> listInspection = inspecionsByVehicle.ToList<UntrackedInspection>();

            // Convert.ToDateTime turns a null InspectionDateTime into DateTime.MinValue, so
            // inspections without a date only match when selectedDate falls on that minimum date.
            var untrackedInspectionByDate = listInspection?.Where(x => Convert.ToDateTime(x.InspectionDateTime).Date == selectedDate.Date).ToList();

            if (untrackedInspectionByDate != null)
            {
                foreach (var inspection in untrackedInspectionByDate)
                {
                    inspection.Details = await database.Table<UntrackedInspectionDetail>().Where(x => x.UntrackedInspectionId == inspection.Id).ToListAsync();
                }
            }

            return untrackedInspectionByDate;
        }

        public async Task<List<UntrackedInspectionDetail>> GetAllInspectionDetails()
        {
            var database = await this.VerifyTableAndGetConnection<UntrackedInspectionDetail>();
            return await database.Table<UntrackedInspectionDetail>().ToListAsync();
        }

        public async Task<List<UntrackedInspectionDetailSuggestedServices>> GetUntrackedInspectionSuggestionServiceByUntrackedInspectionDetailId(int untrackedInspectionDetailId)
        {
            var database = await this.VerifyTableAndGetConnection<UntrackedInspectionDetailSuggestedServices>();
            return await database.Table<UntrackedInspectionDetailSuggestedServices>().Where(x => x.UntrackedVehicleInspectionDetailId == untrackedInspectionDetailId && x.IsDeleted == false).ToListAsync();
        }

        /// <summary>
        /// The inspection must exist: its IndividualVehicleId is read while the vehicle query is
        /// built, so an unknown untrackedInspectionId ends in a NullReferenceException. An inactive
        /// or deleted vehicle yields null.
        /// </summary>
        public async Task<Vehicle> GetVehicle(int untrackedInspectionId)
        {
            var database = await this.VerifyTablesAndGetConnection<UntrackedInspection, Vehicle>();
            var inspection = await GetUntrackedInspectionById(untrackedInspectionId);
            return await database.Table<Vehicle>().FirstOrDefaultAsync(x => x.Id == inspection.IndividualVehicleId && x.IsActive == true && x.IsDeleted == false);
        }

        public async Task<UntrackedInspection> GetUntrackedInspectionById(int untrackedInspectionId)
        {
            var database = await this.VerifyTableAndGetConnection<UntrackedInspection>();
            return await database.Table<UntrackedInspection>().FirstOrDefaultAsync(x => x.Id == untrackedInspectionId);
        }

        /// <summary>
        /// The decision is left to the evaluator, which receives the connection obtained for the
        /// group, inspection, detail and tire types.
        /// </summary>
        public async Task<bool> IsSyncUpRequiredAsync()
        {
            var database = await this.VerifyTablesAndGetConnection<
                UntrackedVehicleInspectionGroup, UntrackedInspection, UntrackedInspectionDetail,
                PerformanceTrackingTire>();

            var evaluator = new UntrackedInspectionSqliteRepositorySyncRequiredEvaluator(database);
            return await evaluator.RequiresSync();
        }

        /// <summary>
        /// Pending tire rows: created locally with a negative Id, or flagged IsUpdated.
        /// </summary>
        public async Task<List<PerformanceTrackingTire>> GetPerformanceTrackingTiresByIsUpdated()
        {
            var database = await this.VerifyTableAndGetConnection<PerformanceTrackingTire>();
            return await database.Table<PerformanceTrackingTire>().Where(x => x.Id < 0 || x.IsUpdated == true).ToListAsync();
        }

        /// <summary>
        /// Pending inspections by the same two markers; SaveInspectionAsync sets IsUpdated on both
        /// of its paths, so each inspection row it writes qualifies at that point.
        /// </summary>
        public async Task<List<UntrackedInspection>> GetUntrackedInspectionByIsUpdated()
        {
            var database = await this.VerifyTableAndGetConnection<UntrackedInspection>();
            return await database.Table<UntrackedInspection>().Where(x => x.Id < 0 || x.IsUpdated == true).ToListAsync();
        }

        /// <summary>
        /// Upserts each incoming service by Id: a stored row is overwritten with the incoming
        /// values, and a missing one is inserted with the Id it carries.
        /// </summary>
        public async Task InsertOrUpdateUntrackedInspectionDetailSuggestionServices(List<UntrackedInspectionDetailSuggestedServices> suggestionServices, string lastDownload)
        {
            var database = await VerifyTableAndGetConnection<UntrackedInspectionDetailSuggestedServices>();

            if (!string.IsNullOrEmpty(lastDownload))
            {
                foreach (var _untrackedInspectionDetailSuggestedServices in suggestionServices)
                {
                    var _existingDetailsSuggestionServices = await database.Table<UntrackedInspectionDetailSuggestedServices>().FirstOrDefaultAsync(x => x.Id == _untrackedInspectionDetailSuggestedServices.Id);
                    if (_existingDetailsSuggestionServices != null)
                    {
                        await database.UpdateAsync(_untrackedInspectionDetailSuggestedServices);
                    }
                    else
                    {
                        await database.InsertAsync(_untrackedInspectionDetailSuggestedServices);
                    }
                }
            }
            else
            {
                foreach (var _untrackedInspectionDetailSuggestedServices in suggestionServices)
                {
                    var _existingDetailsSuggestionServices = await database.Table<UntrackedInspectionDetailSuggestedServices>().FirstOrDefaultAsync(x => x.Id == _untrackedInspectionDetailSuggestedServices.Id);
                    if (_existingDetailsSuggestionServices != null)
                    {
                        await database.UpdateAsync(_untrackedInspectionDetailSuggestedServices);
                    }
                    else
                    {
                        await database.InsertAsync(_untrackedInspectionDetailSuggestedServices);
                    }
                }
            }
        }

        /// <summary>
        /// Returns null when no detail has the Id; IsDeleted is not checked.
        /// </summary>
        public async Task<UntrackedInspectionDetail> GetUntrackedInspectionDetailById(int untrackedInspectionDetailId)
        {
            var database = await this.VerifyTableAndGetConnection<UntrackedInspectionDetail>();
            return await database.Table<UntrackedInspectionDetail>().FirstOrDefaultAsync(x => x.Id == untrackedInspectionDetailId);
        }

        /// <summary>
        /// Deletes only the detail row; its suggested services are left in the table, unlike
        /// DeleteUntrackedInspectionDetails, which removes them first.
        /// </summary>
        public async Task DeleteUntrackedInspectionDetail(UntrackedInspectionDetail untrackedInspectionDetail)
        {
            var database = await this.VerifyTableAndGetConnection<UntrackedInspectionDetail>();
            await database.DeleteAsync(untrackedInspectionDetail);
        }

        public async Task DeleteUntrackedInspectionDetailsSuggestionService(UntrackedInspectionDetailSuggestedServices untrackedInspectionDetailSuggestedServices)
        {
            var database = await this.VerifyTableAndGetConnection<UntrackedInspectionDetailSuggestedServices>();
            await database.DeleteAsync(untrackedInspectionDetailSuggestedServices);
        }

        /// <summary>
        /// Deletes only the inspection row; details and their services are removed through
        /// DeleteUntrackedInspectionDetails.
        /// </summary>
        public async Task DeleteUntrackedInspection(UntrackedInspection untrackedInspection)
        {
            var database = await this.VerifyTableAndGetConnection<UntrackedInspection>();
            await database.DeleteAsync(untrackedInspection);
        }

        /// <summary>
        /// Deletes only the group row; inspections that point to it keep their
        /// UntrackedVehicleInspectionGroupId.
        /// </summary>
        public async Task DeleteUntrackedVehicleInspectionGroup(UntrackedVehicleInspectionGroup inspectionGroup)
        {
            var database = await this.VerifyTableAndGetConnection<UntrackedVehicleInspectionGroup>();
            await database.DeleteAsync(inspectionGroup);
        }

        /// <summary>
        /// Upserts downloaded inspections by Id, then their details, suggested services and
        /// performance tracking rows. Unlike SaveInspectionAsync it keeps every Id as given,
        /// generates no detail SurrogateIds, creates no photo log entries and touches no info or
        /// vehicle rows. Every inspection in the list needs a non-null Details collection, since
        /// the second loop enumerates it directly.
        /// </summary>
        public async Task InsertUpdateInspectionAndDetails(List<UntrackedInspection> untrackedInspections)
        {
            var database = await VerifyTablesAndGetConnection<UntrackedInspection, UntrackedInspectionDetail, UntrackedInspectionDetailSuggestedServices>();

            // The returned connection is discarded; the call is made for the three performance
            // tracking types that the detail loop reads and writes through database.
            await this.VerifyTablesAndGetConnection<PerformanceTrackingInspection, PerformanceTrackingOdometerReading, PerformanceTrackingTire>();
            
            foreach (var _untrackedInspections in untrackedInspections)
            {
                // On update the stored SurrogateId overwrites the incoming one, so a local
                // surrogate id survives a download; on insert an empty one is replaced by a
                // generated value.
                var _existingUntrackedInspection = await database.Table<UntrackedInspection>().FirstOrDefaultAsync(x => x.Id == _untrackedInspections.Id);
                if (_existingUntrackedInspection != null)
                {
                    _untrackedInspections.SurrogateId = _existingUntrackedInspection.SurrogateId;
                    await database.UpdateAsync(_untrackedInspections);
                }
                else
                {
                    _untrackedInspections.SurrogateId = string.IsNullOrEmpty(_untrackedInspections.SurrogateId) ? GenerateSurrogateId : _untrackedInspections.SurrogateId;
                    await database.InsertAsync(_untrackedInspections);
                }
            }
            
            // All inspection rows are written before any detail, so every parent Id in the list is
            // present by the time its details go in.
            foreach (var untrackedInspection in untrackedInspections)
            {
                foreach (var _details in untrackedInspection.Details)
                {
                    var _existingDetails = await database.Table<UntrackedInspectionDetail>().FirstOrDefaultAsync(x => x.Id == _details.Id);
                    if (_existingDetails != null)
                    {
                        await database.UpdateAsync(_details);
                    }
                    else
                    {
                        await database.InsertAsync(_details);
                    }

                    if (_details.SuggestedServices != null && _details.SuggestedServices.Any())
                    {
                        foreach (var SuggestedService in _details.SuggestedServices)
                        {
                            var _existingSuggestedService = await database.Table<UntrackedInspectionDetailSuggestedServices>().FirstOrDefaultAsync(x => x.Id == SuggestedService.Id);
                            if (_existingSuggestedService != null)
                            {
                                await database.UpdateAsync(SuggestedService);
                            }
                            else
                            {
                                await database.InsertAsync(SuggestedService);
                            }
                        }
                    }

                    // Each performance tracking inspection is upserted along with the odometer
                    // reading and tire it references. Those two are looked up by the
                    // PerformanceTrackingOdometerReadingId and PerformanceTrackingTireId values,
                    // while the objects written are the PerformanceTrackingOdometerReading and
                    // PerformanceTrackingTire properties.
                    if (_details.PerformanceTrackingInspection != null) 
                    {
                        foreach (var performanceTrackingInspection in _details.PerformanceTrackingInspection)
                        {
                            var _existingPerformanceTrackingInspection = await database.Table<PerformanceTrackingInspection>().FirstOrDefaultAsync(
                                x => x.Id == performanceTrackingInspection.Id);

                            if (_existingPerformanceTrackingInspection != null)
                            {
                                await database.UpdateAsync(performanceTrackingInspection);
                            }
                            else
                            {
                                await database.InsertAsync(performanceTrackingInspection);
                            }

                            var _existingPerformanceTrackingOdometerReading = await database.Table<PerformanceTrackingOdometerReading>().FirstOrDefaultAsync(x => x.Id == performanceTrackingInspection.PerformanceTrackingOdometerReadingId);
                            if (_existingPerformanceTrackingOdometerReading != null)
                            {
                                await database.UpdateAsync(performanceTrackingInspection.PerformanceTrackingOdometerReading);
                            }
                            else
                            {
                                await database.InsertAsync(performanceTrackingInspection.PerformanceTrackingOdometerReading);
                            }

                            var _existingPerformanceTrackingTire = await database.Table<PerformanceTrackingTire>().FirstOrDefaultAsync(x => x.Id == performanceTrackingInspection.PerformanceTrackingTireId);
                            if (_existingPerformanceTrackingTire != null)
                            {
                                await database.UpdateAsync(performanceTrackingInspection.PerformanceTrackingTire);
                            }
                            else
                            {
                                await database.InsertAsync(performanceTrackingInspection.PerformanceTrackingTire);
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Upserts a group by Id, taking the Id as given, and returns the same object with its
        /// SurrogateId set: the stored one on update, otherwise the incoming one or, when that is
        /// empty, a newly generated one.
        /// </summary>
        public async Task<UntrackedVehicleInspectionGroup> SaveUntrackedVehicleInspectionGroupAsync(UntrackedVehicleInspectionGroup untrackedVehicleInspectionGroup)
        {
            var database = await VerifyTableAndGetConnection<UntrackedVehicleInspectionGroup>();
            var existinguntrackedVehicleInspectionGroup = await database.Table<UntrackedVehicleInspectionGroup>().FirstOrDefaultAsync(x => x.Id == untrackedVehicleInspectionGroup.Id);
            if (existinguntrackedVehicleInspectionGroup != null)
            {
                untrackedVehicleInspectionGroup.SurrogateId = existinguntrackedVehicleInspectionGroup.SurrogateId;
                await database.UpdateAsync(untrackedVehicleInspectionGroup);
            }
            else
            {
                untrackedVehicleInspectionGroup.SurrogateId = string.IsNullOrEmpty(untrackedVehicleInspectionGroup.SurrogateId) ? GenerateSurrogateId : untrackedVehicleInspectionGroup.SurrogateId;
                await database.InsertAsync(untrackedVehicleInspectionGroup);
            }
            return untrackedVehicleInspectionGroup;
        }

        /// <summary>
        /// Only inspectionGroup.Id is used for the match.
        /// </summary>
        public async Task<IReadOnlyCollection<UntrackedInspection>> GetInspectionsByGroup(
            UntrackedVehicleInspectionGroup inspectionGroup)
        {
            var database = await VerifyTableAndGetConnection<UntrackedInspection>();
            return await database.Table<UntrackedInspection>()
                .Where(inspection => inspection.UntrackedVehicleInspectionGroupId == inspectionGroup.Id)
                .ToListAsync();
        }

        /// <summary>
        /// Groups are matched on FleetDepotId.
        /// </summary>
        public async Task<IReadOnlyCollection<UntrackedVehicleInspectionGroup>> GetInspectionGroups(int depotId)
        {
            var database = await VerifyTableAndGetConnection<UntrackedVehicleInspectionGroup>();
            return await database.Table<UntrackedVehicleInspectionGroup>()
                .Where(group => group.FleetDepotId == depotId)
                .ToListAsync();
        }

        /// <summary>
        /// Pending groups: negative local Ids or IsUpdated set.
        /// </summary>
        public async Task<IReadOnlyCollection<UntrackedVehicleInspectionGroup>> GetNewOrUpdatedInspectionGroups()
        {
            var database = await VerifyTableAndGetConnection<UntrackedVehicleInspectionGroup>();
            return await database.Table<UntrackedVehicleInspectionGroup>()
                .Where(group => group.Id < 0 || group.IsUpdated == true)
                .ToListAsync();
        }

        /// <summary>
        /// Returns the first inspection of the vehicle within the group, or null when there is
        /// none.
        /// </summary>
        public async Task<UntrackedInspection> GetVehicleInspectionByGroup(int vehicleId, int inspectionGroupId)
        {
            var database = await VerifyTableAndGetConnection<UntrackedInspection>();
            return await database.FindAsync<UntrackedInspection>(
                inspection =>
                    inspection.IndividualVehicleId == vehicleId && inspection.UntrackedVehicleInspectionGroupId == inspectionGroupId
            );
        }

        /// <summary>
        /// Newest inspection of the group by InspectionDateTime; null for a group with no
        /// inspections.
        /// </summary>
        public async Task<UntrackedInspection> GetLastInspectionForInspectionGroup(int inspectionGroupId)
        {
            var database = await VerifyTableAndGetConnection<UntrackedInspection>();
            return await database.Table<UntrackedInspection>()
                .Where(inspection => inspection.UntrackedVehicleInspectionGroupId == inspectionGroupId)
                .OrderByDescending(inspection => inspection.InspectionDateTime)
                .FirstOrDefaultAsync();
        }

        /// <summary>
        /// Walks vehicle to fleet vehicle type to layout and returns the first layout position
        /// whose Description equals the argument, or null. The description is bound as a ?
        /// parameter while the int vehicle Id is written into the SQL text; == is SQLite's equality
        /// operator.
        /// </summary>
        public async Task<VehicleLayoutMountingPosition> GetVehicleLayoutMountingPosition(int individualVehicleId, string mountingPositionDescription)
        {
            var database = await this.VerifyTablesAndGetConnection<VehicleLayoutMountingPosition, FleetVehicleType, Vehicle>();
            var query = $@"SELECT VLMP.*
                            FROM Vehicle V
                            INNER JOIN FleetVehicleType FVT ON V.FleetVehicleTypeId = FVT.Id
                            INNER JOIN VehicleLayoutMountingPosition VLMP ON FVT.VehicleLayoutId = VLMP.VehicleLayoutId
                            WHERE V.id = {individualVehicleId} AND VLMP.Description == ?";
            return (await database.QueryAsync<VehicleLayoutMountingPosition>(query, mountingPositionDescription)).FirstOrDefault();
        }

        /// <summary>
        /// Looks up by primary key; null when absent.
        /// </summary>
        public async Task<UntrackedVehicleInspectionGroup> GetInspectionGroupById(int untrackedInspectionGroupId)
        {
            var database = await VerifyTableAndGetConnection<UntrackedVehicleInspectionGroup>();
            return await database.FindAsync<UntrackedVehicleInspectionGroup>(untrackedInspectionGroupId);
        }
        /// <summary>
        /// Removes every detail of the inspection together with its suggested services, deleting
        /// each detail's services before the detail itself so no service is left pointing at a
        /// removed detail Id. The inspection row stays.
        /// </summary>
        public async Task DeleteUntrackedInspectionDetails(int inspectionId)
        {
            var database = await VerifyTablesAndGetConnection<UntrackedInspectionDetail, UntrackedInspectionDetailSuggestedServices>();

            var inspectionDetails = await database.Table<UntrackedInspectionDetail>().Where(u => u.UntrackedInspectionId == inspectionId).ToListAsync();
            foreach (var detail in inspectionDetails)
            {
                var suggestedServices = await database.Table<UntrackedInspectionDetailSuggestedServices>().Where(x => x.UntrackedVehicleInspectionDetailId == detail.Id).ToListAsync();
                foreach (var suggestedService in suggestedServices)
                {
                    await database.DeleteAsync(suggestedService);
                }

                await database.DeleteAsync(detail);
            }
        }

        /// <summary>
        /// Clears every position info row for the vehicle, so the next SaveInspectionAsync finds
        /// nothing to update and inserts fresh rows.
        /// </summary>
        public async Task DeleteUntrackedInspectionInfo(int vehicleId)
        {
            var database = await VerifyTableAndGetConnection<UntrackedInspectionInfo>();

            var inspectionInfo = await database.Table<UntrackedInspectionInfo>().Where(u => u.VehicleId == vehicleId).ToListAsync();
            foreach (var info in inspectionInfo)
            {
                await database.DeleteAsync(info);
            }
        }

        /// <summary>
        /// Finds each depot vehicle's newest ungrouped, non-deleted inspection and returns it with
        /// details but without suggested services, paired with the vehicle Id. Because of the inner
        /// joins, only active, non-deleted vehicles with at least one such inspection appear.
        /// </summary>
        public async Task<IEnumerable<(UntrackedInspection, int)>> GetDepotVehiclesLatestInspection(int depotId)
        {
            var database = await VerifyTablesAndGetConnection<Depot, Vehicle, UntrackedInspection>();

            // FIRST_VALUE over each vehicle's partition, ordered by InspectionDateTime descending,
            // puts the newest inspection Id on every row of that vehicle, and DISTINCT folds them
            // into one row per vehicle. Example: vehicle 7 with inspection 3 on day 1 and
            // inspection -2 on day 4 yields the single row (-2, 7).
            var query = $@"SELECT DISTINCT FIRST_VALUE(UntrackedInspection.id) OVER (
                            PARTITION BY IndividualVehicleId ORDER BY InspectionDateTime DESC) AS InspectionId,
                        IndividualVehicleId
                        FROM Vehicle
                        INNER JOIN Depot ON Vehicle.DepotId = Depot.Id
                        INNER JOIN UntrackedInspection ON UntrackedInspection.IndividualVehicleId = Vehicle.Id
                        WHERE DepotId = {depotId}
                            AND UntrackedInspection.UntrackedVehicleInspectionGroupId IS NULL
                            AND Vehicle.IsActive = 1
                            AND Vehicle.IsDeleted = 0
                            AND UntrackedInspection.IsDeleted = 0";

            var depotVehicleLatestInspections = await database.QueryAsync<DepotVehicleLatestInspectionModel>(query);

            // The per-vehicle loads start together, and Task.WhenAll returns the results in the
            // order of the query rows, not in completion order.
            return await Task.WhenAll(depotVehicleLatestInspections.Select(async (inspection) =>
            {
                var fullInspection = await GetInspectionWithoutSuggestedServicesAsync(inspection.InspectionId);
                return (fullInspection, inspection.IndividualVehicleId);
            }));
        }

    /// <summary>
    /// Newest ungrouped, non-deleted inspection of the vehicle, or null; details are not loaded.
    /// </summary>
    public async Task<UntrackedInspection> GetLastUntrackedInspectionForInService(int vehicleId)
    {
        var database = await this.VerifyTableAndGetConnection<UntrackedInspection>();
        return await database
            .Table<UntrackedInspection>()
            .Where(i => i.IndividualVehicleId == vehicleId 
                        && i.UntrackedVehicleInspectionGroupId == null 
                        && i.IsDeleted == false)
            .OrderByDescending(i => i.InspectionDateTime)
            .FirstOrDefaultAsync();
    }


        /// <summary>
        /// Same as GetInspectionAsync without the per-detail suggested service queries, which keeps
        /// each per-vehicle load in GetDepotVehiclesLatestInspection to two queries.
        /// </summary>
        private async Task<UntrackedInspection> GetInspectionWithoutSuggestedServicesAsync(int inspectionId)
        {
            var database = await this.VerifyTablesAndGetConnection<UntrackedInspection, UntrackedInspectionDetail>();

            var inspection = await database.Table<UntrackedInspection>().FirstOrDefaultAsync(x => x.Id == inspectionId);

            if (inspection != null)
            {
                inspection.Details = await database.Table<UntrackedInspectionDetail>().Where(x => x.UntrackedInspectionId == inspectionId && x.IsDeleted == false).ToListAsync();
            }
            return inspection;
        }

        /// <summary>
        /// Plain upsert by Id: unlike SaveInspectionAsync it changes no dates, flags or SurrogateId
        /// and writes no details.
        /// </summary>
        public async Task UpdateUntrackedInspection(UntrackedInspection untrackedInspection)
        {
            var database = await VerifyTableAndGetConnection<UntrackedInspection>();
            
            var existInspection = await database.Table<UntrackedInspection>().FirstOrDefaultAsync(x => x.Id == untrackedInspection.Id);
            if (existInspection != null)
            {
                await database.UpdateAsync(untrackedInspection);
            }
            else
            {
                await database.InsertAsync(untrackedInspection);
            }
        }


        /// <summary>
        /// Updates only a stored detail; a detail whose Id is not in the table is ignored without
        /// an error.
        /// </summary>
        public async Task UpdateUntrackedInspectionDetail(UntrackedInspectionDetail detail)
        {
            var database = await VerifyTableAndGetConnection<UntrackedInspectionDetail>();
            var existDetail = await database.Table<UntrackedInspectionDetail>().FirstOrDefaultAsync(x => x.Id == detail.Id);
            if (existDetail != null)
            {
                await database.UpdateAsync(detail);
            }
        }
    }
}
