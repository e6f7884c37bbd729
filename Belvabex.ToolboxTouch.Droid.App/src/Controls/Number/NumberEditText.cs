using Android.Content;
using Android.Text;
using Android.Util;
using Android.Widget;

namespace Belvabex.ToolboxTouch.Droid.Controls
{
	/// <summary>
	/// An edit text for numbers: it opens the number keyboard, and NumberText is its text as
	/// typed (bound through NumberEditTextNumberTextBinding).
	/// </summary>
	public class NumberEditText : EditText
	{
		public NumberEditText(Context context) : this(context, null) { }

		public NumberEditText(Context context, IAttributeSet attrs)
			: base(context, attrs)
		{
			InputType = InputTypes.ClassNumber | InputTypes.NumberFlagDecimal;
		}

		public string NumberText
		{
			get => Text;
			set => Text = value;
		}
	}
}
