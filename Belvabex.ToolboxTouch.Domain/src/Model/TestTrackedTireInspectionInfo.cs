/*
 * Combines position fields (code, axis values, outer flag, order and axle) with tire and
 * inspection fields (product name, odometer reading dates, average RTD, ids and color). TireColor
 * picks between two colors of the attached tire, depending on PreferredColorTire.
 */
using System;
using SQLite;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class TestTrackedTireInspectionInfo
    {
        public int Id { get; set; }
        
        public string Code { get; set; }
       
        public int? AxisMinY { get; set; }
       
        public byte? AxisX { get; set; }
      
        public bool? IsOuterTire { get; set; }
       
        public int? Order { get; set; }

        public int? AxleId { get; set; }

        public string Name { get; set; }
        public string ProductName { get; set; }
        public DateTime? FitmentOdometerReadingDate { get; set; }
        public DateTime? InspectionOdometerReadingDate { get; set; }
        public DateTime LastUpdateDateTime { get; set; }
        public decimal? InspectionAverageRtd { get; set; }
        public int? TestTrackedTireId { get; set; }
        public int? TestTrackedTireInspectionId { get; set; }
        public int? TestInstructionProductId { get; set; }
        public string Color { get; set; }
        public string NextMountingPositionCodeAntiClockwiseOuter { get; set; }
        public string PrevMountingPositionCodeAntiClockwiseOuter { get; set; }
        public int? AxleNumber { get; set; }

        public ViewTestTrackedTire TestTrackedTire { get; set; }

        public string DisplayMountingPositionCode { get; set; }

        /// <summary>
        /// Ignore keeps this flag out of the table, and TireColor has no setter, so its value is
        /// worked out again on every read.
        /// </summary>
        [Ignore]
        public bool PreferredColorTire { get; set; }

        [Ignore]
        public string TireColor { get { return PreferredColorTire ? TestTrackedTire.Color : TestTrackedTire.ValidationColor; } }

        public byte? InspectionStatus { get; set; }
    }
}
