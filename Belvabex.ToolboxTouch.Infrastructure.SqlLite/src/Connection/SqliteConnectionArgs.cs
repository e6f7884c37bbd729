using System;
using System.IO;
using Belvabex.ToolboxTouch.Domain.Interfaces.SqlLite;

namespace Belvabex.ToolboxTouch.Infrastructure.SqlLite.Connection
{
    /// <summary>
    /// Where the local database lives: the path the platform start-up recorded on
    /// DataBaseHelperClass (data.sqlite3 in the user's Personal folder), or that same place when
    /// nothing was recorded yet.
    /// </summary>
    public class SqliteConnectionArgs : ISqliteConnectionArgs
    {
        public const string DatabaseFileName = "data.sqlite3";

        public string GetDatabaseFilePath()
        {
            var path = DataBaseHelperClass.GetInstance().DatabasePath;
            if (!string.IsNullOrEmpty(path))
            {
                return path;
            }

            var folder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            return Path.Combine(folder, DatabaseFileName);
        }
    }
}
