using System;
using System.IO;

using Android.Content.Res;
using Android.Graphics;
using Android.Views;
using Android.Widget;

using MvvmCross.Binding;
using MvvmCross.Platforms.Android.Binding.Target;

using Refractored.Controls;

namespace Belvabex.ToolboxTouch.Droid.App.Bindings
{
	/// <summary>"Height": the view's layout height in pixels.</summary>
	public class ViewHeightTargetBinding : MvxAndroidTargetBinding<View, int>
	{
		public ViewHeightTargetBinding(View target)
			: base(target)
		{
		}

		protected override void SetValue(int value)
		{
			var layoutParameters = Target.LayoutParameters;
			if (layoutParameters == null)
				return;
			layoutParameters.Height = value;
			Target.LayoutParameters = layoutParameters;
		}
	}

	/// <summary>"FileName": shows the image file at the path; no file shows no image.</summary>
	public class MvxImageViewFileNameTargetBinding : MvxAndroidTargetBinding<ImageView, string>
	{
		public MvxImageViewFileNameTargetBinding(ImageView target)
			: base(target)
		{
		}

		protected override void SetValue(string value)
		{
			var bitmap = string.IsNullOrWhiteSpace(value) || !File.Exists(value) ? null : BitmapFactory.DecodeFile(value);
			Target.SetImageBitmap(bitmap);
		}
	}

	/// <summary>"BackgroundTint": tints the view's background with the colour.</summary>
	public class ViewBackgroundTintTargetBinding : MvxAndroidTargetBinding<View, Color>
	{
		public ViewBackgroundTintTargetBinding(View target)
			: base(target)
		{
		}

		protected override void SetValue(Color value)
		{
			Target.BackgroundTintList = ColorStateList.ValueOf(value);
		}
	}

	/// <summary>"BindBitmap" on the round profile image: the path of the user's photo (as the view
	/// models give it); an empty path or a missing file clears the image.</summary>
	public class CircleImageViewBitmapTargetBinding : MvxAndroidTargetBinding<CircleImageView, string>
	{
		public CircleImageViewBitmapTargetBinding(CircleImageView target)
			: base(target)
		{
		}

		protected override void SetValue(string value)
		{
			Target.SetImageBitmap(string.IsNullOrWhiteSpace(value) || !File.Exists(value) ? null : BitmapFactory.DecodeFile(value));
		}
	}

	/// <summary>"BindDrawableId" on a toggle button: the drawable resource shown as its background.</summary>
	public class ToggleButtonDrawableIdTargetBinding : MvxAndroidTargetBinding<ToggleButton, int>
	{
		public ToggleButtonDrawableIdTargetBinding(ToggleButton target)
			: base(target)
		{
		}

		protected override void SetValue(int value)
		{
			Target.SetBackgroundResource(value);
		}
	}

	/// <summary>
	/// "CheckedChange": runs the bound command with the new checked state whenever the user
	/// checks or unchecks the button.
	/// </summary>
	public class CompoundButtonCheckedChangeBinding : MvxAndroidTargetBinding<CompoundButton, System.Windows.Input.ICommand>
	{
		System.Windows.Input.ICommand command;

		public CompoundButtonCheckedChangeBinding(CompoundButton target)
			: base(target)
		{
			target.CheckedChange += OnCheckedChange;
		}

		protected override void SetValue(System.Windows.Input.ICommand value)
		{
			command = value;
		}

		void OnCheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
		{
			if (command != null && command.CanExecute(e.IsChecked))
				command.Execute(e.IsChecked);
		}

		protected override void Dispose(bool isDisposing)
		{
			if (isDisposing && Target != null)
				Target.CheckedChange -= OnCheckedChange;
			base.Dispose(isDisposing);
		}
	}

	/// <summary>
	/// "SelectedIndex": the position of the checked radio button among the group's children, both
	/// ways; -1 when none is checked.
	/// </summary>
	public class MvxRadioGroupSelectedIndexBinding : MvxAndroidTargetBinding<RadioGroup, int>
	{
		public MvxRadioGroupSelectedIndexBinding(RadioGroup target)
			: base(target)
		{
		}

		public override MvxBindingMode DefaultMode => MvxBindingMode.TwoWay;

		public override void SubscribeToEvents()
		{
			Target.CheckedChange += OnCheckedChange;
		}

		protected override void SetValue(int value)
		{
			if (value >= 0 && value < Target.ChildCount && Target.GetChildAt(value) is RadioButton button)
				Target.Check(button.Id);
			else
				Target.Check(-1);
		}

		void OnCheckedChange(object sender, RadioGroup.CheckedChangeEventArgs e)
		{
			for (var i = 0; i < Target.ChildCount; i++)
			{
				if (Target.GetChildAt(i).Id == e.CheckedId)
				{
					FireValueChanged(i);
					return;
				}
			}
			FireValueChanged(-1);
		}

		protected override void Dispose(bool isDisposing)
		{
			if (isDisposing && Target != null)
				Target.CheckedChange -= OnCheckedChange;
			base.Dispose(isDisposing);
		}
	}
}
