// Stand-in for MvvmCross's AndroidX RecyclerView support (MvvmCross.DroidX.RecyclerView, .ItemTemplates,
// .Model): MvxRecyclerView with ItemsSource / ItemTemplateId / ItemTemplateSelector / ItemClick, the
// adapter that makes a bound view holder per item from its template, and the view holder whose
// binding context takes the item as DataContext.
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Windows.Input;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Binding.Extensions;
using MvvmCross.DroidX.RecyclerView.ItemTemplates;
using MvvmCross.DroidX.RecyclerView.Model;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using AndroidRecyclerView = AndroidX.RecyclerView.Widget.RecyclerView;

namespace MvvmCross.DroidX.RecyclerView.ItemTemplates
{
    public interface IMvxTemplateSelector
    {
        int ItemTemplateId { get; set; }
        int GetItemViewType(object forItemObject);
        int GetItemLayoutId(int fromViewType);
    }

    /// <summary>One template for every item.</summary>
    public class MvxDefaultTemplateSelector : IMvxTemplateSelector
    {
        public MvxDefaultTemplateSelector()
        {
        }

        public MvxDefaultTemplateSelector(int itemTemplateId)
        {
            ItemTemplateId = itemTemplateId;
        }

        public int ItemTemplateId { get; set; }

        public int GetItemViewType(object forItemObject) => 0;

        public int GetItemLayoutId(int fromViewType) => ItemTemplateId;
    }
}

namespace MvvmCross.DroidX.RecyclerView.Model
{
    public class MvxViewHolderBoundEventArgs : EventArgs
    {
        public MvxViewHolderBoundEventArgs(int itemPosition, object dataContext, AndroidRecyclerView.ViewHolder holder)
        {
            ItemPosition = itemPosition;
            DataContext = dataContext;
            Holder = holder;
        }

        public int ItemPosition { get; }
        public object DataContext { get; }
        public AndroidRecyclerView.ViewHolder Holder { get; }
    }
}

namespace MvvmCross.DroidX.RecyclerView
{
    public interface IMvxRecyclerViewHolder : IMvxBindingContextOwner
    {
        object DataContext { get; set; }
        ICommand Click { get; set; }
        ICommand LongClick { get; set; }
    }

    public class MvxRecyclerViewHolder : AndroidRecyclerView.ViewHolder, IMvxRecyclerViewHolder
    {
        public MvxRecyclerViewHolder(View itemView, IMvxAndroidBindingContext context)
            : base(itemView)
        {
            BindingContext = context;
            itemView.Click += OnItemViewClick;
            itemView.LongClick += OnItemViewLongClick;
        }

        public IMvxBindingContext BindingContext { get; set; }

        public object DataContext
        {
            get => BindingContext?.DataContext;
            set
            {
                if (BindingContext != null)
                    BindingContext.DataContext = value;
            }
        }

        public ICommand Click { get; set; }

        public ICommand LongClick { get; set; }

        private void OnItemViewClick(object sender, EventArgs e) => Execute(Click);

        private void OnItemViewLongClick(object sender, View.LongClickEventArgs e) => Execute(LongClick);

        private void Execute(ICommand command)
        {
            var item = DataContext;
            if (command != null && command.CanExecute(item))
                command.Execute(item);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                BindingContext?.ClearAllBindings();
            base.Dispose(disposing);
        }
    }

    public interface IMvxRecyclerAdapter
    {
        IEnumerable ItemsSource { get; set; }
        IMvxTemplateSelector ItemTemplateSelector { get; set; }
        ICommand ItemClick { get; set; }
        ICommand ItemLongClick { get; set; }
        object GetItem(int viewPosition);
    }

    /// <summary>View holders for ItemsSource, one layout per item chosen by the template selector.</summary>
    public class MvxRecyclerAdapter : AndroidRecyclerView.Adapter, IMvxRecyclerAdapter
    {
        private IEnumerable _itemsSource;
        private IMvxTemplateSelector _itemTemplateSelector;

        public MvxRecyclerAdapter()
            : this(null)
        {
        }

        public MvxRecyclerAdapter(IMvxAndroidBindingContext bindingContext)
        {
            // Without a context, this stub builds a new one on the application context with no
            // layout inflater holder, and OnCreateViewHolder passes that holder to each item's
            // context; MvvmCross instead takes the binding context that is currently being
            // inflated.
            BindingContext = bindingContext ?? new MvxAndroidBindingContext(global::Android.App.Application.Context, null);
        }

        protected IMvxAndroidBindingContext BindingContext { get; }

        public ICommand ItemClick { get; set; }

        public ICommand ItemLongClick { get; set; }

        public event Action<MvxViewHolderBoundEventArgs> MvxViewHolderBound;

        public virtual IEnumerable ItemsSource
        {
            get => _itemsSource;
            set
            {
                if (MvxEnumerableExtensions.ReplaceItemsSource(ref _itemsSource, value, OnItemsSourceCollectionChanged))
                    NotifyDataSetChanged();
            }
        }

        public virtual IMvxTemplateSelector ItemTemplateSelector
        {
            get => _itemTemplateSelector;
            set
            {
                if (ReferenceEquals(_itemTemplateSelector, value))
                    return;
                _itemTemplateSelector = value;
                if (_itemsSource != null)
                    NotifyDataSetChanged();
            }
        }

