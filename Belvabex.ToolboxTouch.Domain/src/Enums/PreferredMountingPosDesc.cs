namespace Belvabex.ToolboxTouch.Domain.Enums
{
    /// <summary>
    /// Which mounting position names a country prefers (Country.PreferredMountingPositionDesc); 2 means the US names.
    /// </summary>
    public enum PreferredMountingPosDesc
    {
        Description = 1,
        UsDescription = 2
    }
}
