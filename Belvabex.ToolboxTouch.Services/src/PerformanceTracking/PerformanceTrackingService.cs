/*
 * Serves performance-tracking data for vehicles and tires, passing most calls straight to the
 * SQLite repository. GetPerformanceTrackingStatus adds the remaining tread depth from the tire's
 * newest inspection onto the repository's status object. CheckOdometerSaveEligibility merges the
 * repository's separate mileage and hours checks into one result. No state is kept between calls
 * beyond the injected dependencies.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services.PerformanceTracking;
using Belvabex.ToolboxTouch.Domain.Model.Interfaces.Tires;
using Belvabex.ToolboxTouch.Domain.PerformanceTracking.Args;
using Belvabex.ToolboxTouch.Domain.PerformanceTracking.Interfaces.Sqlite;
using Belvabex.ToolboxTouch.Domain.PerformanceTracking.Model;
using Belvabex.ToolboxTouch.Domain.PerformanceTracking.Result;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using System;

namespace Belvabex.ToolboxTouch.Services.PerformanceTracking
{
    public class PerformanceTrackingService : IPerformanceTrackingService
    {
        private readonly IPerformanceTrackingSqliteRepository performanceTrackingSqliteRepository;
        private readonly IResourceLoader resourceLoader;

        public PerformanceTrackingService(IPerformanceTrackingSqliteRepository performanceTrackingSqliteRepository, IResourceLoader resourceLoader)
        {
            this.performanceTrackingSqliteRepository = performanceTrackingSqliteRepository;
            this.resourceLoader = resourceLoader;
        }

        public Task<bool> VehicleHasPerformanceTrackedTires(int vehicleId)
        {
            return performanceTrackingSqliteRepository.VehicleHasPerformanceTrackedTires(vehicleId);
        }

        /// <summary>
        /// Fetches the status for one mounting position and, when a tracked tire exists, fills
        /// LastInspectionRTD on that same object before returning it.
        /// </summary>
        public async Task<PerformanceTrackingStatusResult> GetPerformanceTrackingStatus(int vehicleId, string mountingPositionCode)
        {
            var performanceTrackingStatus = await performanceTrackingSqliteRepository.GetPerformanceTrackingStatus(vehicleId, mountingPositionCode);

            // A missing status or NotStarted (no tracked tire) is passed back as is, without the
            // history lookup below.
            if (performanceTrackingStatus == null || performanceTrackingStatus.Status == PerformanceTrackingStatus.NotStarted)
            {
                return performanceTrackingStatus;
            }

            // Loads every recorded inspection of the tracked tire so the newest can be picked.
            var lastInspectionHistory = await performanceTrackingSqliteRepository.GetTirePerformanceHistoryByPerformanceTrackingTireId(performanceTrackingStatus.Tire.Id);

            // The entry with the latest DateValue supplies the RTD; with no history,
            // FirstOrDefault gives null and LastInspectionRTD ends up null.
            performanceTrackingStatus.LastInspectionRTD = lastInspectionHistory.OrderByDescending(x => x.DateValue).FirstOrDefault()?.RTDValue;

            return performanceTrackingStatus;
        }
        
        /// <summary>
        /// Hands the whole batch to the repository in one call and returns its success flag.
        /// </summary>
        public Task<bool> SavePerformanceTrackingTires(IEnumerable<PerformanceTrackingTire> tires)
        {
            return performanceTrackingSqliteRepository.SavePerformanceTrackingTire(tires);
        }
 
        public Task<bool> SavePerformanceTrackingInspections(IEnumerable<PerformanceTrackingInspectionSaveArgs> args)
        {
            return performanceTrackingSqliteRepository.SavePerformanceTrackingInspections(args);
        }
 
        /// <summary>
        /// Both checks are awaited one after the other before any decision, so both queries always
        /// run.
        /// </summary>
        public async Task<PerformanceTrackingOdometerSaveEligibility> CheckOdometerSaveEligibility(PerformanceTrackingOdometerReading odometer)
        {
            var isValidMileage = await performanceTrackingSqliteRepository.CheckOdometerMileageSaveEligibility(odometer);
            var isValidHours = await performanceTrackingSqliteRepository.CheckOdometerHoursSaveEligibility(odometer);
            // The combined failure must be tested first, or a reading failing both checks would be
            // reported as a mileage-only failure. With valid mileage but invalid hours, the result
            // is HoursMustBeGreaterThanPrevious.
            if (!isValidHours && !isValidMileage)
            {
                return PerformanceTrackingOdometerSaveEligibility.MileageAndHoursMustBeGreaterThanPrevious;
            }
            if (!isValidMileage)
            {
                return PerformanceTrackingOdometerSaveEligibility.MileageMustBeGreaterThanPrevious; 
            }
            if (!isValidHours)
            {
                return PerformanceTrackingOdometerSaveEligibility.HoursMustBeGreaterThanPrevious;
            }
            return PerformanceTrackingOdometerSaveEligibility.Eligible;
        }

        /// <summary>
        /// Passes straight through; the repository decides which reading counts as today's and what
        /// the default is.
        /// </summary>
        public Task<PerformanceTrackingOdometerReading> GetOdometerForTodayOrDefault(int vehicleId)
        {
            return performanceTrackingSqliteRepository.GetOdometerForTodayOrDefault(vehicleId);
        }

        public Task<bool> SavePerformanceTrackingOdometerReading(PerformanceTrackingOdometerReading odometerReading)
        {
            return performanceTrackingSqliteRepository.SavePerformanceTrackingOdometerReading(odometerReading);
        }
        
        /// <summary>
        /// Returns the repository's product info for the tracked tire unchanged.
        /// </summary>
        public async Task<ITireProductInfo> GetPerformanceTrackedTireProductInfo(int performancetrackingTireId)
        {
            var tireProductInfo = await performanceTrackingSqliteRepository.PopulateTireProductInfo(performancetrackingTireId);

            return tireProductInfo;
        }

        /// <summary>
        /// Returns the history list in whatever order the repository gives it, with no sorting
        /// here.
        /// </summary>
        public async Task<List<TirePerformanceHistory>> GetPerformanceTrackingHistoryByTireId(int tireId)
        {
            var performanceTrackingHistories = await performanceTrackingSqliteRepository.GetTirePerformanceHistoryByPerformanceTrackingTireId(tireId);

            return performanceTrackingHistories;
        }
    }
}
