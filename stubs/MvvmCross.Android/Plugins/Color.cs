// Stand-in for MvvmCross's Color plugin on Android (MvvmCross.Plugin.Color.Platforms.Android and
// its .Binding namespace): the TextColor / BackgroundColor bindings and the conversion of a
// platform-neutral colour (System.Drawing.Color) to an Android colour.
using System;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding.Bindings.Target.Construction;
using MvvmCross.Platforms.Android.Binding.Target;
using AndroidColor = Android.Graphics.Color;

namespace MvvmCross.Plugin.Color.Platforms.Android
{
    public static class MvxAndroidColor
    {
        public static AndroidColor ToAndroidColor(this System.Drawing.Color color)
            => new AndroidColor(color.A, color.R, color.G, color.B);

        /// <summary>An Android colour from a bound value: an Android colour, a System.Drawing.Color, an ARGB int or a "#RRGGBB" string.</summary>
        public static AndroidColor? FromValue(object value)
        {
            switch (value)
            {
                case AndroidColor color: return color;
                case System.Drawing.Color color: return color.ToAndroidColor();
                case int argb: return new AndroidColor(argb);
                case string text when !string.IsNullOrWhiteSpace(text): return AndroidColor.ParseColor(text);
                default: return null;
            }
        }
    }
}

namespace MvvmCross.Plugin.Color.Droid
{
    /// <summary>The plugin's older namespace: the same conversion.</summary>
    public static class MvxDroidColor
    {
        public static AndroidColor ToAndroidColor(this System.Drawing.Color color)
            => MvvmCross.Plugin.Color.Platforms.Android.MvxAndroidColor.ToAndroidColor(color);
    }
}

namespace MvvmCross.Plugin.Color.Platforms.Android.Binding
{
    public static class MvxColorPropertyBindingExtensions
    {
        public static string BindTextColor(this TextView textView) => "TextColor";
        public static string BindBackgroundColor(this View view) => "BackgroundColor";

        public static void FillTargetFactories(IMvxTargetBindingFactoryRegistry registry)
        {
            registry.RegisterCustomBindingFactory<TextView>("TextColor", view => new MvxTextViewColorTargetBinding(view));
            registry.RegisterCustomBindingFactory<View>("BackgroundColor", view => new MvxViewBackgroundColorTargetBinding(view));
        }
    }

    public class MvxTextViewColorTargetBinding : MvxAndroidTargetBinding
    {
        public MvxTextViewColorTargetBinding(TextView target)
            : base(target)
        {
        }

        public override Type TargetValueType => typeof(object);

        protected override void SetValueImpl(object target, object value)
        {
            var color = MvxAndroidColor.FromValue(value);
            if (color.HasValue)
                ((TextView)target).SetTextColor(color.Value);
        }
    }

    public class MvxViewBackgroundColorTargetBinding : MvxAndroidTargetBinding
    {
        public MvxViewBackgroundColorTargetBinding(View target)
            : base(target)
        {
        }

        public override Type TargetValueType => typeof(object);

        protected override void SetValueImpl(object target, object value)
        {
            var color = MvxAndroidColor.FromValue(value);
            if (color.HasValue)
                ((View)target).SetBackgroundColor(color.Value);
        }
    }
}
