/*
 * Asks whether to throw away edits, using localized "Discard" and "KeepEditing" labels, and
 * returns the dialog manager's result to the caller.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Belvabex.Common.App.Core.Utilities;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;

namespace Belvabex.Common.App.Core.Dialogs
{
	public class ShowDiscardKeepEditingDialog
    {
		private readonly IDialogManager dialogManager;
		private readonly IResourceLoader resourceLoader;

		public ShowDiscardKeepEditingDialog(IDialogManager dialogManager, IResourceLoader resourceLoader)
        {
			this.dialogManager = dialogManager;
			this.resourceLoader = resourceLoader;
		}

		public async Task<DialogResult> ExecuteAsync()
        {
			// The "KeepEditing" label is bound to DialogResponse.Cancel, so a Cancel response
			// means stay in the editor and a Discard response means drop the changes.
			var additionalOptions = new Dictionary<DialogResponse, string>
			{
				{ DialogResponse.Discard, resourceLoader.GetString("Discard") },
				{ DialogResponse.Cancel, resourceLoader.GetString("KeepEditing") }
			};
			return await dialogManager.ShowMessageAsync(resourceLoader.GetString("DiscardEditing"), "", DialogButton.DiscardCancel, additionalOptions);
        }
    }
}
