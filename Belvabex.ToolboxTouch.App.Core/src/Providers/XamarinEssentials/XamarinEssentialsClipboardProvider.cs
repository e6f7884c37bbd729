/*
 * Implements the clipboard contract by awaiting Xamarin.Essentials Clipboard.SetTextAsync, so any
 * failure reaches the caller.
 */
using System.Threading.Tasks;
using Belvabex.ToolboxTouch.App.Core.Providers.Contracts;
using Xamarin.Essentials;

namespace Belvabex.ToolboxTouch.App.Core.Providers.XamarinEssentials
{
    public class XamarinEssentialsClipboardProvider : IClipboardProvider
    {
        public async Task SetClipboardText(string text)
        {
            await Clipboard.SetTextAsync(text);
        }
    }
}
