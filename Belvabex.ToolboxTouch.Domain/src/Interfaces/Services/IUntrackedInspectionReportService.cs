/*
 * Declares the report contract for untracked inspections. Its parameters chain together: the
 * inspection list from the fleet and date-range query feeds the depot lookup, and that list plus
 * chosen depot ids feeds the vehicle lookup. The UntrackedInspectionDetailsReport sequences from
 * the search members feed the calculation members.
 */
using System;
using System.Collections.Generic;
using Belvabex.ToolboxTouch.Domain.Model;
using System.Threading.Tasks;

namespace Belvabex.ToolboxTouch.Domain.Interfaces.Services
{
    public interface IUntrackedInspectionReportService
    {
        Task<List<UntrackedInspection>> GetUntrackedInspectionAsync(int fleetId, DateTime fromDate, DateTime ToDate);
        Task<List<Depot>> GetAllDepotsByUntrackedInspectionAsync(IEnumerable<UntrackedInspection> untrackedInspection);
        Task<List<Vehicle>> GetAllVehicleByDepotAsync(IEnumerable<UntrackedInspection> untrackedInspection, int fleetId, List<int> depotIds);
        /// <summary>
        /// Both search members take the same parameters and return a plain IEnumerable rather than
        /// a Task, so they are not awaited, unlike the three lookups above.
        /// </summary>
        IEnumerable<UntrackedInspectionDetailsReport> GetUntrackedInspectionsBasedOnSearchCertira(int fleetId, Depot selectedDepot, Vehicle selectedVehicle, DateTime fromDate, DateTime toDate, string languageCode);
        IEnumerable<UntrackedInspectionDetailsReport> GetUntrackedInspectionTireCount(int fleetId, Depot selectedDepot, Vehicle selectedVehicle, DateTime fromDate, DateTime toDate, string languageCode);
        /// <summary>
        /// CalculateCabPercentage and CalculateExtValvePrecentage return double while
        /// CalculateStarRating returns decimal, so callers combining them need a conversion.
        /// </summary>
        double CalculateCabPercentage(IEnumerable<UntrackedInspectionDetailsReport> untrackedInspectionDetailsReports);
        double CalculateExtValvePrecentage(IEnumerable<UntrackedInspectionDetailsReport> untrackedInspectionDetailReports);
        decimal CalculateStarRating(IEnumerable<UntrackedInspectionDetailsReport> untrackedInspectionDetailsReport);
        /// <summary>
        /// The only awaitable calculation; its tuple holds the DamageChartData list in Item1 and
        /// two doubles in Item2 and Item3, which the signature leaves unnamed.
        /// </summary>
        Task<Tuple<List<DamageChartData>, double, double>> CalculateDamagePrecentage(IEnumerable<UntrackedInspectionDetailsReport> untrackedInspectionDetailReport, string languageCode);
    }
}
