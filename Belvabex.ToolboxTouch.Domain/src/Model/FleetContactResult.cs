/*
 * Extends Result with a list of further Result objects, left null until assigned.
 */
using System.Collections.Generic;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class FleetContactResult : Result
    {
        public FleetContactResult() : base()
        {

        }

        public List<Result> DetailResults { get; set; }
    }
}
