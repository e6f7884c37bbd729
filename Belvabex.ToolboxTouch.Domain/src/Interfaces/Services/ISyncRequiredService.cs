/*
 * Declares sync-up as two async steps: checking whether a push is needed, then pushing and
 * returning Result values.
 */
using Belvabex.ToolboxTouch.Domain.Model;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Belvabex.ToolboxTouch.Domain.Interfaces.Services
{
    public interface ISyncRequiredService
    {
        Task<bool> IsSyncUpRequiredAsync();
        Task<List<Result>> DoSyncUpAsync();
    }
}
