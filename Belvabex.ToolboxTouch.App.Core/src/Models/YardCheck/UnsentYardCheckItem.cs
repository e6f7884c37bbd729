/*
 * Plain holder for an unsent yard check: its inspection group and inspections plus display texts
 * for vehicle count, status and upload date, and a lock flag; nothing here computes or notifies.
 */
using System.Collections.Generic;
using Belvabex.ToolboxTouch.Domain.Model;

namespace Belvabex.ToolboxTouch.App.Core.Models.YardCheck
{
    public class UnsentYardCheckItem
    {
        public UntrackedVehicleInspectionGroup UntrackedVehicleInspectionGroup { get; set; }
        public IReadOnlyCollection<ToolboxTouch.Domain.Model.UntrackedInspection> Inspections { get; set; }

        public string VehiclesLabel { get; set; }
        public int VehiclesCountValue { get; set; }
        public string StatusLabel { get; set; }
        public string StatusValue { get; set; }
        public bool IsLocked { get; set; }
        public string UploadDatePrompt { get; set; }
        public string UploadDateValue { get; set; }
    }
}
