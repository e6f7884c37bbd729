// Stand-in for Android.Content, Android.Content.PM and Android.Content.Res (Android SDK). A Context
// hands out plain services (input method, layout inflater, USB, Bluetooth: no device), its Assets read
// files from the app's Assets folder on disk, its Resources answer by resource name (strings give their
// name, colors a plain black), intents carry their extras, and broadcasts reach the registered receivers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;

namespace Android.Content
{
    public class Context : Java.Lang.Object
    {
        public const string InputMethodService = "input_method";
        public const string LayoutInflaterService = "layout_inflater";
        public const string ActivityService = "activity";
        public const string UsbService = "usb";
        public const string BluetoothService = "bluetooth";

        private readonly Dictionary<string, Java.Lang.Object> services = new Dictionary<string, Java.Lang.Object>();

        public Context() { }

        protected Context(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public virtual Context ApplicationContext => Android.App.Application.Context;

        public virtual Resources Resources => Resources.Shared;

        public virtual AssetManager Assets => AssetManager.Shared;

        public virtual string PackageName => Android.App.Application.PackageNameValue;

        public virtual ApplicationInfo ApplicationInfo => new ApplicationInfo { PackageName = PackageName };

        public virtual PackageManager PackageManager => PackageManager.Shared;

        public virtual ContentResolver ContentResolver => ContentResolver.Shared;

        public string GetString(int resId) => Resources.GetString(resId);

        public virtual Java.Lang.Object GetSystemService(string name)
        {
            if (name == null) return null;
            if (!services.TryGetValue(name, out var service))
            {
                service = CreateSystemService(name);
                if (service != null) services[name] = service;
            }
            return service;
        }

        private Java.Lang.Object CreateSystemService(string name)
        {
            switch (name)
            {
                case InputMethodService: return new Android.Views.InputMethods.InputMethodManager();
                case LayoutInflaterService: return new Android.Views.LayoutInflater(this);
                case ActivityService: return new Android.App.ActivityManager();
                case UsbService: return new Android.Hardware.Usb.UsbManager();
                case BluetoothService: return new Android.Bluetooth.BluetoothManager();
                default: return null;
            }
        }

        public virtual void StartActivity(Intent intent) => Android.App.ActivityThread.StartActivity(this, intent, -1);

        /// <summary>Delivers the intent to every receiver registered for its action, at once.</summary>
        public virtual void SendBroadcast(Intent intent) => BroadcastRegistry.Send(this, intent);

        public virtual Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
        {
            BroadcastRegistry.Register(receiver, filter);
            // The stub always returns null, but Android returns the current sticky broadcast that
            // matches the filter, so a caller reading state such as battery status from this
            // return value gets nothing here.
            return null;
        }

        /// <summary>
        /// Android throws IllegalArgumentException when the receiver is not registered, but this
        /// stub removes nothing and returns quietly.
        /// </summary>
        public virtual void UnregisterReceiver(BroadcastReceiver receiver) => BroadcastRegistry.Unregister(receiver);

        /// <summary>The app's private folder for the given type under the shared storage root.</summary>
        public virtual Java.IO.File GetExternalFilesDir(string type) =>
            new Java.IO.File(Path.Combine(Android.OS.Environment.Root, "Android", "data", PackageName, "files", type ?? string.Empty));
    }

    public class ContextWrapper : Context
    {
        public ContextWrapper(Context baseContext) { BaseContext = baseContext; }

        protected ContextWrapper(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public Context BaseContext { get; private set; }

        protected void AttachBaseContext(Context baseContext) => BaseContext = baseContext;
    }

    internal static class BroadcastRegistry
    {
        private static readonly List<(BroadcastReceiver Receiver, IntentFilter Filter)> registrations =
            new List<(BroadcastReceiver, IntentFilter)>();

        public static void Register(BroadcastReceiver receiver, IntentFilter filter)
        {
            if (receiver == null) return;
            lock (registrations) registrations.Add((receiver, filter));
        }

        public static void Unregister(BroadcastReceiver receiver)
        {
            lock (registrations) registrations.RemoveAll(r => r.Receiver == receiver);
        }

