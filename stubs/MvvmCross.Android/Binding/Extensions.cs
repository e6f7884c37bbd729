// Stand-in for MvvmCross's binding enumerable helpers (MvvmCross.Binding.Extensions), part of what
// MvvmCross's Android platform brings: counting, indexing and finding the items of a non-generic
// IEnumerable, as the list and recycler adapters do.
using System.Collections;
using System.Collections.Specialized;

namespace MvvmCross.Binding.Extensions
{
    public static class MvxEnumerableExtensions
    {
        public static int Count(this IEnumerable enumerable)
        {
            if (enumerable == null) return 0;
            if (enumerable is ICollection collection) return collection.Count;
            var count = 0;
            foreach (var _ in enumerable) count++;
            return count;
        }

        public static object ElementAt(this IEnumerable enumerable, int position)
        {
            if (enumerable == null || position < 0) return null;
            if (enumerable is IList list) return position < list.Count ? list[position] : null;
            var index = 0;
            foreach (var item in enumerable)
            {
                if (index++ == position) return item;
            }
            return null;
        }

        public static int GetPosition(this IEnumerable enumerable, object value)
        {
            if (enumerable == null) return -1;
            var index = 0;
            foreach (var item in enumerable)
            {
                if (Equals(item, value)) return index;
                index++;
            }
            return -1;
        }

        /// <summary>
        /// An adapter's new ItemsSource: the collection-changed handler moves from the old source to
        /// the new one. False when the source is the same, so nothing needs refreshing.
        /// </summary>
        internal static bool ReplaceItemsSource(ref IEnumerable itemsSource, IEnumerable value, NotifyCollectionChangedEventHandler onCollectionChanged)
        {
            if (ReferenceEquals(itemsSource, value))
                return false;
            if (itemsSource is INotifyCollectionChanged oldObservable)
                oldObservable.CollectionChanged -= onCollectionChanged;
            itemsSource = value;
            if (itemsSource is INotifyCollectionChanged newObservable)
                newObservable.CollectionChanged += onCollectionChanged;
            return true;
        }
    }
}
