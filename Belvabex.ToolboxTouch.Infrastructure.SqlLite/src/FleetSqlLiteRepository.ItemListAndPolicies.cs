/*
 * Reads fleet, depot and vehicle policy data from the local SQLite store. BuildItemList first
 * builds two SQL strings. One lists fleets and the other lists active depots with their fleet, and
 * each is left-joined to the user's favourite rows. It then runs both and merges the rows into one
 * flat CompositeModel list. The policy methods load FleetVehicleDefault rows by fleet or by id,
 * attach each row's layout with its language-matched vehicle layout and axles, and, when one is
 * set, its size group with its permitted sizes. Each read first makes sure the tables it touches
 * exist, using the base class verification helpers.
 */
using System.Threading.Tasks;
using System.Collections.Generic;
using Belvabex.ToolboxTouch.Domain.Model;
using Belvabex.ToolboxTouch.Domain.Interfaces.SqlLite;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain;
using System.Linq;

namespace Belvabex.ToolboxTouch.Infrastructure.SqlLite
{
    public partial class FleetSqlLiteRepository : BaseSqlLiteRepository, IFleetSqlLiteRepository
    {
        private async Task<List<CompositeModel>> BuildItemList(bool onlyFavourites)
        {
            try
            {
                var connection = SqlConnection;

                // Both query strings are built, each awaiting its own table check, before either
                // query starts, so every table both queries join exists by the time they run.
                string fleetQuery = await BuildFleetQuery(onlyFavourites);
                string depotQuery = await BuildDepotQuery(onlyFavourites);

                // The two queries run concurrently on the same connection object, and WhenAll
                // yields an array holding the two result sets.
                var results = await Task.WhenAll(
                    Task.Run(() => connection.QueryAsync<CompositeModel>(fleetQuery)),
                    Task.Run(() => connection.QueryAsync<CompositeModel>(depotQuery)));

                // SelectMany walks the WhenAll array in the order the tasks were passed, so fleet
                // rows always come before depot rows in the returned list.
                return results.SelectMany(result => result).ToList();
            }
            catch (System.Exception ex)
            {
                // Any failure is reported to analyticsService and turned into an empty list, so
                // callers see the same result for an error as for no data.
                analyticsService.TrackError(ex);
                return Enumerable.Empty<CompositeModel>().ToList();
            }
        }

        /// <summary>
        /// A fleet counts as a favourite when a UserFavourite row has Component 1 and Value equal
        /// to the fleet id. Deleted favourites are filtered inside the join condition, so they act
        /// as no favourite rather than removing the fleet. Because the join is left, a fleet
        /// matched by two live favourite rows appears twice.
        /// </summary>
        private async Task<string> BuildFleetQuery(bool onlyFavourites = false)
        {
            await VerifyTablesAndGetConnection<FleetAbridgedModel, UserFavourite, Company>();

            var sql = $@"
                select
                    f.Id as Id,
                    f.Name as Name,
                    f.AliasName as FleetAliasName,
                    f.IsContractedFleet,
                    f.CompanyId,
                    f.SAPAccount as FleetSAPAccount,
                    c.Name as ParentCompanyName,
                    uf.Id as UserFavouriteId,
                    uf.UserId as UserId,
                    uf.CodeNamespaceCode as CodeNamespaceCode,
                    uf.Component as Component,
                    uf.Value as Value,
                    uf.IsDeleted as IsDeleted,
                    uf.IsUpdated as IsUpdated
                from FleetAbridgedModel f
                left join UserFavourite uf on uf.Value = F.Id and uf.Component = 1 and uf.IsDeleted = 0
                left join Company c on f.CompanyId = c.id";

            if (onlyFavourites)
            {
                var user = accountService.CurrentUser;

                // In favourites mode a fleet is also kept when its AccountManager equals the
                // current user's name. Single quotes in the name are doubled so that the name
                // stays inside the SQL string literal.
                sql += $" where uf.Id is not null or F.AccountManager = '{user.UserName?.Replace("'", "''")}'";
            }

            return sql;
        }

