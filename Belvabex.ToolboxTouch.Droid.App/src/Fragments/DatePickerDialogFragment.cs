/*
 * Dialog fragment that shows a date picker and exposes the outcome as a Task. The Task completes
 * with the picked date, or with null if the dialog is dismissed or cancelled. The picker opens on
 * today's date and is limited to dates up to tomorrow.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Widget;
using AndroidX.Fragment.App;
using System;
using System.Threading.Tasks;
using Fragment = AndroidX.Fragment.App.Fragment;

namespace Belvabex.ToolboxTouch.Droid.App.Fragments
{
    public class DatePickerDialogFragment : AndroidX.Fragment.App.DialogFragment, DatePickerDialog.IOnDateSetListener
    {
        //  https://docs.microsoft.com/en-us/xamarin/android/user-interface/controls/datepicker#full-screen-datepicker
        public static readonly string TAG = "X:" + typeof(DatePickerFragment).Name.ToUpper();

        /// <summary>
        /// Completed at most once. TrySetResult ignores later calls, so whichever of OnDateSet,
        /// Dismiss or OnCancel comes first sets the result.
        /// </summary>
        readonly TaskCompletionSource<Nullable<DateTime>> source;

        public Task<Nullable<DateTime>> Task
        {
            get { return source.Task; }
        }

        public DatePickerDialogFragment()
        {
            this.source = new TaskCompletionSource<Nullable<DateTime>>();
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            DateTime currently = DateTime.Now;
            // DatePickerDialog months are zero-based, so March (3) is passed as 2.
            DatePickerDialog dialog = new DatePickerDialog(this.Activity, this, currently.Year, currently.Month - 1, currently.Day);
            // Limit is the start of tomorrow, given in milliseconds as required by MaxDate.
            dialog.DatePicker.MaxDate = GetTotalMillisecound(DateTime.Today.AddDays(1));
            return dialog;
        }

        public void OnDateSet(DatePicker view, int year, int monthOfYear, int dayOfMonth)
        {
            // Converts the zero-based month back, so 2 becomes March (3).
            DateTime selectedDate = new DateTime(year, monthOfYear + 1, dayOfMonth);
            this.source.TrySetResult(selectedDate);

        }

        private long GetTotalMillisecound(DateTime date)
        {
            var dt1970 = new DateTime(1970, 1, 1);
            // The local DateTime is subtracted without any time-zone conversion, and the cast
            // truncates fractional milliseconds.
            var miliseconds = (date - dt1970).TotalMilliseconds;
            return (long)miliseconds;
        }

        public override void Dismiss()
        {
            // After a date has been set this has no effect, because the Task is already complete.
            this.source.TrySetResult(null);
            base.Dismiss();
        }

        public override void OnCancel(IDialogInterface dialog)
        {
            this.source.TrySetResult(null);
            base.OnCancel(dialog);
        }
    }
}
