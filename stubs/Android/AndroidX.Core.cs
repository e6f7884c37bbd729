// Stand-in for the small AndroidX libraries (Core, ConstraintLayout, CoordinatorLayout, DrawerLayout,
// ViewPager, ViewPager2, Lifecycle): permission checks answer from the stand-in device's granted
// set, resources are plain, layouts keep what is set on them, and pagers and drawers raise their
// events when moved.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace AndroidX.Core.Content
{
    public static class ContextCompat
    {
        public static Permission CheckSelfPermission(Context context, string permission) => Android.App.Permissions.Check(permission);

        /// <summary>
        /// A null context falls back to the application context here, where AndroidX throws on
        /// null.
        /// </summary>
        public static Drawable GetDrawable(Context context, int id) => (context ?? Android.App.Application.Context).Resources.GetDrawable(id, null);

        public static int GetColor(Context context, int id) => (context ?? Android.App.Application.Context).Resources.GetColor(id, null);
    }

    /// <summary>Hands out a content URI for a file; the path stays readable from it.</summary>
    public class FileProvider : Java.Lang.Object
    {
        /// <summary>
        /// Any file gets a URI built from its absolute path, where the real FileProvider maps it
        /// through its configured roots and throws for a file outside them.
        /// </summary>
        public static Android.Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file) =>
            Android.Net.Uri.Parse("content://" + authority + "/files" + file.AbsolutePath);
    }
}

namespace AndroidX.Core.Content.PM
{
    internal static class Placeholder { }
}

namespace AndroidX.Core.Content.Resources
{
    public static class ResourcesCompat
    {
        /// <summary>A typeface named after the font resource.</summary>
        public static Typeface GetFont(Context context, int id) =>
            Typeface.Create(Android.Content.Res.Resources.Describe(id)?.Name ?? "sans-serif", TypefaceStyle.Normal);
    }
}

namespace AndroidX.Core.App
{
    internal static class Placeholder { }
}

namespace AndroidX.Core.Graphics
{
    internal static class Placeholder { }
}

namespace AndroidX.Core.Util
{
    internal static class Placeholder { }
}

namespace AndroidX.Core.View
{
    public static class GravityCompat
    {
        public const int Start = 8388611;
        public const int End = 8388613;
    }
}

namespace AndroidX.Core.Widget
{
    public class NestedScrollView : Android.Widget.FrameLayout
    {
        public NestedScrollView(Context context) : base(context) { }

        public NestedScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public NestedScrollView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

        protected NestedScrollView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        /// <summary>
        /// Jumps at once to the position; AndroidX animates the scroll.
        /// </summary>
        public void SmoothScrollTo(int x, int y) => ScrollTo(x, y);

        protected virtual bool OnRequestFocusInDescendants(int direction, Rect previouslyFocusedRect) => false;
    }
}

namespace AndroidX.ConstraintLayout.Widget
{
    public class ConstraintLayout : ViewGroup
    {
        public ConstraintLayout(Context context) : base(context) { }

        public ConstraintLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }

        protected ConstraintLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        /// <summary>The constraints last applied with ConstraintSet.ApplyTo.</summary>
        public ConstraintSet AppliedConstraints { get; internal set; }

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }

            public LayoutParams(ViewGroup.LayoutParams source) : base(source) { }
        }
    }

    /// <summary>Records the constraints set on it; ApplyTo hands them to the layout.</summary>
    public class ConstraintSet : Java.Lang.Object
    {
        public const int ParentId = 0;

        private readonly List<(int StartId, int StartSide, int EndId, int EndSide, int Margin)> connections =
            new List<(int, int, int, int, int)>();

        private readonly Dictionary<int, float> rotations = new Dictionary<int, float>();

        public IReadOnlyList<(int StartId, int StartSide, int EndId, int EndSide, int Margin)> Connections => connections;

        /// <summary>
        /// Copies the set last given to ApplyTo instead of reading constraints from the children's
        /// layout params as AndroidX does.
        /// </summary>
        public void Clone(ConstraintLayout constraintLayout)
        {
            connections.Clear();
            rotations.Clear();
            if (constraintLayout?.AppliedConstraints == null) return;
            connections.AddRange(constraintLayout.AppliedConstraints.connections);
            foreach (var pair in constraintLayout.AppliedConstraints.rotations) rotations[pair.Key] = pair.Value;
        }

        public void Connect(int startId, int startSide, int endId, int endSide, int margin) =>
            connections.Add((startId, startSide, endId, endSide, margin));

        public void Connect(int startId, int startSide, int endId, int endSide) => Connect(startId, startSide, endId, endSide, 0);

        public void SetRotation(int viewId, float rotation) => rotations[viewId] = rotation;

        /// <summary>
        /// Only records a copy on the layout; the children are not repositioned, unlike AndroidX.
        /// </summary>
        public void ApplyTo(ConstraintLayout constraintLayout)
        {
            var copy = new ConstraintSet();
            copy.connections.AddRange(connections);
            foreach (var pair in rotations) copy.rotations[pair.Key] = pair.Value;
            constraintLayout.AppliedConstraints = copy;
        }
    }

    /// <summary>A group of views; its visibility is the group's setting.</summary>
    public class Group : View
    {
        public Group(Context context) : base(context) { }

        public Group(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }
}

namespace AndroidX.CoordinatorLayout.Widget
{
    public class CoordinatorLayout : ViewGroup
    {
        public CoordinatorLayout(Context context) : base(context) { }

