/*
 * One tyre position within a vehicle layout, stored through SQLite and bindable through
 * ValidatableBindableBase. It records the position code and its display descriptions, its axle,
 * its place on a grid, and the codes of neighbouring positions. The spare check is derived from
 * the code and is kept out of the table.
 */
using Belvabex.ToolboxTouch.Domain.Model.Interfaces;
using Belvabex.ToolboxTouch.Domain.Validation;
using SQLite;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class VehicleLayoutMountingPosition : ValidatableBindableBase, IHasMountingPositionCode
    {
        public int VehicleLayoutId { get; set; }
        [MaxLength(20)]
        public string MountingPositionCode { get; set; }
        /// <summary>
        /// The eight Next and Prev codes name neighbouring positions clockwise and anticlockwise,
        /// for outer and inner tyres. Following them moves from one position to another, and a null
        /// code means that neighbour is not set.
        /// </summary>
        [MaxLength(20)]
        public string NextMountingPositionCodeClockwiseOuter { get; set; }
        [MaxLength(20)]
        public string NextMountingPositionCodeClockwiseInner { get; set; }
        [MaxLength(20)]
        public string NextMountingPositionCodeAntiClockwiseOuter { get; set; }
        [MaxLength(20)]
        public string NextMountingPositionCodeAntiClockwiseInner { get; set; }
        [MaxLength(20)]
        public string PrevMountingPositionCodeClockwiseOuter { get; set; }
        [MaxLength(20)]
        public string PrevMountingPositionCodeClockwiseInner { get; set; }
        [MaxLength(20)]
        public string PrevMountingPositionCodeAntiClockwiseOuter { get; set; }
        [MaxLength(20)]
        public string PrevMountingPositionCodeAntiClockwiseInner { get; set; }
        [MaxLength(20)]
        public string Description { get; set; }
        [MaxLength(10)]
        public string CodeDual { get; set; }
        public int? Order { get; set; }
        /// <summary>
        /// Grid coordinates are bytes, so each lies between 0 and 255; null means not placed.
        /// </summary>
        public byte? XAxis { get; set; }
        public byte? YAxis { get; set; }
        public int? AxleNumber { get; set; }
        public bool? IsOuterTire { get; set; }
        [MaxLength(20)]
        public string USDescription { get; set; }

        /// <summary>
        /// Computed only, so Ignore keeps it out of the table. It is true only when the code is
        /// exactly "SP". The comparison is case-sensitive, and a null code gives false.
        /// </summary>
        [Ignore]
        public bool IsSpareTire
        {
            get { return this.MountingPositionCode == "SP"; }
        }
    }
}
