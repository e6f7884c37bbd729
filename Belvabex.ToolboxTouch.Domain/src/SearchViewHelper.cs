/*
 * List item for a searchable picker. Value is both the shown text and the sort key. The other
 * strings, the selection flags, the signal image and the nullable RSSI are extra display data, and
 * BackgroundColor is an int kept in a private field.
 */
using System;
using Belvabex.ToolboxTouch.Domain.Model.Interfaces;

namespace Belvabex.ToolboxTouch.Domain
{
    public class SearchViewHelper : IComparable, IHasValue
    {
        public SearchViewHelper() {}
        private int _background;
        public int? Id { get; set; }
        public string Key { get; set; }
        public string AdditionalKey { get; set; }
        public string Value { get; set; }
        public string SecondValue { get; set; }
        public string ThirdValue { get; set; }
        public bool IsSelected { get; set; }
        public bool IsMultipleOption { get; set; }
        public string SignalImageUrl { get; set; }
        public int? RSSI { get; set; }

        public int BackgroundColor
        {
            get
            {
                return _background;
            }
            set { _background = value; }
        }

        /// <summary>
        /// Uses string.CompareTo, so ordering is culture-sensitive and a null Value on the other
        /// item sorts first. obj must be a SearchViewHelper and this Value non-null, or the cast or
        /// the call throws.
        /// </summary>
        public int CompareTo(object obj)
        {
            return this.Value.CompareTo(((SearchViewHelper)obj).Value);
        }
    }
}
