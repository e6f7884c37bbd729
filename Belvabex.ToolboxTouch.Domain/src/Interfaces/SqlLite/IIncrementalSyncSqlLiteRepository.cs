/*
 * Declares asynchronous reads and writes of last-download values, each keyed by a table name alone
 * or together with a fleet or vehicle id, and passed in and out as strings.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Belvabex.ToolboxTouch.Domain.Model;

namespace Belvabex.ToolboxTouch.Domain.Interfaces.SqlLite
{
    public interface IIncrementalSyncSqlLiteRepository
    {
        Task<string> GetLastDownloadByFleetId(int fleetId, string tableName);
        Task UpdateLastDownloadByFleetId(int fleetId, string tableName);
        Task UpdateLastDownloadByVehicleId(int vehicleId, string tableName);
        Task<string> GetLastDownloadByVehicleId(int vehicleId, string tableName);
        Task<string> GetLastDownloadByTableName(string tableName);
        Task<List<int>> GetAllTrackedTireFleetId(string tableName);
        /// <summary>
        /// lastDownload defaults to null, so a call passing only tableName compiles.
        /// </summary>
        Task UpdateLastDownloadByTableName(string tableName, string lastDownload = null);
        Task UpdateLastDownloadByFleetIdForVehicle(int fleetId, string tableName, string lastdate);
    }
}
