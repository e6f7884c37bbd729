using System;
using System.Collections.Generic;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    /// <summary>
    /// Chart row of the retreadability report.
    /// </summary>
    public class ScrappedInspectionRetreadabilityChartData
    {
        public DateTime InspectionDateTime { get; set; }
        public bool IsRetreadable { get; set; }
        public int TireCount { get; set; }
    }
}
