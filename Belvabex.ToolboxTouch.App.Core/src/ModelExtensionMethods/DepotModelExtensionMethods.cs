/*
 * Picks a depot's label: AliasName when it has visible text, otherwise Name; a null depot yields
 * null.
 */
using Belvabex.ToolboxTouch.Domain.Model;

namespace Belvabex.ToolboxTouch.App.Core.ModelExtensionMethods
{
    public static class DepotModelExtensionMethods
    {
        public static string GetDisplayName(this DepotModel self)
        {
            if (!string.IsNullOrWhiteSpace(self?.AliasName)) return self.AliasName;
            return self?.Name;
        }
    }
}
