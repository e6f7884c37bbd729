namespace Belvabex.ToolboxTouch.Domain.Model
{
    public static class Enumerations
    {
        /// <summary>
        /// Which mounting position names a country prefers (Country.PreferredMountingPositionDesc);
        /// 2 means the US names.
        /// </summary>
        public enum PreferredMountingPositionDesc
        {
            Standard = 1,
            US = 2
        }
    }
}
