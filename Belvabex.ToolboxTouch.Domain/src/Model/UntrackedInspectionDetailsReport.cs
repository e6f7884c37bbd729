/*
 * One row of an untracked-inspection report, carrying tire, damage, pressure, tread-depth and axle
 * figures together with display text and colours. SQLite-net maps every property to a column
 * except those marked Ignore. Ignored properties live only in memory and sit at their defaults on
 * a freshly loaded row. Pressure and the four tread-depth readings round on both set and get, so
 * every reader sees the same precision; all other values are stored unchanged. RTDwithUnit joins
 * MinRTD with the shared tread-depth unit for display.
 */
using System;
using Belvabex.ToolboxTouch.Domain.Helpers;
using SQLite;
using System.ComponentModel.DataAnnotations;
using Belvabex.ToolboxTouch.Domain.Validation;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class UntrackedInspectionDetailsReport
    {
        /// <summary>
        /// There is no AutoIncrement, so Id has to be set by the caller and must be unique within
        /// the table.
        /// </summary>
        [PrimaryKey]
        public int Id { get; set; }

        private int _untrackedInspectionId;
        public int UntrackedInspectionId
        {
            get { return _untrackedInspectionId; }
            set
            {
                _untrackedInspectionId = value;
            }
        }

        private int _IndividualVehicleId;
        public int IndividualVehicleId
        {
            get { return _IndividualVehicleId; }
            set
            {
                _IndividualVehicleId = value;
            }
        }

        private DateTime _InspectionDateTime;
        public DateTime InspectionDateTime
        {
            get { return _InspectionDateTime; }
            set
            {
                _InspectionDateTime = value;
            }
        }

        private string _mountingPositionCode;
        public string MountingPositionCode
        {
            get { return _mountingPositionCode; }
            set
            {
                _mountingPositionCode = value;
            }
        }

        private string _mountingPositionDescription;
        /// <summary>
        /// Ignore keeps the description out of the table, so it must be filled in memory and reads
        /// as null on a freshly loaded row.
        /// </summary>
        [Ignore]
        public string MountingPositionDescription
        {
            get { return _mountingPositionDescription; }
            set
            {
                _mountingPositionDescription = value;
            }
        }

        /// <summary>
        /// The tire reference ids are nullable, so an absent reference is stored as null rather
        /// than 0.
        /// </summary>
        private int? _fleetNewTireId;
        public int? FleetNewTireId
        {
            get { return _fleetNewTireId; }
            set
            {
                _fleetNewTireId = value;
            }
        }

        private double? _life;
        /// <summary>
        /// Life is a nullable double here, while UntrackedInspectionInfo keeps its Life as a
        /// nullable byte.
        /// </summary>
        public double? Life
        {
            get { return _life; }
            set
            {
                _life = value;
            }
        }

        private int? _fleetRetreadId;
        public int? FleetRetreadId
        {
            get { return _fleetRetreadId; }
            set
            {
                _fleetRetreadId = value;
            }
        }
        private string _product;
        public string Product
        {
            get { return _product; }
            set
            {
                _product = value;
            }
        }

        private int? _damageId;
        public int? DamageId
        {
            get { return _damageId; }
            set
            {
                _damageId = value;
            }
        }

        private string _damageName;
        /// <summary>
        /// Only DamageId is persisted; the name is an in-memory companion that has to be set after
        /// loading.
        /// </summary>
        [Ignore]
        public string DamageName
        {
            get { return _damageName; }
            set
            {
                _damageName = value;
            }
        }

        private double? _pressure;
        /// <summary>
        /// Pressure rounds to two decimals both when stored and when read, so 32.456 is kept as
        /// 32.46. Null passes through untouched, and re-rounding in the getter leaves a value set
        /// through the setter unchanged.
        /// </summary>
        public double? Pressure
        {
            get
            {
                // The cast is needed because Math.Round has no nullable overload. The null check
                // before it keeps the cast from throwing InvalidOperationException.
                if (_pressure != null)
                    return Math.Round((double)_pressure, 2);
                return _pressure;
            }
            set
            {
                if (value != null)
                    _pressure = Math.Round((double)value, 2);
                else
                    _pressure = value;
            }
        }
        /// <summary>
        /// The unit is read from Utility.TreadDepthUnit on every access, with no backing field, so
        /// changing that value changes the unit of every row at once. Ignore keeps it out of the
        /// table.
        /// </summary>
        [Ignore]
        public string TreadDepthUnit
        {
            get { return Utility.TreadDepthUnit; }
        }

        private double? _FrontPressure;
        /// <summary>
        /// Front, rear and trailer pressures are stored exactly as set, without the two-decimal
        /// rounding that Pressure applies.
        /// </summary>
        public double? FrontPressure
        {
            get { return _FrontPressure; }
            set
            {
                _FrontPressure = value;
            }
        }

        private double? _RearPressure;
        public double? RearPressure
        {
            get { return _RearPressure; }
            set
            {
                _RearPressure = value;
            }
        }

        private double? _TrailerPressure;
        public double? TrailerPressure
        {
            get { return _TrailerPressure; }
            set
            {
                _TrailerPressure = value;
            }
        }

        private int? _AxleId;
        public int? AxleId
        {
            get { return _AxleId; }
            set
            {
                _AxleId = value;
            }
        }

        private int? _DepotId;
        public int? DepotId
        {
            get { return _DepotId; }
            set
            {
                _DepotId = value;
            }
        }

        private string _Number;
        public string Number {
            get { return _Number; }
            set
            {
                _Number = value;
            }
        }

        /// <summary>
        /// CriticalLimit and WarningLimit are non-nullable ints here, so a limit that was never set
        /// reads as 0 rather than null.
        /// </summary>
        private int _CriticalLimit;
        public int CriticalLimit
        {
            get { return _CriticalLimit; }
            set
            {
                _CriticalLimit = value;
            }
        }

        private int _WarningLimit;
        public int WarningLimit
        {
            get { return _WarningLimit; }
            set
            {
                _WarningLimit = value;
            }
        }

        private string _AxleCode;
        public string AxleCode
        {
            get { return _AxleCode; }
            set
            {
                _AxleCode = value;
            }
        }

        private double? _AxlePercentage;
        public double? AxlePercentage
        {
            get { return _AxlePercentage; }
            set
            {
                _AxlePercentage = value;
            }
        }

        /// <summary>
        /// Axle pressures are whole-number ints, unlike the double Pressure and the front, rear and
        /// trailer pressures.
        /// </summary>
        private int? _AxlePressure;
        public int? AxlePressure
        {
            get { return _AxlePressure; }
            set
            {
                _AxlePressure = value;
            }
        }

        private int? _RefIP;
        /// <summary>
        /// RefIP and RefRTD are nullable ints, so they hold only whole numbers, unlike the rounded
        /// double Pressure and RTD readings.
        /// </summary>
        public int? RefIP
        {
            get { return _RefIP; }
            set
            {
                _RefIP = value;
            }
        }

        private int? _RefRTD;
        public int? RefRTD
        {
            get { return _RefRTD; }
            set
            {
                _RefRTD = value;
            }
        }

        private string _PressureCondition;
        /// <summary>
        /// Free text, with no check here against any fixed set of conditions.
        /// </summary>
        public string PressureCondition
        {
            get { return _PressureCondition; }
            set
            {
                _PressureCondition = value;
            }
        }

        /// <summary>
        /// Stored as given; nothing in this class computes the difference from Pressure or RefIP.
        /// </summary>
        private double? _IPDifference;
        public double? IPDifference
        {
            get { return _IPDifference; }
            set
            {
                _IPDifference = value;
            }
        }

        private bool _IsOuterTire;
        public bool IsOuterTire
        {
            get { return _IsOuterTire; }
            set
            {
                _IsOuterTire = value;
            }
        }

        /// <summary>
        /// These nullable flags have three states: true, false, and null when never set.
        /// </summary>
        private bool? _isCapPresent;
        public bool? IsCapPresent
        {
            get { return _isCapPresent; }
            set
            {
                _isCapPresent = value;
            }
        }

        private bool? _isExtValvePresent;
        public bool? IsExtValvePresent
        {
            get { return _isExtValvePresent; }
            set
            {
                _isExtValvePresent = value;
            }
        }

        /// <summary>
        /// A plain bool, so a row that never set it reads as false rather than null.
        /// </summary>
        private bool isRegrooved;
        public bool IsRegrooved
        {
            get { return isRegrooved; }
            set
            {
                isRegrooved = value;
            }
        }

        /// <summary>
        /// The second axle pressure and the second tire ids are independent nullable values;
        /// nothing here keeps them in step with the first set.
        /// </summary>
        private int? _AxlePressure2;
        public int? AxlePressure2
        {
            get { return _AxlePressure2; }
            set
            {
                _AxlePressure2 = value;
            }
        }

        private int? _fleetNewTireId2;
        public int? FleetNewTireId2
        {
            get { return _fleetNewTireId2; }
            set
            {
                _fleetNewTireId2 = value;
            }
        }

        private int? _fleetRetreadId2;
        public int? FleetRetreadId2
        {
            get { return _fleetRetreadId2; }
            set
            {
                _fleetRetreadId2 = value;
            }
        }
        private string _imagePath;
        public string ImagePath
        {
            get { return _imagePath; }
            set
            {
                _imagePath = value;
            }
        }
        /// <summary>
        /// Kept separately from ImagePath; setting one does not update the other.
        /// </summary>
        private bool _isPhotoAvailable;
        public bool IsPhotoAvailable
        {
            get { return _isPhotoAvailable; }
            set
            {
                _isPhotoAvailable = value;
            }
        }

        private double? _rtd1;
        /// <summary>
        /// Each RTD reading rounds to one decimal on set and get, so 7.84 is kept as 7.8 and 7.86
        /// as 7.9. Null stays null.
        /// </summary>
        public double? RTD1
        {
            get
            {
                if (_rtd1 != null)
                    return Math.Round((double)_rtd1, 1);
                else
                    return _rtd1;
            }
            set
            {
                if (value != null)
                    _rtd1 = Math.Round((double)value, 1);
                else
                    _rtd1 = value;
            }
        }
        private double? _rtd2;
        public double? RTD2
        {
            get
            {
                if (_rtd2 != null)
                    return Math.Round((double)_rtd2, 1);
                return _rtd2;
            }
            set
            {
                if (value != null)
                    _rtd2 = Math.Round((double)value, 1);
                else
                    _rtd2 = value;
            }
        }
        private double? _rtd3;
        public double? RTD3
        {
            get {
                if (_rtd3 != null)
                    return Math.Round((double)_rtd3, 1);
                return _rtd3; }
            set {
                if (value != null)
                    _rtd3 = Math.Round((double)value, 1);
                else
                    _rtd3 = value;
            }
        }
        private double? _rtd4;
        public double? RTD4
        {
            get
            {
                if (_rtd4 != null)
                    return Math.Round((double)_rtd4, 1);
                return _rtd4;
            }
            set
            {
                if (value != null)
                    _rtd4 = Math.Round((double)value, 1);
                else
                    _rtd4 = value;
            }
        }
        private string _minRTD;
        /// <summary>
        /// MinRTD is text, not a number, and is not derived from RTD1 to RTD4 here. RTDwithUnit
        /// treats the value "-" the same as an empty reading.
        /// </summary>
        [Ignore]
        public string MinRTD
        {
            get { return _minRTD; }
            set
            {
                _minRTD = value;
            }
        }

        private bool _seperatorVisibility;
        /// <summary>
        /// A display-only flag, excluded from the table by Ignore.
        /// </summary>
        [Ignore]
        public bool SeperatorVisibility
        {
            get { return _seperatorVisibility; }
            set
            {
                _seperatorVisibility = value;
            }
        }
        private string _damageReportSelectorColor;
        /// <summary>
        /// Unlike the pressure and min-RTD selector colours, this one has no Ignore attribute.
        /// SQLite-net therefore maps it to a column, and it survives a save and reload.
        /// </summary>
        public string DamageReportSelectorColor
        {
            get { return _damageReportSelectorColor; }
            set
            {
                _damageReportSelectorColor = value;
            }
        }
        private string _pressureReportSelectorColor;
        [Ignore]
        public string PressureReportSelectorColor
        {
            get { return _pressureReportSelectorColor; }
            set
            {
                _pressureReportSelectorColor = value;
            }
        }
        private string _minRTDReportSelectorColor;
        [Ignore]
        public string MinRTDReportSelectorColor
        {
            get { return _minRTDReportSelectorColor; }
            set
            {
                _minRTDReportSelectorColor = value;
            }
        }

        /// <summary>
        /// Mismatch and StrMismatch are separate stored strings, as are SuggestedService and
        /// StrSuggestedService; setting one does not fill its partner.
        /// </summary>
        private string _mismatch;
        public string Mismatch
        {
            get { return _mismatch; }
            set
            {
                _mismatch = value;
            }
        }

        private string _strMismatch;
        public string StrMismatch
        {
            get { return _strMismatch; }
            set
            {
                _strMismatch = value;
            }
        }

        private string _suggestedService;
        public string SuggestedService
        {
            get { return _suggestedService; }
            set
            {
                _suggestedService = value;
            }
        }

        private string _strSuggestedService;
        public string StrSuggestedService
        {
            get { return _strSuggestedService; }
            set
            {
                _strSuggestedService = value;
            }
        }
        

        /// <summary>
        /// Returns MinRTD, a space and TreadDepthUnit, or an empty string when MinRTD is null,
        /// empty or "-". With MinRTD "4.5" the result is "4.5", a space, then the unit; with "-" it
        /// is empty.
        /// </summary>
        [Ignore]
        public string RTDwithUnit
        {
            get
            {
                string rtdWithUnit = !string.IsNullOrEmpty(this.MinRTD) && this.MinRTD != "-" ? this.MinRTD + " " + this.TreadDepthUnit : string.Empty;
                if (!string.IsNullOrEmpty(rtdWithUnit))
                    return rtdWithUnit;

                return string.Empty;
            }
        }

    }
}
