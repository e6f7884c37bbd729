/*
 * Maps each RecyclerView item object to a row layout, using the item's exact runtime type as the
 * key. The layout resource id serves directly as the view type.
 */
using System;
using System.Collections.Generic;
using MvvmCross.DroidX.RecyclerView.ItemTemplates;
using Belvabex.ToolboxTouch.App.Core.ViewModels.Tracker.Inspection;
using Belvabex.ToolboxTouch.App.Core.ViewModels.YardCheck.Vehicles;

namespace Belvabex.ToolboxTouch.Droid.App.Adapters.Tracker
{
    public class TrackerVehicleListingSelector : IMvxTemplateSelector
    {
        /// <summary>
        /// Lookup is by exact type, so subclasses or unlisted types get no entry and
        /// GetItemViewType throws KeyNotFoundException.
        /// </summary>
        private readonly Dictionary<Type, int> itemTemplateSelector = new Dictionary<Type, int>{
            { typeof(TrackerVehicleViewModel), Resource.Layout.item_tracker_vehicle_row },
            { typeof(RegisterVehicleViewModel), Resource.Layout.item_list_register_vehicle },
            { typeof(LoadMoreVehiclesViewModel), Resource.Layout.item_left_aligned_text },
        };

        public int ItemTemplateId { get; set; }

        /// <summary>
        /// View types are already layout ids, so this returns its input unchanged.
        /// </summary>
        public int GetItemLayoutId(int fromViewType) => fromViewType;

        public int GetItemViewType(object forItemObject) => itemTemplateSelector[forItemObject.GetType()];
    }
}
