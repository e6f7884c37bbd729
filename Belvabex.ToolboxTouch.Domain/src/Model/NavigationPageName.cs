/*
 * Names the navigation targets with implicit values that follow declared order: SecondaryTile is 0
 * and the default, Home is 1, and CountSurveyHome, the last member, is 45. Adding a member
 * anywhere but the end shifts the number of every member after it. That matters wherever these
 * values are stored or compared as integers, so new pages belong at the end.
 */
namespace Belvabex.ToolboxTouch.Domain.Model
{
    public enum NavigationPageName
    {
        SecondaryTile,

        Home,

        TrackedTireGroupView,

        TrackedTireGroups,

        TrackedTireGroupDetails,

        CountSurveyCountries,

        CountSurveyTBRs,

        CountSurveyPSRs,

        CountSurveyTBRDetails,

        CountSurveyPSRDetails,

        Refresh,

        OdometerDetail,

        Sync,

        Vehicles,

        ScrappedInspections,

        Depots,

        Contacts,

        Fleets,

        Inspections,

        TrackedTires,

        RegisterTrackedTireDetails,

        RegisterNewTire,

        RegisterRetread,

        TrackedTireView,

        TrackedTireRetreadHistoryDetails,

        TrackedTireOtherCostDetails,

        FitmentAndRemoval,

        TrackedTireGroupWinLoss,

        SavingProjector,

        RequestProduct,

        RequestNewTire,

        RequestRetread,

        InspectionDetails,

        InspectionDetailSuggestedServices,

        TireMaintainanceIssue,

        TireMaintainanceIssueEmail,

        FleetContactDetails,

        InspectionVehicleDetails,

        FitmentAndRemovalOdometer,

        ScanQRCode,

        ScanQRCodeDetail,

        ScanRFID,

        InspectionReportFilter,

        CountSurveyTireData,

        CountSurveyInspection,

        CountSurveyHome
    }
}
