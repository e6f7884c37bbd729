// Stand-in for MvvmCross's MvxNotifyPropertyChanged (MvvmCross.ViewModels): INotifyPropertyChanged
// whose notices go through the main-thread dispatcher (inline here).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using MvvmCross.Base;

namespace MvvmCross.ViewModels
{
    public abstract class MvxNotifyPropertyChanged : MvxMainThreadDispatchingObject, INotifyPropertyChanged
    {
        private static readonly PropertyChangedEventArgs AllPropertiesChanged = new PropertyChangedEventArgs(string.Empty);

        public event PropertyChangedEventHandler PropertyChanged;

        public Task RaisePropertyChanged<T>(Expression<Func<T>> property)
            => RaisePropertyChanged(GetPropertyName(property));

        public virtual Task RaisePropertyChanged([CallerMemberName] string whichProperty = "")
            => RaisePropertyChanged(new PropertyChangedEventArgs(whichProperty));

        public virtual Task RaiseAllPropertiesChanged() => RaisePropertyChanged(AllPropertiesChanged);

        public virtual Task RaisePropertyChanged(PropertyChangedEventArgs changedArgs)
        {
            if (PropertyChanged == null)
                return Task.CompletedTask;

            // Every notice goes through InvokeOnMainThreadAsync. MvvmCross's class does so only
            // while ShouldAlwaysRaiseInpcOnUserInterfaceThread is true, and raises inline
            // otherwise.
            return InvokeOnMainThreadAsync(() => PropertyChanged?.Invoke(this, changedArgs));
        }

        /// <summary>Stores the value and raises the change notice, unless the value is unchanged.</summary>
        protected virtual bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(storage, value))
                return false;

            storage = value;
            RaisePropertyChanged(propertyName);
            return true;
        }

        private static string GetPropertyName<T>(Expression<Func<T>> property)
        {
            if (property == null)
                throw new ArgumentNullException(nameof(property));
            var body = property.Body;
            if (body is UnaryExpression unary)
                body = unary.Operand;
            if (body is MemberExpression member && member.Member is PropertyInfo)
                return member.Member.Name;
            throw new ArgumentException("The expression must be a property access", nameof(property));
        }
    }
}
