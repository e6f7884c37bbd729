/*
 * Wraps an asynchronous SQLite connection so callers can create and drop tables, insert, update,
 * replace and delete rows, look rows up by primary key or predicate, and run raw SQL, all through
 * tasks. Table<T> is the one member that returns without a task. It hands back an
 * IToolboxAsyncTableQuery<T>, and chains built on that end in async calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Belvabex.ToolboxTouch.Domain.Interfaces.SqlLite
{
    public interface IToolboxAsyncSqliteConnection
    {
        Task CreateTableAsync<T>() where T : class, new();

        /// <summary>
        /// Takes any number of entity types at runtime. The generic overloads below fix two to five
        /// types at compile time, and each of those types must be a class with a public
        /// parameterless constructor.
        /// </summary>
        Task CreateTablesAsync(params Type[] tables);

        Task CreateTablesAsync<T, T2>() where T : class, new() where T2 : class, new();

        Task CreateTablesAsync<T, T2, T3>() where T : class, new() where T2 : class, new() where T3 : class, new();

        Task CreateTablesAsync<T, T2, T3, T4>() where T : class, new() where T2 : class, new() where T3 : class, new() where T4 : class, new();

        Task CreateTablesAsync<T, T2, T3, T4, T5>() where T : class, new() where T2 : class, new() where T3 : class, new() where T4 : class, new() where T5 : class, new();

        Task<int> InsertAsync(object item);

        Task<int> UpdateAsync(object item);

        Task<int> InsertOrReplaceAsync(object item);

        Task<int> DeleteAsync(object item);

        Task<int> DeleteAllAsync<T>();

        Task<int> DeleteAsync<T>(object primaryKey);

        /// <summary>
        /// Both FindAsync overloads constrain T only to new(), not to class.
        /// </summary>
        Task<T> FindAsync<T>(Expression<Func<T, bool>> predicate) where T : new();

        Task<T> FindAsync<T>(object primaryKey) where T : new();

        Task<int> ExecuteAsync(string query, params object[] args);

        Task<int> InsertAllAsync(IEnumerable items);

        IToolboxAsyncTableQuery<T> Table<T>() where T : class, new();

        Task<T> ExecuteScalarAsync<T>(string sql, params object[] args);

        Task<List<T>> QueryAsync<T>(string sql, params object[] args) where T : class, new();

        Task<int> DropTableAsync<T>() where T : class, new();

        /// <summary>
        /// runInTransaction is true when the caller leaves it out.
        /// </summary>
        Task<int> UpdateAllAsync(IEnumerable items, bool runInTransaction = true);

        Task<int> InsertOrReplaceAllAsync(IEnumerable items);

        Task CloseAsync();
    }
}
