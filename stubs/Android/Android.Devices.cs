// Device stand-in for the device services of the Android SDK: Android.Hardware.Usb and Android.Bluetooth
// are a plain device: a USB port where a device can be plugged in (permission asked of the user, who
// grants it; the connection's transfers go to the device, see Android.Devices.Links.cs), and a Bluetooth
// adapter that is off until switched on, knows the devices bonded to it and finds the devices in range by
// discovery (broadcast as ACTION_FOUND). What is plugged in or in range is placed there by a pretend
// device (Android.Devices.Pretend.cs). Android.Provider gives plain settings and no media,
// Android.Media reads no EXIF data, and Android.Renderscripts copies a bitmap unchanged instead of blurring it.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;

namespace Android.Hardware.Usb
{
    public partial class UsbDevice : Java.Lang.Object, Android.OS.IParcelable
    {
        public string DeviceName { get; set; }

        public string ProductName { get; set; }

        public int VendorId { get; set; }

        public int ProductId { get; set; }
    }

    /// <summary>The device's USB port: what is plugged in, and the user's answer to a permission request (granted).</summary>
    public class UsbManager : Java.Lang.Object
    {
        public const string ActionUsbDeviceAttached = "android.hardware.usb.action.USB_DEVICE_ATTACHED";
        public const string ActionUsbDeviceDetached = "android.hardware.usb.action.USB_DEVICE_DETACHED";
        public const string ExtraDevice = "device";
        public const string ExtraPermissionGranted = "permission";

        static readonly Dictionary<string, UsbDevice> attached = new Dictionary<string, UsbDevice>();
        static readonly HashSet<UsbDevice> granted = new HashSet<UsbDevice>();

        public IDictionary<string, UsbDevice> DeviceList
        {
            get { lock (attached) return new Dictionary<string, UsbDevice>(attached); }
        }

        public bool HasPermission(UsbDevice device)
        {
            lock (attached) return granted.Contains(device);
        }

        /// <summary>The user grants access to a plugged-in device; the answer comes by the pending intent's broadcast.</summary>
        public void RequestPermission(UsbDevice device, Android.App.PendingIntent pi)
        {
            bool answer;
            lock (attached)
            {
                answer = device != null && attached.ContainsValue(device);
                if (answer) granted.Add(device);
            }
            if (pi?.Intent == null) return;
            var intent = new Intent(pi.Intent);
            intent.PutExtra(ExtraDevice, device);
            intent.PutExtra(ExtraPermissionGranted, answer);
            Android.App.Application.Context.SendBroadcast(intent);
        }

        /// <summary>A connection to a plugged-in device the app may use; null otherwise.</summary>
        public UsbDeviceConnection OpenDevice(UsbDevice device) =>
            HasPermission(device) && IsAttached(device) ? new UsbDeviceConnection(device) : null;

        internal static bool IsAttached(UsbDevice device)
        {
            lock (attached) return attached.ContainsValue(device);
        }

        /// <summary>Plugs the device in (or pulls it out) and broadcasts it, as the system does.</summary>
        internal static void Plug(UsbDevice device, bool plugIn)
        {
            lock (attached)
            {
                if (plugIn) attached[device.DeviceName] = device;
                else { attached.Remove(device.DeviceName); granted.Remove(device); }
            }
            var intent = new Intent(plugIn ? ActionUsbDeviceAttached : ActionUsbDeviceDetached);
            intent.PutExtra(ExtraDevice, device);
            Android.App.Application.Context.SendBroadcast(intent);
        }
    }
}

namespace Android.Bluetooth
{
    public partial class BluetoothDevice : Java.Lang.Object, Android.OS.IParcelable
    {
        public const string ActionFound = "android.bluetooth.device.action.FOUND";
        public const string ExtraDevice = "android.bluetooth.device.extra.DEVICE";

        public string Name { get; set; }

        public string Address { get; set; }
    }

