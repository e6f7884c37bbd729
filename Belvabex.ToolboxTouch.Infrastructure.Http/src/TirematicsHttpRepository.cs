/*
 * Fetches tirematics solutions, solution devices, sensors and fleet-depot solutions, and reads and
 * updates task details through the Tirematics API route. The constructor builds that route's base
 * from the configured API URL. Most methods build a relative path and call the inherited
 * DownloadItems or DownloadItem helper. The vehicle list search and the task update instead post
 * an object through UploadItems. Solutions and solution devices each have two downloads: an Active
 * one with no arguments and one that passes a lastDownload value.
 */
using Belvabex.ToolboxTouch.Domain.Interfaces.Http;
using Belvabex.ToolboxTouch.Domain.Model;
using Belvabex.ToolboxTouch.Domain.Utilities;
using Belvabex.ToolboxTouch.Infrastructure.Http.Client;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using System.Threading.Tasks;

namespace Belvabex.ToolboxTouch.Infrastructure.Http.Repositories
{
    public class TirematicsHttpRepository : HttpRepositoryBase, ITirematicsHttpRepository
    {
        public TirematicsHttpRepository(IHttpClient httpClient)
            : base(httpClient)
        {
            clientBaseUrl = string.Format(
                CultureInfo.InvariantCulture,
                "{0}/api/Tirematics/",
                ApplicationContext.ApiUrl);
        }

        public async Task<List<TirematicsSolution>> DownloadActiveTirematicsSolutionsAsync()
        {
            var apiPath = "GetActiveTirematicsSolutions";
            return await DownloadItems<TirematicsSolution>(apiPath);
        }

        /// <summary>
        /// lastDate is appended raw after lastDownload=, so it must already be safe for a query
        /// string. A null value leaves the parameter empty, because string concatenation treats
        /// null as empty.
        /// </summary>
        public async Task<List<TirematicsSolution>> DownloadTirematicsSolutionsAsync(string lastDate)
        {
            var apiPath = "GetTirematicsSolutions?lastDownload=" + lastDate;
            return await DownloadItems<TirematicsSolution>(apiPath);
        }

        public async Task<List<TirematicsSolutionDevice>> DownloadActiveTirematicsSolutionDevicesAsync()
        {
            var apiPath = "GetActiveTirematicsSolutionDevices";
            return await DownloadItems<TirematicsSolutionDevice>(apiPath);
        }

        public async Task<List<TirematicsSolutionDevice>> DownloadTirematicsSolutionDevicesAsync(string lastDate)
        {
            var apiPath = "GetTirematicsSolutionDevices?lastDownload=" + lastDate;
            return await DownloadItems<TirematicsSolutionDevice>(apiPath);
        }

        public async Task<List<FleetDepotSolution>> DownloadFleetDepotSolutionsByUserFavourite()
        {
            var apiPath = "GetFleetDepotSolutionsByUserFavourite";
            return await DownloadItems<FleetDepotSolution>(apiPath);
        }

        public async Task<List<TirematicsSensor>> DownloadTirematicsSensorsByUserFavourite()
        {
            var apiPath = "GetTirematicsSensorsByUserFavourite";
            return await DownloadItems<TirematicsSensor>(apiPath);
        }

        /// <summary>
        /// For fleet 5 and lastDownload D the path is
        /// GetTirematicsSensorsByFleetId?fleetId=5&amp;lastDownload=D. The depot solution download
        /// below sends the same two parameters.
        /// </summary>
        public async Task<List<TirematicsSensor>> DownloadTirematicsSensorsByFleetId(int fleetId, string lastDownload)
        {
            var apiPath = string.Format("GetTirematicsSensorsByFleetId?fleetId={0}&lastDownload={1}", fleetId, lastDownload);
            return await DownloadItems<TirematicsSensor>(apiPath);
        }

        public async Task<List<FleetDepotSolution>> DownloadFleetDepotSolutionsByFleetId(int fleetId, string lastDownload)
        {
            var apiPath = string.Format("GetFleetDepotSolutionsByFleetId?fleetId={0}&lastDownload={1}", fleetId, lastDownload);
            return await DownloadItems<FleetDepotSolution>(apiPath);
        }

        public async Task<List<TirematicsSensor>> DownloadTirematicsSensorsByIndividualVehicleId(int individualVehicleId)
        {
            var apiPath = string.Format("GetTirematicsSensorsByIndividualVehicleId?individualVehicleId={0}", individualVehicleId);
            return await DownloadItems<TirematicsSensor>(apiPath);
        }

        /// <summary>
        /// Although named Get, it posts the search request through UploadItems and reads the reply
        /// as a list of vehicle entities. The endpoint is GetTirematicVehicleList, without the s.
        /// </summary>
        public async Task<List<TirematicsVehicleEntity>> GetTirematicsVehicleList(TirematicsVehicleListSearchRequest search)
        {
            var apiPath = "GetTirematicVehicleList";

            return await UploadItems<TirematicsVehicleListSearchRequest, List<TirematicsVehicleEntity>>(search, apiPath);
        }

        /// <summary>
        /// Returns one task detail for the pair of ids rather than a list, which is why it uses
        /// DownloadItem.
        /// </summary>
        public async Task<TirematicsTaskDetail> GetTirematicsTaskDetail(int fleetDepotId, int individualVehicleId)
        {
            var apiPath = $"GetTirematicsTaskDetail?fleetDepotId={fleetDepotId}&individualVehicleId={individualVehicleId}";

            return await DownloadItem<TirematicsTaskDetail>(apiPath);
        }


        /// <summary>
        /// Not marked async, so it returns the helper's task directly, and the caller awaits the
        /// bool from UploadItems.
        /// </summary>
        public Task<bool> UpdateTirematicsTaskDetail(List<UpdateTirematicsTaskModel> tasks)
        {
            var apiPath = "UpdateTirematicsTaskDetail";

            return UploadItems<List<UpdateTirematicsTaskModel>, bool>(tasks, apiPath);
        }
    }
}
