/*
 * Declares one async call that runs a SyncAction under a text description of the timed action.
 */
using Belvabex.ToolboxTouch.Domain.Model;
using System.Threading.Tasks;

namespace Belvabex.ToolboxTouch.Domain.Interfaces.Services
{
    public interface ISyncActionService
    {
        Task TryTimedAsyncAction(SyncAction syncAction, string timedActionDescription);
    }
}
