/*
 * Loads the size-group references for a vehicle layout, checks a fleet for policies with a
 * clashing name or identical details, reads a fleet's country pressure unit, and inserts or
 * updates depots. Each public method first gets a connection from VerifyTablesAndGetConnection for
 * the tables it reads. It then queries through sqlite-net, either with Table<T>() or with raw SQL.
 * Object graphs are built in memory: separate per-table queries run first, and LINQ joins then set
 * navigation properties on the results as a side effect.
 */
using SQLite;

namespace Belvabex.ToolboxTouch.Infrastructure.SqlLite
{
    using System;
    using System.Linq;
    using Domain.Interfaces.SqlLite;
    using Domain.Model;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using Belvabex.ToolboxTouch.Infrastructure.SqlLite.FleetVehiceLayouts;
    using Belvabex.ToolboxTouch.Infrastructure.SqlLite.Extensions;
    using System.Globalization;
    using Belvabex.ToolboxTouch.Domain.Model.Interfaces;

    // ReSharper disable once ArrangeTypeModifiers
    /// <inheritdoc />
    public partial class FleetSqlLiteRepository: BaseSqlLiteRepository, IFleetSqlLiteRepository
    {
        /// <summary>
        /// Returns the layout's non-deleted refs that have at least one size group whose IsDeleted
        /// is not true. Each returned ref carries its populated layout, its permitted sizes with
        /// their Size, and its size groups.
        /// </summary>
        public async Task<IEnumerable<FleetVehicleSizeGroupRef>> GetFleetVehicleSizeGroupRefFor(int fleetVehicleLayoutId)
        {
            var connection = await VerifyTablesAndGetConnection<FleetVehicleSizeGroupRef, FleetVehicleLayout, FleetVehiclePermittedSize, Size, FleetVehicleSizeGroup >();
            var fleetVehicleLayouts = await connection.Table<FleetVehicleLayout>()
                .Where(fvl => fvl.Id == fleetVehicleLayoutId)
                .ToListAsync();
            await new VehicleLayoutPopulator(connection).Populate(fleetVehicleLayouts);

            await new VehicleLayoutAxleDetailsPopulator(connection).Populate(fleetVehicleLayouts);

            var sizeGroupRefs = await connection.Table<FleetVehicleSizeGroupRef>()
                .Where(f => f.FleetVehicleLayoutId == fleetVehicleLayoutId)
                .Where(f => f.IsDeleted == false)
                .ToListAsync();

            // The Join runs only for its assignment side effect. LINQ is deferred, so without the
            // ToList call no layout would be attached.
            sizeGroupRefs
                .Join(fleetVehicleLayouts, r => r.FleetVehicleLayoutId, fvl => fvl.Id, (r, fvl) =>
                {
                    r.FleetVehicleLayout = fvl;
                    return r;
                }).ToList();

            var ids = sizeGroupRefs.Select(s => s.Id).Distinct();
         
           var permittedTires = await  connection.Table<FleetVehiclePermittedSize>().Where(p => ids.Contains(p.FleetVehicleSizeGroupRefId)).ToListAsync();
           
            // GroupJoin gives every ref a list, including an empty one when nothing matches. This
            // keeps the SelectMany below from meeting a null collection.
            sizeGroupRefs
                .GroupJoin(permittedTires, gRef => gRef.Id, permittedTire => permittedTire.FleetVehicleSizeGroupRefId, (g, p) =>
                {
                   g.FleetVehiclePermittedSizes = p.ToList();
                    return g;
                }).ToList();

            var sizeIds = sizeGroupRefs.SelectMany(r => r.FleetVehiclePermittedSizes).Select(p => p.SizeId).Distinct();

            // Deleted sizes are excluded here. Join pairs only matching rows, so a permitted size
            // that points at a deleted size keeps its Size unset.
            var sizes = await connection.Table<Size>().Where(s => sizeIds.Contains(s.Id)).Where(s => s.IsDeleted == false).ToListAsync();

            sizeGroupRefs.SelectMany(r => r.FleetVehiclePermittedSizes)
                         .Join(sizes, permittedSize => permittedSize.SizeId, size => size.Id,  (pSize, size) =>
                {
                    pSize.Size = size;
                    return pSize;
                }).ToList();

            var refIds = sizeGroupRefs.Select(r => r.Id).ToList();

            // Rows with a null ref id are filtered out before the cast to int.
            var sizeGroups = await connection.Table<FleetVehicleSizeGroup>().Where(g => g.FleetVehicleSizeGroupRefId != null && refIds.Contains((int)g.FleetVehicleSizeGroupRefId)).ToListAsync();

            sizeGroupRefs.GroupJoin(sizeGroups, sgr => sgr.Id, sg => sg.FleetVehicleSizeGroupRefId, (sgr, sg) =>
            {
                sgr.FleetVehicleSizeGroups = sg.ToList();
                return sgr;
            }).ToList();

          
            // Refs with no size groups, or only groups flagged deleted, are dropped. A group
            // counts as live whenever IsDeleted is anything other than true.
            return sizeGroupRefs.Where(r => r.FleetVehicleSizeGroups.Any(g => g.IsDeleted != true));
        }

