/*
 * Defines the stored vehicle record together with the axle-detail, layout and layout-axle records.
 * Vehicle mixes three kinds of member: SQLite columns; DataAnnotations rules, whose messages are
 * resource names on ErrorMessagesHelper and which apply only when a validator runs them; and
 * Ignore-marked values that stay out of the table. The computed text and image paths read other
 * properties each time they are called. VehicleLayout holds its axles only in memory.
 */
namespace Belvabex.ToolboxTouch.Domain.Model
{
    using System;
    using System.Collections.Generic;
    using Belvabex.ToolboxTouch.Domain.Helpers;
    using Belvabex.ToolboxTouch.Domain.Model.Interfaces;
    using Belvabex.ToolboxTouch.Domain.Validation;
    using Newtonsoft.Json;
    using SQLite;

    # region Vehicle
    public class Vehicle : IVehicleDefaults, IVehiclePressureDefaults, ILastInspectionDateTime
    {
        #region Public Properties

        /// <summary>
        /// sqlite-net's generic queries need a public parameterless constructor to create rows, and
        /// Json.NET also uses this one, so it has to stay.
        /// </summary>
        public Vehicle()
        {
 
        }

        /// <summary>
        /// Sets only Id; every other property keeps its default, such as null for the nullable
        /// limits and false for IsActive.
        /// </summary>
        public Vehicle(int newVehicleId)
        {
            Id = newVehicleId;
        }

        [PrimaryKey]
        public virtual int Id { get; set; }

        /// <summary>
        /// The column allows 100 characters, but validation rejects anything over 50, so a
        /// 60-character number fits the table and still fails validation. Required also rejects
        /// null, empty and whitespace-only strings.
        /// </summary>
        [MaxLength(100)]
        [System.ComponentModel.DataAnnotations.StringLength(50, ErrorMessageResourceName = "VehicleNumberInvalidLengthErrorMessage", ErrorMessageResourceType = typeof(ErrorMessagesHelper))]
        [System.ComponentModel.DataAnnotations.Required(ErrorMessageResourceName = "RequiredErrorMessage", ErrorMessageResourceType = typeof(ErrorMessagesHelper))]
        public virtual string Number { get; set; }

        /// <summary>
        /// Range accepts 0 to 100, and DataAnnotations treats null as valid, so an unset limit
        /// passes. NumericLessThan names CriticalLimit as the other property and sets AllowEquality
        /// to false.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Range(0, 100, ErrorMessageResourceName = "LimitInvalidRangeErrorMessage", ErrorMessageResourceType = typeof(ErrorMessagesHelper))]
        [NumericLessThan("CriticalLimit", AllowEquality = false, ErrorMessageResourceName = "WarningLimitLessThanErrorMessage", ErrorMessageResourceType = typeof(ErrorMessagesHelper))]
        public Byte? WarningLimit { get; set; }

        /// <summary>
        /// A byte holds up to 255, so values from 101 to 255 fit the column but fail this range
        /// check.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Range(0, 100, ErrorMessageResourceName = "LimitInvalidRangeErrorMessage", ErrorMessageResourceType = typeof(ErrorMessagesHelper))]
        public Byte? CriticalLimit { get; set; }

        public int? FleetVehicleSizeGroupId { get; set; }

        public int? VehicleTypeId { get; set; }

        /// <summary>
        /// Required on a nullable int rejects only null, so 0 passes.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Required(ErrorMessageResourceName = "RequiredErrorMessage", ErrorMessageResourceType = typeof(ErrorMessagesHelper))]
        public int? FleetVehicleTypeId { get; set; }

        /// <summary>
        /// As with FleetVehicleTypeId, only null fails here and 0 passes.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Required(ErrorMessageResourceName = "RequiredErrorMessage", ErrorMessageResourceType = typeof(ErrorMessagesHelper))]
        public int? DepotId { get; set; }

        public bool IsTirematicsEquipped { get; set; }

        public int? FleetVehicleDefaultId { get; set; }

        public int? MakerId { get; set; }
        
        public int? VehicleStuctureId { get; set; }

        /// <summary>
        /// Any use of this property raises an Obsolete warning at build time whose message points
        /// to ModelName and VehicleModelId; the column is still stored.
        /// </summary>
        [Obsolete("Populate ModelName from VehicleModelId")]
        public string Model { get; set; }

        public int? HP { get; set; }

        public DateTime? LastInspectionDateTime { get; set; }

        public string LastInspectionDateTimeText { get; set; }

        public byte? PressureLowCatastrophicLimit { get; set; }

        public byte? PressureHighCatastrophicLimit { get; set; }

        public byte? PressureHighCriticalLimit { get; set; }

        public byte? PressureHighWarningLimit { get; set; }

        public double? PressureDiffAcrossAxle { get; set; }

