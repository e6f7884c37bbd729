/*
 * Tells an MvvmCross recycler adapter to use the single photo report item layout for every item,
 * whatever the object, with the view type serving as the layout id.
 */
using MvvmCross.DroidX.RecyclerView.ItemTemplates;

namespace Belvabex.ToolboxTouch.Droid.App.Adapters.ScrappedInspection
{
    public class ScrappedInspectionPhotoReportListingSelector : IMvxTemplateSelector
    {
        public int ItemTemplateId { get; set; }

        public int GetItemLayoutId(int fromViewType)
        {
            return fromViewType;
        }

        public int GetItemViewType(object forItemObject)
        {
            return Resource.Layout.scrapped_inspection_photo_report_item;
        }
    }
}
