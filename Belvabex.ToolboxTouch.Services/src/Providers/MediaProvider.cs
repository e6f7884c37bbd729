using System.Collections.Concurrent;
using System.IO;
using System.Threading.Tasks;
using Belvabex.ToolboxTouch.Domain.Enums;
using Belvabex.ToolboxTouch.Domain.Interfaces.Providers;
using PCLStorage;

namespace Belvabex.ToolboxTouch.Services.Providers
{
    /// <summary>
    /// Camera and photo picker. The camera is a device this build does not have: a photo exists
    /// only when one has been handed in (HandPhoto, e.g. by a test playing the user with the
    /// camera); with none waiting, taking or picking a photo ends as if the user had cancelled
    /// and gives null.
    /// </summary>
    public class MediaProvider : IMediaProvider
    {
        private readonly ConcurrentQueue<string> handedPhotos = new ConcurrentQueue<string>();

        public bool IsPickerSupported => true;

        public bool IsCameraAvailable => true;

        public bool IsTakePhotoSupported => true;

        /// <summary>
        /// Hands in the file at sourcePath as the next photo the camera takes or the picker picks.
        /// </summary>
        public void HandPhoto(string sourcePath)
        {
            if (!string.IsNullOrWhiteSpace(sourcePath))
            {
                handedPhotos.Enqueue(sourcePath);
            }
        }

        public Task<string> TakePhotoAsync(string directory, string photoName)
        {
            return TakePhotoAsync(directory, photoName, PhotoResolution.MediumPhoto);
        }

        /// <summary>
        /// Stores the next handed-in photo as {directory}/{photoName}.jpg under local storage and
        /// returns its path. The resolution is kept as the photo was taken.
        /// </summary>
        public async Task<string> TakePhotoAsync(string directory, string photoName, PhotoResolution photoResolution)
        {
            if (!handedPhotos.TryDequeue(out var sourcePath) || !File.Exists(sourcePath))
            {
                return null;
            }

            IFolder folder = FileSystem.Current.LocalStorage;
            if (!string.IsNullOrWhiteSpace(directory))
            {
                folder = await folder.CreateFolderAsync(directory, CreationCollisionOption.OpenIfExists);
            }

            var fileName = string.IsNullOrEmpty(Path.GetExtension(photoName)) ? photoName + ".jpg" : photoName;
            var file = await folder.CreateFileAsync(fileName, CreationCollisionOption.ReplaceExisting);
            var bytes = File.ReadAllBytes(sourcePath);
            using (var stream = await file.OpenAsync(PCLStorage.FileAccess.ReadAndWrite))
            {
                await stream.WriteAsync(bytes, 0, bytes.Length);
            }
            return file.Path;
        }

        /// <summary>
        /// Returns the path of the next handed-in photo, as a picker returns the chosen file.
        /// </summary>
        public Task<string> PickPhotoAsync()
        {
            if (!handedPhotos.TryDequeue(out var sourcePath) || !File.Exists(sourcePath))
            {
                return Task.FromResult<string>(null);
            }
            return Task.FromResult(sourcePath);
        }
    }
}
