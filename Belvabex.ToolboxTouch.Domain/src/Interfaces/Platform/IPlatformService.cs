/*
 * Declares device and platform services reached through one interface. These cover version, build,
 * device id, family and culture, network state, sound, vibration, email, browser and app store
 * links, and a scanning connection. It also handles local storage of vehicle layout and test
 * tracked tire photos. Some members are synchronous and others return tasks.
 */
using Belvabex.ToolboxTouch.Domain.Enums;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Globalization;

namespace Belvabex.ToolboxTouch.Domain.Interfaces.Platform
{
    public interface IPlatformService
    {
        string GetVersionNumber();
        string GetBuildNumber();
        Task<string> GetPackagedFileAsync(string folderName, string fileName);
        Task ComposeEmail(string recipientEmail, string messageBody);
        string GetDeviceFamily();
        Task<bool> IsConnectedToNetwork();
        /// <summary>
        /// repeat defaults to 1 when the caller omits it.
        /// </summary>
        Task PlaySound(string filePath, int repeat = 1);
        Task<bool> UpdateLocalDatabase();
        Task<string> GetAppStoreAppVersion();
        Task OpenAppStore();
        Task SaveVehicleLayoutPhoto(byte[] imageData, string fileName);
        Task<string> GetVehicleLayoutPhoto(string fileName);
        string GetDeviceId();
        void Vibrate();
        void CopyVehicleLayoutImages();
        void OpenPlatformSettingsPageForApp();
        Task<List<string>> GetFilesFromVehicleLayoutsFolder();
        bool IsFileExists(string filename);
        Task SaveTestTrackedTirePhoto(byte[] imageData, string fileName);
        /// <summary>
        /// Returns the string synchronously, while GetVehicleLayoutPhoto, its counterpart for
        /// layout images, returns a task.
        /// </summary>
        string GetTestTrackedTirePhoto(string fileName);
        Task SaveInspectionsPhotoToPhotoAlbam(string sourceFile, Module module, string fileName);
        Task OpenBrowserLink(string url);
        Task<bool> ConnectScannect(QRScanRequestType requestType);
        CultureInfo GetDeviceCulture();
    }
}
