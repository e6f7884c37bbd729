using System.Threading.Tasks;

namespace Belvabex.ToolboxTouch.Infrastructure.SqlLite.Sync.Interfaces
{
    /// <summary>
    /// One check of whether a kind of local row still has changes waiting to be uploaded.
    /// </summary>
    public interface IRequireSyncCheck
    {
        Task<bool> RequiresSync();
    }
}
