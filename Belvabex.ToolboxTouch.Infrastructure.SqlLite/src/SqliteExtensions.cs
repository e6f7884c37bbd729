/*
 * Inserts a batch of objects with OR REPLACE, so a row with a matching key is overwritten, and
 * returns the summed row counts; a null batch yields 0.
 */
using System.Collections;
using System.Threading.Tasks;
using SQLite;

namespace Belvabex.ToolboxTouch.Infrastructure.SqlLite
{
    public static class SqliteExtensions
    {
        public static async Task<int> InsertOrReplaceAllAsync(
           this SQLiteAsyncConnection connection,
           IEnumerable objects,
           bool runInTransaction = true)
        {
            var rowAffected = 0;
            if (objects == null)
            {
                return rowAffected;
            }

            if (runInTransaction)
            {
                await connection.RunInTransactionAsync(nonAsyncConnection =>
                {
                    foreach (var obj in objects)
                    {
                        // Each object's own type picks its table, so one call can hold several
                        // types, and all of them go in one transaction.
                        rowAffected += nonAsyncConnection.Insert(obj, "OR REPLACE", Orm.GetType(obj));
                    }
                });
            }
            else
            {
                foreach (var obj in objects)
                {
                    // Without a transaction each object is inserted and awaited in turn.
                    var asyncRowAffected = rowAffected;
                    var result = await connection.InsertAsync(obj, "OR REPLACE", Orm.GetType(obj));
                    rowAffected = asyncRowAffected + result;
                }
            }

            return rowAffected;
        }
    }
}
