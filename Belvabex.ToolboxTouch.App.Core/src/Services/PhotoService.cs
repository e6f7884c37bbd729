/*
 * Uploads the unsynced photos of a transaction when a PhotoUploadMessage arrives. The constructor
 * subscribes to the message on a thread-pool thread. The handler checks connectivity before
 * passing the message's transaction id to the upload service.
 */
using Belvabex.ToolboxTouch.App.Core.Messages;
using Belvabex.ToolboxTouch.Domain.Interfaces.Platform;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using MvvmCross.Plugin.Messenger;

namespace Belvabex.ToolboxTouch.App.Core.Services
{
    public class PhotoService : IPhotoService
    {
        private readonly IMvxMessenger mvxMessenger;
        private readonly IPhotoUploadService photoUploadService;
        private readonly IPlatformService platformService;
        /// <summary>
        /// Static, so only the first PhotoService constructed subscribes; later instances share the
        /// token and never receive messages themselves.
        /// </summary>
        private static MvxSubscriptionToken mvxSubscriptionToken;
        public PhotoService(IMvxMessenger mvxMessenger, IPhotoUploadService photoUploadService, IPlatformService platformService)
        {
            this.mvxMessenger = mvxMessenger;
            this.photoUploadService = photoUploadService;
            this.platformService = platformService;

            if (mvxSubscriptionToken == null)
            {
                mvxSubscriptionToken = mvxMessenger.SubscribeOnThreadPoolThread<PhotoUploadMessage>(OnSelectedMessage);
            }
        }

        /// <summary>
        /// Being async void, it has no caller to observe failures, so exceptions from the
        /// connectivity check or the upload are caught and written to debug output.
        /// </summary>
        private async void OnSelectedMessage(PhotoUploadMessage photoUploadMessage)
        {
            try
            {
                // When offline the message is dropped; nothing here retries it later.
                if (await platformService.IsConnectedToNetwork())
                {
                    await photoUploadService.ProcessUnsyncPhotosAsync(photoUploadMessage.TransactionSurrogateId);
                }
            }
            catch (System.Exception exception)
            {
                System.Diagnostics.Debug.WriteLine(exception);
            }

            if (mvxSubscriptionToken == null)
            {
                mvxMessenger.Unsubscribe<PhotoUploadMessage>(mvxSubscriptionToken);
            }
        }
    }
}
