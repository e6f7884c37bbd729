/*
 * Ties a test instruction to a fleet and a transport type, with their names, under a string
 * primary key; each of the ids may be null.
 */
using SQLite;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class TestInstructionFitment
    {
        [PrimaryKey]
        public string IdTemp { get; set; }
        public int? TestInstructionId { get; set; }
        public int? FleetId { get; set; }
        public string FleetName { get; set; }
        public int? TransportTypeId { get; set; }
        public string TransportTypeName { get; set; }
    }
}
