/*
 * Binds each row of a list of selectable items to its view model. The row text shows DisplayText.
 * An optional check image is shown or hidden from IsSelected and tinted with the active color from
 * a ToolboxColors instance created with the adapter.
 */
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Belvabex.Common.App.Core;
using Belvabex.Common.App.Core.Colors;
using Belvabex.Common.App.Core.ViewModels.Selection.Models;
using Belvabex.ToolboxTouch.Droid.App.Adapters.Base;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Plugin.Visibility;

namespace Belvabex.ToolboxTouch.Droid.App.Adapters
{
    public class BaseSelectionListViewAdapter : BaseMvxAdapter<ISelectable>
    {
        private readonly IToolboxColors toolboxColors;

        public BaseSelectionListViewAdapter(Context context, IMvxAndroidBindingContext bindingContext) : base(context, bindingContext)
        {
            toolboxColors = new ToolboxColors();
        }

        public override void SetupBindings(MvxFluentBindingDescriptionSet<IMvxBindingContextOwner, ISelectable> bindingSet, View view)
        {
            bindingSet.Bind(view.FindViewById<TextView>(Resource.Id.list_item_text)).For(c => c.Text).To(vm => vm.DisplayText);

            // The check image is looked up on its own because a row layout may not contain it, and
            // in that case no visibility binding is made.
            var checkImage = view.FindViewById<ImageView>(Resource.Id.trailer_check);
            if (checkImage != null)
            {
                // MvxVisibilityValueConverter turns the boolean into a view visibility, so
                // unselected items hide the check.
                bindingSet.Bind(checkImage)
                    .For(imageView => imageView.Visibility)
                    .To(vm => vm.IsSelected)
                    .WithConversion(new MvxVisibilityValueConverter())
                    ;
            }

            bindingSet.Apply();
        }

        public override void StyleView(View view)
        {
            // SrcIn keeps the image's shape and paints it in the active color, and the
            // null-conditional call skips rows without the image.
            view.FindViewById<ImageView>(Resource.Id.trailer_check)
                ?.SetColorFilter(Color.ParseColor(toolboxColors.Active), PorterDuff.Mode.SrcIn);
        }
    }
}
