/*
 * Supplies the SQLite database file path as a string.
 */
namespace Belvabex.ToolboxTouch.Domain.Interfaces.SqlLite
{
    public interface ISqliteConnectionArgs
    {
        string GetDatabaseFilePath();
    }
}
