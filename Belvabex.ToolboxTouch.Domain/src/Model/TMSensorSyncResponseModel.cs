/*
 * Holds sensor position-mapping results and sensor results; neither list has an initializer, so
 * both are null until assigned.
 */
namespace Belvabex.ToolboxTouch.Domain.Model
{
    using System.Collections.Generic;

    public class TMSensorSyncResponseModel
    {
        public List<TirematicsSensorPositionMappingResponseModel> TirematicsSensorPositionMappingResponses { get; set; }

        public List<TirematicsSensorResponseModel> TirematicsSensorResponses { get; set; }
    }
}