        public async Task<bool> CheckForExistingPolicyWithMatchingName(
            int fleetId, string policyName)
        {
            // Returns true when a policy name on one of the fleet's layouts equals policyName
            // after both are trimmed, ignoring case under invariant rules.
            var connection = await VerifyTablesAndGetConnection<FleetVehicleDefault, FleetVehicleLayout>();

            var layouts = await connection.Table<FleetVehicleLayout>().Where(l => l.FleetId == fleetId).FilterDeletedItems().ToListAsync();
            
            var layoutIds = layouts.Select(l => l.Id);
     
            var sanitizedQuery = policyName.Trim();
            // The SQL-side lowercase Contains is only a coarse prefilter; the exact equality test
            // follows in memory. For example, input " Truck " is trimmed to "Truck". A stored
            // "Truck A" passes the prefilter but fails the equality test, while a stored "truck "
            // passes both.
            var search = await connection.Table<FleetVehicleDefault>()
                .Where(f => layoutIds.Contains(f.FleetVehicleLayoutId)).FilterDeletedItems()
                .Where(f => f.Name.ToLower().Contains(sanitizedQuery.ToLower())).ToListAsync();

            var result = search.Where(t => t.Name.Trim().Equals(sanitizedQuery, StringComparison.InvariantCultureIgnoreCase)).ToList();

            return result.Any();
        }

        public async Task<byte> GetCountryPressureUnitByFleetIdAsync(int fleetId)
        {
            // Expects the fleet and its country to exist. FirstOrDefaultAsync returns null for a
            // missing row, and the next dereference then throws.
            var connection = await VerifyTablesAndGetConnection<Fleet, Country>();
            var fleet = await connection.Table<Fleet>().FirstOrDefaultAsync(x => x.Id == fleetId);
            var country = await connection.Table<Country>().FirstOrDefaultAsync(x => x.Id == fleet.CountryId);
            return country.UOMPressureUnit;
        }

