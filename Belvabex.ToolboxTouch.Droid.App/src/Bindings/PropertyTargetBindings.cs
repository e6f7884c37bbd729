using System;
using System.Reflection;

using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;

using Java.Lang;

using MvvmCross.Binding.Bindings.Target;

namespace Belvabex.ToolboxTouch.Droid.App.Bindings
{
	/// <summary>"CurrentHintTextColor" on an edit text: the colour of its hint.</summary>
	public class EditTextHintColorTargetBinding : MvxPropertyInfoTargetBinding<EditText>
	{
		public EditTextHintColorTargetBinding(object target, PropertyInfo targetPropertyInfo)
			: base(target, targetPropertyInfo)
		{
		}

		public override Type TargetValueType => typeof(Color);

		protected override void SetValueImpl(object target, object value)
		{
			if (value is Color color)
				View.SetHintTextColor(color);
		}
	}

	/// <summary>"CurrentTextColor" on a text view: the colour of its text.</summary>
	public class TextViewCurrentTextColorTargetBinding : MvxPropertyInfoTargetBinding<TextView>
	{
		public TextViewCurrentTextColorTargetBinding(object target, PropertyInfo targetPropertyInfo)
			: base(target, targetPropertyInfo)
		{
		}

		public override Type TargetValueType => typeof(Color);

		protected override void SetValueImpl(object target, object value)
		{
			if (value is Color color)
				View.SetTextColor(color);
		}
	}

	/// <summary>Tints a drawable with the colour filter bound to it.</summary>
	public class DrawableColorFilterTargetBinding : MvxPropertyInfoTargetBinding<Drawable>
	{
		public const string ColorFilterTag = "ColorFilter";

		public DrawableColorFilterTargetBinding(object target, PropertyInfo targetPropertyInfo)
			: base(target, targetPropertyInfo)
		{
		}

		public override Type TargetValueType => typeof(ColorFilter);

		protected override void SetValueImpl(object target, object value)
		{
			View.SetColorFilter(value as ColorFilter);
		}
	}

	/// <summary>The icon of a menu item: a drawable, or a drawable resource id.</summary>
	public class IMenuItemIconDrawableTargetBinding : MvxPropertyInfoTargetBinding<IMenuItem>
	{
		public const string MenuItemIconTag = "MenuItemIcon";

		public IMenuItemIconDrawableTargetBinding(object target, PropertyInfo targetPropertyInfo)
			: base(target, targetPropertyInfo)
		{
		}

		public override Type TargetValueType => typeof(object);

		protected override void SetValueImpl(object target, object value)
		{
			switch (value)
			{
				case Drawable drawable:
					View.SetIcon(drawable);
					break;
				case int resourceId:
					View.SetIcon(resourceId);
					break;
			}
		}
	}

	/// <summary>The view shown in place of a menu item (for example a progress spinner); null removes it.</summary>
	public class MenuItemActionViewTargetBinding : MvxPropertyInfoTargetBinding<IMenuItem>
	{
		public const string ActionView = "ActionView";

		public MenuItemActionViewTargetBinding(object target, PropertyInfo targetPropertyInfo)
			: base(target, targetPropertyInfo)
		{
		}

		public override Type TargetValueType => typeof(View);

		protected override void SetValueImpl(object target, object value)
		{
			View.SetActionView(value as View);
		}
	}

	/// <summary>Whether a menu item can be tapped.</summary>
	public class MenuItemIsEnabledTargetBinding : MvxPropertyInfoTargetBinding<IMenuItem>
	{
		public const string IsEnabled = "IsEnabled";

		public MenuItemIsEnabledTargetBinding(object target, PropertyInfo targetPropertyInfo)
			: base(target, targetPropertyInfo)
		{
		}

		public override Type TargetValueType => typeof(bool);

		protected override void SetValueImpl(object target, object value)
		{
			View.SetEnabled(value is bool enabled && enabled);
		}
	}

	/// <summary>The title of a menu item as styled text (or plain text).</summary>
	public class MenuItemTitleICharSequenceTargetBinding : MvxPropertyInfoTargetBinding<IMenuItem>
	{
		public const string Title = "TitleFormatted";

		public MenuItemTitleICharSequenceTargetBinding(object target, PropertyInfo targetPropertyInfo)
			: base(target, targetPropertyInfo)
		{
		}

		public override Type TargetValueType => typeof(object);

		protected override void SetValueImpl(object target, object value)
		{
			switch (value)
			{
				case ICharSequence title:
					View.SetTitle(title);
					break;
				case string text:
					View.SetTitle(text);
					break;
			}
		}
	}
}
