using System.Collections;

using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;

using MvvmCross.Platforms.Android.Binding.Views;

namespace Belvabex.ToolboxTouch.Droid.App.Views
{
	/// <summary>
	/// A form line with a check box. It can show another text (for example an icon) instead of
	/// the label, and strike the label through (for example a task that is done).
	/// </summary>
	public class InputLineItem_CheckBox : InputLineItem
	{
		CheckBox checkBox;
		TextView alternativeTextView;

		public InputLineItem_CheckBox(Context context) : this(context, null) { }

		public InputLineItem_CheckBox(Context context, IAttributeSet attrs) : base(context, attrs) { }

		protected override View CreateValueView(Context context)
		{
			var layout = new LinearLayout(context) { Orientation = Orientation.Horizontal };
			alternativeTextView = new TextView(context) { Visibility = ViewStates.Gone };
			checkBox = new CheckBox(context);
			layout.AddView(alternativeTextView);
			layout.AddView(checkBox);
			return layout;
		}

		public bool Checked
		{
			get => checkBox.Checked;
			set => checkBox.Checked = value;
		}

		/// <summary>The colour of the label.</summary>
		public Color Color
		{
			get => new Color(LabelTextView.CurrentTextColor);
			set => LabelTextView.SetTextColor(value);
		}

		/// <summary>The share of the line's width the check box takes.</summary>
		public float CheckboxWeight
		{
			get => (checkBox.LayoutParameters as LinearLayout.LayoutParams)?.Weight ?? 0f;
			set => checkBox.LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent, value);
		}

		public string AlternativeTextValue
		{
			get => alternativeTextView.Text;
			set => alternativeTextView.Text = value;
		}

		public bool IsAlternativeTextVisible
		{
			get => alternativeTextView.Visibility == ViewStates.Visible;
			set => alternativeTextView.Visibility = value ? ViewStates.Visible : ViewStates.Gone;
		}

		/// <summary>Paint.STRIKE_THRU_TEXT_FLAG.</summary>
		const PaintFlags StrikeThruText = (PaintFlags)16;

		public bool IsLabelStrikeThru
		{
			get => (LabelTextView.PaintFlags & StrikeThruText) != 0;
			set => LabelTextView.PaintFlags = value
				? LabelTextView.PaintFlags | StrikeThruText
				: LabelTextView.PaintFlags & ~StrikeThruText;
		}

		protected override void SetEnabledState(bool enabled)
		{
			base.SetEnabledState(enabled);
			checkBox.Enabled = enabled;
		}
	}

	/// <summary>A form line whose value is picked from a drop-down list.</summary>
	public class InputLineItem_MvxSpinner : InputLineItem
	{
		public InputLineItem_MvxSpinner(Context context) : this(context, null) { }

		public InputLineItem_MvxSpinner(Context context, IAttributeSet attrs) : base(context, attrs) { }

		protected override View CreateValueView(Context context)
		{
			Spinner = new Spinner(context) { Adapter = new MvxAdapter(context) };
			return Spinner;
		}

		public Spinner Spinner { get; private set; }

		/// <summary>The entries of the drop-down list.</summary>
		public IEnumerable ItemsSource
		{
			get => (Spinner.Adapter as MvxAdapter)?.ItemsSource;
			set
			{
				if (Spinner.Adapter is MvxAdapter adapter)
					adapter.ItemsSource = value;
			}
		}

		protected override void SetEnabledState(bool enabled)
		{
			base.SetEnabledState(enabled);
			Spinner.Enabled = enabled;
		}
	}

	/// <summary>A form line that is a button.</summary>
	public class InputLineItem_Button : InputLineItem
	{
		public InputLineItem_Button(Context context) : this(context, null) { }

		public InputLineItem_Button(Context context, IAttributeSet attrs) : base(context, attrs) { }

		protected override View CreateValueView(Context context)
		{
			Button = new Button(context);
			return Button;
		}

		public Button Button { get; private set; }

		public string ButtonText
		{
			get => Button.Text;
			set => Button.Text = value;
		}

		protected override void SetEnabledState(bool enabled)
		{
			base.SetEnabledState(enabled);
			Button.Enabled = enabled;
		}
	}

	/// <summary>A section header line of a form.</summary>
	public class InputLineItem_Header : LinearLayout
	{
		readonly TextView headerTextView;

		public InputLineItem_Header(Context context) : this(context, null) { }

		public InputLineItem_Header(Context context, IAttributeSet attrs)
			: base(context, attrs)
		{
			headerTextView = new TextView(context);
			AddView(headerTextView);
		}

		public string HeaderText
		{
			get => headerTextView.Text;
			set => headerTextView.Text = value;
		}
	}

	/// <summary>
	/// The standards that apply to the wheel being inspected: the pull point (minimum tread depth)
	/// and the recommended pressure, each as a label and a value.
	/// </summary>
	public class InspectionStandards : LinearLayout
	{
		readonly TextView pullPointLabel;
		readonly TextView pullPointValue;
		readonly TextView pressureLabel;
		readonly TextView pressureValue;

		public InspectionStandards(Context context) : this(context, null) { }

		public InspectionStandards(Context context, IAttributeSet attrs)
			: base(context, attrs)
		{
			pullPointLabel = new TextView(context);
			pullPointValue = new TextView(context);
			pressureLabel = new TextView(context);
			pressureValue = new TextView(context);
			AddView(pullPointLabel);
			AddView(pullPointValue);
			AddView(pressureLabel);
			AddView(pressureValue);
		}

		public string PullPointLabel
		{
			get => pullPointLabel.Text;
			set => pullPointLabel.Text = value;
		}

		public string PullPointValue
		{
			get => pullPointValue.Text;
			set => pullPointValue.Text = value;
		}

		public string PressureLabel
		{
			get => pressureLabel.Text;
			set => pressureLabel.Text = value;
		}

		public string PressureValue
		{
			get => pressureValue.Text;
			set => pressureValue.Text = value;
		}
	}
}
