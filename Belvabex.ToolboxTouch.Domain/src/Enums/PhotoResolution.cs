namespace Belvabex.ToolboxTouch.Domain.Enums
{
    /// <summary>
    /// Resolution a photo is taken at.
    /// </summary>
    public enum PhotoResolution
    {
        Low,
        Medium,
        MediumPhoto,
        High
    }
}
