/*
 * Declares asynchronous downloads of tirematics solutions, devices, sensors and fleet-depot
 * solutions, plus reading and updating task details for one vehicle. Solutions and devices come
 * either as the active set or filtered by a lastDate string. Sensors and fleet-depot solutions can
 * be fetched by user favourite or by fleet id with a lastDownload string.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Belvabex.ToolboxTouch.Domain.Model;

namespace Belvabex.ToolboxTouch.Domain.Interfaces.Http
{
    public interface ITirematicsHttpRepository
    {
        Task<List<TirematicsSolution>> DownloadActiveTirematicsSolutionsAsync();

        Task<List<TirematicsSolution>> DownloadTirematicsSolutionsAsync(string lastDate);

        Task<List<TirematicsSolutionDevice>> DownloadActiveTirematicsSolutionDevicesAsync();

        Task<List<TirematicsSolutionDevice>> DownloadTirematicsSolutionDevicesAsync(string lastDate);

        Task<List<FleetDepotSolution>> DownloadFleetDepotSolutionsByUserFavourite();

        Task<List<TirematicsSensor>> DownloadTirematicsSensorsByUserFavourite();

        Task<List<TirematicsSensor>> DownloadTirematicsSensorsByFleetId(int fleetId, string lastDownload);

        Task<List<FleetDepotSolution>> DownloadFleetDepotSolutionsByFleetId(int fleetId, string lastDownload);

        Task<List<TirematicsSensor>> DownloadTirematicsSensorsByIndividualVehicleId(int individualVehicleId);

        Task<List<TirematicsVehicleEntity>> GetTirematicsVehicleList(TirematicsVehicleListSearchRequest search);

        /// <summary>
        /// Needs both a fleet depot id and a vehicle id, and returns one TirematicsTaskDetail
        /// rather than a list.
        /// </summary>
        Task<TirematicsTaskDetail> GetTirematicsTaskDetail(int fleetDepotId, int individualVehicleId);

        /// <summary>
        /// One bool covers the whole list of task updates.
        /// </summary>
        Task<bool> UpdateTirematicsTaskDetail(List<UpdateTirematicsTaskModel> tasks);
    }
}
