/*
 * Groups fleet visits under one visit status, and sorts the groups by that status rather than by
 * Title or Id.
 */
using System.Collections.Generic;

using System;
using Belvabex.ToolboxTouch.Domain.Validation;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class FleetVisitStatusCategory : BindableBase,  IComparable<FleetVisitStatusCategory>
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public FleetVisitStatus VisitStatus { get; set; }
        public IReadOnlyCollection<FleetVisit> FleetVisits { get; set; }
        /// <summary>
        /// Enum comparison uses the underlying numeric values, so the order follows the enum's
        /// declared numbers. A null other throws.
        /// </summary>
        public int CompareTo(FleetVisitStatusCategory other) => VisitStatus.CompareTo(other.VisitStatus);
    }
}
