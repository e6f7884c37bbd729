/*
 * Plain data carrier for a tyre maintenance issue e-mail, with no logic. Selections such as the
 * depot list and the inspection date are held as plain strings whose format the caller decides.
 */
using System;
using System.Collections.Generic;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    /// <summary>
    /// Content of the tyre maintenance issue e-mail the server sends.
    /// </summary>
    public class TireMaintenanceEmail_Param
    {
        public string From { get; set; }
        public string To { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }
        public string FullName { get; set; }
        public string UserName { get; set; }
        public string UserEmail { get; set; }
        public string LanguageCode { get; set; }
        public int FleetId { get; set; }
        public string SelectedFleetName { get; set; }
        public string SelectedDepotListId { get; set; }
        public string SelectedInspectionDate { get; set; }
        public string ResourceString { get; set; }
        /// <summary>
        /// The two flags are independent and default to false when not set.
        /// </summary>
        public bool IsPhotoIncluded { get; set; }
        public bool IsWarningCritical { get; set; }
    }
}
