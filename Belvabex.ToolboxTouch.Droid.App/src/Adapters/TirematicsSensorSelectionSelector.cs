/*
 * Picks a row layout by an item's exact runtime type. Selectable items get the plain selector
 * layout and SelectableSensorData items get the sensor data layout. The layout resource id doubles
 * as the view type, so GetItemLayoutId returns it unchanged.
 */
using System;
using System.Collections.Generic;
using Belvabex.Common.App.Core.ViewModels.Selection.Models;
using Belvabex.ToolboxTouch.App.Core.ViewModels.Selection.Models;
using MvvmCross.DroidX.RecyclerView.ItemTemplates;

namespace Belvabex.ToolboxTouch.Droid.App.Adapters
{
    public class TirematicsSensorSelectionSelector : IMvxTemplateSelector
    {
        private readonly Dictionary<Type, int> itemTemplateSelector = new Dictionary<Type, int>
        {
            {typeof(Selectable), Resource.Layout.selector_item},
            {typeof(SelectableSensorData), Resource.Layout.selectable_sensor_data_item}
        };

        public int ItemTemplateId { get; set; }

        public int GetItemLayoutId(int fromViewType)
        {
            return fromViewType;
        }

        public int GetItemViewType(object forItemObject)
        {
            // The lookup matches the exact type only. A subclass or any unlisted type raises
            // KeyNotFoundException, and a null item fails on GetType.
            return itemTemplateSelector[forItemObject.GetType()];
        }
    }
}
