/*
 * Plain data carrier for a yard check report request; nothing here checks or fills its values.
 */
using System;
using System.Collections.Generic;

namespace Belvabex.ToolboxTouch.Domain.Model.Report
{
    /// <summary>
    /// Request for the yard check report e-mail.
    /// </summary>
    public class YardCheckReportRequest
    {
        public int FleetId { get; set; }
        /// <summary>
        /// A single string rather than a collection; its format is up to whoever fills it.
        /// </summary>
        public string DepotIdList { get; set; }
        public string UntrackedVehicleInspectionGroupId { get; set; }
        public string LanguageCode { get; set; }
        public string RecipientEmail { get; set; }
        public bool IsFullReport { get; set; }
    }
}
