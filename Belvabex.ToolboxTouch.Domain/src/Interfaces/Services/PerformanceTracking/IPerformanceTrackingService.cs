/*
 * Contract for tracking tire performance on a vehicle. It reports whether a vehicle has tracked
 * tires and gives the status for each mounting position. It saves tires, inspections and odometer
 * readings, and returns product info and history for one tracked tire. Every member is
 * asynchronous.
 */
namespace Belvabex.ToolboxTouch.Domain.Interfaces.Services.PerformanceTracking;

using Belvabex.ToolboxTouch.Domain.PerformanceTracking.Args;
using Belvabex.ToolboxTouch.Domain.PerformanceTracking.Model;
using Belvabex.ToolboxTouch.Domain.PerformanceTracking.Result;
using System.Collections.Generic;
using Model.Interfaces.Tires;
using System.Threading.Tasks;

public interface IPerformanceTrackingService
{
    Task<bool> VehicleHasPerformanceTrackedTires(int vehicleId);

    Task<PerformanceTrackingStatusResult> GetPerformanceTrackingStatus(int vehicleId, string mountingPositionCode);

    Task<bool> SavePerformanceTrackingTires(IEnumerable<PerformanceTrackingTire> tire);

    Task<bool> SavePerformanceTrackingInspections(IEnumerable<PerformanceTrackingInspectionSaveArgs> args);

    /// <summary>
    /// Gives an eligibility result for an odometer reading. This is separate from
    /// SavePerformanceTrackingOdometerReading, which only reports success as a bool.
    /// </summary>
    Task<PerformanceTrackingOdometerSaveEligibility> CheckOdometerSaveEligibility(PerformanceTrackingOdometerReading odometer);

    Task<PerformanceTrackingOdometerReading> GetOdometerForTodayOrDefault(int vehicleId);

    Task<bool> SavePerformanceTrackingOdometerReading(PerformanceTrackingOdometerReading odometerReading);

    Task<ITireProductInfo> GetPerformanceTrackedTireProductInfo(int performanceTrackingTireId);

    Task<List<TirePerformanceHistory>> GetPerformanceTrackingHistoryByTireId(int performanceTrackingTireId);
}