        public static void Send(Context context, Intent intent)
        {
            List<BroadcastReceiver> targets;
            lock (registrations)
                targets = registrations.Where(r => r.Filter == null || r.Filter.HasAction(intent?.Action))
                    .Select(r => r.Receiver).Distinct().ToList();
            // Each receiver's OnReceive runs synchronously on the calling thread before
            // SendBroadcast returns, whereas Android queues the broadcast and calls OnReceive
            // later on the app's main thread.
            foreach (var receiver in targets) receiver.OnReceive(context, intent);
        }
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        protected BroadcastReceiver() { }

        protected BroadcastReceiver(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public abstract void OnReceive(Context context, Intent intent);
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions) { Actions = actions; }

        public string[] Actions { get; }

        public string[] Categories { get; set; }

        public int Priority { get; set; }
    }

    public class IntentFilter : Java.Lang.Object
    {
        private readonly List<string> actions = new List<string>();

        public IntentFilter() { }

        public IntentFilter(string action) { AddAction(action); }

        public void AddAction(string action)
        {
            if (action != null && !actions.Contains(action)) actions.Add(action);
        }

        public bool HasAction(string action) => action != null && actions.Contains(action);

    }

    [Flags]
    public enum ActivityFlags
    {
        GrantReadUriPermission = 1,
        GrantWriteUriPermission = 2,
        NoAnimation = 65536,
        NewTask = 268435456,
        ClearTop = 67108864,
        SingleTop = 536870912,
        ClearTask = 32768,
    }

    public class ComponentName : Java.Lang.Object
    {
        public ComponentName(string packageName, string className)
        {
            PackageName = packageName;
            ClassName = className;
        }

        public string PackageName { get; }

        public string ClassName { get; }
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionSendto = "android.intent.action.SENDTO";
        public const string ActionGetContent = "android.intent.action.GET_CONTENT";
        public const string ActionChooser = "android.intent.action.CHOOSER";
        public const string ActionMediaScannerScanFile = "android.intent.action.MEDIA_SCANNER_SCAN_FILE";
        public const string ExtraTitle = "android.intent.extra.TITLE";

        public Intent() { }

        public Intent(string action) { Action = action; }

        public Intent(Context packageContext, Type type)
        {
            ComponentType = type;
            Component = new ComponentName(packageContext?.PackageName, type?.FullName);
        }

        public Intent(Intent other)
        {
            if (other == null) return;
            Action = other.Action;
            Data = other.Data;
            Type = other.Type;
            Flags = other.Flags;
            Component = other.Component;
            ComponentType = other.ComponentType;
            Extras = other.Extras == null ? null : new Bundle(other.Extras);
        }

        public string Action { get; set; }

        public Android.Net.Uri Data { get; set; }

        public string Type { get; set; }

        public ActivityFlags Flags { get; set; }

        public ComponentName Component { get; set; }

        /// <summary>The activity class this intent names, when it was made with (Context, Type).</summary>
        public Type ComponentType { get; set; }

        public Bundle Extras { get; private set; }

        public Intent SetAction(string action) { Action = action; return this; }

        public Intent SetData(Android.Net.Uri data) { Data = data; return this; }

        public Intent SetType(string type) { Type = type; return this; }

        public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }

        public Intent PutExtra(string name, string value) { (Extras ??= new Bundle()).PutString(name, value); return this; }

        public Intent PutExtra(string name, bool value) { (Extras ??= new Bundle()).PutBoolean(name, value); return this; }

        public Intent PutExtra(string name, IParcelable value) { (Extras ??= new Bundle()).PutParcelable(name, value); return this; }

        public string GetStringExtra(string name) => Extras?.GetString(name);

        public bool GetBooleanExtra(string name, bool defaultValue) => Extras?.GetBoolean(name, defaultValue) ?? defaultValue;

        public Java.Lang.Object GetParcelableExtra(string name) => Extras?.GetParcelable(name) as Java.Lang.Object;

        /// <summary>The activity of this app that handles the intent; outside apps are not installed here.</summary>
        public ComponentName ResolveActivity(PackageManager packageManager) =>
            packageManager?.QueryIntentActivities(this, PackageInfoFlags.MatchDefaultOnly).Count > 0 ? Component : null;

