/*
 * Builds the figures for a scrapped-tire inspection report from a SQLite-backed repository. It
 * loads inspections for a fleet and date range, derives filter choices (depots, tire sizes, tire
 * lives), and counts retreadable, regrooved and non-zero-life tires. Filter selections pass
 * through private helpers that turn each choice into an id string, with an "ALL" entry swapped for
 * its aggregated id string, before repository queries run. For the end-of-life chart, damage names
 * and codes are written onto the inspections, the inspections are grouped by damage code, and each
 * group count becomes a rounded percentage of the sample size.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Belvabex.ToolboxTouch.Domain.Helpers;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Interfaces.SqlLite;
using Belvabex.ToolboxTouch.Domain.Model;

namespace Belvabex.ToolboxTouch.Services
{
    public class ScrappedInspectionReportService : IScrappedInspectionReportService
    {
        /// <summary>
        /// Only dependency and only state; every data access in this service goes through it.
        /// </summary>
        private readonly IScrappedInspectionServiceSqlLiteRepository scrappedInspectionServiceSqlLiteRepository;

        public ScrappedInspectionReportService(IScrappedInspectionServiceSqlLiteRepository scrappedInspectionServiceSqlLiteRepository)
        {
            this.scrappedInspectionServiceSqlLiteRepository = scrappedInspectionServiceSqlLiteRepository;
        }

        /// <summary>
        /// Passes the fleet and date range straight to the repository with no filtering here.
        /// </summary>
        public List<ScrappedInspection> GetScrappedInspectionData(int fleetId, DateTime dateFrom, DateTime dateTo)
        {
            return scrappedInspectionServiceSqlLiteRepository.GetScrappedInspectionData(fleetId, dateFrom, dateTo);
        }

        public async Task<List<Depot>> GetAllDepotsByScrappedInspectionAsync(IEnumerable<ScrappedInspection> scrappedInspections)
        {
            return await scrappedInspectionServiceSqlLiteRepository.GetAllDepotsByScrappedInspectionAsync(scrappedInspections);
        }

        public async Task<List<Size>> GetTireSizesByScrappedInspectionAsync(IEnumerable<ScrappedInspection> scrappedInspections)
        {
            return await scrappedInspectionServiceSqlLiteRepository.GetTireSizesByScrappedInspectionAsync(scrappedInspections);
        }

        /// <summary>
        /// Runs synchronously, working in memory on the given inspections. A null Life counts as 0,
        /// and values are sorted and de-duplicated, so lives 2, null, 1, 2 give 0, 1, 2. Life 1
        /// becomes display text "1" and query text "1.0".
        /// </summary>
        public List<ScrappedInspectionReportTireLife> GetTireLifeByScrappedInspectionAsync(IEnumerable<ScrappedInspection> scrappedInspections)
        {
            var tireLives = new List<ScrappedInspectionReportTireLife>();
            var groupedTireLives = scrappedInspections
                                   .Select(s => s.Life.GetValueOrDefault())
                                   .OrderBy(s => s)
                                   .Distinct().ToList();

            foreach (var groupedTireLife in groupedTireLives)
            {
                var tireLife = (double)groupedTireLife;
                tireLives.Add(new ScrappedInspectionReportTireLife()
                {
                    LifeForDisplay = tireLife.ToString("0"),
                    LifeForQuery = tireLife.ToString("0.0")
                });
            }

            return tireLives;
        }

        /// <summary>
        /// Turns each selected filter into an id string, then lets the repository apply all filters
        /// in one query.
        /// </summary>
        public IEnumerable<ScrappedInspection> GetScrappedInspectionBasedOnSelectedCriteria(int fleetId, Depot depot, Size size, ScrappedInspectionReportTireLife life, DateTime dateFrom, DateTime dateTo)
        {
            var depotIds = GetSelectedDepotIds(depot);
            var tireSizeIds = GetSelectedTireSizeIds(size);
            var tireLifeIds = GetSelectedTireLifeIds(life);

            return scrappedInspectionServiceSqlLiteRepository.GetScrappedInspectionBasedOnSelectedCriteria(fleetId, dateFrom, dateTo, depotIds, tireSizeIds, tireLifeIds);
        }

        /// <summary>
        /// A null Life reads as 0, so those inspections are not counted.
        /// </summary>
        public int GetTotalTiresWithLifeLargerThanZero(IEnumerable<ScrappedInspection> scrappedInspections)
        {
            return scrappedInspections.Count(s => s.Life.GetValueOrDefault() > 0);
        }

        public int GetTotalRetreadableTires(IEnumerable<ScrappedInspection> scrappedInspections)
        {
            // A null flag counts as not retreadable; the regroove count below treats null the same
            // way.
            return scrappedInspections.Count(s => s.IsRetreadable.GetValueOrDefault());
        }

        public int GetTotalRegrooveTires(IEnumerable<ScrappedInspection> scrappedInspections)
        {
            return scrappedInspections.Count(s => s.IsRegrooved.GetValueOrDefault());
        }

        /// <summary>
        /// The language code is passed on so the repository can resolve language-dependent damage
        /// data.
        /// </summary>
        public async Task<int> GetTotalEndOfLifeTiresAsync(IEnumerable<ScrappedInspection> scrappedInspections, string languageCode)
        {
            return await scrappedInspectionServiceSqlLiteRepository.GetTotalEndOfLifeTiresAsync(scrappedInspections, languageCode);
        }

        private string GetSelectedDepotIds(Depot selectedDepot)
        {
            // The check ignores case, so "All" or "all" also pick the aggregated ids instead of
            // the single Id.
            if (selectedDepot.Name.ToUpperInvariant() == "ALL")
            {
                return selectedDepot.AllDepotIds;
            }

            return selectedDepot.Id.ToString();
        }

        private string GetSelectedTireSizeIds(Size selectedTireSize)
        {
            // Same "ALL" rule as for depots, returning the size's aggregated tire ids.
            if (selectedTireSize.Name.ToUpperInvariant() == "ALL")
            {
                return selectedTireSize.AllTireIds;
            }

            return selectedTireSize.Id.ToString();
        }

        private string GetSelectedTireLifeIds(ScrappedInspectionReportTireLife selectedTireLife)
        {
            if (selectedTireLife.LifeForDisplay.ToUpperInvariant() == "ALL")
            {
                return selectedTireLife.AllTireLivesForSqlLiteQuery;
            }

            // For a single life this returns the display text, e.g. "1", not the "1.0" query form.
            return selectedTireLife.LifeForDisplay;
        }

        public async Task<IEnumerable<ScrappedInspectionEndOfLifeChartData>> GetEndOfLifeChartDataAsync(int tireSampleSize, List<ScrappedInspection> scrappedInspections, string languageCode)
        {
            // Returns an empty list when IsNull flags the list or it has no items.
            if (!scrappedInspections.IsNull() && scrappedInspections.Count() > 0)
            {
                // Mutates the caller's inspections in place, with one awaited lookup per
                // inspection that has a DamageId. When the id is null or no damage is found,
                // DamageName and DamageCode keep their earlier values, so such inspections group
                // under whatever code they already had.
                foreach (var scrappedInspection in scrappedInspections)
                {
                    if (scrappedInspection.DamageId != null)
                    {
                        var damage = await scrappedInspectionServiceSqlLiteRepository.GetDamageByScrappedInspectionDamageId(languageCode, scrappedInspection);

                        if (damage != null)
                        {
                            scrappedInspection.DamageName = damage.Name;
                            scrappedInspection.DamageCode = damage.Code;
                        }
                    }
                }

                // DamageStatistics and TotalTireCount both start as the group's count. Only
                // DamageStatistics is turned into a percentage later, so TotalTireCount keeps the
                // raw count. The category name comes from the first inspection in the group.
                var endOfLifeChartData = scrappedInspections
                                    .GroupBy(si => si.DamageCode)
                                    .Select(damageGroup => new ScrappedInspectionEndOfLifeChartData()
                                    {
                                        DamageCategory = damageGroup.Select(s => s.DamageName).FirstOrDefault(),
                                        DamageStatistics = damageGroup.Count(),
                                        DamageCode = damageGroup.Key,
                                        TotalTireCount = damageGroup.Count()
                                    });

                // ToList materialises the groups so the percentage step can update the same
                // objects it returns.
                return CalculatePercentageOfEndOfLifeChartData(tireSampleSize, endOfLifeChartData.ToList());
            }

            return new List<ScrappedInspectionEndOfLifeChartData>();
        }

        private IEnumerable<ScrappedInspectionEndOfLifeChartData> CalculatePercentageOfEndOfLifeChartData(int tireSampleSize, List<ScrappedInspectionEndOfLifeChartData> endOfLifeChartData)
        {
            foreach (var inspection in endOfLifeChartData)
            {
                // Converts a group count to a percentage of the sample size. For example, 1 tire
                // out of 8 gives 12.5. Math.Round rounds half to even by default, so 12.5 becomes
                // 12.
                inspection.DamageStatistics = Convert.ToDouble(Convert.ToDouble(inspection.DamageStatistics) / Convert.ToDouble(tireSampleSize)) * 100;
                inspection.DamageStatistics = Math.Round(inspection.DamageStatistics, 0);
                inspection.DamageStatisticsForDisplay = inspection.DamageStatistics.ToPercentageString();
            }

            // Passes DamageStatistics and 10 to TakeByLargestValue, then orders the result
            // ascending by percentage.
            return endOfLifeChartData.TakeByLargestValue(s => s.DamageStatistics, 10).OrderBy(s => s.DamageStatistics);
        }

        /// <summary>
        /// Uses the same filter conversion as the other criteria queries and forwards
        /// referencePullPoint to the repository unchanged.
        /// </summary>
        public async Task<IEnumerable<ScrappedInspectionTreadLossChartData>> GetScrappedTiresWithTreadLossAsync(decimal referencePullPoint, int fleetId, Depot depot, Size size, ScrappedInspectionReportTireLife life, DateTime dateFrom, DateTime dateTo)
        {
            var depotIds = GetSelectedDepotIds(depot);
            var tireSizeIds = GetSelectedTireSizeIds(size);
            var tireLifeIds = GetSelectedTireLifeIds(life);

            return await scrappedInspectionServiceSqlLiteRepository.GetScrappedTiresWithTreadLossAsync(referencePullPoint, fleetId, dateFrom, dateTo, depotIds, tireSizeIds, tireLifeIds);
        }

        /// <summary>
        /// Builds the same three filter strings and leaves the retreadability grouping to the
        /// repository.
        /// </summary>
        public async Task<IEnumerable<ScrappedInspectionRetreadabilityChartData>> GetRetreadableScrappedTires(int fleetId, Depot depot, Size size, ScrappedInspectionReportTireLife life, DateTime dateFrom, DateTime dateTo)
        {
            var depotIds = GetSelectedDepotIds(depot);
            var tireSizeIds = GetSelectedTireSizeIds(size);
            var tireLifeIds = GetSelectedTireLifeIds(life);

            return await scrappedInspectionServiceSqlLiteRepository.GetRetreadableScrappedTires(fleetId, dateFrom, dateTo, depotIds, tireSizeIds, tireLifeIds);
        }
    }
}
