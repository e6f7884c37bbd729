using System;
using System.Collections.Generic;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    /// <summary>
    /// Chart row of the tread loss report.
    /// </summary>
    public class ScrappedInspectionTreadLossChartData
    {
        public DateTime InspectionDateTime { get; set; }
        public double TreadLoss { get; set; }
        public int TireCount { get; set; }
    }
}
