// Stand-in for Android.Net.Uri (Android SDK): a URI string with the parse, encode and file helpers
// the app calls.
using System;

namespace Android.Net
{
    public class Uri : Java.Lang.Object, Android.OS.IParcelable
    {
        private readonly string value;

        private Uri(string value) { this.value = value ?? string.Empty; }

        public string Scheme
        {
            get
            {
                var colon = value.IndexOf(':');
                return colon > 0 ? value.Substring(0, colon) : null;
            }
        }

        public string Path
        {
            get
            {
                if (value.StartsWith("file://", StringComparison.Ordinal)) return System.Uri.UnescapeDataString(value.Substring(7));
                return System.Uri.TryCreate(value, UriKind.Absolute, out var uri) ? uri.AbsolutePath : null;
            }
        }

        /// <summary>
        /// A null string gives an empty Uri here, unlike Android, which throws.
        /// </summary>
        public static Uri Parse(string uriString) => new Uri(uriString);

        public static Uri FromFile(Java.IO.File file) => new Uri("file://" + file.AbsolutePath);

        public static Uri FromParts(string scheme, string ssp, string fragment) =>
            new Uri(scheme + ":" + Encode(ssp) + (fragment == null ? string.Empty : "#" + Encode(fragment)));

        /// <summary>Percent-encodes everything except letters, digits and _-!.~'()*.</summary>
        public static string Encode(string s)
        {
            if (s == null) return null;
            var escaped = System.Uri.EscapeDataString(s);
            return escaped.Replace("%21", "!").Replace("%27", "'").Replace("%28", "(").Replace("%29", ")").Replace("%2A", "*");
        }

        public override string ToString() => value;
    }
}
