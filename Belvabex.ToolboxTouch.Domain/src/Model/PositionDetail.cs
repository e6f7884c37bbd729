using System;
using System.Collections.Generic;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    /// <summary>
    /// Tirematics state of one mounting position of a vehicle.
    /// </summary>
    public class PositionDetail : IHasToolboxSeverity
    {
        public string MountingPosition { get; set; }
        public int? Severity { get; set; }
        public string Code { get; set; }
        public double? PressureValue { get; set; }
        public DateTime? LastCommunicatedAt { get; set; }
        public DateTime? LastInspectedAt { get; set; }

        /// <summary>
        /// Severity as an enum; no severity counts as Normal.
        /// </summary>
        public ToolboxSeverity SeverityEnum => (ToolboxSeverity)(Severity ?? 0);
    }
}
