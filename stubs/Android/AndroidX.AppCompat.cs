// Stand-in for AndroidX.AppCompat (AndroidX AppCompat library): AppCompatActivity with its support
// action bar, the AppCompat AlertDialog and its builder (buttons can be "pressed" by the host through
// Click), the Toolbar (raises NavigationClick when its navigation button is pressed) and SearchView.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace AndroidX.AppCompat.App
{
    public class AppCompatActivity : AndroidX.Fragment.App.FragmentActivity
    {
        public AppCompatActivity() { }

        protected AppCompatActivity(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public ActionBar SupportActionBar { get; private set; }

        public void SetSupportActionBar(AndroidX.AppCompat.Widget.Toolbar toolbar) =>
            SupportActionBar = toolbar == null ? null : new ActionBar(toolbar);

        public virtual bool OnSupportNavigateUp() => false;

        public void InvalidateSupportOptionsMenu() => InvalidateOptionsMenu();
    }

    /// <summary>The action bar over a toolbar: its settings go to the toolbar.</summary>
    public class ActionBar : Java.Lang.Object
    {
        internal ActionBar(AndroidX.AppCompat.Widget.Toolbar toolbar) { Toolbar = toolbar; }

        public AndroidX.AppCompat.Widget.Toolbar Toolbar { get; }

        public string Title
        {
            get => Toolbar.Title;
            set => Toolbar.Title = value;
        }

        public bool DisplayHomeAsUpEnabled { get; private set; }

        public int HomeAsUpIndicator { get; private set; }

        public View CustomView { get; private set; }

        public void SetDisplayHomeAsUpEnabled(bool showHomeAsUp) => DisplayHomeAsUpEnabled = showHomeAsUp;

        public void SetDefaultDisplayHomeAsUpEnabled(bool enabled) => DisplayHomeAsUpEnabled = enabled;

        public void SetHomeAsUpIndicator(int resId) => HomeAsUpIndicator = resId;

        public void SetCustomView(View view, LayoutParams layoutParams) => CustomView = view;

        public void SetDisplayShowCustomEnabled(bool enabled) { }

        public void SetDisplayShowTitleEnabled(bool enabled) { }

        public void Show() => Toolbar.Visibility = ViewStates.Visible;

        public void Hide() => Toolbar.Visibility = ViewStates.Gone;

        public class LayoutParams : ViewGroup.MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }

            public LayoutParams(int width, int height, GravityFlags gravity) : base(width, height) { Gravity = gravity; }

            public GravityFlags Gravity { get; set; }
        }
    }

    /// <summary>An AppCompat alert dialog. Its buttons do what the builder set when Click(which) is called.</summary>
    public class AlertDialog : Android.App.Dialog
    {
        public const int ButtonPositive = -1;
        public const int ButtonNegative = -2;
        public const int ButtonNeutral = -3;

        private readonly Dictionary<int, EventHandler<DialogClickEventArgs>> buttons = new Dictionary<int, EventHandler<DialogClickEventArgs>>();
        private EventHandler<DialogClickEventArgs> itemHandler;

        protected AlertDialog(Context context) : base(context) { }

        public string Title { get; private set; }

        public string Message { get; private set; }

        public View View { get; private set; }

        public IReadOnlyList<string> Items { get; private set; }

        public int CheckedItem { get; private set; } = -1;

        public IDictionary<int, string> ButtonTexts { get; } = new Dictionary<int, string>();

        public void SetTitle(string title) => Title = title;

        public void SetMessage(string message) => Message = message;

        public void SetView(View view)
        {
            View = view;
            SetContentView(view);
        }

        /// <summary>The user presses a button (ButtonPositive, ...) or picks the item at that index.</summary>
        public void Click(int which)
        {
            if (which < 0)
            {
                if (buttons.TryGetValue(which, out var handler)) handler?.Invoke(this, new DialogClickEventArgs(which));
                Dismiss();
                return;
            }
            CheckedItem = which;
            itemHandler?.Invoke(this, new DialogClickEventArgs(which));
        }

        public class Builder : Java.Lang.Object
        {
            private readonly Context context;
            private readonly Dictionary<int, (string Text, EventHandler<DialogClickEventArgs> Handler)> buttons =
                new Dictionary<int, (string, EventHandler<DialogClickEventArgs>)>();
            private string title;
            private string message;
            private View view;
            private bool cancelable = true;
            private string[] items;
            private int checkedItem = -1;
            private EventHandler<DialogClickEventArgs> itemHandler;

            public Builder(Context context) { this.context = context; }

            public Builder(Context context, int themeResId) : this(context) { }

            public Context Context => context;

            public Builder SetTitle(string title) { this.title = title; return this; }

            public Builder SetMessage(string message) { this.message = message; return this; }

            public Builder SetView(View view) { this.view = view; return this; }

            public Builder SetCancelable(bool cancelable) { this.cancelable = cancelable; return this; }

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                buttons[ButtonPositive] = (text, handler);
                return this;
            }

            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                buttons[ButtonNegative] = (text, handler);
                return this;
            }

            public Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                buttons[ButtonNeutral] = (text, handler);
                return this;
            }

            public Builder SetItems(string[] items, EventHandler<DialogClickEventArgs> handler)
            {
                this.items = items;
                itemHandler = handler;
                return this;
            }

            public Builder SetSingleChoiceItems(string[] items, int checkedItem, EventHandler<DialogClickEventArgs> handler)
            {
                this.items = items;
                this.checkedItem = checkedItem;
                itemHandler = handler;
                return this;
            }

            public AlertDialog Create()
            {
                var dialog = new AlertDialog(context);
                dialog.SetTitle(title);
                dialog.SetMessage(message);
                if (view != null) dialog.SetView(view);
                dialog.SetCancelable(cancelable);
                dialog.Items = items;
                dialog.CheckedItem = checkedItem;
                dialog.itemHandler = itemHandler;
                foreach (var pair in buttons)
                {
                    dialog.buttons[pair.Key] = pair.Value.Handler;
                    dialog.ButtonTexts[pair.Key] = pair.Value.Text;
                }
                return dialog;
            }

            public AlertDialog Show()
            {
                var dialog = Create();
                dialog.Show();
                return dialog;
            }
        }
    }
}

