/*
 * Asynchronously puts the given text on the clipboard.
 */
using System.Threading.Tasks;

namespace Belvabex.ToolboxTouch.App.Core.Providers.Contracts
{
    public interface IClipboardProvider
    {
        Task SetClipboardText(string text);
    }
}
