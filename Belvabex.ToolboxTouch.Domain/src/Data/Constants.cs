/*
 * Holds the fixed values the app shares: lookup keys for database tables, localisation resources,
 * navigation, messaging and stored settings, plus probe command strings, asset paths, colours and
 * numeric limits for tire and vehicle readings. Almost every member is a compile-time constant,
 * and C# puts a const value into each place that uses it when that code is built, so a changed
 * value reaches other assemblies only after they are rebuilt. The logic lives in GetTableName, a
 * switch that maps a TableName member to its SQLite table name, and in MountableTireStatuses,
 * which builds a new byte array on each read. Nested static classes group related values, and
 * AppCenter's field is the one member that is neither const nor computed, so it alone can change
 * at run time.
 */
using Belvabex.ToolboxTouch.Domain.Helpers;
using System;
using static Belvabex.ToolboxTouch.Domain.Data.Constants;

namespace Belvabex.ToolboxTouch.Domain.Data
{
    /// <summary>
    /// Shared constants for the app. Most string values are lookup keys (table names, resource
    /// keys, navigation and message tags, stored-setting names), so changing a value breaks every
    /// lookup that uses it, while renaming the member only breaks compile-time references.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// The folder name has no separator and no space, unlike the "Vehicle Layouts" folder in
        /// the VehicleLayout path constants, so the two name different folders and cannot be
        /// swapped. A path built from it needs a separator added, for example
        /// Path.Combine(VehicleLayoutImagesPath, fileName).
        /// </summary>
        public const string VehicleLayoutImagesPath = "VehicleLayouts";
        /// <summary>
        /// Values joined with this separator must not contain "|" themselves, or splitting them
        /// apart yields extra parts.
        /// </summary>
        public const string PipeSeperator = "|";
        /// <summary>
        /// The same one-character string is also VehicleLayout.DEFAULT_VERSION. They are separate
        /// constants, so changing one leaves the other as it is.
        /// </summary>
        public const string CloseButtonSymbol = "X";
        /// <summary>
        /// With a fixed wait, five retries at 2 seconds each add up to about 10 seconds of waiting
        /// before the connection is given up.
        /// </summary>
        public const int TransientConnectionRetryCount = 5;
        /// <summary>
        /// The wait is in whole seconds. An API that takes milliseconds needs 2 × 1000 = 2000, and
        /// TimeSpan.FromSeconds(TransientConnectionWaitTimeInSeconds) gives a two-second span.
        /// </summary>
        public const int TransientConnectionWaitTimeInSeconds = 2;
        /// <summary>
        /// Row count per local insert batch. Larger values mean fewer round trips but more memory
        /// per batch.
        /// </summary>
        public const int SqliteLocalBatchInsertCount = 25000;
        /// <summary>
        /// Shares the value 5 with TransientConnectionRetryCount but is a separate constant, so
        /// changing one does not change the other.
        /// </summary>
        public const int ThreadThrottleCount = 5;

        /// <summary>
        /// The value is the code's root namespace prefix plus ".App", a dotted identifier rather
        /// than display text.
        /// </summary>
        public const string APPLICATION_NAME = "Belvabex.ToolboxTouch.App";
        /// <summary>
        /// A bare file name with no directory part, so it is resolved relative to whatever folder
        /// or package location it is looked up in. Renaming the settings file means changing this
        /// value as well.
        /// </summary>
        public const string APPSETTINGFILENAME = "appsettings.json";
        /// <summary>
        /// Keeping the support contact in one constant makes a change of contact a single edit. The
        /// value is not checked against any address format here.
        /// </summary>
        public const string TOOLBOX_SUPPORT_EMAIL = "support@fleetapp.example";
        /// <summary>
        /// Same colour value as TOOLBOX_REPORTCRITICAL_COLOR. Changing one does not change the
        /// other.
        /// </summary>
        public const string TOOLBOX_BUTTONSELECTED_COLOR = "#ca3030";
        /// <summary>
        /// Colours here are "#RRGGBB" strings: six hex digits with no alpha pair, so a parser that
        /// accepts that form reads them as fully opaque. Example: "#808080" is red, green and blue
        /// at 128 each, a mid gray.
        /// </summary>
        public const string TOOLBOX_GRAY_COLOR = "#808080";
        /// <summary>
        /// This is the same value as VehicleLayoutColors.ConditionBackgroundColor, but the two are
        /// separate constants.
        /// </summary>
        public const string TOOLBOX_GREEN_COLOR = "#00801A";
        /// <summary>
        /// Equal to TOOLBOX_BLACK_COLOR but not to VehicleLayoutColors.DefaultBackGroundColor,
        /// which is "#FFFFFF". All three are independent values.
        /// </summary>
        public const string TOOLBOX_LAYOUT_DEFAULT_BACKGROUD_COLOR = "#000000";
        /// <summary>
        /// Differs from VehicleLayoutColors.WarningConditionBackgroundColor ("#FF8B03"). Likewise,
        /// TOOLBOX_REPORTCRITICAL_COLOR differs from CriticalConditionBackgroundColor ("#CF3135").
        /// Report colours and layout colours therefore change independently.
        /// </summary>
        public const string TOOLBOX_REPORTWARNING_COLOR = "#E46C0A";
        public const string TOOLBOX_REPORTCRITICAL_COLOR = "#ca3030";
        public const string TOOLBOX_WHITE_COLOR = "#FFFFFF";
        public const string TOOLBOX_BLACK_COLOR = "#000000";

        /// <summary>
        /// Members get implicit int values in declaration order. Inserting or reordering members
        /// shifts the value of every later member, so add new members at the end if these values
        /// are ever stored or sent as numbers.
        /// </summary>
        public enum TableName
        {
            /// <summary>
            /// Depot has value 0, so it is also what default(TableName) and an unassigned TableName
            /// field hold. Code that reads 0 cannot tell Depot from "not set". Values then count up
            /// by one per member, so Vehicle, for example, is 27.
            /// </summary>
            Depot,
            DepotPermissions,
            FleetNewTire,
            FleetRetread,
            ScrappedInspection,
            CompanyUsers,
            NewTireBrand,
            NewTirePattern,
            NewTirePatternCategory,
            RetreadPatternCategory,
            NewTireProduct,
            NewTirePatternGroup,
            NewTirePatternGroupPattern,
            RetreadBrand,
            RetreadProduct,
            RetreadPattern,
            NewTireProductpending,
            RetreadProductPending,
            RetreadPatternGroup,
            RetreadPatternGroupPattern,
            Country,
            Currency,
            Model,
            StarRatingSetting,
            Company,
            FleetVehicleDefault,
            FleetVehicleDefaultStandard,
            Vehicle,
            VehicleStandard,
            VehicleAxleDetail,
            VehicleStructure,
            UntrackedInspection,
            UntrackedInspectionDetails,
            UntrackedInspectionDetailsSuggestionService,
            UntrackedInspectionGroups,
            TrackedTire,
            TrackedTireInspection,
            TrackedTireRetreadHistory,
            TrackedTireFitmentHistory,
            TrackedTireOtherCost,
            OdometerReading,
            Fleet,
            FleetVehicleType,
            FleetContact,
            FleetTargetRevenue,
            FleetVisit,
            FleetSavingProjector,
            ResourceData,
            Languages,
            CountSurvey,
            NewTireProductCompanyItem,
            PerformanceTrackingOdometerReading,
            PerformanceTrackingTire,
            TirematicsSensorPositionMapping,
            FleetVehicleSize,
            FleetVehicleSizeGroup,
            FleetVehicleLayout,
            ScrappedInspectionPhoto,
            TrackedTireInspectionPhoto,
            TrackedTireInspectionSuggestedService,
            VehicleManufacturerCategory,
            VehicleManufacturer,
            DamageCategory,
            TirematicsSolution,
            TirematicsSolutionDevice,
            TirematicsSensor,
            FleetDepotSolution,
            TRACode,
            FleetAccountManager,
            FleetTrackedTireStatus,
            TrackedTireMovementHistory,
            TrackedTireRimInspectionMapping,
            ScannerCode,
            /// <summary>
            /// FleetPermissionSetting is 73, the last member with a table name, and Tread after it
            /// is 74, so defined values run from 0 to 74. A number outside that range can still be
            /// cast to TableName, and it reaches the default case of GetTableName.
            /// </summary>
            FleetPermissionSetting,
            // Named by the down-sync for the treads of a fleet; it has no table name of its own.
            Tread
        };

