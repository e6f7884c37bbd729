/*
 * Declares asynchronous reads and uploads for untracked inspections, their info records, suggested
 * services and detail photos. UploadInspection sends an UntrackedInspectionUpload and returns an
 * UntrackedInspectionResult. Photos move separately, as a stream up and a byte array down.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Belvabex.ToolboxTouch.Domain.Model;

namespace Belvabex.ToolboxTouch.Domain.Interfaces.Http
{
    public interface IUntrackedInspectionServiceHttpRepository
    {
        Task<List<UntrackedInspection>> GetUntrackedInspectionsByVehicleId(int vehicleId, string lastDownload);
        Task<List<UntrackedInspectionInfo>> GetAllInspectionsInfos();
        Task<List<UntrackedInspectionInfo>> GetUntrackedInspectionInfosByFleetId(int fleetId);
        Task<List<UntrackedInspectionDetailSuggestedServices>> GetUntrackedInspectionDetailSuggestedServices(int fleetId, string lastDownload);
        /// <summary>
        /// The inspection id is a string here, while GetUntrackedInspectionDetailPhoto keys on an
        /// int detail id.
        /// </summary>
        Task<bool> UploadUntrackedInspectionPhoto(Stream stream, string inspectionId, string photoFileName);
        Task<byte[]> GetUntrackedInspectionDetailPhoto(int untrackedInspectionDetailid);
        Task<UntrackedInspectionResult> UploadInspection(UntrackedInspectionUpload untrackedInspectionUpload);

    }
}
