/*
 * Maps view types to the target-binding names used in For(v => v.BindX()). Each method ignores its
 * receiver and only returns a name.
 */
using Android.Views;
using Android.Widget;

using Belvabex.ToolboxTouch.Droid.App.Controls;

using Refractored.Controls;

namespace Belvabex.ToolboxTouch.Droid.App.Bindings
{
	/// <summary>
	/// The names of the app's own target bindings (registered in Setup.FillTargetFactories), for
	/// For(v => v.BindX()).
	/// </summary>
	public static class BindingExtensions
	{
		/// <summary>
		/// The receiver is never read. Its type only limits which views can use this name, and the
		/// returned string must match the registered target binding exactly.
		/// </summary>
		public static string BindBitmap(this CircleImageView view) => "BindBitmap";

		public static string BindFileName(this ImageView view) => "FileName";

		public static string BindBySelectedIndex(this RadioGroup view) => "SelectedIndex";

		public static string BindDrawableId(this ToggleButton view) => "BindDrawableId";

		public static string BindColor(this IconDrawable drawable) => "BindColor";

		public static string BindVisible(this IMenuItem item) => "BindVisible";

		/// <summary>
		/// Returns the name defined on MenuItemTitleICharSequenceTargetBinding.Title rather than a
		/// literal, so the two cannot drift apart.
		/// </summary>
		public static string BindMenuTitle(this IMenuItem item) => MenuItemTitleICharSequenceTargetBinding.Title;
	}
}
