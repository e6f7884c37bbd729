/*
 * Keeps the device's SQLite copy of vehicles and the rows that hang off them in step with server
 * downloads and with edits made on the device. These rows include tire standards, axle details,
 * inspections, odometer readings, sensor position mappings, fleet defaults and size groups. Two
 * markers carry the sync state that the save, sync-up and lookup methods share: rows created on
 * the device get negative Ids from the GetNextNew methods, and locally edited rows carry
 * IsUpdated. The bulk save methods drop incoming records for locally edited vehicles and then
 * match each negative-Id vehicle to a server vehicle by Number. ReplaceNewWithActualVehicleAsync
 * then moves that vehicle's child rows onto the server Id before the temporary row is deleted.
 * Each method first gets its connection from the base class helper, naming the table types it
 * touches, then works through SQLite-net's LINQ tables or raw SQL text.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;

using VehicleLayoutType = Belvabex.ToolboxTouch.Domain.Data.Constants.VehicleLayoutType;
using Belvabex.ToolboxTouch.Domain.Helpers;

using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Interfaces.SqlLite;
using Belvabex.ToolboxTouch.Domain.Model;

namespace Belvabex.ToolboxTouch.Infrastructure.SqlLite
{
	/// <summary>
	/// Repository over the local SQLite store for vehicles and their related data. Connection
	/// handling and the bulk helpers (VerifyTableAndGetConnection, VerifyTablesAndGetConnection,
	/// InsertAllAsync, DeleteEntitiesMatchingQuery) come from BaseSqlLiteRepository; this class
	/// adds no connection state of its own.
	/// </summary>
	public class VehicleSqlLiteRepository : BaseSqlLiteRepository, IVehicleSqlLiteRepository
	{
		/// <summary>
		/// Used only to report an exception from the stale-row cleanup in
		/// SaveAllFleetVehicleDefaultStandardsAsync; that failure is logged and the save carries
		/// on.
		/// </summary>
		private readonly IAnalyticsService analyticsService;
		
		public VehicleSqlLiteRepository(IAnalyticsService analyticsService)
		{
			this.analyticsService = analyticsService;
		}

		/// <summary>
		/// Hard-deletes one vehicle row and, only when that row existed, its tire standards and
		/// axle details; returns whether the vehicle row was removed. Inspections, odometer
		/// readings and the other child rows are left alone, unlike DeleteVehicleLocalAsync.
		/// </summary>
		public async Task<bool> DeleteVehicleAsync(int vehicleId)
		{
			var connection = await VerifyTablesAndGetConnection<Vehicle, VehicleStandard, VehicleAxleDetail>();
			var deletedItemCount = await connection
				.Table<Vehicle>()
				.DeleteAsync(v => v.Id == vehicleId);

			// An unknown id deletes nothing, returns false and leaves any standards or axle
			// details stored under that id untouched.
			var success = deletedItemCount > 0;
			if(success)
			{
				await connection.Table<VehicleStandard>()
					.DeleteAsync(vs => vs.IndividualVehicleId == vehicleId);
				await connection.Table<VehicleAxleDetail>()
					.DeleteAsync(vad => vad.IndividualVehicleId == vehicleId);
			}

            return success;
        }

        /// <summary>
        /// Removes a sensor position mapping by Id with raw SQL, whatever its IsDeleted flag, and
        /// returns true when at least one row was affected; an unknown Id gives false.
        /// </summary>
        public async Task<bool> DeleteTirematicsSensorPositionMappingAsync(int id)
        {
            var existingTirematicsSensorMapping = await VerifyTableAndGetConnection<TirematicsSensorPositionMapping>();
            var noOfItemsUpdated = await existingTirematicsSensorMapping
                .ExecuteAsync(string.Format($"DELETE FROM TirematicsSensorPositionMapping WHERE Id = {id.ToString()}"));
            return noOfItemsUpdated > 0;
        }

		/// <summary>
		/// Clears everything stored under one vehicle id except the Vehicle row itself: untracked
		/// inspections with their details and suggested services, tire standards, axle details,
		/// odometer readings, tracked tire fitment history, tracked tire inspections and untracked
		/// inspection infos. DeleteVehicleLocalAsync calls it before deleting the vehicle, and both
		/// sync merge paths call it to discard a temporary vehicle whose type differs from the
		/// server's.
		/// </summary>
		public async Task<int> DeleteVehicleInspectionLocalAsync(int IndividualVehicleId)
		{
            // The result is whatever was assigned last: the count from the latest single-row
            // delete, or 0 when a later set was empty. Counts from ExecuteAsync and from the
            // untracked inspection info deletes are never stored, so a vehicle whose only data are
            // standards returns 0.
            int intStatus = 0;
            var connection = await VerifyTablesAndGetConnection<UntrackedInspection, UntrackedInspectionDetail, UntrackedInspectionDetailSuggestedServices>();

            var untrackedInspections = await connection.Table<UntrackedInspection>()
                      .Where(x => x.IndividualVehicleId == IndividualVehicleId).ToListAsync(); 
            foreach (var existingUntrackedInspection in untrackedInspections)
            {
                if (existingUntrackedInspection != null)
                {
                    // Details are loaded per inspection so that their suggested services can be
                    // found by detail Id before the parent rows go.
                    var untrackedInspectionDetails = await connection.Table<UntrackedInspectionDetail>()
                        .Where(x => x.UntrackedInspectionId == existingUntrackedInspection.Id).ToListAsync();

                    foreach (var existingUntrackedInspectionDetail in untrackedInspectionDetails)
                    {
						intStatus = await connection.DeleteAsync(existingUntrackedInspectionDetail);

						// The services are looked up after their detail is deleted; this still
						// works because the query uses the Id held by the in-memory detail object.
						var suggestedServices = await connection.Table<UntrackedInspectionDetailSuggestedServices>()
                                .Where(x => x.UntrackedVehicleInspectionDetailId == existingUntrackedInspectionDetail.Id).ToListAsync();

                        foreach (var suggestedService in suggestedServices)
                        {
                            await connection.DeleteAsync(suggestedService);
                        }

                    }

					// The inspection row goes last, after all its details and their services are
					// gone.
					intStatus = await connection.DeleteAsync(existingUntrackedInspection);
					
				}   
                else
                {
                    intStatus = 0;
                }
                 
            }

            // Only the table check matters here; the returned connection is not kept, and the
            // queries below reuse the one from the start of the method.
            await VerifyTablesAndGetConnection<VehicleStandard, VehicleAxleDetail>();
            var vehicleStandards = await connection.Table<VehicleStandard>()
                    .Where(x => x.IndividualVehicleId == IndividualVehicleId).ToListAsync();

            // The list is read only to decide whether to run the DELETE; an empty set sets the
            // result to 0.
            if (vehicleStandards != null && vehicleStandards.Any())
            {
                await connection.ExecuteAsync($"DELETE FROM VehicleStandard WHERE IndividualVehicleId = {IndividualVehicleId}");
            }
			else
			{
				intStatus = 0;
			}

			var vehicleAxleDetails = await connection.Table<VehicleAxleDetail>()
					.Where(x => x.IndividualVehicleId == IndividualVehicleId).ToListAsync();

			if (vehicleAxleDetails != null && vehicleAxleDetails.Any())
			{
                await connection.ExecuteAsync($"DELETE FROM VehicleAxleDetail WHERE IndividualVehicleId = {IndividualVehicleId}");
			}
			else
			{
				intStatus = 0;
			}

			//Delete Odometer Reading
			await VerifyTableAndGetConnection<OdometerReading>();
			// The readings, fitment history and tracked inspections are deleted one row at a time,
			// so the result ends up as the count of the last of these deletes.
			var odometerReadings = await connection.Table<OdometerReading>()
					.Where(x => x.IndividualVehicleId == IndividualVehicleId).ToListAsync();
			foreach (var odometerReading in odometerReadings)
			{
				if (odometerReading != null)
				{
					intStatus = await connection.DeleteAsync(odometerReading);
				}
				else
				{
					intStatus = 0;
				}
			}

			//Delete Tracked Tire Fitment History
			await VerifyTableAndGetConnection<TrackedTireFitmentHistory>();
			var trackedTireFitmentHistories = await connection.Table<TrackedTireFitmentHistory>()
					.Where(x => x.IndividualVehicleId == IndividualVehicleId).ToListAsync();
			foreach (var trackedTireFitmentHistory in trackedTireFitmentHistories)
			{
				if (trackedTireFitmentHistory != null)
				{
					intStatus = await connection.DeleteAsync(trackedTireFitmentHistory);
				}
				else
				{
					intStatus = 0;
				}
			}

			//Delete Tracked Tire Inspection
			await VerifyTableAndGetConnection<TrackedTireInspection>();
			var trackedTireInspections = await connection.Table<TrackedTireInspection>()
					.Where(x => x.IndividualVehicleId == IndividualVehicleId).ToListAsync();
			foreach (var trackedTireInspection in trackedTireInspections)
			{
				if (trackedTireInspection != null)
				{
					intStatus = await connection.DeleteAsync(trackedTireInspection);
				}
				else
				{
					intStatus = 0;
				}
			}

			//Delete Untracked Inpsection info
			await VerifyTableAndGetConnection<UntrackedInspectionInfo>();
			// Untracked inspection infos are matched on VehicleId rather than IndividualVehicleId,
			// and their delete counts never reach the result.
			var untrackedInspectionInfos = await connection.Table<UntrackedInspectionInfo>()
					.Where(x => x.VehicleId == IndividualVehicleId).ToListAsync();
			foreach (var untrackedInspectionInfo in untrackedInspectionInfos)
			{
				await connection.DeleteAsync(untrackedInspectionInfo);              
			}

			return intStatus;
		}

		/// <summary>
		/// Deletes a vehicle and all of its local data. It returns the count from deleting the
		/// Vehicle row, which replaces the value from the child cleanup, or 0 when no vehicle has
		/// that Id.
		/// </summary>
		public async Task<int> DeleteVehicleLocalAsync(int VehicleId)
		{
			int intStatus = 0;
			var connection = await VerifyTableAndGetConnection<Vehicle>();
			var existingVehicle = await connection.Table<Vehicle>()
				.FirstOrDefaultAsync(x => x.Id == VehicleId);
			if (existingVehicle != null)
			{				
				// Children go first, keyed by the same Id, so no stored row is left pointing at a
				// vehicle that is gone.
				intStatus = await DeleteVehicleInspectionLocalAsync(VehicleId);
				intStatus = await connection.DeleteAsync(existingVehicle);

			}

			return intStatus;
		}

		/// <summary>
		/// Upserts fleet vehicle defaults row by row, updating when a row with the same Id is
		/// stored and inserting otherwise. Both branches of the lastDate test run the same loop, so
		/// an empty and a non-empty lastDate give the same result.
		/// </summary>
		public async Task SaveAllFleetVehicleDefaultsAsync(List<FleetVehicleDefault> fleetVehicleDefaults, string lastDate)
		{
			var connection = await VerifyTableAndGetConnection<FleetVehicleDefault>();
			if (!string.IsNullOrEmpty(lastDate))
			{
				foreach (var fleetVehicleDefault in fleetVehicleDefaults)
				{
					// Each row costs one lookup and one write. An update sends every column of the
					// incoming object, so stored values are replaced, not merged.
					var local =
						await connection.Table<FleetVehicleDefault>().FirstOrDefaultAsync(x =>
							x.Id ==
							fleetVehicleDefault
								.Id);
					if (local != null)
					{
						await connection.UpdateAsync(fleetVehicleDefault);
					}
					else
					{
						await connection.InsertAsync(fleetVehicleDefault);
					}
				}
			}
			else
			{
				foreach (var fleetVehicleDefault in fleetVehicleDefaults)
				{
					var local =
						await connection.Table<FleetVehicleDefault>().FirstOrDefaultAsync(x =>
							x.Id ==
							fleetVehicleDefault
								.Id);
					if (local != null)
					{
						await connection.UpdateAsync(fleetVehicleDefault);
					}
					else
					{
						await connection.InsertAsync(fleetVehicleDefault);
					}
				}
			}
		}

		/// <summary>
		/// Bulk insert through the base class helper, with no lookup of existing Ids.
		/// </summary>
		public async Task SaveAllFleetVehicleDefaultsAsync(List<FleetVehicleDefault> fleetVehicleDefaults)
		{
			await InsertAllAsync(fleetVehicleDefaults);
		}

		/// <summary>
		/// Bulk insert through the base class helper, with no lookup of existing Ids.
		/// </summary>
		public async Task SaveAllFleetVehicleDefaultStandardsAsync(List<FleetVehicleDefaultStandard> fleetVehicleDefaultStandards)
		{
			await InsertAllAsync(fleetVehicleDefaultStandards);
		}

		/// <summary>
		/// Upserts fleet vehicle default standards; lastDate is not read. A standard whose Id is
		/// already stored is updated. For a standard with a new Id, the base helper
		/// DeleteEntitiesMatchingQuery first runs over stored rows with the same
		/// FleetVehicleDefaultId and AxleCode, and then the standard is inserted.
		/// </summary>
		public async Task SaveAllFleetVehicleDefaultStandardsAsync(List<FleetVehicleDefaultStandard> fleetVehicleDefaultStandards, string lastDate)
		{
			var connection = await VerifyTableAndGetConnection<FleetVehicleDefaultStandard>();
				foreach (var fleetVehicleDefaultStandard in fleetVehicleDefaultStandards)
				{
					var local =
						await connection.Table<FleetVehicleDefaultStandard>().FirstOrDefaultAsync(x =>
							x.Id == fleetVehicleDefaultStandard.Id);
					if (local != null)
					{
						await connection.UpdateAsync(fleetVehicleDefaultStandard);
					}
					else
					{
						// Single quotes in AxleCode are doubled so the value stays one SQL
						// literal; for example, 2' becomes '2'''. A null AxleCode becomes the
						// empty literal, and FleetVehicleDefaultId is written in as a number.
						var query =
							"SELECT * FROM FleetVehicleDefaultStandard WHERE " +
							$"{nameof(FleetVehicleDefaultStandard.FleetVehicleDefaultId)} = {fleetVehicleDefaultStandard.FleetVehicleDefaultId} " +
	                        $"AND " +
							$"{nameof(FleetVehicleDefaultStandard.AxleCode)} = '{fleetVehicleDefaultStandard.AxleCode?.Replace("'", "''")}'";
						// A failure in the cleanup is sent to analyticsService and swallowed, so
						// the insert below still runs even if an older row with the same default
						// and axle code was not removed.
						try
						{
							await DeleteEntitiesMatchingQuery<FleetVehicleDefaultStandard>(query);
						}
						catch (Exception exception)
						{
							analyticsService.TrackError(exception);
						}

						await connection.InsertAsync(fleetVehicleDefaultStandard);
					}
				}
					
		}

		#region Vehicles

		/// <summary>
		/// Replaces the stored server vehicles with the incoming list while keeping local work.
		/// Server rows (Id &gt; 0) not flagged IsUpdated are deleted. Incoming vehicles whose Id
		/// matches a locally edited row are dropped from the list, which the caller also sees, and
		/// the rest are inserted. Finally, each temporary vehicle (Id &lt; 0) whose Number matches
		/// a server vehicle hands its child rows over and is deleted.
		/// </summary>
		public async Task SaveAllVehiclesAsync(List<Vehicle> vehicles)
		{
			var connection = await VerifyTableAndGetConnection<Vehicle>();
			// The count only decides whether the DELETE runs; with no positive-Id rows there is
			// nothing to remove.
			var vehicleCount = await connection.Table<Vehicle>().Where(x => x.Id > 0).CountAsync();
			if (vehicleCount > 0)
			{
				// Locally edited server vehicles survive this delete, and the loop below keeps
				// their incoming copies out of the insert.
				await connection.ExecuteAsync("DELETE FROM Vehicle WHERE Id > 0 AND IsUpdated != 1");
			}

			var locallyModifiedNotSyncedRecords = await connection.Table<Vehicle>().Where(x => x.IsUpdated).ToListAsync();
			if (locallyModifiedNotSyncedRecords != null && locallyModifiedNotSyncedRecords.Any())
			{
				foreach (var locallyModifiedRecord in locallyModifiedNotSyncedRecords)
				{
					// List.Remove with null returns false, so a locally edited vehicle that is
					// missing from the incoming list is simply skipped.
					var existingRecord = vehicles.Where(x => x.Id == locallyModifiedRecord.Id).FirstOrDefault();
					vehicles.Remove(existingRecord);
				}
			}

			await connection.InsertAllAsync(vehicles);

			// The match is by Number alone, across every depot and type. Example: a device-created
			// vehicle -2 with Number AB12 and an incoming server vehicle 812 with Number AB12. The
			// child rows of -2 move to 812 and row -2 is deleted; a temporary vehicle with no
			// match stays.
			var newlyInsertedVehicles = await connection.Table<Vehicle>().Where(x => x.Id < 0).ToListAsync();
			if (newlyInsertedVehicles != null && newlyInsertedVehicles.Any())
			{
				foreach (var newlyInsertedRecord in newlyInsertedVehicles)
				{
					var vehicle = await connection.Table<Vehicle>().Where(x => x.Id > 0 && x.Number == newlyInsertedRecord.Number).FirstOrDefaultAsync();

					if (vehicle != null)
					{
						await ReplaceNewWithActualVehicleAsync(newlyInsertedRecord.Id, vehicle.Id);
						await connection.DeleteAsync(newlyInsertedRecord);
					}
				}
			}
		}

		/// <summary>
		/// Inserts the incoming mappings, replacing stored ones of the same Id, after dropping any
		/// whose Id matches a locally edited mapping, so local edits stay in place until synced up.
		/// </summary>
		public async Task SaveAllTirematicsSensorPositionMappingAsync(List<TirematicsSensorPositionMapping> TirematicsSensorPositionMappings)
		{
			var connection = await VerifyTableAndGetConnection<TirematicsSensorPositionMapping>();

			var locallyModifiedNotSyncedRecords = await connection.Table<TirematicsSensorPositionMapping>().Where(x => x.IsUpdated).ToListAsync();
			if (locallyModifiedNotSyncedRecords != null && locallyModifiedNotSyncedRecords.Any())
			{
				foreach (var locallyModifiedRecord in locallyModifiedNotSyncedRecords)
				{
					var existingRecord = TirematicsSensorPositionMappings.Where(x => x.Id == locallyModifiedRecord.Id).FirstOrDefault();
					// A locally edited mapping that the server did not send yields null, which
					// Remove ignores; the caller's list is changed in place.
					TirematicsSensorPositionMappings.Remove(existingRecord);
				}
			}

			await connection.InsertOrReplaceAllAsync(TirematicsSensorPositionMappings);
		}

		/// <summary>
		/// Moves every child row of a vehicle from a temporary Id to its server Id: untracked
		/// inspections, tire standards, axle details, odometer readings, tracked tire fitment
		/// history, tracked tire inspections, sensor position mappings and untracked inspection
		/// infos. It does not delete or change any Vehicle row; callers delete the temporary
		/// vehicle afterwards. Example: (-3, 812) leaves no row with vehicle id -3 in those eight
		/// tables.
		/// </summary>
		public async Task ReplaceNewWithActualVehicleAsync(int newlyInsertedVehicleId, int actualVehicleId)
		{
			var connection = await VerifyTablesAndGetConnection<UntrackedInspection, VehicleStandard, VehicleAxleDetail, OdometerReading, TrackedTireFitmentHistory>();
			// This second call only checks the remaining tables; its connection is not kept.
			await VerifyTablesAndGetConnection<TirematicsSensorPositionMapping, UntrackedInspectionInfo, TrackedTireInspection>();

			var untrackedInspections = await connection.Table<UntrackedInspection>().Where(x => x.IndividualVehicleId == newlyInsertedVehicleId).ToListAsync();
			if (untrackedInspections != null)
			{
				foreach (var untrackedInspection in untrackedInspections)
				{
					untrackedInspection.IndividualVehicleId = actualVehicleId;
					await connection.UpdateAsync(untrackedInspection);
				}
			}

			// Standards are rewritten rather than updated: the Ids are changed in memory, the old
			// rows are deleted by SQL, and the changed objects are inserted. The list is read
			// before the delete, so the objects still hold every other column.
			var vehicleStandardsUsingNewlyInsertedVehicle = await connection.Table<VehicleStandard>().Where(x => x.IndividualVehicleId == newlyInsertedVehicleId).ToListAsync();
			if (vehicleStandardsUsingNewlyInsertedVehicle != null)
			{
				foreach (var vehicleStandard in vehicleStandardsUsingNewlyInsertedVehicle)
				{
					vehicleStandard.IndividualVehicleId = actualVehicleId;
				}
				await connection.ExecuteAsync($"DELETE FROM VehicleStandard WHERE IndividualVehicleId = {newlyInsertedVehicleId.ToString()}");
				await connection.InsertAllAsync(vehicleStandardsUsingNewlyInsertedVehicle);
			}

			// Axle details use the same delete-and-insert scheme as the standards above.
			var vehicleAxleDetailsUsingNewlyInsertedVehicles = await connection
				.Table<VehicleAxleDetail>().Where(x => x.IndividualVehicleId == newlyInsertedVehicleId).ToListAsync();

			if (vehicleAxleDetailsUsingNewlyInsertedVehicles != null)
			{
				foreach (var vehicleAxleDetails in vehicleAxleDetailsUsingNewlyInsertedVehicles)
				{
					vehicleAxleDetails.IndividualVehicleId = actualVehicleId;
				}
				await connection.ExecuteAsync($"DELETE FROM VehicleAxleDetail WHERE IndividualVehicleId = {newlyInsertedVehicleId.ToString()}");
				await connection.InsertAllAsync(vehicleAxleDetailsUsingNewlyInsertedVehicles);
			}

			// The remaining tables are updated row by row, with one write per row.
			var odometerReadingEntriesUsingNewlyInsertedVehicles = await connection.Table<OdometerReading>().Where(x => x.IndividualVehicleId == newlyInsertedVehicleId).ToListAsync();
			if (odometerReadingEntriesUsingNewlyInsertedVehicles != null)
			{
				foreach (var odometerReadingEntry in odometerReadingEntriesUsingNewlyInsertedVehicles)
				{
					odometerReadingEntry.IndividualVehicleId = actualVehicleId;
					await connection.UpdateAsync(odometerReadingEntry);
				}
			}

			var trackedTireFitmentHistoryEntriesUsingNewlyInsertedVehicles = await connection.Table<TrackedTireFitmentHistory>().Where(x => x.IndividualVehicleId == newlyInsertedVehicleId).ToListAsync();
			if (trackedTireFitmentHistoryEntriesUsingNewlyInsertedVehicles != null)
			{
				foreach (var trackedTireFitmentHistoryEntry in trackedTireFitmentHistoryEntriesUsingNewlyInsertedVehicles)
				{
					trackedTireFitmentHistoryEntry.IndividualVehicleId = actualVehicleId;
					await connection.UpdateAsync(trackedTireFitmentHistoryEntry);
				}
			}

			var trackerInspectionsUsingNewlyInsertedVehicles = await connection.Table<TrackedTireInspection>().Where(x => x.IndividualVehicleId == newlyInsertedVehicleId).ToListAsync();
			if (trackerInspectionsUsingNewlyInsertedVehicles != null)
			{
				foreach (var trackerInspection in trackerInspectionsUsingNewlyInsertedVehicles)
				{
					trackerInspection.IndividualVehicleId = actualVehicleId;
					await connection.UpdateAsync(trackerInspection);
				}
			}

			var tirematicsSensorMappingsUsingNewlyInsertedVehicles = await connection
				.Table<TirematicsSensorPositionMapping>().Where(x => x.IndividualVehicleId == newlyInsertedVehicleId).ToListAsync();

			if (tirematicsSensorMappingsUsingNewlyInsertedVehicles != null)
			{
				foreach (var tirematicsSensorMapping in tirematicsSensorMappingsUsingNewlyInsertedVehicles)
				{
					tirematicsSensorMapping.IndividualVehicleId = actualVehicleId;
					await connection.UpdateAsync(tirematicsSensorMapping);
				}
			}

			// Untracked inspection infos hold the vehicle as VehicleId;
			// UpdateUntrackedInspectionInfoForNewlySyncedVehicle does this same step on its own.
			var untrackedInspectionInfosUsingNewlyInsertedVehicles = await connection.Table<UntrackedInspectionInfo>().Where(x => x.VehicleId == newlyInsertedVehicleId).ToListAsync();
			if (untrackedInspectionInfosUsingNewlyInsertedVehicles != null)
			{
				foreach (var untrackedInspectionInfo in untrackedInspectionInfosUsingNewlyInsertedVehicles)
				{
					untrackedInspectionInfo.VehicleId = actualVehicleId;
					await connection.UpdateAsync(untrackedInspectionInfo);
				}
			}
		}


		/// <summary>
		/// Replaces the whole VehicleStandard table with the incoming list. The exception is a
		/// locally edited vehicle: incoming standards for it are dropped, and its existing local
		/// standards are kept.
		/// </summary>
		public async Task SaveAllVehicleStandardsAsync(List<VehicleStandard> vehicleStandards)
		{
			var connection = await VerifyTablesAndGetConnection<Vehicle, VehicleStandard>();

			//Remove Vehicle Standards that have vehicle Ids of the vehicles that have been locally updated.
			var locallyModifiedVehicles = await connection.Table<Vehicle>().Where(x => x.IsUpdated).ToListAsync();
			if (locallyModifiedVehicles != null && locallyModifiedVehicles.Any())
			{
				foreach (var locallyModifiedRecord in locallyModifiedVehicles)
				{
					// RemoveAll changes the caller's list, and each locally edited vehicle costs
					// one pass over it.
					vehicleStandards.RemoveAll(x => x.IndividualVehicleId == locallyModifiedRecord.Id);
				}
			}

			// Standards are kept only for vehicles flagged IsUpdated = 1; every other stored
			// standard is deleted before the insert.
			await connection.ExecuteAsync("DELETE FROM VehicleStandard WHERE IndividualVehicleId NOT IN (SELECT Id FROM Vehicle WHERE IsUpdated = 1)");
			await connection.InsertAllAsync(vehicleStandards);
		}

		/// <summary>
		/// Same scheme as SaveAllVehicleStandardsAsync, applied to axle details. Incoming details
		/// of locally edited vehicles are dropped, stored details are kept only for vehicles
		/// flagged IsUpdated, and the rest are replaced by the incoming list.
		/// </summary>
		public async Task SaveAllVehicleAxleDetailsAsync(List<VehicleAxleDetail> vehicleAxleDetails)
		{
			var connection = await VerifyTablesAndGetConnection<Vehicle, VehicleAxleDetail>();

			//Remove Vehicle AxleDetails that have vehicle Ids of the vehicles that have been locally updated.
			var locallyModifiedVehicles = await connection.Table<Vehicle>().Where(x => x.IsUpdated).ToListAsync();
			if (locallyModifiedVehicles != null)
			{
				// A single RemoveAll with an inner Any filters the whole incoming list in one
				// pass, and the caller sees the trimmed list.
				vehicleAxleDetails.RemoveAll((vehicleAxleDetail) => locallyModifiedVehicles.Any(localVehicle => localVehicle.Id == vehicleAxleDetail.IndividualVehicleId));
			}

			await connection.ExecuteAsync("DELETE FROM VehicleAxleDetail WHERE IndividualVehicleId NOT IN (SELECT Id FROM Vehicle WHERE IsUpdated = 1)");
			await connection.InsertAllAsync(vehicleAxleDetails);
		}

		/// <summary>
		/// Saves a fleet's vehicles with their standards and axle details; an empty vehicles list
		/// makes it do nothing, even when standards or axle details are passed. A non-empty
		/// lastDate takes the incremental path, which protects local edits and merges temporary
		/// vehicles. An empty lastDate takes the first-download path, which overwrites by Id.
		/// </summary>
		public async Task SaveAllVehiclesByFleetIdAsync
			(int fleetId, List<Vehicle> vehicles, List<VehicleStandard> vehicleStandards, List<VehicleAxleDetail> vehicleAxleDetails, string lastDate)
		{
			var connection = await VerifyTablesAndGetConnection<Vehicle, VehicleStandard, VehicleAxleDetail>();

			if (vehicles.Any())
			{
				if (!string.IsNullOrEmpty(lastDate))
				{
					// Only active, non-deleted, IsUpdated vehicles in a depot of this fleet are
					// protected; for each one, all three lists are trimmed in place.
					var locallyModifiedVehicles = await GetlocallyModifiedVehicles(fleetId);
					if (locallyModifiedVehicles != null && locallyModifiedVehicles.Any())
					{
						foreach (var locallyModifiedRecord in locallyModifiedVehicles)
						{
							//Preserve the Locally Modified Manifest Related Data
							var existingRecord = vehicles
								.Where(x => x.Id == locallyModifiedRecord.Id).FirstOrDefault();
							vehicles.Remove(existingRecord);
							vehicleStandards.RemoveAll(x => x.IndividualVehicleId == locallyModifiedRecord.Id);
							vehicleAxleDetails
								.RemoveAll(x => x.IndividualVehicleId == locallyModifiedRecord.Id);
						}
					}
					// Each vehicle is upserted with exactly its own standards and axle details,
					// which replace whatever is stored for that Id.
					foreach (var _vehicle in vehicles)
					{

						var _vehicleStandards = vehicleStandards.Where(x => x.IndividualVehicleId == _vehicle.Id)
							.ToList();
						var _vehicleAxleDetails = vehicleAxleDetails.Where(detail => detail.IndividualVehicleId == _vehicle.Id)
							.ToList();

						await SaveVehicleLocallyAsync(_vehicle, _vehicleStandards, _vehicleAxleDetails);
					}

					//Get the Newly Inserted Vehicles to Replace them with actual records.
					var newlyInsertedVehicles = await GetNewlyInsertedVehicles(fleetId);
					if (newlyInsertedVehicles != null && newlyInsertedVehicles.Any())
					{
						foreach (var newlyInsertedVehicle in newlyInsertedVehicles)
						{
							var exsitingVehicle = await GetexistingNewVehicle(fleetId, newlyInsertedVehicle.Number);
							if (exsitingVehicle != null && exsitingVehicle.Any())
							{
								//match the vehicletype for both the newly created and syncedup vehicle.
								if (newlyInsertedVehicle.FleetVehicleTypeId == exsitingVehicle.FirstOrDefault().FleetVehicleTypeId)
								{
									await ReplaceNewWithActualVehicleAsync(newlyInsertedVehicle.Id, exsitingVehicle.FirstOrDefault().Id);
								}
								else
								{
									//Delete and recreate the new vehicle along with its respective vehicle type
									await DeleteVehicleInspectionLocalAsync(newlyInsertedVehicle.Id);
								}
								await connection.DeleteAsync(newlyInsertedVehicle);
							}
						}

					}
				}
				else
				{
					//Unable to identify local vehicles that are not modified because vehicle inspection does not have date entries.
					//Precaution on first download.
					await connection.InsertOrReplaceAllAsync(vehicles);

					// Ids are joined into a SQL list; for example, vehicles 5, 6 and 7 give IN
					// (5,6,7). An empty standards or axle list skips its block, so the stored rows
					// of that kind remain.
					string vehicleIds = string.Join(",", vehicles.Select(x => x.Id));
					if (vehicleStandards.Any())
					{
						await connection.ExecuteAsync($"DELETE FROM VehicleStandard WHERE IndividualVehicleId IN ({vehicleIds})");
						await connection.InsertAllAsync(vehicleStandards);
					}

					if (vehicleAxleDetails.Any())
					{
						await connection.ExecuteAsync($"DELETE FROM VehicleAxleDetail WHERE IndividualVehicleId IN ({vehicleIds})");
						await connection.InsertAllAsync(vehicleAxleDetails);
					}
				}
			}
		}

		/// <summary>
		/// Active, non-deleted temporary vehicles (Id &lt; 0) whose depot belongs to the fleet; the
		/// inner join drops vehicles with no matching depot row.
		/// </summary>
		async Task<List<Vehicle>> GetNewlyInsertedVehicles(int fleetId)
		{
			var connection = await VerifyTablesAndGetConnection<Vehicle, Depot>();
			var query =
				$@"SELECT iv.* from {nameof(Vehicle)} iv
	                                        INNER JOIN {nameof(Depot)} fd ON iv.DepotId = fd.Id
	                                        WHERE iv.IsDeleted = 0 AND iv.IsActive = 1 AND fd.FleetId = {fleetId} AND iv.Id < 0";

			var vehicles = await connection.QueryAsync<Vehicle>(query);
			return vehicles;
		}

		/// <summary>
		/// Active, non-deleted server vehicles (Id &gt; 0) in the fleet with exactly this Number,
		/// which is passed as a bound parameter; more than one row can come back.
		/// </summary>
		async Task<List<Vehicle>> GetexistingNewVehicle(int fleetId, string vehiclenumber)
		{
			var connection = await VerifyTablesAndGetConnection<Vehicle, Depot>();
			var query =
				$@"SELECT iv.* from {nameof(Vehicle)} iv
	                                        INNER JOIN {nameof(Depot)} fd ON iv.DepotId = fd.Id
	                                        WHERE iv.IsDeleted = 0 AND iv.IsActive = 1 AND fd.FleetId = {fleetId} AND iv.Id > 0 AND iv.Number = ?";

			var vehicles = await connection.QueryAsync<Vehicle>(query, vehiclenumber);
			return vehicles;
		}

		/// <summary>
		/// Upserts a vehicle, then replaces all its stored standards and axle details with the
		/// given lists. It returns true only when the vehicle was written and both inserts added
		/// rows. An empty standards or axle list therefore gives false even though the vehicle and
		/// the other list were saved. When the vehicle write reports 0 rows, nothing else is
		/// touched.
		/// </summary>
		public async Task<bool> SaveVehicleLocallyAsync
			(Vehicle vehicle, List<VehicleStandard> vehicleStandards, List<VehicleAxleDetail> vehicleAxleDetails)
		{
			if (await SaveVehicleOnlyLocallyAsync(vehicle))
			{
				// Update Vehicle Standards
				var connection = await VerifyTablesAndGetConnection<VehicleStandard, VehicleAxleDetail>();
				// Rows are read only to decide on the DELETE; the given lists are inserted as they
				// are, with whatever IndividualVehicleId they hold.
				var vehicleStandardsToDelete = await connection.Table<VehicleStandard>().Where(x => x.IndividualVehicleId == vehicle.Id).ToListAsync();
				if (vehicleStandardsToDelete != null && vehicleStandardsToDelete.Any())
				{
                    await connection.ExecuteAsync($"DELETE FROM VehicleStandard WHERE IndividualVehicleId = {vehicle.Id.ToString()}");
				}

				var didInsertVehicleStandards = (await connection.InsertAllAsync(vehicleStandards)) > 0;

				var vehicleAxleDetailsToDelete = await connection.Table<VehicleAxleDetail>().Where(axle => axle.IndividualVehicleId == vehicle.Id).ToListAsync();
				if (vehicleAxleDetailsToDelete.Any())
				{
					await connection.ExecuteAsync($"DELETE FROM VehicleAxleDetail WHERE IndividualVehicleId = {vehicle.Id}");
				}

				var didInsertVehicleAxleDetails = (await connection.InsertAllAsync(vehicleAxleDetails)) > 0;

				return didInsertVehicleStandards && didInsertVehicleAxleDetails;
			}
			return false;
		}

		/// <summary>
		/// Updates the stored vehicle with the same Id or inserts the incoming one, and returns
		/// whether a row was written. On update, the incoming object is first changed so that it
		/// keeps the stored CreatedDuringInspectionId.
		/// </summary>
		public async Task<bool> SaveVehicleOnlyLocallyAsync(Vehicle vehicle)
		{
			var connection = await VerifyTableAndGetConnection<Vehicle>();
			var existingVehicleRecord = await connection.Table<Vehicle>().Where(x => x.Id == vehicle.Id).FirstOrDefaultAsync();
			if (existingVehicleRecord != null)
			{
				PreserveNonSyncingVehiclePropertiesFromOverwrite(vehicle, existingVehicleRecord);
				var updateCount = await connection.UpdateAsync(vehicle);
				return updateCount > 0;
			}
			else
			{
				var insertCount = await connection.InsertAsync(vehicle);
				return insertCount > 0;
			}
		}

		/// <summary>
		/// Copies onto the incoming vehicle the fields that a server copy must not overwrite;
		/// CreatedDuringInspectionId is the only such field.
		/// </summary>
		void PreserveNonSyncingVehiclePropertiesFromOverwrite(Vehicle incomingVehicle, Vehicle existingRecord)
        {
			incomingVehicle.CreatedDuringInspectionId = existingRecord.CreatedDuringInspectionId;
        }

		/// <summary>
		/// Active, non-deleted vehicles of the fleet flagged IsUpdated = 1, found through their
		/// depot.
		/// </summary>
		async Task<List<Vehicle>> GetlocallyModifiedVehicles(int fleetId)
		{
			var connection = await VerifyTablesAndGetConnection<Vehicle, Depot>();
			var query = $@"SELECT iv.* from {nameof(Vehicle)} iv
	                                        INNER JOIN {nameof(Depot)} fd ON iv.DepotId = fd.Id
	                                        WHERE iv.IsDeleted = 0 AND iv.IsActive = 1 AND fd.FleetId = {fleetId} AND iv.IsUpdated=1";

			var vehicles = await connection.QueryAsync<Vehicle>(query);
			return vehicles;
		}
		#endregion

		#region fleetVehicleTypes

		/// <summary>
		/// Replaces the vehicle structure table with the incoming list; a null or empty list leaves
		/// the table as it is. When rows are stored, the table is dropped and created again,
		/// removing every row, before the insert.
		/// </summary>
		public async Task SaveAllVehicleStructuresAsync(List<VehicleStructure> vehicleStructures)
		{
			var connection = await VerifyTableAndGetConnection<VehicleStructure>();
			var vehicleStructure = await connection.Table<VehicleStructure>().FirstOrDefaultAsync();
			if (vehicleStructures != null && vehicleStructures.Any())
			{
				if (vehicleStructure != null)
				{
					await connection.DropTableAsync<VehicleStructure>();
					await connection.CreateTableAsync<VehicleStructure>();
				}
				await connection.InsertAllAsync(vehicleStructures);
			}

		}

		#endregion

		/// <summary>
		/// Depot-scoped form of the incremental path in SaveAllVehiclesByFleetIdAsync; lastDate is
		/// not read. Incoming vehicles edited locally in this depot are dropped along with their
		/// standards and axle details, and the rest are saved with SaveVehicleLocallyAsync. Each
		/// temporary vehicle of the depot is then merged into a server vehicle with the same Number
		/// in the same depot, or has its local data deleted when the types differ.
		/// </summary>
		public async Task SaveVehiclesAsync(int? depotId, List<Vehicle> vehicles, List<VehicleStandard> vehicleStandards, List<VehicleAxleDetail> vehicleAxleDetails, string lastDate)
		{
			var connection = await VerifyTablesAndGetConnection<Vehicle, VehicleStandard>();
			if (vehicles.Any())
			{
				// Unlike the fleet path, this lookup does not filter on IsActive or IsDeleted, so
				// a soft-deleted local edit is also kept.
				var locallyModifiedVehicles = await connection.Table<Vehicle>()
					.Where(x => x.DepotId == depotId && x.IsUpdated)
					.ToListAsync();
				if (locallyModifiedVehicles != null && locallyModifiedVehicles.Any())
				{
					foreach (var locallyModifiedRecord in locallyModifiedVehicles)
					{
						//Preserve the Locally Modified Manifest Related Data
						var existingRecord = vehicles
							.Where(x => x.Id == locallyModifiedRecord.Id).FirstOrDefault();
						vehicles.Remove(existingRecord);
						vehicleStandards.RemoveAll(x => x.IndividualVehicleId == locallyModifiedRecord.Id);
						vehicleAxleDetails.RemoveAll(x => x.IndividualVehicleId == locallyModifiedRecord.Id);
					}
				}

				foreach (var _vehicle in vehicles)
				{
					var _vehicleStandards = vehicleStandards
						.Where(x => x.IndividualVehicleId == _vehicle.Id).ToList();
					var _vehicleAxleDetails = vehicleAxleDetails
						.Where(x => x.IndividualVehicleId == _vehicle.Id).ToList();
					await SaveVehicleLocallyAsync(_vehicle, _vehicleStandards, _vehicleAxleDetails);
				}

				//Get the Newly Inserted Vehicles to Replace them with actual records.
				var newlyInsertedVehicles = await connection.Table<Vehicle>()
					.Where(x => x.DepotId == depotId && x.Id < 0).ToListAsync();
				if (newlyInsertedVehicles != null && newlyInsertedVehicles.Any())
				{
					foreach (var newlyInsertedVehicle in newlyInsertedVehicles)
					{
						var vehicle = await connection.Table<Vehicle>()
							.FirstOrDefaultAsync(x =>
								x.DepotId == depotId && x.Id > 0 &&
								x.Number == newlyInsertedVehicle.Number);
						// A temporary vehicle with no server match in the depot stays as it is.
						if (vehicle != null)
						{
							if (newlyInsertedVehicle.FleetVehicleTypeId == vehicle.FleetVehicleTypeId)
							{
								await ReplaceNewWithActualVehicleAsync(newlyInsertedVehicle.Id, vehicle.Id);
							}
							else
							{
								//Delete and recreate the new vehicle along with its respective vehicle type
								await DeleteVehicleInspectionLocalAsync(newlyInsertedVehicle.Id);
							}
							await connection.DeleteAsync(newlyInsertedVehicle);
						}
					}
				}
			}
		}

		#region Vehicles

		/// <summary>
		/// Plain upsert by Id for each vehicle. It does not check IsUpdated and does not keep
		/// CreatedDuringInspectionId, unlike SaveVehicleOnlyLocallyAsync.
		/// </summary>
		public async Task SaveVehiclesAsync(List<Vehicle> vehicles)
		{
			var connection = await VerifyTableAndGetConnection<Vehicle>();
			foreach (var vehicle in vehicles)
			{
				var local =
					await connection.Table<Vehicle>().FirstOrDefaultAsync(a => a.Id == vehicle.Id);
				if (local == null)
				{
					await connection.InsertAsync(vehicle);
				}
				else
				{
					await connection.UpdateAsync(vehicle);
				}
			}
		}

		/// <summary>
		/// Lists active, non-deleted vehicles of a depot, or of all depots when depotId is 0,
		/// sorted by Number. A NoOfDays above 0 keeps only vehicles never inspected or last
		/// inspected before now minus that many days, in local time. Example: with NoOfDays 30, a
		/// vehicle inspected 31 days ago is listed and one inspected 29 days ago is not.
		/// </summary>
		public async Task<IReadOnlyCollection<Vehicle>> GetVehiclesByNoOfDaysAsync(int depotId, int NoOfDays = 0)
		{
			IReadOnlyCollection<Vehicle> vehicles = null;

			var connection = await VerifyTableAndGetConnection<Vehicle>();
			if(depotId == 0)
			{
				vehicles = await connection
					.Table<Vehicle>().Where(x => x.IsActive == true && x.IsDeleted == false).ToListAsync();
			}
			else
			{
				try
				{
					vehicles = await connection
					.Table<Vehicle>().Where(x => x.DepotId == depotId && x.IsActive == true && x.IsDeleted == false)
					.ToListAsync();
				}
				catch (Exception)
				{
					throw;
				}
			}
			
			if (vehicles != null)
			{
				if (NoOfDays == 0)
				{
					// Sorting happens in memory with the default string comparer, so Numbers sort
					// as text: 10 comes before 9.
					return vehicles.OrderBy(x => x.Number).ToList();
				}
				return vehicles.Where(x => x.LastInspectionDateTime < DateTime.Now
													.AddDays(-NoOfDays)
												|| x.LastInspectionDateTime == null).OrderBy(o => o.Number).ToList();
			}
			return new List<Vehicle>();
		}

		/// <summary>
		/// Same as GetVehiclesByNoOfDaysAsync with NoOfDays 0: active, non-deleted vehicles of the
		/// depot, or of every depot when depotId is 0, sorted by Number in memory.
		/// </summary>
		public async Task<IReadOnlyCollection<Vehicle>> GetVehiclesByDepotAsync(int depotId)
		{
			IReadOnlyCollection<Vehicle> vehicles = null;

			var connection = await VerifyTableAndGetConnection<Vehicle>();
			if (depotId == 0)
			{
				vehicles = await connection
					.Table<Vehicle>().Where(x => x.IsActive == true && x.IsDeleted == false).ToListAsync();
			}
			else
			{
				vehicles = await connection
				.Table<Vehicle>().Where(x => x.DepotId == depotId && x.IsActive == true && x.IsDeleted == false)
				.ToListAsync();
			}
			if (vehicles != null)
			{
				return vehicles.OrderBy(x => x.Number).ToList();
			}
			return new List<Vehicle>();
		}

		/// <summary>
		/// Upserts the vehicle as returned by the server and, when it arrived under a new Id, moves
		/// the children of LocalIndividualVehicleId onto it; for example, local -3 saved as 812
		/// moves every child row of -3 to 812. Only child rows move; the Vehicle row stored under
		/// the old Id is not touched here. A null vehicle does nothing.
		/// </summary>
		public async Task SaveIndividualVehicleByIdAsync(int LocalIndividualVehicleId, Vehicle vehicle)
        {
			var connection = await VerifyTableAndGetConnection<Vehicle>();

			if (vehicle != null)
			{
				Vehicle existingVehicle = await connection.Table<Vehicle>().Where(x => x.Id == vehicle.Id).FirstOrDefaultAsync();

				if (existingVehicle != null)
				{
					await connection.UpdateAsync(vehicle);
				}
				else
				{
					await connection.InsertAsync(vehicle);
				}
				if (LocalIndividualVehicleId != vehicle.Id)
                {
					await ReplaceNewWithActualVehicleAsync(LocalIndividualVehicleId, vehicle.Id);
                }
			}	
		}

		/// <summary>
		/// Non-deleted fleet vehicle defaults whose FleetVehicleLayoutId equals the given id; a
		/// null id gives an empty list without a query.
		/// </summary>
		public async Task<IReadOnlyCollection<FleetVehicleDefault>> GetMaintenancePoliciesByVehicleTypeId(int? vehicleTypeId)
		{
			var connection = await VerifyTableAndGetConnection<FleetVehicleDefault>();
			return vehicleTypeId.HasValue ? await connection.Table<FleetVehicleDefault>().Where(x => x.FleetVehicleLayoutId == vehicleTypeId && !x.IsDeleted).ToListAsync()
				: new List<FleetVehicleDefault>();
		}

		/// <summary>
		/// Makers allowed for a layout and new vehicle type: each maker is linked through its
		/// manufacturer categories to the groups in the layout and type mapping view. A power unit
		/// requires IsPowerUnitMaker = 1; any other layout type requires IsTrailerMaker = 1.
		/// DISTINCT removes repeats caused by several matching categories, and the result is sorted
		/// by Name in memory.
		/// </summary>
		public async Task<IReadOnlyCollection<Maker>> GetMakersByLayoutAsync(VehicleLayoutType type, int vehicleLayoutId, int vehicleTypeNewId)
		{
			var connection = await VerifyTablesAndGetConnection<Maker, VehicleManufacturerCategory, ViewVehicleTypeNewVehicleLayoutMappingWithGroup>();

			var query = $@"SELECT DISTINCT Maker.* 
                        FROM Maker
                        INNER JOIN VehicleManufacturerCategory ON Maker.Id = VehicleManufacturerCategory.PSRMakerId
                        INNER JOIN ViewVehicleTypeNewVehicleLayoutMappingWithGroup ON VehicleManufacturerCategory.Category = ViewVehicleTypeNewVehicleLayoutMappingWithGroup.GroupId
                        WHERE ViewVehicleTypeNewVehicleLayoutMappingWithGroup.VehicleLayoutId = {vehicleLayoutId} 
                                AND ViewVehicleTypeNewVehicleLayoutMappingWithGroup.VehicleTypeNewId = {vehicleTypeNewId}
                                AND {(type == VehicleLayoutType.PowerUnit ? "IsPowerUnitMaker = 1" : "IsTrailerMaker = 1")}";

			return (await connection.QueryAsync<Maker>(query)).OrderBy(x => x.Name).ToList();
		}

		public async Task<Maker> GetMakerByIdAsync(int? makerId)
		{
			var connection = await VerifyTableAndGetConnection<Maker>();
			var maker = await connection.Table<Maker>().FirstOrDefaultAsync(x => x.Id == makerId);
			return maker;
		}

		public async Task<Model> GetModelByIdAsync(int? modelId)
		{
			var connection = await VerifyTableAndGetConnection<Model>();
			var model = await connection.Table<Model>().FirstOrDefaultAsync(x => x.Id == modelId);
			return model;
		}

		/// <summary>
		/// Models of a maker, sorted by Name in SQL; a null makerId goes into the comparison as
		/// given.
		/// </summary>
		public async Task<IReadOnlyCollection<Model>> GetModelsByMakerIdAsync(int? makerId)
		{
			var connection = await VerifyTableAndGetConnection<Model>();
			var model = await connection.Table<Model>().Where(x => x.MakerId == makerId).OrderBy(x => x.Name).ToListAsync();
			return model;
		}

		#endregion

		#region Tirematics 


		/// <summary>
		/// The non-deleted mapping for one mounting position of a vehicle; the position code must
		/// match exactly, and null comes back when none is stored.
		/// </summary>
		public async Task<TirematicsSensorPositionMapping> GetTirematicsSensorPositionMappingAsync(string positionCode, int vehicleId)
		{
			var connection = await VerifyTableAndGetConnection<TirematicsSensorPositionMapping>();
			var tirematicsSensorPositionMapping = await connection.Table<TirematicsSensorPositionMapping>().FirstOrDefaultAsync(x => x.IndividualVehicleId == vehicleId && x.IsDeleted == false && x.MountingPositionCode == positionCode);
			return tirematicsSensorPositionMapping;
		}

		/// <summary>
		/// Looks up by Id alone, so deleted mappings are returned too.
		/// </summary>
		public async Task<TirematicsSensorPositionMapping> GetTirematicsSensorPositionMappingAsync(int id)
		{
			var connection = await VerifyTableAndGetConnection<TirematicsSensorPositionMapping>();
			var tirematicsSensorPositionMapping = await connection.Table<TirematicsSensorPositionMapping>().FirstOrDefaultAsync(x => x.Id == id);
			return tirematicsSensorPositionMapping;
		}

		/// <summary>
		/// All non-deleted mappings of a vehicle, in the order SQLite returns them.
		/// </summary>
		public async Task<List<TirematicsSensorPositionMapping>> GetTirematicsSensorPositionMappingByVehicleIdAsync(int vehicleId)
		{
			var connection = await VerifyTableAndGetConnection<TirematicsSensorPositionMapping>();
			var tirematicsSensorPositionMapping = await connection.Table<TirematicsSensorPositionMapping>().Where(x => x.IndividualVehicleId == vehicleId && x.IsDeleted == false).ToListAsync();
			return tirematicsSensorPositionMapping;
		}

		/// <summary>
		/// Upsert by Id; the object is written as given, so its IsUpdated flag is whatever the
		/// caller set.
		/// </summary>
		public async Task InsertTirematicsSensorPositionMapping(TirematicsSensorPositionMapping tirematicsSensorPositionMapping)
		{
			var connection = await VerifyTableAndGetConnection<TirematicsSensorPositionMapping>();
			var existingTirematicsSensorPositionMapping = await connection.Table<TirematicsSensorPositionMapping>().FirstOrDefaultAsync(x => x.Id == tirematicsSensorPositionMapping.Id);
			if (existingTirematicsSensorPositionMapping != null)
			{
				await connection.UpdateAsync(tirematicsSensorPositionMapping);
			}
			else
			{
				await connection.InsertAsync(tirematicsSensorPositionMapping);
			}
		}

		/// <summary>
		/// Applies the same upsert as InsertTirematicsSensorPositionMapping to each item; unlike
		/// SaveAllTirematicsSensorPositionMappingAsync, it does not skip locally edited rows.
		/// </summary>
		public async Task InsertUpdateTirematicsSensorPositionMapping(List<TirematicsSensorPositionMapping> tirematicsSensorPositionMappings)
		{
			var connection = await VerifyTableAndGetConnection<TirematicsSensorPositionMapping>();
			foreach (var tirematicsSensorPositionMapping in tirematicsSensorPositionMappings)
			{
				var existingTirematicsSensorPositionMapping = await connection.Table<TirematicsSensorPositionMapping>().FirstOrDefaultAsync(x => x.Id == tirematicsSensorPositionMapping.Id);
				if (existingTirematicsSensorPositionMapping != null)
				{
					await connection.UpdateAsync(tirematicsSensorPositionMapping);
				}
				else
				{
					await connection.InsertAsync(tirematicsSensorPositionMapping);
				}
			}
		}

		/// <summary>
		/// Hands out the next Id for a mapping created on the device: one below the smallest
		/// negative Id stored, or -1 when no Id is negative or the table is empty. Example: stored
		/// Ids 4, -1 and -3 give -4, while stored Ids 4 and 7 give -1. Deleted rows count too.
		/// </summary>
		public async Task<int> GetNextNewTirematicsSensorPositionMappingIdAsync()
		{
			var connection = await VerifyTableAndGetConnection<TirematicsSensorPositionMapping>();
			if (await connection.Table<TirematicsSensorPositionMapping>().CountAsync() > 0)
			{
				var firstIdToSearch = await connection.Table<TirematicsSensorPositionMapping>().Where(x => x.Id < 0).OrderBy(x => x.Id)
										.FirstOrDefaultAsync();
				var id = -1;
				if (firstIdToSearch != null)
				{
					id = firstIdToSearch.Id - 1;
				}
				return id;
			}
			return -1;
		}

		#endregion

		#region Vehicles

		/// <summary>
		/// Active, non-deleted vehicles of the depot that still carry a temporary negative Id,
		/// sorted by Number in memory.
		/// </summary>
		public async Task<IReadOnlyCollection<Vehicle>> GetNewVehiclesAsync(int depotId)
		{
			IReadOnlyCollection<Vehicle> vehicles = null;

			vehicles = await (await VerifyTableAndGetConnection<Vehicle>())
				.Table<Vehicle>().Where(x => x.DepotId == depotId && x.Id < 0 && x.IsActive == true && x.IsDeleted == false).ToListAsync();
			
			if (vehicles != null)
			{
				return vehicles.OrderBy(x => x.Number).ToList();
			}
			return new List<Vehicle>();
		}

		/// <summary>
		/// Same scheme as the sensor mappings. Every negative-id vehicle counts, including deleted
		/// or inactive ones, so an id still held by a stored row is not handed out again.
		/// </summary>
		public async Task<int> GetNextNewVehicleIdAsync()
		{
			var connection = await VerifyTableAndGetConnection<Vehicle>();
			if (await connection.Table<Vehicle>().CountAsync() > 0)
			{
				// Example: stored Ids 12, -1 and -5 give -6; a table holding only positive Ids
				// gives -1.
				var firstIdToSearch = await connection.Table<Vehicle>().Where(x => x.Id < 0).OrderBy(x => x.Id)
										.FirstOrDefaultAsync();
				if (firstIdToSearch != null)
				{
					return firstIdToSearch.Id - 1;
				}
				return -1;
			}
			return -1;
		}

		/// <summary>
		/// Reads the tire pressure for a mounting position from the vehicle's standard for that
		/// axle, using the first two characters of the position code as the axle code; for example,
		/// ABCD uses axle AB. A code shorter than two characters throws, and no matching standard
		/// gives null.
		/// </summary>
		public async Task<double?> GetPressureByIndividualVehicleIdAndAxleCodeAsync(int individualVehicleId, string mountingPositionCode)
		{
			var connection = await VerifyTableAndGetConnection<VehicleStandard>();
			var axleCode = mountingPositionCode.Substring(0, 2);
			var vehicleStandards = await connection.Table<VehicleStandard>().FirstOrDefaultAsync(x => x.AxleCode == axleCode && x.IndividualVehicleId == individualVehicleId);
			return vehicleStandards?.Pressure;
		}

		/// <summary>
		/// Active, non-deleted vehicle by Id, with display fields filled from lookups: MakerName
		/// from Maker, and both Model and ModelName from the model's Name. A missing maker or model
		/// leaves those fields null, and a missing vehicle returns null.
		/// </summary>
		public async Task<Vehicle> GetVehicleAsync(int vehicleId)
		{
			var connection = await VerifyTableAndGetConnection<Vehicle>();
			var vehicle = await connection.Table<Vehicle>()
							.FirstOrDefaultAsync(x => x.Id == vehicleId && x.IsActive == true && x.IsDeleted == false);
			if (vehicle?.MakerId != null)
			{
				var Maker = await GetMakerByIdAsync(vehicle.MakerId);
				vehicle.MakerName = Maker?.Name;
			}
			if (vehicle?.VehicleModelId != null)
			{
				var Model = await GetModelByIdAsync(vehicle.VehicleModelId);
				vehicle.Model = Model?.Name;
				vehicle.ModelName = Model?.Name;
			}
			return vehicle;
		}

		/// <summary>
		/// Exact Number match within the depot among active, non-deleted vehicles; returns the
		/// first match or null.
		/// </summary>
		public async Task<Vehicle> GetVehicleByDepotAndNumberAsync(int? depotId, string number)
		{
			var connection = await VerifyTableAndGetConnection<Vehicle>();
			var vehicle = await connection.Table<Vehicle>()
							.FirstOrDefaultAsync(x => x.DepotId == depotId && x.Number == number && x.IsActive == true && x.IsDeleted == false);
			return vehicle;
		}

		/// <summary>
		/// Builds the fleet's vehicle list rows in one query: active, non-deleted vehicles of
		/// non-deleted depots, with maker name, the vehicle type name from the mapping view, and
		/// the layout photos for the requested language. IsVehicleEligibleForDelete is 1 when a
		/// server vehicle (Id &gt; 0) has at least one tracked inspection, untracked inspection or
		/// odometer reading, and 0 otherwise, so temporary vehicles always get 0.
		/// </summary>
		public async Task<IReadOnlyCollection<VehicleListItem>> GetVehicleListItemsByFleet(int fleetId, string lang)
		{

			var connection = await VerifyTablesAndGetConnection<Depot, Maker, UntrackedInspection, ViewVehicleTypeNewVehicleLayoutMapping>();
			// Checked so that the LEFT JOINs below can name these tables; the connection from this
			// call is not kept.
			await VerifyTablesAndGetConnection<TrackedTireInspection, UntrackedInspection, OdometerReading>();
			// The LEFT JOINs to inspections and readings can yield many rows per vehicle; GROUP BY
			// folds them back to one, and the SUM inside the CASE turns any match into 1. The
			// language code is the only bound parameter.
			var query = $@"
            SELECT v.Id,v.Number,Maker.Name as MakerName, VTN.VehicleType as VehicleTypeName,
                v.LastInspectionDateTime,v.CreatedDuringInspectionId,vl.PhotoPath,vl.PhotoPathDarkTheme,
                CASE WHEN SUM(CASE WHEN TTI.Id IS NULL AND UI.Id IS NULL AND OdoR.Id IS NULL THEN 0 ELSE 1 END) <> 0 THEN 1 ELSE 0 END AS IsVehicleEligibleForDelete
            FROM depot d,vehicle v, fleetvehicletype fvt, vehiclelayout vl
                LEFT JOIN Maker ON Maker.Id = v.MakerId
                LEFT JOIN ViewVehicleTypeNewVehicleLayoutMapping  VTN
	                ON VTN.VehicleTypeNewId = fvt.VehicleTypeNewId AND VTN.VehicleLayoutId = fvt.VehicleLayoutId
                LEFT JOIN TrackedTireInspection TTI ON TTI.IndividualVehicleId = v.Id	AND v.Id > 0
				LEFT JOIN UntrackedInspection UI ON UI.IndividualVehicleId = v.Id AND v.Id > 0
				LEFT JOIN OdometerReading OdoR ON OdoR.IndividualVehicleId = v.Id AND v.Id > 0
            WHERE d.isdeleted = 0
                AND v.isactive = 1
                AND d.Id = v.depotid
                AND v.isdeleted = 0
                AND fvt.Id = v.fleetvehicletypeid
                AND fvt.vehiclelayoutid = vl.Id
                AND vl.languagecode = ?
                AND d.fleetid = {fleetId}
            GROUP BY v.Id,v.Number,Maker.Name, VTN.VehicleType,v.LastInspectionDateTime,vl.PhotoPath,vl.PhotoPathDarkTheme";

			var vehiclelist = await connection.QueryAsync<VehicleListItem>(query, lang);
			return vehiclelist;
		}

		/// <summary>
		/// Active, non-deleted vehicles in non-deleted depots of the fleet whose layout has a row
		/// in the given language, sorted by Number in SQL; a vehicle whose layout lacks that
		/// language is left out.
		/// </summary>
		public async Task<IReadOnlyCollection<Vehicle>> GetVehiclesByFleet(int fleetId, string languageCode)
		{
			var connection = await VerifyTablesAndGetConnection<Vehicle, Depot, FleetVehicleType, VehicleLayout>();
			var query = $@" SELECT v.*
                               FROM Vehicle v
                               JOIN Depot d
                                   ON  d.Id = v.DepotId
                                   AND d.IsDeleted = 0
                               JOIN FleetVehicleType fvt
                                   ON fvt.Id = v.FleetVehicleTypeId
                               JOIN VehicleLayout vl
                                   ON vl.Id = fvt.VehicleLayoutId
                               WHERE 
                                   v.IsActive = 1
                               and v.IsDeleted = 0
                               and d.FleetId = {fleetId}
                               and vl.LanguageCode = ?
                               ORDER BY v.Number";
			var vehicles = await connection.QueryAsync<Vehicle>(query, languageCode);
			return vehicles;
		}

		/// <summary>
		/// Returns every stored standard with AxleCode '1' for vehicles in the fleet's depots;
		/// vehicles without such a standard are absent.
		/// </summary>
		public async Task<List<VehicleStandard>> GetFirstVehicleStandardForVehicleByFleetIdAsync(int fleetId)
		{
			var connection = await VerifyTablesAndGetConnection<VehicleStandard, Vehicle, Depot>();
			var query = $@"SELECT *
                    FROM VehicleStandard vs
                    JOIN Vehicle v ON v.Id = vs.IndividualVehicleId
                    JOIN Depot dp on dp.Id = v.DepotId
                    WHERE dp.FleetId = {fleetId}
                     AND vs.AxleCode = '1'";
			var vehicleStandards = await connection.QueryAsync<VehicleStandard>(query);
			return vehicleStandards;
		}

		public async Task<List<VehicleStandard>> GetVehicleStandardsByVehicleIdAsync(int vehicleId)
		{
			return await (await VerifyTableAndGetConnection<VehicleStandard>())
							.Table<VehicleStandard>().Where(x => x.IndividualVehicleId == vehicleId).ToListAsync();
		}
		

		public async Task<List<VehicleAxleDetail>> GetVehicleAxleDetailsAsync(int vehicleId)
		{
			return await (await VerifyTableAndGetConnection<VehicleAxleDetail>())
				.Table<VehicleAxleDetail>()
				.Where(axleDetail => axleDetail.IndividualVehicleId == vehicleId).ToListAsync();
		}

		#endregion

		#region DataSync

		/// <summary>
		/// DataRefreshLog rows are looked up by fleet Id here, so a stored row for the fleet counts
		/// as a download having happened.
		/// </summary>
		public async Task<bool> HasDownloadedFleet(int fleetId)
		{
			var connection = await VerifyTableAndGetConnection<DataRefreshLog>();
			var dataRefreshRecord = await connection.Table<DataRefreshLog>().FirstOrDefaultAsync(e => e.Id == fleetId);
			return dataRefreshRecord != null;
		}

		/// <summary>
		/// Same lookup as HasDownloadedFleet, returning the row itself or null.
		/// </summary>
		public async Task<DataRefreshLog> GetDataRefreshLog(int fleetId)
		{
			var connection = await VerifyTableAndGetConnection<DataRefreshLog>();
			var lastRefreshLogForFleet = await connection.Table<DataRefreshLog>().FirstOrDefaultAsync(e => e.Id == fleetId);
			return lastRefreshLogForFleet;
		}

		#endregion

		#region Upsync
		/// <summary>
		/// Adds a new log row on every call, with LastDownload taken from
		/// Utility.GetUpdatedDateTime converted to DateTime and with fixed table and module names;
		/// earlier rows are kept.
		/// </summary>
		public async Task InsertDownSyncLog(int vehicleId, int fleetId)
		{
			var connection = await VerifyTableAndGetConnection<DownSyncLog>();
			var downSyncLog = new DownSyncLog
			{
				LastDownload = Convert.ToDateTime(Utility.GetUpdatedDateTime()),
				TableName = "TRACKEDTIREINSPECTION",
				Module = "TRACKER",
				VehicleId = vehicleId,
				FleetId = fleetId
			};
			await connection.InsertAsync(downSyncLog);
		}

		/// <summary>
		/// True when any active, non-deleted vehicle is flagged IsUpdated or still has a temporary
		/// Id. The second count runs only when the first finds nothing, and soft-deleted vehicles
		/// are excluded from both counts.
		/// </summary>
		public async Task<bool> IsSyncUpRequiredAsync()
		{
			var connection = await VerifyTableAndGetConnection<Vehicle>();

			if (await connection.Table<Vehicle>().Where(x => x.IsUpdated == true && x.IsActive == true && x.IsDeleted == false).CountAsync() > 0)
			{
				return true;
			}
			else if (await connection.Table<Vehicle>().Where(x => x.Id < 0 && x.IsActive == true && x.IsDeleted == false).CountAsync() > 0)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Checks only IsUpdated and IsDeleted for the one vehicle; IsActive is not checked, and a
		/// temporary Id alone does not count.
		/// </summary>
		public async Task<bool> IsSyncUpRequiredByvehicleIdAsync(int vehicleId)
		{
			var connection = await VerifyTableAndGetConnection<Vehicle>();

			if (await connection.Table<Vehicle>().Where(x => x.Id == vehicleId && x.IsUpdated == true && x.IsDeleted == false).CountAsync() > 0)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// True when any mapping is flagged IsUpdated or has a temporary Id, deleted ones included,
		/// or when any sensor is flagged IsUpdated.
		/// </summary>
		public async Task<bool> IsTirematicsSensorMappingSyncUpRequiredAsync()
		{
			var connection = await VerifyTablesAndGetConnection<TirematicsSensorPositionMapping, TirematicsSensor>();

			var locallyModifiedTirematicsSensorPositionMappings = await connection
				.Table<TirematicsSensorPositionMapping>()
				.Where(x => x.IsUpdated || x.Id < 0).CountAsync();

			var locallyModifiedTirematicsSensors = await connection.Table<TirematicsSensor>().Where(x => x.IsUpdated)
				.CountAsync();

			return locallyModifiedTirematicsSensorPositionMappings > 0 || locallyModifiedTirematicsSensors > 0;
		}

		/// <summary>
		/// Active, non-deleted vehicles flagged IsUpdated; temporary vehicles without the flag are
		/// not included.
		/// </summary>
		public async Task<List<Vehicle>> LocallyModifiedVehiclesSyncUpAsync()
		{
			var connection = await VerifyTableAndGetConnection<Vehicle>();
			var vehicleModel = await connection.Table<Vehicle>().Where(x => x.IsUpdated == true && x.IsActive == true && x.IsDeleted == false).ToListAsync();
			return vehicleModel;
		}

		/// <summary>
		/// The same filter for one vehicle; the list is empty when that vehicle is not flagged,
		/// inactive or deleted.
		/// </summary>
		public async Task<List<Vehicle>> LocallyModifiedVehiclesSyncUpByVehicleIdAsync(int vehicleId)
		{
			var connection = await VerifyTableAndGetConnection<Vehicle>();
			var vehicles = await connection.Table<Vehicle>().Where(x => x.Id == vehicleId && x.IsUpdated == true && x.IsActive == true && x.IsDeleted == false).ToListAsync();
			return vehicles;
		}
		#endregion

		#region
		/// <summary>
		/// Replaces all stored standards of the vehicle with the given list. The list's
		/// IndividualVehicleId values are written as given, and an empty list leaves the vehicle
		/// with none.
		/// </summary>
		public async Task InsertVehicleStandard(List<VehicleStandard> standards, Vehicle vehicle)
		{
			//Delete Tire Standard
			var connection = await VerifyTableAndGetConnection<VehicleStandard>();
			await connection.ExecuteAsync($"DELETE FROM VehicleStandard WHERE IndividualVehicleId = {vehicle.Id.ToString()}");

			//Insert Tire Standard
			await connection.InsertAllAsync(standards);
		}

		/// <summary>
		/// Same replace-all scheme as InsertVehicleStandard, applied to axle details.
		/// </summary>
		public async Task InsertVehicleAxleDetail(List<VehicleAxleDetail> axledetails, Vehicle vehicle)
		{
			//Delete Axle Detail
			var connection = await VerifyTableAndGetConnection<VehicleAxleDetail>();
			await connection.ExecuteAsync($"DELETE FROM VehicleAxleDetail WHERE IndividualVehicleId = {vehicle.Id.ToString()}");

			//Insert Axle Detail
			await connection.InsertAllAsync(axledetails);
		}
		#endregion

		#region Odometer
		/// <summary>
		/// Odometer readings flagged IsUpdated, whatever their other flags.
		/// </summary>
		public async Task<List<OdometerReading>> GetOdometerReadingIsUpdated()
		{
			var connection = await VerifyTableAndGetConnection<OdometerReading>();
			var odometerReadingModel = await connection
							.Table<OdometerReading>().Where(x => x.IsUpdated == true).ToListAsync();

			return odometerReadingModel;
		}

		/// <summary>
		/// After an odometer reading gets a server Id, repoints the four references to it: the
		/// fitment and last-inspection reading ids on tracked tire inspections and on fitment
		/// history. Example: (-4, 310) changes every such field holding -4 to 310.
		/// </summary>
		public async Task ReplaceNewWithActualOdometerReadingId(int newlyInsertedOdometerReadingId, int actualOdometerReadingId)
		{
			var connection = await VerifyTablesAndGetConnection<TrackedTireInspection, TrackedTireFitmentHistory>();


			var fitmentOdometerReadings = await connection.Table<TrackedTireInspection>().Where(x => x.FitmentOdometerReadingId == newlyInsertedOdometerReadingId).ToListAsync();

			if (fitmentOdometerReadings != null)
			{
				foreach (var fitmentOdometerReading in fitmentOdometerReadings)
				{
					fitmentOdometerReading.FitmentOdometerReadingId = actualOdometerReadingId;
					await connection.UpdateAsync(fitmentOdometerReading);
				}

			}

			var lastInspectionOdometerReadings = await connection.Table<TrackedTireInspection>().Where(x => x.LastInspectionOdometerReadingId == newlyInsertedOdometerReadingId).ToListAsync();
			if (lastInspectionOdometerReadings != null)
			{
				foreach (var lastInspectionOdometerReading in lastInspectionOdometerReadings)
				{
					lastInspectionOdometerReading.LastInspectionOdometerReadingId = actualOdometerReadingId;
					await connection.UpdateAsync(lastInspectionOdometerReading);
				}

			}



			var trackedtirefitmenthistoryfitmentOdometerReadings = await connection
				.Table<TrackedTireFitmentHistory>().Where(x => x.FitmentOdometerReadingId == newlyInsertedOdometerReadingId).ToListAsync();

			if (trackedtirefitmenthistoryfitmentOdometerReadings != null)
			{
				foreach (var trackedtirefitmenthistoryfitmentOdometerReading in trackedtirefitmenthistoryfitmentOdometerReadings)
				{
					trackedtirefitmenthistoryfitmentOdometerReading.FitmentOdometerReadingId = actualOdometerReadingId;
					await connection.UpdateAsync(trackedtirefitmenthistoryfitmentOdometerReading);
				}

			}

			var trackedtirefitmenthistorylastInspectionOdometerReadings = await connection.Table<TrackedTireFitmentHistory>().Where(x => x.LastInspectionOdometerReadingId == newlyInsertedOdometerReadingId).ToListAsync();

			if (trackedtirefitmenthistorylastInspectionOdometerReadings != null)
			{
				foreach (var trackedtirefitmenthistorylastInspectionOdometerReading in trackedtirefitmenthistorylastInspectionOdometerReadings)
				{
					// This block alone also requires the current id to be negative, which always
					// holds when the old id is negative; the row is written back either way.
					if (trackedtirefitmenthistorylastInspectionOdometerReading.LastInspectionOdometerReadingId != null && trackedtirefitmenthistorylastInspectionOdometerReading.LastInspectionOdometerReadingId < 0)
						trackedtirefitmenthistorylastInspectionOdometerReading.LastInspectionOdometerReadingId = actualOdometerReadingId;
					await connection.UpdateAsync(trackedtirefitmenthistorylastInspectionOdometerReading);
				}

			}
		}

		/// <summary>
		/// Deletes one reading by Id and returns the delete count, or 0 when none is stored.
		/// </summary>
		public async Task<int> DeleteOdoMeterReadingLocallyAsync(int odometerReadingId)
		{
			var connection = await VerifyTableAndGetConnection<OdometerReading>();
			var odometerReading = await connection
					.Table<OdometerReading>().Where(x => x.Id == odometerReadingId).FirstOrDefaultAsync();
			if (odometerReading != null)
			{
				return await connection.DeleteAsync(odometerReading);
			}

			return 0;
		}

		/// <summary>
		/// Upsert by Id, returning whether a row was written.
		/// </summary>
		public async Task<bool> SaveOdoMeterReadingLocallyAsync(OdometerReading odometerReading)
		{
			var connection = await VerifyTableAndGetConnection<OdometerReading>();
			var existingOdometerReading = await connection.Table<OdometerReading>().Where(x => x.Id == odometerReading.Id).FirstOrDefaultAsync();
			if (existingOdometerReading != null)
			{
				var updateCount = await connection.UpdateAsync(odometerReading);
				return updateCount > 0;
			}
			else
			{
				var insertCount = await connection.InsertAsync(odometerReading);
				return insertCount > 0;
			}
		}
		#endregion

		#region Tire Size V2

		/// <summary>
		/// Saves size groups, permitted sizes and group refs. With shouldClearExisting, all three
		/// tables are emptied first, in the order refs, groups, sizes. Each incoming row is then
		/// upserted by Id in the same order; after a clear, the lookups only find Ids that repeat
		/// within the incoming lists.
		/// </summary>
		public async Task SaveFleetVehicleSizeGroupsAsync
			(List<FleetVehicleSizeGroup> fleetVehicleSizeGroups, 
				List<FleetVehiclePermittedSize> fleetVehicleSizes, List<FleetVehicleSizeGroupRef> fleetVehicleSizeGroupRefs, bool shouldClearExisting = false)
		{
			var connection = await VerifyTablesAndGetConnection
				<FleetVehicleSizeGroup, FleetVehiclePermittedSize, FleetVehicleSizeGroupRef>();
			if (shouldClearExisting)
			{
				await connection.DeleteAllAsync<FleetVehicleSizeGroupRef>();
				await connection.DeleteAllAsync<FleetVehicleSizeGroup>();
				await connection.DeleteAllAsync<FleetVehiclePermittedSize>();
			}

			foreach (var fleetVehicleSizeGroupRef in fleetVehicleSizeGroupRefs)
			{
				var local = await connection.Table<FleetVehicleSizeGroupRef>()
					.Where(groupRef => groupRef.Id == fleetVehicleSizeGroupRef.Id)
					.FirstOrDefaultAsync();
				if(local != null)
				{
					await connection.UpdateAsync(fleetVehicleSizeGroupRef);
				}
				else
				{
					await connection.InsertAsync(fleetVehicleSizeGroupRef);
				}
			}
			foreach (var fleetVehicleSizeGroup in fleetVehicleSizeGroups)
			{
				var local = await connection.Table<FleetVehicleSizeGroup>()
					.Where(group => group.Id == fleetVehicleSizeGroup.Id)
					.FirstOrDefaultAsync();
				if (local != null)
				{
					await connection.UpdateAsync(fleetVehicleSizeGroup);
				}
				else
				{
					await connection.InsertAsync(fleetVehicleSizeGroup);
				}
			}

			foreach (var fleetVehicleSize in fleetVehicleSizes)
			{
				var local = await connection.Table<FleetVehiclePermittedSize>()
					.Where(size => size.Id == fleetVehicleSize.Id)
					.FirstOrDefaultAsync();
				if (local != null)
				{
					await connection.UpdateAsync(fleetVehicleSize);
				}
				else
				{
					await connection.InsertAsync(fleetVehicleSize);
				}
			}
		}


		/// <summary>
		/// Loads the fleet vehicle's non-deleted size groups that have a ref id and fills in each
		/// group's graph. That graph is the permitted sizes sharing the ref id, each with its Size,
		/// plus, when the ref row exists, the ref, its fleet layout with layout and axles, and that
		/// ref's fleet vehicle defaults. Every step is a separate query per group, and a group
		/// whose ref row is missing comes back without sizes or layout.
		/// </summary>
		public async Task<IReadOnlyCollection<FleetVehicleSizeGroup>>
			GetFleetVehicleSizeGroupsByFleetVehicleIdAsync(int fleetVehicleId)
		{
			var connection = await VerifyTablesAndGetConnection<FleetVehicleSizeGroup, FleetVehiclePermittedSize, Size, FleetVehicleSizeGroupRef, FleetVehicleLayout>();
			await VerifyTablesAndGetConnection<VehicleLayout, VehicleLayoutAxle, FleetVehicleDefault>();
			var fleetVehicleSizeGroups = await connection.Table<FleetVehicleSizeGroup>()
				.Where(sizeGroup => sizeGroup.FleetVehicleId == fleetVehicleId
				                    && sizeGroup.IsDeleted == false && sizeGroup.FleetVehicleSizeGroupRefId != null)
				.ToListAsync();
			foreach (var sizeGroup in fleetVehicleSizeGroups)
			{
				var fleetVehicleSizes = await connection.Table<FleetVehiclePermittedSize>().Where(size => size.FleetVehicleSizeGroupRefId == sizeGroup.FleetVehicleSizeGroupRefId).ToListAsync();
				foreach (var size in fleetVehicleSizes)
				{
					// Size stays null when no Size row has that Id.
					size.Size = await connection.Table<Size>().Where(s => s.Id == size.SizeId).FirstOrDefaultAsync();
				}

				
				var fleetVehicleSizeGroupRef = await connection.Table<FleetVehicleSizeGroupRef>().FirstOrDefaultAsync(f => f.Id == sizeGroup.FleetVehicleSizeGroupRefId);
				if (fleetVehicleSizeGroupRef != null)
				{
					var fleetVehicleLayout = await connection.Table<FleetVehicleLayout>()
              .FirstOrDefaultAsync(f => f.Id == fleetVehicleSizeGroupRef.FleetVehicleLayoutId);
					var layout = await connection.Table<VehicleLayout>()
						.FirstOrDefaultAsync(v => v.Id == fleetVehicleLayout.VehicleLayoutId);
					var axles = await connection.Table<VehicleLayoutAxle>()
						.Where(axle => axle.VehicleLayoutId == fleetVehicleLayout.VehicleLayoutId).ToListAsync();
					fleetVehicleLayout.VehicleLayout = layout;
					fleetVehicleLayout.VehicleLayout.AxleDetails = axles;
					sizeGroup.FleetVehicleLayout = fleetVehicleLayout;
					sizeGroup.FleetVehiclePermittedSizes = fleetVehicleSizes;
					sizeGroup.FleetVehicleSizeGroupRef = fleetVehicleSizeGroupRef;
					sizeGroup.FleetVehicleSizeGroupRef.FleetVehicleDefaults = await connection.Table<FleetVehicleDefault>()
						.Where(f => f.FleetVehicleSizeGroupRefId == fleetVehicleSizeGroupRef.Id).ToListAsync();
				}
			}

			return fleetVehicleSizeGroups;
		}
		#endregion

		/// <summary>
		/// Finds the layout position for a mounting code by going from the vehicle through its
		/// fleet vehicle type to that layout's positions. The code is upper-cased before binding,
		/// so a lowercase code finds positions stored in upper case. Returns the first match or
		/// null.
		/// </summary>
		public async Task<VehicleLayoutMountingPosition> GetVehicleLayoutMountingPositionAsync
			(int vehicleId, string mountingPositionCode)
		{
			var sqlLiteConnection = await VerifyTablesAndGetConnection
				<Vehicle, FleetVehicleType, VehicleLayoutMountingPosition>();
			var query =
				$@"SELECT VLMP.*
                            FROM Vehicle V
                            INNER JOIN FleetVehicleType FVT ON V.FleetVehicleTypeId = FVT.Id
                            INNER JOIN VehicleLayoutMountingPosition VLMP ON FVT.VehicleLayoutId = VLMP.VehicleLayoutId
                            WHERE V.id = {vehicleId} AND VLMP.MountingPositionCode == ?";
			var vehicleLayoutMountingPositions =
				await sqlLiteConnection.QueryAsync<VehicleLayoutMountingPosition>(query, mountingPositionCode.ToUpper());
			return vehicleLayoutMountingPositions.FirstOrDefault();
		}

		#region Vehicle Creation On Yard Check
		/// <summary>
		/// Vehicles whose CreatedDuringInspectionId equals oldId, with no filter on IsActive or
		/// IsDeleted.
		/// </summary>
		public async Task<List<Vehicle>> GetVehiclesCreatedDuringYardCheckWithId(int oldId)
		{
			var connection = await VerifyTableAndGetConnection<Vehicle>();
			var vehicles = await connection
				.Table<Vehicle>().Where(v => v.CreatedDuringInspectionId == oldId).ToListAsync();

			return vehicles;
		}

		/// <summary>
		/// Bulk update of the given rows as they are; rows that are not stored are not inserted.
		/// </summary>
		public async Task UpdateVehiclesAsync(List<Vehicle> vehicles)
		{
			var connection = await VerifyTableAndGetConnection<Vehicle>();
			await connection.UpdateAllAsync(vehicles);
		}
		#endregion

		#region Delete Vehicle
		/// <summary>
		/// True when the vehicle has a tracked inspection with a server Id. A null vehicle gives
		/// false without that query, but only after the table check.
		/// </summary>
		public async Task<bool> IsSyncedTrackerInspectionForVehicle(Vehicle vehicle)
		{
			var connection = await VerifyTableAndGetConnection<TrackedTireInspection>();
			return vehicle != null &&
					await connection.Table<TrackedTireInspection>().FirstOrDefaultAsync(t => t.IndividualVehicleId == vehicle.Id && t.Id > 0) != null;
		}

		/// <summary>
		/// True when the vehicle has an untracked inspection with a server Id; a null vehicle gives
		/// false.
		/// </summary>
		public async Task<bool> IsSyncedUntrackedInspectionForVehicle(Vehicle vehicle)
		{
			var connection = await VerifyTableAndGetConnection<UntrackedInspection>();
			return vehicle != null &&
					await connection.Table<UntrackedInspection>().FirstOrDefaultAsync(u => u.IndividualVehicleId == vehicle.Id && u.Id > 0) != null;
		}

		/// <summary>
		/// True when the vehicle has an odometer reading with a server Id; a null vehicle gives
		/// false.
		/// </summary>
		public async Task<bool> IsSyncedOdometerForVehicle(Vehicle vehicle)
		{
			var connection = await VerifyTableAndGetConnection<OdometerReading>();
			return vehicle != null &&
					await connection.Table<OdometerReading>().FirstOrDefaultAsync(o => o.IndividualVehicleId == vehicle.Id && o.Id > 0) != null;
		}

		/// <summary>
		/// Marks the vehicle deleted and locally changed, then writes the passed object back, which
		/// the caller also sees changed. The row and its standards and axle details stay stored.
		/// </summary>
		public async Task SoftDeleteVehicle(Vehicle vehicle)
		{
			var connection = await VerifyTablesAndGetConnection<Vehicle, VehicleStandard, VehicleAxleDetail>();
			vehicle.IsDeleted = true;
			vehicle.IsUpdated = true;
			await connection.UpdateAsync(vehicle);
		}

		/// <summary>
		/// Finds a tracked tire's vehicle through the first non-deleted inspection of that tire;
		/// with no order given, SQLite decides which inspection is first. The vehicle is returned
		/// whatever its IsActive and IsDeleted flags, and null comes back when no inspection or
		/// vehicle is found.
		/// </summary>
		public async Task<Vehicle> GetVehicleBasedOnTrackedTireNumber(int trackedTireId)
		{
			var connection = await VerifyTablesAndGetConnection<Vehicle, TrackedTireInspection>();
			var lastInspection = await connection.Table<TrackedTireInspection>()
			.FirstOrDefaultAsync(tti => tti.TrackedTireId == trackedTireId && tti.IsDeleted == false);
			if (lastInspection != null)
			{
				var vehicle = await connection.Table<Vehicle>()
			.FirstOrDefaultAsync(v => v.Id == lastInspection.IndividualVehicleId);
				return vehicle;
			}
			return null;
		}

		/// <summary>
		/// Hard-deletes every mapping of the vehicle, deleted ones included, one row at a time;
		/// nothing happens when there are none.
		/// </summary>
		public async Task DeleteTirematicsSensorPositionMappingByVehicleIdAsync(int individualVehicleId)
		{
			var connection = await VerifyTableAndGetConnection<TirematicsSensorPositionMapping>();
			var tirematicsSensors = await connection.Table<TirematicsSensorPositionMapping>()
							.Where(sensor => sensor.IndividualVehicleId == individualVehicleId).ToListAsync();
			if (!tirematicsSensors.Any())
				return;
			foreach (var sensor in tirematicsSensors)
			{
				await connection.DeleteAsync(sensor);
			}
		}
		#endregion

		/// <summary>
		/// Chassis text of the mapping for a new vehicle type and layout: an empty string when the
		/// type id is null, and null when no mapping row matches.
		/// </summary>
		public async Task<string> GetVehicleStructureName(int? vehicleTypeNewId, int vehicleLayoutId)
		{
			if (!vehicleTypeNewId.HasValue)
			{
				return string.Empty;
			}
			var connection = await VerifyTableAndGetConnection<ViewVehicleTypeNewVehicleLayoutMapping>();
			var vehicleTypeNewVehicleLayoutMapping = await connection
				.Table<ViewVehicleTypeNewVehicleLayoutMapping>()
				.FirstOrDefaultAsync(x => x.VehicleTypeNewId == vehicleTypeNewId && x.VehicleLayoutId == vehicleLayoutId);
			return vehicleTypeNewVehicleLayoutMapping?.Chassis;
		}

		/// <summary>
		/// Moves untracked inspection infos from a local vehicle id to the server one; the same
		/// step is part of ReplaceNewWithActualVehicleAsync.
		/// </summary>
		public async Task UpdateUntrackedInspectionInfoForNewlySyncedVehicle(int localVehicleId, int newVehicleId)
		{
			var connection = await VerifyTableAndGetConnection<UntrackedInspectionInfo>();
			var infosWithLocalVehicleId = await connection.Table<UntrackedInspectionInfo>()
			.Where(x => x.VehicleId == localVehicleId).ToListAsync();
			if(infosWithLocalVehicleId != null)
			{
				foreach (var untrackedInfo in infosWithLocalVehicleId)
				{
					untrackedInfo.VehicleId = newVehicleId;
					await connection.UpdateAsync(untrackedInfo);
				}
			}
		}

		/// <summary>
		/// Records an inspection on a vehicle: the date is set when none is stored and otherwise
		/// only moves forward, but the vehicle is flagged IsUpdated and written whenever the row
		/// exists. Example: a stored date 10 days ago and an inspection 20 days ago leave the date
		/// alone yet still flag the vehicle.
		/// </summary>
		public async Task UpdateVehicleLastInspectionDate(int vehicleId, DateTime inspectionDate)
		{
			var connection = await VerifyTableAndGetConnection<Vehicle>();
			var updatedVehicle = await connection.Table<Vehicle>()
				.FirstOrDefaultAsync(e => e.Id == vehicleId);
			if(updatedVehicle != null)
			{
				if (updatedVehicle.LastInspectionDateTime == null || updatedVehicle.LastInspectionDateTime <= inspectionDate)
				{
					updatedVehicle.LastInspectionDateTime = inspectionDate;
				}

				updatedVehicle.IsUpdated = true;
				await connection.UpdateAsync(updatedVehicle);
			}
		}

		/// <summary>
		/// False when no vehicle has this Id; IsActive and IsDeleted are not checked.
		/// </summary>
		public async Task<bool> CheckIsTirematicsEquippedVehicleAsync(int vehicleId)
		{
			var connection = await VerifyTableAndGetConnection<Vehicle>();

			var vehicle = await connection.Table<Vehicle>()
				.FirstOrDefaultAsync(v => v.Id == vehicleId);
			return vehicle?.IsTirematicsEquipped ?? false;
		}


		/// <summary>
		/// Rows for a depot's untracked inspection vehicle list, with maker and model names and the
		/// inspection limits. The INNER JOIN drops vehicles whose FleetVehicleTypeId has no row,
		/// and the LEFT JOINs leave MakerName or ModelName null when the maker or model is missing.
		/// </summary>
		public async Task<IReadOnlyCollection<UntrackedInspectionVehicleListItem>> GetUntrackedInspectionVehicleListItemsAsync(int depotId)
		{
			var connection = await VerifyTablesAndGetConnection<Vehicle, FleetVehicleType, Maker, Model>();
			var query = $@"SELECT V.Id, Number,
			                         Maker.Name AS 'MakerName',
			                         Model.Name AS 'ModelName',
			                         V.IsTirematicsEquipped,
			                         V.FleetVehicleDefaultId,
			                         FVT.VehicleLayoutId,
                                     V.DepotId,
			                         V.LastInspectionDateTime,
			                         V.WarningLimit,
			                         V.CriticalLimit,
			                         V.MaxPressureMismatch,
			                         V.PressureDiffAcrossAxle
                            FROM Vehicle V
                            INNER JOIN FleetVehicleType FVT ON V.FleetVehicleTypeId = FVT.Id
                            LEFT JOIN Maker ON V.MakerId = Maker.id
                            LEFT JOIN Model ON V.VehicleModelId = Model.Id
                            WHERE DepotId = {depotId} AND V.IsActive = true AND V.IsDeleted = false";
			var vehicles = await connection
				.QueryAsync<UntrackedInspectionVehicleListItem>(query);

			return vehicles;
		}

		/// <summary>
		/// The same projection for one vehicle; null when it is missing, inactive, deleted or has
		/// no fleet vehicle type row.
		/// </summary>
		public async Task<UntrackedInspectionVehicleListItem> GetUntrackedInspectionVehicleListItemAsync(int vehicleId)
		{
			var connection = await VerifyTablesAndGetConnection<Vehicle, FleetVehicleType, Maker, Model>();
			var query = $@"SELECT V.Id, Number,
			                         Maker.Name AS 'MakerName',
			                         Model.Name AS 'ModelName',
			                         V.IsTirematicsEquipped,
			                         V.FleetVehicleDefaultId,
			                         FVT.VehicleLayoutId,
                                     V.DepotId,
			                         V.LastInspectionDateTime,
			                         V.WarningLimit,
			                         V.CriticalLimit,
			                         V.MaxPressureMismatch,
			                         V.PressureDiffAcrossAxle
                            FROM Vehicle V
                            INNER JOIN FleetVehicleType FVT ON V.FleetVehicleTypeId = FVT.Id
                            LEFT JOIN Maker ON V.MakerId = Maker.id
                            LEFT JOIN Model ON V.VehicleModelId = Model.Id
                            WHERE V.Id = {vehicleId} AND V.IsActive = true AND V.IsDeleted = false";
			var vehicles = await connection.QueryAsync<UntrackedInspectionVehicleListItem>(query);
			return vehicles?.FirstOrDefault();
		}

		/// <summary>
		/// Active, non-deleted vehicles among the given Ids; Ids that are not stored are simply
		/// absent from the result.
		/// </summary>
		public async Task<IEnumerable<Vehicle>> GetVehiclesWithIds(params int[] individualVehicleIds)
		{
			var connection = await VerifyTableAndGetConnection<Vehicle>();

			return await connection.Table<Vehicle>()
				.Where(v => v.IsActive && !v.IsDeleted)
				// Enumerable.Contains written out: on an array, newer C# binds .Contains to the span
				// overload, which SQLite-net cannot turn into SQL ("IN (...)").
				.Where(v => Enumerable.Contains(individualVehicleIds, v.Id)).ToListAsync();
		}

		/// <summary>
		/// Searches the fleet's active vehicles by a Number substring, and vehicles must have a
		/// layout row in the given language. In a fleet with IsVehicleTravel = 0, only vehicles of
		/// depotId are searched. With 1, the depot condition is always true because of the join, so
		/// every non-deleted depot of the fleet counts.
		/// </summary>
		public async Task<IEnumerable<Vehicle>> GetVehiclesByFleetWithVehiclesTravelAndNumber(int fleetId, int depotId, string lang, string searchText)
		{
			var connection = await VerifyTablesAndGetConnection<Vehicle, Depot, FleetVehicleType, Fleet, VehicleLayout>();

			var query = $@"SELECT v.* 
                    FROM Vehicle v
                    JOIN FleetVehicleType fvt on fvt.Id = v.FleetVehicleTypeId
                    JOIN Depot d on d.Id = v.DepotId 
	                    AND d.IsDeleted = 0
                    JOIN Fleet f on f.Id = d.FleetId
                        AND f.Id = {fleetId}
                    JOIN VehicleLayout vl on vl.Id = fvt.VehiclelayoutId
	                    AND vl.LanguageCode = ?
                    WHERE v.IsActive = 1
                        AND v.IsDeleted = 0
                        AND 
					    (
						    (f.IsVehicleTravel = 0 AND v.DepotId = {depotId})
						    OR
						    (f.IsVehicleTravel = 1 AND v.DepotId = d.Id) 
					    )
                        AND v.Number like ?
				    ORDER BY v.Number";
			// The text is wrapped as %text% for LIKE, which in SQLite ignores ASCII case by
			// default. A null searchText gives %% and matches every Number that is not null, and a
			// % or _ inside the text acts as a wildcard.
			var searchClause = "%" + searchText + "%";
			var vehicles = await connection.QueryAsync<Vehicle>(query, lang, searchClause);
			return vehicles;
		}
	}
}
