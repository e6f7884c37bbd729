namespace Belvabex.ToolboxTouch.Domain.Helpers
{
    public static class ObjectExtensions
    {
        /// <summary>
        /// True when the reference is null.
        /// </summary>
        public static bool IsNull(this object value)
        {
            return value == null;
        }
    }
}
