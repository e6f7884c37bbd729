namespace Belvabex.ToolboxTouch.Domain.Model
{
    public static class FleetExtensionMethods
    {
        /// <summary>
        /// The fleet's alias when it has one, otherwise its name; null for a null fleet.
        /// </summary>
        public static string GetDisplayName(this Fleet self)
        {
            if (!string.IsNullOrWhiteSpace(self?.AliasName)) return self.AliasName;
            return self?.Name;
        }

        /// <summary>
        /// The fleet's alias when it has one, otherwise its name; null for a null fleet.
        /// </summary>
        public static string GetDisplayName(this FleetModel self)
        {
            if (!string.IsNullOrWhiteSpace(self?.AliasName)) return self.AliasName;
            return self?.Name;
        }
    }
}
