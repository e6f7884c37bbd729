// Stand-in for MvvmCross's views container (MvvmCross.Views): the lookup from view-model type to
// view type that the platform presenter uses.
using System;
using System.Collections.Generic;

namespace MvvmCross.Views
{
    public interface IMvxViewsContainer
    {
        void Add(Type viewModelType, Type viewType);
        void AddAll(IDictionary<Type, Type> lookup);
        Type GetViewType(Type viewModelType);
    }

    public class MvxViewsContainer : IMvxViewsContainer
    {
        private readonly object _lock = new object();
        private readonly Dictionary<Type, Type> _bindingMap = new Dictionary<Type, Type>();

        public void Add(Type viewModelType, Type viewType)
        {
            if (viewModelType == null) throw new ArgumentNullException(nameof(viewModelType));
            lock (_lock)
                _bindingMap[viewModelType] = viewType;
        }

        public void AddAll(IDictionary<Type, Type> lookup)
        {
            if (lookup == null) return;
            foreach (var pair in lookup)
                Add(pair.Key, pair.Value);
        }

        /// <summary>The view registered for the view-model type, or null when there is none.</summary>
        public Type GetViewType(Type viewModelType)
        {
            if (viewModelType == null) return null;
            lock (_lock)
                return _bindingMap.TryGetValue(viewModelType, out var viewType) ? viewType : null;
        }
    }
}