        public int? TemperatureHighCriticalLimit { get; set; }

        public int? TemperatureHighCatastrophicLimit { get; set; }

        public int? TemperatureHighWarningLimit { get; set; }

        public decimal? PressureFluctuationLimit { get; set; }

        public int? AcrossAxleTemperatureDifferenceLimit { get; set; }

        public int? NoOfDaysVehicleNotSeen { get; set; }

        public byte? PressureLowCriticalLimit { get; set; }

        public byte? PressureLowWarningLimit { get; set; }

        public Byte? PressureDiffDualFit { get; set; }

        public String VIN { get; set; }

        public String VehicleMobileNumber { get; set; }

        public String VehicleEmail { get; set; }

        public bool? TrackByMileage { get; set; }

        public bool? TrackByHours { get; set; }

        public int? VehicleModelId { get; set; }

        public double? PressureDiffAcrossAxleInBar { get; set; }

        /// <summary>
        /// Backing field for MaxPressureMismatch; as a field it is not a SQLite column, but the
        /// property below is.
        /// </summary>
        double? _maxPressureMismatch;

        /// <summary>
        /// Both accessors round to two decimals with Math.Round's default rule, which sends
        /// midpoints to the even digit: 3.14159 is stored as 3.14, 0.125 as 0.12, and null stays
        /// null. Rounding again in the getter leaves an already rounded value unchanged;
        /// MaxPressureMismatchInBar gets no rounding.
        /// </summary>
        public double? MaxPressureMismatch { 
            get
            {
                if (_maxPressureMismatch.HasValue)
                    return Math.Round((double)_maxPressureMismatch, 2);
                return _maxPressureMismatch;
            }
            
            set
            {
                if (value.HasValue)
                {
                    double val;
                    val = Math.Round((double)value, 2);
                    _maxPressureMismatch = val;
                }
                else
                    _maxPressureMismatch = value;
            } 
        }

        public double? MaxPressureMismatchInBar { get; set; }

        public bool IsActive { get; set; }

        public bool IsDeleted { get; set; }

        public bool IsUpdated { get; set; }

        [MaxLength(50)]
        public String CreatedBy { get; set; }

        public DateTime CreatedDateTime { get; set; }

        [MaxLength(50)]
        public String LastUpdateBy { get; set; }

        public DateTime LastUpdateDateTime { get; set; }

        public string LastUpdateDateTimeText { get; set; }

        public string StrMaxPressureMismatch { get; set; }

        public bool AllowSpareTracking { get; set; }


        /// <summary>
        /// From here most properties are marked Ignore, which is the SQLite attribute, so SQLite
        /// skips them but Json.NET still serializes them. A vehicle loaded from the table therefore
        /// has VehicleLayoutId 0 until other code sets it.
        /// </summary>
        [Ignore]
        public int VehicleLayoutId { get; set; }

        [Ignore]
        public String MakerName { get; set; }

        [Ignore]
        public String ModelName { get; set; }

        /// <summary>
        /// The text a vehicle shows in a list: its number.
        /// </summary>
        [Ignore]
        public string MainText => Number;

        [Ignore]
        public string VehicleLayoutName
        {
            get
            {
                // Joins the type, chassis and wheel-count names with spaces and trims the ends;
                // type "T" and wheels "W" with no chassis give "T  W", with two inner spaces.
                return string.Format("{0} {1} {2}", this.VehicleTypeName, this.ChassisTypeName, this.WheelCountName).Trim();
            }
        }

        [Ignore]
        public string ImageSource { get; set; }

        [Ignore]
        public string ImageSourceIOS
        {
            get
            {
                // Any theme other than Light selects the DarkTheme folder. VehicleLayoutId 12
                // under Light gives "Assets/Vehicle Layouts/LightTheme/12.png", and an unset id
                // gives a path ending in "0.png".
                if (ApplicationHelper.SelectedTheme == ApplicationHelper.ApplicationTheme.Light)
                    return string.Format("{0}{1}", "Assets/Vehicle Layouts/LightTheme/" + this.VehicleLayoutId.ToString(), ".png");
                else
                    return string.Format("{0}{1}", "Assets/Vehicle Layouts/DarkTheme/" + this.VehicleLayoutId.ToString(), ".png");
            }
        }

        [Ignore]
        public String VehicleTypeName { get; set; }

        [Ignore]
        public String ChassisTypeName { get; set; }

        [Ignore]
        public String WheelCountName { get; set; }

        [Ignore]
        public DateTime? LastInspectionRelativeDate { get; set; }

        [Ignore]
        public String LastInspected { get; set; }

        [Ignore]
        public int NoOfDayAgo { get; set; }

        [Ignore]
        public Double IPFrontWarningPoint { get; set; }

        [Ignore]
        public Double IPRearWarningPoint { get; set; }

