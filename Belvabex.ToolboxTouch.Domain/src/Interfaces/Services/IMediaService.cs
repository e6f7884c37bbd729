/*
 * Declares asynchronous photo capture, image selection from the device and QR scanning; the photo
 * methods wrap their string result in ActionResult.
 */
using Belvabex.ToolboxTouch.Domain.Enums;
using Belvabex.ToolboxTouch.Domain.Helpers;
using Belvabex.ToolboxTouch.Domain.Model;
using System.Threading.Tasks;

namespace Belvabex.ToolboxTouch.Domain.Interfaces.Services
{
    public interface IMediaService
    {
        Task<ActionResult<string>> TakePhoto(string directory, string name);

        /// <summary>
        /// This overload adds a PhotoResolution to the two-argument TakePhoto.
        /// </summary>
        Task<ActionResult<string>> TakePhoto(string directory, string name, PhotoResolution photoResolution);

        Task<ActionResult<string>> SelectImageFromDevice();

        Task<QRScanResultModel> ScanQRImage(QRScanRequestType requestType);
    }
}
