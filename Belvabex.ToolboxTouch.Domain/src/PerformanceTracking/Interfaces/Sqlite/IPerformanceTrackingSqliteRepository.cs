/*
 * Asynchronous data-access contract for tire performance tracking, keyed by vehicle id, mounting
 * position code or performance tracking tire id. It covers whether a vehicle has tracked tires and
 * each position's tracking status, and saving tires, inspections and odometer readings. It also
 * covers mileage and hours eligibility checks for odometer readings, today's odometer reading, and
 * tire product info and performance history. Save methods report their outcome as a bool rather
 * than a detailed result.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Belvabex.ToolboxTouch.Domain.Model.Interfaces.Tires;
using Belvabex.ToolboxTouch.Domain.PerformanceTracking.Args;
using Belvabex.ToolboxTouch.Domain.PerformanceTracking.Model;
using Belvabex.ToolboxTouch.Domain.PerformanceTracking.Result;

namespace Belvabex.ToolboxTouch.Domain.PerformanceTracking.Interfaces.Sqlite
{
    public interface IPerformanceTrackingSqliteRepository
    {
        Task<bool> VehicleHasPerformanceTrackedTires(int vehicleId);

        Task<PerformanceTrackingStatusResult> GetPerformanceTrackingStatus(int vehicleId, string mountingPositionCode);

        Task<bool> SavePerformanceTrackingTire(IEnumerable<PerformanceTrackingTire> tires);

        Task<bool> SavePerformanceTrackingInspections(
            IEnumerable<PerformanceTrackingInspectionSaveArgs> args);

        /// <summary>
        /// Mileage and hours eligibility are separate calls, each returning only a bool for the
        /// same reading.
        /// </summary>
        Task<bool> CheckOdometerMileageSaveEligibility(PerformanceTrackingOdometerReading odometer);

        Task<bool> CheckOdometerHoursSaveEligibility(PerformanceTrackingOdometerReading odometer);

        Task<PerformanceTrackingOdometerReading> GetOdometerForTodayOrDefault(int vehicleId);

        Task<bool> SavePerformanceTrackingOdometerReading(PerformanceTrackingOdometerReading odometerReading);

        Task<PerformanceTrackingTire> GetPerformanceTrackingTire(int performanceTrackingTireId);

        Task<ITireProductInfo> PopulateTireProductInfo(int performancetrackingTireId);

        Task DeletePerformanceTrackingInspectionDetailsByInspectionDetailId(int inspectionDetailId);

        /// <summary>
        /// Returns a named tuple whose hours and mileage flags may each be null as well as true or
        /// false.
        /// </summary>
        Task<(bool? vehicleTrackHours, bool? vehicleTrackMileage)> GetVehicleTrackByStatus(int vehicleId);

        Task<List<TirePerformanceHistory>> GetTirePerformanceHistoryByPerformanceTrackingTireId(
            int performanceTrackingTireId);
    }
}
