/*
 * Base classes for the app's MvvmCross fragments. A subclass supplies a layout id, which
 * OnCreateView inflates with bindings and then passes to StyleView for styling. HideKeyboard
 * closes the soft keyboard. The generic subclass exposes the view model as its concrete type.
 */
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Views.InputMethods;
using Belvabex.Common.App.Core.Colors;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Views.Fragments;
using Activity = Android.App.Activity;

namespace Belvabex.ToolboxTouch.Droid.App.Fragments
{
    public abstract class BaseFragment : MvxFragment
    {
        /// <summary>
        /// A retained instance keeps ToolboxColors and the bound view model across configuration
        /// changes.
        /// </summary>
        protected BaseFragment()
        {
            // This is needed so fragments don't reload after rotation, etc.
            // Without this mvvmCross viewModels get destroyed after rotating the device etc.
            RetainInstance = true;

            ToolboxColors = new ToolboxColors();
        }
        protected ToolboxColors ToolboxColors { get; private set; }

        /// <summary>
        /// Layout resource id that OnCreateView inflates through BindingInflate.
        /// </summary>
        protected abstract int FragmentId { get; }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The base result is discarded, and the returned view is always the one built from
            // FragmentId.
            base.OnCreateView(inflater, container, savedInstanceState);

            // Inflate
            var view = this.BindingInflate(this.FragmentId, null);

            // Trigger style stuff
            StyleView(view);

            // Return
            return view;
        }

        /// <summary>
        /// Called once per OnCreateView, after inflation and before the view is returned, so
        /// overrides run before OnViewCreated.
        /// </summary>
        protected virtual void StyleView(View view)
        {
            // subclasses should override to do UI styling
        }

        /// <summary>
        /// The window token comes from the activity's focused view, then the root view, then the
        /// fragment's own view; if none is found, nothing happens.
        /// </summary>
        protected void HideKeyboard()
        {
            IBinder windowToken;
            if (((Activity)Activity).CurrentFocus != null)
            {
                windowToken = ((Activity)Activity).CurrentFocus.WindowToken;
            }
            else if (View?.RootView?.WindowToken != null)
            {
                windowToken = View.RootView.WindowToken;
            }
            else
            {
                windowToken = View?.WindowToken;
            }

            if (windowToken != null)
            {
                var inputManager = (InputMethodManager)Activity.GetSystemService(Context.InputMethodService);
                inputManager.HideSoftInputFromWindow(windowToken, HideSoftInputFlags.None);
            }
        }
    }


    public abstract class BaseFragment<TViewModel> : BaseFragment
        where TViewModel : class, MvvmCross.ViewModels.IMvxViewModel
    {

        public new TViewModel ViewModel
        {
            // An explicit cast, so a view model of another type throws InvalidCastException, while
            // null is returned as null.
            get { return (TViewModel)base.ViewModel; }
            set { base.ViewModel = value; }
        }
    }
}
