/*
 * SQLite row for a country, holding its currency link and preferred units as raw bytes; ignored
 * getters expose three of those bytes as unit enums without storing anything extra.
 */
using SQLite;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class Country
    {
        [PrimaryKey]
        public int Id { get; set; }

        [MaxLength(50)]
        public string Name { get; set; }

        public int CurrencyId { get; set; }

        public byte UOMPressureUnit { get; set; }

        public byte UOMTreadDepth { get; set; }

        public byte? PreferredMountingPositionDesc { get; set; }

        public byte? PreferredColorIndication { get; set; }

        public byte UOMMileage { get; set; }

        public byte? UOMTemperature { get; set; }

        [Ignore]
        public TreadDepthUnit UOMTreadDepthEnum { get { return (TreadDepthUnit)UOMTreadDepth; } }

        [Ignore]
        public PressureUnit UOMPressureUnitEnum { get { return (PressureUnit)UOMPressureUnit; } }

        [Ignore]
        public MileageUnit UOMMileageEnum { get { return (MileageUnit)UOMMileage; } }
    }
}
