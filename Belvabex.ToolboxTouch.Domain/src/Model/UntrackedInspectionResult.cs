/*
 * Extends Result with a list of per-detail results, which stays null until a caller assigns it.
 */
using System.Collections.Generic;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class UntrackedInspectionResult: Result
    {
        public List<Result> DetailResults { get; set; }
    }
}
