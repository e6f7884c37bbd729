using System.Collections.Generic;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    /// <summary>
    /// One page of the Tirematics vehicle list of some depots, optionally filtered by a search text.
    /// </summary>
    public class TirematicsVehicleListSearchRequest
    {
        public TirematicsVehicleListSearchRequest()
        {
        }

        public TirematicsVehicleListSearchRequest(int pageSize, int page, List<int> depotIds, string searchText)
        {
            PageSize = pageSize;
            Page = page;
            DepotIds = depotIds;
            SearchText = searchText;
        }

        public int PageSize { get; set; }

        public int Page { get; set; }

        public List<int> DepotIds { get; set; }

        public string SearchText { get; set; }
    }
}