        /// <summary>
        /// Maps a table enum member to the SQLite table name. Members without a case fall to the
        /// default and get an empty string; callers must check for that before building a query.
        /// Currently that includes UntrackedInspectionGroups, Languages, NewTireProductCompanyItem,
        /// FleetVehicleSize, FleetVehicleLayout, ScrappedInspectionPhoto and ScannerCode.
        /// </summary>
        public static string GetTableName(TableName tableName)
        {
            // Each case matches exactly one member, so case order has no effect on the result. For
            // example, RetreadPatternGroupPattern is listed before RetreadPatternGroup, and each
            // still returns only its own name. Adding an enum member without a case here gives
            // that member an empty name rather than a compile error.
            switch (tableName)
            {
                // Trace: GetTableName(TableName.Depot) matches this first case and returns
                // "DEPOT". GetTableName((TableName)200) matches no case and falls through to
                // default.
                case TableName.Depot:
                    return "DEPOT";
                case TableName.FleetNewTire:
                    return "FLEETNEWTIRE";
                case TableName.FleetRetread:
                    return "FLEETRETREAD";
                case TableName.DepotPermissions:
                    return "DEPOTPERMISSIONS";
                case TableName.ScrappedInspection:
                    return "SCRAPPEDINSPECTION";
                case TableName.NewTireBrand:
                    return "NEWTIREBRAND";
                case TableName.NewTirePattern:
                    return "NEWTIREPATTERN";
                case TableName.NewTirePatternCategory:
                    return "NEWTIREPATTERNCATEGORY";
                case TableName.RetreadPatternCategory:
                    return "RETREADPATTERNCATEGORY";
                case TableName.NewTireProduct:
                    return "NEWTIREPRODUCT";
                case TableName.NewTirePatternGroup:
                    return "NEWTIREPATTERNGROUP";
                case TableName.NewTirePatternGroupPattern:
                    return "NEWTIREPATTERNGROUPPATTERN";
                case TableName.RetreadBrand:
                    return "RETREADBRAND";
                case TableName.RetreadProduct:
                    return "RETREADPRODUCT";
                case TableName.RetreadPattern:
                    return "RETREADPATTERN";
                // The enum member is written NewTireProductpending, but the upper-cased result has
                // the same form as the one for RetreadProductPending, so both pending tables
                // follow one naming pattern.
                case TableName.NewTireProductpending:
                    return "NEWTIREPRODUCTPENDING";
                case TableName.RetreadProductPending:
                    return "RETREADPRODUCTPENDING";
                case TableName.RetreadPatternGroupPattern:
                    return "RETREADPATTERNGROUPPATTERN";
                case TableName.RetreadPatternGroup:
                    return "RETREADPATTERNGROUP";

                case TableName.Country:
                    return "COUNTRY";
                case TableName.Currency:
                    return "CURRENCY";
                case TableName.Model:
                    return "MODEL";
                case TableName.StarRatingSetting:
                    return "STARRATINGSETTING";
                case TableName.CompanyUsers:
                    return "COMPANYUSERS";
                case TableName.Company:
                    return "COMPANY";
                case TableName.FleetVehicleDefault:
                    return "FLEETVEHICLEDEFAULT";
                case TableName.FleetVehicleDefaultStandard:
                    return "FLEETVEHICLEDEFAULTSTANDARD";
                case TableName.Vehicle:
                    return "VEHICLE";
                case TableName.VehicleStandard:
                    return "VEHICLESTANDARD";
                case TableName.VehicleAxleDetail:
                    return "VEHICLEAXLEDETAIL";
                case TableName.VehicleStructure:
                    return "VEHICLESTRUCTURE";
                case TableName.UntrackedInspection:
                    return "UNTRACKEDINSPECTION";
                // The returned names are not always the upper-cased enum names, as here and in the
                // next case. Always go through this method rather than deriving a name from the
                // enum.
                case TableName.UntrackedInspectionDetails:
                    return "UNTRACKEDINSPECTIONDETAIL";
                case TableName.UntrackedInspectionDetailsSuggestionService:
                    return "UNTRACKEDINSPECTIONDETAILSUGGESTEDSERVICES";
                case TableName.Fleet:
                    return "FLEET";
                case TableName.FleetVehicleType:
                    return "FLEETVEHICLETYPE";
                case TableName.FleetContact:
                    return "FLEETCONTACT";
                case TableName.FleetTargetRevenue:
                    return "FLEETTARGETREVENUE";
                case TableName.FleetVisit:
                    return "FLEETVISIT";
                case TableName.FleetSavingProjector:
                    return "FLEETSAVINGPROJECTOR";
                case TableName.TrackedTire:
                    return "TRACKEDTIRE";
                case TableName.TrackedTireInspection:
                    return "TRACKEDTIREINSPECTION";
                case TableName.TrackedTireRetreadHistory:
                    return "TRACKEDTIRERETREADHISTORY";
                case TableName.TrackedTireFitmentHistory:
                    return "TRACKEDTIREFITMENTHISTORY";
                case TableName.TrackedTireOtherCost:
                    return "TRACKEDTIREOTHERCOST";
                case TableName.OdometerReading:
                    return "ODOMETERREADING";
                case TableName.ResourceData:
                    return "RESOURCEDATA";
                case TableName.CountSurvey:
                    return "COUNTSURVEY";
                case TableName.FleetVehicleSizeGroup:
                    return "FLEETVEHICLESIZEGROUP";
                case TableName.TirematicsSensorPositionMapping:
                    return "TIREMATICSSENSORPOSITIONMAPPING";
                case TableName.TrackedTireInspectionPhoto:
                    return "TRACKEDTIREINSPECTIONPHOTO";
                case TableName.TrackedTireInspectionSuggestedService:
                    return "TRACKEDTIREINSPECTIONSUGGESTEDSERVICE";
                case TableName.VehicleManufacturerCategory:
                    return "VEHICLEMANUFACTURERCATEGORY";
                case TableName.VehicleManufacturer:
                    return "VEHICLEMANUFACTURER";
                case TableName.DamageCategory:
                    return "DAMAGECATEGORY";
                case TableName.TirematicsSolution:
                    return "TIREMATICSSOLUTION";
                case TableName.TirematicsSolutionDevice:
                    return "TIREMATICSSOLUTIONDEVICE";
                case TableName.TirematicsSensor:
                    return "TIREMATICSSENSOR";
                case TableName.FleetDepotSolution:
                    return "FLEETDEPOTSOLUTION";
                case TableName.TRACode:
                    return "TRACODE";
                case TableName.FleetAccountManager:
                    return "FLEETACCOUNTMANAGER";
                case TableName.FleetTrackedTireStatus:
                    return "FLEETTRACKEDTIRESTATUS";
                // These two names keep mixed case, unlike the rest. SQLite matches table names
                // case-insensitively, but any C# comparison against these strings is
                // case-sensitive.
                case TableName.PerformanceTrackingOdometerReading:
                    return "PerformanceTrackingOdometerReading";
                case TableName.PerformanceTrackingTire:
                    return "PerformanceTrackingTire";
                case TableName.TrackedTireMovementHistory:
                    return "TRACKEDTIREMOVEMENTHISTORY";
                case TableName.TrackedTireRimInspectionMapping:
                    return "TRACKEDTIRERIMINSPECTIONMAPPING";
                case TableName.FleetPermissionSetting:
                    return "FLEETPERMISSIONSETTING";
                // Besides the members listed in the summary, Tread also lands here, as does any
                // cast value outside 0 to 74. The result is string.Empty rather than null, so a
                // null test alone misses it, while string.IsNullOrEmpty catches both.
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Mean month length in days, one twelfth of a mean year of about 365.2422 days: 365.2422 /
        /// 12 ≈ 30.43685. Example: 90 days / 30.4368499 ≈ 2.957 months.
        /// </summary>
        public const decimal DAYS_IN_MONTH = 30.4368499m;

        /// <summary>
        /// The value ends in "AS_FLEET" while the member name ends in "FOR_FLEET". A receiver
        /// comparing raw strings sees the value, so search by the constant rather than by its name
        /// text.
        /// </summary>
        public const string NAVIGATE_TO_FLEET_FOR_FLEET = "NAVIGATE_TO_FLEET_AS_FLEET";
        /// <summary>
        /// Apart from NAVIGATE_TO_FLEET_FOR_FLEET, these navigation tags have values identical to
        /// their member names, so nameof(X) and X give the same string for them.
        /// </summary>
        public const string CHANGE_FLEET_HAMBURGER = "CHANGE_FLEET_HAMBURGER";
        public const string NAVIGATE_TO_FLEET_FOR_SCRAPPED_INSPECTION = "NAVIGATE_TO_FLEET_FOR_SCRAPPED_INSPECTION";
        public const string NAVIGATE_TO_FLEET_FOR_QUICK_CHECK = "NAVIGATE_TO_FLEET_FOR_QUICK_CHECK";
        public const string NAVIGATE_TO_INSPECTION_FROM_REGISTER = "NAVIGATE_TO_INSPECTION_FROM_REGISTER";
        public const string NAVIGATE_TO_OOSTAINSPECTION_FROM_REGISTER = "NAVIGATE_TO_OOSTAINSPECTION_FROM_REGISTER";
        public const string NAVIGATE_TO_REQUEST_PRODUCT_FROM_REGISTER_NEW_TIRE = "NAVIGATE_TO_REQUEST_PRODUCT_FROM_REGISTER_NEW_TIRE";
        public const string NAVIGATE_TO_REQUEST_PRODUCT_FROM_REGISTER_RETREAD = "NAVIGATE_TO_REQUEST_PRODUCT_FROM_REGISTER_RETREAD";
        /// <summary>
        /// The long name is split over two lines only for width. The value is still one unbroken
        /// string equal to the member name.
        /// </summary>
        public const string NAVIGATE_TO_TIRE_MAINTAINANCE_ISSUE_EMAIL_PAGE_FROM_TIRE_MAINTAINANCE_ISSUE_PAGE
            = "NAVIGATE_TO_TIRE_MAINTAINANCE_ISSUE_EMAIL_PAGE_FROM_TIRE_MAINTAINANCE_ISSUE_PAGE";

        /// <summary>
        /// Composite format with zero alignment width and N0, so there are no decimals and group
        /// separators come from the culture. Example: 1234.56 becomes "1,235" under en-US.
        /// </summary>
        public const string CURRENCY_FORMAT = "{0,0:N0}";
        /// <summary>
        /// A culture name in language-region form that CultureInfo accepts directly. Under it,
        /// DAYS_IN_MONTH.ToString() prints "30.4368499" with a period as the decimal separator,
        /// because decimal keeps the scale it was written with.
        /// </summary>
        public const string DEFAULT_LANGAUGE_CODE= "en-US";
        /// <summary>
        /// DOWNLOAD_DATETIME_FORMAT, declared next, uses ':', which .NET custom format strings
        /// treat as the culture's time separator, while '-' is copied literally. Formatting and
        /// parsing it with CultureInfo.InvariantCulture keeps the colons fixed whatever the device
        /// culture is.
        /// </summary>
        public const string LASTDOWNLOAD = "LastDownload";
        /// <summary>
        /// Every field is zero-padded and ordered from largest to smallest, so strings in this
        /// format sort in the same order as the times they hold. HH is 24-hour and fff is
        /// milliseconds.
        /// </summary>
        public const string DOWNLOAD_DATETIME_FORMAT = "yyyy-MM-dd HH:mm:ss.fff";

        /// <summary>
        /// Same text as ViewChangePageArg.TRACKER, but a separate constant, so the two can drift
        /// apart if only one is edited.
        /// </summary>
        public const string TRACKER = "TRACKER";
        /// <summary>
        /// Same text that GetTableName returns for TableName.TrackedTireInspection, but written out
        /// again rather than taken from that method. Changing the table name in the switch does not
        /// change this constant.
        /// </summary>
        public const string TRACKEDTIREINSPECTION = "TRACKEDTIREINSPECTION";

        /// <summary>
        /// These are upper-case keys, unlike NavigationParameterName.FleetId and VehicleId
        /// ("FleetId", "VehicleId"). An ordinal comparison treats "FLEETID" and "FleetId" as
        /// different keys, so the two sets are not interchangeable.
        /// </summary>
        public const string FLEETID = "FLEETID";
        public const string VEHICLEID = "VEHICLEID";
        public const int MAX_CM_VALUE = 10000;

        /// <summary>
        /// Not an exact match for the inch limit: 8 inches is 203.2 mm, and 200 mm is about 7.87
        /// inches. A depth of 201 mm would pass a check against the 8-inch limit but fail one
        /// against this limit.
        /// </summary>
        public const int MAX_RTD_MM_VALUE = 200;
        /// <summary>
        /// 256 thirty-seconds equals 8 inches (8 × 32), which matches MAX_RTD_INCHES_VALUE. Keep
        /// these in step if either changes.
        /// </summary>
        public const int MAX_RTD_32NDS_VALUE = 256;
        public const int MAX_RTD_INCHES_VALUE = 8;
        /// <summary>
        /// The kPa and bar limits agree at 1 bar = 100 kPa (2000 kPa = 20 bar). The psi limit is
        /// not an exact conversion: 200 psi ≈ 1379 kPa.
        /// </summary>
        public const int MAX_PRESSURE_KPA_VALUE = 2000;
        public const int MAX_PRESSURE_PSI_VALUE = 200;
        public const int MAX_PRESSURE_BAR_VALUE = 20;
        /// <summary>
        /// The same 200 as MAX_RTD_MM_VALUE, just as the next line's 256 matches
        /// MAX_RTD_32NDS_VALUE. These are separate constants, so either set can change without the
        /// other.
        /// </summary>
        public const int MAX_PULLPOINT_MM_VALUE = 200;
        /// <summary>
        /// 256 thirty-seconds is 8 inches (256 / 32), and 200 mm is about 7.87 inches, so, as with
        /// the RTD limits, the two pull point limits do not convert exactly into each other.
        /// </summary>
        public const int MAX_PULLPOINT_32NDS_VALUE = 256;
        public const string DEFAULT_SAP_ACCOUNT_NUMBER = "0000000";
        /// <summary>
        /// This is a property that builds a new array on every read. A caller that changes the
        /// returned array cannot affect other callers, but each access allocates. The casts assume
        /// the listed TireStatus values fit in a byte.
        /// </summary>
        public static byte[] MountableTireStatuses => new byte[] { (byte)TireStatus.INSTOCK, (byte)TireStatus.SPARE,
                                                                   (byte)TireStatus.INSPECTED,(byte)TireStatus.PENDINGSCAN};
        /// <summary>
        /// A two-letter code compared as text. Under default ordinal string equality, "sp" or "Sp"
        /// would not match it.
        /// </summary>
        public const string SPARE_TIRE_MOUNTING_POSITION_CODE = "SP";
        /// <summary>
        /// One hour short of a full day.
        /// </summary>
        public const int SYNC_NOTIFY_THRESHOLD_HOURS = 23;
        /// <summary>
        /// Per-day odometer cap. 2400 a day averages 100 per hour over 24 hours.
        /// </summary>
        public const int OdometerMaxPerDayLimit = 2400;
        /// <summary>
        /// Engine hours cannot exceed the hours in a day, so 24 is the physical ceiling for one
        /// day's increase.
        /// </summary>
        public const int OdometerHoursMaxPerDayLimit = 24;
        /// <summary>
        /// The limit is on character count, not numeric value.
        /// </summary>
        public const int  MAX_DOT_LENGTH= 4;
        /// <summary>
        /// Counts characters, so the decimal separator takes one. "12.75" is five characters and
        /// fits, while "112.75" is six and does not.
        /// </summary>
        public const int MAX_RTD_LENGTH = 5;
        /// <summary>
        /// Being an int, multiplying an int size by it keeps the result whole. For example,
        /// TitleBarButtonFontSize 22 becomes 44 and BUTTON_CORNER_RADIUS 5 becomes 10.
        /// </summary>
        public const int TABLET_SCALE_FACTOR = 2;

        /// <summary>
        /// These top-level keys repeat values found in LocalizationKeys. Keep both in step if a
        /// resource key is renamed.
        /// </summary>
        public const string REQUIRED= "Message_FS_Required";
        /// <summary>
        /// This name clashes with LocalizationKeys.RTD, which has a different value ("RTD").
        /// Through the static import, an unqualified RTD means this constant. Qualify the name when
        /// you mean the other one.
        /// </summary>
        public const string RTD = "ErrorRTDInvalidRange";
        /// <summary>
        /// Clashes with LocalizationKeys.PRESSURE, whose value is "Pressure", in the same way RTD
        /// does. Code outside LocalizationKeys that writes plain PRESSURE gets
        /// "ErrorPressureInvalidRange", the same text as
        /// LocalizationKeys.ERROR_PRESSURE_INVALID_RANGE.
        /// </summary>
        public const string PRESSURE = "ErrorPressureInvalidRange";
        public const string EMAILINVALIDFORMAT = "InvalidEmailFormat";
        public const string INVALIDRTDVALUE = "InvalidRTDValue";
        public const string INVALIDPRESSUREVALUE = "InvalidPressureValue";
        public const string EmptyValueError = "ValueEmptyError";
        public const string MUSTBEBETWEEN = "MustBeBetween";

        /// <summary>
        /// Font names are looked up as text, so each value has to match the font's name exactly,
        /// including the hyphen and the weight suffix. The three differ only in that suffix.
        /// </summary>
        public const string FontRegular = "Montserrat-Regular";
        public const string FontSemiBold = "Montserrat-SemiBold";
        public const string FontBold = "Montserrat-Bold";

        public static class AppCenter
        {
            /// <summary>
            /// Unlike the constants around it, this is a mutable static field, so its value is read
            /// at run time rather than fixed at build time. An assignment anywhere changes it for
            /// every later reader in the process.
            /// </summary>
            public static string CommandTrackingMethodPropertyName = "Method";
        }

        /// <summary>
        /// These are English names compared as strings. A name in another language, or with
        /// different spacing such as "UnitedStates", does not equal either value.
        /// </summary>
        public static class CountryNames
        {
            public const string UNITED_STATES = "United States";
            public const string CANADA = "Canada";
        }

        public static class Damage
        {
            /// <summary>
            /// Numeric record ids fixed in code, so they stay correct only while the stored records
            /// keep these ids. As int constants they can be used directly as switch case labels.
            /// </summary>
            public const int OK_ID = 169;
            public const int MISALIGNED_HAND_HOLDS_ID = 330;
        }

        /// <summary>
        /// These environment tags are upper case. An ordinal comparison with a configured "prod"
        /// does not equal PROD, so use a case-insensitive comparison if the configured text may
        /// differ in case.
        /// </summary>
        public static class Environments
        {
            public const string PROD = "PROD";
            public const string SIT = "SIT";
            public const string UAT = "UAT";
        }

        /// <summary>
        /// These are resource keys, not display text. Values must match the resource names exactly,
        /// including case (for example "axles", "in", "kPa"). Several members share a value, such
        /// as ERROR_OCCURED and ERROR_OCCURRED, or INSPECTED and INSPECTED_VEHICLE, and so resolve
        /// to the same text.
        /// </summary>
        public static class LocalizationKeys
        {
            public const string ABOUT = "About";
            public const string ABOUT_FLYOUT = "AboutFlyout";
            public const string ACTIVE = "Active";
            public const string ACTIVITIES_MENU = "ActivitiesMenu";
            public const string ACTIVITIES = "Activities";
            public const string ACTIVITY = "Activity";
            public const string ACTIVE_TRACKED_WHEEL_POSITION = "ActiveTrackedWheelPosition";
            public const string ADD_DEPOT = "AddDepot";
            public const string ADD_NEW_CASING = "AddNewCasing";
            public const string ADD_RETREAD_PRODUCT = "AddRetreadProduct";
            public const string ADD_SENSOR = "AddSensor";
            public const string ADD_TIRE_SIZES = "AddTireSizes";
            public const string ADD_TO_FAVOURITES = "AddToFavourites";
            public const string ADD_TO_REGISTRATION = "AddToRegistration";
            public const string ADD_VEHICLE_CONFIGURATION = "AddVehicleConfiguration";
            public const string ADD_VEHICLE_LAYOUT = "AddVehicleLayout";
            public const string ADD_VEHICLE_TYPE = "AddVehicleType";
            public const string ADDRESS = "Address";
            public const string ADVANCED_SEARCH = "AdvancedSearch";
            public const string ADVANCED_SEARCH_LOCAL = "AdvancedSearchLocal";
            public const string ADVANCED_SEARCH_NATIONAL = "AdvancedSearchNational";
            public const string ALL = "All";
            public const string ALL_AXLE = "AllAxle";
            public const string ALL_FLEETS = "AllFleets";
            public const string ALLOW_RETREAD = "AllowRetread";
            public const string APPLY_FILTER = "ApplyFilter";
            public const string APPLY_POLICY = "ApplyPolicy";
            public const string ASSOCIATED_POSITION = "AssociatedPosition";
            public const string AT_POSITION = "AtPosition";
            public const string AUTO = "Auto";
            public const string AUTO_INFLATION = "AutoInflation";
            public const string AXLE = "Axle";
            public const string AXLE_PRESSURE_MISMATCH = "AxlePressureMismatch";
            public const string AXLES = "axles";
            public const string BACK = "Back";
            public const string BAR = "Bar";
            public const string BLUETOOTH_DISCONNECTED_MESSAGE = "BluetoothDisconnectedMessage";
            public const string BLUETOOTH_DISCONNECTED_TITLE = "BluetoothDisconnectedTitle";
            public const string BRAND = "Brand";
            public const string CAMERA_UNAVAILABLE_MESSAGE = "CameraUnavailableMessage";
            public const string CANCEL = "Cancel";
            public const string CANCEL_INSPECTION_MESSAGE = "CancelInspectionMessage";
            /// <summary>
            /// CancelInspection, and ContinueInspection further down, are written in Pascal case
            /// unlike their upper-case neighbours. Only the member name's style differs; the value
            /// still equals the name.
            /// </summary>
            public const string CancelInspection = "CancelInspection";
            public const string CANNOT_READ_ODOMETER = "CannotReadOdometer";
            public const string CANNOT_READ_HOURS = "CannotReadHours";
            public const string CASING = "Casing";
            public const string CASING_DETAILS = "CasingDetails";
            public const string CASING_VALUE = "CasingValue";
            public const string CHANGE_FLEET = "ChangeFleet";
            public const string CHOOSE_PHOTO = "ChoosePhoto";
            public const string CHOOSE_POSITION = "ChoosePosition";
            public const string CHOOSE_YOUR_ACTION = "ChooseYourAction";
            public const string CITY = "City";
            public const string COLD = "Cold";
            public const string COMPLIANCE_TEXT = "ComplianceText";
            public const string COMMENT = "Comment";
            public const string COMMENTS = "Comments";
            public const string COMPOUND = "Compound";
            public const string CONCURRENT_UPDATE_ERROR_MESSAGE = "ConcurrentUpdateErrorMessage";
            public const string CONDITION = "Condition";
            public const string CONFIGURATION_TYPE = "ConfigurationType";
            public const string CONFIRM = "Confirm";
            public const string CONFIRM_CANCEL_INSPECTION_MESSAGE = "ConfirmCancelInspectionMessage";
            public const string CONFIRM_CANCEL_PERFORMANCE_TRACKING_INSPECTION_MESSAGE = "ConfirmCancelPerformanceTrackingInspectionMessage";
            public const string CONFIRM_PASSWORD = "ConfirmPassword";
            public const string CONFIRM_PWD_MISMATCH = "ConfirmPwdMismatch";
            public const string CONTACT_SUPPORT = "ContactSupport";
            public const string CONTACT_SUPPORT_TO_ADD_POLICY = "ContactSupportToAddPolicy";
            public const string CONTACT_SUPPORT_TO_ADD_POLICY_DESC = "ContactSupportToAddPolicyDesc";
            public const string CONTRACTED_FLEET = "ContractedFleet";
            public const string CONTINUE = "Continue";
            public const string ContinueInspection = "ContinueInspection";
            public const string CONVERTED_TO = "ConvertedTo";
            public const string COOL = "Cool";
            public const string COPY_INSPECTED_VEHICLE = "CopyInspectedVehicle";
            public const string COPY_NEXT_AXLE = "CopyNextAxle";
            public const string COST = "Cost";
            public const string CURRENT_DATE = "CurrentDate";
            public const string CURRENT_HOURS = "CurrentHours";
            public const string CURRENT_ODOMETER = "CurrentOdometer";

            public const string CLEAR = "Clear";
            public const string CLOSE = "Close";
            public const string CONDITIONS = "Conditions";
            public const string CONTACTS = "Contacts";     
            public const string CREATE_ODOMETER = "CreateOdometer";
            public const string CREATE_MAINTENANCE_POLICY = "CreateMaintenancePolicy";
            public const string CREATE_VEHICLE_POLICY = "CreateVehiclePolicy";
            public const string CRITICAL = "Critical";
            public const string CRITICAL_LIMIT = "CriticalLimit";
            public const string CRITICAL_PRESSURE = "CriticalPressure";

            public const string CURRENT_ID = "CurrentId";
            public const string CURRENT_DETAILS = "CurrentDetails";
            public const string CURRENT_ENGINE_HOURS = "CurrentEngineHours";
            public const string CURRENT_RTD = "CurrentRTD";
            public const string CURRENT_VEHICLE_MILEAGE = "CurrentVehicleMileage";

            public const string DATE = "Date";
            public const string DAYS = "Days";
            public const string DAYS_AGO = "DaysAgo";
            public const string DAYS_SINCE_LAST_INSPECTION = "DaysSinceLastInspection";
            public const string DELETE = "Delete";
            public const string DELETE_VEHICLE_APP_BAR_BUTTON = "DeleteVehicleAppBarButton";
            public const string DeleteAddedRow = "DeleteAddedRow";
            public const string DeleteAddedRowMessage = "DeleteAddedRowMessage";
            public const string DELETECM = "DeleteCM";
            public const string DELETECMMessage = "DeleteCMConfirmMessage";
            public const string DeleteDamage = "DeleteDamage";
            public const string DeleteDamageMessage = "DeleteDamageMessage";
            public const string DELETEIW = "DeleteIW";
            public const string DELETEIWMessage = "DeleteIWConfirmMessage";
            public const string DeletePhoto = "DeletePhoto";
            public const string DeletePhotoMessage = "DeletePhotoMessage";
            public const string DEMOUNT = "Demount";
            public const string DEPOT = "Depot";
            public const string DEPOT_NAME = "DepotName";
            public const string DEPOT_NOT_AVAILABLE_TEXT_BLOCK = "DepotNotAvailableTextBlock";
            public const string DEPOTS = "Depots";
            public const string DEPTH = "Depth";
            public const string DEPTH_HAS_INCREASED = "DepthHasIncreased";
            public const string DEPTH_ONE_REQUIRED = "DepthOneRequired";
            public const string DEPTH_TEXT_BLOCK = "DepthTextBlock";
            public const string DESCRIPTION = "Description";
            public const string DESTINATION = "Destination";
            public const string DEVICE_NUMBER = "DeviceNumber";
            public const string DISCARD = "Discard";
            public const string DISCARD_AND_SAVE = "DiscardandSave";
            public const string DISCARD_EDITING = "DiscardEditing";
            public const string DISCARD_TIRE = "DiscardTire";
            public const string DISCARD_VIEW_DUPLICATE_POLICY = "DiscardViewDuplicatePolicy";
            public const string DISMISS = "Dismiss";
            public const string DONE = "Done";
            public const string DOT = "DOT";
            public const string DOT_AGE = "DotAge";
            public const string DOT_AGE_INCORRECT = "DotAgeIncorrect";
            public const string DOT_WEEK = "DotWeek";
            public const string DOT_WEEK_INCORRECT = "DoTWeekIncorrect";
            public const string DOT_YEAR = "DotYear";
            public const string DOT_YEAR_INCORRECT = "DotYearIncorrect";
            public const string DOWNLOADING_DATA = "DownloadingData";
            public const string DOWNLOAD_FLEET = "DownloadFleet";
            public const string DOWNLOAD_MASTER_DATA = "DownloadMasterData";
            public const string DOWNLOADING_FLEET_DATA = "DownloadingFleetData";
            public const string DOWNLOADING_MASTER_DATA = "DownloadingMasterData";
            public const string DRIVE = "Drive";
            public const string DUAL_PRESSURE_MISMATCH = "DualPressureMismatch";
            public const string DUPLICATE = "Duplicate";
            public const string DUPLICATE_DATE_TEXT_BLOCK = "DuplicateDateTextBlock";
            public const string DUPLICATE_NAME_EXISTS = "DuplicateNameExists";
            /// <summary>
            /// The value "DuplicateExists" is shorter than the member name, so searching resource
            /// files for the member name's words will not find the entry; search for the value.
            /// </summary>
            public const string DUPLICATE_EXISTS_CHANGE_TO_CONTINUE = "DuplicateExists";
            public const string DUPLICATE_POLICY_EXISTS = "DuplicatePolicyExists";
            public const string DUPLICATE_POLICY_NAME_IN_TOUCH = "DuplicatePolicyNameInTouch";
            public const string DUPLICATE_RECORD_ERROR = "DuplicateRecordError";
            public const string DUPLICATE_REGISTRATION = "DuplicateRegistration";

            public const string EDIT = "Edit";
            public const string EDIT_INSPECTION = "EditInspection";
            public const string EDIT_ODOMETER = "EditOdometer";
            public const string EMAIL = "Email";
            public const string ENGINE_HOURS = "EngineHours";
            public const string ENTER_A_DIFFERENT_VEHICLE = "EnterADifferentVehicle";
            public const string ERROR = "Error";
            public const string ERROR_OCCURED = "ErrorOccurred";
            public const string ERROR_PRESSURE_INVALID_RANGE = "ErrorPressureInvalidRange";
            public const string ERROR_RTD_INVALID_RANGE = "ErrorRTDInvalidRange";
            public const string ERROR_DOWNLOADING_CONTENTS = "ErrorDownloadingContents";
            public const string ERROR_OCCURRED = "ErrorOccurred";
            public const string ERROR_SEND_REPORT = "ErrorSendingReport";
            public const string ERROR_WARNING_LIMIT_LESS_THAN = "ErrorWarningLimitLessThan";
            public const string ESTIMATE_PREVIOUS_HOURS = "EstimatePreviousHours";
            public const string ESTIMATE_PREVIOUS_ODOMETER = "EstimatePreviousOdometer";
            public const string ESTIMATED_PERFORMANCE = "EstimatedPerformance";
            public const string EXISTING_MILEAGE = "ExistingMileage";
            public const string EXISTING_HOURS = "ExistingHours";
            /// <summary>
            /// The value reads "ExtValve" while the member ends in VALUE. The resource entry has to
            /// be named by the value.
            /// </summary>
            public const string EXT_VALUE = "ExtValve";

            public const string FAVOURITES = "Favourites";
            public const string FITMENT = "Fitment";
            public const string FITMENT_AND_INSPECTION_DETAILS = "FitmentAndInspectionDetails";
            public const string FITMENT_DATE = "FitmentDate";
            public const string FLEET = "Fleet";
            public const string FLEET_LIST_TEXT_BLOCK = "FleetListTextBlock";
            public const string FLEET_NAME = "FleetName";
            public const string FLEET_OUT_OF_SYNC = "FleetOutOfSync";
            public const string FLEET_PROFILE_CONFIGURATIONS = "FleetProfileConfigurations";
            public const string FLEET_PROFILE_CONTACTS = "FleetProfileContacts";
            public const string FLEET_PROFILE_GENERAL = "FleetProfileGeneral";
            public const string FLEET_PROFILE_LOCATIONS = "FleetProfileLocations";
            public const string FLEET_PROFILE_NEW_TIRES = "FleetProfileNewTires";
            public const string FLEET_PROFILE_RETREADS = "FleetProfileRetreads";
            public const string FLEET_PROFILE_VEHICLES = "FleetProfileVehicles";
            public const string FLEET_PROFILES = "FleetProfiles";
            public const string FLEET_SEARCH_PROMPT = "FleetSearchPrompt";
            public const string FLEETS_NEARBY = "FleetsNearby";

            /// <summary>
            /// The value leaves out "Permitted" from the member name:
            /// "FleetVehicleOutOfSyncSizeGroupsUpdated".
            /// </summary>
            public const string FLEETVEHICLE_OUT_OF_SYNC_PERMITTED_SIZE_GROUPS_UPDATED = "FleetVehicleOutOfSyncSizeGroupsUpdated";


            public const string FREE_ROLLING = "FreeRolling";
            public const string FULL_REPORT = "FullReport";

            public const string GEOGRAPHIES = "Geographies";
            public const string GENERAL = "General";
            public const string GENERATING_REPORT = "GeneratingReport";
            public const string GREATER_THAN = "GreaterThan";
            public const string GREATER_THAN_LAST_TREAD_DEPTH = "GreaterThanLastTreadDepth";
            public const string GREATER_THAN_OR_EQUAL = "GreaterThanOrEqual";

            public const string HAS_UNKNOWN_TIRES = "HasUnknownTires";
            public const string HOT = "Hot";
            public const string HOURS = "Hours";
            public const string HOURS_ABBREVIATION = "HourAbbreviation";
            public const string HOURS_AGO = "HoursAgo";
            public const string HP = "HP";

            public const string KEEP_EDITING = "KeepEditing";
            public const string KILOMETER_ABBREVIATION = "KilometerAbbreviation";

            public const string IMMEDIATE_ACTIONS = "ImmediateActions";
            public const string IMMEDIATE_ACTIONS_ONLY = "ImmediateActionsOnly";
            public const string IMMEDIATE_SYNC_INCOMPLETE = "ImmediateActionSyncIncomplete";
            public const string IN = "in";
            public const string IN_USE = "InUse";
            public const string IN_SERVICE_TIRES = "InServiceTires";
            public const string IN_YARD = "InYard";
            public const string INCHNOT32 = "inchNot32";
            public const string INSPECT = "Inspect";
            public const string INSPECT_AND_TRACK = "InspectAndTrack";
            public const string INSPECTED = "Inspected";
            public const string INSPECTED_TIRES = "InspectedTires";
            public const string INSPECT_VEHICLE = "InspectVehicle";
            public const string INSPECTED_VEHICLE = "Inspected";
            public const string INSPECTIONS = "Inspections";
            public const string INSPECTION_PHOTOS = "InspectionPhotos";
            public const string INSTALL_HISTORY = "InstallHistory";
            public const string INTELLITIRE = "IntelliTire";
            public const string INTERNET = "Internet";
            /// <summary>
            /// The value is spelled "InternetConnetionRequired". The resource entry has to carry
            /// that exact spelling or the lookup finds nothing.
            /// </summary>
            public const string INTERNET_CONNECTION_REQUIRED = "InternetConnetionRequired";
            public const string INVALID_PRESSURE_VALUE = "InvalidPressureValue";
            public const string INVALID_RTD_VALUE = "InvalidRTDValue";
            public const string INTERNET_REQUIRED_CHECK_CONNECTION = "InternetRequiredCheckConnection";
            public const string INVALID_EMAIL_FORMAT = "InvalidEmailFormat";
            public const string INVALID_QR_CODE = "InvalidQrCode";
            public const string INVALID_UID = "InvalidUID";
            public const string INCLUDE_PHOTO_TOGGLE_SWITCH = "IsIncludePhotoToggleSwitch";
            public const string ISSUES = "Issues";
            public const string IS_REGROOVED = "IsRegrooved";
            public const string IV = "IV";

            public const string KPA = "kPa";
            public const string LAST_COMMUNICATED = "LastCommunicated";
            public const string LAST_CONDITION = "LastCondition";
            public const string LAST_INSPECTED = "LastInspected";
            public const string LAST_SEEN = "LastSeen";
            public const string LAST_SEEN_ON = "LastSeenOn";
            public const string LAST_TOUCH_DATE = "LastTouchDate";
            public const string LAST_VALUE = "LastValue";
            /// <summary>
            /// The value begins "Lastest", not "Latest". The resource entry has to be named with
            /// that exact text.
            /// </summary>
            public const string LATEST_INSPECTION_RTD1 = "LastestInspectionRTD1";
            public const string LATEST_INSPECTIONS = "LatestInspections";
            public const string LATEST_RETREAD_DOT_WEEK = "LatestRetreadDOTWeek";
            public const string LATEST_RETREAD_DOT_YEAR = "LatestRetreadDOTYear";
            public const string LATEST_RTD = "LatestRTD";
            public const string LAYOUT = "LAYOUT";
            public const string LBL_UPLOAD = "lblUpload";
            /// <summary>
            /// The value uses a "LabelText_" prefix that is not in the member name. PRIVACY_POLICY
            /// ("lblPrivacyPolicy"), SETTINGS ("lblSetting") and TERMS_AND_CONDITION
            /// ("lblTermAndCondition") use a "lbl" prefix instead, so values cannot be derived from
            /// member names.
            /// </summary>
            public const string LEGAL = "LabelText_Legal";
            public const string LIFE = "Life";
            public const string LOAD_MORE = "LoadMore";
            public const string LOADING = "Loading";
            public const string LOADING_FLEETS = "LoadingFleets";
            public const string LOAD_INDEX_SINGLE = "LoadIndexSingle";
            public const string LOAD_INDEX_DUAL = "LoadIndexDual";
            public const string LOADING_MASTERS = "LoadingMasters";
            public const string LOADING_PRESSURES = "LoadingPressures";
            public const string LOCAL = "Local";
            public const string LOCATION = "Location";
            public const string LOCATION_PERMISSION_REQUIRED = "LocationPermissionsRequired";
            public const string LOCATIONS_PROFILES = "LocationsProfiles";
            public const string LOCKED = "Locked";
            public const string LOCKED_FLEET_NO_ACCESS = "LockedFleetNoAccess";
            public const string LOGIN = "Login";
            public const string LOGOUT = "Logout";
            public const string LOGOUT_NOT_AVAILABLE_WHILE_OFFLINE = "LogoutNotAvailableWhileOffline";
            public const string LOW_TREAD_DEPTH = "LowTreadDepth";
            public const string LOWEST_DEPTH = "LowestDepth";

            public const string MAIN_POLICY_NOT_SELECTED_ERROR = "MainPolicyNotSelectedError";
            public const string MAINTENANCE_STANDARDS_AND_TOLERANCES = "MaintenanceStandardsAndTolerances";
            public const string MAINTENANCE_POLICIES = "MaintenancePolicies";
            public const string MAINTENANCE_POLICY_CREATED_OFFLINE = "MaintenancePolicyCreatedOffline";
            public const string MAKER = "MAKER";
            public const string MAX_CHARACTER_LIMIT_REACHED = "MaxCharacterLimitReached";
            public const string MENU_FLEET_PROFILE_VEHICLE_TYPE = "Menu_FleetProfileVehicleType";
            public const string MORE_THAN_30_DAYS = "MoreThan30Days";
            public const string MOTORIZED_UNIT = "MotorizedUnit";
            public const string MILEAGE = "Mileage";
            public const string MILES_ABBREVIATION = "MilesAbbreviation";
            public const string MIN_AGO = "MinAgo";
            public const string MIN_PSI = "MinPSI";
            /// <summary>
            /// "mmTouch" here and "MMtouch" for MM are different strings that differ only in letter
            /// case. A case-sensitive lookup treats them as two separate resource entries.
            /// </summary>
            public const string MILLIMETER_ABBREVIATION = "mmTouch";
            public const string MISMATCH = "Mismatch";
            public const string MISMATCH_PRESSURE_UNIT_MINIMUM = "MismatchPressureUnitMinimum";
            public const string MISSING = "Missing";
            public const string MISSING_VALVE_CAP_ABBREVIATION = "MissingValveCapAbbreviation";
            public const string MM = "MMtouch";
            public const string MODEL = "Model";
            public const string MODEL_TYPE = "ModelType";
            public const string MOVE = "Move";
            public const string MOVE_SENSOR = "MoveSensor";
            public const string MOVE_TO_CURRENT_POSITION = "MoveToCurrentPosition";
            public const string MOVE_TO_CURRENT_VEHICLE = "MoveToCurrentVehicle";
            public const string MOVE_TO_PENDING = "MoveToPending";
            public const string MOVING_TIRE_POSITION_WILL_SET_PREVIOUS_TO_UNKNOWN = "MovingTirePositionWillSetPreviousToUnknown";
            public const string MOVING_TIRE_VEHICLE_WILL_SET_PREVIOUS_TO_UNKNOWN = "MovingTireVehicleWillSetPreviousToUnknown";
            public const string MOUNT_DATE = "MountDate";
            public const string MOUNT_DETAILS = "MountDetails";
            public const string MOUNT_ENGINE_HOURS = "MountEngineHours";
            public const string MOUNT_VEHICLE_MILEAGE = "MountVehicleMileage";
            public const string MOUNTING_POSITION = "MountingPosition";
            public const string MOUNTING_POSITION_DUPLICATE = "MountingPositionDuplicate";
            public const string MP_GRID_HEADER = "MPGridHeader";
            public const string MULTIPLE_POSITIONS = "MultiplePositions";
            public const string MUST_BE_BETWEEN = "MustBeBetween";
            public const string MUST_BE_CONNECTED_TO_INTERNET_TO_ADD_TIRE_SIZED = "MustBeConnectedToInternetToAddTireSizes";
            public const string MUST_BE_LESS_THAN_OR_EQUAL_TO_FITMENT_RTD1 = "MustBeLessThanOrEqualToFitmentRTD1";
            public const string MUST_BE_LESS_THAN_OR_EQUAL_TO_PREVIOUS_INSPECTION_VALUE = "MustBeLessThanOrEqualToPreviousInspectionValue";

            public const string NAME = "Name";
            public const string NAME_ADVANCED_SEARCH_PLACEHOLDER = "NameAdvancedSearchPlaceholder";
            public const string NAV_FLEET_PROFILE = "NavFleetProfile";
            public const string NAV_QUICK_CHECKS_ON_VEHICLE = "NavQuickChecksOnVehicle";
            public const string NAV_QUICK_CHECKS_SCRAPS = "NavQuickChecksScraps";
            public const string NAV_TRACKER = "NavTracker";
            public const string NEEDS_POLICY = "NeedsPolicy";
            public const string NEVER_SEEN = "NeverSeen";
            public const string NEW = "New";
            public const string NEW_PASSWORD = "NewPassword";
            public const string NEW_TIRE = "NewTire";
            public const string NEW_TIRE_DOT = "NewTireDot";
            public const string NEW_TIRE_PRICE = "NewTirePrice";
            public const string NEW_TIRE_PRODUCTS = "NewTireProducts";
            public const string NEXT = "Next";
            public const string NEXT_PHOTO = "NextPhoto";
            public const string NO = "No";
            public const string NO_ACTIVITIES = "NoActivities";
            public const string NO_ACTIVITIES_FOUND = "NoActivitiesFound";
            public const string NO_CONTACTS = "NoContacts";
            public const string NO_CONTACTS_FOUND = "NoContactsFound";
            public const string NO_DATA_TO_UPLOAD = "NoDataToUpload";
            public const string NO_DEPOTS = "NoDepots";
            public const string NO_DEPOTS_FOUND = "NoDepotsFound";
            public const string NO_FLEET_NEW_TIRES = "NoFleetNewTires";
            public const string NO_FLEET_NEW_TIRES_FOUND = "NoFleetNewTiresFound";
            public const string NO_FLEET_RETREADS = "NoFleetRetreads";
            public const string NO_FLEET_RETREADS_FOUND = "NoFleetRetreadsFound";
            public const string NO_LOCATIONS = "NoLocations";
            public const string NO_LOCATIONS_FOUND = "NoLocationsFound";
            public const string NO_MATCH_FOUND = "NoMatchFound";
            public const string NO_OF_GROOVES = "NoOfGrooves";
            public const string NO_PERMITTED_TIRE_SIZES = "NoPermittedTireSizes";
            public const string NO_PRODUCT = "NoProduct";
            public const string NO_RECENT_SYNC_WARNING = "NoRecentSyncWarning";
            public const string NO_RESULTS = "NoResults";
            public const string NO_SENSOR_ASSOCIATED = "NoSensorAssociated";
            public const string NO_TREAD_DEPTH = "NoTreadDepth";
            public const string NO_VEHICLES = "NoVehicles";
            public const string NO_VEHICLES_FOUND = "NoVehiclesFound";
            public const string NO_VEHICLE_TYPES = "NoVehicleTypes";
            public const string NO_VEHICLE_TYPES_FOUND = "NoVehicleTypesFound";
            public const string NOT_PRESENT = "NotPresent";
            public const string NOW = "Now";
            public const string NUMBER_OF_AXLES = "NumberOfAxles";
            public const string NUMBER_OF_WHEELS = "NumberOfWheels";
            public const string NUMBER_OF_UNITS = "NumberOfUnits";
            public const string NOTES = "Notes";
            public const string NO_PERMISSION_FOR_USER = "NoPermissionForUser";

            public const string ODOMETER = "Odometer";
            public const string ODOMETER_HOURS_MUST_BE_GREATER_THAN_PREVIOUS = "OdometerHoursMustBeGreaterThanPrevious";
            public const string ODOMETER_READING = "OdometerReading";
            public const string ODOMETER_READING_AND_HOURS_MUST_GREATER_THAN_PREVIOUS = "OdometerReadingAndHoursValueMustBeGreaterThanPrevious";
            public const string ODOMETER_READING_IS_REQUIRED = "OdometerReadingIsRequired";
            public const string OK = "OK";
            public const string ON_VEHICLE = "OnVehicle";
            public const string ONE_TIME_FLEET_REFRESH_MESSAGE = "OneTimeFleetRefreshMessage";
            public const string ONLY_SHOW = "OnlyShow";
            public const string ORIGIN = "Origin";
            public const string ORIGINAL_EQUIPMENT = "OriginalEquipment";
            public const string ORIGINAL_OTHER_CONDITIONS = "OriginalOtherConditions";
            public const string OTD = "OTD";
            public const string OTHER_CONDITIONS = "OtherConditions";
            public const string OTHER_COST = "OtherCost";
            public const string OUT_OF_SERVICE_TIRES = "OutofServiceTires";
            public const string OUT_OF_YARD = "OutOfYard";
            public const string OVER_INFLATED_HIGHLY = "OverInflatedHighly";
            public const string OVERDUE = "Overdue";
            public const string OVERWRITE_ONLINE_RECORD = "OverwriteOnlineRecord";
            public const string OVERWRITTEN_FROM_WEB = "OverWrittenFromWeb";

            public const string PASSWORD_DIGIT_ONLY = "PasswordDigitOnly";
            public const string PASSWORD_LENGTH = "PasswordLength";
            public const string PASSWORD_LOWER_CASE = "PasswordLowerCase";
            public const string PASSWORD_MUST_HAVE = "PasswordMustHave";
            public const string PASSWORD_REQUIREMENTS_NOT_MET = "PasswordRequirementsNotMet";
            public const string PASSWORD_SYMBOLS = "PasswordSymbols";
            public const string PASSWORD_UPPER_CASE = "PasswordUpperCase";
            public const string PATTERN = "Pattern";
            public const string PERFORMANCE_HISTORY = "PerformanceHistory";
            public const string PERFORMANCE_SUMMARY = "PerformanceSummary";
            public const string PERFORMANCE_TRACKING = "PerformanceTracking";
            public const string PERMISSIONS_FOR_FLEETS_NEARBY_REQUIRED = "PermissionsForFleetsNearbyRequired";
            public const string PERMITTED_TIRE_SIZE = "PermittedTireSizes";
            public const string PHOTO_SELECTION_NOT_AVAILABLE = "PhotoSelectionNotAvailable";
            public const string PIECES_PER_YEAR = "PiecesPerYear";
            public const string PLEASE_ADD_TIRE_SIZE_FOR_EVERY_AXLE = "PleaseAddTireSizeForEveryAxle";
            public const string PLEASE_CHOOSE_SENSOR_TYPE = "PleaseChooseSensorType";
            public const string PLEASE_WAIT = "PleaseWait";
            public const string PLY_RATING = "PlyRating";
            public const string POLICIES = "Policies";
            public const string POLICY_DETAILS = "PolicyDetails";
            public const string POLICY_MUST_BE_APPLIED_TO_VEHICLE = "PolicyMustBeAppliedToVehicle";
            public const string POLICY_NAME = "PolicyName";
            public const string POSITION = "Position";
            public const string POOR = "Poor";
            /// <summary>
            /// Within LocalizationKeys, an unqualified PRESSURE resolves to this member, because
            /// the nested class's own member hides the outer one of the same name.
            /// </summary>
            public const string PRESSURE = "Pressure";
            /// <summary>
            /// "rpt_YC-PressureCritical", and THIRTY_SECONDS_32NDS ("rpt_YC-32nds"), mix an
            /// underscore and a hyphen, a pattern unlike the other keys. Those exact characters
            /// must match the resource entry.
            /// </summary>
            public const string PRESSURE_BELOW_CRITICAL = "rpt_YC-PressureCritical";
            public const string PRESSURE_SENSORS_WILL_NOT_BE_MOVED_WITH_TIRES = "PressureSensorsWillNotBeMovedWithTires";
            public const string PRICE = "Price";
            public const string PRIMARY_ID = "PrimaryId";
            public const string PRIVACY_POLICY = "lblPrivacyPolicy";
            public const string PROBE = "Probe";
            public const string PROBE_INFORMATION = "ProbeInformation";
            public const string PROBE_CONVERSION_INFO = "ProbeConversionInfo";
            public const string PROBE_UNIT = "ProbeUnit";
            public const string PROCESSING = "Processing";
            public const string PRODUCT = "Product";
            public const string PRODUCT_CATEGORY = "ProductCategory";
            public const string PRODUCT_DETAILS = "ProductDetails";
            public const string PREVIOUS_PHOTO = "PreviousPhoto";
            public const string PSI = "Psi";
            /// <summary>
            /// PULLPOINT and PULL_POINT differ only by an underscore but name different entries:
            /// "PullPointTextBlock" and "PullPoint".
            /// </summary>
            public const string PULLPOINT = "PullPointTextBlock";
            public const string PULL_POINT = "PullPoint";
            public const string PURCHASE_AS = "PurchaseAs";
            public const string PURCHASE_TYPE = "PurchaseType";

            public const string RECONNECT = "Reconnect";
            public const string RECORD_RTD_ONE = "RecordRTDOne";
            public const string REFRESH = "Refresh";
            public const string REFRESH_DATA = "RefreshData";
            public const string REGISTER = "Register";
            public const string REGISTER_NEW_TIRE_APP_BAR_BUTTON = "RegisterNewTireAppBarButton";
            public const string REGISTER_NEW_VEHICLE = "RegisterNewVehicle";
            public const string REGISTER_TIRE = "RegisterTire";
            public const string REGISTER_VEHICLE = "RegisterVehicle";
            public const string REMAINING_TREAD = "RemainingTread";
            public const string REMOVE = "Remove";
            public const string REMOVE_CURRENT_PHOTO = "RemoveCurrentPhoto";
            public const string REMOVE_FROM_FAVOURITES = "RemoveFromFavourites";
            public const string REMOVE_PHOTO = "RemovePhoto";
            public const string REMOVE_SENSOR = "RemoveSensor";
            public const string REMOVAL_LIFE = "RemovalLife";
            public const string REPLACE_MOUNTED = "ReplaceMounted";
            public const string REPLACE_YOUR_RECORD = "ReplaceYourRecord";
            public const string REPLACED = "Replaced";
            public const string REPLACED_BY_WEB = "ReplacedbyWeb";
            public const string REPLACED_HOURS = "ReplacedHours";
            public const string REPLACED_ODOMETER = "ReplacedOdometer";
            public const string REPLACEMENT = "Replacement";
            public const string REPORT_SEND_FAIL = "ReportSendFailed";
            public const string REPORT_TYPE = "ReportType";
            public const string REQUIRED = "Message_FS_Required";
            public const string REQUIRED_FIELDS_NOT_COMPLETE = "RequiredFieldsNotComplete";
            public const string REQUEST_NEW_ENTRY = "RequestNewEntry";
            public const string REQUEST_NEW_TIRE_PRODUCT = "RequestNewTireProduct";
            public const string REQUEST_NOT_FINDING = "RequestNotFinding";
            public const string REQUEST_RETREAD_PRODUCT = "RequestRetreadProduct";
            public const string RESET_PASSWORD = "ResetPassword";
            public const string RESOLVED = "Resolved";
            public const string RETREAD = "Retread";
            public const string RETREAD_CANNOT_BE_NEWER_THAN_CASING = "RetreadCannotBeNewerThanCasing";
            public const string RETREAD_DOT = "RetreadDot";
            public const string RETREAD_HISTORY = "RetreadHistory";
            public const string RETREAD_PRODUCT = "RetreadProduct";
            public const string RETREAD_PRODUCTS = "RetreadProducts";
            public const string RETREAD_TIRE_HISTORY = "RetreadTireHistory";
            public const string RETURN_TO_INSPECTION = "ReturnToInspection";
            public const string RFID = "RFID";
            public const string ROTATE_TIRE_UNASSIGNED_INSTRUCTIONS = "RotateTireUnassignedInstructions";
            public const string ROTATE_TIRES = "RotateTires";
            public const string ROTATE_TO = "RotateTo";
            public const string RTD = "RTD";
            public const string RTD1 = "RTD1";
            public const string RTD2 = "RTD2";

            public const string SAVE = "Save";
            public const string SAVE_ERROR = "SaveError";
            public const string SAVE_SUCCESSFUL = "SaveSuccessful";
            public const string SAVED_FAILED = "SavedFailed";
            public const string SAVED_SUCCESSFULLY = "SavedSuccessfully";
            public const string SAVING = "Saving";
            public const string SCANNECT_NOT_INSTALLED = "ScannectNotInstalled";
            public const string SEARCH = "Search";
            public const string SEARCH_FILTERS = "SearchFilters";
            public const string SEARCH_FOR_A_BRAND = "SearchForABrand";
            public const string SEARCH_FOR_A_CASING = "SearchForACasing";
            public const string SEARCH_FOR_A_DEPOT = "SearchForADepot";
            public const string SEARCH_FOR_A_PATTERN = "SearchForAPattern";
            public const string SEARCH_FOR_A_RETREAD = "SearchForARetread";
            public const string SEARCH_FOR_SUGGESTED_SERVICES = "SearchForSuggestedServices";
            public const string SEARCH_FOR_A_VEHICLE = "SearchForAVehicle";
            public const string SEARCH_FOR_TIRES_TO_VIEW_RESULTS = "SearchForTiresToViewResults";                                  
            public const string SEARCH_MSG_MAX_VEHICLES_DISPLAYED = "SearchMsgMaxVehiclesDisplayed";
            public const string SEARCH_OR_MANUALLY_ENTER = "Searchormanuallyenter";
            public const string SEARCH_TIRE_SIZE = "SearchTireSize";
            public const string SEARCH_TYRES = "SearchTyres";              
            public const string SEARCH_VEHICLE = "SearchVehicle";
            public const string SEARCH_VEHICLE_ID = "SearchVehicleId";
            public const string SECONDARY_ID = "SecondaryId";
            public const string SELECT_A_POLICY = "SelectAPolicy";
            public const string SELECT_BRAND = "SelectBrand";
            public const string SELECT_FLEET = "SelectFleet";
            public const string SELECT_PATTERN = "SelectPattern";
            public const string SELECT_ROTATE_POSITION = "SelectRotatePosition";
            public const string SELECT_TIRE_SIZE = "SelectTireSize";
            public const string SELECT_TRACKING = "SelectTracking";
            public const string SELECTED_TIRE_SIZE_GROUPING_ALREADY_ASSIGNED = "SelectedTiresizeGroupingAlreadyAssigned";
            public const string SEND = "Send";
            public const string SEND_IMMEDIATE_ACTIONS = "SendImmediateActions";
            public const string SEND_IMMEDIATE_ACTIONS_REPORT_VIA_EMAIL = "SendImmediateActionsReportViaEmail";
            public const string SEND_IMMEDIATE_ACTIONS_SHORT = "SendImmediateActionsShort";
            public const string SEND_REPORT = "SendReport";
            public const string SENSOR_ID = "SensorId";
            public const string SENSOR_IS_ASSOCIATED_TO_ANOTHER_POSITION = "SensorisAssociatedtoAnotherPosition";
            public const string SENSOR_WILL_BE_MOVED = "SensorWillBeMoved";
            /// <summary>
            /// The value contains parentheses, "Sensor(s)", and the resource entry name has to keep
            /// them.
            /// </summary>
            public const string SENSORS = "Sensor(s)";
            public const string SENSORS_ON_VEHICLE = "SensorsOnVehicle";
            public const string SENSORS_STAY_AT_POSITION = "SensorsStayAtPosition";
            public const string SERIAL_NUMBER = "SerialNumber";
            public const string SERVICE = "Service";
            public const string SERVICE_TYPE_FITMENT_AND_REMOVAL = "ServiceTypeFitmentAndRemoval";
            public const string SET_MOUNTED_TIRE_TO_PENDING_REPLACE_WITH_SCANNED_TIRE = "SetMountedTireToPendingReplaceWithScannedTire";
            public const string SET_SENSOR_FOR_MP = "SetSensorForMP";
            public const string SET_UNIQUE_ID = "SetUniqueId";
            public const string SETTINGS = "lblSetting";
            public const string SETUP_POLICY = "SetupPolicy";
            public const string SEVERITY_OF_ISSUES = "SeverityOfIssues";
            public const string SHOW_LIST = "ShowList";
            public const string SHOW_SPARE = "ShowSpare";
            public const string SHOW_WARNING_CRITICAL = "ShowWarningCritical";
            public const string SIZE = "Size";
            public const string SKIP = "Skip";
            public const string SIZES = "Sizes";
            public const string SOFTWARE_VERSION = "SoftwareVersion";
            public const string SORT_BY = "SortBy";
            public const string SPARE = "Spare";
            public const string SPEED_RATING = "SpeedRating";
            public const string STATE_PROVINCE = "StateProvince";
            public const string STATUS = "Status";
            public const string START_TRACKING = "StartTracking";
            public const string STAR_RATING = "StarRating";
            public const string STARTED = "Started";
            public const string STEER = "Steer";
            public const string STOP_TRACKING_WHEEL_POSITION = "StopTrackingWheelPosition";
            public const string SUGGESTED_SERVICES = "SuggestedServices";
            public const string SYNC = "Sync";
            public const string SYNC_CENTER_TEXT_BLOCK = "SyncCenterTextBlock";
            public const string SYNC_CENTRE_TITLE = "SyncCentreTitle";
            public const string SYNC_FAILED = "SyncFailed";
            public const string SYNC_INCOMPLETE = "SyncIncomplete";
            public const string SYNC_TIMED_OUT = "SyncTimedOut";
            public const string SYNC_TO_UPDATE_SENSOR_POSITIONS = "SyncToUpdateSensorPositions";
            public const string SYNC_UP_COMPLETE = "SyncUpComplete";
            public const string SYNC_UP_ERROR = "SyncUpError";
            public const string SYNC_UP_ERROR_AND_RETRY = "SyncUpErrorAndRetry";
            public const string SYNCING = "Syncing";

            public const string TAKE_PHOTO = "TakePhoto";
            public const string TARGET = "Target";
            public const string TASKS = "Tasks";
            public const string TEXT_BLOCK_TIRE_DATABASE = "TextBlockTireDatabase";
            public const string TEMPERATURE = "Temperature";
            public const string TERMS_AND_CONDITION = "lblTermAndCondition";
            public const string THIRTY_SECONDS_32NDS = "rpt_YC-32nds";
            public const string TIMES = "Times";

            public const string TIRE_CONDITIONS = "TireConditions";
            public const string TIMES_RETREADED = "TimesRetreaded";
            public const string TIRE_DATABASE = "TireDatabase";
            public const string TIRE_DETAILS = "TireDetails";
            public const string TIRE_DOES_NOT_MATCH = "TireDoesNotMatch";
            public const string TIRE_ID = "TireID";
            public const string TIRE_INFORMATION = "TireInformation";
            public const string TIRE_INVENTORY = "TireInventory";
            public const string TIRE_NOT_REGISTERED = "TireNotRegistered";
            public const string TIRE_NUMBER = "TireNumber";
            public const string TIRE_PERFORMANCE = "TirePerformance";
            public const string TIRE_SIZE_AND_POLICY_STATUS = "TireSizeAndPolicyStatus";
            public const string TIRE_SIZES = "TireSizes";
            public const string TIRES_IN_USE = "TiresInUse";
            public const string TIRE_SIZES_ARE_DIRTY = "TireSizesAreDirty";
            public const string TIREMATICS = "Tirematics";
            public const string TIREMATICS_EMPTY_SEARCH_COLLECTION_MESSAGE = "TirematicsEmptySearchCollectionMessage";
            public const string TIREMATICS_EQUIP = "TirematicsEquip";
            public const string TIRES = "Tires";
            public const string TIRES_TEXT_BLOCK = "TiresTextBlock";
            public const string TIRES_TO_REGISTER = "TiresToRegister";
            public const string TODAY = "Today";
            public const string TO = "To";
            public const string TOTAL_MILEAGE = "TotalMileage";
            public const string TOTAL_HOURS = "TotalHours";
            public const string TRA = "TRA";
            public const string TRACK_BY_HOURS = "TrackByHours";
            public const string TRACK_BY_MILEAGE = "TrackByMileage";
            public const string TRACKED_HISTORY = "TrackedHistory";
            public const string TRACKED_INSPECTION = "TrackedInspection";
            public const string TRACKED_TIRE = "TrackedTire";
            public const string TRACKED_TIRE_INSPECTION = "TrackedTireInspection";
            public const string TRACKED_TIRE_STATUS_ON_VEHICLE = "TrackedTireStatusOnVehicle";
            public const string TRACKED_TIRES = "TrackedTires";
            public const string TRACKER_ESTIMATED_ODOMETER_READING_LIMIT_EXCEEDED = "TrackerEstimatedOdometerReadingLimitExceeded";
            public const string TRACKER_ODOMETER_ESTIMATED_ODOMETER_VALUE_MUST_BE_GREATER_THAN_PREVIOUS = "TrackerOdometerEstimatedOdometerValueMustBeGreaterThanPrevious";
            public const string TRACKER_ODOMETER_ESTIMATED_ODOMETER_VALUE_MUST_BE_SMALLER_THAN_NEXT = "TrackerOdometerEstimatedOdometerValueMustBeSmallerThanNext";
            public const string TRACKER_ODOMETER_ODOMETER_VALUE_MUST_BE_GREATER_THAN_PREVIOUS = "TrackerOdometerOdometerValueMustBeGreaterThanPrevious";
            public const string TRACKER_ODOMETER_READING_LIMIT_EXCEEDED = "TrackerOdometerReadingLimitExceeded";
            public const string TRANSLATIONS = "Translations";
            public const string TRAILER = "Trailer";
            public const string TREAD_DEPTH_REPORT_WARNING = "TreadDepthReportingWarning";
            public const string TYPE = "Type";

            public const string UNABLE_LOAD_SENSOR_DATA_CONTACT_SUPPORT = "UnableLoadSensorDataContactSupport";
            public const string UNASSIGNED = "Unassigned";
            public const string UNIQUE = "Unique";
            public const string UNIQUE_ID = "UniqueId";
            public const string UNIQUE_ID_ALREADY_IN_USE = "UniqueIdAlreadyInUse";
            public const string UNKNOWN = "Unknown";
            public const string UNKNOWN_TIRE = "UnknownTire";
            public const string UNKNOWN_TIRE_CREATION_FAILED = "UnknownTireCreationFailed";
            public const string UNSENT_SCRAPPED_INSPECTIONS = "UnsentScrappedInspections";
            public const string UOM_TEMPERATURE_CELSIUS = "UOMTemperatureCelsius";
            public const string UOM_TEMPERATURE_FAHRENHEIT = "UOMTemperatureFahrenheit";
            public const string UOM_TEMPERATURE_KELVIN = "UOMTemperatureKelvin";
            public const string UPDATE = "Update";
            /// <summary>
            /// The value is "UploadAll", so the member name and the value use different words.
            /// </summary>
            public const string UPDATE_ALL = "UploadAll";
            public const string UPDATE_AVAILABLE_FOR_APP_IN_APP_STORE = "UpdateAvailableForAppinAppstore";
            public const string UPDATE_PERFORMANCE_DETAILS = "UpdatePerformanceDetails";
            public const string UPDATE_REGISTRATION = "UpdateRegistration";
            public const string UPLOAD_AND_SEND_IMMEDIATE_ACTIONS = "UploadandSendImmediateActions";
            public const string UPLOAD_AND_SEND_REPORT = "UploadAndSendReport";
            public const string UPLOAD_DATE = "UploadDate";
            public const string UPLOAD_ONLY = "UploadOnly";
            public const string UPLOADING = "Uploading";
            public const string UPLOADING_PHOTOS = "UploadingPhoto";
            public const string UNCONFIRMED = "Unconfirmed";
            public const string UNAUTHORIZED_ACCESS = "UnauthorizedAccess";
            public const string UNDO = "Undo";
            public const string UNSAVED_ADD_TIRE_SIZE_PROGRESS = "UnsavedAddTireSizeProgress";
            public const string UNSAVED_CHANGES_WARNING = "UnsavedChangesWarning";
            public const string UNSENT_YARD_CHECKS = "UnsentYardChecks";
            public const string UNSYNC_DATA_TEXT_BLOCK = "UnsyncDataTextBlock";
            public const string UPSYNC_REQUIRED = "UpSyncRequired";
            public const string UPSYNC_REQUIRED_BEFORE_REFRESH = "UpSyncRequiredBeforeRefresh";
            public const string UPSYNC_REQUIRED_BEFORE_LOGOUT = "UpSyncRequiredBeforeLogout";
            public const string USER_FAVOURITES = "UserFavourites";
            public const string USER_PERMISSIONS = "UserPermissions";

            public const string VALUE_EMPTY_ERROR = "ValueEmptyError";
            public const string VALVE_CAP = "ValveCap";
            public const string VEHICLE = "Vehicle";
            public const string VEHICLE_ALREADY_REGISTERED = "VehicleAlreadyRegistered";
            public const string VEHICLE_CANNOT_BE_INSPECTED_WITHOUT_A_POLICY = "VehicleCannotBeInspectedWithoutAPolicy";
            public const string VEHICLE_CONFIGURATION = "VehicleConfiguration";
            public const string VEHICLE_ID = "VehicleID";
            public const string VEHICLE_INFORMATION = "VehicleInformation";
            public const string VEHICLE_LAST_SEEN_OVER = "VehicleLastSeenOver";
            public const string VEHICLE_LAYOUT = "VehicleLayout";
            public const string VEHICLE_NEEDS_POLICY = "VehicleNeedsPolicy";
            public const string VEHICLE_NOT_EXISTS_IN_TIREMATICS = "VehicleNotExistInTirematics";
            public const string VEHICLE_NOT_SEEN = "VehicleNotSeen";
            public const string VEHICLE_NUMBER_IN_WORD = "VehicleNumberInWord";
            public const string VEHICLE_STRUCTURE = "VehicleStructure";
            public const string VEHICLE_TYPE = "VehicleType";
            public const string VEHICLE_WILL_DELETE = "VehicleWillDelete";
            public const string VEHICLE_TYPES = "VehicleTypes";
            public const string VEHICLES = "Vehicles";
            public const string VEHICLES_IN_USE = "VehiclesInUse";
            public const string VERY_GOOD = "VeryGood";

            public const string WARNING_LIMIT = "WarningLimit";
            public const string WARNING = "Warning";
            public const string WARNING_INSPECTION_NOT_SAVE = "WarningInspectionNotSave";
            public const string WARNING_ODOMETER_SAVE = "WarningOdometerSave";
            /// <summary>
            /// The key includes a property path segment, so the resource entry must be named with
            /// the ".Text" suffix.
            /// </summary>
            public const string WARNING_TEXT_BLOCK_TEXT = "WarningTextBlock.Text";
            public const string WARNING_TRACKED_TIRE_NOT_SAVE = "WarningTrackedTireNotSave";
            /// <summary>
            /// Neither value mentions demounting: "RTDRequired" here and
            /// "RTDandPhotoRequiredMessage" for WARNING_DEMOUNT_MESSAGE. Search resources by value.
            /// </summary>
            public const string WARNING_DEMOUNT = "RTDRequired";
            public const string WARNING_DEMOUNT_MESSAGE = "RTDandPhotoRequiredMessage";
            public const string WARNINGS = "Warnings";
            public const string WITHOUT_INSPECTION = "WithoutInspection";

            public const string YARD_CHECK = "YardCheck";
            public const string YARD_CHECK_VEHICLE_SEARCH_PROMPT = "YardCheckVehicleSearchPrompt";
            public const string YARD_CHECK_INSPECTED_VEHICLE_SECTION_HEADER = "YardCheckInspectedVehiclesSectionHeader";
            public const string YEARLY_PURCHASE = "YearlyPurchase";
            public const string YES = "Yes";
        }

        /// <summary>
        /// Message tags are compared as plain strings. Equal values in different nested classes,
        /// such as "ACTIVITIES", cannot be told apart by a receiver that filters only on the
        /// string.
        /// </summary>
        public static class MessengerKeys
        {

            public static class MessageHeader
            {
                /// <summary>
                /// "FITMENTANDREMOVALVEHICLE" starts with PageDetailMessage.FITMENT_AND_REMOVAL
                /// ("FITMENTANDREMOVAL"), and "TRACKEDTIREGROUPREFRESH" starts with
                /// PageDetailMessage.TRACKED_TIRE_GROUP. A StartsWith or Contains test on the
                /// shorter tag also matches the longer one, so compare with equality.
                /// </summary>
                public const string FITMENT_AND_REMOVAL_VEHICLE = "FITMENTANDREMOVALVEHICLE";
                public const string TRACKED_TIRE_GROUP_REFRESH = "TRACKEDTIREGROUPREFRESH";
            }


            public static class NavigationActionMessage
            {
                /// <summary>
                /// Same text as PageDetailMessage.INSERVICE_INSPECTION and
                /// ViewChangePageArg.INSERVICE_INSPECTION. Likewise, INSPECTION_VEHICLE_DETAILS
                /// equals ViewChangePageArg.INSPECTION_VEHICLE_DETAILS, so a handler filtering on
                /// the string alone accepts a tag meant for any of them.
                /// </summary>
                public const string INSERVICE_INSPECTION = "INSERVICEINSPECTION";
                public const string INSPECTION_VEHICLE_DETAILS = "INSPECTIONVEHICLEDETAILS";
                /// <summary>
                /// This value keeps its underscores, while the other two values in this class drop
                /// them.
                /// </summary>
                public const string SETTING_ABOUT_PIVOTITEM = "SETTING_ABOUT_PIVOTITEM";
            }

            public static class PageActionMessage
            {
                /// <summary>
                /// The tab values here (ACTIVITIES, CONTACTS, DEPOTS, GENERAL, LAYOUTS, NEWTYRES,
                /// POLICIES, RETREADS, VEHICLES) are also in PageDetailMessage with the same text.
                /// An action tag and a detail tag for the same tab are therefore equal strings.
                /// </summary>
                public const string ACTIVITIES = "ACTIVITIES";
                /// <summary>
                /// "ADDINSERVICEINSPECTION" contains "INSERVICEINSPECTION", and
                /// ADD_OUTSERVICE_INSPECTION contains PageDetailMessage.OUTSERVICE_INSPECTION. A
                /// Contains test for the shorter tag matches these too.
                /// </summary>
                public const string ADD_INSERVICE_INSPECTION = "ADDINSERVICEINSPECTION";
                public const string ADD_INSPECTION = "ADDINSPECTION";
                public const string ADD_OUTSERVICE_INSPECTION = "ADDOUTSERVICEINSPECTION";
                public const string CONTACTS = "CONTACTS";
                public const string DEPOTS = "DEPOTS";
                public const string GENERAL = "GENERAL";
                public const string LAYOUTS = "LAYOUTS";
                /// <summary>
                /// Spelled with "TYRES", as in ProfileTabKeys.NEW_TYRES. A tag written "NEWTIRES"
                /// would not match.
                /// </summary>
                public const string NEW_TYRES = "NEWTYRES";
                public const string POLICIES = "POLICIES";
                public const string REFRESH_FLEET = "REFRESHFLEET";
                public const string RETREADS = "RETREADS";
                public const string TM_SENSOR_MAPPING = "TMSENSORMAPPING";
                public const string UPLOAD_FLEET = "UPLOADFLEET";
                public const string VEHICLES = "VEHICLES";
            }

            public static class PageDetailMessage
            {
                public const string ACTIVITIES = "ACTIVITIES";
                public const string CONTACTS = "CONTACTS";
                public const string DEPOTS = "DEPOTS";
                /// <summary>
                /// "DEPOTSITEM" begins with DEPOTS, and "DEPOTINSERVICEINSPECTION" on the next line
                /// ends with INSERVICE_INSPECTION's value. Only exact equality keeps these tags
                /// apart.
                /// </summary>
                public const string DEPOTS_ITEM = "DEPOTSITEM";
                public const string DEPOT_INSERVICE_INSPECTION = "DEPOTINSERVICEINSPECTION";
                public const string GENERAL = "GENERAL";
                public const string FITMENT_AND_REMOVAL = "FITMENTANDREMOVAL";
                /// <summary>
                /// This value contains a space, unlike its neighbours. Senders and receivers must
                /// use the constant, not a retyped string.
                /// </summary>
                public const string IN_SERVICE = "IN SERVICE";
                public const string INSPECTION_DETAIL = "INSPECTIONDETAIL";
                public const string INSERVICE_INSPECTION = "INSERVICEINSPECTION";
                public const string LAYOUTS = "LAYOUTS";
                public const string NEW_TYRES = "NEWTYRES";
                /// <summary>
                /// Like IN_SERVICE, this value has a space, while OUTSERVICE_INSPECTION below has
                /// none. "OUT SERVICE" and "OUTSERVICE" are different tags.
                /// </summary>
                public const string OUT_SERVICE = "OUT SERVICE";
                public const string OUTSERVICE_INSPECTION = "OUTSERVICEINSPECTION";
                public const string POLICIES = "POLICIES";
                public const string RETREADS = "RETREADS";
                public const string TRACKED_TIRE_GROUP = "TRACKEDTIREGROUP";
                public const string VEHICLES = "VEHICLES";
                /// <summary>
                /// This value also has a space, and it equals ViewChangePageArg.YARD_CHECK, so a
                /// filter on "YARD CHECK" matches both.
                /// </summary>
                public const string YARD_CHECK = "YARD CHECK";
            }

            public static class UIActionMessage
            {
                public const string CONFIRM_CLICKED = "CONFIRMCLICKED";
                /// <summary>
                /// The value puts the words in a different order from the member name:
                /// "VEHICLELAYOUTREDRAW".
                /// </summary>
                public const string REDRAW_VEHICLE_LAYOUT = "VEHICLELAYOUTREDRAW";
                public const string REMOVE_LAYOUT = "REMOVELAYOUT";
                /// <summary>
                /// "VEHICLELAYOUTCHANGED" and "VEHICLELAYOUTREDRAW" share the prefix
                /// "VEHICLELAYOUT", so a prefix test cannot tell them apart.
                /// </summary>
                public const string VEHICLE_LAYOUT_CHANGED = "VEHICLELAYOUTCHANGED";
            }
        }

        public static class NavigationParameterName
        {
            /// <summary>
            /// The member starts with a lower-case letter, but its value "IsBackNavigation" does
            /// not. Keys are matched by value, so the member's casing has no effect.
            /// </summary>
            public const string isBackNavigation = "IsBackNavigation";
            public const string DepotId = "DepotId";
            /// <summary>
            /// The value "FleetId" is not the same string as the top-level FLEETID ("FLEETID"), and
            /// VehicleId differs from VEHICLEID in the same way.
            /// </summary>
            public const string FleetId = "FleetId";
            public const string FleetNewTireId = "FleetNewTireId";
            public const string FleetRetreadId = "FleetRetreadId";
            public const string FleetVisitId = "FleetVisitId";
            public const string VehicleId = "VehicleId";
            public const string YardCheckCopyVehicleId = "YardCheckCopyVehicleId";

            public const string CountSurveyCategory = "CountSurveyCategory";
            public const string CountryId = "CountryId";
            public const string CountSurveyTBRId = "CountSurveyTBRId";
            public const string CountSurveyPSRId = "CountSurveyPSRId";
            public const string NavigateFor = "NavigateFor";
            public const string NavigateFromFor = "NavigateFromFor";
            public const string DeepNavigateFor = "DeepNavigateFor";
            public const string TrackedTireId = "TrackedTireId";
            public const string TrackedTireRetreadHistoryId = "TrackedTireRetreadHistoryId";
            public const string TrackedTireOtherCostId = "TrackedTireOtherCostId";
            public const string IndividualVehicleId = "IndividualVehicleId";
            public const string VehicleLayoutId = "VehicleLayoutId";
            public const string VehicleMakerId = "VehicleMakerId";
            public const string VehicleMakerName = "VehicleMakerName";
            public const string IsNewInspection = "IsNewInspection";
            public const string IsRetread = "IsRetread";
            public const string IsOdometerReadingHistory = "IsOdometerReadingHistory";
            public const string IsFitmentAndRemoval = "IsFitmentAndRemoval";
            public const string InspectionId = "InspectionId";
            public const string InspectionDetailId = "InspectionDetailId";
            public const string InspectionDate = "InspectionDate";
            public const string CriticalIssues = "CriticalIssues";
            public const string WarningIssues = "WarningIssues";
            public const string FleetContactId = "FleetContactId";
            public const string UnTrackedInspectionId = "UnTrackedInspectionId";
            public const string TireMaintenanceEmailObject = "TireMaintenanceEmailObject";
            public const string OdometerId = "OdometerId";
            /// <summary>
            /// ScrappedInspection and UntrackedInspection have the same text as the TableName
            /// member names, so nameof(TableName.ScrappedInspection) equals this value, but neither
            /// is defined in terms of the other.
            /// </summary>
            public const string ScrappedInspection = "ScrappedInspection";
            public const string UntrackedInspection = "UntrackedInspection";
            /// <summary>
            /// Here the value keeps the lower-case start, "isNavigationFromRegisterTyreorRetread",
            /// unlike isBackNavigation. A case-sensitive lookup with "IsNavigation…" would miss it.
            /// </summary>
            public const string isNavigationFromRegisterTyreorRetread = "isNavigationFromRegisterTyreorRetread";
            public const string IsFromQRCode = "IsFromQRCode";
            public const string RegisterTrackedTire = "RegisterTrackedTire";
            public const string DepotList = "DepotList";
            public const string IsWarningCritical = "IsWarningCritical";
            public const string SurveyId = "SurveyId";
            public const string SurveyName = "SurveyName";
            public const string ProductType = "ProductType";
            public const string SurveyType = "SurveyType";
            public const string FleetName = "FleetName";
            public const string IsInternalNavigation = "IsInternalNavigation";
            public const string TestTrackedTireInspectionId = "TestTrackedTireInspectionId";
            public const string LogOut = "LogOut";
            public const string SelectedMP = "SelectedMP";
            public const string IsCreateOdometer = "IsCreateOdometer";
        }

        public static class PhotoDirectories
        {
            /// <summary>
            /// Folder names without separators. Build paths with Path.Combine, for example
            /// Path.Combine(root, InspectionPhotos), so the platform's separator is used.
            /// </summary>
            public const string InspectionPhotos = "InspectionPhotos";
            public const string ScrappedInspectionPhotos = "ScrappedInspectionPhotos";
            public const string TestTrackedTireInspectionPhotos = "TestTrackedTireInspectionPhotos";
            public const string TrackerInspectionPhotos = "TrackerInspectionPhotos";
            /// <summary>
            /// All lower case, unlike the other folder names here. On a case-sensitive file system,
            /// "UntrackedInspectionDetails" would be a different folder, so the exact casing must
            /// be kept.
            /// </summary>
            public const string UntrackedInspectionDetails = "untrackedinspectiondetails";
        }

        /// <summary>
        /// Allowed range and default for pressure mismatch in each unit. The bar and kPa rows match
        /// at 1 bar = 100 kPa (0.5 bar = 50 kPa). The psi row is not an exact conversion: 5 psi ≈
        /// 34.5 kPa.
        /// </summary>
        public static class PressureMismatch
        {
            public static class BAR
            {
                /// <summary>
                /// 0.25 and 0.5 are exact binary fractions, so these doubles hold exactly what is
                /// written, and the default lies inside its range: 0.25 ≤ 0.5 ≤ 2 bar.
                /// </summary>
                public const double MIN = .25;
                public const double MAX = 2;
                public const double DEFAULT = .5;
            }
            public static class KPA
            {
                /// <summary>
                /// 25 ≤ 50 ≤ 200 kPa. MAX is 8 times MIN here as it is for bar, so the whole kPa
                /// row is the bar row times 100.
                /// </summary>
                public const double MIN = 25;
                public const double MAX = 200;
                public const double DEFAULT = 50;
            }
            public static class PSI
            {
                /// <summary>
                /// 3 ≤ 5 ≤ 30 psi, with MAX 10 times MIN. 3 psi is about 20.7 kPa and 30 psi about
                /// 206.8 kPa, so the psi range is slightly wider than the kPa range at both ends.
                /// </summary>
                public const double MIN = 3;
                public const double MAX = 30;
                public const double DEFAULT = 5;
            }
        }

        public static class ProfileTabKeys
        {
            /// <summary>
            /// These nine values are the same strings as the matching members of
            /// MessengerKeys.PageActionMessage and PageDetailMessage, so a tab key compares equal
            /// to those tags. Edit all three classes together to keep that.
            /// </summary>
            public const string GENERAL = "GENERAL";
            public const string DEPOTS = "DEPOTS";
            public const string CONTACTS = "CONTACTS";
            public const string NEW_TYRES = "NEWTYRES";
            public const string RETREADS = "RETREADS";
            public const string LAYOUTS = "LAYOUTS";
            public const string VEHICLES = "VEHICLES";
            public const string ACTIVITIES = "ACTIVITIES";
            public const string POLICIES = "POLICIES";
        }

        /// <summary>
        /// Success is the string "0", not a number. Compare result codes as strings.
        /// </summary>
        public static class ResultError
        {
            public const string Success = "0";

            /// <summary>
            /// Category names are matched as exact text, including spacing and spelling, so edit
            /// them only together with whatever produces or reads them.
            /// </summary>
            public static class Category
            {
                public const string IndividualVehicle = "Individual Vehicle";
                public const string UntrackedInspection = "Untracked Inspection";
                public const string FleetNewTire = "Fleet New Tire";
                public const string FleetRetread = "Fleet Retread";
                public const string UntrackedInspectionDetail = "Untracked Inspection Detail";
                public const string FleetContact = "Fleet Contact";
                public const string Fleet = "Fleet";
                public const string FleetVehicle = "Fleet Vehicle";
                public const string FleetSalesPipelineHistory = "Fleet Sales Pipeline History";
                public const string FleetSalesPipeline = "Fleet Sales Pipeline";
                /// <summary>
                /// Not derived from the member name: FleetVisit is "Fleet Activity", and
                /// TrackedTireOtherCost further down is "Tracked Tire Service History".
                /// </summary>
                public const string FleetVisit = "Fleet Activity";
                public const string ScrappedInspection = "Scrapped Inspection";
                public const string TrackedTireGroup = "Tracked Tire Group";
                public const string TrackedTire = "Tracked Tire";
                public const string TrackedTireRetreadHistory = "Tracked Tire Retread Hisotry";
                public const string CountSurveyTBR = "Count Survey TBR";
                public const string CountSurveyPSR = "Count Survey PSR";
                public const string TrackedTireOtherCost = "Tracked Tire Service History";
                /// <summary>
                /// Same text as ErrorType.Unknown. A result holding "Unknown" does not by itself
                /// show whether it came from the category or the error type.
                /// </summary>
                public const string Unknown = "Unknown";
                public const string TrackedTireInspection = "Tracked Tire Inspection";
                public const string TrackedTireFitmentHistory = "Tracked Tire Fitment History";
                /// <summary>
                /// OdoMeterReading maps to "Odometer Reading", and TireMaticsSensor below maps to
                /// "TireMatics Sensor". Spacing follows the value, not the capitals of the member
                /// name.
                /// </summary>
                public const string OdoMeterReading = "Odometer Reading";
                public const string FleetSavingProjector = "Fleet Saving Projector";
                public const string TireMaticsSensor = "TireMatics Sensor";
            }

            public static class ErrorType
            {
                /// <summary>
                /// Each value in ErrorType equals its member name except TrackerInspectionUpdated
                /// and TirematicsSensorError. So nameof(ErrorType.AddError) equals
                /// ErrorType.AddError, but the same does not hold for those two.
                /// </summary>
                public const string AddError = "AddError";
                public const string DuplicateRecord = "DuplicateRecord";
                public const string MissingRecord = "MissingRecord";
                public const string ConcurrentUpdate = "ConcurrentUpdate";
                public const string UpdateNotAllow = "UpdateNotAllow";
                public const string DeleteNotAllow = "DeleteNotAllow";
                public const string InvalidFleetNewTire = "InvalidFleetNewTire";
                public const string InvalidFleetRetreadTire = "InvalidFleetRetreadTire";
                public const string InvalidTrackedTire = "InvalidTrackedTire";
                public const string InvalidCountry = "InvalidCountry";
                public const string InvalidPlace = "InvalidPlace";
                public const string InvalidTransportType = "InvalidTransportType";
                public const string InvalidVehicleLayout = "InvalidVehicleLayout";
                public const string MissingSurveyDetails = "MissingSurveyDetails";
                public const string InvalidAxle = "InvalidAxle";
                public const string InvalidNewTireBrand = "InvalidNewTireBrand";
                public const string InvalidSize = "InvalidSize";
                public const string InvalidNewTirePattern = "InvalidNewTirePattern";
                public const string InvalidRetreadBrand = "InvalidRetreadBrand";
                public const string InvalidRetreadPattern = "InvalidRetreadPattern";
                public const string InvalidMaker = "InvalidMaker";
                public const string InvalidModel = "InvalidModel";
                /// <summary>
                /// The value is "TrackerInspectionChanged". Code matching a returned error type
                /// must use this constant, not text taken from the member name.
                /// </summary>
                public const string TrackerInspectionUpdated = "TrackerInspectionChanged";
                public const string Unknown = "Unknown";
                /// <summary>
                /// The value "TirematicsSensorAddUpdateError" is longer than the member name; this
                /// is the second member whose value differs from its name.
                /// </summary>
                public const string TirematicsSensorError = "TirematicsSensorAddUpdateError";
            }
        }

        /// <summary>
        /// Allowed retread count range, inclusive at both ends when read as a minimum and a
        /// maximum.
        /// </summary>
        public static class Retread
        {
            /// <summary>
            /// With both ends allowed, there are 20 − 1 + 1 = 20 valid counts. A count of 0 fails a
            /// check against MIN_RETREAD_TIMES.
            /// </summary>
            public const int MAX_RETREAD_TIMES = 20;
            public const int MIN_RETREAD_TIMES = 1;
        }

        public static class Role
        {
            /// <summary>
            /// Roles are compared as exact text. "Admin" is contained in "FEAdmin", and "User" in
            /// both "FEUser" and "FleetUser", so a Contains test matches more than one role while
            /// equality tells them apart.
            /// </summary>
            public const string Admin = "Admin";
            public const string FEAdmin = "FEAdmin";
            public const string FEUser = "FEUser";
            public const string FleetUser = "FleetUser";
            public const string User = "User";
            public const string Viewer = "Viewer";
        }

        public static class Scannect
        {
            public const string TOOLBOX_BASE_URI = "toolbox://base";
            /// <summary>
            /// A camel-case parameter name matched exactly; "ScannectResultCode" would be a
            /// different key.
            /// </summary>
            public const string SCANNECT_RESULT_CODE = "scannectResultCode";
            /// <summary>
            /// These two scan IDs tell apart what a returned scan was for. They must stay different
            /// from each other, and each must fit in a byte (0–255).
            /// </summary>
            public const byte TRACKEDTIRE_NUMBER_SCAN_UID = 120;
            public const byte TIREMATICS_SENSOR_SCAN_UID = 150;
        }

        /// <summary>
        /// These names key values stored on the device. Changing one orphans entries already saved
        /// under the old name. For the credential store entries, this means stored sign-in data
        /// will no longer be found.
        /// </summary>
        public static class SessionKey
        {
            /// <summary>
            /// The value "AndroidSearchItemskey" differs from the member name and ends in a
            /// lower-case "key". The stored entry is found only by that exact value.
            /// </summary>
            public const string AndroidSearchViewKey = "AndroidSearchItemskey";
            /// <summary>
            /// "ToolboxTouch" (CredentialStoreUser) is a prefix of both "ToolboxTouchRole" and
            /// "ToolboxTouchSalesManager", so a lookup by prefix would find all three entries. Look
            /// up by the exact name.
            /// </summary>
            public const string CredentialStoreRole = "ToolboxTouchRole";
            public const string CredentialStoreSalesManager = "ToolboxTouchSalesManager";
            public const string CredentialStoreUser = "ToolboxTouch";
            /// <summary>
            /// DEFAULT_DEPOT_ID, SELECTED_FLEET_ID and the SEARCH_…_KEY values equal their member
            /// names, but DEPOTSESSION is "DepotSession" and FLEET is "Fleets". Check the value,
            /// not the name, when reading stored data.
            /// </summary>
            public const string DEFAULT_DEPOT_ID = "DEFAULT_DEPOT_ID";
            public const string DEPOTSESSION = "DepotSession";
            public const string FLEET = "Fleets";
            /// <summary>
            /// Any reference to this constant produces an Obsolete compiler warning.
            /// </summary>
            [Obsolete("This field only using by UWP. We need to remove this after UWP decommission")]
            public const string KPAConversion = "KPAConversion";
            public const string NEW_RETREAD_ID = "NewRetreadId";
            public const string NEW_TIRE_ID = "NewTireId";
            /// <summary>
            /// The value "AuthenticationCookie" does not follow the member name. Entries saved
            /// under it are found only by that exact text.
            /// </summary>
            public const string PrimaryUserAuthenticationTicket = "AuthenticationCookie";
            public const string SEARCH_CITY_KEY = "SEARCH_CITY_KEY";
            public const string SEARCH_FLEET_KEY = "SEARCH_FLEET_KEY";
            public const string SEARCH_VEHICLE_KEY = "SEARCH_VEHICLE_KEY";
            public const string SELECTED_FLEET_ID = "SELECTED_FLEET_ID";
            /// <summary>
            /// The value uses its own prefix-and-underscore form, "AccountService_UserInfo", rather
            /// than the member name.
            /// </summary>
            public const string UserKey = "AccountService_UserInfo";
            public const string UNTRACKED_INSPECTION_GROUP_SYNC_UPDATED_ID = "UNTRACKED_INSPECTION_GROUP_SYNC_UPDATED_ID";
        }

        public static class Sound
        {
            /// <summary>
            /// These are file names only, in lower case with hyphens and a .wav extension. An asset
            /// loaded by one of these names has to be named exactly so, which matters where file
            /// names are case-sensitive.
            /// </summary>
            public const string SOUND_RTD_PATH = "rtd.wav";
            public const string SOUND_PRESSURE_PATH = "pressure.wav";
            public const string BLUETOOTH_NEXT_AXLE = "bluetooth-next-axle.wav";
            public const string BLUETOOTH_READING_GOOD = "bluetooth-good.wav";
            public const string BLUETOOTH_READING_BAD = "bluetooth-bad.wav";
            public const string BLUETOOTH_DISCONNECT = "bluetooth-disconnect.wav";
        }

        public static class Symbols
        {
            /// <summary>
            /// The value includes the parentheses, so appending it directly to a label such as
            /// "Cost" gives "Cost(%)" with no space between them.
            /// </summary>
            public const string PERCENT_SIGN_LABEL_FORMATTED = "(%)";
            /// <summary>
            /// "--" is two adjacent hyphens with no space, unlike TWO_CHARACTER_DASH below, so
            /// HINT.Length is 2.
            /// </summary>
            public const string HINT = "--";
            /// <summary>
            /// A fixed comma, independent of the culture's list or decimal separator. Under a
            /// culture whose decimal separator is a comma, a number and this separator look alike.
            /// </summary>
            public const string COMMA = ",";
            /// <summary>
            /// The names count hyphens, not characters. "- -" has Length 3 and FOUR_CHARACTER_DASH
            /// has Length 7, because single spaces sit between the hyphens.
            /// </summary>
            public const string TWO_CHARACTER_DASH = "- -";
            public const string FOUR_CHARACTER_DASH = "- - - -";
        }

        public static class TirematicsSignal
        {
            /// <summary>
            /// Image names without path or extension, unlike the vehicle layout images, which take
            /// VehicleLayout.IMAGE_EXTENSION.
            /// </summary>
            public const string SIGNAL_LEVEL_1_IMAGE = "SignalLevel1";
            public const string SIGNAL_LEVEL_2_IMAGE = "SignalLevel2";
            public const string SIGNAL_LEVEL_3_IMAGE = "SignalLevel3";
            /// <summary>
            /// The two thresholds must stay in ascending order (LOW below MEDIUM) for a three-level
            /// signal display to be consistent.
            /// </summary>
            public const int SIGNAL_LOW = 500;
            /// <summary>
            /// With LOW at 500 and MEDIUM at 900, the scale splits into three bands: below 500, 500
            /// up to 900, and above 900. A reading of 700 falls in the middle band. Whether exactly
            /// 500 or 900 falls in the lower or the upper band depends on whether the comparison
            /// uses &lt; or &lt;=.
            /// </summary>
            public const int SIGNAL_MEDIUM = 900;
        }

        public static class TirematicsTaskCode
        {
            /// <summary>
            /// Upper-case "INSPECT" is a different string from LocalizationKeys.INSPECT ("Inspect")
            /// under ordinal comparison, so the two cannot stand in for each other.
            /// </summary>
            public const string INSPECT = "INSPECT";
        }

        public static class TirematicsTime
        {
            /// <summary>
            /// Sensor data older than 24 hours is past this age limit. Sync waits are bounded at 20
            /// seconds.
            /// </summary>
            public const int MAX_SENSOR_AGE_HOURS = 24;
            /// <summary>
            /// In other units, 24 hours is 86,400 seconds, and 20 seconds is 20,000 ms, or
            /// TimeSpan.FromSeconds(MAX_SENSOR_SYNC_SECONDS). MAX_SENSOR_AGE_HOURS is one hour more
            /// than the top-level SYNC_NOTIFY_THRESHOLD_HOURS but separate from it.
            /// </summary>
            public const int MAX_SENSOR_SYNC_SECONDS = 20;
        }

        /// <summary>
        /// Probe commands end in a carriage return, while button-press responses end in a line
        /// feed. These strings are matched byte for byte, so the terminators are part of the value.
        /// </summary>
        public static class TransLogikProbe
        {
            /// <summary>
            /// "\r" is a single character with code 13, so "D\r".Length is 2, and a line feed "\n"
            /// is code 10. Encoded as ASCII, each character becomes one byte.
            /// </summary>
            public const string DEVICE_NUMBER_CMD = "D\r";
            /// <summary>
            /// SINGLE_CLICK_RESPONSE ("N1\n") and this value differ only in the digit, so a test on
            /// "N" alone matches both.
            /// </summary>
            public const string DOUBLE_CLICK_RESPONSE = "N2\n";
            public const string H_REGISTER_CMD = "H\r";
            public const string MODEL_TYPE_CMD = "MODEL=?\r";
            /// <summary>
            /// A separate model query from MODEL_TYPE_CMD. The two share only the leading "MOD" and
            /// the trailing carriage return.
            /// </summary>
            public const string MODEL_TYPE_CMD_FOR_TLGX = "MODSTR\r";
            /// <summary>
            /// Unlike the commands, these unit strings carry no carriage return or line feed. The
            /// pressure ones share the prefix "UP" and the tread depth ones "UT", so only the third
            /// letter tells them apart within each group.
            /// </summary>
            public const string PRESSURE_ACTUAL = "UPA";
            public const string PRESSURE_BAR = "UPB";
            public const string PRESSURE_PSI = "UPP";
            public const string RFID_SCAN_CMD = "GR\r";
            public const string SOFTWARE_VERSION_CMD = "V\r";
            public const string SINGLE_CLICK_RESPONSE = "N1\n";
            public const string TRANSLOGIK = "TransLogik";
            public const string TREAD_DEPTH_ACTUAL = "UTA";
            public const string TREAD_DEPTH_INCHES = "UTI";
            public const string TREAD_DEPTH_MM = "UTM";
            /// <summary>
            /// "U\r" is the first letter of every unit string above plus a carriage return, so text
            /// that starts with "U" is not enough to tell this command from a unit value.
            /// </summary>
            public const string UNIT_CMD = "U\r";
        }

        /// <summary>
        /// Opacities are on a 0–1 scale, from fully enabled (1.0) down to disabled (0.4).
        /// </summary>
        public static class UiValues
        {
            public const float EnabledOpacity = 1.0f;
            public const float PartiallyDisabledOpacity = 0.75f;
            /// <summary>
            /// 1.0f and 0.75f are exact in binary, but 0.4f is not: it holds about
            /// 0.4000000059604645. Comparing it to the double 0.4 gives false, so compare against
            /// DisabledOpacity itself.
            /// </summary>
            public const float DisabledOpacity = 0.4f;
            public const float CollapsableSectionHeaderHeight = 33f;
            /// <summary>
            /// Whole-number sizes held as int. Assigning them to a double or float property
            /// converts them without loss.
            /// </summary>
            public const int TitleBarButtonFontSize = 22;
            public const int BUTTON_CORNER_RADIUS = 5;
        }

        public static class VehicleLayout
        {
            public const string DEFAULT_VERSION = "X";
            public const string IMAGES_PATH = "ms-appx:///Assets/Vehicle Layouts/";
            public const string IMAGES_DARK_PATH = "ms-appx:///Assets/Vehicle Layouts/DarkTheme/";
            public const string IMAGES_LIGHT_PATH = "ms-appx:///Assets/Vehicle Layouts/LightTheme/";
            /// <summary>
            /// The iOS theme paths have no leading slash, while IMAGES_PATH_IOS further down starts
            /// with one, so plain concatenation gives different results. The Android paths also
            /// leave out the "Assets/" segment.
            /// </summary>
            public const string IMAGES_DARK_PATHIOS = "Assets/Vehicle Layouts/DarkTheme/";
            public const string IMAGES_LIGHT_PATHIOS = "Assets/Vehicle Layouts/LightTheme/";
            public const string IMAGES_DARK_PATHANDROID = "Vehicle Layouts/DarkTheme/";
            public const string IMAGES_LIGHT_PATHANDROID = "Vehicle Layouts/LightTheme/";
            public const string IMAGES_PATH_IOS = "/Vehicle Layouts/";
            /// <summary>
            /// The extension includes its leading dot, and every path in this class ends in "/". So
            /// IMAGES_DARK_PATHIOS + name + IMAGE_EXTENSION gives "Assets/Vehicle
            /// Layouts/DarkTheme/", then the name, then ".png", with no extra separators needed.
            /// </summary>
            public const string IMAGE_EXTENSION = ".png";
        }

        public static class VehicleLayoutColors
        {
            /// <summary>
            /// The default tile background here is white, while the top-level
            /// TOOLBOX_LAYOUT_DEFAULT_BACKGROUD_COLOR is black ("#000000"). DefaultTextColor and
            /// DefaultBorderColor share "#808080" with TOOLBOX_GRAY_COLOR. All of these are
            /// separate constants.
            /// </summary>
            public const string DefaultBackGroundColor = "#FFFFFF";
            public const string DefaultTextColor = "#808080";
            public const string DefaultBorderColor = "#808080";
            /// <summary>
            /// Focused background and border use the same blue value, so a focused tile's border
            /// has the same colour as its fill.
            /// </summary>
            public const string FocusedBackgroundColor = "#64A3D3";
            public const string FocusedBorderColor = "#64A3D3";
            public const string FocusedTextColor = "#FFFFFF";
            /// <summary>
            /// Same value as TOOLBOX_GREEN_COLOR, but defined separately.
            /// </summary>
            public const string ConditionBackgroundColor = "#00801A";
            public const string WarningConditionBackgroundColor = "#FF8B03";
            public const string CriticalConditionBackgroundColor = "#CF3135";
            public const string SpareTireBackgroundColor = "#000000";
            public const string ConditionTextColor = "#FFFFFF";
            /// <summary>
            /// The coordinate colours are not the condition background colours. Critical is
            /// "#C00000" here against "#CF3135", warning is "#FFC000" against "#FF8B03", and normal
            /// is "#007E16" against "#00801A".
            /// </summary>
            public const string CriticalCoordColor = "#C00000";
            public const string WarningCoordColor = "#FFC000";
            public const string NormalCoordColor = "#007E16";
            /// <summary>
            /// EmptyCoordColor and DefaultBackGroundColor are both white, "#FFFFFF".
            /// </summary>
            public const string EmptyCoordColor = "#FFFFFF";
        }

        /// <summary>
        /// Explicit values keep these numbers fixed regardless of member order. 0 is not a defined
        /// layout type.
        /// </summary>
        public enum VehicleLayoutType
        {
            PowerUnit = 1,
            /// <summary>
            /// Enum.Parse accepts both the name and the number, so "Trailer" and "2" both give
            /// Trailer. A cast such as (VehicleLayoutType)3 compiles and runs but names no member.
            /// </summary>
            Trailer = 2
        }

        public static class ViewChangePageArg
        {
            /// <summary>
            /// "DEPOT" is also what GetTableName returns for TableName.Depot, but the two are
            /// separate literals.
            /// </summary>
            public const string DEPOT = "DEPOT";
            public const string INSERVICE_DEPOTS = "INSERVICEDEPOTS";
            public const string INSERVICE_INSPECTION = "INSERVICEINSPECTION";
            /// <summary>
            /// INSPECTION_DETAIL equals MessengerKeys.PageDetailMessage.INSPECTION_DETAIL, and
            /// TRACKER below equals the top-level TRACKER. A receiver that filters only on the
            /// string cannot tell which constant a tag came from.
            /// </summary>
            public const string INSPECTION_DETAIL = "INSPECTIONDETAIL";
            public const string INSPECTION_VEHICLE = "INSPECTIONVEHICLE";
            public const string INSPECTION_VEHICLE_DETAILS = "INSPECTIONVEHICLEDETAILS";
            public const string OUTSERVICE_DEPOTS = "OUTSERVICEDEPOTS";
            public const string SCRAPPED_INSPECTION_DETAILS = "SCRAPPEDINSPECTIONDETAILS";
            public const string TRACKER = "TRACKER";
            public const string VEHICLE_DETAILS = "VEHICLEDETAILS";
            /// <summary>
            /// This value contains a space, like the "IN SERVICE" and "OUT SERVICE" message tags,
            /// while the other page arguments here have none.
            /// </summary>
            public const string YARD_CHECK = "YARD CHECK";
        }
    }
}
