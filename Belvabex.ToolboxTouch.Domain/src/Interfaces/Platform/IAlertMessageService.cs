/*
 * Declares showing and hiding a snackbar with one or two actions, each given as a DialogCommand.
 * The display duration is a nullable count of milliseconds.
 */
using Belvabex.ToolboxTouch.Domain.Helpers;

namespace Belvabex.ToolboxTouch.Domain.Interfaces.Platform
{
    public interface IAlertMessageService
    {
        void ShowSingleActionSnackbar(string message, int? displayDurationMilliseconds, DialogCommand onClickedAction);
        void ShowDualActionSnackbar(string message, int? displayDurationMilliseconds, DialogCommand onClickedActionOne, DialogCommand onClickedActionTwo);
        void HideSnackbar();
    }
}
