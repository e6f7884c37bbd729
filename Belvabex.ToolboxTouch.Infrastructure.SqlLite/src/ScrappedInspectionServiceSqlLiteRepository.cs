/*
 * Queries scrapped tire inspections for a fleet, plus the depots, tire sizes, damage entries and
 * chart aggregates derived from them. Filter criteria arrive as comma-separated id strings, which
 * ToNumberList reduces to parsed numbers before they are placed in SQL IN lists. Each method first
 * calls VerifyTableAndGetConnection or VerifyTablesAndGetConnection for the tables it reads, then
 * runs raw SQL or a table query, and several then keep only rows whose inspection falls on a
 * calendar day from dateFrom to dateTo. Collections of ScrappedInspection returned here can be
 * passed to the methods that take them, such as the depot, size and end-of-life lookups.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Belvabex.ToolboxTouch.Domain.Interfaces.SqlLite;
using Belvabex.ToolboxTouch.Domain.Model;

namespace Belvabex.ToolboxTouch.Infrastructure.SqlLite
{
    public class ScrappedInspectionServiceSqlLiteRepository : BaseSqlLiteRepository, IScrappedInspectionServiceSqlLiteRepository
    {
        public List<ScrappedInspection> GetScrappedInspectionData(int fleetId, DateTime dateFrom, DateTime dateTo)
        {
            // Synchronous method: .Result blocks the calling thread until the connection and the
            // query finish.
            var db = VerifyTableAndGetConnection<ScrappedInspection>().Result;

            // Only the fleet is filtered in SQL; the date range is applied in memory below.
            string query = $@"select * from ScrappedInspection
								where FleetId = {fleetId}";

            var scrappedInspections = db.QueryAsync<ScrappedInspection>(query).Result;

            if (scrappedInspections.Any())
            {
                // Only the Date parts are compared and both ends are inclusive, e.g. dateTo at 10
                // Mar 08:00 still keeps an inspection at 10 Mar 23:59.
                scrappedInspections =
                    scrappedInspections
                        .Where(list => list.InspectionDateTime.Value.Date >= dateFrom.Date && list.InspectionDateTime.Value.Date <= dateTo.Date).ToList();
            }

            return scrappedInspections;
        }

        public async Task<List<Depot>> GetAllDepotsByScrappedInspectionAsync(IEnumerable<ScrappedInspection> scrappedInspections)
        {
            var depotsFromScrappedinspection = new List<Depot>();

            // Distinct ensures each depot is fetched once even when many inspections share it.
            var depotIds = scrappedInspections.Select(s => s.FleetDepotId).Distinct();

            var connection = await VerifyTableAndGetConnection<Depot>();

            foreach(var depotId in depotIds)
            {
                // One query per depot id, in the order the ids appear; an id with no Depot row
                // adds a null entry, since FirstOrDefaultAsync yields null.
                depotsFromScrappedinspection.Add(await connection.Table<Depot>().Where(d => d.Id == depotId).FirstOrDefaultAsync());
            }

            return depotsFromScrappedinspection;
        }

        public async Task<List<Size>> GetTireSizesByScrappedInspectionAsync(IEnumerable<ScrappedInspection> scrappedInspections)
        {

            var fleetNewTireIds = scrappedInspections.Select(s => s.FleetNewTireId).Distinct();
            var fleetNewTireIdsString = string.Join(",", fleetNewTireIds.Select(i => i.ToString()));

            // Walks inspection to FleetNewTire to NewtireProduct to Size, and distinct s.* returns
            // each size once however many inspections share it.
            var query = $@"select distinct s.* from ScrappedInspection si
							inner join FleetNewTire fnt on si.FleetNewTireId = fnt.Id
							inner join NewtireProduct ntp on fnt.NewtireProductId = ntp.id
							inner join Size s on ntp.sizeId = s.id
							where si.FleetNewTireId in ({fleetNewTireIdsString})";
            var connection = await VerifyTablesAndGetConnection<ScrappedInspection, FleetNewTire, NewTireProduct, Size>();
            return await connection.QueryAsync<Size>(query);
        }

        public IEnumerable<ScrappedInspection> GetScrappedInspectionBasedOnSelectedCriteria(int fleetId, DateTime dateFrom, DateTime dateTo, string depotIds, string sizeIds, string lifeIds)
        {
            string zerolife = string.Empty;
            // When lifeIds contains "0", rows whose Life is null are accepted too, so a missing
            // Life counts with life 0.
            if (lifeIds.Contains("0") || lifeIds.Contains("0.0"))
            {
                zerolife = " or Life is null ";
            }
            // Every list goes through ToNumberList, so only parsed numbers reach the IN clauses;
            // an empty or null list yields "in ()".
            string query = $@"select distinct si.* from ScrappedInspection si
							inner join FleetNewTire fnt on si.FleetNewTireId = fnt.Id
							inner join NewtireProduct ntp on fnt.NewtireProductId = ntp.id
							inner join Size s on ntp.sizeId = s.id
							where si.FleetId = {fleetId} and ntp.sizeId in ({ToNumberList(sizeIds)}) and si.FleetDepotId in ({ToNumberList(depotIds)}) and (Life in ({ToNumberList(lifeIds)}) {zerolife})
							";
            var connection = VerifyTablesAndGetConnection<ScrappedInspection, FleetNewTire, NewTireProduct, Size>().Result;
            var scrappedInspections = connection.QueryAsync<ScrappedInspection>(query).Result;

            if (scrappedInspections.Any())
            {
                scrappedInspections =
                    scrappedInspections
                        .Where(list => list.InspectionDateTime.Value.Date >= dateFrom.Date && list.InspectionDateTime.Value.Date <= dateTo.Date).ToList();
            }

            return scrappedInspections;
        }

        public async Task<int> GetTotalEndOfLifeTiresAsync(IEnumerable<ScrappedInspection> scrappedInspections, string languageCode)
        {
            // The damage id is looked up by its code and language, because the same code has a row
            // per language.
            var getDamageIdQuery = @"select id from damage
									where code = 'END' and languagecode = ?";

            var connection = await VerifyTableAndGetConnection<Damage>();
            var damageId = await connection.ExecuteScalarAsync<int>(getDamageIdQuery, languageCode);

            // Counting happens in memory over the inspections passed in, not in SQL.
            return scrappedInspections.Count(s => s.DamageId == damageId);
        }

        public async Task<Damage> GetDamageByScrappedInspectionDamageId(string languageCode, ScrappedInspection scrappedInspection)
        {
            var connection = await VerifyTableAndGetConnection<Damage>();

            // Both the id and the language must match, so the returned entry is in the requested
            // language; no match gives null.
            return await connection.Table<Damage>().Where(d => d.Id == scrappedInspection.DamageId.Value && d.LanguageCode == languageCode).FirstOrDefaultAsync();
        }
        public async Task<IEnumerable<ScrappedInspectionTreadLossChartData>> GetScrappedTiresWithTreadLossAsync(decimal referencePullPoint, int fleetId, DateTime dateFrom, DateTime dateTo, string depotIds, string sizeIds, string lifeIds)
        {
            // Grouping is by product name, so TotalTireCount counts inspections per product; the
            // non-aggregated columns such as Life, RTD1-RTD4 and InspectionDateTime come from one
            // row of each group, as SQLite does for bare columns.
            var query = $@"select distinct 
							fnt.ProductName as NewTireProductNameCategory,
							ntp.OTD as NewTireProductOTD,
							rp.OTD as FleetRetreadOTD,
                            count(*) As TotalTireCount,
							si.FleetRetreadId as FleetRetreadId,
							si.Life,
							si.RTD1, 
							si.RTD2, 
							si.RTD3, 
							si.RTD4,
                            si.InspectionDateTime
							from ScrappedInspection si
							inner join FleetNewTire fnt on si.FleetNewTireId = fnt.Id
							inner join NewtireProduct ntp on fnt.NewtireProductId = ntp.id
							left join FleetRetread fr on fr.id = si.FleetRetreadId
							left join RetreadProduct rp on rp.Id = fr.RetreadProductId
							inner join Size s on ntp.sizeId = s.id
							where si.FleetId = {fleetId} and ntp.sizeId in ({ToNumberList(sizeIds)}) and si.FleetDepotId in ({ToNumberList(depotIds)}) and (Life in ({ToNumberList(lifeIds)}) or Life is null)
							and si.InspectionDateTime >= ? and si.InspectionDateTime < ?
							and (ntp.OTD is not null and ntp.OTD > {referencePullPoint.ToString(CultureInfo.InvariantCulture)}) group by fnt.ProductName";

            // Size is joined in the query but verified by the separate call below, whose returned
            // connection is not used.
            var connection = await VerifyTablesAndGetConnection<ScrappedInspection, FleetNewTire, NewTireProduct, FleetRetread, RetreadProduct>();
            await VerifyTableAndGetConnection<Size>();
            // The ? parameters bind to dateFrom.Date and the day after dateTo.Date, e.g. dateTo 10
            // Mar gives "< 11 Mar 00:00", which covers all of 10 Mar.
            var scrappedInspectionTreadLossChartDatas = await connection.QueryAsync<ScrappedInspectionTreadLossChartData>(query, dateFrom.Date, dateTo.Date.AddDays(1));

            // The date range is applied in SQL before grouping; this keeps the calendar-day check
            // on the InspectionDateTime each grouped row carries.
            if (scrappedInspectionTreadLossChartDatas.Any())
            {
                scrappedInspectionTreadLossChartDatas =
                    scrappedInspectionTreadLossChartDatas
                        .Where(list => list.InspectionDateTime.Date >= dateFrom.Date && list.InspectionDateTime.Date <= dateTo.Date).ToList();
            }

            return scrappedInspectionTreadLossChartDatas;
        }
        public async Task<IEnumerable<ScrappedInspectionRetreadabilityChartData>> GetRetreadableScrappedTires(int fleetId, DateTime dateFrom, DateTime dateTo, string depotIds, string sizeIds, string lifeIds)
        {
            // AverageRetreadabilityPercentage is SUM(Life)/count(*); if Life is stored as integers
            // SQLite divides as integers, e.g. lives 1, 2, 2 give 5/3 = 1. Unlike the tread-loss
            // query, rows with a null Life are not added here.
            var query = $@"select 
							fnt.ProductName as NewTireProductName,
							SUM(si.Life) as TotalLife,
							count(*) as TotalTireCount,
							(SUM(si.Life) / count(*)) as AverageRetreadabilityPercentage,
                            si.inspectiondatetime
							from ScrappedInspection si
							inner join FleetNewTire fnt on si.FleetNewTireId = fnt.Id
							inner join NewtireProduct ntp on fnt.NewtireProductId = ntp.id
							inner join Size s on ntp.sizeId = s.id
							where si.FleetId = {fleetId} and ntp.sizeId in ({ToNumberList(sizeIds)}) and si.FleetDepotId in ({ToNumberList(depotIds)}) and (Life in ({ToNumberList(lifeIds)}))
							and si.InspectionDateTime >= ? and si.InspectionDateTime < ?
							group by fnt.ProductName";

            var connection = await VerifyTablesAndGetConnection<ScrappedInspection, FleetNewTire, NewTireProduct, Size>();
            var scrapppedInspectionRetreadabilityChartData = await connection.QueryAsync<ScrappedInspectionRetreadabilityChartData>(query, dateFrom.Date, dateTo.Date.AddDays(1));

            // Same calendar-day check as the tread-loss query, applied to the InspectionDateTime
            // each grouped row carries.
            if (scrapppedInspectionRetreadabilityChartData.Any())
            {
                scrapppedInspectionRetreadabilityChartData =
                    scrapppedInspectionRetreadabilityChartData
                        .Where(list => list.InspectionDateTime.Date >= dateFrom.Date && list.InspectionDateTime.Date <= dateTo.Date).ToList();
            }
            return scrapppedInspectionRetreadabilityChartData;
        }

        /// <summary>
        /// Splits on commas, trims each entry, parses it as an invariant-culture decimal that may
        /// have a sign and a decimal point, and drops entries that fail, e.g. " 3, x,-1.50" becomes
        /// "3,-1.50"; null or empty input gives an empty string.
        /// </summary>
        private static string ToNumberList(string values)
        {
            if (string.IsNullOrEmpty(values))
            {
                return string.Empty;
            }

            var numbers = values.Split(',')
                .Select(v => decimal.TryParse(v.Trim(), NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out var number)
                    ? number.ToString(CultureInfo.InvariantCulture)
                    : null)
                .Where(v => v != null);

            return string.Join(",", numbers);
        }
    }
}
