/*
 * Returns every stored Company row as a list, read through the shared base connection, whose first
 * use also creates all the listed tables.
 */
using Belvabex.ToolboxTouch.Domain.Interfaces.SqlLite;
using Belvabex.ToolboxTouch.Domain.Model;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Belvabex.ToolboxTouch.Infrastructure.SqlLite
{
    public class CompanySqlLiteRepository : BaseSqlLiteRepository, ICompanySqlLiteRepository
    {
        public async Task<IEnumerable<Company>> RetrieveAllCompanies()
        {
            return await SqlConnection.Table<Company>().ToListAsync();
        }
    }
}
