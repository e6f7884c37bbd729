// Stand-in for Android.Views (Android SDK): the view tree without a screen. A View keeps what is set
// on it, raises its events when told to (PerformClick etc.), and FindViewById<T>(id) hands out one view
// of the asked type per id: a child with that id if there is one, else one created on first ask and
// kept. LayoutInflater and MenuInflater only create and record views and menu items.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Util;

namespace Android.Views
{
    /// <summary>The views handed out by id for one owner (a view, an activity, a dialog).</summary>
    internal sealed class ViewLookup
    {
        private readonly Dictionary<int, View> views = new Dictionary<int, View>();

        public View Known(int id) => views.TryGetValue(id, out var known) ? known : null;

        public T Get<T>(int id, Context context) where T : View
        {
            if (views.TryGetValue(id, out var known) && known is T same)
                return same;
            var created = ViewFactory.Create<T>(context);
            if (created == null)
                return null;
            created.Id = id;
            views[id] = created;
            return created;
        }

    }

    internal static class ViewFactory
    {
        public static T Create<T>(Context context) where T : View
        {
            var type = typeof(T);
            if (type.IsAbstract || type.IsInterface)
                return null;
            var withContext = type.GetConstructor(new[] { typeof(Context) });
            if (withContext != null)
                return (T)withContext.Invoke(new object[] { context });
            var withAttributes = type.GetConstructor(new[] { typeof(Context), typeof(IAttributeSet) });
            if (withAttributes != null)
                return (T)withAttributes.Invoke(new object[] { context, null });
            return (T)Activator.CreateInstance(type, true);
        }
    }

    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8,
    }

    [Flags]
    public enum GravityFlags
    {
        NoGravity = 0,
        Top = 48,
        Bottom = 80,
        Left = 3,
        Right = 5,
        CenterVertical = 16,
        CenterHorizontal = 1,
        Center = 17,
        Start = 8388611,
        End = 8388613,
    }

    public enum FocusSearchDirection
    {
        Backward = 1,
        Forward = 2,
        Left = 17,
        Up = 33,
        Right = 66,
        Down = 130,
    }

    public enum TextAlignment
    {
        Inherit = 0,
        Gravity = 1,
        TextStart = 2,
        TextEnd = 3,
        Center = 4,
    }

    public enum MeasureSpecMode
    {
        Unspecified = 0,
        Exactly = 1073741824,
        AtMost = -2147483648,
    }

    [Flags]
    public enum WindowManagerFlags
    {
        Dither = 4096,
        KeepScreenOn = 128,
    }

    [Flags]
    public enum SoftInput
    {
        StateUnspecified = 0,
        StateAlwaysHidden = 3,
        AdjustResize = 16,
        AdjustPan = 32,
    }

    public enum MotionEventActions
    {
        Down = 0,
        Up = 1,
        Move = 2,
        Cancel = 3,
    }

    public class MotionEvent : Java.Lang.Object
    {
        public MotionEvent(MotionEventActions action, float x = 0, float y = 0)
        {
            Action = action;
            X = x;
            Y = y;
        }

        public MotionEventActions Action { get; }

        public float X { get; }

        public float Y { get; }

        public float RawX => X;

        public float RawY => Y;

        public MotionEventActions ActionMasked => Action;

        public float GetX() => X;

        public float GetY() => Y;
    }

    public class KeyEvent : Java.Lang.Object { }

    public interface IWindowManager { }

    public class Window
    {
        internal Window(Context context)
        {
            Context = context;
            Attributes = new WindowManagerLayoutParams();
        }

        public Context Context { get; }

        public WindowManagerLayoutParams Attributes { get; set; }

        public View DecorView => decorView ??= new FrameLayoutView(Context);

        private View decorView;

        public WindowManagerFlags Flags { get; private set; }

        public SoftInput SoftInputMode { get; private set; }

        public Drawable BackgroundDrawable { get; private set; }

        public void AddFlags(WindowManagerFlags flags) => Flags |= flags;

        public void ClearFlags(WindowManagerFlags flags) => Flags &= ~flags;

        public void SetSoftInputMode(SoftInput mode) => SoftInputMode = mode;

        public void SetBackgroundDrawable(Drawable drawable) => BackgroundDrawable = drawable;
    }

    public class WindowManagerLayoutParams : ViewGroup.LayoutParams
    {
        public WindowManagerLayoutParams() : base(MatchParent, MatchParent) { }

        public GravityFlags Gravity { get; set; }

        public float DimAmount { get; set; }
    }

    /// <summary>Plain container used for inflated layouts and window decor.</summary>
    internal sealed class FrameLayoutView : ViewGroup
    {
        public FrameLayoutView(Context context) : base(context) { }

        public int LayoutResource { get; set; }
    }

    public class View : Java.Lang.Object
    {
        private readonly ViewLookup lookup = new ViewLookup();
        private readonly Dictionary<int, Java.Lang.Object> keyedTags = new Dictionary<int, Java.Lang.Object>();
        private static int nextGeneratedId = 0x00FF0000;

        public View(Context context) { Context = context; }

        public View(Context context, IAttributeSet attrs) : this(context) { }

        public View(Context context, IAttributeSet attrs, int defStyleAttr) : this(context) { }

        protected View(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public Context Context { get; private set; }

        /// <summary>
        /// Id defaults to 0 here and FindInTree never matches id 0, whereas Android's default id is
        /// View.NO_ID (-1) and findViewById(-1) returns null.
        /// </summary>
        public virtual int Id { get; set; }

        public virtual Java.Lang.Object Tag { get; set; }

        public virtual ViewStates Visibility { get; set; }

        public virtual bool Enabled { get; set; } = true;

        public virtual bool Clickable { get; set; }

        public virtual bool Focusable { get; set; }

        public virtual bool FocusableInTouchMode { get; set; }

        public virtual bool Selected { get; set; }

        public virtual bool Activated { get; set; }

        public virtual float Alpha { get; set; } = 1f;

        public virtual float Elevation { get; set; }

        public virtual float TranslationX { get; set; }

        public virtual float TranslationY { get; set; }

        public virtual float Rotation { get; set; }

        public virtual float ScaleX { get; set; } = 1f;

        public virtual float ScaleY { get; set; } = 1f;

        public int Top { get; set; }

        public virtual ViewGroup.LayoutParams LayoutParameters { get; set; }

        public virtual Drawable Background { get; set; }

        public virtual ColorStateList BackgroundTintList { get; set; }

        public virtual TextAlignment TextAlignment { get; set; }

        public virtual string ContentDescription { get; set; }

        public bool IsFocused { get; private set; }

        public bool HasFocus => IsFocused;

        public IViewParent Parent { get; internal set; }

        public View RootView
        {
            get
            {
                View view = this;
                while (view.Parent is View parent) view = parent;
                return view;
            }
        }

        public IBinder WindowToken { get; } = new Binder();

        public int Width { get; set; }

        public int Height { get; set; }

        public int MeasuredWidth { get; private set; }

        public int MeasuredHeight { get; private set; }

        public int PaddingLeft { get; private set; }

        public int PaddingTop { get; private set; }

        public int PaddingRight { get; private set; }

        public int PaddingBottom { get; private set; }

        public int MinimumHeight { get; private set; }

        public int MinimumWidth { get; private set; }

        public Resources Resources => Context?.Resources ?? Resources.System;

        public event EventHandler Click;

        public event EventHandler<LongClickEventArgs> LongClick;

        public event EventHandler<TouchEventArgs> Touch;

        public event EventHandler<FocusChangeEventArgs> FocusChange;

        public event EventHandler<ScrollChangeEventArgs> ScrollChange;

        /// <summary>
        /// The first call gives 0x00FF0001 and ids keep rising without wrapping, whereas Android
        /// starts at 1 and wraps back to 1 past 0x00FFFFFF.
        /// </summary>
        public static int GenerateViewId() => ++nextGeneratedId;

        public int ScrollX { get; private set; }

        public int ScrollY { get; private set; }

        /// <summary>Scrolls the content; a change raises ScrollChange.</summary>
        public void ScrollTo(int x, int y)
        {
            if (x == ScrollX && y == ScrollY) return;
            var args = new ScrollChangeEventArgs(this, x, y, ScrollX, ScrollY);
            ScrollX = x;
            ScrollY = y;
            ScrollChange?.Invoke(this, args);
        }

        /// <summary>The view with this id if it is of the asked type; else one of that type, created
        /// on first ask (a view group takes it in as a child) and handed out again after.</summary>
        public virtual T FindViewById<T>(int id) where T : View
        {
            var found = FindInTree(id);
            if (found is T same)
                return same;
            if (this is ViewGroup group)
            {
                // The class the app's layouts give this id, when it is a kind of the asked type
                // (e.g. an MvxListView asked for as a ListView).
                if (found == null && LayoutInflater.LayoutViewTypes.TryGetValue(id, out var known) && known != typeof(T) && typeof(T).IsAssignableFrom(known))
                    return (T)FindViewById(id);
                // Where Android returns null for an id that no view carries, the stub creates a
                // view of the asked type and adds it to this group, after taking a found view of
                // another type out of its parent.
                var created = ViewFactory.Create<T>(Context);
                if (created == null)
                    return null;
                created.Id = id;
                if (found?.Parent is ViewGroup parent) parent.RemoveView(found);
                group.AddView(created);
                return created;
            }
            // In Android a view that isn't a group matches only its own id; here any other id gets
            // a created view that is kept per id and never joins the tree.
            return lookup.Get<T>(id, Context);
        }

        /// <summary>The view with this id; when none exists yet, one of the class the app's layouts give
        /// it (LayoutInflater.LayoutViewTypes), else a plain view group.</summary>
        public View FindViewById(int id)
        {
            var found = FindInTree(id) ?? (this is ViewGroup ? null : lookup.Known(id));
            if (found != null) return found;
            var type = LayoutInflater.LayoutViewTypes.TryGetValue(id, out var known) ? known : typeof(FrameLayoutView);
            return (View)GenericFindViewById.MakeGenericMethod(type).Invoke(this, new object[] { id });
        }

        private static readonly System.Reflection.MethodInfo GenericFindViewById =
            typeof(View).GetMethods().First(m => m.Name == nameof(FindViewById) && m.IsGenericMethodDefinition);

        internal virtual View FindInTree(int id) => Id == id && id != 0 ? this : null;

        public Java.Lang.Object GetTag(int key) => keyedTags.TryGetValue(key, out var value) ? value : null;

        public void SetTag(int key, Java.Lang.Object value) => keyedTags[key] = value;

        public virtual void SetBackgroundColor(Color color) => Background = new ColorDrawable(color);

        /// <summary>
        /// The resource id is ignored and the background becomes a transparent ColorDrawable,
        /// whereas Android loads the drawable that the id names.
        /// </summary>
        public virtual void SetBackgroundResource(int resid) => Background = new ColorDrawable(Color.Transparent);

        public void SetBackgroundDrawable(Drawable drawable) => Background = drawable;

        public void SetPadding(int left, int top, int right, int bottom)
        {
            PaddingLeft = left;
            PaddingTop = top;
            PaddingRight = right;
            PaddingBottom = bottom;
        }

        public void SetMinimumHeight(int minHeight) => MinimumHeight = minHeight;

        public void SetMinimumWidth(int minWidth) => MinimumWidth = minWidth;

        public bool HasOnClickListeners => Click != null;

        /// <summary>The visible part of the window: all of the root view, as no keyboard covers it.</summary>
        public void GetWindowVisibleDisplayFrame(Rect outRect)
        {
            var root = RootView;
            outRect.Left = 0;
            outRect.Top = 0;
            outRect.Right = root.Width;
            outRect.Bottom = root.Height;
        }

        /// <summary>
        /// Only OnDraw runs, whereas Android's draw also paints the background and dispatches
        /// drawing to child views.
        /// </summary>
        public virtual void Draw(Canvas canvas) => OnDraw(canvas);

        public void SetOnTouchListener(IOnTouchListener listener) => onTouchListener = listener;

        private IOnTouchListener onTouchListener;

        public bool RequestFocus()
        {
            // Focus is always granted and FocusChange is raised on each call, even when the view
            // is already focused, whereas Android refuses a view that isn't focusable and moves
            // focus away from any other view.
            IsFocused = true;
            FocusChange?.Invoke(this, new FocusChangeEventArgs(true));
            return true;
        }

        public void ClearFocus()
        {
            if (!IsFocused) return;
            IsFocused = false;
            FocusChange?.Invoke(this, new FocusChangeEventArgs(false));
        }

        public virtual bool PerformClick()
        {
            // Android's performClick doesn't check Enabled and returns whether a click listener
            // ran; the stub returns false for a disabled view and true for an enabled one even
            // with no Click handler.
            if (!Enabled) return false;
            Click?.Invoke(this, EventArgs.Empty);
            return true;
        }

        public virtual bool PerformLongClick()
        {
            if (!Enabled) return false;
            // Handled starts true, so an enabled view reports the long click as handled even with
            // no LongClick handler, whereas Android returns false when nothing consumes it.
            var args = new LongClickEventArgs(true);
            LongClick?.Invoke(this, args);
            return args.Handled;
        }

        public virtual bool DispatchTouchEvent(MotionEvent e)
        {
            if (onTouchListener != null && Enabled && onTouchListener.OnTouch(this, e))
                return true;
            if (Touch != null)
            {
                var args = new TouchEventArgs(true, e);
                Touch.Invoke(this, args);
                if (args.Handled) return true;
            }
            return OnTouchEvent(e);
        }

        public virtual bool OnTouchEvent(MotionEvent e) => false;

        public bool PostDelayed(Action action, long delayMillis)
        {
            // The action runs at once on the calling thread and delayMillis is ignored, whereas
            // Android queues it on the UI thread to run after the delay.
            action?.Invoke();
            return true;
        }

        public void Invalidate() { }

        public void RequestLayout() { }

        public void Measure(int widthMeasureSpec, int heightMeasureSpec) => OnMeasure(widthMeasureSpec, heightMeasureSpec);

        protected virtual void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            // The spec's size is taken for every mode, Unspecified included, whereas Android's
            // default uses the suggested minimum size when the mode is Unspecified.
            SetMeasuredDimension(MeasureSpec.GetSize(widthMeasureSpec), MeasureSpec.GetSize(heightMeasureSpec));
        }

        protected void SetMeasuredDimension(int measuredWidth, int measuredHeight)
        {
            MeasuredWidth = measuredWidth;
            MeasuredHeight = measuredHeight;
        }

        protected virtual void OnDraw(Canvas canvas) { }

        protected virtual void OnAttachedToWindow() { }

        protected virtual void OnDetachedFromWindow() { }

        public bool IsAttachedToWindow { get; private set; }

        public event EventHandler<ViewAttachedToWindowEventArgs> ViewAttachedToWindow;

        public event EventHandler<ViewDetachedFromWindowEventArgs> ViewDetachedFromWindow;

        internal virtual void DispatchAttachedToWindow()
        {
            if (IsAttachedToWindow) return;
            IsAttachedToWindow = true;
            OnAttachedToWindow();
            ViewAttachedToWindow?.Invoke(this, new ViewAttachedToWindowEventArgs(this));
        }

        internal virtual void DispatchDetachedFromWindow()
        {
            if (!IsAttachedToWindow) return;
            IsAttachedToWindow = false;
            OnDetachedFromWindow();
            ViewDetachedFromWindow?.Invoke(this, new ViewDetachedFromWindowEventArgs(this));
        }

        public class ViewAttachedToWindowEventArgs : EventArgs
        {
            public ViewAttachedToWindowEventArgs(View attachedView) { AttachedView = attachedView; }

            public View AttachedView { get; }
        }

        public class ViewDetachedFromWindowEventArgs : EventArgs
        {
            public ViewDetachedFromWindowEventArgs(View detachedView) { DetachedView = detachedView; }

            public View DetachedView { get; }
        }

        public virtual IList<View> GetFocusables(FocusSearchDirection direction) => new List<View> { this };

        public void StartAnimation(Animations.Animation animation) => animation?.Start();

        public class MeasureSpec
        {
            private const int ModeMask = unchecked((int)0xC0000000);

            public static int MakeMeasureSpec(int size, MeasureSpecMode mode) => (size & ~ModeMask) | ((int)mode & ModeMask);

            public static int GetSize(int measureSpec) => measureSpec & ~ModeMask;

            public static MeasureSpecMode GetMode(int measureSpec) => (MeasureSpecMode)(measureSpec & ModeMask);
        }

        public interface IOnTouchListener : IJavaObject
        {
            bool OnTouch(View v, MotionEvent e);
        }

        public class LongClickEventArgs : EventArgs
        {
            public LongClickEventArgs(bool handled) { Handled = handled; }

            public bool Handled { get; set; }
        }

        public class TouchEventArgs : EventArgs
        {
            public TouchEventArgs(bool handled, MotionEvent e)
            {
                Handled = handled;
                Event = e;
            }

            public bool Handled { get; set; }

            public MotionEvent Event { get; }
        }

        public class FocusChangeEventArgs : EventArgs
        {
            public FocusChangeEventArgs(bool hasFocus) { HasFocus = hasFocus; }

            public bool HasFocus { get; }
        }

        public class ScrollChangeEventArgs : EventArgs
        {
            public ScrollChangeEventArgs(View v, int scrollX, int scrollY, int oldScrollX, int oldScrollY)
            {
                V = v;
                ScrollX = scrollX;
                ScrollY = scrollY;
                OldScrollX = oldScrollX;
                OldScrollY = oldScrollY;
            }

            public View V { get; }

            public int ScrollX { get; }

            public int ScrollY { get; }

            public int OldScrollX { get; }

            public int OldScrollY { get; }
        }

    }

    public enum Keycode
    {
        Unknown = 0,
        Back = 4,
        Enter = 66,
        Del = 67,
    }

    public interface IViewParent { }

    public class ViewGroup : View, IViewParent
    {
        private readonly List<View> children = new List<View>();

        public ViewGroup(Context context) : base(context) { }

        public ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public ViewGroup(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

        protected ViewGroup(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public int ChildCount => children.Count;

        public View GetChildAt(int index) => index >= 0 && index < children.Count ? children[index] : null;

        public virtual void AddView(View child) => AddView(child, -1);

        public virtual void AddView(View child, int index)
        {
            // A null child is ignored and a child that has a parent is moved silently, whereas
            // Android throws IllegalArgumentException for null and IllegalStateException when the
            // child already has a parent.
            if (child == null) return;
            if (child.Parent is ViewGroup old) old.RemoveView(child);
            // Any index below zero or past the end appends here, whereas Android appends for a
            // negative index but throws IndexOutOfBoundsException for one greater than the child
            // count.
            if (index < 0 || index > children.Count) children.Add(child); else children.Insert(index, child);
            child.Parent = this;
            if (IsAttachedToWindow) child.DispatchAttachedToWindow();
        }

        public virtual void AddView(View child, LayoutParams layoutParams)
        {
            if (child != null) child.LayoutParameters = layoutParams;
            AddView(child);
        }

        public virtual void AddView(View child, int index, LayoutParams layoutParams)
        {
            if (child != null) child.LayoutParameters = layoutParams;
            AddView(child, index);
        }

        public virtual void RemoveView(View child)
        {
            if (child == null || !children.Remove(child)) return;
            child.Parent = null;
            child.DispatchDetachedFromWindow();
        }

        public virtual void RemoveAllViews()
        {
            foreach (var child in children.ToArray()) RemoveView(child);
        }

        internal override void DispatchAttachedToWindow()
        {
            base.DispatchAttachedToWindow();
            foreach (var child in children.ToArray()) child.DispatchAttachedToWindow();
        }

        internal override void DispatchDetachedFromWindow()
        {
            foreach (var child in children.ToArray()) child.DispatchDetachedFromWindow();
            base.DispatchDetachedFromWindow();
        }

        internal override View FindInTree(int id)
        {
            var self = base.FindInTree(id);
            if (self != null) return self;
            foreach (var child in children.ToArray())
            {
                var found = child.FindInTree(id);
                if (found != null) return found;
            }
            return null;
        }

        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public const int WrapContent = -2;

            public LayoutParams(int width, int height)
            {
                Width = width;
                Height = height;
            }

            /// <summary>
            /// A null source gives WrapContent for both sizes, whereas Android's copy constructor
            /// throws NullPointerException.
            /// </summary>
            public LayoutParams(LayoutParams source) : this(source?.Width ?? WrapContent, source?.Height ?? WrapContent) { }

            public int Width { get; set; }

            public int Height { get; set; }
        }

        public class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(int width, int height) : base(width, height) { }

            public MarginLayoutParams(LayoutParams source) : base(source) { }

            public int LeftMargin { get; set; }

            public int TopMargin { get; set; }

            public int RightMargin { get; set; }

            public int BottomMargin { get; set; }

            public void SetMargins(int left, int top, int right, int bottom)
            {
                LeftMargin = left;
                TopMargin = top;
                RightMargin = right;
                BottomMargin = bottom;
            }
        }
    }

    public class LayoutInflater : Java.Lang.Object
    {
        public LayoutInflater(Context context) { Context = context; }

        public Context Context { get; }

        public static LayoutInflater From(Context context) => new LayoutInflater(context);

        /// <summary>Creates a plain container standing for the layout; attached to root when asked.</summary>
        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            // No layout is read: every resource gives an empty FrameLayoutView, and with a root
            // but no attaching, no layout params are taken from the root as Android does.
            var view = new FrameLayoutView(root?.Context ?? Context) { LayoutResource = resource };
            if (root != null && attachToRoot)
            {
                root.AddView(view);
                return root;
            }
            return view;
        }

        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

        /// <summary>The view class each view id has in the app's layouts, for FindViewById(id) without a
        /// type. The host may fill it; an id not listed gives a plain view group.</summary>
        public static IDictionary<int, Type> LayoutViewTypes { get; } = new Dictionary<int, Type>();
    }

    public interface IMenu
    {
        IMenuItem FindItem(int id);

        IMenuItem Add(int groupId, int itemId, int order, string title);

        void Clear();

        void RemoveItem(int id);

        int Size();

        IMenuItem GetItem(int index);
    }

    public enum ShowAsAction
    {
        Never = 0,
        IfRoom = 1,
        Always = 2,
    }

    public interface IMenuItem
    {
        int ItemId { get; }

        Java.Lang.ICharSequence TitleFormatted { get; }

        IMenuItem SetTitle(string title);

        IMenuItem SetTitle(Java.Lang.ICharSequence title);

        IMenuItem SetVisible(bool visible);

        IMenuItem SetEnabled(bool enabled);

        IMenuItem SetIcon(int iconRes);

        IMenuItem SetIcon(Drawable icon);

        IMenuItem SetActionView(View view);

        IMenuItem SetActionView(int resId);

        IMenuItem SetChecked(bool isChecked);

        bool IsVisible { get; }

        bool IsEnabled { get; }

        bool IsChecked { get; }

        Drawable Icon { get; }

        View ActionView { get; }

        bool ExpandActionView();

        bool CollapseActionView();

        IMenuItem SetOnActionExpandListener(IMenuItemOnActionExpandListener listener);
    }

    public interface IMenuItemOnActionExpandListener : IJavaObject
    {
        bool OnMenuItemActionCollapse(IMenuItem item);

        bool OnMenuItemActionExpand(IMenuItem item);
    }

    /// <summary>A menu: items are created on first ask by id and kept.</summary>
    public class Menu : Java.Lang.Object, IMenu
    {
        private readonly List<MenuItem> items = new List<MenuItem>();

        public Context Context { get; }

        public Menu(Context context) { Context = context; }

        public int MenuResource { get; internal set; }

        public IMenuItem FindItem(int id)
        {
            // An id that isn't in the menu gets a new untitled item, which is added and returned,
            // whereas Android's findItem returns null.
            var item = items.FirstOrDefault(i => i.ItemId == id);
            if (item == null)
            {
                item = new MenuItem(id, null);
                items.Add(item);
            }
            return item;
        }

        public IMenuItem Add(int groupId, int itemId, int order, string title)
        {
            var item = new MenuItem(itemId, title);
            items.Add(item);
            return item;
        }

        public void Clear() => items.Clear();

        public void RemoveItem(int id) => items.RemoveAll(i => i.ItemId == id);

        public int Size() => items.Count;

        public IMenuItem GetItem(int index) => items[index];
    }

    public class MenuItem : Java.Lang.Object, IMenuItem
    {
        private IMenuItemOnActionExpandListener expandListener;

        public MenuItem(int itemId, string title)
        {
            ItemId = itemId;
            TitleFormatted = title == null ? null : new Java.Lang.String(title);
        }

        public int ItemId { get; }

        public Java.Lang.ICharSequence TitleFormatted { get; private set; }

        public bool IsVisible { get; private set; } = true;

        public bool IsEnabled { get; private set; } = true;

        public bool IsChecked { get; private set; }

        public int IconResource { get; private set; }

        public Drawable Icon { get; private set; }

        public View ActionView { get; private set; }

        public bool IsActionViewExpanded { get; private set; }

        public IMenuItem SetTitle(string title) { TitleFormatted = title == null ? null : new Java.Lang.String(title); return this; }

        public IMenuItem SetTitle(Java.Lang.ICharSequence title) { TitleFormatted = title; return this; }

        public IMenuItem SetVisible(bool visible) { IsVisible = visible; return this; }

        public IMenuItem SetEnabled(bool enabled) { IsEnabled = enabled; return this; }

        public IMenuItem SetIcon(int iconRes) { IconResource = iconRes; return this; }

        public IMenuItem SetIcon(Drawable icon) { Icon = icon; return this; }

        public IMenuItem SetActionView(View view) { ActionView = view; return this; }

        public IMenuItem SetActionView(int resId) { ActionView = new View(null); return this; }

        public IMenuItem SetChecked(bool isChecked) { IsChecked = isChecked; return this; }

        public bool ExpandActionView()
        {
            // The item is marked expanded before the listener is asked and stays so whatever the
            // listener returns, whereas Android returns false for an item with no collapsible
            // action view and doesn't expand when the listener refuses.
            IsActionViewExpanded = true;
            return expandListener?.OnMenuItemActionExpand(this) ?? true;
        }

        public bool CollapseActionView()
        {
            IsActionViewExpanded = false;
            return expandListener?.OnMenuItemActionCollapse(this) ?? true;
        }

        public IMenuItem SetOnActionExpandListener(IMenuItemOnActionExpandListener listener)
        {
            expandListener = listener;
            return this;
        }
    }

    public class MenuInflater : Java.Lang.Object
    {
        public MenuInflater(Context context) { Context = context; }

        public Context Context { get; }

        /// <summary>Records which menu resource was inflated; items come into being when asked by id.</summary>
        public void Inflate(int menuRes, IMenu menu)
        {
            // No items are read from the resource, whereas Android's inflate adds the menu's
            // items; here FindItem creates them on first ask.
            if (menu is Menu known) known.MenuResource = menuRes;
        }
    }
}

