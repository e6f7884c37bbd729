/*
 * Gives all repositories one SQLite connection, held in a static field and shared by every
 * subclass and instance. The SqlConnection getter opens it on first use and creates the tables of
 * a fixed list of model types. ResetConnection closes it and clears the field, so the next access
 * starts over. The Verify helpers make sure tables exist and return that connection, and the
 * insert, delete and save helpers build on them.
 */
using Belvabex.ToolboxTouch.Domain.Interfaces.SqlLite;
using Belvabex.ToolboxTouch.Domain.Model;
using Belvabex.ToolboxTouch.Domain.Model.Interfaces;
using Belvabex.ToolboxTouch.Domain.Model.Logging;
using Belvabex.ToolboxTouch.Infrastructure.SqlLite.Connection;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Belvabex.ToolboxTouch.Infrastructure.SqlLite
{
    public abstract class BaseSqlLiteRepository
    {
        /// <summary>
        /// Static, so one connection serves every repository; it is null until the first access and
        /// again after ResetConnection.
        /// </summary>
        private static IToolboxAsyncSqliteConnection sqlConnection;
        /// <summary>
        /// Each read yields a new GUID as 32 hex digits without hyphens; GenerateNewGuid gives the
        /// same form.
        /// </summary>
        public string GenerateSurrogateId => Guid.NewGuid().ToString("N");
        public string GenerateNewGuid => Guid.NewGuid().ToString("N");

        protected BaseSqlLiteRepository()
        {

        }

        public virtual IToolboxAsyncSqliteConnection SqlConnection
        {
            get
            {
                // The first access opens the connection and creates every table listed in
                // CreateDatabaseTables, so later calls find the schema in place.
                if (sqlConnection is null)
                {
                    sqlConnection = new ToolboxAsyncSqliteConnection(new SqliteConnectionArgs());
                    CreateDatabaseTables();
                }

                return sqlConnection;
            }
            // Setting a non-null connection skips CreateDatabaseTables, because the getter only
            // creates tables while the field is null; the new value serves every repository.
            set => sqlConnection = value;
        }

        protected static async Task ResetConnection()
        {
            if (sqlConnection is null)
                return;

            // Clearing the field after closing makes the next SqlConnection read open a fresh
            // connection and create the tables again.
            await sqlConnection.CloseAsync();
            sqlConnection = null;
            // ResetPool closes and clears sqlite-net's pooled async connections; the forced
            // collection and finalizer wait finish off objects left from the closed connection
            // before returning.
            SQLite.SQLiteAsyncConnection.ResetPool();
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }

        /// <summary>
        /// Creates T's table if it is missing, then returns the shared connection; the overloads
        /// below do the same for two to five types.
        /// </summary>
        protected virtual async Task<IToolboxAsyncSqliteConnection> VerifyTableAndGetConnection<T>() where T : class, new()
        {
            await SqlConnection.CreateTableAsync<T>();
            return SqlConnection;
        }

        protected virtual async Task<IToolboxAsyncSqliteConnection> VerifyTablesAndGetConnection<T, T2>()
          where T : class, new()
          where T2 : class, new()
        {
            await SqlConnection.CreateTablesAsync<T, T2>();
            return SqlConnection;
        }

        protected virtual async Task<IToolboxAsyncSqliteConnection> VerifyTablesAndGetConnection<T, T2, T3>()
            where T : class, new()
            where T2 : class, new()
            where T3 : class, new()
        {
            await SqlConnection.CreateTablesAsync<T, T2, T3>();
            return SqlConnection;
        }

        protected virtual async Task<IToolboxAsyncSqliteConnection> VerifyTablesAndGetConnection<T, T2, T3, T4>()
            where T : class, new()
            where T2 : class, new()
            where T3 : class, new()
            where T4 : class, new()
        {
            await SqlConnection.CreateTablesAsync<T, T2, T3, T4>();
            return SqlConnection;
        }

        protected virtual async Task<IToolboxAsyncSqliteConnection> VerifyTablesAndGetConnection<T, T2, T3, T4, T5>()
            where T : class, new()
            where T2 : class, new()
            where T3 : class, new()
            where T4 : class, new()
            where T5 : class, new()
        {
            await SqlConnection.CreateTablesAsync<T, T2, T3, T4, T5>();
            return SqlConnection;
        }

        protected virtual async Task<int> InsertAllAsync<T>(IEnumerable<T> value) where T : class, new()
        {
            // Dropping and recreating the table discards every existing row of T, so afterwards it
            // holds only the given values.
            await SqlConnection.DropTableAsync<T>();
            await SqlConnection.CreateTableAsync<T>();
            return await SqlConnection.InsertAllAsync(value);
        }

        protected virtual async Task<int> InsertAllNoDeleteAsync<T>(IEnumerable<T> value) where T : class, new()
        {
            // Unlike InsertAllAsync, existing rows stay; the values are added once the table is
            // known to exist.
            var connection = await VerifyTableAndGetConnection<T>();

            return await connection.InsertAllAsync(value);
        }


        protected async Task DeleteEntitiesMatchingQuery<T>(string sql) where T : class, new()
        {

            var connection = await VerifyTableAndGetConnection<T>();
            // The raw SQL must select rows that map to T, and each one is then deleted separately.
            var entities = await connection.QueryAsync<T>(sql);

            // Materializes once, so Any and the loop don't enumerate the query result twice; an
            // array result is reused as it is.
            var enumerable = entities as T[] ?? entities.ToArray();
            if (!enumerable.Any()) return;
            
            foreach (var entity in enumerable)
            {
                await connection.DeleteAsync(entity);
            }


        }


        protected async Task<int> GetNextNewId<T>() where T : class, IHasId, new()
        {
            var connection = await VerifyTableAndGetConnection<T>();

            var countHistory = await connection.Table<T>().CountAsync();
            // An empty table yields -1.
            if (countHistory <= 0) return -1;
            // Picks the lowest negative Id and returns one below it: with Ids 5, -1 and -3 it
            // finds -3 and returns -4; with no negative Id the result is -1.
            var lastId = await connection.Table<T>().Where(x => x.Id < 0).OrderBy(x => x.Id).FirstOrDefaultAsync();
            if (lastId != null) return lastId.Id - 1;

            return -1;
        }

        protected async Task SaveGenericTable<T>(IEnumerable<T> records, bool deleteAll = false) where T : class, IHasId, new()
        {

            var connection = await VerifyTableAndGetConnection<T>();
            // deleteAll removes every row but keeps the table, then inserts all records.
            if (deleteAll)
            {
                await connection.DeleteAllAsync<T>();
                await connection.InsertAllAsync(records);
            }
            else
            {
                // Otherwise records are split by whether their Id is already stored: with stored
                // Ids 1 and 2, records 2 and 3 update 2 and insert 3.
                var searchIds = records.Select(t => t.Id);
                var existingIds = (await connection.Table<T>()
                                                   .Where(t => searchIds.Contains(t.Id))
                                                   .ToListAsync()).Select(t => t.Id);
                var update = records.Where(t => existingIds.Contains(t.Id)).ToList();

                var insert = records.Except(update).ToList();

                await connection.UpdateAllAsync(update, true);

                await connection.InsertAllAsync(insert);

            }
        }

        private void CreateDatabaseTables()
        {
            // Types listed here get their tables when the connection first opens; other types get
            // theirs through the Verify helpers when first used.
            Type[] allPocos = {
                typeof(Company),
                typeof(Country),
                typeof(ErrorTracking),
                typeof(DepotPermissions),
                typeof(FleetNewTire),
                typeof(FleetRetread),
                typeof(LocalPhoto),
                typeof(PhotoUploadLog),

                typeof(ResourceData),
                typeof(RetreadBrand),
                typeof(RetreadProduct),
                typeof(RetreadPattern),
                typeof(ScannerCode),
                typeof(ScrappedInspection),
                typeof(ScrappedInspectionCondition),
                typeof(ScrappedInspectionGroup),
                typeof(ScrappedInspectionPhoto),
                typeof(ScrappedInspectionPhotoCondition),
                typeof(TestInstruction),
                typeof(TestInstructionAssignedTo),
                typeof(TestInstructionFitment),
                typeof(UpSyncLog),
                typeof(User),
                typeof(UserProfileSizeCategoryModel),
                typeof(UserRoleFeatures),
            };

            // Waits for the tables, so a repository that reads one of them straight through
            // SqlConnection (UpSyncLog, User, ResourceData, ...) finds it in place on a new install.
            sqlConnection.CreateTablesAsync(allPocos).GetAwaiter().GetResult();
        }
    }
}
