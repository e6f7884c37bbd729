/*
 * Holds a fleet record that SQLite-net stores through its attributes ([PrimaryKey], [Indexed],
 * [MaxLength], [Ignore]) and that DataAnnotations rules check, with messages taken from
 * ErrorMessagesHelper resources. Properties with backing fields set their value through
 * SetProperty from ValidatableBindableBase, while auto-properties assign directly. [Ignore]
 * members are display text or related data that the table mapping neither reads nor writes, so
 * whoever loads a fleet has to fill them. CompareTo orders fleets by the SortAttribute on their
 * VisitStatus enum member and then by name, and IsAccountManager searches the FleetAccountManagers
 * collection. Two small row types, FleetAbridgedModel and FleetAccountManager, are defined
 * alongside.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;
using Belvabex.ToolboxTouch.Domain.Attributes;
using Belvabex.ToolboxTouch.Domain.Model.Interfaces;
using Belvabex.ToolboxTouch.Domain.Validation;
using SQLite;
using MaxLengthAttribute = SQLite.MaxLengthAttribute;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    /// <summary>
    /// IComparable&lt;Fleet&gt; lets List&lt;Fleet&gt;.Sort and similar calls order fleets by visit
    /// status priority without a separate comparer.
    /// </summary>
    public class Fleet : ValidatableBindableBase, IHasId, IComparable<Fleet>, IIsUpdated
    {
        #region Internal Attributes

        /// <summary>
        /// Backing fields for the properties that go through SetProperty; the auto-properties
        /// declared further down have none and assign directly.
        /// </summary>
        private string _image;
            
        private int _companyId;

        private int _operatingSegmentId;

        private int? _transportTypeId;

        private int? _purchasingRouteId;

        private int? _billingTypeId;

        private bool _isContractualBusiness;

        private bool _isContractedFleet;

        private bool _isVehicleTravel;

        private bool _isTargetFleet;
        
        private int _countryId;

        private string _countryString;

        private double? _newTireYearlyDemand;

        private double? _retreadYearlyDemand;

        private double? _retreadCocRatio;

        private double? _totalNoOfUnits;

        private string _valueString;

        private byte? _newTireBsShare;
            
        private byte? _retreadBdgShare;

        private int? _financialCondition;

        private byte? _visitStatus;

        private string _visitStatusString;

        private bool _hasDownloadedData;

        private byte? _dealHealth;

        private string _accountManagerFullName;

        private string _operatingSegmentDescription;

        private string _purchasingRouteDescription;

        private string _tranportTypeDescription;

        private string _billingTypeDescription;

        private string _newTireBsShareString;

        private string _retreadBdgShareString;

        private string _retreadCocRatioString;

        private int? _completionPercentage;

        private bool _isLockToAccountManager;
        #endregion

        #region Properties

        /// <summary>
        /// There is [PrimaryKey] without [AutoIncrement], so SQLite-net stores whatever Id the
        /// caller assigned, and a second insert with the same Id conflicts on the key.
        /// </summary>
        [PrimaryKey]                
        public int Id { get; set; }

        /// <summary>
        /// [Required] rejects null, empty and whitespace-only names; the 200-character limit is
        /// only the SQLite column size.
        /// </summary>
        [MaxLength(200), Required(ErrorMessageResourceName = "RequiredErrorMessage", ErrorMessageResourceType = typeof(ErrorMessagesHelper))]                
        public string Name { get; set; }

        public string AliasName { get; set; }

        [MaxLength(100)]
        public string CompanyName { get; set; }

        /// <summary>
        /// [Ignore] keeps the image out of the table, so it is lost on reload unless it is set
        /// again.
        /// </summary>
        [Ignore]
        public string Image
        {
            get { return _image; }
            set { SetProperty(ref _image, value); }
        }

        /// <summary>
        /// On a non-nullable int, Range starting at 1 works as a required check: the default 0
        /// fails with RequiredErrorMessage, and [Indexed] adds a database index for lookups by
        /// company.
        /// </summary>
        [Range(1, int.MaxValue, ErrorMessageResourceName = "RequiredErrorMessage", ErrorMessageResourceType = typeof(ErrorMessagesHelper)), Indexed]                
        public int CompanyId
        {
            get { return _companyId; }
            set { SetProperty(ref _companyId, value); }
        }

        [Range(1, int.MaxValue, ErrorMessageResourceName = "RequiredErrorMessage", ErrorMessageResourceType = typeof(ErrorMessagesHelper))]
        public int OperatingSegmentId
        {
            get { return _operatingSegmentId; }
            set { SetProperty(ref _operatingSegmentId, value); }
        }

        /// <summary>
        /// RangeAttribute treats null as valid, so an unset TransportTypeId passes, while 0 or a
        /// negative id fails; PurchasingRouteId and BillingTypeId follow the same rule.
        /// </summary>
        [Range(1, int.MaxValue, ErrorMessageResourceName = "RequiredErrorMessage", ErrorMessageResourceType = typeof(ErrorMessagesHelper))]                
        public int? TransportTypeId
        {
            get { return _transportTypeId; }
            set { SetProperty(ref _transportTypeId, value); }
        }

        [Range(1, int.MaxValue, ErrorMessageResourceName = "RequiredErrorMessage", ErrorMessageResourceType = typeof(ErrorMessagesHelper))]                
        public int? PurchasingRouteId
        {
            get { return _purchasingRouteId; }
            set { SetProperty(ref _purchasingRouteId, value); }
        }

        [Range(1, int.MaxValue, ErrorMessageResourceName = "RequiredErrorMessage", ErrorMessageResourceType = typeof(ErrorMessagesHelper))]                
        public int? BillingTypeId
        {
            get { return _billingTypeId; }
            set { SetProperty(ref _billingTypeId, value); }
        }

        public bool IsContractualBusiness
        {
            get { return _isContractualBusiness; }
            set { SetProperty(ref _isContractualBusiness, value); }
        }

        public bool IsContractedFleet
        {
            get { return _isContractedFleet; }
            set { SetProperty(ref _isContractedFleet, value); }
        }

        public bool IsVehicleTravel
        {
            get { return _isVehicleTravel; }
            set { SetProperty(ref _isVehicleTravel, value); }
        }

        public bool IsTargetFleet
        {
            get { return _isTargetFleet; }
            set { SetProperty(ref _isTargetFleet, value); }
        }

        [Range(1, int.MaxValue, ErrorMessageResourceName = "RequiredErrorMessage", ErrorMessageResourceType = typeof(ErrorMessagesHelper))]                
        public int CountryId
        {
            get { return _countryId; }
            set { SetProperty(ref _countryId, value); }
        }

        /// <summary>
        /// Unlike the other …String members, this one has no [Ignore], so the country text is saved
        /// as a column next to CountryId.
        /// </summary>
        public string CountryString
        {
            get { return _countryString; }
            set { SetProperty(ref _countryString, value); }
        }

        /// <summary>
        /// A null demand passes validation. A negative value, or one above int.MaxValue (about 2.1
        /// billion), fails with YearlyDemandRangeErrorMessage.
        /// </summary>
        [Range(0, int.MaxValue, ErrorMessageResourceName = "YearlyDemandRangeErrorMessage", ErrorMessageResourceType = typeof(ErrorMessagesHelper))]                
        public double? NewTireYearlyDemand
        {
            get { return _newTireYearlyDemand; }
            set { SetProperty(ref _newTireYearlyDemand, value); }
        }

        [Range(0, int.MaxValue, ErrorMessageResourceName = "YearlyDemandRangeErrorMessage", ErrorMessageResourceType = typeof(ErrorMessagesHelper))]                
        public double? RetreadYearlyDemand
        {
            get { return _retreadYearlyDemand; }
            set { SetProperty(ref _retreadYearlyDemand, value); }
        }

        /// <summary>
        /// Treated as a percentage from 0 to 100 inclusive, so 100.5 fails and null passes.
        /// </summary>
        [Range(0, 100, ErrorMessageResourceName = "RetreadCocRatioRangeErrorMessage", ErrorMessageResourceType = typeof(ErrorMessagesHelper))]                
        public double? RetreadCocRatio
        {
            get { return _retreadCocRatio; }
            set { SetProperty(ref _retreadCocRatio, value); }
        }

        /// <summary>
        /// Accepts 0 through 1,000,000 units, bounds included, and a fractional value such as 12.5
        /// still passes because the type is double.
        /// </summary>
        [Range(0, 1000000, ErrorMessageResourceName = "TotalNoOfUnitsRangeErrorMessage", ErrorMessageResourceType = typeof(ErrorMessagesHelper))]                
        public double? TotalNoOfUnits
        {
            get { return _totalNoOfUnits; }
            set { SetProperty(ref _totalNoOfUnits, value); }
        }

        [Ignore]
        public string ValueString
        {
            get { return _valueString; }
            set { SetProperty(ref _valueString, value); }
        }

        /// <summary>
        /// Because a byte cannot be negative, only 101 to 255 can fail this 0–100 share check, as
        /// can RetreadBdgShare below.
        /// </summary>
        [Range(0, 100, ErrorMessageResourceName = "ShareRangeErrorMessage", ErrorMessageResourceType = typeof(ErrorMessagesHelper))]                
        public byte? NewTireBsShare
        {
            get { return _newTireBsShare; }
            set { SetProperty(ref _newTireBsShare, value); }
        }

        [Range(0, 100, ErrorMessageResourceName = "ShareRangeErrorMessage", ErrorMessageResourceType = typeof(ErrorMessagesHelper))]                
        public byte? RetreadBdgShare
        {
            get { return _retreadBdgShare; }
            set { SetProperty(ref _retreadBdgShare, value); }
        }

        public int? FinancialCondition
        {
            get { return _financialCondition; }
            set { SetProperty(ref _financialCondition, value); }
        }

        public byte? VisitStatus
        {
            get { return _visitStatus; }
            set { SetProperty(ref _visitStatus, value); }
        }

        /// <summary>
        /// An auto-property with no SetProperty call, so changing it does not go through the base
        /// class; the same holds for the audit and flag properties that follow.
        /// </summary>
        public int? SAPAccount { get; set; }

        [Ignore]
        public string VisitStatusString
        {
            get { return _visitStatusString; }
            set { SetProperty(ref _visitStatusString, value); }
        }

        public bool HasDownloadedData
        {
            get { return _hasDownloadedData; }
            set { SetProperty(ref _hasDownloadedData, value); }
        }

        [MaxLength(50)]                
        public string CreatedBy { get; set; }

        public DateTime CreatedDateTime { get; set; }

        [MaxLength(50)]                
        public string LastUpdateBy { get; set; }

        public DateTime LastUpdateDateTime { get; set; }

        public bool IsUpdated { get; set; }

        public bool IsPhotoUpdated { get; set; }

        public bool IsActive { get; set; }

        public bool IsDeleted { get; set; }

        /// <summary>
        /// Marked obsolete only as a warning, so it still compiles and stays a mapped column with a
        /// 256-character limit.
        /// </summary>
        [MaxLength(256)]
        [System.Obsolete("This property no longer use.")]
        public string AccountManager { get; set; }

        public byte? DealHealth
        {
            get
            {
                return _dealHealth;
            }
            set { SetProperty(ref _dealHealth, value); }
        }

        /// <summary>
        /// Obsolete with error set to true, so any source reference fails to compile; it carries no
        /// [Ignore], unlike the description strings below it.
        /// </summary>
        [Obsolete("This property no longer use.", true)]
        public string AccountManagerFullName
        {
            get
            {
                return _accountManagerFullName;
            }
            set { SetProperty(ref _accountManagerFullName, value); }
        }

        /// <summary>
        /// These description and …String properties are [Ignore]d display text, empty until the
        /// caller fills them from lookup data.
        /// </summary>
        [Ignore]
        public string OperatingSegmentDescription
        {
            get
            {
                return _operatingSegmentDescription;
            }
            set { SetProperty(ref _operatingSegmentDescription, value); }
        }

        [Ignore]
        public string PurchasingRouteDescription
        {
            get
            {
                return _purchasingRouteDescription;
            }
            set { SetProperty(ref _purchasingRouteDescription, value); }
        }

        [Ignore]
        public string TranportTypeDescription
        {
            get
            {
                return _tranportTypeDescription;
            }
            set { SetProperty(ref _tranportTypeDescription, value); }
        }

        [Ignore]
        public string BillingTypeDescription
        {
            get
            {
                return _billingTypeDescription;
            }
            set { SetProperty(ref _billingTypeDescription, value); }
        }

        [Ignore]
        public string NewTireBsShareString
        {
            get
            {
                return _newTireBsShareString;
            }
            set { SetProperty(ref _newTireBsShareString, value); }
        }

        [Ignore]
        public string RetreadBdgShareString
        {
            get
            {
                return _retreadBdgShareString;
            }
            set { SetProperty(ref _retreadBdgShareString, value); }
        }

        [Ignore]
        public string RetreadCocRatioString
        {
            get
            {
                return _retreadCocRatioString;
            }
            set { SetProperty(ref _retreadCocRatioString, value); }
        }

        public int? CompletionPercentage
        {
            get
            {
                return _completionPercentage;
            }
            set { SetProperty(ref _completionPercentage, value); }
        }

        /// <summary>
        /// The target revenue figures are [Ignore]d, so they exist only in memory and reset to 0 on
        /// every load from the table.
        /// </summary>
        [Ignore]
        public int TargetRevenueNewTireQuanity { get; set; }

        [Ignore]
        public int TargetRevenueRetreadQuanity { get; set; }

        [Ignore]
        public int TargetRevenueNewTireAmount { get; set; }

        [Ignore]
        public int TargetRevenueRetreadAmount { get; set; }

        [Ignore]
        public int TargetRevenueServicesAmount { get; set; }

        [Ignore]
        public string ParentCompanyName { get; set; }

        [MaxLength(256)]
        public string AccountManagerFE { get; set; }

        /// <summary>
        /// Gets and Sets Allow Account Manager to see only his assigned fleets
        /// </summary>
        public bool IsLockToAccountManager
        {
            get
            {
                return _isLockToAccountManager;
            }
            set { SetProperty(ref _isLockToAccountManager, value); }
        }

        [Ignore]
        public IEnumerable<FleetAccountManager> FleetAccountManagers { get; set; }
        #endregion

        #region Tire Mark And Barcode Setup

        /// <summary>
        /// Determines whether to require DOT or not
        /// </summary>
        public bool RequireDOT { get; set; }

        /// <summary>
        /// Determines whether to required permitted tire size or not
        /// </summary>
        public bool RequirePermittedTireSize { get; set; }

        /// <summary>
        /// Determines whether to allow spare tracking or not
        /// </summary>
        public bool AllowSpareTracking { get; set; }

        /// <summary>
        /// Determines whether to allow Barcode or not
        /// </summary>
        public bool AllowBarcode { get; set; }

        /// <summary>
        /// Determines whether to allow RFID or not
        /// </summary>
        public bool AllowRFID { get; set; }

        #endregion

        #region Interface Implementations

        /// <summary>
        /// Causes sorting by the VisitStatus Sort
        /// </summary>
        /// <param name="other">Other Fleet to sort against</param>
        public int CompareTo(Fleet other)
        {
            // A fleet without a VisitStatus keeps a null attribute here, and that sends the
            // comparison to the equal result below.
            SortAttribute thisSortAttribute = null;
            if(this.VisitStatus.HasValue)
            {
                // The byte is cast to the VisitStatus enum and its name is used to find the
                // declared field, so the stored value must match a named enum member; a member
                // without a SortAttribute gives null through FirstOrDefault.
                thisSortAttribute = typeof(VisitStatus).GetTypeInfo().GetDeclaredField(((VisitStatus)this.VisitStatus.Value).ToString()).GetCustomAttributes(typeof(SortAttribute), false).FirstOrDefault() as SortAttribute;
            }
            SortAttribute otherSortAttribute = null;
            if(other.VisitStatus.HasValue)
            {
                otherSortAttribute = typeof(VisitStatus).GetTypeInfo().GetDeclaredField(((VisitStatus)other.VisitStatus.Value).ToString()).GetCustomAttributes(typeof(SortAttribute), false).FirstOrDefault() as SortAttribute;
            }
            // When either fleet has no status or no SortAttribute, the method returns 0, calling
            // the two equal, so where such fleets land depends on the sort algorithm.
            if (thisSortAttribute != null && otherSortAttribute != null)
            {
                // The operands are reversed (other compared with this), so higher Order values
                // sort first. For example, this Order 1 and other Order 3 gives 3.CompareTo(1) =
                // 1, which places this fleet after the other one.
                var sortOrderSignChanger = otherSortAttribute.Order.CompareTo(thisSortAttribute.Order);
                // Fleets whose statuses share an Order fall back to Name.CompareTo, a
                // culture-sensitive string comparison that needs this fleet's Name to be non-null.
                if (sortOrderSignChanger == 0)
                    return this.Name.CompareTo(other.Name);
                else
                    return sortOrderSignChanger;
            }
            else
                return 0;
        }
        #endregion

        /// <summary>
        /// PlaceName and the two region names have no [Ignore], so they are mapped as columns even
        /// though they sit outside the Properties region.
        /// </summary>
        public string PlaceName { get; set; }

        public string RegionName { get; set; }
        
        public string RegionNameShort { get; set; }

        /// <summary>
        /// Determines if a given user id is an account manager
        /// </summary>
        /// <param name="userId">User id to check</param>
        /// <returns><c>true</c>if userId is an account manager; otherwise <c>false</c></returns>
        public bool IsAccountManager(Guid userId)
        {
            IEnumerable<FleetAccountManager> managers = this.FleetAccountManagers;
            // A collection that was never assigned counts as having no account managers rather
            // than throwing.
            if (managers == null)
                return false;
            // The match uses UserId alone, so any entry with that user id returns true whatever
            // its other fields hold.
            return (managers.Any(a => a.UserId == userId));
        }
    }

    /// <summary>
    /// A reduced fleet row without validation or bindable base, carrying a subset of Fleet's
    /// columns under the same primary key rule.
    /// </summary>
    public class FleetAbridgedModel
    {
        [PrimaryKey]                
        public int Id { get; set; }

        public string Name { get; set; }

        public string AliasName { get; set; }

        /// <summary>
        /// Here the obsolete flag is an error, so any source use of this property fails to compile,
        /// unlike the warning on Fleet.AccountManager.
        /// </summary>
        [System.Obsolete("This property no longer use", true)]
        public string AccountManager { get; set; }

        public bool IsContractedFleet { get; set; }

        public int CompanyId { get; set; }

        public int? SAPAccount { get; set; }
    }

    /// <summary>
    /// Links one fleet, by FleetId, to one user Guid; these are the entries that IsAccountManager
    /// matches.
    /// </summary>
    public class FleetAccountManager : IHasId
    {
        [PrimaryKey]                
        public int Id { get; set; }

        public int FleetId { get; set; }

        public Guid UserId { get; set; }

        public bool IsDeleted { get; set; }

        /// <summary>
        /// Not stored; the display name has to be filled in separately after the row is loaded.
        /// </summary>
        [Ignore]
        public string AccountManagerName { get; set; }
    }
}
