using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;

using Belvabex.Common.App.Core.Colors;

namespace Belvabex.ToolboxTouch.Droid.App.Views
{
	/// <summary>
	/// One line of a form: a label with an optional font icon before it, the line's own value
	/// control (added by the subclass), an optional font icon after the value, an error text
	/// under it and a divider line. The subclasses differ only in their value control.
	/// </summary>
	public abstract class InputLineItem : LinearLayout
	{
		readonly View divider;

		protected InputLineItem(Context context, IAttributeSet attrs = null)
			: base(context, attrs)
		{
			Orientation = Orientation.Vertical;
			var colors = new ToolboxColors();

			var row = new LinearLayout(context) { Orientation = Orientation.Horizontal };
			FontAwesomeLabelIcon = new TextView(context) { Visibility = ViewStates.Gone };
			LabelTextView = new TextView(context);
			LabelTextView.SetTextColor(Color.ParseColor(colors.Label));
			FontAwesomeValueIcon = new TextView(context) { Visibility = ViewStates.Gone };
			Icon = new ImageView(context) { Visibility = ViewStates.Gone };
			ErrorTextView = new TextView(context) { Visibility = ViewStates.Gone };
			ErrorTextView.SetTextColor(Color.ParseColor(colors.ErrorTextColor));
			divider = new View(context);
			divider.SetBackgroundColor(Color.ParseColor(colors.Placeholder));

			row.AddView(FontAwesomeLabelIcon);
			row.AddView(LabelTextView);
			row.AddView(CreateValueView(context));
			row.AddView(FontAwesomeValueIcon);
			row.AddView(Icon);
			AddView(row);
			AddView(ErrorTextView);
			AddView(divider);
		}

		/// <summary>Builds the line's value control; called once, from the constructor.</summary>
		protected abstract View CreateValueView(Context context);

		protected TextView LabelTextView { get; }

		protected TextView ErrorTextView { get; }

		/// <summary>The image button at the end of the line (for example a scan icon).</summary>
		public ImageView Icon { get; }

		public TextView FontAwesomeLabelIcon { get; }

		public TextView FontAwesomeValueIcon { get; }

		public string Label
		{
			get => LabelTextView.Text;
			set => LabelTextView.Text = value;
		}

		public float LabelFontSize
		{
			get => LabelTextView.TextSize;
			set => LabelTextView.SetTextSize(ComplexUnitType.Px, value);
		}

		/// <summary>The error under the line; an empty error hides it.</summary>
		public string Error
		{
			get => ErrorTextView.Text;
			set
			{
				ErrorTextView.Text = value;
				ErrorTextView.Visibility = string.IsNullOrEmpty(value) ? ViewStates.Gone : ViewStates.Visible;
			}
		}

		public bool IsEnabled
		{
			get => Enabled;
			set => SetEnabledState(value);
		}

		protected virtual void SetEnabledState(bool enabled)
		{
			Enabled = enabled;
			LabelTextView.Enabled = enabled;
		}

		/// <summary>Whether the line takes part in the layout (Gone when false).</summary>
		public bool IsVisible
		{
			get => Visibility == ViewStates.Visible;
			set => Visibility = value ? ViewStates.Visible : ViewStates.Gone;
		}

		public bool ShowDivider
		{
			get => divider.Visibility == ViewStates.Visible;
			set => divider.Visibility = value ? ViewStates.Visible : ViewStates.Gone;
		}

		public string FontAwesomeLabelIconText
		{
			get => FontAwesomeLabelIcon.Text;
			set => FontAwesomeLabelIcon.Text = value;
		}

		public bool ShowFontAwesomeLabelIcon
		{
			get => FontAwesomeLabelIcon.Visibility == ViewStates.Visible;
			set => FontAwesomeLabelIcon.Visibility = value ? ViewStates.Visible : ViewStates.Gone;
		}

		public string FontAwesomeValueIconText
		{
			get => FontAwesomeValueIcon.Text;
			set => FontAwesomeValueIcon.Text = value;
		}

		public bool ShowFontAwesomeValueIcon
		{
			get => FontAwesomeValueIcon.Visibility == ViewStates.Visible;
			set => FontAwesomeValueIcon.Visibility = value ? ViewStates.Visible : ViewStates.Gone;
		}
	}
}
