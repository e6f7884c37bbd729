namespace Belvabex.Common.App.Core.Models
{
    /// <summary>
    /// The colour strings ("#RRGGBB") a vehicle layout control paints its wheels with: the
    /// default state, the focused state and the inspection-condition states. Values left unset
    /// stay null.
    /// </summary>
    public class VehicleLayoutControlColorScheme
    {
        public string DefaultBackGroundColor { get; set; }
        public string DefaultTextColor { get; set; }
        public string DefaultBorderColor { get; set; }

        public string FocusedBackGroundColor { get; set; }
        public string FocusedTextColor { get; set; }
        public string FocusedBorderColor { get; set; }

        public string CompleteInspectionColor { get; set; }
        public string WarningConditionBackgroundColor { get; set; }
        public string CriticalConditionBackgroundColor { get; set; }
        public string ConditionTextColor { get; set; }

        public string SpareTireBackgroundColor { get; set; }
    }
}
