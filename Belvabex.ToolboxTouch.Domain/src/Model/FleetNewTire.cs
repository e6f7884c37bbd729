/*
 * Holds one new-tire product entry for a fleet, stored as a table row through the sqlite-net
 * attributes and bound to the UI through the SetProperty setters of its base class. Stored columns
 * cover fitment flags, yearly purchase, price and per-position life figures. Members marked
 * [Ignore] live only in memory and must be set again after each load: Size, PatternName, the
 * display strings, the validator switches and the NewTireProduct object.
 */
using Belvabex.ToolboxTouch.Domain.Model.Interfaces;
using Belvabex.ToolboxTouch.Domain.Model.Interfaces.Tires;
using Belvabex.ToolboxTouch.Domain.Validation;
using SQLite;
using System;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    /// <summary>
    /// Implements the same three interfaces as FleetRetread, so code that works through those
    /// interfaces can treat both models alike.
    /// </summary>
    public class FleetNewTire : ValidatableBindableBase, ITireProductInfo, IHasId, IIsUpdated
    {
        /// <summary>
        /// sqlite-net uses the parameterless constructor to build instances when it reads rows; Id
        /// then comes from the column.
        /// </summary>
        public FleetNewTire() { }
        /// <summary>
        /// Sets only Id; every other member keeps its default, for example FleetId 0 and every
        /// nullable figure null.
        /// </summary>
        public FleetNewTire(int fleetNewTireId)
        {
            Id = fleetNewTireId;
        }

        /// <summary>
        /// Id is the table's primary key but is not marked AutoIncrement, so callers assign it, and
        /// inserting a second row with the same Id conflicts.
        /// </summary>
        [PrimaryKey]
        public int Id { get; set; }
        /// <summary>
        /// FleetId, ProductName and NewTireProductId are plain auto-properties, so changing them
        /// does not go through SetProperty.
        /// </summary>
        public int FleetId { get; set; }
        public string ProductName { get; set; }

        //New Tire Product Id
        public int NewTireProductId { get; set; }

        byte _oeRep;
        public byte OeRep { get { return _oeRep; } set { SetProperty(ref _oeRep, value); } }

        string _oeRepString;
        [MaxLength(50)]
        public string OeRepString { get { return _oeRepString; } set { SetProperty(ref _oeRepString, value); } }

        string _size;
        /// <summary>
        /// [Ignore] keeps Size out of the table, so a loaded row has Size null until something sets
        /// it; PatternName is handled the same way, while BrandName is stored.
        /// </summary>
        [Ignore]
        public string Size
        {
            get
            {
                return _size;
            }
            set
            {
                SetProperty(ref _size, value);
            }
        }

        string _brandName;
        public string BrandName
        {
            get
            {
                return _brandName;
            }
            set
            {
                SetProperty(ref _brandName, value);
            }
        }
        string _patternName;
        [Ignore]
        public string PatternName
        {
            get
            {
                return _patternName;
            }
            set
            {
                SetProperty(ref _patternName, value);
            }
        }

        /// <summary>
        /// The class itself never sets IsUpdated; its meaning is kept by the code that uses
        /// IIsUpdated.
        /// </summary>
        public bool IsUpdated { get; set; }

        bool _fitmentDrive;
        public bool FitmentDrive
        {
            get { return _fitmentDrive; }
            set
            {
                SetProperty(ref _fitmentDrive, value);
            }
        }

        bool _fitmentFront;
        public bool FitmentFront
        {
            get { return _fitmentFront; }
            set
            {
                SetProperty(ref _fitmentFront, value);
            }
        }

        bool _fitmentTrailer;
        public bool FitmentTrailer
        {
            get { return _fitmentTrailer; }
            set
            {
                SetProperty(ref _fitmentTrailer, value);
            }
        }

        bool _fitmentFreeRolling;
        public bool FitmentFreeRolling
        {
            get { return _fitmentFreeRolling; }
            set
            {
                SetProperty(ref _fitmentFreeRolling, value);
            }
        }

        /// <summary>
        /// Nullable so that an unset purchase volume is stored as NULL rather than 0; the text form
        /// lives separately in the unstored YearlyPurchaseString.
        /// </summary>
        double? _yearlyPurchase;
        public double? YearlyPurchase { get { return _yearlyPurchase; } set { SetProperty(ref _yearlyPurchase, value); } }

        string _fitmentString;
        [Ignore]
        public string FitmentString
        {
            get { return _fitmentString; }
            set { SetProperty(ref _fitmentString, value); }
        }

        string _yearlyPurchaseString;
        [Ignore]
        public string YearlyPurchaseString
        {
            get
            {
                return _yearlyPurchaseString;
            }
            set
            {
                SetProperty(ref _yearlyPurchaseString, value);
            }
        }

        /// <summary>
        /// Joins the three parts with single spaces, and a null part becomes empty: Size "A",
        /// BrandName "B" and PatternName null give "A B " with a trailing space.
        /// </summary>
        [Ignore]
        public string SizeBrandPattern { get { return Size + " " + BrandName + " " + PatternName; } }

        /// <summary>
        /// The class never fills these audit columns, and the two name columns are declared as 50
        /// characters.
        /// </summary>
        [MaxLength(50)]
        public string CreatedBy { get; set; }
        public DateTime CreatedDateTime { get; set; }
        [MaxLength(50)]
        public string LastUpdateBy { get; set; }
        public DateTime LastUpdateDateTime { get; set; }
        public bool IsDeleted { get; set; }

        double? _price;
        public double? Price { get { return _price; } set { SetProperty(ref _price, value); } }

        bool? _isActivePurchase;
        public bool? IsActivePurchase { get { return _isActivePurchase; } set { SetProperty(ref _isActivePurchase, value); } }

        /// <summary>
        /// Per-position life figures for steer, drive, free rolling and trailer, all nullable so a
        /// missing value stays NULL, and all set directly rather than through SetProperty.
        /// </summary>
        public int? SteerRemovalLife { get; set; }
        public int? SteerFirstLifeCasingAcceptanceRatio { get; set; }
        public int? SteerSecondLifeCasingAcceptanceRatio { get; set; }

        public int? AppliedAxle { get; set; }

        public double? CasingValue { get; set; }

        public int? DriveRemovalLife { get; set; }
        public int? DriveFirstLifeCasingAcceptanceRatio { get; set; }
        public int? DriveSecondLifeCasingAcceptanceRatio { get; set; }
        public int? DriveCasingAcceptanceRatio { get; set; }

        public int? FreeRollingRemovalLife { get; set; }
        public int? FreeRollingFirstLifeCasingAcceptanceRatio { get; set; }
        public int? FreeRollingSecondLifeCasingAcceptanceRatio { get; set; }
        public int? FreeRollingCasingAcceptanceRatio { get; set; }

        public int? TrailerRemovalLife { get; set; }
        public int? TrailerFirstLifeCasingAcceptanceRatio { get; set; }
        public int? TrailerSecondLifeCasingAcceptanceRatio { get; set; }
        public int? TrailerCasingAcceptanceRatio { get; set; }

        public int? SteerCasingAcceptanceRatio { get; set; }

        /// <summary>
        /// Byte-sized, so each holds 0 to 255 or null.
        /// </summary>
        public byte? EndOfNewTireLife { get; set; }
        public byte? DriveEndOfNewTireLife { get; set; }
        public byte? FreeRollingEndOfNewTireLife { get; set; }
        public byte? TrailerEndOfNewTireLife { get; set; }

        /// <summary>
        /// The validator switches are not stored, so they start as false on every new or loaded
        /// instance and must be turned on again before validation relies on them.
        /// </summary>
        [Ignore]
        public bool IsPriceValidatorOn { get; set; }
        [Ignore]
        public bool IsYourTiresSteerValidatorOn { get; set; }
        [Ignore]
        public bool IsYourTiresDriveValidatorOn { get; set; }
        [Ignore]
        public bool IsYourTiresFreeRollingValidatorOn { get; set; }
        [Ignore]
        public bool IsYourTiresTrailerValidatorOn { get; set; }
        [Ignore]
        public bool IsRadioRetreadValidatorOn { get; set; }
        [Ignore]
        public bool IsRadioSellCasingValidatorOn { get; set; }

        /// <summary>
        /// Only NewTireProductId links the row to its product; this object is not stored and stays
        /// null after a load until assigned.
        /// </summary>
        [Ignore]
        public NewTireProduct NewTireProduct { get; set; }
    }
}