namespace Android.Views.InputMethods
{
    public enum HideSoftInputFlags
    {
        None = 0,
        ImplicitOnly = 1,
        NotAlways = 2,
    }

    public enum ShowFlags
    {
        Implicit = 1,
        Forced = 2,
    }

    public enum ImeAction
    {
        ImeNull = 0,
        None = 1,
        Go = 2,
        Search = 3,
        Send = 4,
        Next = 5,
        Done = 6,
    }

    /// <summary>No keyboard on the host: records whether it was last asked to show.</summary>
    public class InputMethodManager : Java.Lang.Object
    {
        public bool IsKeyboardShown { get; private set; }

        public bool IsAcceptingText => IsKeyboardShown;

        public bool HideSoftInputFromWindow(Android.OS.IBinder windowToken, HideSoftInputFlags flags)
        {
            var wasShown = IsKeyboardShown;
            IsKeyboardShown = false;
            return wasShown;
        }

        public bool ShowSoftInput(View view, ShowFlags flags)
        {
            IsKeyboardShown = true;
            return true;
        }

        public void ToggleSoftInput(ShowFlags showFlags, HideSoftInputFlags hideFlags) => IsKeyboardShown = !IsKeyboardShown;
    }
}

namespace Android.Views.Animations
{
    public class Animation : Java.Lang.Object
    {
        public long Duration { get; set; }

