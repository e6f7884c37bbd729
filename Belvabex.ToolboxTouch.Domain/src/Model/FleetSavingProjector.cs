/*
 * Holds one fleet's inputs for a tire savings projection as a single SQLite row keyed by FleetId,
 * with properties that bind to a screen and are checked through DataAnnotations attributes. Most
 * inputs are nullable, so an unfilled field stays null rather than becoming zero, and Required and
 * Range attributes decide which blanks and negatives are rejected. Conditional RequiredIf rules
 * name boolean switch properties by string. Those switches are marked Ignore, so a row read back
 * from the database starts with every switch false and no conditional field is required until the
 * caller sets them again. Properties with backing fields raise changes through SetProperty from
 * the base class, while the plain auto-properties bypass it.
 */
using Belvabex.ToolboxTouch.Domain.Model.Interfaces;
using Belvabex.ToolboxTouch.Domain.Validation;
using Newtonsoft.Json;
using SQLite;
using System;
using System.ComponentModel.DataAnnotations;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    /// <summary>
    /// Implements IIsUpdated through the persisted IsUpdated flag at the end. Validation comes from
    /// the base class reading the attributes below, so changing an attribute changes what the form
    /// accepts without touching any other code.
    /// </summary>
    public class FleetSavingProjector : ValidatableBindableBase, IIsUpdated
    {
        /// <summary>
        /// One row per fleet: there is no AutoIncrement, so the caller must assign FleetId, and a
        /// second insert with the same id collides with the existing row.
        /// </summary>
        [PrimaryKey]
        public int FleetId { get; set; }
        /// <summary>
        /// Carries no validation attribute and no MaxLength, unlike the audit strings at the end.
        /// </summary>
        public string Name { get; set; }

        private int? _annualKMDrivenTractor;
        /// <summary>
        /// RangeAttribute treats null as valid, so the annual distance may be left blank; only a
        /// negative value fails. Examples: null passes, 0 passes, -5 fails. The failure reports the
        /// "RequiredErrorMessage" resource, the same text used for a missing value.
        /// </summary>
        [Range(0, int.MaxValue, ErrorMessageResourceType = typeof(ErrorMessagesHelper), ErrorMessageResourceName = "RequiredErrorMessage")]
        public int? AnnualKMDrivenTractor
        {
            get { return _annualKMDrivenTractor; }
            set { SetProperty(ref _annualKMDrivenTractor, value); }
        }

        private int? _annualKMDrivenTrailer;
        /// <summary>
        /// Same rule as the tractor distance: optional, but never negative.
        /// </summary>
        [Range(0, int.MaxValue, ErrorMessageResourceType = typeof(ErrorMessagesHelper), ErrorMessageResourceName = "RequiredErrorMessage")]
        public int? AnnualKMDrivenTrailer
        {
            get { return _annualKMDrivenTrailer; }
            set { SetProperty(ref _annualKMDrivenTrailer, value); }
        }

        private int? _noOfUnitsTractor;
        /// <summary>
        /// Required and Range together: null fails Required, -1 fails Range, and 0 passes both.
        /// Both attributes point at the same resource name, so the user sees one message either
        /// way.
        /// </summary>
        [Required(ErrorMessageResourceType = typeof(ErrorMessagesHelper), ErrorMessageResourceName = "RequiredErrorMessage")]
        [Range(0, int.MaxValue, ErrorMessageResourceType = typeof(ErrorMessagesHelper), ErrorMessageResourceName = "RequiredErrorMessage")]
        public int? NoOfUnitsTractor
        {
            get { return _noOfUnitsTractor; }
            set { SetProperty(ref _noOfUnitsTractor, value); }
        }

        private int? _noOfUnitsTrailer;
        /// <summary>
        /// Same required, non-negative rule as the tractor unit count.
        /// </summary>
        [Required(ErrorMessageResourceType = typeof(ErrorMessagesHelper), ErrorMessageResourceName = "RequiredErrorMessage")]
        [Range(0, int.MaxValue, ErrorMessageResourceType = typeof(ErrorMessagesHelper), ErrorMessageResourceName = "RequiredErrorMessage")]
        public int? NoOfUnitsTrailer
        {
            get { return _noOfUnitsTrailer; }
            set { SetProperty(ref _noOfUnitsTrailer, value); }
        }

        private int? _noOfTiresPerAxleSteer;
        /// <summary>
        /// The four per-axle tire counts (steer, trailer, rear, free rolling) share the required,
        /// non-negative rule; nothing checks them against the unit counts.
        /// </summary>
        [Required(ErrorMessageResourceType = typeof(ErrorMessagesHelper), ErrorMessageResourceName = "RequiredErrorMessage")]
        [Range(0, int.MaxValue, ErrorMessageResourceType = typeof(ErrorMessagesHelper), ErrorMessageResourceName = "RequiredErrorMessage")]
        public int? NoOfTiresPerAxleSteer
        {
            get { return _noOfTiresPerAxleSteer; }
            set { SetProperty(ref _noOfTiresPerAxleSteer, value); }
        }

        private int? _noOfTiresPerAxleTrailer;
        [Required(ErrorMessageResourceType = typeof(ErrorMessagesHelper), ErrorMessageResourceName = "RequiredErrorMessage")]
        [Range(0, int.MaxValue, ErrorMessageResourceType = typeof(ErrorMessagesHelper), ErrorMessageResourceName = "RequiredErrorMessage")]
        public int? NoOfTiresPerAxleTrailer
        {
            get { return _noOfTiresPerAxleTrailer; }
            set { SetProperty(ref _noOfTiresPerAxleTrailer, value); }
        }

        private int? _noOfTiresPerAxleRear;
        [Required(ErrorMessageResourceType = typeof(ErrorMessagesHelper), ErrorMessageResourceName = "RequiredErrorMessage")]
        [Range(0, int.MaxValue, ErrorMessageResourceType = typeof(ErrorMessagesHelper), ErrorMessageResourceName = "RequiredErrorMessage")]
        public int? NoOfTiresPerAxleRear
        {
            get { return _noOfTiresPerAxleRear; }
            set { SetProperty(ref _noOfTiresPerAxleRear, value); }
        }

        private int? _noOfTiresPerAxleFreeRolling;
        [Required(ErrorMessageResourceType = typeof(ErrorMessagesHelper), ErrorMessageResourceName = "RequiredErrorMessage")]
        [Range(0, int.MaxValue, ErrorMessageResourceType = typeof(ErrorMessagesHelper), ErrorMessageResourceName = "RequiredErrorMessage")]
        public int? NoOfTiresPerAxleFreeRolling
        {
            get { return _noOfTiresPerAxleFreeRolling; }
            set { SetProperty(ref _noOfTiresPerAxleFreeRolling, value); }
        }

        /// <summary>
        /// Fuel cost and consumption carry no attributes, so null and negative values both pass
        /// validation.
        /// </summary>
        private double? _fuelCost;
        public double? FuelCost
        {
            get { return _fuelCost; }
            set { SetProperty(ref _fuelCost, value); }
        }

        private double? _fuelConsumption;
        public double? FuelConsumption
        {
            get { return _fuelConsumption; }
            set { SetProperty(ref _fuelConsumption, value); }
        }

        /// <summary>
        /// Stored as a small code from 0 to 255; nothing in this class maps the code to a unit or
        /// checks its range.
        /// </summary>
        private byte? _fuelConsumptionUnit;
        public byte? FuelConsumptionUnit
        {
            get { return _fuelConsumptionUnit; }
            set { SetProperty(ref _fuelConsumptionUnit, value); }
        }

        private double? _tireScrapCost;
        /// <summary>
        /// Required only while IsRadioScrapValidatorOn is true. The rule finds that switch by this
        /// exact string, so the switch property and this string have to be renamed together.
        /// </summary>
        [RequiredIf("IsRadioScrapValidatorOn", true, ErrorMessageResourceType = typeof(ErrorMessagesHelper), ErrorMessageResourceName = "RequiredErrorMessage")]
        public double? TireScrapCost
        {
            get { return _tireScrapCost; }
            set { SetProperty(ref _tireScrapCost, value); }
        }

        private double? _fittingCost;
        /// <summary>
        /// Required in every case, with no Range rule, so 0 and negative costs are accepted.
        /// </summary>
        [Required(ErrorMessageResourceType = typeof(ErrorMessagesHelper), ErrorMessageResourceName = "RequiredErrorMessage")]
        public double? FittingCost
        {
            get { return _fittingCost; }
            set { SetProperty(ref _fittingCost, value); }
        }

        /// <summary>
        /// These stored choices are not referenced by any RequiredIf rule. Turning on
        /// IsUseOfRegroove does not make RegroovingCost required; only IsRegroovingCostValidatorOn
        /// does.
        /// </summary>
        private bool _isUseOfRetread = false;
        public bool IsUseOfRetread
        {
            get { return _isUseOfRetread; }
            set { SetProperty(ref _isUseOfRetread, value); }
        }

        private bool _isUseOfRegroove = false;
        public bool IsUseOfRegroove
        {
            get { return _isUseOfRegroove; }
            set { SetProperty(ref _isUseOfRegroove, value); }
        }

        /// <summary>
        /// Per-axle regrooving choices for steer, drive, free rolling and trailer; they are stored
        /// but drive no validation here.
        /// </summary>
        private bool _regroovingPolicySteer = false;
        public bool RegroovingPolicySteer
        {
            get { return _regroovingPolicySteer; }
            set { SetProperty(ref _regroovingPolicySteer, value); }
        }

        private bool _regroovingPolicyDrive = false;
        public bool RegroovingPolicyDrive
        {
            get { return _regroovingPolicyDrive; }
            set { SetProperty(ref _regroovingPolicyDrive, value); }
        }

        private bool _regroovingPolicyFreeRolling = false;
        public bool RegroovingPolicyFreeRolling
        {
            get { return _regroovingPolicyFreeRolling; }
            set { SetProperty(ref _regroovingPolicyFreeRolling, value); }
        }

        private bool _regroovingPolicyTrailer = false;
        public bool RegroovingPolicyTrailer
        {
            get { return _regroovingPolicyTrailer; }
            set { SetProperty(ref _regroovingPolicyTrailer, value); }
        }

        private bool _isRegroovingCostValidatorOn = false;
        /// <summary>
        /// Not stored, and it reverts to false after a load. Unlike the other switches, it goes
        /// through SetProperty, so changing it is raised as a property change.
        /// </summary>
        [Ignore]
        public bool IsRegroovingCostValidatorOn {
            get { return _isRegroovingCostValidatorOn; }
            set { SetProperty(ref _isRegroovingCostValidatorOn, value); }
        }

        private double? _regroovingCost;
        /// <summary>
        /// Required only while IsRegroovingCostValidatorOn is true; with the switch off, a blank
        /// cost passes.
        /// </summary>
        [RequiredIf("IsRegroovingCostValidatorOn", true, ErrorMessageResourceType = typeof(ErrorMessagesHelper), ErrorMessageResourceName = "RequiredErrorMessage")]
        public double? RegroovingCost
        {
            get { return _regroovingCost; }
            set { SetProperty(ref _regroovingCost, value); }
        }

        /// <summary>
        /// Non-nullable, so a blank cannot be represented: a fresh object holds 0 and that is what
        /// gets stored. No attribute limits the range.
        /// </summary>
        private int _casingAcceptanceLoss;
        public int CasingAcceptanceLoss
        {
            get { return _casingAcceptanceLoss; }
            set { SetProperty(ref _casingAcceptanceLoss, value); }
        }

        /// <summary>
        /// Same as CasingAcceptanceLoss: defaults to 0, with no validation.
        /// </summary>
        private int _additionalMileage;
        public int AdditionalMileage
        {
            get { return _additionalMileage; }
            set { SetProperty(ref _additionalMileage, value); }
        }

        /// <summary>
        /// A double is never null, so Required is satisfied by any value, including the 0 a fresh
        /// object holds. Nothing in this class checks that the five inflation percentages add up to
        /// 100.
        /// </summary>
        private double _severeUnderInflationPercentage;
        [Required(ErrorMessageResourceType = typeof(ErrorMessagesHelper), ErrorMessageResourceName = "RequiredErrorMessage")]
        public double SevereUnderInflationPercentage
        {
            get { return _severeUnderInflationPercentage; }
            set { SetProperty(ref _severeUnderInflationPercentage, value); }
        }

        private double _underInflationPercentage;
        [Required(ErrorMessageResourceType = typeof(ErrorMessagesHelper), ErrorMessageResourceName = "RequiredErrorMessage")]
        public double UnderInflationPercentage
        {
            get { return _underInflationPercentage; }
            set { SetProperty(ref _underInflationPercentage, value); }
        }

        private double _overInflationPercentage;
        [Required(ErrorMessageResourceType = typeof(ErrorMessagesHelper), ErrorMessageResourceName = "RequiredErrorMessage")]
        public double OverInflationPercentage
        {
            get { return _overInflationPercentage; }
            set { SetProperty(ref _overInflationPercentage, value); }
        }

        private double _severeOverInflationPercentage;
        [Required(ErrorMessageResourceType = typeof(ErrorMessagesHelper), ErrorMessageResourceName = "RequiredErrorMessage")]
        public double SevereOverInflationPercentage
        {
            get { return _severeOverInflationPercentage; }
            set { SetProperty(ref _severeOverInflationPercentage, value); }
        }

        /// <summary>
        /// Completes the set of five inflation shares that starts with
        /// SevereUnderInflationPercentage; it has the same Required attribute and the same lack of
        /// a sum check.
        /// </summary>
        private double _okPercentage;
        [Required(ErrorMessageResourceType = typeof(ErrorMessagesHelper), ErrorMessageResourceName = "RequiredErrorMessage")]
        public double OkPercentage
        {
            get { return _okPercentage; }
            set { SetProperty(ref _okPercentage, value); }
        }

        /// <summary>
        /// Misalignment counts and alignment costs below are optional and carry no Range rule, so
        /// negatives are accepted.
        /// </summary>
        private int? _misalignedTractors;
        public int? MisalignedTractors
        {
            get { return _misalignedTractors; }
            set { SetProperty(ref _misalignedTractors, value); }
        }

        private int? _misalignedTrailers;
        public int? MisalignedTrailers
        {
            get { return _misalignedTrailers; }
            set { SetProperty(ref _misalignedTrailers, value); }
        }

        private double? _costOfTractorAlignment;
        public double? CostOfTractorAlignment
        {
            get { return _costOfTractorAlignment; }
            set { SetProperty(ref _costOfTractorAlignment, value); }
        }

        private double? _costOfTrailerAlignment;
        public double? CostOfTrailerAlignment
        {
            get { return _costOfTrailerAlignment; }
            set { SetProperty(ref _costOfTrailerAlignment, value); }
        }

        /// <summary>
        /// Non-nullable, so both effect values default to 0 and are stored as whole numbers with no
        /// range check.
        /// </summary>
        private int _effectOfMisalignmentOnTireLife;
        public int EffectOfMisalignmentOnTireLife
        {
            get { return _effectOfMisalignmentOnTireLife; }
            set { SetProperty(ref _effectOfMisalignmentOnTireLife, value); }
        }

        private int _effectOfMisalignmentOnFuelConsumption;
        public int EffectOfMisalignmentOnFuelConsumption
        {
            get { return _effectOfMisalignmentOnFuelConsumption; }
            set { SetProperty(ref _effectOfMisalignmentOnFuelConsumption, value); }
        }

        /// <summary>
        /// The four per-axle switches are marked Ignore and are plain auto-properties. Each one
        /// makes its own axle's EndOfNewTireLife, RemovalLife, CostOfEachTire and
        /// RetreadRemovalLife required, so turning on the steer switch adds four required steer
        /// fields.
        /// </summary>
        [Ignore]
        public bool IsOurSolutionSteerValidatorOn { get; set; }
        [Ignore]
        public bool IsOurSolutionDriveValidatorOn { get; set; }
        [Ignore]
        public bool IsOurSolutionFreeRollingValidatorOn { get; set; }
        [Ignore]
        public bool IsOurSolutionTrailerValidatorOn { get; set; }
        /// <summary>
        /// The three radio switches are separate bools, and nothing here keeps them exclusive.
        /// Retread governs the eight first- and second-life casing acceptance ratios plus
        /// AppliedAxle. SellCasing governs the four casing values and the four acceptance ratios.
        /// Scrap governs only TireScrapCost.
        /// </summary>
        [Ignore]
        public bool IsRadioRetreadValidatorOn { get; set; }
        [Ignore]
        public bool IsRadioSellCasingValidatorOn { get; set; }
        [Ignore]
        public bool IsRadioScrapValidatorOn { get; set; }

        /// <summary>
        /// Optional ids for the fleet's current tires, with no validation. Steer has only a
        /// new-tire id, while drive, free rolling and trailer each also have a retread id.
        /// </summary>
        public int? SavingsProjectorYourTiresSteerFleetNewTireId { get; set; }
        public int? SavingsProjectorYourTiresDriveFleetNewTireId { get; set; }
        public int? SavingsProjectorYourTiresDriveFleetRetreadId { get; set; }
        public int? SavingsProjectorYourTiresFreeRollingFleetNewTireId { get; set; }
        public int? SavingsProjectorYourTiresFreeRollingFleetRetreadId { get; set; }
        public int? SavingsProjectorYourTiresTrailerFleetNewTireId { get; set; }
        public int? SavingsProjectorYourTiresTrailerFleetRetreadId { get; set; }

        /// <summary>
        /// Optional product ids for the proposed solution: every axle has a new and a retread id,
        /// and none is validated. Nothing in this class checks that they exist.
        /// </summary>
        public int? SavingsProjectorOurSolutionSteerNewProductId { get; set; }
        public int? SavingsProjectorOurSolutionDriveNewProductId { get; set; }
        public int? SavingsProjectorOurSolutionFreeRollingNewProductId { get; set; }
        public int? SavingsProjectorOurSolutionTrailerNewProductId { get; set; }
        public int? SavingsProjectorOurSolutionSteerRetreadProdutId { get; set; }
        public int? SavingsProjectorOurSolutionDriveRetreadProductId { get; set; }
        public int? SavingsProjectorOurSolutionFreeRollingRetreadProductId { get; set; }
        public int? SavingsProjectorOurSolutionTrailerRetreadProductId { get; set; }
        /// <summary>
        /// Held as a byte, so only values from 0 to 255 fit. It is required while the steer switch
        /// is on.
        /// </summary>
        [RequiredIf("IsOurSolutionSteerValidatorOn", true, ErrorMessageResourceType = typeof(ErrorMessagesHelper), ErrorMessageResourceName = "RequiredErrorMessage")]
        public byte? SavingsProjectorOurSolutionSteerEndOfNewTireLife { get; set; }
        [RequiredIf("IsOurSolutionDriveValidatorOn", true, ErrorMessageResourceType = typeof(ErrorMessagesHelper), ErrorMessageResourceName = "RequiredErrorMessage")]
        public byte? SavingsProjectorOurSolutionDriveEndOfNewTireLife { get; set; }
        [RequiredIf("IsOurSolutionFreeRollingValidatorOn", true, ErrorMessageResourceType = typeof(ErrorMessagesHelper), ErrorMessageResourceName = "RequiredErrorMessage")]
        public byte? SavingsProjectorOurSolutionFreeRollingEndOfNewTireLife { get; set; }
        [RequiredIf("IsOurSolutionTrailerValidatorOn", true, ErrorMessageResourceType = typeof(ErrorMessagesHelper), ErrorMessageResourceName = "RequiredErrorMessage")]
        public byte? SavingsProjectorOurSolutionTrailerEndOfNewTireLife { get; set; }
        /// <summary>
        /// The four casing values are required together whenever IsRadioSellCasingValidatorOn is
        /// true, whatever the per-axle switches say.
        /// </summary>
        [RequiredIf("IsRadioSellCasingValidatorOn", true, ErrorMessageResourceType = typeof(ErrorMessagesHelper), ErrorMessageResourceName = "RequiredErrorMessage")]
        public double? SavingsProjectorOurSolutionSteerCasingValue { get; set; }
        [RequiredIf("IsRadioSellCasingValidatorOn", true, ErrorMessageResourceType = typeof(ErrorMessagesHelper), ErrorMessageResourceName = "RequiredErrorMessage")]
        public double? SavingsProjectorOurSolutionDriveCasingValue { get; set; }
        [RequiredIf("IsRadioSellCasingValidatorOn", true, ErrorMessageResourceType = typeof(ErrorMessagesHelper), ErrorMessageResourceName = "RequiredErrorMessage")]
        public double? SavingsProjectorOurSolutionFreeRollingCasingValue { get; set; }
        [RequiredIf("IsRadioSellCasingValidatorOn", true, ErrorMessageResourceType = typeof(ErrorMessagesHelper), ErrorMessageResourceName = "RequiredErrorMessage")]
        public double? SavingsProjectorOurSolutionTrailerCasingValue { get; set; }
        /// <summary>
        /// Removal lives follow the per-axle switches, like the end-of-life values above; they
        /// carry no Range rule, so negatives pass when filled in.
        /// </summary>
        [RequiredIf("IsOurSolutionSteerValidatorOn", true, ErrorMessageResourceType = typeof(ErrorMessagesHelper), ErrorMessageResourceName = "RequiredErrorMessage")]
        public int? SavingsProjectorOurSolutionSteerRemovalLife { get; set; }
        [RequiredIf("IsOurSolutionDriveValidatorOn", true, ErrorMessageResourceType = typeof(ErrorMessagesHelper), ErrorMessageResourceName = "RequiredErrorMessage")]
        public int? SavingsProjectorOurSolutionDriveRemovalLife { get; set; }
        [RequiredIf("IsOurSolutionFreeRollingValidatorOn", true, ErrorMessageResourceType = typeof(ErrorMessagesHelper), ErrorMessageResourceName = "RequiredErrorMessage")]
        public int? SavingsProjectorOurSolutionFreeRollingRemovalLife { get; set; }
        [RequiredIf("IsOurSolutionTrailerValidatorOn", true, ErrorMessageResourceType = typeof(ErrorMessagesHelper), ErrorMessageResourceName = "RequiredErrorMessage")]
        public int? SavingsProjectorOurSolutionTrailerRemovalLife { get; set; }
        /// <summary>
        /// The ratios have no Range rule, so any int, including negatives or values above 100,
        /// passes once it is present.
        /// </summary>
        [RequiredIf("IsRadioRetreadValidatorOn", true, ErrorMessageResourceType = typeof(ErrorMessagesHelper), ErrorMessageResourceName = "RequiredErrorMessage")]
        public int? SavingsProjectorOurSolutionSteerFirstLifeCasingAcceptanceRatio { get; set; }
        [RequiredIf("IsRadioRetreadValidatorOn", true, ErrorMessageResourceType = typeof(ErrorMessagesHelper), ErrorMessageResourceName = "RequiredErrorMessage")]
        public int? SavingsProjectorOurSolutionSteerSecondLifeCasingAcceptanceRatio { get; set; }
        [RequiredIf("IsRadioRetreadValidatorOn", true, ErrorMessageResourceType = typeof(ErrorMessagesHelper), ErrorMessageResourceName = "RequiredErrorMessage")]
        public int? SavingsProjectorOurSolutionDriveFirstLifeCasingAcceptanceRatio { get; set; }
        [RequiredIf("IsRadioRetreadValidatorOn", true, ErrorMessageResourceType = typeof(ErrorMessagesHelper), ErrorMessageResourceName = "RequiredErrorMessage")]
        public int? SavingsProjectorOurSolutionDriveSecondLifeCasingAcceptanceRatio { get; set; }
        [RequiredIf("IsRadioRetreadValidatorOn", true, ErrorMessageResourceType = typeof(ErrorMessagesHelper), ErrorMessageResourceName = "RequiredErrorMessage")]
        public int? SavingsProjectorOurSolutionFreeRollingFirstLifeCasingAcceptanceRatio { get; set; }
        [RequiredIf("IsRadioRetreadValidatorOn", true, ErrorMessageResourceType = typeof(ErrorMessagesHelper), ErrorMessageResourceName = "RequiredErrorMessage")]
        public int? SavingsProjectorOurSolutionFreeRollingSecondLifeCasingAcceptanceRatio { get; set; }
        [RequiredIf("IsRadioRetreadValidatorOn", true, ErrorMessageResourceType = typeof(ErrorMessagesHelper), ErrorMessageResourceName = "RequiredErrorMessage")]
        public int? SavingsProjectorOurSolutionTrailerFirstLifeCasingAcceptanceRatio { get; set; }
        [RequiredIf("IsRadioRetreadValidatorOn", true, ErrorMessageResourceType = typeof(ErrorMessagesHelper), ErrorMessageResourceName = "RequiredErrorMessage")]
        public int? SavingsProjectorOurSolutionTrailerSecondLifeCasingAcceptanceRatio { get; set; }
        /// <summary>
        /// Required under the retread switch alongside the eight ratios; this class does not define
        /// which number stands for which axle.
        /// </summary>
        [RequiredIf("IsRadioRetreadValidatorOn", true, ErrorMessageResourceType = typeof(ErrorMessagesHelper), ErrorMessageResourceName = "RequiredErrorMessage")]
        public int? SavingsProjectorOurSolutionAppliedAxle { get; set; }
        /// <summary>
        /// The per-axle acceptance ratios follow the sell-casing switch, not the retread switch,
        /// even though their names resemble the retread ratios above.
        /// </summary>
        [RequiredIf("IsRadioSellCasingValidatorOn", true, ErrorMessageResourceType = typeof(ErrorMessagesHelper), ErrorMessageResourceName = "RequiredErrorMessage")]
        public int? SavingsProjectorOurSolutionSteerAcceptanceRatio { get; set; }
        [RequiredIf("IsRadioSellCasingValidatorOn", true, ErrorMessageResourceType = typeof(ErrorMessagesHelper), ErrorMessageResourceName = "RequiredErrorMessage")]
        public int? SavingsProjectorOurSolutionDriveAcceptanceRatio { get; set; }
        [RequiredIf("IsRadioSellCasingValidatorOn", true, ErrorMessageResourceType = typeof(ErrorMessagesHelper), ErrorMessageResourceName = "RequiredErrorMessage")]
        public int? SavingsProjectorOurSolutionFreeRollingAcceptanceRatio { get; set; }
        [RequiredIf("IsRadioSellCasingValidatorOn", true, ErrorMessageResourceType = typeof(ErrorMessagesHelper), ErrorMessageResourceName = "RequiredErrorMessage")]
        public int? SavingsProjectorOurSolutionTrailerAcceptanceRatio { get; set; }

        private double? _savingsProjectorOurSolutionSteerCostOfEachTire;
        /// <summary>
        /// Unlike the neighbouring auto-properties, the per-axle tire costs use backing fields and
        /// SetProperty, so edits to them are raised as property changes.
        /// </summary>
        [RequiredIf("IsOurSolutionSteerValidatorOn", true, ErrorMessageResourceType = typeof(ErrorMessagesHelper), ErrorMessageResourceName = "RequiredErrorMessage")]
        public double? SavingsProjectorOurSolutionSteerCostOfEachTire
        {
            get { return _savingsProjectorOurSolutionSteerCostOfEachTire; }
            set { SetProperty( ref _savingsProjectorOurSolutionSteerCostOfEachTire, value); }
        }

        private double? _savingsProjectorOurSolutionDriveCostOfEachTire;
        /// <summary>
        /// Required while the drive switch is on; it has no Range rule.
        /// </summary>
        [RequiredIf("IsOurSolutionDriveValidatorOn", true, ErrorMessageResourceType = typeof(ErrorMessagesHelper), ErrorMessageResourceName = "RequiredErrorMessage")]
        public double? SavingsProjectorOurSolutionDriveCostOfEachTire
        {
            get { return _savingsProjectorOurSolutionDriveCostOfEachTire; }
            set { SetProperty(ref _savingsProjectorOurSolutionDriveCostOfEachTire, value); }
        }

        private double? _savingsProjectorOurSolutionFreeRollingCostOfEachTire;
        /// <summary>
        /// Required while the free-rolling switch is on; it has no Range rule.
        /// </summary>
        [RequiredIf("IsOurSolutionFreeRollingValidatorOn", true, ErrorMessageResourceType = typeof(ErrorMessagesHelper), ErrorMessageResourceName = "RequiredErrorMessage")]
        public double? SavingsProjectorOurSolutionFreeRollingCostOfEachTire
        {
            get { return _savingsProjectorOurSolutionFreeRollingCostOfEachTire; }
            set { SetProperty(ref _savingsProjectorOurSolutionFreeRollingCostOfEachTire, value); }
        }

        private double? _savingsProjectorOurSolutionTrailerCostOfEachTire;
        /// <summary>
        /// Required while the trailer switch is on; it has no Range rule.
        /// </summary>
        [RequiredIf("IsOurSolutionTrailerValidatorOn", true, ErrorMessageResourceType = typeof(ErrorMessagesHelper), ErrorMessageResourceName = "RequiredErrorMessage")]
        public double? SavingsProjectorOurSolutionTrailerCostOfEachTire
        {
            get { return _savingsProjectorOurSolutionTrailerCostOfEachTire; }
            set { SetProperty( ref _savingsProjectorOurSolutionTrailerCostOfEachTire, value); }
        }

        [RequiredIf("IsOurSolutionSteerValidatorOn", true, ErrorMessageResourceType = typeof(ErrorMessagesHelper), ErrorMessageResourceName = "RequiredErrorMessage")]
        public int? SavingsProjectorOurSolutionRetreadSteerRemovalLife { get; set; }
        [RequiredIf("IsOurSolutionDriveValidatorOn", true, ErrorMessageResourceType = typeof(ErrorMessagesHelper), ErrorMessageResourceName = "RequiredErrorMessage")] 
        public int? SavingsProjectorOurSolutionRetreadDriveRemovalLife { get; set; }
        [RequiredIf("IsOurSolutionFreeRollingValidatorOn", true, ErrorMessageResourceType = typeof(ErrorMessagesHelper), ErrorMessageResourceName = "RequiredErrorMessage")]
        public int? SavingsProjectorOurSolutionRetreadFreeRollingRemovalLife { get; set; }
        [RequiredIf("IsOurSolutionTrailerValidatorOn", true, ErrorMessageResourceType = typeof(ErrorMessagesHelper), ErrorMessageResourceName = "RequiredErrorMessage")]
        public int? SavingsProjectorOurSolutionRetreadTrailerRemovalLife { get; set; }
        /// <summary>
        /// Retread costs exist only for drive, free rolling and trailer, with no steer counterpart,
        /// and none of them carries a validation attribute.
        /// </summary>
        public double? SavingsProjectorOurSolutionDriveRetreadCost { get; set; }
        public double? SavingsProjectorOurSolutionFreeRollingRetreadCost { get; set; }
        public double? SavingsProjectorOurSolutionTrailerRetreadCost { get; set; }

        /// <summary>
        /// MaxLength here is the SQLite attribute, which sizes the column declaration; it is not a
        /// DataAnnotations rule, so validation does not check the length.
        /// </summary>
        [SQLite.MaxLength(50)]
        public string CreatedBy { get; set; }
        /// <summary>
        /// Nothing in this class sets the audit timestamps, so an unset value is DateTime.MinValue.
        /// </summary>
        public DateTime CreatedDateTime { get; set; }
        [SQLite.MaxLength(50)]
        public string LastUpdateBy { get; set; }
        public DateTime LastUpdateDateTime { get; set; }
        /// <summary>
        /// Satisfies IIsUpdated; it has no Ignore attribute, so unlike the validator switches it is
        /// stored with the row.
        /// </summary>
        public bool IsUpdated { get; set; }
    }
}
