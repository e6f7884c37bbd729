/*
 * Bindable group of untracked inspections under a title. TotalNumberOfItems is set separately, and
 * nothing here keeps it in step with Inspections.
 */
using Belvabex.ToolboxTouch.Domain.Validation;
using System.Collections.Generic;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class UntrackedInspectionCategory : ValidatableBindableBase
    {
        public bool IsNewInspections { get; set; }
        public string Title { get; set; }
        public IEnumerable<UntrackedInspection> Inspections { get; set; }
        public int TotalNumberOfItems { get; set; }
    }
}
