/*
 * Declares queries over scrapped inspections for a fleet and date range, from which depots, tire
 * sizes, end-of-life totals, damage and chart data are derived. Depot, size and life filters are
 * passed as single strings, not lists. Several methods take inspections returned by an earlier
 * query as input, so callers fetch those first and pass them on.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Belvabex.ToolboxTouch.Domain.Model;

namespace Belvabex.ToolboxTouch.Domain.Interfaces.SqlLite
{
    public interface IScrappedInspectionServiceSqlLiteRepository
    {
        /// <summary>
        /// This method and GetScrappedInspectionBasedOnSelectedCriteria are synchronous, unlike the
        /// Task-returning members. Its result has the IEnumerable&lt;ScrappedInspection&gt; shape
        /// the depot and size lookups below accept.
        /// </summary>
        List<ScrappedInspection> GetScrappedInspectionData(int fleetId, DateTime dateFrom, DateTime dateTo);

        Task<List<Depot>> GetAllDepotsByScrappedInspectionAsync(IEnumerable<ScrappedInspection> scrappedInspections);

        Task<List<Size>> GetTireSizesByScrappedInspectionAsync(IEnumerable<ScrappedInspection> scrappedInspections);

        IEnumerable<ScrappedInspection> GetScrappedInspectionBasedOnSelectedCriteria(int fleetId, DateTime dateFrom, DateTime dateTo, string depotIds, string sizeIds, string lifeIds);

        Task<int> GetTotalEndOfLifeTiresAsync(IEnumerable<ScrappedInspection> scrappedInspections, string languageCode);

        Task<Damage> GetDamageByScrappedInspectionDamageId(string languageCode, ScrappedInspection scrappedInspection);

        /// <summary>
        /// Takes a decimal reference pull point on top of the same fleet, date and filter-string
        /// criteria used by GetScrappedInspectionBasedOnSelectedCriteria.
        /// </summary>
        Task<IEnumerable<ScrappedInspectionTreadLossChartData>> GetScrappedTiresWithTreadLossAsync(decimal referencePullPoint, int fleetId, DateTime dateFrom, DateTime dateTo, string depotIds, string sizeIds, string lifeIds);

        Task<IEnumerable<ScrappedInspectionRetreadabilityChartData>> GetRetreadableScrappedTires(int fleetId, DateTime dateFrom, DateTime dateTo, string depotIds, string sizeIds, string lifeIds);
    }
}
