/*
 * Holds one retread product entry for a fleet, mapped to a table by sqlite-net and bound to the UI
 * through the SetProperty setters of its base class. It follows the new-tire model's shape with
 * fitment flags, yearly purchase, price and per-position removal life, and adds a stored Retreader
 * column. Size, PatternName, the display strings and the RetreadProduct object are kept only in
 * memory through [Ignore].
 */
using Belvabex.ToolboxTouch.Domain.Model.Interfaces;
using Belvabex.ToolboxTouch.Domain.Model.Interfaces.Tires;
using Belvabex.ToolboxTouch.Domain.Validation;
using SQLite;
using System;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class FleetRetread : ValidatableBindableBase, ITireProductInfo, IHasId, IIsUpdated
    {
        /// <summary>
        /// sqlite-net needs this constructor to build instances from rows.
        /// </summary>
        public FleetRetread() { }
        public FleetRetread(int fleetRetreadId)
        {
            Id = fleetRetreadId;
        }
        /// <summary>
        /// Callers assign the key because it is not marked AutoIncrement.
        /// </summary>
        [PrimaryKey]
        public int Id { get; set; }
        public int FleetId { get; set; }

        /// <summary>
        /// Declared as 200 characters here; it is also what ToString returns.
        /// </summary>
        [MaxLength(200)]
        public string ProductName { get; set; }
        /// <summary>
        /// Stored link to the retread product; the RetreadProduct object itself is not persisted.
        /// </summary>
        public int RetreadProductId { get; set; }

        string _size;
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

        double? _yearlyPurchase;
        public double? YearlyPurchase { get { return _yearlyPurchase; } set { SetProperty(ref _yearlyPurchase, value); } }

        /// <summary>
        /// Only removal life is kept per position here, with no casing acceptance or end-of-life
        /// figures; nullable so a missing value stays NULL.
        /// </summary>
        public int? SteerRemovalLife { get; set; }
        public int? DriveRemovalLife { get; set; }
        public int? FreeRollingRemovalLife { get; set; }
        public int? TrailerRemovalLife { get; set; }

        /// <summary>
        /// Goes through SetProperty and is stored, declared as at most 50 characters.
        /// </summary>
        string _retreader;
        [MaxLength(50)]
        public string Retreader { get { return _retreader; } set { SetProperty(ref _retreader, value); } }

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
        /// Joins the parts the same way as the new-tire model, so a null PatternName leaves a
        /// trailing space.
        /// </summary>
        [Ignore]
        public string SizeBrandPattern { get { return Size + " " + BrandName + " " + PatternName; } }

        [MaxLength(50)]
        public string CreatedBy { get; set; }
        public DateTime CreatedDateTime { get; set; }
        [MaxLength(50)]
        public string LastUpdateBy { get; set; }
        public DateTime LastUpdateDateTime { get; set; }
        
        double? _price;
        public double? Price { get { return _price; } set { SetProperty(ref _price, value); } }

        bool? _isActivePurchase;
        public bool? IsActivePurchase { get { return _isActivePurchase; } set { SetProperty(ref _isActivePurchase, value); } }

        /// <summary>
        /// The delete flag column is named IsDelete in this table, so queries on it must use that
        /// name.
        /// </summary>
        public bool IsDelete { get; set; }

        /// <summary>
        /// [Ignore] keeps this out of the table, so it stays null after a load until assigned.
        /// </summary>
        [Ignore]
        public RetreadProduct RetreadProduct { get; set; }

        /// <summary>
        /// Any conversion of the object to text shows ProductName, and a null ProductName gives
        /// null.
        /// </summary>
        public override string ToString()
        {
            return ProductName;
        }
    }
}
