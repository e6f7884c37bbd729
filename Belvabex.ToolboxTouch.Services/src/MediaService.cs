/*
 * Wraps device media actions (picking a photo, taking one with the camera, scanning a barcode) so
 * callers get result objects rather than raw provider calls. The picker and camera methods check
 * the provider's capability flags first. If a flag is false they return a failed ActionResult
 * carrying a localized message from the resource loader, without calling the provider. Otherwise
 * they fill the result through TrySet. Barcode scanning uses ZXing's MobileBarcodeScanner with its
 * default overlay and always returns a QRScanResultModel; its text is null when the scanner yields
 * no result or throws.
 */
using System.Threading.Tasks;
using Belvabex.ToolboxTouch.Domain.Enums;
using Belvabex.ToolboxTouch.Domain.Helpers;
using Belvabex.ToolboxTouch.Domain.Interfaces.Providers;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Model;
using ZXing;
using ZXing.Mobile;

namespace Belvabex.ToolboxTouch.Services
{
    public class MediaService : IMediaService
    {
        private readonly IResourceLoader resourceLoader;
        private readonly IMediaProvider mediaProvider;
        private readonly IAnalyticsService analyticsService;

        public MediaService(IResourceLoader resourceLoader,
            IMediaProvider mediaProvider, IAnalyticsService analyticsService)
        {
            this.resourceLoader = resourceLoader;
            this.mediaProvider = mediaProvider;
            this.analyticsService = analyticsService;
        }

        public async Task<ActionResult<string>> SelectImageFromDevice()
        {
            var result = ActionResult<string>.Create();

            // When the picker is unsupported the provider is never called and the result fails
            // with the PhotoSelectionNotAvailable text.
            if (!mediaProvider.IsPickerSupported)
            {
                result.SetToFail().AddMessage(resourceLoader.GetString("PhotoSelectionNotAvailable"));
                return result;
            }

            await result.TrySet(() => mediaProvider.PickPhotoAsync());

            return result;
        }

        public async Task<ActionResult<string>> TakePhoto(string directory, string name)
        {
            // Callers that pass no resolution get PhotoResolution.MediumPhoto.
            return await TakePhoto(directory, name, PhotoResolution.MediumPhoto);
        }

        public async Task<ActionResult<string>> TakePhoto(string directory, string name, PhotoResolution photoResolution)
        {
            var result = ActionResult<string>.Create();

            // Camera presence and photo support must both be true; if either is false the result
            // fails with the CameraUnavailableMessage text.
            if (!mediaProvider.IsCameraAvailable || !mediaProvider.IsTakePhotoSupported)
            {
                result.SetToFail().AddMessage(resourceLoader.GetString("CameraUnavailableMessage"));
                return result;
            }

            await result.TrySet(() => mediaProvider.TakePhotoAsync(directory, name, photoResolution));
            return result;
        }

        /// <summary>
        /// This method will scan a barcode with the camera
        /// </summary>
        public async Task<QRScanResultModel> ScanQRImage(QRScanRequestType requestType)
        {
            string resultText = null;
            try
            {
                var scanner = new MobileBarcodeScanner { UseCustomOverlay = false };
                var result = await scanner.Scan();

                if (ApplicationHelper.SelectedPlatform == ApplicationHelper.ApplicationPlatform.Android)
                {
                    await Task.Delay(300);//HACK: Keyboard will not come up if the scan is very fast.
                }
                resultText = result?.Text;
            }
            catch (System.Exception ex)
            {
                // The exception is logged with no extra properties and then swallowed. The caller
                // still gets a model, with null text.
                analyticsService.TrackError(ex, null);
            }
            return new QRScanResultModel(resultText, requestType);
        }
    }
}
