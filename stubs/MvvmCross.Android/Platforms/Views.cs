// Stand-in for MvvmCross's Android views (MvvmCross.Platforms.Android.Views, .Views.Fragments,
// MvvmCross.Views): activities, fragments and dialog fragments bound to a view model. The view's
// ViewModel is its binding context's DataContext; setting it runs OnViewModelSet. The lifecycle
// is passed on to the view model (OnCreate: ViewCreated, OnStart: ViewAppearing, OnResume:
// ViewAppeared, OnPause: ViewDisappearing, OnStop: ViewDisappeared, OnDestroy: ViewDestroy).
// An activity takes its view model from the intent the presenter started it with (MvvmCross keeps
// it under a key the intent carries), so an activity restarted with that intent gets it back.
using System;
using Android.OS;
using Android.Views;
using AndroidX.AppCompat.App;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.ViewModels;

namespace MvvmCross.Views
{
    /// <summary>
    /// Each activity, fragment and dialog fragment keeps its view model only as the binding
    /// context's DataContext, so with a null BindingContext the ViewModel setter drops the value,
    /// though it still runs OnViewModelSet. The lifecycle calls reach the view model after the base
    /// call when the view appears and before it when the view goes away. Only an activity looks in
    /// its intent for a view model, and only if none was set before OnCreate; a fragment's view
    /// model must be set before OnCreate for ViewCreated to reach it. In a fragment, OnDestroyView
    /// clears the bindings and OnDestroy always passes true to ViewDestroy.
    /// </summary>
    public interface IMvxView : IMvxDataConsumer
    {
        IMvxViewModel ViewModel { get; set; }
    }
}

namespace MvvmCross.Platforms.Android.Views
{
    using MvvmCross.Views;

    public interface IMvxAndroidView : IMvxView, IMvxLayoutInflaterHolder, IMvxBindingContextOwner
    {
    }

    /// <summary>An AppCompat activity bound to a view model.</summary>
    public class MvxActivity : AppCompatActivity, IMvxAndroidView
    {
        internal const string ViewModelExtra = "MvxSubViewModelKey";

        /// <summary>The view model an intent carries to the activity it starts.</summary>
        internal sealed class ViewModelParcel : Java.Lang.Object, IParcelable
        {
            public ViewModelParcel(IMvxViewModel viewModel) => ViewModel = viewModel;

            public IMvxViewModel ViewModel { get; }
        }

        public MvxActivity()
        {
            BindingContext = new MvxAndroidBindingContext(this, this);
        }

        public IMvxAndroidBindingContext BindingContext { get; set; }

        IMvxBindingContext IMvxBindingContextOwner.BindingContext
        {
            get => BindingContext;
            set => BindingContext = (IMvxAndroidBindingContext)value;
        }

        public object DataContext
        {
            get => BindingContext?.DataContext;
            set
            {
                if (BindingContext != null)
                    BindingContext.DataContext = value;
            }
        }

        public IMvxViewModel ViewModel
        {
            get => DataContext as IMvxViewModel;
            set
            {
                DataContext = value;
                OnViewModelSet();
            }
        }

        /// <summary>The fragments this activity hosts.</summary>
        public System.Collections.Generic.IList<AndroidX.Fragment.App.Fragment> Fragments => SupportFragmentManager.Fragments;

        protected virtual void OnViewModelSet()
        {
        }

        public View BindingInflate(int resourceId, ViewGroup viewGroup)
            => MvxAndroidBindingContextOwnerExtensions.BindingInflate(this, resourceId, viewGroup);

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            if (ViewModel == null && Intent?.Extras?.GetParcelable(ViewModelExtra) is ViewModelParcel parcel)
                ViewModel = parcel.ViewModel;
            ViewModel?.ViewCreated();
        }

        protected override void OnStart()
        {
            base.OnStart();
            ViewModel?.ViewAppearing();
        }

        protected override void OnResume()
        {
            base.OnResume();
            ViewModel?.ViewAppeared();
        }

        protected override void OnPause()
        {
            ViewModel?.ViewDisappearing();
            base.OnPause();
        }

        protected override void OnStop()
        {
            ViewModel?.ViewDisappeared();
            base.OnStop();
        }

        protected override void OnDestroy()
        {
            ViewModel?.ViewDestroy(IsFinishing);
            BindingContext?.ClearAllBindings();
            base.OnDestroy();
        }
    }

    public class MvxActivity<TViewModel> : MvxActivity where TViewModel : class, IMvxViewModel
    {
        public MvxActivity()
        {
        }

        public new TViewModel ViewModel
        {
            get => (TViewModel)base.ViewModel;
            set => base.ViewModel = value;
        }
    }
}