namespace AndroidX.AppCompat.Widget
{
    public class Toolbar : Android.Views.ViewGroup
    {
        public Toolbar(Context context) : base(context) { }

        public Toolbar(Context context, IAttributeSet attrs) : base(context, attrs) { }

        protected Toolbar(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public string Title { get; set; }

        public string Subtitle { get; set; }

        public int NavigationIconResource { get; private set; }

        public Drawable NavigationIcon { get; set; }

        public IMenu Menu => menu ??= new Menu(Context);

        private Menu menu;

        public event EventHandler<NavigationClickEventArgs> NavigationClick;

        public void SetNavigationIcon(int resId) => NavigationIconResource = resId;

        /// <summary>The user presses the navigation (back/close) button.</summary>
        public void PerformNavigationClick() => NavigationClick?.Invoke(this, new NavigationClickEventArgs(this));

        public class NavigationClickEventArgs : EventArgs
        {
            public NavigationClickEventArgs(View view) { View = view; }

            public View View { get; }
        }
    }

    public class SearchView : Android.Widget.LinearLayout
    {
        private IOnQueryTextListener queryTextListener;

        public SearchView(Context context) : base(context) { }

        public SearchView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public string Query { get; private set; } = string.Empty;

        public string QueryHint { get; set; }

        public bool Iconified { get; set; } = true;

        public event EventHandler<QueryTextChangeEventArgs> QueryTextChange;

        public event EventHandler<QueryTextSubmitEventArgs> QueryTextSubmit;

        public void SetOnQueryTextListener(IOnQueryTextListener listener) => queryTextListener = listener;

        /// <summary>Sets the query text, as typing would; submits it when asked.</summary>
        public void SetQuery(string query, bool submit)
        {
            Query = query ?? string.Empty;
            queryTextListener?.OnQueryTextChange(Query);
            QueryTextChange?.Invoke(this, new QueryTextChangeEventArgs(true, Query));
            if (!submit) return;
            queryTextListener?.OnQueryTextSubmit(Query);
            QueryTextSubmit?.Invoke(this, new QueryTextSubmitEventArgs(true, Query));
        }

        public interface IOnQueryTextListener : IJavaObject
        {
            bool OnQueryTextChange(string newText);

            bool OnQueryTextSubmit(string query);
        }

        public class QueryTextChangeEventArgs : EventArgs
        {
            public QueryTextChangeEventArgs(bool handled, string newText)
            {
                Handled = handled;
                NewText = newText;
            }

            public bool Handled { get; set; }

            public string NewText { get; }
        }

        public class QueryTextSubmitEventArgs : EventArgs
        {
            public QueryTextSubmitEventArgs(bool handled, string query)
            {
                Handled = handled;
                Query = query;
            }

            public bool Handled { get; set; }

            public string Query { get; }
        }
    }
}

namespace AndroidX.AppCompat.Views
{
    internal static class Placeholder { }
}
