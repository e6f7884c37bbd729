/*
 * Binds each inspection photo row to its TrackerInspectionPhotoItemViewModel, so the image shows
 * the photo at the view model's path and a remove button shows its text and runs its remove
 * command. SetupBindings puts the photo and button bindings into one binding set and then applies
 * it. StyleView colours the remove button with the shared critical colour.
 */
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Belvabex.Common.App.Core.Colors;
using Belvabex.ToolboxTouch.App.Core.ViewModels.Tracker.Inspection;
using Belvabex.ToolboxTouch.Droid.App.Adapters.Base;
using Belvabex.ToolboxTouch.Droid.App.Converters;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace Belvabex.ToolboxTouch.Droid.App.Adapters.Tracker
{
    public class TrackerInspectionPhotoListViewAdapter : BaseMvxAdapter<TrackerInspectionPhotoItemViewModel>
    {
        /// <summary>
        /// Created once per adapter and reused for every row that StyleView styles.
        /// </summary>
        private readonly ToolboxColors ToolboxColors;

        public TrackerInspectionPhotoListViewAdapter(Context context, IMvxAndroidBindingContext bindingContext) : base(context, bindingContext)
        {
            ToolboxColors = new ToolboxColors();
        }

        public override void SetupBindings(MvxFluentBindingDescriptionSet<IMvxBindingContextOwner, TrackerInspectionPhotoItemViewModel> bindingSet, View view)
        {
            BindPhoto(bindingSet, view);
            BindRemoveButton(bindingSet, view);
            // MvvmCross fluent bindings do nothing until Apply is called, so this must follow both
            // Bind helpers; any binding added after it would stay inactive.
            bindingSet.Apply();
        }

        private void BindPhoto (MvxFluentBindingDescriptionSet<IMvxBindingContextOwner, TrackerInspectionPhotoItemViewModel> bindingSet, View view)
        {
            var image = view.FindViewById<ImageView>(Resource.Id.tireImage);

            // The view model holds only a file path, so PathToBitmapConverter is placed between
            // the path and the ImageView's bitmap target.
            bindingSet.Bind(image)
                .For(control => control.BindBitmap())
                .To(vm => vm.InspectionPhoto.PhotoPath)
                .WithConversion<PathToBitmapConverter>();
        }

        private void BindRemoveButton (MvxFluentBindingDescriptionSet<IMvxBindingContextOwner, TrackerInspectionPhotoItemViewModel> bindingSet, View view)
        {
            var btn = view.FindViewById<Button>(Resource.Id.removePhotoBtn);

            bindingSet.Bind(btn)
                .For(button=>button.Text)
                .To(vm=> vm.RemoveButtonText);

            // The same button gets a second binding in the same set, so its label and its click
            // target both follow the row's view model.
            bindingSet.Bind(btn)
                .For(c => c.BindClick())
                .To(vm => vm.RemovePhotoCommand);
        }

        public override void StyleView(View view)
        {
            var btn = view.FindViewById<Button>(Resource.Id.removePhotoBtn);
            // The colour string from ToolboxColors.Critical is parsed on every call, and
            // ParseColor throws if the string is not a colour format Android accepts.
            btn.SetTextColor(Color.ParseColor(ToolboxColors.Critical));
        }
    }
}
