/*
 * Wraps a private Dictionary, exposes it as an IDictionary and tells bindings about every
 * successful change. Each mutating member delegates to the inner dictionary and calls OnChanged
 * only when something actually changed. OnChanged raises a Reset collection change plus property
 * changes for Count and the indexer. Reads never raise events. A missing key reads as default
 * through the indexer but as false through TryGetValue.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;

namespace Belvabex.Common.App.Core.Validations
{
    /// <summary>
    /// A dictionary that tells bound views about changes. Reading a missing key gives the default
    /// value (null for strings) instead of throwing, so a view can bind to a key, for example
    /// Errors["Name"], before any value is set for it.
    /// </summary>
    public class ObservableDictionary<TKey, TValue> : IDictionary<TKey, TValue>, INotifyCollectionChanged, INotifyPropertyChanged
    {
        private readonly Dictionary<TKey, TValue> items = new Dictionary<TKey, TValue>();

        public event NotifyCollectionChangedEventHandler CollectionChanged;
        public event PropertyChangedEventHandler PropertyChanged;

        public TValue this[TKey key]
        {
            get => items.TryGetValue(key, out var value) ? value : default(TValue);
            set
            {
                // Assigning always notifies, even when the key already held the same value.
                items[key] = value;
                OnChanged();
            }
        }

        public ICollection<TKey> Keys => items.Keys;
        public ICollection<TValue> Values => items.Values;
        public int Count => items.Count;
        public bool IsReadOnly => false;

        public void Add(TKey key, TValue value)
        {
            // Add throws on a duplicate key before OnChanged runs, so a failed add raises no
            // events.
            items.Add(key, value);
            OnChanged();
        }

        public void Add(KeyValuePair<TKey, TValue> item) => Add(item.Key, item.Value);

        public bool Remove(TKey key)
        {
            if (!items.Remove(key))
            {
                return false;
            }

            OnChanged();
            return true;
        }

        public bool Remove(KeyValuePair<TKey, TValue> item)
        {
            // Removes only when both key and value match the pair; a matching key with a different
            // value is left in place and false is returned.
            if (!((ICollection<KeyValuePair<TKey, TValue>>)items).Remove(item))
            {
                return false;
            }

            OnChanged();
            return true;
        }

        public void Clear()
        {
            // Clearing an empty dictionary raises no events.
            if (items.Count == 0)
            {
                return;
            }

            items.Clear();
            OnChanged();
        }

        public bool ContainsKey(TKey key) => items.ContainsKey(key);
        public bool Contains(KeyValuePair<TKey, TValue> item) => ((ICollection<KeyValuePair<TKey, TValue>>)items).Contains(item);
        public bool TryGetValue(TKey key, out TValue value) => items.TryGetValue(key, out value);

        public void CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex) =>
            ((ICollection<KeyValuePair<TKey, TValue>>)items).CopyTo(array, arrayIndex);

        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => items.GetEnumerator();

        /// <summary>
        /// "Item[]" is the name bindings to an indexer listen for.
        /// </summary>
        private void OnChanged()
        {
            // Reset is sent for every kind of change, so listeners re-read the whole collection
            // rather than applying an item delta.
            CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Count)));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Item[]"));
        }
    }
}
