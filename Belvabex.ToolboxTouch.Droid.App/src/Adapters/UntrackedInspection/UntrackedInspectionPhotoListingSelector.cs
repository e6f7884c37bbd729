/*
 * Selects the row layout for the recycler adapter. Every item gets the photo row layout as its
 * view type, and GetItemLayoutId returns that view type unchanged as the layout id.
 */
using Android.Views;
using Belvabex.ToolboxTouch.App.Core.Models.UntrackedInspection;
using MvvmCross.DroidX.RecyclerView.ItemTemplates;
namespace Belvabex.ToolboxTouch.Droid.App.Adapters.UntrackedInspection
{
    public class UntrackedInspectionPhotoListingSelector : IMvxTemplateSelector
    {
        public int ItemTemplateId { get; set; }

        public int GetItemLayoutId(int fromViewType)
        {
            return fromViewType;
        }

        public int GetItemViewType(object forItemObject)
        {
            return Resource.Layout.row_untracked_inspection_photo_item;
        }
    }
}
