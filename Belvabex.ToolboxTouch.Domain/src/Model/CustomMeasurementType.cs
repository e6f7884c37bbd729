/*
 * SQLite row for a custom measurement type keyed by Id; GrooveOrRib and NoOfInput are kept as raw
 * bytes with no enum mapping here.
 */
using SQLite;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class CustomMeasurementType
    {
        [PrimaryKey]
        public int Id { get; set; }

        public string Name { get; set; }

        public bool IsActive { get; set; }

        public byte GrooveOrRib { get; set; }

        public byte NoOfInput { get; set; }
    }
}
