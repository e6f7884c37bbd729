/*
 * Implements IToolboxAsyncSqliteConnection by passing each call through to one
 * SQLiteAsyncConnection, opened once in the constructor. Table queries are wrapped in
 * ToolboxAsyncTableQuery, so callers never touch the sqlite-net types. All methods share the
 * single connection field, so every repository built on one instance works on the same database
 * file. Every method returns the sqlite-net task unchanged, and the int results are sqlite-net's
 * counts of affected rows.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Belvabex.ToolboxTouch.Domain.Interfaces.SqlLite;
using SQLite;

namespace Belvabex.ToolboxTouch.Infrastructure.SqlLite.Connection
{
    /// <summary>
    /// The repositories' connection: IToolboxAsyncSqliteConnection over sqlite-net's
    /// SQLiteAsyncConnection, opened on the file that the connection arguments name.
    /// </summary>
    public class ToolboxAsyncSqliteConnection : IToolboxAsyncSqliteConnection
    {
        /// <summary>
        /// Set once in the constructor and never replaced, so all calls go to the same file until
        /// CloseAsync.
        /// </summary>
        private readonly SQLiteAsyncConnection connection;

        /// <summary>
        /// The file path is read from args once. Because of the Create flag, a missing database
        /// file is created rather than causing an error.
        /// </summary>
        public ToolboxAsyncSqliteConnection(ISqliteConnectionArgs args)
        {
            // Opened without FullMutex, so that sqlite-net takes its own lock around every call:
            // the parallel downloads then never interleave their transactions on this connection.
            connection = new SQLiteAsyncConnection(args.GetDatabaseFilePath(),
                SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create | SQLiteOpenFlags.SharedCache);
        }

        /// <summary>
        /// In sqlite-net, CreateTable creates the table if it is missing and adds any new columns
        /// if it already exists.
        /// </summary>
        public Task CreateTableAsync<T>() where T : class, new()
            => connection.CreateTableAsync<T>();

        /// <summary>
        /// CreateFlags.None adds no implicit primary keys or indexes. The keys come only from the
        /// attributes on each type.
        /// </summary>
        public Task CreateTablesAsync(params Type[] tables)
            => connection.CreateTablesAsync(CreateFlags.None, tables);

        public Task CreateTablesAsync<T, T2>() where T : class, new() where T2 : class, new()
            => connection.CreateTablesAsync<T, T2>();

        public Task CreateTablesAsync<T, T2, T3>() where T : class, new() where T2 : class, new() where T3 : class, new()
            => connection.CreateTablesAsync<T, T2, T3>();

        public Task CreateTablesAsync<T, T2, T3, T4>() where T : class, new() where T2 : class, new() where T3 : class, new() where T4 : class, new()
            => connection.CreateTablesAsync<T, T2, T3, T4>();

        public Task CreateTablesAsync<T, T2, T3, T4, T5>() where T : class, new() where T2 : class, new() where T3 : class, new() where T4 : class, new() where T5 : class, new()
            => connection.CreateTablesAsync<T, T2, T3, T4, T5>();

        /// <summary>
        /// Returns the number of rows inserted.
        /// </summary>
        public Task<int> InsertAsync(object item) => connection.InsertAsync(item);

        public Task<int> UpdateAsync(object item) => connection.UpdateAsync(item);

        public Task<int> InsertOrReplaceAsync(object item) => connection.InsertOrReplaceAsync(item);

        public Task<int> DeleteAsync(object item) => connection.DeleteAsync(item);

        /// <summary>
        /// Deletes every row of T's table, and returns the count.
        /// </summary>
        public Task<int> DeleteAllAsync<T>() => connection.DeleteAllAsync<T>();

        public Task<int> DeleteAsync<T>(object primaryKey) => connection.DeleteAsync<T>(primaryKey);

        /// <summary>
        /// sqlite-net's Find returns null, rather than throwing, when no row matches.
        /// </summary>
        public Task<T> FindAsync<T>(Expression<Func<T, bool>> predicate) where T : new()
            => connection.FindAsync(predicate);

        public Task<T> FindAsync<T>(object primaryKey) where T : new()
            => connection.FindAsync<T>(primaryKey);

        /// <summary>
        /// args fill the ? placeholders in query in order.
        /// </summary>
        public Task<int> ExecuteAsync(string query, params object[] args) => connection.ExecuteAsync(query, args);

        public Task<int> InsertAllAsync(IEnumerable items) => connection.InsertAllAsync(items);

        /// <summary>
        /// Each call builds a new wrapper around a new sqlite-net table query.
        /// </summary>
        public IToolboxAsyncTableQuery<T> Table<T>() where T : class, new()
            => new ToolboxAsyncTableQuery<T>(connection.Table<T>());

        public Task<T> ExecuteScalarAsync<T>(string sql, params object[] args) => connection.ExecuteScalarAsync<T>(sql, args);

        /// <summary>
        /// Each row is mapped onto a new T by column name.
        /// </summary>
        public Task<List<T>> QueryAsync<T>(string sql, params object[] args) where T : class, new()
            => connection.QueryAsync<T>(sql, args);

        public Task<int> DropTableAsync<T>() where T : class, new() => connection.DropTableAsync<T>();

        /// <summary>
        /// By default all items are updated in one transaction. Passing false updates them one by
        /// one, outside a transaction.
        /// </summary>
        public Task<int> UpdateAllAsync(IEnumerable items, bool runInTransaction = true)
            => connection.UpdateAllAsync(items, runInTransaction);

        /// <summary>
        /// Inserts each item with OR REPLACE, in one transaction (SqliteExtensions).
        /// </summary>
        public Task<int> InsertOrReplaceAllAsync(IEnumerable items) => connection.InsertOrReplaceAllAsync(items);

        /// <summary>
        /// Closes the underlying sqlite-net connection shared by every caller of this instance.
        /// </summary>
        public Task CloseAsync() => connection.CloseAsync();
    }
}
