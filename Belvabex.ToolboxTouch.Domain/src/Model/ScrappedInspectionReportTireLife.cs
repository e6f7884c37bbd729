using System;
using System.Collections.Generic;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    /// <summary>
    /// A tyre life offered as a filter of the scrapped inspection report: the text shown and the text used in the query. The "ALL" entry carries all lives in AllTireLivesForSqlLiteQuery.
    /// </summary>
    public class ScrappedInspectionReportTireLife
    {
        public string LifeForDisplay { get; set; }
        public string LifeForQuery { get; set; }
        public string AllTireLivesForSqlLiteQuery { get; set; }
    }
}
