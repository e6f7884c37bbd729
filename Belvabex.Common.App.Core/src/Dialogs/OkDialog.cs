/*
 * Wraps a one-button message dialog. The constructor stores a resource key, and ExecuteAsync looks
 * up that key and a localized "OK" label and hands both to the dialog manager.
 */
using Belvabex.Common.App.Core.Utilities;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Belvabex.Common.App.Core.Dialogs
{
    public class OkDialog
    {
		private readonly IDialogManager dialogManager;
		private readonly IResourceLoader resourceLoader;
		private string localizationKey;

		public OkDialog(IDialogManager dialogManager, IResourceLoader resourceLoader, string messageResourceKey)
        {
			this.dialogManager = dialogManager;
			this.resourceLoader = resourceLoader;
            this.localizationKey = messageResourceKey;
        }

		/// <summary>
		/// Resolves the message text on each call rather than at construction. It completes when
		/// ShowMessageAsync's task does, and does not pass the dialog result back.
		/// </summary>
		public async Task ExecuteAsync()
        {
			var additionalOptions = new Dictionary<DialogResponse, string>
			{
				{ DialogResponse.Ok, resourceLoader.GetString("OK") }
			};
            await dialogManager.ShowMessageAsync(resourceLoader.GetString(this.localizationKey), "", DialogButton.Ok, additionalOptions);
        }
	}
}
