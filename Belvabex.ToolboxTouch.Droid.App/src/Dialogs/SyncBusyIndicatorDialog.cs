using System;
using Android.OS;
using Android.Views;
using Android.Widget;
using AlertDialog = AndroidX.AppCompat.App.AlertDialog;

namespace Belvabex.ToolboxTouch.Droid.App.Dialogs
{
    /// <summary>
    /// Busy dialog with an extra progress line under the title. title, message and txtMessage come
    /// from BusyIndicatorDialog.
    /// </summary>
    public class SyncBusyIndicatorDialog : BusyIndicatorDialog
    {
        protected string progressInfo;

        protected TextView txtTitle;
        protected TextView txtProgressInfo;

        /// <summary>
        ///     Title string
        /// </summary>
        public new string Title
        {
            get => title;
            set 
            {
                // The comparison ignores case, so a new title that differs only in case leaves the
                // view unchanged. A null value is still stored, because Equals(null) is false.
                if (title != null && title.Equals(value, StringComparison.InvariantCultureIgnoreCase))
                {
                    return; // Nothing to do here :)
                }

                title = value;
                // txtTitle stays null until OnCreateDialog inflates the view, so before that only
                // the field changes.
                if (txtTitle != null)
                {
                    txtTitle.Text = title;
                }
            }
        }

        /// <summary>
        /// Progress Info.
        /// </summary>
        public string ProgressInfo
        {
            get => progressInfo;
            set
            {
                // Same rule as Title: a change that only differs in case is ignored.
                if (progressInfo != null && progressInfo.Equals(value, StringComparison.InvariantCultureIgnoreCase))
                {
                    return; // Nothing to do here :)
                }

                progressInfo = value;
                // txtProgressInfo is null before OnCreateDialog, so only the field is updated.
                if (txtProgressInfo != null)
                {
                    txtProgressInfo.Text = progressInfo;
                }
            }
        }

        /// <summary>
        /// Busy indicator dialog instance.
        /// </summary>
        /// <param name="title">Title.</param>
        /// <param name="message">Message.</param>
        public static SyncBusyIndicatorDialog NewInstance(string title, string message, string progressInfo)
        {
            // The values go into Arguments because the system keeps that bundle when it recreates
            // the fragment, for example after rotation.
            var dialog = new SyncBusyIndicatorDialog();
            var bundle = new Bundle();

            bundle.PutString("title", title);
            bundle.PutString("message", message);
            bundle.PutString("progressInfo", progressInfo);

            dialog.Arguments = bundle;

            return dialog;
        }


        /// <summary>
        ///     On Create Dialog.
        /// </summary>
        /// <returns>The created Dialog.</returns>
        /// <param name="savedInstanceState">Saved instance state.</param>
        public override Android.App.Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            // The base dialog is discarded; the returned dialog is built from
            // SyncBusyIndicatorView below.
            base.OnCreateDialog(savedInstanceState);

            // Get the dialog arguments
            title = Arguments.GetString("title");
            // This reloads the values passed to NewInstance, which replaces whatever the fields
            // held before the view existed.
            message = Arguments.GetString("message");
            progressInfo = Arguments.GetString("progressInfo");

            var dialogBuilder = new AlertDialog.Builder(Activity);
            var inflater = Activity.LayoutInflater;
            var dialogView = inflater.Inflate(Resource.Layout.SyncBusyIndicatorView, null);

            // First initialise the three elements
            txtTitle = dialogView.FindViewById<TextView>(Resource.Id.txtProcessDescription);
            txtProgressInfo = dialogView.FindViewById<TextView>(Resource.Id.txtSyncProgressInfo);
            txtMessage = dialogView.FindViewById<TextView>(Resource.Id.txtMessage);

            // Then set their values, so that we don't have nulls if its called after rotation
            txtTitle.Text = title;
            txtMessage.Text = message;
            txtProgressInfo.Text = progressInfo;

            dialogBuilder.SetView(dialogView);
            // Back presses and outside taps do not close it, so code has to dismiss it.
            dialogBuilder.SetCancelable(false);

            var processDialog = dialogBuilder.Create();
            return processDialog;
        }

        /// <summary>
        /// Sets the dialog content details.
        /// </summary>
        /// <remarks>Separate method to allow existing instance to be reused for future sync</remarks>
        /// <param name="title"></param>
        /// <param name="message"></param>
        public void SetDialogContentDetails(string title, string message, string progressInfo)
        {
            // Each setter updates its view only when the value really changes, ignoring case.
            // Message goes through the base class.
            Title = title;
            Message = message;
            ProgressInfo = progressInfo;
        }
    }
}
