// Stand-in for MvvmCross's MvxObservableCollection (MvvmCross.ViewModels): an ObservableCollection
// with range operations that raise a single change notice.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace MvvmCross.ViewModels
{
    /// <summary>
    /// Only AddRange and ReplaceRange are given here; MvvmCross's class also has RemoveRange,
    /// ReplaceWith, SwitchTo and a public SuppressEvents, which this stub lacks.
    /// </summary>
    public class MvxObservableCollection<T> : ObservableCollection<T>
    {
        private bool _suppressEvents;

        public MvxObservableCollection()
        {
        }

        public MvxObservableCollection(IEnumerable<T> items)
            : base(items)
        {
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (!_suppressEvents)
                base.OnCollectionChanged(e);
        }

        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (!_suppressEvents)
                base.OnPropertyChanged(e);
        }

        /// <summary>Appends the items and raises one Add notice for all of them.</summary>
        public void AddRange(IEnumerable<T> items)
        {
            if (items == null) throw new ArgumentNullException(nameof(items));
            var added = items.ToList();
            if (added.Count == 0)
                return;

            CheckReentrancy();
            var startIndex = Count;
            _suppressEvents = true;
            try
            {
                foreach (var item in added)
                    Items.Add(item);
            }
            finally
            {
                _suppressEvents = false;
            }
            RaiseCountAndIndexer();
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, added, startIndex));
        }

        /// <summary>Replaces the oldSize items from firstIndex on by the given items, then raises a Reset.</summary>
        public void ReplaceRange(IEnumerable<T> items, int firstIndex, int oldSize)
        {
            if (items == null) throw new ArgumentNullException(nameof(items));
            if (firstIndex < 0 || firstIndex > Count) throw new ArgumentOutOfRangeException(nameof(firstIndex));
            if (oldSize < 0 || firstIndex + oldSize > Count) throw new ArgumentOutOfRangeException(nameof(oldSize));

            CheckReentrancy();
            _suppressEvents = true;
            try
            {
                for (var i = 0; i < oldSize; i++)
                    Items.RemoveAt(firstIndex);
                var index = firstIndex;
                foreach (var item in items.ToList())
                    Items.Insert(index++, item);
            }
            finally
            {
                _suppressEvents = false;
            }
            RaiseCountAndIndexer();
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        private void RaiseCountAndIndexer()
        {
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(Count)));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
        }
    }
}
