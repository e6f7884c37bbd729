/*
 * Keeps one shared instance of a SQLite repository subclass, created on the first GetInstance call
 * and returned on every later call. The private constructor means GetInstance is the only way to
 * get it. ResetLocalDatabaseConnection awaits the base class ResetConnection.
 */
using System;
using System.Threading.Tasks;

namespace Belvabex.ToolboxTouch.Infrastructure.SqlLite
{
    public class DataBaseHelperClass : BaseSqlLiteRepository
    {
        /// <summary>
        /// Holds the shared instance; it stays null until GetInstance first runs.
        /// </summary>
        private static DataBaseHelperClass _databaseHelper;//Making database singleton

        private DataBaseHelperClass()
        { }

        public string DatabasePath
        {
            get; set;
        }
        public string DatabaseFilePath
        {
            get; set;
        }

        /// <summary>
        /// Get an instance of helper
        /// </summary>
        public static DataBaseHelperClass GetInstance()
        {
            if (_databaseHelper == null)
            {
                _databaseHelper = new DataBaseHelperClass();
            }
            return _databaseHelper;
        }

        public static async Task ResetLocalDatabaseConnection()
        {
            await ResetConnection();
        }
    }
}
