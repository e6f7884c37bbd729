/*
 * Lets a Depot be picked from a list and filtered by fleet: display text, Id, FleetId and address
 * come from the depot, and AdditionalText is its SAP account as text.
 */
using Belvabex.Common.App.Core.ViewModels.Selection.Models;
using Belvabex.ToolboxTouch.Domain.Model;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels.Selection.Models
{
    public class SelectableDepot : Selectable, IFleetSelectable
    {
        public SelectableDepot(Depot depot)
        {
            Depot = depot;
        }

        public override string DisplayText => Depot.DisplayName;

        public override int? Id => Depot.Id;

        /// <summary>
        /// The null-conditional leaves AdditionalText null when the depot has no SAP account.
        /// </summary>
        public override string AdditionalText => Depot.SAPAccount?.ToString();
        public int FleetId => Depot.FleetId;
        /// <summary>
        /// Joined with one space, so two null lines give a single space.
        /// </summary>
        public string AdditionalFilterField => Depot.AddressLine1 + " " + Depot.AddressLine2;

        Depot Depot { get; set; }
    }
}
