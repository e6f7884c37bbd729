// Stand-in for MvvmCross's Android list views and adapters (MvvmCross.Platforms.Android.Binding.Views):
// MvxListView / MvxExpandableListView whose rows are made by an MvxAdapter from ItemsSource, each
// row a layout inflated once per template and bound to its item through an MvxListItemView kept in
// the row view's Tag.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows.Input;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Binding.Extensions;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace MvvmCross.Platforms.Android.Binding.Views
{
    public interface IMvxListItemView
    {
        int TemplateId { get; }
        View Content { get; }
        object DataContext { get; set; }
    }

    /// <summary>A row: the inflated layout (Content) with its own binding context; Content.Tag is this object.</summary>
    public class MvxListItemView : Java.Lang.Object, IMvxListItemView, IMvxBindingContextOwner, IMvxDataConsumer
    {
        public MvxListItemView(Context context, IMvxLayoutInflaterHolder layoutInflaterHolder, object dataContext, ViewGroup parent, int templateId)
        {
            TemplateId = templateId;
            var bindingContext = new MvxAndroidBindingContext(context, layoutInflaterHolder, dataContext);
            BindingContext = bindingContext;
            Content = bindingContext.BindingInflate(templateId, parent, false);
            // The returned row view carries this object in its Tag, so GetBindableView can find it
            // again when the row is reused. In MvvmCross, MvxListItemView is itself the row view,
            // a FrameLayout holding the inflated content.
            Content.Tag = this;
        }

        public int TemplateId { get; }

        public View Content { get; }

        public IMvxBindingContext BindingContext { get; set; }

        public object DataContext
        {
            get => BindingContext.DataContext;
            set => BindingContext.DataContext = value;
        }
    }

    public interface IMvxAdapter : IListAdapter, ISpinnerAdapter
    {
        IEnumerable ItemsSource { get; set; }
        int ItemTemplateId { get; set; }
        int DropDownItemTemplateId { get; set; }
        object GetRawItem(int position);
        int GetPosition(object value);
    }

    /// <summary>Rows for ItemsSource; a collection that announces changes refreshes the list.</summary>
    public class MvxAdapter : BaseAdapter, IMvxAdapter
    {
        private IEnumerable _itemsSource;

        public MvxAdapter(Context context)
            : this(context, null)
        {
        }

        public MvxAdapter(Context context, IMvxAndroidBindingContext bindingContext)
        {
            Context = context;
            BindingContext = bindingContext ?? new MvxAndroidBindingContext(context, null);
        }

        protected Context Context { get; }

        protected IMvxAndroidBindingContext BindingContext { get; }

        public int ItemTemplateId { get; set; }

        public int DropDownItemTemplateId { get; set; }

        public virtual IEnumerable ItemsSource
        {
            get => _itemsSource;
            set
            {
                if (MvxEnumerableExtensions.ReplaceItemsSource(ref _itemsSource, value, OnItemsSourceCollectionChanged))
                    NotifyDataSetChanged();
            }
        }

        protected virtual void OnItemsSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
            => NotifyDataSetChanged();

        public override int Count => _itemsSource.Count();

        public virtual object GetRawItem(int position) => _itemsSource.ElementAt(position);

        public virtual int GetPosition(object value) => _itemsSource.GetPosition(value);

        public override Java.Lang.Object GetItem(int position) => Java.Lang.Object.From(GetRawItem(position));

        public override long GetItemId(int position) => position;

        public override View GetView(int position, View convertView, ViewGroup parent)
            => GetView(position, convertView, parent, ItemTemplateId);

        public virtual View GetDropDownView(int position, View convertView, ViewGroup parent)
            => GetView(position, convertView, parent, DropDownItemTemplateId != 0 ? DropDownItemTemplateId : ItemTemplateId);

        protected virtual View GetView(int position, View convertView, ViewGroup parent, int templateId)
            => GetBindableView(convertView, GetRawItem(position), parent, templateId);

        /// <summary>Reuses convertView when it was made from the same template, else inflates a new row.</summary>
        protected virtual View GetBindableView(View convertView, object dataContext, ViewGroup parent, int templateId)
        {
            if (convertView?.Tag is IMvxListItemView existing && existing.TemplateId == templateId)
            {
                BindBindableView(dataContext, existing);
                return convertView;
            }
            // A template id of 0 is passed to the inflater here like any other id. MvvmCross's
            // adapter instead shows a plain text row with the item's ToString() when no template
            // is set.
            var created = CreateBindableView(dataContext, parent, templateId);
            return created.Content;
        }

        protected virtual void BindBindableView(object source, IMvxListItemView viewToUse)
        {
            if (viewToUse != null)
                viewToUse.DataContext = source;
        }

        protected virtual IMvxListItemView CreateBindableView(object dataContext, ViewGroup parent, int templateId)
            => new MvxListItemView(Context, BindingContext.LayoutInflaterHolder, dataContext, parent, templateId);
    }

    public class MvxAdapter<TItem> : MvxAdapter where TItem : class
    {
        public MvxAdapter(Context context)
            : base(context)
        {
        }

        public MvxAdapter(Context context, IMvxAndroidBindingContext bindingContext)
            : base(context, bindingContext)
        {
        }
    }

    /// <summary>Groups from ItemsSource; each group's children are the group itself (an IEnumerable).</summary>
    public class MvxExpandableListAdapter : MvxAdapter, IExpandableListAdapter
    {
        public MvxExpandableListAdapter(Context context)
            : base(context)
        {
        }

        public MvxExpandableListAdapter(Context context, IMvxAndroidBindingContext bindingContext)
            : base(context, bindingContext)
        {
        }

        public int GroupTemplateId { get; set; }

        public virtual int GroupCount => Count;

        public virtual int GetChildrenCount(int groupPosition)
            => (GetRawGroup(groupPosition) as IEnumerable).Count();

        public virtual object GetRawGroup(int groupPosition) => GetRawItem(groupPosition);

        public virtual object GetRawItem(int groupPosition, int childPosition)
            => (GetRawGroup(groupPosition) as IEnumerable).ElementAt(childPosition);

        public virtual Java.Lang.Object GetGroup(int groupPosition) => Java.Lang.Object.From(GetRawGroup(groupPosition));

        public virtual Java.Lang.Object GetChild(int groupPosition, int childPosition) => Java.Lang.Object.From(GetRawItem(groupPosition, childPosition));

        public virtual long GetGroupId(int groupPosition) => groupPosition;

        public virtual long GetChildId(int groupPosition, int childPosition) => childPosition;

        public virtual bool IsChildSelectable(int groupPosition, int childPosition) => true;

        public virtual View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent)
            => GetBindableView(convertView, GetRawGroup(groupPosition), parent, GroupTemplateId);

        public virtual View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent)
            => GetBindableView(convertView, GetRawItem(groupPosition, childPosition), parent, ItemTemplateId);
    }

    /// <summary>A ListView whose rows come from an MvxAdapter; ItemClick is a command run with the row's item.</summary>
    public class MvxListView : ListView
    {
        public MvxListView(Context context, IAttributeSet attrs)
            : this(context, attrs, new MvxAdapter(context))
        {
        }

        /// <summary>
        /// In this stub, attrs goes only to ListView, so ItemTemplateId starts at 0 and must be set
        /// in code. MvvmCross's MvxListView also reads the item template id from the layout
        /// attributes.
        /// </summary>
        public MvxListView(Context context, IAttributeSet attrs, IMvxAdapter adapter)
            : base(context, attrs)
        {
            Adapter = adapter;
            base.ItemClick += (sender, args) => ExecuteCommandOnItem(ItemClick, args.Position);
        }

        public new IMvxAdapter Adapter
        {
            get => base.Adapter as IMvxAdapter;
            set
            {
                var existing = Adapter;
                if (ReferenceEquals(existing, value))
                    return;
                if (existing != null && value != null)
                {
                    // The new adapter takes over the list's template and items.
                    if (value.ItemTemplateId == 0)
                        value.ItemTemplateId = existing.ItemTemplateId;
                    if (value.ItemsSource == null)
                        value.ItemsSource = existing.ItemsSource;
                }
                base.Adapter = value;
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

        public int ItemTemplateId
        {
            get => Adapter?.ItemTemplateId ?? 0;
            set
            {
                if (Adapter != null)
                    Adapter.ItemTemplateId = value;
            }
        }

        public new ICommand ItemClick { get; set; }

        protected virtual void ExecuteCommandOnItem(ICommand command, int position)
        {
            var item = Adapter?.GetRawItem(position);
            if (command != null && item != null && command.CanExecute(item))
                command.Execute(item);
        }
    }

    /// <summary>An ExpandableListView whose groups and children come from an MvxExpandableListAdapter.</summary>
    public class MvxExpandableListView : ExpandableListView
    {
        public MvxExpandableListView(Context context, IAttributeSet attrs)
            : this(context, attrs, new MvxExpandableListAdapter(context))
        {
        }

        /// <summary>
        /// As with MvxListView, attrs is not read here, so the item and group template ids must be
        /// set in code rather than taken from layout attributes as MvvmCross does.
        /// </summary>
        public MvxExpandableListView(Context context, IAttributeSet attrs, MvxExpandableListAdapter adapter)
            : base(context, attrs)
        {
            SetAdapter(adapter);
        }

        /// <summary>The command for a clicked child item (the stand-in ExpandableListView raises no child clicks).</summary>
        public new ICommand ItemClick { get; set; }

        public MvxExpandableListAdapter ThatAdapter { get; private set; }

        public void SetAdapter(MvxExpandableListAdapter adapter)
        {
            var existing = ThatAdapter;
            if (existing != null && adapter != null && !ReferenceEquals(existing, adapter))
            {
                if (adapter.ItemTemplateId == 0) adapter.ItemTemplateId = existing.ItemTemplateId;
                if (adapter.GroupTemplateId == 0) adapter.GroupTemplateId = existing.GroupTemplateId;
                if (adapter.ItemsSource == null) adapter.ItemsSource = existing.ItemsSource;
            }
            ThatAdapter = adapter;
            base.SetAdapter(adapter);
        }

        public IEnumerable ItemsSource
        {
            get => ThatAdapter?.ItemsSource;
            set
            {
                if (ThatAdapter != null)
                    ThatAdapter.ItemsSource = value;
            }
        }

        public int ItemTemplateId
        {
            get => ThatAdapter?.ItemTemplateId ?? 0;
            set
            {
                if (ThatAdapter != null)
                    ThatAdapter.ItemTemplateId = value;
            }
        }

        public int GroupTemplateId
        {
            get => ThatAdapter?.GroupTemplateId ?? 0;
            set
            {
                if (ThatAdapter != null)
                    ThatAdapter.GroupTemplateId = value;
            }
        }
    }
}