        public static Intent CreateChooser(Intent target, string title)
        {
            var chooser = new Intent(ActionChooser);
            chooser.Target = target;
            chooser.PutExtra(ExtraTitle, title);
            return chooser;
        }

        /// <summary>The intent a chooser offers to pick a handler for.</summary>
        public Intent Target { get; private set; }
    }

    public class ActivityNotFoundException : Java.Lang.RuntimeException
    {
        public ActivityNotFoundException() { }

        public ActivityNotFoundException(string message) : base(message) { }
    }

    public class ContentResolver : Java.Lang.Object
    {
        internal static ContentResolver Shared { get; } = new ContentResolver();

        /// <summary>No content providers on the host: every query finds nothing.</summary>
        public Android.Database.ICursor Query(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder) => null;
    }

    public interface IDialogInterface : IJavaObject
    {
        void Cancel();

        void Dismiss();
    }

    public interface IDialogInterfaceOnClickListener : IJavaObject
    {
        void OnClick(IDialogInterface dialog, int which);
    }

    public interface IDialogInterfaceOnDismissListener : IJavaObject
    {
        void OnDismiss(IDialogInterface dialog);
    }

    public enum DialogButtonType
    {
        Positive = -1,
        Negative = -2,
        Neutral = -3,
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which) { Which = which; }

        public int Which { get; }
    }
}

namespace Android.Database
{
    public interface ICursor : IDisposable
    {
        int Count { get; }

        bool MoveToFirst();

        int GetColumnIndex(string columnName);

        string GetString(int columnIndex);

        void Close();
    }
}

namespace Android.Content.PM
{
    public enum Permission
    {
        Denied = -1,
        Granted = 0,
    }

    [Flags]
    public enum ConfigChanges
    {
        Orientation = 128,
        ScreenSize = 1024,
        UiMode = 512,
        ScreenLayout = 256,
        Keyboard = 16,
        KeyboardHidden = 32,
        Locale = 4,
        SmallestScreenSize = 2048,
    }

    public enum ScreenOrientation
    {
        Unspecified = -1,
        Landscape = 0,
        Portrait = 1,
        User = 2,
        Behind = 3,
        Sensor = 4,
        FullSensor = 10,
    }

    public enum LaunchMode
    {
        Multiple = 0,
        SingleTop = 1,
        SingleTask = 2,
        SingleInstance = 3,
    }

    [Flags]
    public enum PackageInfoFlags
    {
        MatchDefaultOnly = 65536,
    }

    public class ApplicationInfo : Java.Lang.Object
    {
        public string PackageName { get; set; }
    }

    public class ResolveInfo : Java.Lang.Object
    {
        public ActivityInfo ActivityInfo { get; set; }
    }

    public class ActivityInfo : Java.Lang.Object
    {
        public string Name { get; set; }
    }

    public class PackageManager : Java.Lang.Object
    {
        internal static PackageManager Shared { get; } = new PackageManager();

        /// <summary>Only this app's own activities are installed: an intent naming one of them resolves.</summary>
        public IList<ResolveInfo> QueryIntentActivities(Android.Content.Intent intent, PackageInfoFlags flags)
        {
            var list = new List<ResolveInfo>();
            if (intent?.ComponentType != null)
                list.Add(new ResolveInfo { ActivityInfo = new ActivityInfo { Name = intent.ComponentType.FullName } });
            return list;
        }
    }
}

namespace Android.Content.Res
{
    public enum Orientation
    {
        Undefined = 0,
        Portrait = 1,
        Landscape = 2,
    }

    public class Configuration : Java.Lang.Object
    {
        /// <summary>
        /// The stub always reports portrait and never changes it, whereas Android reports the
        /// device's current orientation.
        /// </summary>
        public Orientation Orientation { get; set; } = Orientation.Portrait;

        public Android.OS.LocaleList Locales => Android.OS.LocaleList.Default;
    }

    public class ColorStateList : Java.Lang.Object
    {
        private ColorStateList(Android.Graphics.Color color) { DefaultColor = color; }

        public Android.Graphics.Color DefaultColor { get; }

        public static ColorStateList ValueOf(Android.Graphics.Color color) => new ColorStateList(color);
    }

    /// <summary>The app's resources, answered by name: the app's generated Resource class (found by
    /// reflection, or set through ResourceClass) maps an id to its kind and name.</summary>
    public class Resources : Java.Lang.Object
    {
        internal static Resources Shared { get; } = new Resources();

