/*
 * Holds the string keys that name role features, grouped in nested static classes whose nesting
 * roughly follows the dotted segments of each key, such as FleetProfile.Vehicle.MaintenancePolicy.
 * Each member except the global search key is a const string and can appear in switch cases and
 * attribute arguments; the search key is a get-only property and is not a compile-time constant.
 */
namespace Belvabex.ToolboxTouch.Domain.Data
{
    public static class RoleFeatureConstants
    {
        // Add for Global Search Text
        public static string Search_Criteria_Fleet_View { get { return "Global.SearchCriteria.Fleet.View"; } }        

        public static class FleetProfile
        {
            public const string Activity = "FleetProfile.Activity.View";
            public const string Contact = "FleetProfile.Contact.View";

            public static class General
            {
                public const string View = "FleetProfile.General.View";
                /// <summary>
                /// Here the ContractedFleet segment sits between the area and the action, unlike
                /// the plain View key above it.
                /// </summary>
                public const string EditForContractedFleet = "FleetProfile.General.ContractedFleet.Edit";

            }
            public static class Location
            {
                public const string View = "FleetProfile.Location.View";
                public const string AddAndEditForContractedFleet = "FleetProfile.Location.ContractedFleet.Edit";
            }
            public const string NewTires = "FleetProfile.Tire.NewTire.View";
            public const string Retreads = "FleetProfile.Tire.Retread.View";            
            public static class Vehicle
            {
                public const string View = "FleetProfile.Vehicle.View";                
                /// <summary>
                /// Add and Edit use the VehicleDatabase segment, although the class groups them
                /// with Vehicle.View.
                /// </summary>
                public const string Add = "FleetProfile.Vehicle.VehicleDatabase.Add";
                public const string Edit = "FleetProfile.Vehicle.VehicleDatabase.Edit";
                public static class MaintenancePolicy
                {
                    public const string AddAndEdit = "FleetProfile.Vehicle.MaintenancePolicy.AddEdit";
                    public const string AddAndEditForContractedFleet = "FleetProfile.Vehicle.MaintenancePolicy.ContractedFleet.AddEdit";
                }
                public static class VehicleLayout
                {
                    public const string View = "FleetProfile.Vehicle.VehicleLayout.View";
                    /// <summary>
                    /// Both AddAndEdit keys use the VehicleConfiguration segment rather than
                    /// VehicleLayout, so matching by the class name alone would miss them.
                    /// </summary>
                    public const string AddAndEdit = "FleetProfile.Vehicle.VehicleConfiguration.AddEdit";
                    public const string AddAndEditForContractedFleet = "FleetProfile.Vehicle.VehicleConfiguration.ContractedFleet.AddEdit";
                }
            }
        }

        /// <summary>
        /// INSTA and OOSTA keys start with FleetAudit, not with a prefix matching their class
        /// names.
        /// </summary>
        public static class INSTA
        {
            public const string View = "FleetAudit.InSvcTire.View";
        }

        public static class OOSTA
        {
            public const string View = "FleetAudit.OutSvcTire.View";
            public const string ViewOtherDetails = "FleetAudit.OutSvcTire.ViewOtherDetails";
            public const string ViewHighResPhotos = "FleetAudit.OutSvcTire.HighResPhoto.View";
            public const string ViewSerialNumber = "FleetAudit.OutSvcTire.SerialNumber.View";
        }

        public static class Tracker
        {
            public const string ViewTireDB = "FleetTracker.TireDB.TireDB.View";
            public const string ViewInspections = "FleetTracker.TireDB.FitAndRem.View";
            public const string ViewTireCard = "FleetTracker.TireDB.TireCard.View";
            /// <summary>
            /// Tracker_Intellitire holds the same string as ViewInspections, so wherever keys are
            /// compared as strings the two names are interchangeable.
            /// </summary>
            public const string Tracker_Intellitire = "FleetTracker.TireDB.FitAndRem.View";
        }

        public static class YardCheck
        {            
            public const string View = "FleetAudit.YardCheck.View";
            public const string ShareWith = "FleetAudit.YardCheck.ShareWith";
            /// <summary>
            /// The nested class mirrors one more segment appended to the YardCheck prefix.
            /// </summary>
            public static class PerformanceTracking
            {
                public const string View = "FleetAudit.YardCheck.PerformanceTracking.View";
            }
        }       

    }
}
