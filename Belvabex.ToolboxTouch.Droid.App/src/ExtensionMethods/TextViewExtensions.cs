using Android.Graphics;
using Android.Widget;
using AndroidX.Core.Content.Resources;

namespace Belvabex.ToolboxTouch.Droid.App.ExtensionMethods
{
    public static class TextViewExtensions
    {
        /// <summary>
        /// Applies the app font while keeping the requested style, such as bold.
        /// </summary>
        public static void SetAppBaseFont(this TextView textView, TypefaceStyle style)
        {
            textView.SetTypeface(ResourcesCompat.GetFont(textView.Context, Resource.Font.oflira), style);
        }
    }
}
