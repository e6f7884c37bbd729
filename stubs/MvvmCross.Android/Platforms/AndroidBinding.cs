// Stand-in for MvvmCross's Android binding (MvvmCross.Platforms.Android.Binding, .BindingContext,
// .Target): the Android binding context with its layout inflater, BindingInflate, the named
// bindings views offer (Click, Visible, Text, Checked, DrawableId, ...) and the Android target
// binding bases. There is no layout XML here, so BindingInflate inflates without XML bindings;
// bindings come from the fluent binding sets.
using System;
using Android.Content;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Binding.Bindings.Target;
using MvvmCross.Binding.Bindings.Target.Construction;
using MvvmCross.Platforms.Android.Binding.Target;
using MvvmCross.UI;

namespace MvvmCross.Platforms.Android.Binding.BindingContext
{
    public interface IMvxLayoutInflaterHolder
    {
        LayoutInflater LayoutInflater { get; }
    }

    public class MvxSimpleLayoutInflaterHolder : IMvxLayoutInflaterHolder
    {
        public MvxSimpleLayoutInflaterHolder(LayoutInflater layoutInflater)
        {
            LayoutInflater = layoutInflater;
        }

        public LayoutInflater LayoutInflater { get; }
    }

    public interface IMvxAndroidBindingContext : IMvxBindingContext, IMvxLayoutInflaterHolder
    {
        IMvxLayoutInflaterHolder LayoutInflaterHolder { get; set; }
        View BindingInflate(int resourceId, ViewGroup viewGroup);
        View BindingInflate(int resourceId, ViewGroup viewGroup, bool attachToRoot);
    }

    public class MvxAndroidBindingContext : MvxBindingContext, IMvxAndroidBindingContext
    {
        private readonly Context _droidContext;

        public MvxAndroidBindingContext(Context droidContext, IMvxLayoutInflaterHolder layoutInflaterHolder, object source = null)
            : base(source)
        {
            _droidContext = droidContext;
            LayoutInflaterHolder = layoutInflaterHolder;
        }

        public IMvxLayoutInflaterHolder LayoutInflaterHolder { get; set; }

        public LayoutInflater LayoutInflater
            => LayoutInflaterHolder?.LayoutInflater ?? LayoutInflater.From(_droidContext ?? global::Android.App.Application.Context);

        public virtual View BindingInflate(int resourceId, ViewGroup viewGroup)
            => BindingInflate(resourceId, viewGroup, viewGroup != null);

        public virtual View BindingInflate(int resourceId, ViewGroup viewGroup, bool attachToRoot)
            => LayoutInflater.Inflate(resourceId, viewGroup, attachToRoot);
    }

    public static class MvxAndroidBindingContextOwnerExtensions
    {
        public static View BindingInflate(this IMvxBindingContextOwner owner, int resourceId, ViewGroup viewGroup)
            => BindingInflate(owner, resourceId, viewGroup, viewGroup != null);

        public static View BindingInflate(this IMvxBindingContextOwner owner, int resourceId, ViewGroup viewGroup, bool attachToRoot)
        {
            // An owner whose binding context is not an IMvxAndroidBindingContext falls back here
            // to a plain inflate with the application context. MvvmCross's own extension has no
            // such fallback: it takes the owner's binding context as the Android binding context.
            if (owner.BindingContext is IMvxAndroidBindingContext context)
                return context.BindingInflate(resourceId, viewGroup, attachToRoot);
            return LayoutInflater.From(global::Android.App.Application.Context).Inflate(resourceId, viewGroup, attachToRoot);
        }
    }
}

namespace MvvmCross.Platforms.Android.Binding
{
    /// <summary>The names of the Android target bindings, for For(v => v.BindClick()) and the like.</summary>
    public static class MvxAndroidPropertyBinding
    {
        public const string View_Click = "Click";
        public const string View_LongClick = "LongClick";
        public const string View_Visible = "Visible";
        public const string View_Hidden = "Hidden";
        public const string TextView_Text = "Text";
        public const string ImageView_DrawableId = "DrawableId";
        public const string ImageView_Bitmap = "Bitmap";
        public const string AdapterView_SelectedItem = "SelectedItem";
    }

