namespace Belvabex.ToolboxTouch.Domain.Enums
{
    /// <summary>
    /// The app module a screen, photo or navigation belongs to. Module.X.ToString() is stored with uploaded photos, so names must not change.
    /// </summary>
    public enum Module
    {
        InService,
        OutService,
        Tracker,
        Inspection,
        TireInspection,
        UntrackedInspection,
        UntrackedInspections,
        UntrackedInspectionModule,
        VehicleTrackerInspection,
        ScrappedInspection,
        ScrapInspection,
        ScrappedTireInspection,
        TestInspection,
        YardCheck,
        YardInspection
    }
}
