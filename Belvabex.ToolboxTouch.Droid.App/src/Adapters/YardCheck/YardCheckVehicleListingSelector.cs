/*
 * Picks the row layout from the exact runtime type of each vehicle list item, using the layout
 * resource id itself as the view type.
 */
using System.Collections.Generic;
using MvvmCross.DroidX.RecyclerView.ItemTemplates;
using System;
using Belvabex.ToolboxTouch.App.Core.ViewModels.YardCheck.Vehicles;
using Java.Lang;

namespace Belvabex.ToolboxTouch.Droid.App.Adapters.YardCheck
{
    public class YardCheckVehicleListingSelector : IMvxTemplateSelector
    {
        #region properties

        public int ItemTemplateId { get; set; }

        #endregion

        #region fields

        /// <summary>
        /// Keys must be exact types: a subclass of one of these view models is not found by the
        /// lookup.
        /// </summary>
        private readonly Dictionary<Type, int> itemTemplateSelector = new Dictionary<Type, int>
        {
            {typeof(YardCheckVehicleViewModel), Resource.Layout.itemview_yarddetails_vehicle},
            {typeof(RegisterVehicleViewModel), Resource.Layout.item_register_vehicle},
            {typeof(CopyVehicleViewModel), Resource.Layout.item_copy_vehicle}
        };

        #endregion
        #region public implementations

        public int GetItemLayoutId(int fromViewType)
        {
            // GetItemViewType already returns a layout resource id, so the view type is passed
            // back unchanged as the layout to inflate.
            return fromViewType;
        }

        public int GetItemViewType(object forItemObject)
        {
            // Throws KeyNotFoundException for an item whose type is not in the map, and
            // NullReferenceException for a null item.
            return itemTemplateSelector[forItemObject.GetType()];
        }

        #endregion
    }
}
