using System;
using System.Collections.Generic;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    /// <summary>
    /// One Tirematics task (problem) at a mounting position, with the user's feedback on it.
    /// </summary>
    public class TaskDetail : IHasToolboxSeverity
    {
        public int? Severity { get; set; }
        public string TaskCode { get; set; }
        public string TaskCodeDisplay { get; set; }
        public DateTime? FirstProblemDate { get; set; }
        public bool IsPredictive { get; set; }
        public bool IsFixed { get; set; }
        public int? UserPredictiveTaskFeedback { get; set; }

        /// <summary>
        /// Severity as an enum; no severity counts as Normal.
        /// </summary>
        public ToolboxSeverity SeverityEnum => (ToolboxSeverity)(Severity ?? 0);
    }
}
