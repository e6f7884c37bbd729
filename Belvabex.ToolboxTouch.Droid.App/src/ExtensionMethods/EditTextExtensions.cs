/*
 * Builds locale-aware digit key listeners so an EditText accepts numbers in the user's culture
 * format. A CultureInfo is turned into a Java Locale, cached by culture name. The listener
 * constructor is chosen by Android SDK level, and the listener is told whether the default
 * keyboard is a Samsung one.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using Android.OS;
using Android.Provider;
using Android.Text.Method;
using Android.Widget;
using AndroidX.Core.Util;
using Belvabex.ToolboxTouch.Droid.App.Implementations.KeyListener;
using Java.Lang.Reflect;
using Java.Util;

namespace Belvabex.ToolboxTouch.Droid.App.ExtensionMethods
{
    public static class EditTextExtensions
    {
        const string SAMSUNG_KEYBOARD_SAMSUNGKEYPAD = "com.sec.android.inputmethod";
        const string SAMSUNG_KEYBOARD_HONEYBOARD = "com.samsung.android.honeyboard";

        /// <summary>
        /// Static cache keyed by CultureInfo.Name and shared by all calls; entries are never
        /// removed.
        /// </summary>
        private static Dictionary<string, Locale> localeCache = new Dictionary<string, Locale>();

        public static void SetNumberDecimalInputType(this EditText editText, CultureInfo userCultureInfo)
        {
            // Always asks for a decimal-capable listener.
            editText.KeyListener = GetKeyListener(userCultureInfo, true);
        }

        public static IKeyListener GetKeyListener(CultureInfo cultureInfo, bool @decimal)
        {
            var currentLocale = GetLocale(cultureInfo);

            // From API level O the constructor that takes an extra false argument is used; older
            // levels use the three-argument constructor.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
            {
                return new CustomSamsungDigitsKeyListener(currentLocale, false, @decimal, IsSamsungKeyboard());
            }

            return new CustomSamsungDigitsKeyListener(currentLocale, @decimal, IsSamsungKeyboard());
        }

        private static Locale GetLocale(CultureInfo cultureInfo)
        {
            // A null culture falls back to en-us, whose Name "en-US" also becomes the language tag
            // and the cache key.
            if (cultureInfo == null)
            {
                cultureInfo = CultureInfo.GetCultureInfo("en-us");
            }

            Locale locale;

            // On a cache miss the Locale is built from the culture name as a BCP 47 tag and
            // stored. Repeated cultures reuse the same Locale instance.
            if (localeCache.ContainsKey(cultureInfo.Name))
            {
                localeCache.TryGetValue(cultureInfo.Name, out locale);
            }
            else
            {
                locale = Locale.ForLanguageTag(cultureInfo.Name);
                localeCache.TryAdd(cultureInfo.Name, locale);
            }

            return locale;
        }

        /// <summary>
        /// Reads the default input method id from the secure settings and matches either Samsung
        /// package name case-insensitively. A null or blank id yields false. The setting is read
        /// again on every call.
        /// </summary>
        private static bool IsSamsungKeyboard()
        {
            var comparison = StringComparison.OrdinalIgnoreCase;

            var defaultInputMethodKey = Settings.Secure.GetString(Android.App.Application.Context.ContentResolver, Settings.Secure.DefaultInputMethod);
            return !string.IsNullOrWhiteSpace(defaultInputMethodKey) &&
                (defaultInputMethodKey.Contains(SAMSUNG_KEYBOARD_SAMSUNGKEYPAD, comparison)
                || defaultInputMethodKey.Contains(SAMSUNG_KEYBOARD_HONEYBOARD, comparison));
        }
    }
}
