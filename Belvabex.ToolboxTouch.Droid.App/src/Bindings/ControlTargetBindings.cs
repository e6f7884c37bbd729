using System;
using System.Globalization;
using System.Reflection;

using Android.Graphics;
using Android.Text;
using Android.Views;

using Belvabex.ToolboxTouch.Droid.App.Controls;
using Belvabex.ToolboxTouch.Droid.App.Views;
using Belvabex.ToolboxTouch.Droid.Controls;

using MvvmCross.Binding;
using MvvmCross.Binding.Bindings.Target;
using MvvmCross.Platforms.Android.Binding.Target;

namespace Belvabex.ToolboxTouch.Droid.App.Bindings
{
	/// <summary>"BindVisible" on a menu item: shows or hides it.</summary>
	public class MenuItemVisibleTargetBinding : MvxAndroidTargetBinding<IMenuItem, bool>
	{
		public MenuItemVisibleTargetBinding(IMenuItem target)
			: base(target)
		{
		}

		protected override void SetValue(bool value)
		{
			Target.SetVisible(value);
		}
	}

	/// <summary>"BindColor" on an icon drawable: the colour the glyph is drawn in.</summary>
	public class IconDrawableColorTargetBinding : MvxAndroidTargetBinding<IconDrawable, Color>
	{
		public IconDrawableColorTargetBinding(IconDrawable target)
			: base(target)
		{
		}

		protected override void SetValue(Color value)
		{
			Target.Color(value);
		}
	}

	/// <summary>
	/// "NumberText" on a number field, both ways: the text typed is handed back as the user types.
	/// </summary>
	public class NumberEditTextNumberTextBinding : MvxPropertyInfoTargetBinding<NumberEditText>
	{
		public NumberEditTextNumberTextBinding(object target, PropertyInfo targetPropertyInfo)
			: base(target, targetPropertyInfo)
		{
		}

		public override MvxBindingMode DefaultMode => MvxBindingMode.TwoWay;

		public override Type TargetValueType => typeof(string);

		public override void SubscribeToEvents()
		{
			View.AfterTextChanged += OnAfterTextChanged;
		}

		protected override void SetValueImpl(object target, object value)
		{
			var text = value as string ?? string.Empty;
			if (View.NumberText != text)
				View.NumberText = text;
		}

		void OnAfterTextChanged(object sender, AfterTextChangedEventArgs e)
		{
			FireValueChanged(View.NumberText);
		}

		protected override void Dispose(bool isDisposing)
		{
			if (isDisposing && View != null)
				View.AfterTextChanged -= OnAfterTextChanged;
			base.Dispose(isDisposing);
		}
	}

	/// <summary>
	/// "Value" on an input line: the text both ways, written in the field's culture. Setting it
	/// from the view model keeps the cursor where the user is typing, so a re-formatted value does
	/// not throw the cursor back to the start.
	/// </summary>
	public class InputLineItemCultureCursorConverter : MvxAndroidTargetBinding<InputLineItem_EditText, string>
	{
		public InputLineItemCultureCursorConverter(InputLineItem_EditText target)
			: base(target)
		{
		}

		public override MvxBindingMode DefaultMode => MvxBindingMode.TwoWay;

		public override void SubscribeToEvents()
		{
			Target.ValueChanged += OnValueChanged;
		}

		protected override void SetValue(string value)
		{
			var text = value ?? string.Empty;
			if (Target.Value == text)
				return;
			var cursor = Target.ValueSelectionStart;
			Target.Value = text;
			Target.ValueSelectionStart = Math.Min(Math.Max(cursor, 0), text.Length);
		}

		void OnValueChanged(object sender, EventArgs e)
		{
			FireValueChanged(Target.Value);
		}

		protected override void Dispose(bool isDisposing)
		{
			if (isDisposing && Target != null)
				Target.ValueChanged -= OnValueChanged;
			base.Dispose(isDisposing);
		}
	}
}
