/*
 * Odometer reading results plus a conflict flag; the list is null until assigned.
 */
namespace Belvabex.ToolboxTouch.Domain.Model
{
    using System.Collections.Generic;

    public class TOdometerReadingSyncResponseModel
    {
        public bool HasConflict { get; set; }

        public List<TestOdometerReadingResponse> TestOdometerReadingResponses { get; set; }
    }
}
