/*
 * Screen for choosing or removing a photo, driven by a PhotoSelectionViewModel. The base fragment
 * inflates and styles the layout. OnViewCreated then sets up the toolbar and binds the texts and
 * visibilities to the view model. A done item in the toolbar menu runs SaveCommand. Styling runs
 * before any bindings exist, so the buttons get their drawables and colours first and their texts
 * afterwards.
 */
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Belvabex.ToolboxTouch.App.Core.Services;
using Belvabex.ToolboxTouch.App.Core.ViewModels;
using Belvabex.ToolboxTouch.Droid.App.Adapters;
using Belvabex.ToolboxTouch.Droid.App.Converters;
using Belvabex.ToolboxTouch.Droid.App.ExtensionMethods;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Binding.BindingContext;

namespace Belvabex.ToolboxTouch.Droid.App.Fragments
{
    public class BasePhotoSelectionFragment<T> : BaseFragment<T> where T : PhotoSelectionViewModel
    {
        protected override int FragmentId => Resource.Layout.fragment_base_photo_selection;

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            // The toolbar is set up on the new view before the base handler runs and before
            // SetupBindings.
            this.RequestMenuCreationFromParent().TrySetAppCompatToolBarWithoutBackArrow(view);

            base.OnViewCreated(view, savedInstanceState);

            SetupBindings(view);
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            base.OnCreateOptionsMenu(menu, inflater);
            inflater.Inflate(Resource.Menu.menu_done_button, menu);
            // Index 0 is taken to be the done item from menu_done_button, and its title is
            // replaced with the view model's DoneButtonText.
            menu.GetItem(0).SetTitle(ViewModel.DoneButtonText);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // Only the done item is handled here. SaveCommand runs only when CanExecute allows it,
            // and the base result is returned for every item, including the done item.
            if (item.ItemId == Resource.Id.doneToolbarMenuItem)
            {
                if (ViewModel.SaveCommand.CanExecute())
                {
                    ViewModel.SaveCommand.Execute();
                }
            }
            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// Virtual, so subclasses can add bindings. An override that calls this method still gets
        /// the shared set applied.
        /// </summary>
        protected virtual void SetupBindings(View view)
        {
            var set = this.CreateBindingSet<BasePhotoSelectionFragment<T>, T>();

            set.Bind(view.FindViewById<TextView>(Resource.Id.mvxAccessTokenTitleTextView))
                 .To(vm => vm.TitleText);

            set.Bind(view.FindViewById<Button>(Resource.Id.mvxTakePhotoButton))
                .For(button => button.Text)
                .To(vm => vm.TakePhotoButtonText);

            var mvxSelectPhotoButton = view.FindViewById<Button>(Resource.Id.mvxSelectPhotoButton);
             set.Bind(mvxSelectPhotoButton)
                .For(button => button.Text)
                .To(vm => vm.SelectPhotoButtonText);
            // OneWay, so visibility only follows ShowSelectPhotoOption and is never written back.
            set.Bind(mvxSelectPhotoButton)
                .For(button => button.Visibility)
                .To(vm => vm.ShowSelectPhotoOption)
                .WithConversion<BoolToVisibilityConverter>(null)
                .OneWay();

            set.Bind(view.FindViewById<Button>(Resource.Id.mvxRemoveImageButton))
                .For(button => button.Text)
                .To(vm => vm.RemoveButtonText);

            // The same remove button is looked up again; its text and its visibility are separate
            // bindings.
            var mvxRemoveImageButton = view.FindViewById<Button>(Resource.Id.mvxRemoveImageButton);
            // The remove button and the image holder use the same converter on ImagePath, so they
            // always show or hide together.
            set.Bind(mvxRemoveImageButton)
                .For(button => button.Visibility)
                .To(vm => vm.ImagePath)
                .WithConversion<IsStringNullOrEmptyInverseGoneConverter>(null);

            set.Bind(view.FindViewById<LinearLayout>(Resource.Id.imageHolder))
                .For(layout => layout.Visibility)
                .To(vm => vm.ImagePath)
                .WithConversion<IsStringNullOrEmptyInverseGoneConverter>(null);

            // None of the bindings above take effect until Apply is called.
            set.Apply();
        }

        protected override void StyleView(View view)
        {
            base.StyleView(view);

            // Color.ParseColor throws if a ToolboxColors string is not a valid colour. The
            // take-photo and select-photo buttons share the same drawable and colour.
            StyleButton(view.FindViewById<Button>(Resource.Id.mvxRemoveImageButton),
                        Resource.Drawable.round_trash_24,
                        Color.ParseColor(ToolboxColors.Critical));

            StyleButton(view.FindViewById<Button>(Resource.Id.mvxTakePhotoButton),
                        Resource.Drawable.round_photo_camera_24,
                        Color.ParseColor(ToolboxColors.Active));

            StyleButton(view.FindViewById<Button>(Resource.Id.mvxSelectPhotoButton),
                        Resource.Drawable.round_photo_camera_24,
                        Color.ParseColor(ToolboxColors.Active));
        }

        /// <summary>
        /// The drawable replaces the button's whole background, not just an icon.
        /// </summary>
        private void StyleButton(Button button, int drawableResId, Color textColor)
        {
            button.SetBackgroundResource(drawableResId);
            button.SetTextColor(textColor);
        }
    }
}