        /// <summary>The color every color resource stands for.</summary>
        public const string PlainColor = "#FF000000";

        private static Dictionary<int, (string Kind, string Name)> names;

        /// <summary>The app's generated Resource class (nested Id, String, Color, ... classes of int constants).</summary>
        public static Type ResourceClass { get; set; }

        public static Resources System => Shared;

        public Configuration Configuration { get; } = new Configuration();

        public Android.Util.DisplayMetrics DisplayMetrics { get; } = new Android.Util.DisplayMetrics();

        /// <summary>The kind ("String", "Color", "Drawable", ...) and name of a resource id, or null.</summary>
        public static (string Kind, string Name)? Describe(int id)
        {
            var map = names ??= BuildNames();
            return map.TryGetValue(id, out var entry) ? entry : null;
        }

        private static Dictionary<int, (string, string)> BuildNames()
        {
            var map = new Dictionary<int, (string, string)>();
            var resourceClass = ResourceClass ?? FindResourceClass();
            if (resourceClass == null) return map;
            foreach (var nested in resourceClass.GetNestedTypes())
                foreach (var field in nested.GetFields(BindingFlags.Public | BindingFlags.Static))
                    if (field.FieldType == typeof(int) && field.GetValue(null) is int value && !map.ContainsKey(value))
                        map[value] = (nested.Name, field.Name);
            return map;
        }

        private static Type FindResourceClass() =>
            AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => a != typeof(Resources).Assembly && !a.IsDynamic)
                .SelectMany(a =>
                {
                    try { return a.GetTypes(); }
                    catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); }
                })
                .FirstOrDefault(t => t.Name == "Resource" && t.GetNestedType("Id") != null && t.GetNestedType("Layout") != null);

        /// <summary>A color resource gives the plain color; any other resource gives its name.</summary>
        public string GetString(int id)
        {
            var entry = Describe(id);
            // An id that is not found gives an empty string in this stub, unlike Android, which
            // throws Resources.NotFoundException.
            if (entry == null) return string.Empty;
            return entry.Value.Kind == "Color" ? PlainColor : entry.Value.Name;
        }

        public string GetString(int id, params object[] formatArgs) => string.Format(GetString(id), formatArgs);

        /// <summary>
        /// The id and theme are ignored, so every id, including an unknown one, gives opaque black;
        /// Android returns the real color and throws Resources.NotFoundException for an id it does
        /// not know.
        /// </summary>
        public int GetColor(int id, Theme theme) => Android.Graphics.Color.ParseColor(PlainColor);

        public Android.Graphics.Drawables.Drawable GetDrawable(int id, Theme theme) => new Android.Graphics.Drawables.ResourceDrawable(id);

        public class Theme : Java.Lang.Object { }
    }

    /// <summary>Reads asset files from the app's Assets folder (Application.AssetsPath).</summary>
    public class AssetManager : Java.Lang.Object
    {
        internal static AssetManager Shared { get; } = new AssetManager();

        private static string Root => Android.App.Application.AssetsPath ?? string.Empty;

        public Stream Open(string fileName)
        {
            var path = Path.Combine(Root, fileName ?? string.Empty);
            if (!File.Exists(path)) throw new Java.IO.FileNotFoundException(fileName);
            return File.OpenRead(path);
        }

        /// <summary>File and folder names directly inside the given asset folder (empty when none).</summary>
        public string[] List(string path)
        {
            var folder = Path.Combine(Root, path ?? string.Empty);
            if (!Directory.Exists(folder)) return new string[0];
            return Directory.EnumerateFileSystemEntries(folder).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal).ToArray();
        }
    }
}

namespace Android.OS
{
    public class LocaleList : Java.Lang.Object
    {
        internal static LocaleList Default => new LocaleList(Java.Util.Locale.Default);

        private readonly Java.Util.Locale[] locales;

        public LocaleList(params Java.Util.Locale[] locales) { this.locales = locales ?? new Java.Util.Locale[0]; }

        public int Size() => locales.Length;

        public Java.Util.Locale Get(int index) => index >= 0 && index < locales.Length ? locales[index] : null;
    }
}
