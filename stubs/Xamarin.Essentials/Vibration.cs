// Stands in for Xamarin.Essentials on a device: vibration, which this device does not feel.
using System;

namespace Xamarin.Essentials
{
    public static class Vibration
    {
        public static void Vibrate()
        {
        }
    }

    // Thrown where a device lacks a feature; callers catch it.
    public class FeatureNotSupportedException : NotSupportedException
    {
    }
}