        /// <summary>
        /// Depots are inner-joined to their fleet, so a depot whose FleetId matches no fleet row is
        /// dropped. Depot favourites use Component 2 and match on the depot id. Only depots with
        /// IsDeleted 0 and IsActive 1 are listed.
        /// </summary>
        private async Task<string> BuildDepotQuery(bool onlyFavourites = false)
        {
            await VerifyTablesAndGetConnection<Depot, FleetAbridgedModel, UserFavourite, Company>();

            var sql = $@"
                select
                    f.Id as Id,
                    f.Name as Name,
                    f.AliasName as FleetAliasName,
                    f.IsContractedFleet,
                    f.CompanyId,
                    f.SAPAccount as FleetSAPAccount,
                    c.Name as ParentCompanyName,
                    d.Id as DepotId,
                    d.FleetId as FleetId,
                    d.SAPAccount as SAPAccount,
                    d.Name as DepotName,
                    d.AliasName as DepotAliasName,
                    d.AddressLine1 as AddressLine1,
                    d.PlaceName,
                    d.RegionName,
                    d.PostalCode as PostalCode,
                    d.Latitude as Latitude,
                    d.Longitude as Longitude,
                    uf.Id as UserFavouriteId,
                    uf.UserId as UserId,
                    uf.CodeNamespaceCode as CodeNamespaceCode,
                    uf.Component as Component,
                    uf.Value as Value,
                    uf.IsDeleted as IsDeleted,
                    uf.IsUpdated as IsUpdated
                from Depot d
                inner join FleetAbridgedModel f on d.FleetId = f.Id
                left join UserFavourite uf on uf.Value = d.Id and uf.Component = 2 and uf.IsDeleted = 0 
                left join Company c on c.Id = f.CompanyId
                where d.IsDeleted = 0 AND d.IsActive = 1";

            if (onlyFavourites)
            {
                // Appended with "and" because the base depot query already ends in a where clause.
                // Unlike the fleet query, there is no AccountManager alternative here.
                sql += " and uf.Id is not null";
            }

            return sql;
        }

        public async Task SaveAllAbridgedFleetsAsync(List<FleetAbridgedModel> fleetAbridgedModels)
        {
            await this.InsertAllAsync(fleetAbridgedModels);
        }

        public async Task<List<FleetAbridgedModel>> GetAllAbridgedFleetsAsync()
        {
            var connection = await VerifyTableAndGetConnection<FleetAbridgedModel>();

            return await connection.Table<FleetAbridgedModel>().ToListAsync();
        }

        public async Task<FleetAbridgedModel> GetAbridgedFleetByIdAsync(int fleetid)
        {
            var connection = await VerifyTableAndGetConnection<FleetAbridgedModel>();

            return await connection.Table<FleetAbridgedModel>().FirstOrDefaultAsync(a => a.Id == fleetid);
        }

        /// <summary>
        /// Deletes every IncrementalSync row whose BasedOn is set and leaves rows where BasedOn is
        /// null.
        /// </summary>
        public async Task UpdateIncrementalSyncRecords()
        {
            var connection = await VerifyTableAndGetConnection<IncrementalSync>();

            await connection.Table<IncrementalSync>().DeleteAsync(x => x.BasedOn != null);
        }

        /// <summary>
        /// The inner joins keep only policies whose layout row exists and belongs to fleetId, and
        /// IsDeleted excludes removed policies. Each policy then loads its layout, and its size
        /// group if it has one, one awaited call at a time, so the number of queries grows with the
        /// number of policies.
        /// </summary>
        public async Task<IEnumerable<FleetVehicleDefault>> GetAllPoliciesByFleet(int fleetId, string languageCode)
        {
            var connection = await VerifyTablesAndGetConnection<FleetVehicleDefault, FleetVehicleLayout, Fleet>();

            string sql = $@"SELECT fvd.*
                         FROM FleetVehicleDefault fvd
                         INNER JOIN FleetVehicleLayout fvt ON fvd.FleetVehicleLayoutId = fvt.Id
                         INNER JOIN Fleet f on fvt.FleetId = f.Id
                         WHERE f.Id = {fleetId} and fvd.IsDeleted = 0";

            var policies = await connection.QueryAsync<FleetVehicleDefault>(sql);

            foreach (var policy in policies)
            {
                policy.FleetVehicleLayout = await PopulateFleetLayoutAndChildObjects(policy.FleetVehicleLayoutId,languageCode);

                // The size group is loaded only when the policy references one. Otherwise
                // FleetVehicleSizeGroupRef keeps whatever the query mapped into it.
                if (policy.FleetVehicleSizeGroupRefId != null)
                {
                    policy.FleetVehicleSizeGroupRef = await PopulateSizeGroups(policy.FleetVehicleSizeGroupRefId.Value, languageCode);
                }
            }

            return policies;
        }

       