    /// <summary>The device's adapter: off until switched on; it knows its bonded devices and finds those in range.</summary>
    public class BluetoothAdapter : Java.Lang.Object
    {
        public const string ActionDiscoveryStarted = "android.bluetooth.adapter.action.DISCOVERY_STARTED";
        public const string ActionDiscoveryFinished = "android.bluetooth.adapter.action.DISCOVERY_FINISHED";
        public const string ActionRequestEnable = "android.bluetooth.adapter.action.REQUEST_ENABLE";

        readonly List<BluetoothDevice> inRange = new List<BluetoothDevice>();

        public static BluetoothAdapter DefaultAdapter { get; } = new BluetoothAdapter();

        public bool IsEnabled { get; private set; }

        public bool IsDiscovering { get; private set; }

        public ICollection<BluetoothDevice> BondedDevices { get; } = new List<BluetoothDevice>();

        /// <summary>Switches Bluetooth on (as the user does in the device's settings).</summary>
        public bool Enable() => IsEnabled = true;

        public bool Disable()
        {
            IsEnabled = false;
            return true;
        }

        /// <summary>Broadcasts the start, each device in range (ACTION_FOUND with the device) and the end of a scan.</summary>
        public bool StartDiscovery()
        {
            if (!IsEnabled) return false;
            IsDiscovering = true;
            var context = Android.App.Application.Context;
            context.SendBroadcast(new Intent(ActionDiscoveryStarted));
            foreach (var device in InRange)
            {
                if (!IsDiscovering) break;
                context.SendBroadcast(new Intent(BluetoothDevice.ActionFound).PutExtra(BluetoothDevice.ExtraDevice, device));
            }
            IsDiscovering = false;
            context.SendBroadcast(new Intent(ActionDiscoveryFinished));
            return true;
        }

        public bool CancelDiscovery()
        {
            IsDiscovering = false;
            return true;
        }

        internal IReadOnlyList<BluetoothDevice> InRange
        {
            get { lock (inRange) return inRange.ToList(); }
        }

        /// <summary>A device comes into range (or leaves it).</summary>
        internal void SetInRange(BluetoothDevice device, bool isInRange)
        {
            lock (inRange)
            {
                inRange.Remove(device);
                if (isInRange) inRange.Add(device);
            }
        }
    }

    public class BluetoothManager : Java.Lang.Object
    {
        public BluetoothAdapter Adapter => BluetoothAdapter.DefaultAdapter;
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        public const string ActionApplicationDetailsSettings = "android.settings.APPLICATION_DETAILS_SETTINGS";

        public static class Secure
        {
            public const string AndroidId = "android_id";
            public const string DefaultInputMethod = "default_input_method";

            /// <summary>The device's secure settings; the host may set them. Unknown names give null.</summary>
            public static IDictionary<string, string> Values { get; } = new Dictionary<string, string>
            {
                [AndroidId] = "0000000000000000",
            };

            public static string GetString(ContentResolver resolver, string name) =>
                name != null && Values.TryGetValue(name, out var value) ? value : null;
        }
    }

    public static class MediaStore
    {
        public const string ActionImageCapture = "android.media.action.IMAGE_CAPTURE";
        public const string ExtraOutput = "output";

        public static class Images
        {
            public static class Media
            {
                public static Android.Net.Uri ExternalContentUri { get; } = Android.Net.Uri.Parse("content://media/external/images/media");

                public static class InterfaceConsts
                {
                    public const string Id = "_id";
                    public const string Data = "_data";
                }
            }
        }
    }

    public static class DocumentsContract
    {
        /// <summary>True for a content URI whose path is document/{id} or tree/{id}/document/{id}.</summary>
        public static bool IsDocumentUri(Context context, Android.Net.Uri uri)
        {
            var text = uri?.ToString() ?? string.Empty;
            if (!text.StartsWith("content://")) return false;
            var segments = text.Substring("content://".Length).Split('/');
            return (segments.Length == 3 && segments[1] == "document")
                || (segments.Length == 5 && segments[1] == "tree" && segments[3] == "document");
        }

        /// <summary>The last path segment of a document URI.</summary>
        public static string GetDocumentId(Android.Net.Uri documentUri)
        {
            var text = documentUri?.ToString() ?? string.Empty;
            var slash = text.LastIndexOf('/');
            return System.Uri.UnescapeDataString(slash >= 0 ? text.Substring(slash + 1) : text);
        }
    }
}

