/*
 * Declares queries and aggregates for scrapped-tire inspections: fetching inspections for a fleet
 * and date range, deriving filter options (depots, sizes, tire lives) from a set of inspections,
 * counting tires by category, and producing chart data. Data retrieval and most counts are
 * synchronous, while the depot and size lookups, the end-of-life count and the chart queries
 * return Tasks.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Belvabex.ToolboxTouch.Domain.Model;

namespace Belvabex.ToolboxTouch.Domain.Interfaces.Services
{
    public interface IScrappedInspectionReportService
    {
        List<ScrappedInspection> GetScrappedInspectionData(int fleetId, DateTime dateFrom, DateTime dateTo);

        Task<List<Depot>> GetAllDepotsByScrappedInspectionAsync(IEnumerable<ScrappedInspection> scrappedInspections);

        Task<List<Size>> GetTireSizesByScrappedInspectionAsync(IEnumerable<ScrappedInspection> scrappedInspections);

        /// <summary>
        /// Returns its list directly rather than a Task, so callers do not await it.
        /// </summary>
        List<ScrappedInspectionReportTireLife> GetTireLifeByScrappedInspectionAsync(IEnumerable<ScrappedInspection> scrappedInspections);

        IEnumerable<ScrappedInspection> GetScrappedInspectionBasedOnSelectedCriteria(int fleetId, Depot depot, Size size, ScrappedInspectionReportTireLife life, DateTime dateFrom, DateTime dateTo);

        int GetTotalTiresWithLifeLargerThanZero(IEnumerable<ScrappedInspection> scrappedInspections);

        int GetTotalRetreadableTires(IEnumerable<ScrappedInspection> scrappedInspections);

        int GetTotalRegrooveTires(IEnumerable<ScrappedInspection> scrappedInspections);

        Task<int> GetTotalEndOfLifeTiresAsync(IEnumerable<ScrappedInspection> scrappedInspections, string languageCode);

        Task<IEnumerable<ScrappedInspectionEndOfLifeChartData>> GetEndOfLifeChartDataAsync(int tireSampleSize, List<ScrappedInspection> scrappedInspections, string languageCode);

        /// <summary>
        /// Takes the same filters as GetScrappedInspectionBasedOnSelectedCriteria plus a
        /// referencePullPoint, rather than a prepared list of inspections.
        /// </summary>
        Task<IEnumerable<ScrappedInspectionTreadLossChartData>> GetScrappedTiresWithTreadLossAsync(decimal referencePullPoint, int fleetId, Depot depot, Size size, ScrappedInspectionReportTireLife life, DateTime dateFrom, DateTime dateTo);

        Task<IEnumerable<ScrappedInspectionRetreadabilityChartData>> GetRetreadableScrappedTires(int fleetId, Depot depot, Size size, ScrappedInspectionReportTireLife life, DateTime dateFrom, DateTime dateTo);
    }
}