        /// <summary>
        /// Uses the same joins as the per-fleet query but filters on the policy id. The Fleet join
        /// only requires that the layout's fleet still exists.
        /// </summary>
        public async Task<FleetVehicleDefault> GetFullPolicyByFleetVehicleDefaultID(int fleetVehicleDefaultId, string languageCode)
        {
            var connection = await VerifyTablesAndGetConnection<FleetVehicleDefault, FleetVehicleLayout, Fleet>();

            var sql = $@"SELECT fvd.*
                         FROM FleetVehicleDefault fvd
                         INNER JOIN FleetVehicleLayout fvt ON fvd.FleetVehicleLayoutId = fvt.Id
                         INNER JOIN Fleet f on fvt.FleetId = f.Id
                         WHERE fvd.Id = {fleetVehicleDefaultId} and fvd.IsDeleted = 0";

            var policies = await connection.QueryAsync<FleetVehicleDefault>(sql);

            // Returns the first match or null; a deleted or unknown id returns null to the caller.
            var policy = policies.FirstOrDefault();
            if (policy == null)
            {
                return null;
            }

            // The layout and optional size group are attached the same way as in
            // GetAllPoliciesByFleet, so both methods return equally populated objects.
            policy.FleetVehicleLayout = await PopulateFleetLayoutAndChildObjects(policy.FleetVehicleLayoutId,languageCode);
            if (policy.FleetVehicleSizeGroupRefId != null)
            {
                policy.FleetVehicleSizeGroupRef = await PopulateSizeGroups(policy.FleetVehicleSizeGroupRefId.Value,languageCode);
            }

            return policy;
        }

        /// <summary>
        /// Builds a fleet layout with its vehicle layout and axles. The axles are selected by
        /// VehicleLayoutId alone, without the language filter the vehicle layout gets. Both policy
        /// loaders and PopulateSizeGroups call it, so a policy with a size group loads a layout
        /// twice, once for itself and once for its group.
        /// </summary>
        private async Task<FleetVehicleLayout> PopulateFleetLayoutAndChildObjects(int layoutId, string languageCode)
        {
            var connection = await VerifyTablesAndGetConnection<FleetVehicleLayout, VehicleLayout, VehicleLayoutAxle>();

            //gets the Fleet Layout
            var fleetLayout = await connection.Table<FleetVehicleLayout>().FirstOrDefaultAsync(l => l.Id == layoutId);

            // The vehicle layout is matched on language too; if no row exists for languageCode
            // this is null and AxleDetails is not assigned below.
            fleetLayout.VehicleLayout = await connection.Table<VehicleLayout>().FirstOrDefaultAsync(vl => vl.Id == fleetLayout.VehicleLayoutId && vl.LanguageCode == languageCode);

            //gets all the axles for that layout
            var axles = await connection.Table<VehicleLayoutAxle>().Where(axle => axle.VehicleLayoutId == fleetLayout.VehicleLayoutId).ToListAsync();

            if (fleetLayout.VehicleLayout != null)
            {
                fleetLayout.VehicleLayout.AxleDetails = axles;
            }

            return fleetLayout;
        }

        /// <summary>
        /// Returns null when no size group row has the given id, and the caller stores that null on
        /// the policy. Otherwise it loads the group's own layout, then its permitted sizes, and
        /// then one Size row per permitted size. For example, a group with 3 permitted sizes costs
        /// one list query plus 3 single Size lookups.
        /// </summary>
        private async Task<FleetVehicleSizeGroupRef> PopulateSizeGroups(int fleetVehicleSizeGroupRefId, string languageCode)
        {
            var connection = await VerifyTablesAndGetConnection<FleetVehicleSizeGroupRef, FleetVehiclePermittedSize, Size>();


            //gets Fleet Size Group 
            var fleetVehicleSizeGroupRef = await connection.Table<FleetVehicleSizeGroupRef>().FirstOrDefaultAsync(x => x.Id == fleetVehicleSizeGroupRefId);

            if (fleetVehicleSizeGroupRef != null)
            {
                fleetVehicleSizeGroupRef.FleetVehicleLayout = await PopulateFleetLayoutAndChildObjects(fleetVehicleSizeGroupRef.FleetVehicleLayoutId, languageCode);

                var fleetSizes = await connection.Table<FleetVehiclePermittedSize>()
                                                 .Where(p => p.FleetVehicleSizeGroupRefId == fleetVehicleSizeGroupRef.Id)
                                                 .ToListAsync();

                foreach (var fleetSize in fleetSizes)
                {
                    // A permitted size whose SizeId matches no Size row keeps a null Size rather
                    // than being removed from the list.
                    fleetSize.Size = await connection.Table<Size>().FirstOrDefaultAsync(s => s.Id == fleetSize.SizeId);
                }

                fleetVehicleSizeGroupRef.FleetVehiclePermittedSizes = fleetSizes;
            }
            return fleetVehicleSizeGroupRef;
        }

    }
}
