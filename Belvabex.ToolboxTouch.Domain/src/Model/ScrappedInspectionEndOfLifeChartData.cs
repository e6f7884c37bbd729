/*
 * Holds one chart data point of damage statistics: a damage category and code, the statistic as a
 * number and as display text, and a total tire count.
 */
using Belvabex.ToolboxTouch.Domain.Validation;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class ScrappedInspectionEndOfLifeChartData : ValidatableBindableBase
    {
        public string DamageCategory { get; set; }
        public string DamageCode { get; set; }
        public double DamageStatistics { get; set; }
        public string DamageStatisticsForDisplay { get; set; }
        public int TotalTireCount { get; set; }
    }
}
