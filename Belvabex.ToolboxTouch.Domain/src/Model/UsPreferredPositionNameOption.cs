namespace Belvabex.ToolboxTouch.Domain.Model
{
    /// <summary>
    /// Which mounting position names a country prefers (Country.PreferredMountingPositionDesc); 2 means the US names.
    /// </summary>
    public enum UsPreferredPositionNameOption
    {
        STANDARD_NAME = 1,
        US_NAME = 2
    }
}