        [Ignore]
        public Double IPTrailerWarningPoint { get; set; }

        [Ignore]
        public Double RtdFrontWarningPoint { get; set; }

        [Ignore]
        public Double RtdRearWarningPoint { get; set; }

        [Ignore]
        public Double RtdTrailerWarningPoint { get; set; }

        [Ignore]
        public Double IPFrontCriticalPoint { get; set; }

        [Ignore]
        public Double IPRearCriticalPoint { get; set; }

        [Ignore]
        public Double IPTrailerCriticalPoint { get; set; }

        [Ignore]
        public Double RtdFrontCriticalPoint { get; set; }

        [Ignore]
        public Double RtdRearCriticalPoint { get; set; }

        [Ignore]
        public Double RtdTrailerCriticalPoint { get; set; }

        [Ignore]
        public String AllVehicleIds { get; set; }

        [Ignore]
        public string ReportCriticalWarning { get; set; }

        [Ignore]
        public String VehicleNumberColor { get; set; }

        /// <summary>
        /// JsonIgnore is the reverse of Ignore: this value is stored in SQLite but left out of
        /// JSON.
        /// </summary>
        [JsonIgnore]
        public int? CreatedDuringInspectionId { get; set; }

        [Ignore]
        public bool CanDelete { get; set; }

        [Ignore]
        public bool HasUnknownTiresMounted { get; set; }

        [Ignore]
        public bool PreferredColorTire { get; set; }

        /// <summary>
        /// The related size group, layout and standards objects below are held in memory only and
        /// are null unless other code assigns them.
        /// </summary>
        [Ignore]
        public FleetVehicleSizeGroupRef FleetVehicleSizeGroupRef { get; set; }

        [Ignore]
        public FleetVehicleLayout FleetVehicleLayout { get; set; }

        [Ignore]
        public List<IVehicleStandard> VehicleDefaultStandards { get; set; }

        [Ignore]
        public int? FleetVehicleSizeGroupRefId { get; set; }

        [Ignore]
        public string Name { get; set; }

        [Ignore]
        public int FleetVehicleLayoutId { get; set; }

        [Ignore]
        public bool HasMaintenancePolicy { get; set; }

        #endregion
    }
    # endregion

    #region VehicleAxleDetail
    /// <summary>
    /// Declares no SQLite attributes, so unlike the other records here it has no primary key or
    /// length limits.
    /// </summary>
    public class VehicleAxleDetail
    {
        public string IdTemp { get; set; }

        public int IndividualVehicleId { get; set; }

        public string AxleCode { get; set; }

        public Boolean AutoInflation { get; set; }

        public String CreatedBy { get; set; }

        public DateTime CreatedDateTime { get; set; }

        public String LastUpdateBy { get; set; }

        public DateTime LastUpdateDateTime { get; set; }
    }
    #endregion

    #region VehicleLayout
    public class VehicleLayout : ValidatableBindableBase
    {
        public int Id { get; set; }

        [MaxLength(20)]
        public String ChassisTypeName { get; set; }

        public int? ChassisTypeId { get; set; }

        [MaxLength(20)]
        public String WheelCountName { get; set; }

        public int? WheelCountId { get; set; }

        [MaxLength(10)]
        public String LanguageCode { get; set; }

        public int? VehicleStructureId { get; set; }

        public bool? IsTractor { get; set; }

        public bool IsDeleted { get; set; }

        public string Chassis { get; set; }

        public string LayoutName { get; set; }

        [Ignore]
        public String VehicleLayoutName
        {
            get
            {
                // The order here is chassis type, wheel count, then Chassis, while
                // Vehicle.VehicleLayoutName starts with VehicleTypeName and has no Chassis part.
                return string.Format("{0} {1} {2}", this.ChassisTypeName, this.WheelCountName, this.Chassis).Trim();
            }
        }

        public string Photopath { get; set; }

        public string PhotoPathDarkTheme { get; set; }

        /// <summary>
        /// Not stored, so this stays null after a load unless VehicleLayoutAxle rows are fetched
        /// and assigned separately.
        /// </summary>
        [Ignore]
        public IList<VehicleLayoutAxle> AxleDetails { get; set; }

        [Ignore]
        public string ImagePath { get; set; }
    }
    #endregion

    #region VehicleLayoutAxle
    /// <summary>
    /// One axle row that carries the VehicleLayoutId of its layout; YAxisGap is its only nullable
    /// column.
    /// </summary>
    public class VehicleLayoutAxle
    {
        public int Id { get; set; }

        public int VehicleLayoutId { get; set; }

        public int AxleNumber { get; set; }

        public int AxleTypeId { get; set; }

        public int WheelCountId { get; set; }

        public int? YAxisGap { get; set; }

        public bool IsDeleted { get; set; }
    }
    # endregion 
}
