/*
 * Declares a single asynchronous call that presents a dialog from title and message keys.
 */
using System.Threading.Tasks;

namespace Belvabex.Common.App.Core.ViewModels.Interfaces
{
    public interface IDialogPresenter
    {
        Task LocalizeAndPresentDialog(string titleKey, string messageKey);
    }
}