        public override int ItemCount => _itemsSource.Count();

        public virtual object GetItem(int viewPosition) => _itemsSource.ElementAt(viewPosition);

        public override int GetItemViewType(int position)
            => ItemTemplateSelector?.GetItemViewType(GetItem(position)) ?? 0;

        public override AndroidRecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var itemBindingContext = new MvxAndroidBindingContext(parent?.Context, BindingContext.LayoutInflaterHolder);
            var view = InflateViewForHolder(parent, viewType, itemBindingContext);
            return new MvxRecyclerViewHolder(view, itemBindingContext)
            {
                Click = ItemClick,
                LongClick = ItemLongClick
            };
        }

        protected virtual View InflateViewForHolder(ViewGroup parent, int viewType, IMvxAndroidBindingContext bindingContext)
        {
            var layoutId = ItemTemplateSelector?.GetItemLayoutId(viewType) ?? 0;
            return bindingContext.BindingInflate(layoutId, parent, false);
        }

        public override void OnBindViewHolder(AndroidRecyclerView.ViewHolder holder, int position)
        {
            var dataContext = GetItem(position);
            if (holder is IMvxRecyclerViewHolder viewHolder)
            {
                viewHolder.DataContext = dataContext;
                if (viewHolder.Click == null) viewHolder.Click = ItemClick;
                if (viewHolder.LongClick == null) viewHolder.LongClick = ItemLongClick;
            }
            OnMvxViewHolderBound(new MvxViewHolderBoundEventArgs(position, dataContext, holder));
        }

        protected virtual void OnMvxViewHolderBound(MvxViewHolderBoundEventArgs obj) => MvxViewHolderBound?.Invoke(obj);

        protected virtual void OnItemsSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
            => NotifyDataSetChanged(e);

        /// <summary>
        /// In this stub every collection change refreshes the whole list and e is ignored;
        /// MvvmCross instead maps the change's action to the matching item-range insert, change,
        /// remove or move notification, and uses a full refresh only for a reset.
        /// </summary>
        public virtual void NotifyDataSetChanged(NotifyCollectionChangedEventArgs e) => NotifyDataSetChanged();
    }

    /// <summary>A RecyclerView whose items come from an MvxRecyclerAdapter.</summary>
    public class MvxRecyclerView : AndroidRecyclerView
    {
        public MvxRecyclerView(Context context, IAttributeSet attrs)
            : this(context, attrs, 0, new MvxRecyclerAdapter())
        {
        }

        public MvxRecyclerView(Context context, IAttributeSet attrs, int defStyle, IMvxRecyclerAdapter adapter)
            : base(context, attrs, defStyle)
        {
            if (GetLayoutManager() == null)
                SetLayoutManager(new AndroidX.RecyclerView.Widget.LinearLayoutManager(context));
            // The selector always starts as a default one with template id 0, because attrs is
            // only passed on to the base view; MvvmCross instead reads the item template or
            // template selector named in the layout's attributes when the view is inflated.
            ItemTemplateSelector = new MvxDefaultTemplateSelector();
            Adapter = adapter;
        }

        private IMvxTemplateSelector _itemTemplateSelector;

        public new IMvxRecyclerAdapter Adapter
        {
            get => GetAdapter() as IMvxRecyclerAdapter;
            set
            {
                var existing = Adapter;
                if (ReferenceEquals(existing, value))
                    return;
                if (value != null && existing != null)
                {
                    // The new adapter takes over the list's items, template and commands.
                    if (value.ItemsSource == null) value.ItemsSource = existing.ItemsSource;
                    if (value.ItemClick == null) value.ItemClick = existing.ItemClick;
                    if (value.ItemLongClick == null) value.ItemLongClick = existing.ItemLongClick;
                }
                if (value != null && value.ItemTemplateSelector == null)
                    value.ItemTemplateSelector = _itemTemplateSelector;
                SetAdapter(value as AndroidRecyclerView.Adapter);
            }
        }

        public IEnumerable ItemsSource
        {
            get => Adapter?.ItemsSource;
            set
            {
                if (Adapter != null)
                    Adapter.ItemsSource = value;
            }
        }

        /// <summary>The layout of every item, when the selector is the default one.</summary>
        public int ItemTemplateId
        {
            get => ItemTemplateSelector?.ItemTemplateId ?? 0;
            set
            {
                if (ItemTemplateSelector == null)
                    ItemTemplateSelector = new MvxDefaultTemplateSelector(value);
                else
                    ItemTemplateSelector.ItemTemplateId = value;
            }
        }

        public IMvxTemplateSelector ItemTemplateSelector
        {
            get => Adapter?.ItemTemplateSelector ?? _itemTemplateSelector;
            set
            {
                _itemTemplateSelector = value;
                if (Adapter != null)
                    Adapter.ItemTemplateSelector = value;
            }
        }

        public ICommand ItemClick
        {
            get => Adapter?.ItemClick;
            set
            {
                if (Adapter != null)
                    Adapter.ItemClick = value;
            }
        }

        public ICommand ItemLongClick
        {
            get => Adapter?.ItemLongClick;
            set
            {
                if (Adapter != null)
                    Adapter.ItemLongClick = value;
            }
        }
    }
}
