using System.Collections.Generic;
using System.Threading.Tasks;

namespace Belvabex.Common.App.Core.Utilities.Dialogs
{
    /// <summary>
    /// Static shortcuts to the platform's IDialogManager, for view models that have none injected.
    /// The manager is looked up on every call, so one registered after start-up is used. Without
    /// a registered manager nothing is shown: messages complete at once and a result carries the
    /// response None.
    /// </summary>
    public static class UserDialogs
    {
        private static IDialogManager DialogManager => DependencyManager.Resolve<IDialogManager>();

        public static Task ShowMessageAsync(string message, string title = null)
        {
            return DialogManager?.ShowMessageAsync(message, title) ?? Task.CompletedTask;
        }

        public static Task<DialogResult> ShowMessageAsync(string message, string title, DialogButton button,
            Dictionary<DialogResponse, string> buttonLabels)
        {
            return DialogManager?.ShowMessageAsync(message, title, button, buttonLabels)
                   ?? Task.FromResult(DialogResult.ForResponse(DialogResponse.None));
        }

        /// <summary>
        /// Shows the plain busy indicator as an indeterminate spinner; the message comes first, as
        /// in IDialogManager.ShowBusyIndicator.
        /// </summary>
        public static void ShowBusyIndicator(string message, string title = "")
        {
            DialogManager?.ShowBusyIndicator(message, title, true);
        }

        public static void HideBusyIndicator()
        {
            DialogManager?.HideBusyIndicator();
        }

        /// <summary>
        /// Title first, then message, as in IDialogManager.ShowSyncBusyIndicator.
        /// </summary>
        public static void ShowSyncBusyIndicator(string title, string message, string progressInfo)
        {
            DialogManager?.ShowSyncBusyIndicator(title, message, progressInfo);
        }

        public static void SetSyncBusyIndicatorContent(string title, string message, string progressInfo = null)
        {
            DialogManager?.SetSyncBusyIndicatorContent(title, message, progressInfo);
        }

        public static void HideSyncBusyIndicator()
        {
            DialogManager?.HideSyncBusyIndicator();
        }

        /// <summary>
        /// Text input dialog; the entered text comes back in DialogResult.Input.
        /// </summary>
        public static Task<DialogResult> ShowInputDialogAsync(string title, string existingText, string confirmText,
            string cancelText, int? maxInputLength = null)
        {
            return DialogManager?.ShowTextInputDialog(title, existingText, confirmText, cancelText, maxInputLength)
                   ?? Task.FromResult(DialogResult.ForResponse(DialogResponse.None));
        }
    }
}
