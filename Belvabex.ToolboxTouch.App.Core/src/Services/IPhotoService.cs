namespace Belvabex.ToolboxTouch.App.Core.Services
{
    /// <summary>
    /// The photo upload service. Creating it subscribes to PhotoUploadMessage, after which pending
    /// photos are uploaded whenever such a message arrives while online.
    /// </summary>
    public interface IPhotoService
    {
    }
}
