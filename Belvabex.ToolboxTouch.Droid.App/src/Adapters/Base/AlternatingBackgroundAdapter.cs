/*
 * Paints list rows in alternating background colors on top of the views that BaseMvxAdapter
 * creates and binds, choosing the color from the row position each time a view is returned.
 */
using Android.Content;
using Android.Graphics;
using Android.Views;
using Belvabex.Common.App.Core.Colors;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace Belvabex.ToolboxTouch.Droid.App.Adapters.Base
{
    public abstract class AlternatingBackgroundAdapter<TViewModel> : BaseMvxAdapter<TViewModel> where TViewModel : class
    {
        private readonly IToolboxColors toolboxColors;

        protected AlternatingBackgroundAdapter(Context context, IMvxAndroidBindingContext bindingContext) : base(context, bindingContext)
        {
            toolboxColors = new ToolboxColors();
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = base.GetView(position, convertView, parent);

            if (view != null)
            {
                // Even rows use Background and odd rows AlternatingRowBackground, so rows 0 and 2
                // get Background and row 3 the alternating color; recycled views are repainted for
                // their new position.
                view.SetBackgroundColor(Color.ParseColor(position % 2 == 0 ? toolboxColors.Background : toolboxColors.AlternatingRowBackground));
            }

            return view;
        }
    }
}