    public static class MvxAndroidPropertyBindingExtensions
    {
        public static string BindClick(this View view) => MvxAndroidPropertyBinding.View_Click;
        public static string BindLongClick(this View view) => MvxAndroidPropertyBinding.View_LongClick;
        public static string BindVisible(this View view) => MvxAndroidPropertyBinding.View_Visible;
        public static string BindHidden(this View view) => MvxAndroidPropertyBinding.View_Hidden;
        public static string BindText(this TextView textView) => MvxAndroidPropertyBinding.TextView_Text;
        public static string BindDrawableId(this ImageView imageView) => MvxAndroidPropertyBinding.ImageView_DrawableId;
        public static string BindBitmap(this ImageView imageView) => MvxAndroidPropertyBinding.ImageView_Bitmap;
        public static string BindSelectedItem(this AdapterView adapterView) => MvxAndroidPropertyBinding.AdapterView_SelectedItem;
    }

    /// <summary>Registers the Android target bindings that views offer under a name of their own.</summary>
    public static class MvxAndroidBindingBuilder
    {
        public static void FillTargetFactories(IMvxTargetBindingFactoryRegistry registry)
        {
            // Factories are registered only for Visible, Hidden, Visibility, Text, Checked,
            // DrawableId and Bitmap. The Click and LongClick names declared above get no factory
            // in this stub, whereas MvvmCross's Android builder registers click and long-click
            // bindings for views.
            registry.RegisterCustomBindingFactory<View>(MvxAndroidPropertyBinding.View_Visible, view => new MvxViewVisibleBinding(view, false));
            registry.RegisterCustomBindingFactory<View>(MvxAndroidPropertyBinding.View_Hidden, view => new MvxViewVisibleBinding(view, true));
            registry.RegisterCustomBindingFactory<View>(nameof(View.Visibility), view => new MvxViewVisibilityBinding(view));
            registry.RegisterCustomBindingFactory<TextView>(MvxAndroidPropertyBinding.TextView_Text, view => new MvxTextViewTextTargetBinding(view));
            registry.RegisterCustomBindingFactory<CompoundButton>(nameof(CompoundButton.Checked), view => new MvxCompoundButtonCheckedTargetBinding(view));
            registry.RegisterCustomBindingFactory<ImageView>(MvxAndroidPropertyBinding.ImageView_DrawableId, view => new MvxImageViewDrawableIdTargetBinding(view));
            registry.RegisterCustomBindingFactory<ImageView>(MvxAndroidPropertyBinding.ImageView_Bitmap, view => new MvxImageViewBitmapTargetBinding(view));
        }
    }

    /// <summary>Maps the platform-neutral visibility onto ViewStates (registered as IMvxNativeVisibility).</summary>
    public class MvxAndroidNativeVisibility : IMvxNativeVisibility
    {
        public object ToNative(MvxVisibility visibility)
        {
            switch (visibility)
            {
                case MvxVisibility.Visible: return ViewStates.Visible;
                case MvxVisibility.Hidden: return ViewStates.Invisible;
                default: return ViewStates.Gone;
            }
        }
    }
}

namespace MvvmCross.Platforms.Android.Binding.Target
{
    public abstract class MvxAndroidTargetBinding : MvxConvertingTargetBinding
    {
        protected MvxAndroidTargetBinding(object target)
            : base(target)
        {
        }
    }

    public abstract class MvxAndroidTargetBinding<TTarget, TValue> : MvxTargetBinding<TTarget, TValue> where TTarget : class
    {
        protected MvxAndroidTargetBinding(TTarget target)
            : base(target)
        {
        }
    }

    public class MvxAndroidPropertyInfoTargetBinding<TView> : MvxPropertyInfoTargetBinding<TView> where TView : class
    {
        public MvxAndroidPropertyInfoTargetBinding(object target, System.Reflection.PropertyInfo targetPropertyInfo)
            : base(target, targetPropertyInfo)
        {
        }
    }

    /// <summary>"Visible" (true shows) or "Hidden" (true hides, keeping the space) from a truth value.</summary>
    public class MvxViewVisibleBinding : MvxAndroidTargetBinding
    {
        private readonly bool _hidden;

        public MvxViewVisibleBinding(View target, bool hidden)
            : base(target)
        {
            _hidden = hidden;
        }

        public override Type TargetValueType => typeof(object);

        protected override void SetValueImpl(object target, object value)
        {
            var truth = value is ViewStates state ? state == ViewStates.Visible : IsTrue(value);
            if (_hidden)
                ((View)target).Visibility = truth ? ViewStates.Invisible : ViewStates.Visible;
            else
                ((View)target).Visibility = truth ? ViewStates.Visible : ViewStates.Gone;
        }

