using Belvabex.Common.App.Core.Utilities;

namespace Belvabex.Common.App.Core.Models.Dialog
{
    /// <summary>
    /// The button a single-choice dialog was closed with and the item chosen then; the item is
    /// null when nothing was chosen or the dialog was cancelled.
    /// </summary>
    public class SingleChoiceDialogResult
    {
        public SingleChoiceDialogResult(DialogResponse response, ISingleChoiceDialogItem choicedItem)
        {
            Response = response;
            ChoicedItem = choicedItem;
        }

        public DialogResponse Response { get; }

        public ISingleChoiceDialogItem ChoicedItem { get; }
    }
}
