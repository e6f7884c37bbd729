/*
 * Groups four per-record result lists for scrapped inspections: scanner codes, groups, inspections
 * and photos. Each list is initialized empty, so missing results read as zero items, not as null.
 */
namespace Belvabex.ToolboxTouch.Domain.Model
{
    using System.Collections.Generic;

    public class ScrappedInspectionsResponseModel
    {
        public List<ScannerCodeResponse> ScannerCodeModels { get; set; } = new List<ScannerCodeResponse>();

        public List<ScrappedInspectionGroupResponse> ScrappedInspectionGroupModels { get; set; } = new List<ScrappedInspectionGroupResponse>();

        public List<ScrappedInspectionResponse> ScrappedInspectionModels { get; set; } = new List<ScrappedInspectionResponse>();

        public List<ScrappedInspectionPhotoResponse> ScrappedInspectionPhotoModels { get; set; } = new List<ScrappedInspectionPhotoResponse>();
    }
}
