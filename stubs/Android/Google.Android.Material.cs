// Stand-in for Google.Android.Material (Material Components for Android): navigation views raise
// NavigationItemSelected when an item is picked (SelectItem), the snackbar keeps its text and action
// and reports shown/dismissed to its callbacks, and the text field and buttons are plain widgets.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Google.Android.Material.Snackbar
{
    public class Snackbar : Java.Lang.Object
    {
        public const int LengthIndefinite = -2;
        public const int LengthShort = -1;
        public const int LengthLong = 0;

        private readonly List<Callback> callbacks = new List<Callback>();
        private Action<View> action;

        private Snackbar(View view, string text, int duration)
        {
            View = view;
            Text = text;
            Duration = duration;
        }

        public View View { get; }

        public string Text { get; private set; }

        public string ActionText { get; private set; }

        public int Duration { get; private set; }

        public bool IsShown { get; private set; }

        public Color TextColor { get; private set; }

        public Color ActionTextColor { get; private set; }

        /// <summary>
        /// Accepts any view, unlike the library, which throws IllegalArgumentException when no
        /// suitable parent is found from the given view.
        /// </summary>
        public static Snackbar Make(View view, string text, int duration) => new Snackbar(view, text, duration);

        public Snackbar SetText(string message)
        {
            Text = message;
            return this;
        }

        public Snackbar SetDuration(int duration)
        {
            Duration = duration;
            return this;
        }

        public Snackbar SetAction(string text, Action<View> clickHandler)
        {
            ActionText = text;
            action = clickHandler;
            return this;
        }

        public Snackbar SetTextColor(Color color)
        {
            TextColor = color;
            return this;
        }

        public Snackbar SetActionTextColor(Color color)
        {
            ActionTextColor = color;
            return this;
        }

        public Snackbar AddCallback(Callback callback)
        {
            if (callback != null) callbacks.Add(callback);
            return this;
        }

        public void Show()
        {
            // The snackbar stays shown whatever its duration, unlike the library, which dismisses
            // it with DismissEventTimeout when the duration ends.
            if (IsShown) return;
            IsShown = true;
            foreach (var callback in callbacks.ToArray()) callback.OnShown(this);
        }

        public void Dismiss() => Dismissed(Callback.DismissEventManual);

        /// <summary>The user presses the snackbar's action: it runs and the snackbar goes away.</summary>
        public void PerformAction()
        {
            if (!IsShown) return;
            action?.Invoke(View);
            Dismissed(Callback.DismissEventAction);
        }

        private void Dismissed(int dismissEvent)
        {
            if (!IsShown) return;
            IsShown = false;
            foreach (var callback in callbacks.ToArray()) callback.OnDismissed(this, dismissEvent);
        }

        public class Callback : Java.Lang.Object
        {
            public const int DismissEventSwipe = 0;
            public const int DismissEventAction = 1;
            public const int DismissEventTimeout = 2;
            public const int DismissEventManual = 3;

            public virtual void OnShown(Snackbar sb) { }

            public virtual void OnDismissed(Snackbar transientBottomBar, int e) { }
        }
    }
}

namespace Google.Android.Material.Navigation
{
    public class NavigationView : FrameLayout
    {
        public NavigationView(Context context) : base(context) { }

        public NavigationView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public IMenu Menu => menu ??= new Menu(Context);

        private Menu menu;

        public event EventHandler<NavigationItemSelectedEventArgs> NavigationItemSelected;

        public int ItemTextAppearance { get; private set; }

        public void SetItemTextAppearance(int resId) => ItemTextAppearance = resId;

        /// <summary>
        /// Stores only the resource id and adds no items, unlike the library, which inflates the
        /// menu resource into Menu.
        /// </summary>
        public void InflateMenu(int resId) => ((Menu)Menu).MenuResource = resId;

        /// <summary>The user picks the menu item with this id.</summary>
        public bool SelectItem(int itemId)
        {
            var args = new NavigationItemSelectedEventArgs(true, Menu.FindItem(itemId));
            NavigationItemSelected?.Invoke(this, args);
            return args.Handled;
        }

        public class NavigationItemSelectedEventArgs : EventArgs
        {
            public NavigationItemSelectedEventArgs(bool handled, IMenuItem menuItem)
            {
                Handled = handled;
                MenuItem = menuItem;
            }

            public bool Handled { get; set; }

            public IMenuItem MenuItem { get; }
        }
    }
}

namespace Google.Android.Material.BottomNavigation
{
    public class BottomNavigationView : FrameLayout
    {
        private int selectedItemId;

        public BottomNavigationView(Context context) : base(context) { }

        public BottomNavigationView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public IMenu Menu => menu ??= new Menu(Context);

        private Menu menu;

        /// <summary>Selecting another item raises NavigationItemSelected.</summary>
        public int SelectedItemId
        {
            get => selectedItemId;
            set
            {
                selectedItemId = value;
                NavigationItemSelected?.Invoke(this, new NavigationItemSelectedEventArgs(true, Menu.FindItem(value)));
            }
        }

        public event EventHandler<NavigationItemSelectedEventArgs> NavigationItemSelected;

        public class NavigationItemSelectedEventArgs : EventArgs
        {
            public NavigationItemSelectedEventArgs(bool handled, IMenuItem item)
            {
                Handled = handled;
                Item = item;
            }

            public bool Handled { get; set; }

            public IMenuItem Item { get; }
        }
    }

    public class BottomNavigationMenuView : ViewGroup
    {
        public BottomNavigationMenuView(Context context) : base(context) { }

        public void UpdateMenuView() { }
    }

    public class BottomNavigationItemView : FrameLayout
    {
        public BottomNavigationItemView(Context context) : base(context) { }

        public bool Shifting { get; private set; }

        public IMenuItem ItemData { get; set; }

        public void SetShifting(bool shifting) => Shifting = shifting;

        public void SetChecked(bool isChecked) => ItemData?.SetChecked(isChecked);
    }
}

namespace Google.Android.Material.TextField
{
    public class TextInputLayout : LinearLayout
    {
        public TextInputLayout(Context context) : base(context) { }

        public TextInputLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public string Hint { get; set; }

        public string Error { get; set; }

        public bool ErrorEnabled { get; set; }

        /// <summary>The text field inside the layout.</summary>
        public EditText EditText => editText ??= new TextInputEditText(Context);

        /// <summary>
        /// The text field is made on first read, unlike the library, where EditText is null until
        /// an EditText child is added.
        /// </summary>
        private EditText editText;

        public bool HintEnabled { get; set; } = true;
    }

    public class TextInputEditText : EditText
    {
        public TextInputEditText(Context context) : base(context) { }

        public TextInputEditText(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }
}

namespace Google.Android.Material.FloatingActionButton
{
    public class FloatingActionButton : ImageButton
    {
        public FloatingActionButton(Context context) : base(context) { }

        public FloatingActionButton(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public void Show() => Visibility = ViewStates.Visible;

        public void Hide() => Visibility = ViewStates.Gone;
    }
}

namespace Google.Android.Material.AppBar { internal static class Placeholder { } }
namespace Google.Android.Material.Button { internal static class Placeholder { } }
namespace Google.Android.Material.Card { internal static class Placeholder { } }
namespace Google.Android.Material.Dialog { internal static class Placeholder { } }
namespace Google.Android.Material.Tabs { internal static class Placeholder { } }
