// Stand-in for Android.Text, Android.Text.Method and Android.Text.Style (Android SDK): input types,
// editable text, spans kept on a SpannableString, input filters and the digits key listener, which
// work on plain .NET strings.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Graphics;

namespace Android.Text
{
    [Flags]
    public enum InputTypes
    {
        Null = 0,
        ClassText = 1,
        ClassNumber = 2,
        ClassPhone = 3,
        ClassDatetime = 4,
        NumberFlagSigned = 4096,
        NumberFlagDecimal = 8192,
        TextFlagCapCharacters = 4096,
        TextFlagNoSuggestions = 524288,
        TextVariationPassword = 128,
    }

    public enum SpanTypes
    {
        InclusiveExclusive = 17,
        InclusiveInclusive = 18,
        ExclusiveExclusive = 33,
        ExclusiveInclusive = 34,
    }

    public interface ISpanned : Java.Lang.ICharSequence { }

    public interface IEditable : Java.Lang.ICharSequence { }

    public class Editable : Java.Lang.Object, IEditable
    {
        private readonly string text;

        private Editable(string text) { this.text = text ?? string.Empty; }

        internal static Editable From(string text) => new Editable(text);

        public int Length() => text.Length;

        public override string ToString() => text;
    }

    public class SpannableString : Java.Lang.Object, ISpanned
    {
        private readonly string text;
        private readonly List<(Java.Lang.Object Span, int Start, int End, SpanTypes Flags)> spans =
            new List<(Java.Lang.Object, int, int, SpanTypes)>();

        public SpannableString(string source) { text = source ?? string.Empty; }

        public int Length() => text.Length;

        /// <summary>
        /// Spans are stored without a range check, whereas Android throws IndexOutOfBoundsException
        /// when start or end falls outside the text or end comes before start.
        /// </summary>
        public void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags) => spans.Add((what, start, end, flags));

        /// <summary>
        /// Returns every span in the order it was set, with no range or type filter, unlike
        /// Android's getSpans(start, end, type).
        /// </summary>
        public Java.Lang.Object[] GetSpans() => spans.Select(s => s.Span).ToArray();

        public override string ToString() => text;
    }

    public class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(string text, int start, int before, int after)
        {
            Text = text;
            Start = start;
            BeforeCount = before;
            AfterCount = after;
        }

        public IEnumerable<char> Text { get; }

        public int Start { get; }

        public int BeforeCount { get; }

        public int AfterCount { get; }
    }

    public class AfterTextChangedEventArgs : EventArgs
    {
        public AfterTextChangedEventArgs(IEditable editable) { Editable = editable; }

        public IEditable Editable { get; }
    }

    public interface IInputFilter : Android.Runtime.IJavaObject
    {
        /// <summary>The replacement for source[start..end) put at dest[dstart..dend), or null to keep it.</summary
        Java.Lang.ICharSequence FilterFormatted(Java.Lang.ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend);
    }

    public class InputFilterAllCaps : Java.Lang.Object, IInputFilter
    {
        public Java.Lang.ICharSequence FilterFormatted(Java.Lang.ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend)
        {
            var part = source.ToString().Substring(start, end - start);
            var upper = part.ToUpperInvariant();
            return upper == part ? null : new Java.Lang.String(upper);
        }
    }

    public class InputFilterLengthFilter : Java.Lang.Object, IInputFilter
    {
        public InputFilterLengthFilter(int max) { Max = max; }

        public int Max { get; }

        public Java.Lang.ICharSequence FilterFormatted(Java.Lang.ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend)
        {
            var keep = Max - (dest.Length() - (dend - dstart));
            if (keep <= 0) return new Java.Lang.String(string.Empty);
            if (keep >= end - start) return null;
            // The cut falls at exactly keep characters here, whereas Android steps back one
            // character rather than split a surrogate pair.
            return new Java.Lang.String(source.ToString().Substring(start, keep));
        }
    }

    public static class TextUtils
    {
        public enum TruncateAt
        {
            Start = 0,
            Middle = 1,
            End = 2,
            Marquee = 3,
        }
    }
}

namespace Android.Text.Method
{
    public interface IKeyListener : Android.Runtime.IJavaObject
    {
        InputTypes InputType { get; }
    }

    /// <summary>Accepts digits and, when asked, a sign and the locale's decimal mark.</summary>
    public class DigitsKeyListener : Java.Lang.Object, IKeyListener
    {
        private readonly char[] accepted;

        public DigitsKeyListener(bool sign, bool @decimal) : this(null, sign, @decimal) { }

        public DigitsKeyListener(Java.Util.Locale locale, bool sign, bool @decimal)
        {
            Sign = sign;
            Decimal = @decimal;
            var chars = "0123456789".ToList();
            if (sign) chars.AddRange("-+");
            if (@decimal)
                chars.Add(locale == null ? '.' : Android.Icu.Text.DecimalFormatSymbols.GetInstance(locale).DecimalSeparator);
            accepted = chars.ToArray();
        }

        public bool Sign { get; }

        public bool Decimal { get; }

        public virtual InputTypes InputType
        {
            get
            {
                var type = InputTypes.ClassNumber;
                if (Sign) type |= InputTypes.NumberFlagSigned;
                if (Decimal) type |= InputTypes.NumberFlagDecimal;
                return type;
            }
        }

        protected virtual char[] GetAcceptedChars() => accepted;

        /// <summary>The characters of the text this listener lets through.</summary>
        public string Filter(string text)
        {
            var allowed = GetAcceptedChars();
            return new string((text ?? string.Empty).Where(c => allowed.Contains(c)).ToArray());
        }
    }
}

namespace Android.Text.Style
{
    public class AbsoluteSizeSpan : Java.Lang.Object
    {
        public AbsoluteSizeSpan(int size) { Size = size; }

        public int Size { get; }
    }

    public class ForegroundColorSpan : Java.Lang.Object
    {
        public ForegroundColorSpan(Color color) { ForegroundColor = color; }

        public Color ForegroundColor { get; }
    }

    public class MetricAffectingSpan : Java.Lang.Object { }
}
