namespace Belvabex.ToolboxTouch.Domain.Enums
{
    /// <summary>
    /// Which mounting position names a country prefers (Country.PreferredMountingPositionDesc); 2 means the US names.
    /// </summary>
    public enum MountingPositionDesc
    {
        Standard = 1,
        US = 2
    }
}