namespace Android.Media
{
    /// <summary>Reads no EXIF data: every tag is absent.</summary>
    public class ExifInterface : Java.Lang.Object
    {
        public const string TagOrientation = "Orientation";

        public ExifInterface(string filename) { FileName = filename; }

        public string FileName { get; }

        public string GetAttribute(string tag) => null;
    }

    /// <summary>Plays nothing: the stand-in device has no speaker.</summary>
    public class MediaPlayer : Java.Lang.Object
    {
        public static MediaPlayer Create(Context context, int resid) => new MediaPlayer();

        public bool IsPlaying { get; private set; }

        public void Start() => IsPlaying = false;

        public void Release() { }
    }

    public static class ThumbnailUtils
    {
        public static Bitmap ExtractThumbnail(Bitmap source, int width, int height) =>
            source == null ? null : Bitmap.CreateScaledBitmap(source, width, height, true);
    }
}

namespace Android.Renderscripts
{
    public class RenderScript : Java.Lang.Object
    {
        public static RenderScript Create(Context context) => new RenderScript();

        public void Destroy() { }
    }

    public class Element : Java.Lang.Object
    {
        public static Element U8_4(RenderScript rs) => new Element();
    }

    public class Allocation : Java.Lang.Object
    {
        private Allocation(Bitmap bitmap) { Bitmap = bitmap; }

        internal Bitmap Bitmap { get; }

        internal Allocation Source { get; set; }

        public static Allocation CreateFromBitmap(RenderScript rs, Bitmap b) => new Allocation(b);

        public void CopyTo(Bitmap b) { }

        public void Destroy() { }
    }

    /// <summary>Blurs nothing: the output keeps the input's pixels.</summary>
    public class ScriptIntrinsicBlur : Java.Lang.Object
    {
        private Allocation input;

        public static ScriptIntrinsicBlur Create(RenderScript rs, Element e) => new ScriptIntrinsicBlur();

        public void SetRadius(float radius) { }

        public void Destroy() { }

        public void SetInput(Allocation ain) => input = ain;

        public void ForEach(Allocation aout)
        {
            if (aout != null) aout.Source = input;
        }
    }
}

namespace Android.Webkit
{
    public class WebSettings : Java.Lang.Object
    {
        public bool JavaScriptEnabled { get; set; }
    }

    /// <summary>Loads nothing; keeps the last URL asked for.</summary>
    public class WebView : Android.Widget.FrameLayout
    {
        public WebView(Context context) : base(context) { }

        public WebView(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs) { }

        public WebSettings Settings { get; } = new WebSettings();

        public string Url { get; private set; }

        public void LoadUrl(string url) => Url = url;
    }
}

namespace Android.Icu.Text
{
    public class DecimalFormatSymbols : Java.Lang.Object
    {
        private DecimalFormatSymbols(char decimalSeparator) { DecimalSeparator = decimalSeparator; }

        public char DecimalSeparator { get; }

        /// <summary>The locale's decimal mark, from .NET's culture data.</summary>
        public static DecimalFormatSymbols GetInstance(Java.Util.Locale locale)
        {
            var separator = '.';
            try
            {
                var culture = System.Globalization.CultureInfo.GetCultureInfo(locale?.ToLanguageTag() ?? string.Empty);
                separator = culture.NumberFormat.NumberDecimalSeparator[0];
            }
            catch (System.Globalization.CultureNotFoundException)
            {
            }
            return new DecimalFormatSymbols(separator);
        }
    }
}

// Namespaces the app imports without using anything from them.
namespace Android.Annotation { internal static class Placeholder { } }
namespace Android.Hardware.Display { internal static class Placeholder { } }
namespace Android.Nfc { internal static class Placeholder { } }
namespace Android.Print.Pdf { internal static class Placeholder { } }
namespace Android.Telephony { internal static class Placeholder { } }
namespace Android.Widget.Helpers { internal static class Placeholder { } }
