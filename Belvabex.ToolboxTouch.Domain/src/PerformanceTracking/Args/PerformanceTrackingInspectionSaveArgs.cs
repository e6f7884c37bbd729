/*
 * Carries a tracked tire id, an odometer reading id, an untracked inspection detail id and a
 * ShouldDelete flag, passed together as one argument object.
 */
namespace Belvabex.ToolboxTouch.Domain.PerformanceTracking.Args
{
    public class PerformanceTrackingInspectionSaveArgs
    {
        /// <summary>
        /// The three ids are plain ints in positional order, so swapping two arguments still
        /// compiles; the public setters allow changes after construction.
        /// </summary>
        public PerformanceTrackingInspectionSaveArgs(int performanceTrackingTireId, int performanceTrackingOdometerReadingId, int untrackedInspectionDetailId, bool shouldDelete)
        {
            PerformanceTrackingTireId = performanceTrackingTireId;
            PerformanceTrackingOdometerReadingId = performanceTrackingOdometerReadingId;
            UntrackedInspectionDetailId = untrackedInspectionDetailId;
            ShouldDelete = shouldDelete;
        }

        public int PerformanceTrackingTireId { get; set; }
        public int PerformanceTrackingOdometerReadingId { get; set; }
        public int UntrackedInspectionDetailId { get; set; }
        public bool ShouldDelete { get; set; }
    }
}
