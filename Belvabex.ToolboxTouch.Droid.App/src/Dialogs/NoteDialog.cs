/*
 * Shows a modal text-entry dialog and exposes the user's choice as an awaitable task. A caller
 * builds it with NewInstance, shows it, and awaits Result. The Save button completes Result with
 * Confirm plus the typed text, and the Cancel button completes it with Cancel. Only the typed text
 * goes through the saved-state bundle; the other settings stay on the instance, which
 * RetainInstance keeps across configuration changes. Back presses and outside taps are turned off,
 * so the user leaves through one of the two buttons.
 */
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Belvabex.Common.App.Core.Utilities;
using AndroidX.Fragment.App;
using DialogFragment = AndroidX.Fragment.App.DialogFragment;

namespace Belvabex.ToolboxTouch.Droid.App.Dialogs
{
    public partial class NoteDialog : DialogFragment
    {
        /// <summary>
        /// Backs Result. TrySetResult is used so only the first completion takes effect, and a
        /// later button press is ignored instead of throwing.
        /// </summary>
        private readonly TaskCompletionSource<DialogResult> taskCompletionSource;

        private const string InputTextKey = "InputText";

        private EditText NoteText;

        /// <summary>
        /// Private so that instances come from NewInstance, which sets the properties that
        /// OnCreateDialog reads.
        /// </summary>
        private NoteDialog()
        {
            taskCompletionSource = new TaskCompletionSource<DialogResult>();
        }

        public static NoteDialog NewInstance(string title, string inputText, string saveText, string cancelText, int? maxInputLength = null)
        {
            var noteDialog = new NoteDialog
            {
                Title = title,
                InputText = inputText,
                SaveText = saveText,
                CancelText = cancelText,
                MaxInputLength = maxInputLength
            };

            return noteDialog;
        }

        public string Title { get; private set; }
        public string InputText { get; private set; }
        public string SaveText { get; private set; }
        public string CancelText { get; private set; }
        public int? MaxInputLength { get; private set; }

        public Task<DialogResult> Result => taskCompletionSource.Task;

        public override Android.App.Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            base.OnCreateDialog(savedInstanceState);

            // After recreation, the text saved in OnSaveInstanceState replaces the initial text,
            // so a half-written note survives; a null saved value gives a null InputText.
            if (savedInstanceState != null)
            {
                InputText = savedInstanceState.GetString(InputTextKey);
            }

            // With no limit given, the field takes 200 as its maximum, so NewInstance(..., null)
            // and NewInstance(..., 200) behave the same.
            NoteText = ConstructNoteEditText(InputText, MaxInputLength ?? 200);

            var builder = new AlertDialog.Builder(Activity);
            builder.SetTitle(Title ?? string.Empty);
            builder.SetView(NoteText);
            builder.SetCancelable(false);

            builder.SetNegativeButton(CancelText, (sender, e) =>
            {
                // Hides the keyboard first, using the field's window token, then completes Result
                // with Cancel and no input.
                DismissKeyboard(NoteText.WindowToken);
                taskCompletionSource.TrySetResult(new DialogResult { Response = DialogResponse.Cancel });
            });

            builder.SetPositiveButton(SaveText, (sender, e) =>
            {
                DismissKeyboard(NoteText.WindowToken);
                taskCompletionSource.TrySetResult(new DialogResult { Response = DialogResponse.Confirm, Input = NoteText.Text });
            });

            FocusTextBox(NoteText);

            return builder.Create();
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetStyle(StyleNoFrame, Resource.Style.ToolboxTouchDialog);
            RetainInstance = true;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = base.OnCreateView(inflater, container, savedInstanceState);
            Cancelable = false;

            return view;
        }

        public override void OnSaveInstanceState(Bundle savedInstanceState)
        {
            // NoteText is null until OnCreateDialog has run, and the null-conditional then stores
            // null rather than throwing.
            savedInstanceState.PutString(InputTextKey, NoteText?.Text);
            base.OnSaveInstanceState(savedInstanceState);
        }

        private void FocusTextBox(EditText editText)
        {
            editText.ShowSoftInputOnFocus = true;
            editText.RequestFocus();
            var inputMethodManager = (InputMethodManager)Activity.GetSystemService(Context.InputMethodService);
            inputMethodManager?.ToggleSoftInput(ShowFlags.Forced, HideSoftInputFlags.ImplicitOnly);
        }

        private void DismissKeyboardOnDone(object sender, TextView.EditorActionEventArgs e)
        {
            if (e.ActionId == Android.Views.InputMethods.ImeAction.Done)
            {
                DismissKeyboard(((TextView)sender).WindowToken);
            }
        }

        private void DismissKeyboard(IBinder windowToken)
        {
            var inputMethodManager = (InputMethodManager)Activity.GetSystemService(Context.InputMethodService);
            inputMethodManager?.HideSoftInputFromWindow(windowToken, HideSoftInputFlags.None);
        }
    }
}
