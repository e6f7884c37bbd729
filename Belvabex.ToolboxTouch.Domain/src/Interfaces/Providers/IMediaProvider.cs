/*
 * Declares photo capture and picking, with three capability flags a caller can check beforehand.
 * Both TakePhotoAsync overloads take a directory and photo name, one adds a PhotoResolution, and
 * every member that yields a photo returns a string.
 */
using System.Threading.Tasks;
using Belvabex.ToolboxTouch.Domain.Enums;

namespace Belvabex.ToolboxTouch.Domain.Interfaces.Providers
{
    public interface IMediaProvider
    {
        bool IsPickerSupported { get; }
        bool IsCameraAvailable { get; }
        bool IsTakePhotoSupported { get; }
        Task<string> TakePhotoAsync(string directory, string photoName);
        Task<string> TakePhotoAsync(string directory, string photoName, PhotoResolution photoResolution);
        Task<string> PickPhotoAsync();
    }
}