        internal static bool IsTrue(object value)
        {
            switch (value)
            {
                case null: return false;
                case bool b: return b;
                case string s: return !string.IsNullOrEmpty(s);
                case int i: return i != 0;
                case MvxVisibility v: return v == MvxVisibility.Visible;
                default: return true;
            }
        }
    }

    /// <summary>"Visibility" from ViewStates, a platform-neutral MvxVisibility, or a truth value.</summary>
    public class MvxViewVisibilityBinding : MvxAndroidTargetBinding
    {
        public MvxViewVisibilityBinding(View target)
            : base(target)
        {
        }

        public override Type TargetValueType => typeof(ViewStates);

        public override void SetValue(object value)
        {
            if (value is MvxVisibility visibility)
                value = new MvvmCross.Platforms.Android.Binding.MvxAndroidNativeVisibility().ToNative(visibility);
            else if (value is bool truth)
                value = truth ? ViewStates.Visible : ViewStates.Gone;
            base.SetValue(value);
        }

        protected override void SetValueImpl(object target, object value) => ((View)target).Visibility = (ViewStates)value;
    }

    /// <summary>"Text" on a TextView; two-way: typing goes back to the source.</summary>
    public class MvxTextViewTextTargetBinding : MvxAndroidTargetBinding
    {
        private bool _subscribed;

        public MvxTextViewTextTargetBinding(TextView target)
            : base(target)
        {
        }

        public override Type TargetValueType => typeof(string);

        public override MvxBindingMode DefaultMode => Target is EditText ? MvxBindingMode.TwoWay : MvxBindingMode.OneWay;

        private bool _settingValue;

        protected override void SetValueImpl(object target, object value)
        {
            var view = (TextView)target;
            var text = value?.ToString() ?? string.Empty;
            if (view.Text == text)
                return;
            _settingValue = true;
            try
            {
                view.Text = text;
            }
            finally
            {
                _settingValue = false;
            }
        }

        public override void SubscribeToEvents()
        {
            if (Target is TextView view && !_subscribed)
            {
                view.AfterTextChanged += OnAfterTextChanged;
                _subscribed = true;
            }
        }

        private void OnAfterTextChanged(object sender, EventArgs e)
        {
            if (!_settingValue && Target is TextView view)
                FireValueChanged(view.Text);
        }

        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing && _subscribed && Target is TextView view)
                view.AfterTextChanged -= OnAfterTextChanged;
            base.Dispose(isDisposing);
        }
    }

    /// <summary>"Checked" on a CompoundButton; two-way.</summary>
    public class MvxCompoundButtonCheckedTargetBinding : MvxAndroidTargetBinding
    {
        private bool _subscribed;

        public MvxCompoundButtonCheckedTargetBinding(CompoundButton target)
            : base(target)
        {
        }

        public override Type TargetValueType => typeof(bool);

        public override MvxBindingMode DefaultMode => MvxBindingMode.TwoWay;

        protected override void SetValueImpl(object target, object value) => ((CompoundButton)target).Checked = (bool)value;

        public override void SubscribeToEvents()
        {
            if (Target is CompoundButton button && !_subscribed)
            {
                button.CheckedChange += OnCheckedChange;
                _subscribed = true;
            }
        }

        private void OnCheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            if (Target is CompoundButton button)
                FireValueChanged(button.Checked);
        }

        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing && _subscribed && Target is CompoundButton button)
                button.CheckedChange -= OnCheckedChange;
            base.Dispose(isDisposing);
        }
    }

    /// <summary>"DrawableId": shows the drawable resource with that id.</summary>
    public class MvxImageViewDrawableIdTargetBinding : MvxAndroidTargetBinding
    {
        public MvxImageViewDrawableIdTargetBinding(ImageView target)
            : base(target)
        {
        }

        public override Type TargetValueType => typeof(int);

        protected override void SetValueImpl(object target, object value) => ((ImageView)target).SetImageResource((int)value);
    }

    /// <summary>"Bitmap": shows the bitmap.</summary>
    public class MvxImageViewBitmapTargetBinding : MvxAndroidTargetBinding
    {
        public MvxImageViewBitmapTargetBinding(ImageView target)
            : base(target)
        {
        }

        public override Type TargetValueType => typeof(global::Android.Graphics.Bitmap);

        protected override void SetValueImpl(object target, object value) => ((ImageView)target).SetImageBitmap((global::Android.Graphics.Bitmap)value);
    }
}
