/*
 * Provides shared checks that tell whether a local table holds rows still waiting to be
 * synchronised. Each check sets up the table for T first, then counts the rows that match its
 * condition and returns true when the count is above zero. A row can be marked as pending by a
 * negative Id, by its IsUpdated flag, or by either one.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Belvabex.ToolboxTouch.Domain.Interfaces.SqlLite;
using Belvabex.ToolboxTouch.Domain.Model.Interfaces;

namespace Belvabex.ToolboxTouch.Infrastructure.SqlLite.Sync.Evaluator
{
    public class BaseSyncEvaluator
    {
        /// <summary>
        /// Kept protected so that subclasses can run their own queries on the same connection.
        /// </summary>
        protected readonly IToolboxAsyncSqliteConnection connection;

        public BaseSyncEvaluator(IToolboxAsyncSqliteConnection connection)
        {
            this.connection = connection;
        }

        public async Task<bool> ById<T>()
            where T : class, IHasId, new()
        {
            // Runs before the count so that the query has a table for T to read.
            await connection.CreateTableAsync<T>();

            // A negative Id marks a row as pending. For example, rows with Ids -3 and 5 give a
            // count of 1, so the result is true.
            var count = await connection.Table<T>()
                                        .Where(x => x.Id < 0)
                                        .CountAsync();

            return count > 0;
        }

        public async Task<bool> ByIsUpdated<T>()
            where T : class, IIsUpdated, new()
        {
            await connection.CreateTableAsync<T>();

            var count = await connection.Table<T>()
                                        .Where(x => x.IsUpdated)
                                        .CountAsync();

            return count > 0;
        }

        public async Task<bool> ByIdAndIsUpdated<T>()
            where T : class, IIsUpdated, IHasId, new()
        {
            await connection.CreateTableAsync<T>();

            // A row with Id -2 and IsUpdated set is counted only once. A row with Id 7 and
            // IsUpdated false is not counted.
            var count = await connection.Table<T>()
                                        .Where(x => x.Id < 0 || x.IsUpdated)
                                        .CountAsync();

            return count > 0;
        }
    }
}