        public CoordinatorLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }
}

namespace AndroidX.DrawerLayout.Widget
{
    public class DrawerLayout : ViewGroup
    {
        public DrawerLayout(Context context) : base(context) { }

        public DrawerLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public bool IsDrawerOpen { get; private set; }

        public event EventHandler<DrawerOpenedEventArgs> DrawerOpened;

        public event EventHandler<DrawerClosedEventArgs> DrawerClosed;

        /// <summary>
        /// The gravity is ignored, and the event args carry the layout itself rather than the
        /// drawer child that AndroidX reports.
        /// </summary>
        public void OpenDrawer(int gravity)
        {
            if (IsDrawerOpen) return;
            IsDrawerOpen = true;
            DrawerOpened?.Invoke(this, new DrawerOpenedEventArgs(this));
        }

        public void CloseDrawers()
        {
            if (!IsDrawerOpen) return;
            IsDrawerOpen = false;
            DrawerClosed?.Invoke(this, new DrawerClosedEventArgs(this));
        }

        public class DrawerOpenedEventArgs : EventArgs
        {
            public DrawerOpenedEventArgs(View drawerView) { DrawerView = drawerView; }

            public View DrawerView { get; }
        }

        public class DrawerClosedEventArgs : EventArgs
        {
            public DrawerClosedEventArgs(View drawerView) { DrawerView = drawerView; }

            public View DrawerView { get; }
        }
    }
}

namespace AndroidX.ViewPager.Widget
{
    public abstract class PagerAdapter : Java.Lang.Object
    {
        public abstract int Count { get; }
    }

    public class ViewPager : ViewGroup
    {
        private int currentItem;

        public ViewPager(Context context) : base(context) { }

        public ViewPager(Context context, IAttributeSet attrs) : base(context, attrs) { }

        protected ViewPager(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public PagerAdapter Adapter { get; set; }

        public int OffscreenPageLimit { get; set; } = 1;

        /// <summary>Moving to another page raises PageSelected.</summary>
        public int CurrentItem
        {
            get => currentItem;
            set
            {
                // The value is not clamped to the adapter's count, unlike AndroidX's ViewPager.
                if (currentItem == value) return;
                currentItem = value;
                PageSelected?.Invoke(this, new PageSelectedEventArgs(value));
            }
        }

        public event EventHandler<PageSelectedEventArgs> PageSelected;

        public class PageSelectedEventArgs : EventArgs
        {
            public PageSelectedEventArgs(int position) { Position = position; }

            public int Position { get; }
        }
    }
}

namespace AndroidX.ViewPager2.Widget
{
    public sealed class ViewPager2 : ViewGroup
    {
        private readonly List<OnPageChangeCallback> callbacks = new List<OnPageChangeCallback>();
        private int currentItem;

        public ViewPager2(Context context) : base(context) { }

        public ViewPager2(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public AndroidX.RecyclerView.Widget.RecyclerView.Adapter Adapter { get; set; }

        public int OffscreenPageLimit { get; set; }

        /// <summary>Moving to another page calls the registered callbacks' OnPageSelected.</summary>
        public int CurrentItem
        {
            get => currentItem;
            set
            {
                // There is no clamping to the adapter's count and no check for a missing adapter,
                // both of which AndroidX's ViewPager2 applies.
                if (currentItem == value) return;
                currentItem = value;
                foreach (var callback in callbacks.ToArray()) callback.OnPageSelected(value);
            }
        }

        public void SetCurrentItem(int item, bool smoothScroll) => CurrentItem = item;

        public void RegisterOnPageChangeCallback(OnPageChangeCallback callback)
        {
            if (callback != null) callbacks.Add(callback);
        }

        public void UnregisterOnPageChangeCallback(OnPageChangeCallback callback) => callbacks.Remove(callback);

        public abstract class OnPageChangeCallback : Java.Lang.Object
        {
            public virtual void OnPageSelected(int position) { }

            public virtual void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels) { }

            public virtual void OnPageScrollStateChanged(int state) { }
        }
    }
}

namespace AndroidX.ViewPager2.Adapter
{
    /// <summary>Pages are fragments created by CreateFragment.</summary>
    public abstract class FragmentStateAdapter : AndroidX.RecyclerView.Widget.RecyclerView.Adapter
    {
        protected FragmentStateAdapter(AndroidX.Fragment.App.FragmentActivity fragmentActivity) { }

        protected FragmentStateAdapter(AndroidX.Fragment.App.Fragment fragment) { }

        protected FragmentStateAdapter(AndroidX.Fragment.App.FragmentManager fragmentManager, AndroidX.Lifecycle.Lifecycle lifecycle) { }

        public abstract AndroidX.Fragment.App.Fragment CreateFragment(int position);

        public override AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType) =>
            new PageHolder(new Android.Widget.FrameLayout(parent?.Context));

        /// <summary>
        /// CreateFragment is never called, so no page fragment is made, unlike AndroidX, which
        /// creates and attaches it on bind.
        /// </summary>
        public override void OnBindViewHolder(AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder holder, int position) { }

        private sealed class PageHolder : AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder
        {
            public PageHolder(View itemView) : base(itemView) { }
        }
    }
}

namespace AndroidX.Lifecycle
{
    public abstract class Lifecycle : Java.Lang.Object { }
}
