/*
 * Passes the companies stored on the device from the SQLite repository to callers of
 * ICompanyService, so the service layer never touches storage directly.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Interfaces.SqlLite;
using Belvabex.ToolboxTouch.Domain.Model;

namespace Belvabex.ToolboxTouch.Services
{
    /// <summary>
    /// Supplies the companies stored on the device (downloaded with the master data).
    /// </summary>
    public class CompanyService : ICompanyService
    {
        private readonly ICompanySqlLiteRepository companySqlLiteRepository;

        public CompanyService(ICompanySqlLiteRepository companySqlLiteRepository)
        {
            this.companySqlLiteRepository = companySqlLiteRepository;
        }

        public async Task<IEnumerable<Company>> RetrieveAllCompanies()
        {
            // The ?? applies to the awaited result, so a null from the repository becomes an empty
            // list and callers can enumerate without a null check.
            return await companySqlLiteRepository.RetrieveAllCompanies() ?? new List<Company>();
        }
    }
}
