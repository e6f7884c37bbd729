/*
 * Declares asynchronous scrapped-inspection operations: deleting, saving and uploading records,
 * groups and photos, fetching photo bytes, and looking up tire details from an RFID hex string.
 */
using System.Threading.Tasks;

using Belvabex.ToolboxTouch.Domain.Model;

namespace Belvabex.ToolboxTouch.Domain.Interfaces.Http
{
    public interface IScrappedInspectionsHttpRepository
    {
        Task<Result> DeleteScrappedInspectionOnlineAsync(int scrappedInspectionId);

        Task<ScrappedInspectionResult> SaveScrappedInspection(ScrappedInspection scrappedInspection);

        Task<bool> UploadScrappedInspectionPhoto(System.IO.Stream stream, int scrappedInspectionId, string photoFileName);

        Task<byte[]> GetScrappedInspectionPhoto(int scrappedInspectionId);

        Task<Result> UploadScrappedInspectionGroup(ScrappedInspectionGroup scrappedInspectionGroup);

        Task<Result> UploadScrappedInspectionPhoto(ScrappedInspectionPhoto scrappedInspectionPhoto);

        /// <summary>
        /// Unlike the stream upload above, which is keyed by inspection id, this one is keyed by a
        /// photo record id and takes the file name before the stream.
        /// </summary>
        Task<bool> UploadScrappedInspectionPhotoAsync(int scrappedInspectionPhotoId, string filename, System.IO.Stream fileStream);

        Task<RFIDResult> GetTireDetailByRFIDAsync(string rfidHex);
    }
}
