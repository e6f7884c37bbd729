/*
 * A chainable query over one entity type: Where, OrderBy and OrderByDescending each return the
 * same interface so calls can be strung together, and the Task-returning members produce a list, a
 * count, a first item or an int from DeleteAsync. T has no constraint here, unlike
 * IToolboxAsyncSqliteConnection.Table<T>.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Belvabex.ToolboxTouch.Domain.Model;

namespace Belvabex.ToolboxTouch.Domain.Interfaces.SqlLite
{
    public interface IToolboxAsyncTableQuery<T>
    {
        IToolboxAsyncTableQuery<T> Where(Expression<Func<T, bool>> predExpr);
        IToolboxAsyncTableQuery<T> OrderBy<TValue>(Expression<Func<T, TValue>> orderExpr);
        IToolboxAsyncTableQuery<T> OrderByDescending<TValue>(Expression<Func<T, TValue>> orderExpr);
        Task<List<T>> ToListAsync();
        Task<int> CountAsync();
        Task<int> CountAsync(Expression<Func<T, bool>> predicate);
        Task<T> FirstAsync(Expression<Func<T, bool>> predicate);
        Task<T> FirstOrDefaultAsync();
        Task<T> FirstOrDefaultAsync(Expression<Func<T, bool>> predicate);
        Task<int> DeleteAsync(Expression<Func<T, bool>> predicate);
    }
}
