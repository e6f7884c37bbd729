// Stand-in for AndroidX.RecyclerView.Widget (AndroidX RecyclerView library): a RecyclerView that keeps
// its adapter and layout manager and raises its scroll events when told to; the adapter base with
// the notify calls raising DataChanged; view holders over an item view.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace AndroidX.RecyclerView.Widget
{
    public class RecyclerView : ViewGroup
    {
        public const int ScrollStateIdle = 0;
        public const int ScrollStateDragging = 1;
        public const int ScrollStateSettling = 2;
        public const int NoPosition = -1;

        private readonly List<ViewHolder> holders = new List<ViewHolder>();

        public RecyclerView(Context context) : base(context) { }

        public RecyclerView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public RecyclerView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }

        protected RecyclerView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public virtual Adapter GetAdapter() => adapter;

        public virtual void SetAdapter(Adapter value) => adapter = value;

        private Adapter adapter;

        public LayoutManager GetLayoutManager() => layoutManager;

        public void SetLayoutManager(LayoutManager value) => layoutManager = value;

        private LayoutManager layoutManager;

        public int ScrollState { get; private set; }

        public event EventHandler<ScrollStateChangedEventArgs> ScrollStateChanged;

        /// <summary>The user scrolls; a change of state raises ScrollStateChanged.</summary>
        public void ChangeScrollState(int state)
        {
            // Raises the event even when the state is unchanged, unlike RecyclerView, which
            // ignores a state equal to the current one.
            ScrollState = state;
            ScrollStateChanged?.Invoke(this, new ScrollStateChangedEventArgs(state));
        }

        /// <summary>Binds a holder for the given position through the adapter and keeps it.</summary>
        public ViewHolder FindViewHolderForAdapterPosition(int position)
        {
            foreach (var holder in holders)
                if (holder.AdapterPosition == position) return holder;
            // Creates and binds a holder for any valid position, unlike RecyclerView, which
            // returns null for an item not in its current layout.
            if (adapter == null || position < 0 || position >= adapter.ItemCount) return null;
            var created = adapter.CreateViewHolder(this, adapter.GetItemViewType(position));
            adapter.BindViewHolder(created, position);
            holders.Add(created);
            return created;
        }

        /// <summary>
        /// Does nothing, unlike RecyclerView, which scrolls through its layout manager.
        /// </summary>
        public void ScrollToPosition(int position) { }

        public void SmoothScrollToPosition(int position) { }

        public class ScrollStateChangedEventArgs : EventArgs
        {
            public ScrollStateChangedEventArgs(int newState) { NewState = newState; }

            public int NewState { get; }
        }

        public abstract class Adapter : Java.Lang.Object
        {
            protected Adapter() { }

            protected Adapter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

            public abstract int ItemCount { get; }

            public virtual int GetItemViewType(int position) => 0;

            public virtual long GetItemId(int position) => NoPosition;

            public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);

            public abstract void OnBindViewHolder(ViewHolder holder, int position);

            public virtual void OnBindViewHolder(ViewHolder holder, int position, IList<Java.Lang.Object> payloads) =>
                OnBindViewHolder(holder, position);

            public virtual void OnViewRecycled(ViewHolder holder) { }

            public virtual void OnViewAttachedToWindow(Java.Lang.Object holder) { }

            public virtual void OnViewDetachedFromWindow(Java.Lang.Object holder) { }

            /// <summary>
            /// ItemViewType is left at 0, unlike RecyclerView, which sets it to viewType on the new
            /// holder.
            /// </summary>
            public ViewHolder CreateViewHolder(ViewGroup parent, int viewType) => OnCreateViewHolder(parent, viewType);

            public void BindViewHolder(ViewHolder holder, int position)
            {
                holder.AdapterPosition = position;
                OnBindViewHolder(holder, position, new List<Java.Lang.Object>());
            }

            public event EventHandler DataChanged;

            public void NotifyDataSetChanged() => DataChanged?.Invoke(this, EventArgs.Empty);

            public void NotifyItemChanged(int position) => DataChanged?.Invoke(this, EventArgs.Empty);

            public void NotifyItemInserted(int position) => DataChanged?.Invoke(this, EventArgs.Empty);

            public void NotifyItemRemoved(int position) => DataChanged?.Invoke(this, EventArgs.Empty);

            public void NotifyItemRangeChanged(int positionStart, int itemCount) => DataChanged?.Invoke(this, EventArgs.Empty);
        }

        public abstract class ViewHolder : Java.Lang.Object
        {
            protected ViewHolder(View itemView) { ItemView = itemView ?? throw new ArgumentNullException(nameof(itemView)); }

            protected ViewHolder(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

            public View ItemView { get; }

            public int AdapterPosition { get; internal set; } = NoPosition;

            public int BindingAdapterPosition => AdapterPosition;

            public int LayoutPosition => AdapterPosition;

            public int ItemViewType { get; internal set; }
        }

        public abstract class LayoutManager : Java.Lang.Object
        {
            protected LayoutManager() { }
        }

        public new class LayoutParams : ViewGroup.MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }

            public LayoutParams(ViewGroup.LayoutParams source) : base(source) { }
        }
    }

    public class LinearLayoutManager : RecyclerView.LayoutManager
    {
        public const int Horizontal = 0;
        public const int Vertical = 1;

        public LinearLayoutManager(Context context) : this(context, Vertical, false) { }

        public LinearLayoutManager(Context context, int orientation, bool reverseLayout)
        {
            Orientation = orientation;
            ReverseLayout = reverseLayout;
        }

        public int Orientation { get; set; }

        public bool ReverseLayout { get; set; }
    }

    public class GridLayoutManager : LinearLayoutManager
    {
        public GridLayoutManager(Context context, int spanCount) : base(context) { SpanCount = spanCount; }

        public int SpanCount { get; set; }
    }
}