namespace MvvmCross.Platforms.Android.Views.Fragments
{
    using MvvmCross.Views;

    /// <summary>An AndroidX fragment bound to a view model.</summary>
    public class MvxFragment : AndroidX.Fragment.App.Fragment, IMvxAndroidView
    {
        public MvxFragment()
        {
            BindingContext = new MvxAndroidBindingContext(null, this);
        }

        public IMvxAndroidBindingContext BindingContext { get; set; }

        IMvxBindingContext IMvxBindingContextOwner.BindingContext
        {
            get => BindingContext;
            set => BindingContext = (IMvxAndroidBindingContext)value;
        }

        public LayoutInflater LayoutInflater
            => Activity?.LayoutInflater ?? LayoutInflater.From(global::Android.App.Application.Context);

        public object DataContext
        {
            get => BindingContext?.DataContext;
            set
            {
                if (BindingContext != null)
                    BindingContext.DataContext = value;
            }
        }

        public IMvxViewModel ViewModel
        {
            get => DataContext as IMvxViewModel;
            set
            {
                DataContext = value;
                OnViewModelSet();
            }
        }

        public virtual void OnViewModelSet()
        {
        }

        public View BindingInflate(int resourceId, ViewGroup viewGroup)
            => MvxAndroidBindingContextOwnerExtensions.BindingInflate(this, resourceId, viewGroup);

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            ViewModel?.ViewCreated();
        }

        public override void OnStart()
        {
            base.OnStart();
            ViewModel?.ViewAppearing();
        }

        public override void OnResume()
        {
            base.OnResume();
            ViewModel?.ViewAppeared();
        }

        public override void OnPause()
        {
            ViewModel?.ViewDisappearing();
            base.OnPause();
        }

        public override void OnStop()
        {
            ViewModel?.ViewDisappeared();
            base.OnStop();
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();
            BindingContext?.ClearAllBindings();
        }

        public override void OnDestroy()
        {
            ViewModel?.ViewDestroy(true);
            base.OnDestroy();
        }
    }

    public class MvxFragment<TViewModel> : MvxFragment where TViewModel : class, IMvxViewModel
    {
        public MvxFragment()
        {
        }

        public new TViewModel ViewModel
        {
            get => (TViewModel)base.ViewModel;
            set => base.ViewModel = value;
        }
    }

    /// <summary>An AndroidX dialog fragment bound to a view model.</summary>
    public class MvxDialogFragment : AndroidX.Fragment.App.DialogFragment, IMvxAndroidView
    {
        public MvxDialogFragment()
        {
            BindingContext = new MvxAndroidBindingContext(null, this);
        }

        protected MvxDialogFragment(IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
            BindingContext = new MvxAndroidBindingContext(null, this);
        }

        public IMvxAndroidBindingContext BindingContext { get; set; }

        IMvxBindingContext IMvxBindingContextOwner.BindingContext
        {
            get => BindingContext;
            set => BindingContext = (IMvxAndroidBindingContext)value;
        }

        public LayoutInflater LayoutInflater
            => Activity?.LayoutInflater ?? LayoutInflater.From(global::Android.App.Application.Context);

        public object DataContext
        {
            get => BindingContext?.DataContext;
            set
            {
                if (BindingContext != null)
                    BindingContext.DataContext = value;
            }
        }

        public IMvxViewModel ViewModel
        {
            get => DataContext as IMvxViewModel;
            set
            {
                DataContext = value;
                OnViewModelSet();
            }
        }

        public virtual void OnViewModelSet()
        {
        }

        public View BindingInflate(int resourceId, ViewGroup viewGroup)
            => MvxAndroidBindingContextOwnerExtensions.BindingInflate(this, resourceId, viewGroup);

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            ViewModel?.ViewCreated();
        }

        public override void OnStart()
        {
            base.OnStart();
            ViewModel?.ViewAppearing();
        }

        public override void OnResume()
        {
            base.OnResume();
            ViewModel?.ViewAppeared();
        }

        public override void OnPause()
        {
            ViewModel?.ViewDisappearing();
            base.OnPause();
        }

        public override void OnStop()
        {
            ViewModel?.ViewDisappeared();
            base.OnStop();
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();
            BindingContext?.ClearAllBindings();
        }

        public override void OnDestroy()
        {
            ViewModel?.ViewDestroy(true);
            base.OnDestroy();
        }
    }

    public class MvxDialogFragment<TViewModel> : MvxDialogFragment where TViewModel : class, IMvxViewModel
    {
        public MvxDialogFragment()
        {
        }

        protected MvxDialogFragment(IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public new TViewModel ViewModel
        {
            get => (TViewModel)base.ViewModel;
            set => base.ViewModel = value;
        }
    }
}
