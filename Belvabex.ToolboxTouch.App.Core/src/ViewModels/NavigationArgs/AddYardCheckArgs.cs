/*
 * A settable bag passed to the yard check add page, holding a depot id, one inspection group and
 * the yard checks that already exist.
 */
using System.Collections.Generic;
using Belvabex.ToolboxTouch.Domain.Model;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels.NavigationArgs
{
    public class AddYardCheckArgs
    {
        public int DepotId { get; set; }
        public UntrackedVehicleInspectionGroup UntrackedVehicleInspectionGroup { get; set; }
        public IEnumerable<UntrackedVehicleInspectionGroup> ExistingYardChecks { get; set; }
    }
}