        public event EventHandler AnimationEnd;

        /// <summary>
        /// AnimationEnd fires at once and Duration is ignored, whereas Android raises it only after
        /// the animation has run.
        /// </summary>
        internal void Start() => AnimationEnd?.Invoke(this, EventArgs.Empty);
    }

    public static class AnimationUtils
    {
        public static Animation LoadAnimation(Context context, int id) => new Animation();
    }
}

namespace Android.Views
{
    /// <summary>Stand-in for Android's gesture detector: a down then an up is handed to the listener as a
    /// fling, with the distance moved as its velocity (the stand-in's events carry no time).</summary>
    public class GestureDetector : Java.Lang.Object
    {
        private readonly IOnGestureListener listener;
        private MotionEvent down;

        public GestureDetector(Android.Content.Context context, IOnGestureListener listener)
        {
            this.listener = listener;
        }

        public bool OnTouchEvent(MotionEvent e)
        {
            if (e.Action == MotionEventActions.Down)
            {
                down = e;
                return listener.OnDown(e);
            }
            if (e.Action == MotionEventActions.Up && down != null)
            {
                var start = down;
                down = null;
                // OnFling follows every up that comes after a down, however small the move,
                // whereas Android calls it only when the velocity, measured in pixels per second,
                // passes its minimum fling velocity.
                return listener.OnFling(start, e, e.X - start.X, e.Y - start.Y);
            }
            return false;
        }

        public interface IOnGestureListener : Android.Runtime.IJavaObject
        {
            bool OnDown(MotionEvent e);

            bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY);
        }

        public class SimpleOnGestureListener : Java.Lang.Object, IOnGestureListener
        {
            public virtual bool OnDown(MotionEvent e) => false;

            public virtual bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY) => false;
        }
    }
}
