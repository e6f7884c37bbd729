/*
 * Picks each list item's layout from the item's runtime type, and uses that layout id as the view
 * type itself, so GetItemLayoutId just hands it back unchanged.
 */
using System;
using System.Collections.Generic;
using Belvabex.ToolboxTouch.App.Core.ViewModels.Fleets;
using Belvabex.ToolboxTouch.App.Core.ViewModels.Fleets.Locations;
using MvvmCross.DroidX.RecyclerView.ItemTemplates;
using static Belvabex.ToolboxTouch.Droid.App.Resource;

namespace Belvabex.ToolboxTouch.Droid.App.Adapters
{
    public class FleetListingSelector : IMvxTemplateSelector
    {
        private readonly Dictionary<Type, int> itemTemplateSelector = new Dictionary<Type, int>
        {
            { typeof(FleetItemViewModel), Layout.item_view_fleet},
            { typeof(LocationItemViewModel), Layout.item_view_location}
        };

        public int ItemTemplateId { get; set; }

        public int GetItemLayoutId(int fromViewType)
        {
            return fromViewType;
        }

        public int GetItemViewType(object forItemObject)
        {
            // Lookup uses the exact runtime type, so a subclass of either view model throws
            // KeyNotFoundException, and a null item throws NullReferenceException.
            return itemTemplateSelector[forItemObject.GetType()];
        }
    }
}
