// Stands in for Xamarin.Essentials on a device: the kind of device, a phone.
namespace Xamarin.Essentials
{
    public static class DeviceInfo
    {
        public static DeviceIdiom Idiom => DeviceIdiom.Phone;
    }

    public enum DeviceIdiom
    {
        Phone,
        Tablet
    }
}
