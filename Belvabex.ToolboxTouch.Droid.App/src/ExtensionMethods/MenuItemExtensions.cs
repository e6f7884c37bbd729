/*
 * Gives a menu item an icon drawn as text in a font resource, sized to 22 dp, and returns the item
 * for chaining.
 */
using Android.Content;
using Android.Graphics.Drawables;
using Android.Views;
using Belvabex.ToolboxTouch.Droid.App.Controls;
using AndroidX.Core.Content.Resources;

namespace Belvabex.ToolboxTouch.Droid.App.ExtensionMethods
{
    public static class MenuItemExtensions
    {
        public static IMenuItem SetIconDrawable(
            this IMenuItem self, 
            Context context, 
            string iconText,
            int fontFaceID)
        {
            // The font is resolved through ResourcesCompat from the caller's context and passed
            // straight into the IconDrawable.
            var iconFont = ResourcesCompat.GetFont(context, fontFaceID);
            
            var iconDrawable = new IconDrawable(
                    context,
                    iconText,
                    iconFont)
                .SizeDp(22);

            self.SetIcon(iconDrawable);
            return self;
        }
    }
}
