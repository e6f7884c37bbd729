/*
 * Hides sqlite-net's AsyncTableQuery<T> behind the domain's IToolboxAsyncTableQuery<T>, so code
 * outside the SQLite layer can filter, sort and run table queries without referencing sqlite-net
 * types. Each builder call wraps the query it gets back in a fresh instance. Each terminal call
 * forwards straight to the wrapped query and returns its task.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Belvabex.ToolboxTouch.Domain.Interfaces.SqlLite;
using SQLite;

namespace Belvabex.ToolboxTouch.Infrastructure.SqlLite.Connection
{
    /// <summary>
    /// IToolboxAsyncTableQuery over sqlite-net's AsyncTableQuery: Where and OrderBy build a new
    /// query, the other members run it.
    /// </summary>
    public class ToolboxAsyncTableQuery<T> : IToolboxAsyncTableQuery<T> where T : new()
    {
        /// <summary>
        /// The wrapped query is set once in the constructor and never reassigned, so one wrapper
        /// always stands for the same filter and sort chain.
        /// </summary>
        private readonly AsyncTableQuery<T> query;

        public ToolboxAsyncTableQuery(AsyncTableQuery<T> query)
        {
            this.query = query;
        }

        /// <summary>
        /// The result of query.Where goes into a new wrapper and this one keeps its own query, so a
        /// shared base can branch: q.Where(a) and q.Where(b) stay independent.
        /// </summary>
        public IToolboxAsyncTableQuery<T> Where(Expression<Func<T, bool>> predExpr)
            => new ToolboxAsyncTableQuery<T>(query.Where(predExpr));

        public IToolboxAsyncTableQuery<T> OrderBy<TValue>(Expression<Func<T, TValue>> orderExpr)
            => new ToolboxAsyncTableQuery<T>(query.OrderBy(orderExpr));

        public IToolboxAsyncTableQuery<T> OrderByDescending<TValue>(Expression<Func<T, TValue>> orderExpr)
            => new ToolboxAsyncTableQuery<T>(query.OrderByDescending(orderExpr));

        /// <summary>
        /// A terminal call runs the accumulated filter and sort against the database each time it
        /// is made; no result is cached in the wrapper.
        /// </summary>
        public Task<List<T>> ToListAsync() => query.ToListAsync();

        public Task<int> CountAsync() => query.CountAsync();

        public Task<int> CountAsync(Expression<Func<T, bool>> predicate) => query.CountAsync(predicate);

        public Task<T> FirstAsync(Expression<Func<T, bool>> predicate) => query.FirstAsync(predicate);

        public Task<T> FirstOrDefaultAsync() => query.FirstOrDefaultAsync();

        public Task<T> FirstOrDefaultAsync(Expression<Func<T, bool>> predicate) => query.FirstOrDefaultAsync(predicate);

        /// <summary>
        /// The predicate is handed on with the wrapped query; the task's value is the row count the
        /// wrapped delete reports.
        /// </summary>
        public Task<int> DeleteAsync(Expression<Func<T, bool>> predicate) => query.DeleteAsync(predicate);
    }
}
