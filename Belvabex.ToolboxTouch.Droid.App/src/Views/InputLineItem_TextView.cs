using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Belvabex.ToolboxTouch.Droid.App.Views
{
	/// <summary>A form line whose value is read-only text (often tapped to pick a value).</summary>
	public class InputLineItem_TextView : InputLineItem
	{
		TextView valueTextView;

		public InputLineItem_TextView(Context context) : this(context, null) { }

		public InputLineItem_TextView(Context context, IAttributeSet attrs) : base(context, attrs) { }

		protected override View CreateValueView(Context context)
		{
			valueTextView = new TextView(context);
			return valueTextView;
		}

		public string Value
		{
			get => valueTextView.Text;
			set => valueTextView.Text = value;
		}

		/// <summary>Shown in place of an empty value.</summary>
		public string Hint
		{
			get => valueTextView.Hint;
			set => valueTextView.Hint = value;
		}

		public Color ValueColor
		{
			get => new Color(valueTextView.CurrentTextColor);
			set => valueTextView.SetTextColor(value);
		}

		public float ValueFontSize
		{
			get => valueTextView.TextSize;
			set => valueTextView.SetTextSize(ComplexUnitType.Px, value);
		}

		public bool IsValueTextViewEnabled
		{
			get => valueTextView.Enabled;
			set => valueTextView.Enabled = value;
		}
	}

	/// <summary>A read-only form line with the value under the label.</summary>
	public class InputLineItem_TextView_Stacked : InputLineItem_TextView
	{
		public InputLineItem_TextView_Stacked(Context context) : base(context) { }

		public InputLineItem_TextView_Stacked(Context context, IAttributeSet attrs) : base(context, attrs) { }
	}

	/// <summary>A read-only form line with less padding.</summary>
	public class InputLineItem_TextView_Tight : InputLineItem_TextView
	{
		public InputLineItem_TextView_Tight(Context context) : base(context) { }

		public InputLineItem_TextView_Tight(Context context, IAttributeSet attrs) : base(context, attrs) { }
	}

	/// <summary>A read-only form line that shows a validation error under it.</summary>
	public class InputLineItem_TextView_Validation : InputLineItem_TextView
	{
		public InputLineItem_TextView_Validation(Context context) : base(context) { }

		public InputLineItem_TextView_Validation(Context context, IAttributeSet attrs) : base(context, attrs) { }
	}
}
