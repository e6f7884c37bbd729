/*
 * Plain holder pairing a scrapped inspection group with its inspections and a subtitle text; it
 * raises no change notifications.
 */
using System.Collections.Generic;
using Belvabex.ToolboxTouch.Domain.Model;

namespace Belvabex.ToolboxTouch.App.Core.Models.ScrappedInspection
{
    public class UnsentScrappedInspectionItem
    {
        public ScrappedInspectionGroup ScrappedInspectionGroup { get; set; }
        public IReadOnlyCollection<ToolboxTouch.Domain.Model.ScrappedInspection> ScrappedInspections { get; set; }
        public string SubtitleText
        {
            get;
            set;
        }
    }
}
