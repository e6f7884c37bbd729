/*
 * Contract for reading every stored Company from the local SQLite store.
 */
namespace Belvabex.ToolboxTouch.Domain.Interfaces.SqlLite;

using Model;
using System.Collections.Generic;
using System.Threading.Tasks;

public interface ICompanySqlLiteRepository
{
    Task<IEnumerable<Company>> RetrieveAllCompanies();
}
