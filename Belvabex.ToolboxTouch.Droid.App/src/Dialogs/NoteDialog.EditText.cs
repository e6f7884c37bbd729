using Android.Text;
using Android.Widget;

namespace Belvabex.ToolboxTouch.Droid.App.Dialogs
{
    public partial class NoteDialog
    {
        /// <summary>
        /// The note field: text holding the given text, with the cursor at its
        /// end, limited to maxLength characters; Done on the keyboard hides the keyboard.
        /// </summary>
        private EditText ConstructNoteEditText(string text, int maxLength)
        {
            var editText = new EditText(Activity)
            {
                InputType = InputTypes.ClassText,
            };
            editText.SetFilters(new IInputFilter[] { new InputFilterLengthFilter(maxLength) });
            editText.Text = text ?? string.Empty;
            editText.SetSelection(editText.Text.Length);
            editText.EditorAction += DismissKeyboardOnDone;
            return editText;
        }
    }
}
