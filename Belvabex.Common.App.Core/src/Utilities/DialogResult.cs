namespace Belvabex.Common.App.Core.Utilities
{
    /// <summary>
    /// What a dialog was closed with: the button's response and, for text-input dialogs, the
    /// entered text. A new result has the response None.
    /// </summary>
    public class DialogResult
    {
        public DialogResponse Response { get; set; }

        public string Input { get; set; }

        public static DialogResult ForResponse(DialogResponse response)
        {
            return new DialogResult { Response = response };
        }
    }
}
