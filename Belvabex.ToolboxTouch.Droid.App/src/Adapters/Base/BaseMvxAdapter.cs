/*
 * Base for MvvmCross list adapters whose subclasses supply row styling and fluent bindings.
 * GetBindableView styles and binds a row only when it creates the view. A recycled view keeps its
 * bindings and receives only the new data context. OnBindingSet runs in both paths as a per-row
 * hook.
 */
using Android.Content;
using Android.Views;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Views;

namespace Belvabex.ToolboxTouch.Droid.App.Adapters.Base
{
    public abstract class BaseMvxAdapter<TViewModel> : MvxAdapter<TViewModel> where TViewModel : class
    {
        protected BaseMvxAdapter(Context context, IMvxAndroidBindingContext bindingContext) : base(context, bindingContext)
        {
        }

        public abstract void SetupBindings(MvxFluentBindingDescriptionSet<IMvxBindingContextOwner, TViewModel> bindingSet, View view);
        public abstract void StyleView(View view);

        /// <summary>
        /// Sealed, so subclasses hook in through StyleView, SetupBindings and OnBindingSet instead
        /// of replacing the create-or-reuse logic.
        /// </summary>
        protected sealed override View GetBindableView(View convertView, object dataContext, ViewGroup parent, int templateId)
        {
            if (convertView == null)
            {
                convertView = base.GetBindableView(convertView, dataContext, parent, templateId);
                // The base keeps the bindable list item view in Tag, and the binding set is built
                // on it so its bindings follow each new data context when the row is recycled.
                var bindableView = convertView.Tag as IMvxBindingContextOwner;
                StyleView(convertView);
                var bindingSet = bindableView.CreateBindingSet<IMvxBindingContextOwner, TViewModel>();
                SetupBindings(bindingSet, convertView);
                bindingSet.Apply();
                OnBindingSet(dataContext as TViewModel, convertView);
            }
            else
            {
                // On reuse the hook runs before the new data context is bound, so it receives the
                // new view model while the bound views still hold the previous row's values.
                OnBindingSet(dataContext as TViewModel, convertView);
                BindBindableView(dataContext, convertView.Tag as IMvxListItemView);
            }

            return convertView;
        }

        protected virtual void OnBindingSet(TViewModel viewModel, View view)
        {
        }
    }
}
