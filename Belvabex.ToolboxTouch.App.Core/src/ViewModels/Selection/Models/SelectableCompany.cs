/*
 * Presents a Company as a selectable list entry, taking the shown text from its Name and the
 * identifier from its Id.
 */
using Belvabex.Common.App.Core.ViewModels.Selection.Models;
using Belvabex.ToolboxTouch.Domain.Model;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels.Selection.Models
{
    public class SelectableCompany : Selectable
    {
        readonly Company company;

        public SelectableCompany(Company company)
        {
            this.company = company;
        }

        public override string DisplayText => company.Name;
        public override int? Id => company.Id;
    }
}
