// Stand-in for Android.Widget (Android SDK): the widgets keep what is set on them (text, checked
// state, images, adapters) and raise their events when their state changes or when told to
// (PerformClick, PerformItemClick). Nothing is drawn; a Toast only records its last text.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Text;
using Android.Text.Method;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public enum Orientation
    {
        Horizontal = 0,
        Vertical = 1,
    }

    public enum ScrollState
    {
        Idle = 0,
        TouchScroll = 1,
        Fling = 2,
    }

    public enum ToastLength
    {
        Short = 0,
        Long = 1,
    }

    public class Toast : Java.Lang.Object
    {
        private Toast(Context context, string text, ToastLength duration)
        {
            Text = text;
            Duration = duration;
        }

        /// <summary>The text of the last toast shown.</summary>
        public static string LastShownText { get; private set; }

        public string Text { get; }

        public ToastLength Duration { get; }

        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(context, text, duration);

        public static Toast MakeText(Context context, int resId, ToastLength duration) =>
            new Toast(context, context?.Resources.GetString(resId), duration);

        public void Show() => LastShownText = Text;
    }

    public class TextView : View
    {
        private string text = string.Empty;

        public TextView(Context context) : base(context) { }

        public TextView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public TextView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

        protected TextView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        /// <summary>Setting the text raises BeforeTextChanged, TextChanged and AfterTextChanged, as on a device.</summary>
        public virtual string Text
        {
            get => text;
            set
            {
                var old = text;
                var now = value ?? string.Empty;
                BeforeTextChanged?.Invoke(this, new TextChangedEventArgs(old, 0, old.Length, now.Length));
                text = now;
                TextChanged?.Invoke(this, new TextChangedEventArgs(now, 0, old.Length, now.Length));
                AfterTextChanged?.Invoke(this, new AfterTextChangedEventArgs(Editable.From(now)));
            }
        }

        public Java.Lang.ICharSequence TextFormatted
        {
            get => new Java.Lang.String(Text);
            set => Text = value?.ToString();
        }

        public virtual string Hint { get; set; }

        public virtual string Error { get; set; }

        public Color CurrentTextColor { get; private set; } = Color.Black;

        public Color CurrentHintTextColor { get; private set; } = Color.Gray;

        public float TextSize { get; set; }

        public GravityFlags Gravity { get; set; }

        public Typeface Typeface { get; set; }

        public InputTypes InputType { get; set; }

        public int MaxLines { get; private set; }

        public IKeyListener KeyListener { get; set; }

        public event EventHandler<TextChangedEventArgs> TextChanged;

        public event EventHandler<TextChangedEventArgs> BeforeTextChanged;

        public event EventHandler<AfterTextChangedEventArgs> AfterTextChanged;

        public event EventHandler<EditorActionEventArgs> EditorAction;

        public void SetText(string value, BufferType type) => Text = value;

        public PaintFlags PaintFlags { get; set; }

        public TextUtils.TruncateAt Ellipsize { get; set; }

        private readonly Drawable[] compoundDrawables = new Drawable[4];

        /// <summary>The start, top, end and bottom drawables (null where none is set).</summary>
        public Drawable[] GetCompoundDrawables() => (Drawable[])compoundDrawables.Clone();

        public void SetCompoundDrawablesWithIntrinsicBounds(Drawable left, Drawable top, Drawable right, Drawable bottom)
        {
            compoundDrawables[0] = left;
            compoundDrawables[1] = top;
            compoundDrawables[2] = right;
            compoundDrawables[3] = bottom;
        }

        public IInputFilter[] GetFilters() => filters;

        private IInputFilter[] filters = new IInputFilter[0];

        public void SetFilters(IInputFilter[] filters) => this.filters = filters ?? new IInputFilter[0];

        public void SetTextColor(Color color) => CurrentTextColor = color;

        public void SetHintTextColor(Color color) => CurrentHintTextColor = color;

        /// <summary>
        /// The unit is ignored and the number is stored as given, so TextSize reads back exactly
        /// what was passed. Android instead converts the size to pixels with the display metrics,
        /// and its TextSize reports pixels.
        /// </summary>
        public void SetTextSize(ComplexUnitType unit, float size) => TextSize = size;

        public void SetTypeface(Typeface typeface, TypefaceStyle style) => Typeface = Typeface.Create(typeface, style);

        public void SetMaxLines(int maxLines) => MaxLines = maxLines;

        /// <summary>
        /// Turning single line off sets MaxLines to 0 here. Android instead lifts the limit by
        /// setting the maximum to Integer.MAX_VALUE.
        /// </summary>
        public void SetSingleLine(bool singleLine) => MaxLines = singleLine ? 1 : 0;

        /// <summary>The user presses the keyboard's action key (Done, Next, ...).</summary>
        public bool OnEditorAction(Android.Views.InputMethods.ImeAction actionCode)
        {
            var args = new EditorActionEventArgs(true, actionCode, null);
            EditorAction?.Invoke(this, args);
            return args.Handled;
        }

        public enum BufferType
        {
            Normal = 0,
            Spannable = 1,
            Editable = 2,
        }

        public class EditorActionEventArgs : EventArgs
        {
            public EditorActionEventArgs(bool handled, Android.Views.InputMethods.ImeAction actionId, KeyEvent e)
            {
                Handled = handled;
                ActionId = actionId;
                Event = e;
            }

            public bool Handled { get; set; }

            public Android.Views.InputMethods.ImeAction ActionId { get; }

            public KeyEvent Event { get; }
        }
    }

    public class CheckedTextView : TextView
    {
        public CheckedTextView(Context context) : base(context) { }

        public CheckedTextView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public bool Checked { get; set; }

        public void Toggle() => Checked = !Checked;
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context) { }

        public EditText(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public EditText(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

        protected EditText(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public int SelectionStart { get; private set; }

        public int SelectionEnd { get; private set; }

        /// <summary>
        /// Neither overload checks the index against the text length. Android throws
        /// IndexOutOfBoundsException for a position outside 0 to Text.Length.
        /// </summary>
        public void SetSelection(int index) => SelectionStart = SelectionEnd = index;

        public void SetSelection(int start, int stop)
        {
            SelectionStart = start;
            SelectionEnd = stop;
        }

        public void SelectAll() => SetSelection(0, Text.Length);

        public bool ShowSoftInputOnFocus { get; set; } = true;
    }

    public class AutoCompleteTextView : EditText
    {
        public AutoCompleteTextView(Context context) : base(context) { }

        public AutoCompleteTextView(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context) { }

        public Button(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public Button(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

        protected Button(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    public class CompoundButton : Button
    {
        private bool isChecked;

        public CompoundButton(Context context) : base(context) { }

        public CompoundButton(Context context, IAttributeSet attrs) : base(context, attrs) { }

        protected CompoundButton(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        /// <summary>A change raises CheckedChange.</summary>
        public virtual bool Checked
        {
            get => isChecked;
            set
            {
                if (isChecked == value) return;
                isChecked = value;
                CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
            }
        }

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        public virtual void Toggle() => Checked = !Checked;

        /// <summary>A tap toggles the button, then raises Click.</summary>
        public override bool PerformClick()
        {
            // A disabled button is neither toggled nor clicked here. Android's
            // CompoundButton.performClick toggles and runs the click listener whether or not the
            // view is enabled.
            if (!Enabled) return false;
            Toggle();
            return base.PerformClick();
        }

        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(bool isChecked) { IsChecked = isChecked; }

            public bool IsChecked { get; }
        }
    }

    public class CheckBox : CompoundButton
    {
        public CheckBox(Context context) : base(context) { }

        public CheckBox(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class RadioButton : CompoundButton
    {
        public RadioButton(Context context) : base(context) { }

        public RadioButton(Context context, IAttributeSet attrs) : base(context, attrs) { }

        /// <summary>A tap checks a radio button; it is not unchecked by a second tap.</summary>
        public override void Toggle()
        {
            if (!Checked) Checked = true;
        }
    }

    public class Switch : CompoundButton
    {
        public Switch(Context context) : base(context) { }

        public Switch(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class ToggleButton : CompoundButton
    {
        public ToggleButton(Context context) : base(context) { }

        public ToggleButton(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public string TextOn { get; set; }

        public string TextOff { get; set; }
    }

    public class RadioGroup : LinearLayout
    {
        public RadioGroup(Context context) : base(context) { }

        public RadioGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public int CheckedRadioButtonId { get; private set; } = -1;

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        public void Check(int id)
        {
            // Only the stored id changes and CheckedChange is raised; no child RadioButton is
            // checked or unchecked. Checking a child button also leaves this id unchanged. Android
            // checks the button with that id and unchecks the others in the group.
            if (CheckedRadioButtonId == id) return;
            CheckedRadioButtonId = id;
            CheckedChange?.Invoke(this, new CheckedChangeEventArgs(id));
        }

        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(int checkedId) { CheckedId = checkedId; }

            public int CheckedId { get; }
        }
    }

    public class ImageView : View
    {
        public ImageView(Context context) : base(context) { }

        public ImageView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public ImageView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

        protected ImageView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public Drawable Drawable { get; private set; }

        public Bitmap ImageBitmap { get; private set; }

        public int ImageResource { get; private set; }

        public ColorFilter ColorFilter { get; private set; }

        /// <summary>
        /// Drawable is left null after a resource id or a URI is set. Android resolves the image,
        /// so Drawable returns it.
        /// </summary>
        public virtual void SetImageResource(int resId)
        {
            ImageResource = resId;
            ImageBitmap = null;
            Drawable = null;
        }

        public virtual void SetImageBitmap(Bitmap bitmap)
        {
            ImageBitmap = bitmap;
            ImageResource = 0;
            Drawable = bitmap == null ? null : new BitmapDrawable(Resources, bitmap);
        }

        public virtual void SetImageDrawable(Drawable drawable)
        {
            Drawable = drawable;
            ImageResource = 0;
            ImageBitmap = null;
        }

        public Android.Net.Uri ImageUri { get; private set; }

        public void SetImageURI(Android.Net.Uri uri)
        {
            ImageUri = uri;
            ImageResource = 0;
            ImageBitmap = null;
            Drawable = null;
        }

        public void SetColorFilter(Color color) => ColorFilter = new PorterDuffColorFilter(color, PorterDuff.Mode.SrcAtop);

        public void SetColorFilter(Color color, PorterDuff.Mode mode) => ColorFilter = new PorterDuffColorFilter(color, mode);

    }

    public class ImageButton : ImageView
    {
        public ImageButton(Context context) : base(context) { }

        public ImageButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class ProgressBar : View
    {
        public ProgressBar(Context context) : base(context) { }

        public ProgressBar(Context context, IAttributeSet attrs) : base(context, attrs) { }

        /// <summary>
        /// Any value is kept as given. Android clamps progress to the range 0 to Max.
        /// </summary>
        public int Progress { get; set; }

        public int Max { get; set; } = 100;

        public bool Indeterminate { get; set; }
    }

    public class Space : View
    {
        public Space(Context context) : base(context) { }

        public Space(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class DatePicker : FrameLayout
    {
        public DatePicker(Context context) : base(context) { }

        public DatePicker(Context context, IAttributeSet attrs) : base(context, attrs) { }

        /// <summary>
        /// Year, Month and DayOfMonth start at 0 until UpdateDate is called, so DateTime throws on
        /// day 0. Android's picker starts at the current date.
        /// </summary>
        public int Year { get; private set; }

        /// <summary>0 to 11.</summary>
        public int Month { get; private set; }

        public int DayOfMonth { get; private set; }

        /// <summary>Milliseconds since 1970-01-01.</summary>
        public long MaxDate { get; set; }

        /// <summary>Milliseconds since 1970-01-01.</summary>
        public long MinDate { get; set; }

        public DateTime DateTime => new DateTime(Year, Month + 1, DayOfMonth);

        /// <summary>
        /// The date is stored without being clamped to MinDate or MaxDate, as Android would clamp
        /// it.
        /// </summary>
        public void UpdateDate(int year, int month, int dayOfMonth)
        {
            Year = year;
            Month = month;
            DayOfMonth = dayOfMonth;
        }
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context) { }

        public LinearLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public LinearLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

        protected LinearLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public Orientation Orientation { get; set; }

        public int WeightSum { get; set; }

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }

            public LayoutParams(int width, int height, float weight) : base(width, height) { Weight = weight; }

            public LayoutParams(ViewGroup.LayoutParams source) : base(source) { }

            public float Weight { get; set; }

            public GravityFlags Gravity { get; set; }
        }
    }

    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context) { }

        public FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public FrameLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

        protected FrameLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }

            public GravityFlags Gravity { get; set; }
        }
    }

    /// <summary>Tabs over content views: the current tab's content is visible, the others gone.</summary>
    public class TabHost : FrameLayout
    {
        private readonly List<TabSpec> tabs = new List<TabSpec>();
        private int currentTab = -1;

        public TabHost(Context context) : base(context) { }

        public TabHost(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public bool IsSetUp { get; private set; }

        public int TabCount => tabs.Count;

        public void Setup() => IsSetUp = true;

        public TabSpec NewTabSpec(string tag) => new TabSpec(tag);

        public void AddTab(TabSpec tabSpec)
        {
            if (!IsSetUp) throw new Java.Lang.IllegalStateException("Did you forget to call 'public void setup()'?");
            tabs.Add(tabSpec);
            if (currentTab < 0) CurrentTab = 0; else ShowCurrent();
        }

        /// <summary>Changing the tab shows its content and raises TabChanged.</summary>
        public int CurrentTab
        {
            get => currentTab;
            set
            {
                if (value < 0 || value >= tabs.Count || value == currentTab) return;
                currentTab = value;
                ShowCurrent();
                TabChanged?.Invoke(this, new TabChangeEventArgs(tabs[value].Tag));
            }
        }

        public string CurrentTabTag => currentTab >= 0 ? tabs[currentTab].Tag : null;

        public event EventHandler<TabChangeEventArgs> TabChanged;

        private void ShowCurrent()
        {
            for (var i = 0; i < tabs.Count; i++)
                if (tabs[i].ContentId != 0)
                    FindViewById<View>(tabs[i].ContentId).Visibility = i == currentTab ? ViewStates.Visible : ViewStates.Gone;
        }

        public class TabSpec : Java.Lang.Object
        {
            internal TabSpec(string tag) { Tag = tag; }

            public string Tag { get; }

            public int ContentId { get; private set; }

            public View Indicator { get; private set; }

            public TabSpec SetContent(int viewId)
            {
                ContentId = viewId;
                return this;
            }

            public TabSpec SetIndicator(View view)
            {
                Indicator = view;
                return this;
            }
        }

        public class TabChangeEventArgs : EventArgs
        {
            public TabChangeEventArgs(string tabId) { TabId = tabId; }

            public string TabId { get; }
        }
    }

    public class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context context) : base(context) { }

        public RelativeLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class ScrollView : FrameLayout
    {
        public ScrollView(Context context) : base(context) { }

        public ScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        /// <summary>
        /// The scroll position jumps at once, with no animation as on Android.
        /// </summary>
        public void SmoothScrollTo(int x, int y) => ScrollTo(x, y);

    }

    public class GridLayout : ViewGroup
    {
        public const int Undefined = int.MinValue;

        public GridLayout(Context context) : base(context) { }

        public GridLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }

        protected GridLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public int RowCount { get; set; }

        public int ColumnCount { get; set; }

        public static Spec InvokeSpec(int start) => new Spec(start, 1, null, 0f);

        public static Spec InvokeSpec(int start, int size) => new Spec(start, size, null, 0f);

        public static Spec InvokeSpec(int start, Alignment alignment) => new Spec(start, 1, alignment, 0f);

        public static Spec InvokeSpec(int start, float weight) => new Spec(start, 1, null, weight);

        public static Spec InvokeSpec(int start, int size, float weight) => new Spec(start, size, null, weight);

        public static Alignment Center { get; } = new Alignment();

        public static Alignment Fill { get; } = new Alignment();

        public class Alignment : Java.Lang.Object { }

        public class Spec : Java.Lang.Object
        {
            internal Spec(int start, int size, Alignment alignment, float weight)
            {
                Start = start;
                Size = size;
                Alignment = alignment;
                Weight = weight;
            }

            public int Start { get; }

            public int Size { get; }

            public Alignment Alignment { get; }

            public float Weight { get; }
        }

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams() : base(WrapContent, WrapContent) { }

            public LayoutParams(Spec rowSpec, Spec columnSpec) : base(WrapContent, WrapContent)
            {
                RowSpec = rowSpec;
                ColumnSpec = columnSpec;
            }

            public Spec RowSpec { get; set; }

            public Spec ColumnSpec { get; set; }

            public void SetGravity(GravityFlags gravity) => Gravity = gravity;

            public GravityFlags Gravity { get; private set; }
        }
    }

    public interface IAdapter : IJavaObject
    {
        int Count { get; }

        Java.Lang.Object GetItem(int position);

        long GetItemId(int position);

        View GetView(int position, View convertView, ViewGroup parent);
    }

    public interface IListAdapter : IAdapter { }

    public interface ISpinnerAdapter : IAdapter { }

    public abstract class BaseAdapter : Java.Lang.Object, IListAdapter, ISpinnerAdapter
    {
        protected BaseAdapter() { }

        protected BaseAdapter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public abstract int Count { get; }

        public abstract Java.Lang.Object GetItem(int position);

        public abstract long GetItemId(int position);

        public abstract View GetView(int position, View convertView, ViewGroup parent);

        public event EventHandler DataSetChanged;

        public virtual void NotifyDataSetChanged() => DataSetChanged?.Invoke(this, EventArgs.Empty);

    }

    public abstract class BaseAdapter<T> : BaseAdapter
    {
        public abstract T this[int position] { get; }

        public override Java.Lang.Object GetItem(int position) => Java.Lang.Object.From(this[position]);
    }

    public interface IExpandableListAdapter : IJavaObject
    {
        int GroupCount { get; }

        int GetChildrenCount(int groupPosition);

        View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent);

        View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent);
    }

    public abstract class BaseExpandableListAdapter : Java.Lang.Object, IExpandableListAdapter
    {
        protected BaseExpandableListAdapter() { }

        protected BaseExpandableListAdapter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public abstract int GroupCount { get; }

        public abstract int GetChildrenCount(int groupPosition);

        public abstract Java.Lang.Object GetGroup(int groupPosition);

        public abstract Java.Lang.Object GetChild(int groupPosition, int childPosition);

        public abstract long GetGroupId(int groupPosition);

        public abstract long GetChildId(int groupPosition, int childPosition);

        public abstract View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent);

        public abstract View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent);

        public abstract bool IsChildSelectable(int groupPosition, int childPosition);

        public abstract bool HasStableIds { get; }

        public event EventHandler DataSetChanged;

        public virtual void NotifyDataSetChanged() => DataSetChanged?.Invoke(this, EventArgs.Empty);
    }

    public abstract class AdapterView : ViewGroup
    {
        protected AdapterView(Context context) : base(context) { }

        protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        protected AdapterView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public event EventHandler<ItemClickEventArgs> ItemClick;

        public event EventHandler<ItemSelectedEventArgs> ItemSelected;

        public virtual int SelectedItemPosition { get; private set; } = -1;

        /// <summary>The position of the row holding the view, or -1.</summary>
        public virtual int GetPositionForView(View view)
        {
            for (var v = view; v != null; v = v.Parent as View)
                if (v.Parent == this)
                    for (var i = 0; i < ChildCount; i++)
                        if (GetChildAt(i) == v) return i;
            return -1;
        }

        public bool PerformItemClick(View view, int position, long id)
        {
            if (ItemClick == null) return false;
            ItemClick.Invoke(this, new ItemClickEventArgs(this, view, position, id));
            return true;
        }

        public void SetSelection(int position)
        {
            SelectedItemPosition = position;
            // The event is raised even when the position is unchanged. It passes a null view and
            // uses the position as the id. Android reports the row's view and the adapter's
            // GetItemId for that position.
            ItemSelected?.Invoke(this, new ItemSelectedEventArgs(this, null, position, position));
        }

        public class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(AdapterView parent, View view, int position, long id)
            {
                Parent = parent;
                View = view;
                Position = position;
                Id = id;
            }

            public AdapterView Parent { get; }

            public View View { get; }

            public int Position { get; }

            public long Id { get; }
        }

        public class ItemSelectedEventArgs : EventArgs
        {
            public ItemSelectedEventArgs(AdapterView parent, View view, int position, long id)
            {
                Parent = parent;
                View = view;
                Position = position;
                Id = id;
            }

            public AdapterView Parent { get; }

            public View View { get; }

            public int Position { get; }

            public long Id { get; }
        }
    }

    public abstract class AbsListView : AdapterView
    {
        protected AbsListView(Context context) : base(context) { }

        protected AbsListView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        protected AbsListView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public event EventHandler<ScrollStateChangedEventArgs> ScrollStateChanged;

        /// <summary>The user scrolls the list and lets go.</summary>
        public void ChangeScrollState(ScrollState state) => ScrollStateChanged?.Invoke(this, new ScrollStateChangedEventArgs(this, state));

        public class ScrollStateChangedEventArgs : EventArgs
        {
            public ScrollStateChangedEventArgs(AbsListView view, ScrollState scrollState)
            {
                View = view;
                ScrollState = scrollState;
            }

            public AbsListView View { get; }

            public ScrollState ScrollState { get; }
        }

    }

    public class ListView : AbsListView
    {
        public ListView(Context context) : base(context) { }

        public ListView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        protected ListView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public virtual IListAdapter Adapter { get; set; }

        public int DividerHeight { get; set; }
    }

    public class ExpandableListView : ListView
    {
        private readonly HashSet<int> expanded = new HashSet<int>();

        public ExpandableListView(Context context) : base(context) { }

        public ExpandableListView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        protected ExpandableListView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public IExpandableListAdapter ExpandableListAdapter { get; private set; }

        public void SetAdapter(IExpandableListAdapter adapter) => ExpandableListAdapter = adapter;

        public event EventHandler<GroupExpandEventArgs> GroupExpand;

        public event EventHandler<GroupCollapseEventArgs> GroupCollapse;

        public event EventHandler<ChildClickEventArgs> ChildClick;

        /// <summary>The user taps a child row.</summary>
        public bool PerformChildClick(View clickedView, int groupPosition, int childPosition, long id)
        {
            var args = new ChildClickEventArgs(false, this, clickedView, groupPosition, childPosition, id);
            ChildClick?.Invoke(this, args);
            return args.Handled;
        }

        public int IndicatorStart { get; private set; }

        public int IndicatorEnd { get; private set; }

        public void SetIndicatorBoundsRelative(int start, int end)
        {
            IndicatorStart = start;
            IndicatorEnd = end;
        }

        public int SelectedGroup { get; private set; } = -1;

        public void SetSelectedGroup(int groupPosition) => SelectedGroup = groupPosition;

        public bool IsGroupExpanded(int groupPosition) => expanded.Contains(groupPosition);

        public bool ExpandGroup(int groupPosition)
        {
            if (!expanded.Add(groupPosition)) return false;
            GroupExpand?.Invoke(this, new GroupExpandEventArgs(groupPosition));
            return true;
        }

        public bool CollapseGroup(int groupPosition)
        {
            if (!expanded.Remove(groupPosition)) return false;
            GroupCollapse?.Invoke(this, new GroupCollapseEventArgs(groupPosition));
            return true;
        }

        public class GroupExpandEventArgs : EventArgs
        {
            public GroupExpandEventArgs(int groupPosition) { GroupPosition = groupPosition; }

            public int GroupPosition { get; }
        }

        public class ChildClickEventArgs : EventArgs
        {
            public ChildClickEventArgs(bool handled, ExpandableListView parent, View clickedView, int groupPosition, int childPosition, long id)
            {
                Handled = handled;
                Parent = parent;
                ClickedView = clickedView;
                GroupPosition = groupPosition;
                ChildPosition = childPosition;
                Id = id;
            }

            public bool Handled { get; set; }

            public ExpandableListView Parent { get; }

            public View ClickedView { get; }

            public int GroupPosition { get; }

            public int ChildPosition { get; }

            public long Id { get; }
        }

        public class GroupCollapseEventArgs : EventArgs
        {
            public GroupCollapseEventArgs(int groupPosition) { GroupPosition = groupPosition; }

            public int GroupPosition { get; }
        }

    }

    public class Spinner : AdapterView
    {
        public Spinner(Context context) : base(context) { }

        public Spinner(Context context, IAttributeSet attrs) : base(context, attrs) { }

        protected Spinner(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public ISpinnerAdapter Adapter { get; set; }
    }
}
