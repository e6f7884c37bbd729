/*
 * Two plain data holders for mismatch figures. MismatchTable uses auto-properties for a pressure
 * unit, label, sequence and value. MisMatchChatData keeps the same label, sequence and value in
 * backing fields, beside a record count and a percentage.
 */
using Belvabex.ToolboxTouch.Domain.Helpers;
using SQLite;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class MismatchTable
    {
        public int PressureUnit { get; set; }
        public string Label { get; set; }
        public int Sequence { get; set; }
        public int Value { get; set; }
    }

    public class MisMatchChatData
    {
        private string _label;
        public string Label {
            get { return _label; }
            set
            {
                _label = value;
            }}

        private int _sequence;
        public int Sequence
        {
            get { return _sequence; }
            set
            {
                _sequence = value;
            }
        }

        private int _value;
        public int Value
        {
            get { return _value; }
            set
            {
                _value = value;
            }
        }

        private int _totalCount;
        public int TotalRecordCount
        {
            get { return _totalCount; }
            set
            {
                _totalCount = value;
            }
        }

        /// <summary>
        /// The percentage is stored as given and is not computed from Value and TotalRecordCount.
        /// Being decimal, it needs an explicit cast to mix with the double percentages of the other
        /// chart rows.
        /// </summary>
        private decimal _percentage;
        public decimal Percentage
        {
            get { return _percentage; }
            set
            {
                _percentage = value;
            }
        }
    }
}
