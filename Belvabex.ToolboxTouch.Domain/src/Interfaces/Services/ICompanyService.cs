/*
 * Declares one asynchronous query returning a sequence of Company objects.
 */
using Belvabex.ToolboxTouch.Domain.Model;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Belvabex.ToolboxTouch.Domain.Interfaces.Services
{
    public interface ICompanyService
    {
        Task<IEnumerable<Company>> RetrieveAllCompanies();
    }
}
