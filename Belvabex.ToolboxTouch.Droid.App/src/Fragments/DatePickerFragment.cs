/*
 * Shows an Android date picker dialog and passes the chosen date to a callback. A factory builds
 * the fragment with the callback and an optional start date, date limits or a no-future-dates
 * flag. OnCreateDialog turns these into the dialog's start value and its millisecond Min/Max
 * limits. OnDateSet, which the dialog calls when a date is confirmed, converts the picker's
 * zero-based month back into a DateTime.
 */
namespace Belvabex.ToolboxTouch.Droid.App.Fragments
{
    using System;

    using Android.App;
    using Android.OS;

    using Java.Lang;

    public class DatePickerFragment : DialogFragment, DatePickerDialog.IOnDateSetListener
    {
        public static readonly string TAG = "X:" + typeof(DatePickerFragment).Name.ToUpper();

        /// <summary>
        /// Starts as a no-op so OnDateSet can call it even on an instance no factory set up; each
        /// factory replaces it with the given callback.
        /// </summary>
        private Action<DateTime> _dateSelectedHandler = delegate { };

        private DateTime? minDate;

        private DateTime? maxDate;

        private DateTime? selectedDate;

        /// <summary>
        /// Static, so it is shared by every instance and keeps the last value any factory set; the
        /// min/max factory clears it.
        /// </summary>
        public static bool _isLimitFutureDate = false;

        public static DatePickerFragment NewInstance(Action<DateTime> onDateSelected, bool isLimitFutureDate)
        {
            var frag = new DatePickerFragment();
            frag._dateSelectedHandler = onDateSelected;
            _isLimitFutureDate = isLimitFutureDate;
            return frag;
        }

        public static DatePickerFragment NewInstance(Action<DateTime> onDateSelected, DateTime? minDate, DateTime? maxDate)
        {
            var frag = new DatePickerFragment();
            frag._dateSelectedHandler = onDateSelected;
            frag.minDate = minDate;
            frag.maxDate = maxDate;
            _isLimitFutureDate = false;
            return frag;
        }

        public static DatePickerFragment NewInstance(Action<DateTime> onDateSelected, DateTime? selectedDate, bool isLimitFutureDate)
        {
            var frag = new DatePickerFragment();
            frag._dateSelectedHandler = onDateSelected;
            frag.selectedDate = selectedDate;
            _isLimitFutureDate = isLimitFutureDate;
            return frag;
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            // Falls back to the current time when no date was given. Android months are
            // zero-based, so 15 March is passed as month 2.
            DateTime selected_Date = selectedDate.HasValue ? selectedDate.Value : DateTime.Now;
            var dialog = new DatePickerDialog(Activity, this, selected_Date.Year, selected_Date.Month - 1, selected_Date.Day);
            if (_isLimitFutureDate)
            {
                var date = new Java.Util.Date();
                dialog.DatePicker.MaxDate = date.Time;
            }
            // Set after the no-future-dates cap, so an explicit maxDate replaces that cap.
            if (maxDate.HasValue)
            {
                dialog.DatePicker.MaxDate = GetTotalMillisecound(maxDate.Value);
            }
            if (minDate.HasValue)
            {
                dialog.DatePicker.MinDate = GetTotalMillisecound(minDate.Value);
            }
            return dialog;
        }

        public void OnDateSet(Android.Widget.DatePicker view, int year, int monthOfYear, int dayOfMonth)
        {
            // Adds one back to the zero-based month, so month 2 becomes March.
            var selectedDate = new DateTime(year, monthOfYear + 1, dayOfMonth);
            _dateSelectedHandler(selectedDate);
        }

        /// <summary>
        /// Counts milliseconds from 1970-01-01 using the DateTime as given, with no time zone
        /// conversion; for example, 1970-01-02 gives 86,400,000.
        /// </summary>
        private long GetTotalMillisecound(DateTime date)
        {
            var date1970 = new DateTime(1970, 1, 1);
            return (long)(date - date1970).TotalMilliseconds;
        }
    }
}
