/*
 * Adapts a tracked tire to Selectable, using its tire number as the display text and its Id as the
 * key.
 */
using Belvabex.ToolboxTouch.Domain.Model;
using Belvabex.Common.App.Core.ViewModels.Selection.Models;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels.Selection.Models
{
    public class SelectableTrackedTire : Selectable
    {
        private readonly TrackedTire trackedTire;

        public SelectableTrackedTire(TrackedTire trackedTire)
        {
            this.trackedTire = trackedTire;
        }

        public SelectableTrackedTire(TrackedTireView trackedTireView)
        {
            // Only the tire number and the Id are copied from the view into a new TrackedTire,
            // because those are the two fields the overrides read.
            trackedTire = new TrackedTire
            {
                TireNumber = trackedTireView.TireNumber,
                Id = trackedTireView.Id,
            };
        }

        public string AdditionalText { get; set; }

        public override string DisplayText => trackedTire.TireNumber;

        public override int? Id => trackedTire.Id;
    }
}
