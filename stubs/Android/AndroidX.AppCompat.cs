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

        /// <summary>
        /// This stub always returns false; AppCompat's default looks for a parent activity intent,
        /// navigates up and returns true when one is found.
        /// </summary>
        public virtual bool OnSupportNavigateUp() => false;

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

        private bool displayHomeAsUpEnabled;

        private int homeAsUpIndicator;

        /// <summary>
        /// Only the flag is stored, so the toolbar gets no up button, unlike AppCompat, which shows
        /// one when this is enabled.
        /// </summary>
        public void SetDisplayHomeAsUpEnabled(bool showHomeAsUp) => displayHomeAsUpEnabled = showHomeAsUp;

        public void SetDefaultDisplayHomeAsUpEnabled(bool enabled) => displayHomeAsUpEnabled = enabled;

        public void SetHomeAsUpIndicator(int resId) => homeAsUpIndicator = resId;

        /// <summary>
        /// The drawable is dropped and the stored resource id reset to 0; AppCompat shows the given
        /// drawable as the up indicator.
        /// </summary>
        public void SetHomeAsUpIndicator(Android.Graphics.Drawables.Drawable indicator) => homeAsUpIndicator = 0;

        public class LayoutParams : ViewGroup.MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }

            public GravityFlags Gravity { get; set; }
        }
    }

    /// <summary>An AppCompat alert dialog. Its buttons do what the builder set when Click(which) is called.</summary>
    public class AlertDialog : Android.App.Dialog
    {
        public const int ButtonPositive = -1;
        public const int ButtonNegative = -2;

        private readonly Dictionary<int, EventHandler<DialogClickEventArgs>> buttons = new Dictionary<int, EventHandler<DialogClickEventArgs>>();
        private EventHandler<DialogClickEventArgs> itemHandler;

        protected AlertDialog(Context context) : base(context) { }

        public string Title { get; private set; }

        public string Message { get; private set; }

        public View View { get; private set; }

        public IReadOnlyList<string> Items { get; private set; }

        private int checkedItem = -1;
        private Android.Widget.IListAdapter listAdapter;

        private readonly Dictionary<int, string> buttonTexts = new Dictionary<int, string>();

        public void SetTitle(string title) => Title = title;

        public void SetMessage(string message) => Message = message;

        public void SetView(View view)
        {
            View = view;
            SetContentView(view);
        }

        private readonly Dictionary<int, Android.Widget.Button> buttonViews = new Dictionary<int, Android.Widget.Button>();

        /// <summary>The button view for ButtonPositive etc.; pressing it works like Click(which).</summary>
        public Android.Widget.Button GetButton(int whichButton)
        {
            if (!buttonViews.TryGetValue(whichButton, out var button))
            {
                button = new Android.Widget.Button(Context);
                button.Text = buttonTexts.TryGetValue(whichButton, out var text) ? text : string.Empty;
                button.Visibility = buttonTexts.ContainsKey(whichButton) ? ViewStates.Visible : ViewStates.Gone;
                button.Click += (s, e) => Click(whichButton);
                buttonViews[whichButton] = button;
            }
            return button;
        }

        /// <summary>The list of items (one text row per item once the dialog shows).</summary>
        public Android.Widget.ListView ListView => listView ??= new Android.Widget.ListView(Context);

        private Android.Widget.ListView listView;

        /// <summary>Fills the list with one row per item (or per adapter position); a tap on a row picks it.</summary>
        internal override void OnShown()
        {
            if (ListView.ChildCount > 0) return;
            var count = listAdapter?.Count ?? Items?.Count ?? 0;
            for (var i = 0; i < count; i++)
            {
                var index = i;
                var row = listAdapter != null
                    ? listAdapter.GetView(i, null, ListView)
                    : new Android.Widget.TextView(Context) { Text = Items[i] };
                row.Click += (s, e) => Click(index);
                ListView.AddView(row);
            }
        }

        /// <summary>The user presses a button (ButtonPositive, ...) or picks the item at that index.</summary>
        public void Click(int which)
        {
            if (which < 0)
            {
                if (buttons.TryGetValue(which, out var handler)) handler?.Invoke(this, new DialogClickEventArgs(which));
                // After any item tap the dialog stays open here, whereas AppCompat dismisses a
                // plain SetItems list after the tap and only single-choice lists stay open.
                Dismiss();
                return;
            }
            checkedItem = which;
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
            private Android.Widget.IListAdapter adapter;
            private int checkedItem = -1;
            private EventHandler<DialogClickEventArgs> itemHandler;

            public Builder(Context context) { this.context = context; }

            /// <summary>
            /// The theme resource id is ignored in this stub; AppCompat styles the dialog with that
            /// theme.
            /// </summary>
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

            public Builder SetItems(string[] items, EventHandler<DialogClickEventArgs> handler)
            {
                this.items = items;
                itemHandler = handler;
                return this;
            }

            public Builder SetSingleChoiceItems(Android.Widget.IListAdapter adapter, int checkedItem, EventHandler<DialogClickEventArgs> handler)
            {
                this.adapter = adapter;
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
                dialog.listAdapter = adapter;
                dialog.checkedItem = checkedItem;
                dialog.itemHandler = itemHandler;
                foreach (var pair in buttons)
                {
                    dialog.buttons[pair.Key] = pair.Value.Handler;
                    dialog.buttonTexts[pair.Key] = pair.Value.Text;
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

        private int navigationIconResource;

        public IMenu Menu => menu ??= new Menu(Context);

        private Menu menu;

        public event EventHandler<NavigationClickEventArgs> NavigationClick;

        /// <summary>
        /// Only the resource id is kept, so no navigation button appears, unlike AppCompat's
        /// Toolbar, which shows the icon.
        /// </summary>
        public void SetNavigationIcon(int resId) => navigationIconResource = resId;

        private int titleTextColor;

        /// <summary>
        /// The color is stored but never applied to the title, unlike AppCompat.
        /// </summary>
        public void SetTitleTextColor(int color) => titleTextColor = color;

        public void InflateMenu(int resId)
        {
            ((Menu)Menu).MenuResource = resId;
        }

        public event EventHandler<MenuItemClickEventArgs> MenuItemClick;

        /// <summary>The user picks the toolbar menu item with this id.</summary>
        public bool PerformMenuItemClick(int itemId)
        {
            var args = new MenuItemClickEventArgs(true, Menu.FindItem(itemId));
            MenuItemClick?.Invoke(this, args);
            return args.Handled;
        }

        public class MenuItemClickEventArgs : EventArgs
        {
            public MenuItemClickEventArgs(bool handled, IMenuItem item)
            {
                Handled = handled;
                Item = item;
            }

            public bool Handled { get; set; }

            public IMenuItem Item { get; }
        }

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

        public int MaxWidth { get; set; }

        public string QueryHint { get; set; }

        public void SetOnQueryTextListener(IOnQueryTextListener listener) => queryTextListener = listener;

        /// <summary>Sets the query text, as typing would; submits it when asked.</summary>
        public void SetQuery(string query, bool submit)
        {
            Query = query ?? string.Empty;
            queryTextListener?.OnQueryTextChange(Query);
            if (submit) queryTextListener?.OnQueryTextSubmit(Query);
        }

        public interface IOnQueryTextListener : IJavaObject
        {
            bool OnQueryTextChange(string newText);

            bool OnQueryTextSubmit(string query);
        }

    }
}

namespace AndroidX.AppCompat.Views
{
    internal static class Placeholder { }
}
