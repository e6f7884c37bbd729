/*
 * Stores one inspection of a tracked test tire at a mounting position on a vehicle. It keeps
 * fitment-time and inspection-time values side by side: odometer reading ids, average RTD,
 * pressure, cut and chip damage, circumference distance, groove, lug, sipes, DOT facing and
 * comments. The original position and axle codes are stored beside the current ones. sqlite-net
 * does not store the members marked Ignore, such as the child measurement lists and the tire view,
 * so a loaded row has them null until they are assigned.
 */
using SQLite;
using System;
using System.Collections.Generic;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class TestTrackedTireInspection
    {
        [PrimaryKey]
        public int Id { get; set; }

        public int? LastTestTrackedTireInspectionId { get; set; }

        public int? FitmentNumberOfMeasurement { get; set; }
        public int? InspectionNumberOfMeasurement { get; set; }
        public byte? TestTrackedTireStatus { get; set; }

        public int IndividualVehicleId { get; set; }

        public string MountingPositionCode { get; set; }
        
        public int TestTrackedTireId { get; set; }

        /// <summary>
        /// Unlike InspectionTestOdometerReadingId, this is a plain int, so it is 0 when unset
        /// rather than null.
        /// </summary>
        public int FitmentTestOdometerReadingId { get; set; }

        public decimal? FitmentAverageRtd { get; set; }
       
        public decimal? FitmentPressure { get; set; }

        public int? FitmentCutChipDamageId { get; set; }
       
        public string FitmentCutChipRemarks { get; set; }

        public byte? FitmentCutChipAppearance { get; set; }

        public int? FitmentCutChipToBelt { get; set; }

        public int? InspectionTestOdometerReadingId { get; set; }

        public decimal? InspectionAverageRtd { get; set; }
       
        public decimal? InspectionPressure { get; set; }

        public int? InspectionCutChipDamageId { get; set; }

        public string InspectionCutChipRemarks { get; set; }

        public byte? InspectionCutChipAppearance { get; set; }

        public int? InspectionCutChipToBelt { get; set; }

        public int? DamageId { get; set; }

        public decimal? WearRatio { get; set; }
       
        public string AxleCode { get; set; }

        public int? TransportTypeId { get; set; }

        public byte? Status { get; set; }

        public bool IsIncludedInReport { get; set; }

        public bool IsCurrent { get; set; }
       
        public bool IsDeleted { get; set; }

        public string CreatedBy { get; set; }

        public DateTime CreatedDateTime { get; set; }

        public string LastUpdateBy { get; set; }

        public DateTime LastUpdateDateTime { get; set; }

        /// <summary>
        /// A stored string kept beside LastUpdateDateTime; nothing here keeps the two in step.
        /// </summary>
        public string LastUpdateDateTimeString { get; set; }

        public byte? FitmentCircumferenceDistance { get; set; }

        /// <summary>
        /// Marked Ignore, so it exists only in memory.
        /// </summary>
        [Ignore]
        public bool IsDemountDelete { get; set; }

        public int? FitmentGroove { get; set; }

        public int? FitmentLug { get; set; }

        public int? FitmentSipes { get; set; }

        public byte? InspectionCircumferenceDistance { get; set; }
        
        public int? InspectionGroove { get; set; }
        
        public int? InspectionLug { get; set; }
        
        public int? InspectionSipes { get; set; }
        
        /// <summary>
        /// The custom measurement rows in TestTrackedTireInspectionCM also carry a MountGUID.
        /// </summary>
        public string MountGUID { get; set; }
        
        public string FitmentComment { get; set; }
        
        public string InspectionComment { get; set; }

        public string OriginalMountingPositionCode { get; set; }

        public string OriginalAxleCode { get; set; }

        public byte? FitmentDOTFacing { get; set; }

        public byte? InspectionDOTFacing { get; set; }

        public decimal? WearLifeByHour { get; set; }

        public decimal? WearLife { get; set; }

        public bool IsUpdated { get; set; }

        /// <summary>
        /// The blank line does not detach the attribute, so TestTrackedTire is still ignored by the
        /// table mapping.
        /// </summary>
        [Ignore]

        public ViewTestTrackedTire TestTrackedTire { get; set; }
        
        [Ignore]
        public string DisplayMountingPositionCode { get; set; }
       
        [Ignore]
        public string MountingPositionColorCode { get; set; }

        /// <summary>
        /// Like the other lists below, this is not loaded with the row and stays null unless it is
        /// assigned.
        /// </summary>
        [Ignore]
        public List<TestTrackedTireInspectionRTD> TestTrackedTireInspectionRTDs { get; set; }

        [Ignore]
        public List<TestTrackedTireInspectionHT> TestTrackedTireInspectionHTs { get; set; }

        [Ignore]
        public List<TestTrackedTireInspectionDamage> TestTrackedTireInspectionDamages { get; set; }
        [Ignore]
        public List<TestTrackedTireInspectionIW> TestTrackedTireInspectionIWs { get; set; }

        [Ignore]
        public List<TestTrackedTireInspectionPhoto> TestTrackedTireInspectionPhotos { get; set; }

        [Ignore]

        public List<TestTrackedTireInspectionCM> TestTrackedTireInspectionCMs { get; set; }
    }
}
