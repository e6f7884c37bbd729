using System;
using System.Globalization;

using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Belvabex.ToolboxTouch.Droid.App.Views
{
	/// <summary>
	/// A form line whose value is typed in. Numbers are typed in the line's culture (its decimal
	/// separator is accepted); the keyboard follows InputTypeFlag.
	/// </summary>
	public class InputLineItem_EditText : InputLineItem
	{
		EditText valueEditText;

		public InputLineItem_EditText(Context context) : this(context, null) { }

		public InputLineItem_EditText(Context context, IAttributeSet attrs) : base(context, attrs) { }

		protected override View CreateValueView(Context context)
		{
			valueEditText = new EditText(context);
			valueEditText.AfterTextChanged += (sender, e) => ValueChanged?.Invoke(this, EventArgs.Empty);
			valueEditText.TextChanged += (sender, e) => ValueTextChanged?.Invoke(sender, e);
			valueEditText.FocusChange += (sender, e) => ValueFocusChange?.Invoke(this, e);
			return valueEditText;
		}

		/// <summary>Raised after the value text changed, by typing or by code.</summary>
		public event EventHandler ValueChanged;

		/// <summary>Raised while the text changes; the sender is the edit text itself.</summary>
		public event EventHandler<TextChangedEventArgs> ValueTextChanged;

		public event EventHandler<FocusChangeEventArgs> ValueFocusChange;

		public string Value
		{
			get => valueEditText.Text;
			set => valueEditText.Text = value;
		}

		public string Hint
		{
			get => valueEditText.Hint;
			set => valueEditText.Hint = value;
		}

		/// <summary>The colour of the typed value (for example a condition colour).</summary>
		public Color Color
		{
			get => new Color(valueEditText.CurrentTextColor);
			set => valueEditText.SetTextColor(value);
		}

		public InputTypes InputTypeFlag
		{
			get => valueEditText.InputType;
			set => valueEditText.InputType = value;
		}

		/// <summary>The culture numbers are typed in.</summary>
		public CultureInfo CultureInfo { get; set; } = CultureInfo.CurrentCulture;

		public int ValueSelectionStart
		{
			get => valueEditText.SelectionStart;
			set => valueEditText.SetSelection(value);
		}

		public void ValueSetFilters(IInputFilter[] filters)
		{
			valueEditText.SetFilters(filters);
		}

		protected override void SetEnabledState(bool enabled)
		{
			base.SetEnabledState(enabled);
			valueEditText.Enabled = enabled;
		}

		/// <summary>Focus goes to the value field.</summary>
		public new bool RequestFocus()
		{
			return valueEditText.RequestFocus();
		}

		public new void ClearFocus()
		{
			valueEditText.ClearFocus();
		}
	}
}
