using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;

using Belvabex.Common.App.Core.Colors;
using Belvabex.ToolboxTouch.Droid.App.Helper;

namespace Belvabex.ToolboxTouch.Droid.App.Controls
{
	/// <summary>
	/// A drawable that draws one glyph of an icon font (for example a Font Awesome icon) as a
	/// square icon, for menu items and the action bar. Size and colour can be changed after
	/// creation; each setter returns the drawable so calls can be chained.
	/// </summary>
	public class IconDrawable : Drawable
	{
		/// <summary>The icon size in the action bar, in dp.</summary>
		const int ActionBarSizeDp = 24;

		readonly string icon;
		readonly Paint paint;
		int size;

		public IconDrawable(Context context, string icon)
			: this(context, icon, null)
		{
		}

		public IconDrawable(Context context, string icon, Typeface typeface)
		{
			this.icon = icon ?? string.Empty;
			paint = new Paint(PaintFlags.AntiAlias)
			{
				Typeface = typeface,
				Color = Android.Graphics.Color.ParseColor(new ToolboxColors().TopMenuForeground),
			};
			SizeDp(ActionBarSizeDp);
		}

		public override int IntrinsicWidth => size;

		public override int IntrinsicHeight => size;

		/// <summary>Sets the icon to the action bar icon size.</summary>
		public IconDrawable ActionBarSize() => SizeDp(ActionBarSizeDp);

		/// <summary>Sets the icon's width and height in dp.</summary>
		public IconDrawable SizeDp(int dp)
		{
			size = DimensionHelper.ConvertDevicePixelsToPixels(dp);
			paint.TextSize = size;
			SetBounds(0, 0, size, size);
			InvalidateSelf();
			return this;
		}

		/// <summary>Sets the colour the glyph is drawn in.</summary>
		public IconDrawable Color(Color color)
		{
			paint.Color = color;
			InvalidateSelf();
			return this;
		}

		public override void Draw(Canvas canvas)
		{
			paint.ColorFilter = ColorFilter;
			var bounds = Bounds;
			canvas.DrawText(icon, bounds.Left, bounds.Bottom, paint);
		}

		/// <summary>Translucent (PixelFormat.TRANSLUCENT): the glyph has transparent parts.</summary>
		public override int Opacity => -3;
	}
}
