using System;
using System.Collections.Generic;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    /// <summary>
    /// Tirematics readings and tasks of one mounting position.
    /// </summary>
    public class PositionTaskDetail : IHasToolboxSeverity
    {
        public int? Severity { get; set; }
        public string MountPosition { get; set; }
        public string SensorId { get; set; }
        public double? PressureValue { get; set; }
        public string Pressure { get; set; }
        public double? TemperatureValue { get; set; }
        public string Temperature { get; set; }
        public DateTime? LastCommunicatedAt { get; set; }
        public DateTime? LastInspectedAt { get; set; }
        public List<TaskDetail> TaskDetails { get; set; }

        /// <summary>
        /// Severity as an enum; no severity counts as Normal.
        /// </summary>
        public ToolboxSeverity SeverityEnum => (ToolboxSeverity)(Severity ?? 0);
    }
}
