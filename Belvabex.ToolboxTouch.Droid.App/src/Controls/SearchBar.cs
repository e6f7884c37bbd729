/*
 * An EditText subclass with the two constructors Android needs to create it from code or from
 * layout XML.
 */
using Android.Content;
using Android.Util;
using Android.Widget;

namespace Belvabex.ToolboxTouch.Droid.App.Controls
{
	public class SearchBar : EditText
	{
		public SearchBar(Context context) : base(context) { }

		public SearchBar(Context context, IAttributeSet attrs) : base(context, attrs) { }
	}
}
