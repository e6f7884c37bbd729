// Stand-in for Android.OS (Android SDK): Bundle is a string-keyed property bag, Build reports a fixed
// SDK level, and Environment maps the public storage folders to folders under a settable root on disk.
using System;
using System.Collections.Generic;

namespace Android.OS
{
    public interface IBinder { }

    public class Binder : Java.Lang.Object, IBinder { }

    public interface IParcelable { }

    public class Bundle : Java.Lang.Object
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public Bundle() { }

        public Bundle(Bundle other)
        {
            if (other == null) return;
            foreach (var pair in other.values) values[pair.Key] = pair.Value;
        }

        public bool ContainsKey(string key) => values.ContainsKey(key);

        public void Remove(string key) => values.Remove(key);

        public void PutString(string key, string value) => values[key] = value;

        public string GetString(string key) => values.TryGetValue(key, out var v) ? v as string : null;

        public string GetString(string key, string defaultValue) => values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;

        public void PutBoolean(string key, bool value) => values[key] = value;

        public bool GetBoolean(string key, bool defaultValue = false) => values.TryGetValue(key, out var v) && v is bool b ? b : defaultValue;

        public void PutParcelable(string key, IParcelable value) => values[key] = value;

        public IParcelable GetParcelable(string key) => values.TryGetValue(key, out var v) ? v as IParcelable : null;

    }

    public enum BuildVersionCodes
    {
        Lollipop = 21,
        M = 23,
        N = 24,
        O = 26,
        P = 28,
        Q = 29,
        R = 30,
    }

    public static class Build
    {

        public static string Model { get; set; } = "host";

        public static class VERSION
        {
            /// <summary>The SDK level the stand-in reports; the host may change it.</summary>
            public static BuildVersionCodes SdkInt { get; set; } = BuildVersionCodes.R;

            public static string Release { get; set; } = "11";
        }
    }

    public static class Environment
    {
        public const string DirectoryPictures = "Pictures";

        /// <summary>Folder standing for the device's shared storage; settable by the host. By default a
        /// "sdcard" folder in the user's Personal folder.</summary>
        public static string ExternalStorageRoot { get; set; }

        internal static string Root => ExternalStorageRoot ?? System.IO.Path.Combine(
            System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "sdcard");

        /// <summary>The folder of the given type under the shared storage root (an absolute path is kept as it is).</summary>
        public static Java.IO.File GetExternalStoragePublicDirectory(string type) =>
            new Java.IO.File(System.IO.Path.Combine(Root, type ?? string.Empty));
    }

    public sealed class StrictMode
    {

        public static void SetVmPolicy(VmPolicy policy) { }

        public sealed class VmPolicy : Java.Lang.Object
        {
            private VmPolicy() { }

            public sealed class Builder : Java.Lang.Object
            {
                public VmPolicy Build() => new VmPolicy();
            }
        }
    }

}
