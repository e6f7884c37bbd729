/*
 * Converts a vehicle into a list item view model by serializing it to JSON and deserializing that
 * text, so properties with matching names are copied and all others keep their defaults.
 */
using Belvabex.Common.App.Core;
using Belvabex.ToolboxTouch.Domain.Model;
using Belvabex.ToolboxTouch.Domain.Model.Interfaces;
using Belvabex.ToolboxTouch.App.Core.ViewModels;
using Newtonsoft.Json;

namespace Belvabex.ToolboxTouch.App.Core.ModelExtensionMethods
{
    public static class VehicleExtensionMethods
    {
        public static VehicleListItemViewModel ToListItem(this Vehicle self)
        {
            var json = JsonConvert.SerializeObject(self);
            return JsonConvert.DeserializeObject<VehicleListItemViewModel>(json);
        }
    }
}