        public async Task<List<int>> GetPolicyIdsWithMatchingDetails(FleetVehicleDefault fleetVehicleDefault)
        {
            // Finds non-deleted policies on the same layout whose size-group ref, limits and
            // thresholds all equal the given policy's values, with nulls compared using IS NULL.
            // Each match must also have exactly the same set of axle standards.
            var connection = await VerifyTablesAndGetConnection<FleetVehicleDefault, FleetVehicleDefaultStandard>();
            // Each standard becomes one bracketed condition. AllowRetread is written as 0 or 1,
            // and a null MinPSI is written as IS NULL. AxleCode is a positional ? placeholder
            // filled from axleCodes in the same order, so both lists must be built from the same
            // sequence.
            var axleDetails = fleetVehicleDefault.VehicleDefaultStandards
                .Select(f => $"(AxleCode = ? AND Pressure = {ConvertToSqlString(f.Pressure)} AND PullPoint = {ConvertToSqlString(f.Pullpoint)} AND MinPSI {(!f.MinPSI.HasValue ? "IS NULL" : "= " + ConvertToSqlString(f.MinPSI))} AND AllowRetread = {Convert.ToInt32(f.AllowRetread)} )").ToList();
            var axleCodes = fleetVehicleDefault.VehicleDefaultStandards
                .Select(f => (object)f.AxleCode).ToArray();

            var axleDetailQuery = string.Join(" OR ", axleDetails.ToArray());
            // Subquery c counts every stored standard per policy. WHERE keeps the standard rows
            // that match any supplied condition, but only for policies whose total count equals
            // the supplied count. HAVING then requires the number of matched rows to equal that
            // total. For example, with 2 supplied standards, a policy with 2 stored standards of
            // which only 1 matches gives COUNT 1 against AVG 2, so it is excluded.
            var query =
                        $@"SELECT
	                        DISTINCT(a.Id) as FleetVehicleDefaultId
                        FROM FleetVehicleDefault a
                        LEFT JOIN FleetVehicleDefaultStandard b
                        ON b.FleetVehicleDefaultId = a.Id
                        LEFT JOIN (
	                        SELECT
                                FleetVehicleDefaultId,
                                COUNT(id) as AxleCount
                            FROM FleetVehicleDefaultStandard
                            GROUP BY FleetVehicleDefaultId
                        ) c ON c.FleetVehicleDefaultId = a.Id
                        WHERE
                        a.FleetVehicleLayoutId = {fleetVehicleDefault.FleetVehicleLayoutId} AND a.FleetVehicleSizeGroupRefId {(!fleetVehicleDefault.FleetVehicleSizeGroupRefId.HasValue ? "IS NULL" : $"= {fleetVehicleDefault.FleetVehicleSizeGroupRefId}")}
                        AND a.WarningLimit {(!fleetVehicleDefault.WarningLimit.HasValue ? "IS NULL" : $"= {fleetVehicleDefault.WarningLimit }")} AND a.CriticalLimit {(!fleetVehicleDefault.CriticalLimit.HasValue ? "IS NULL" : $"= {fleetVehicleDefault.CriticalLimit}")}
                        AND a.MaxPressureMismatch {(!fleetVehicleDefault.MaxPressureMismatch.HasValue ? "IS NULL" : "= " + ConvertToSqlString(fleetVehicleDefault.MaxPressureMismatch))}
                        AND a.NoOfDaysVehicleNotSeen {(!fleetVehicleDefault.NoOfDaysVehicleNotSeen.HasValue ? "IS NULL" : $"= {fleetVehicleDefault.NoOfDaysVehicleNotSeen}")}
                        AND a.PressureDiffACrossAxle {(!fleetVehicleDefault.PressureDiffAcrossAxle.HasValue ? "IS NULL" : "= " + ConvertToSqlString(fleetVehicleDefault.PressureDiffAcrossAxle))}
                        AND (
	                        {axleDetailQuery}
                        ) AND c.AxleCount = {fleetVehicleDefault.VehicleDefaultStandards.Count}
                        AND a.IsDeleted = 0
                        GROUP BY a.Id
                            HAVING COUNT(*) = AVG(c.AxleCount)";
            var result = await connection.QueryAsync<ValidateNoOtherPolicyDetailExistsResult>(query, axleCodes);
            return result.Select(f => f.FleetVehicleDefaultId).ToList();
        }

        /// <summary>
        /// Invariant culture keeps a dot as the decimal separator, so 2.5 is written as "2.5" in
        /// the SQL text even under a comma-decimal culture. A null value passes through as null.
        /// </summary>
        private string ConvertToSqlString(double? value)
        {
            if (value == null)
                return null;

            return value.Value.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Upserts by Id, with one lookup query per depot. A depot whose Id has no row is inserted;
        /// otherwise the row is updated. An empty list does nothing beyond the table check.
        /// </summary>
        public async Task SaveDepots(List<Depot> depots)
        {
           var connection = await VerifyTableAndGetConnection<Depot>();

            foreach (var depot in depots)
            {
                var depotEntity = await connection.Table<Depot>().FirstOrDefaultAsync(a => a.Id == depot.Id);

                if (depotEntity == null)
                {
                    await connection.InsertAsync(depot);
                }
                else
                {
                    await connection.UpdateAsync(depot);
                }

            }

        }
    }
}
