/*
 * Declares a settable EventHandler<string> property that carries loading-text updates.
 */
using System;

namespace Belvabex.ToolboxTouch.Domain.Interfaces.Services
{
    public interface ISyncableService
    {
        EventHandler<string> LoadingTextUpdated { get; set; }
    }
}
