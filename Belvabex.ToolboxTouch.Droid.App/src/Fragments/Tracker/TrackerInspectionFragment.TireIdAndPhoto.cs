/*
 * Adds MvvmCross fluent bindings that connect the inspection screen's tire-id row, QR-code icon
 * and photo icon to properties and commands on TrackerInspectionViewModel. Both methods take the
 * inflated root view and a shared binding set. They only add binding descriptions to that set and
 * apply nothing themselves, so the set's owner must call them before applying it. Each view's taps
 * map to a view-model command, while its visibility, opacity or drawable follows a view-model
 * value through a converter.
 */
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using Belvabex.Common.App.Core;
using Belvabex.ToolboxTouch.App.Core.Converters;
using Belvabex.ToolboxTouch.App.Core.ViewModels;
using Belvabex.ToolboxTouch.Domain.Model;
using Belvabex.ToolboxTouch.Droid.App.Converters;
using Belvabex.ToolboxTouch.Droid.App.Helper;
using Belvabex.ToolboxTouch.Droid.App.Interfaces;
using Belvabex.ToolboxTouch.Droid.App.Views;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace Belvabex.ToolboxTouch.Droid.App.Fragments.Tracker
{
    public partial class TrackerInspectionFragment : BaseFragment<TrackerInspectionViewModel>, IHandleBackNavigation
    {

        private void BindTireId(View view, MvxFluentBindingDescriptionSet<TrackerInspectionFragment, TrackerInspectionViewModel> bindingSet)
        {
            // The row's label, displayed value and tap each bind to a separate view-model member,
            // and the value passes through EmptyValueConverter before display.
            InputLineItem_TextView container = view.FindViewById<InputLineItem_TextView>(Resource.Id.tireId_card);
            bindingSet.Bind(container).For(c => c.Label).To(vm => vm.TireIdLabel);
            bindingSet.Bind(container).For(c => c.Value).To(vm => vm.TrackedTireFullName).WithConversion<EmptyValueConverter>();
            bindingSet.Bind(container).For(c => c.BindClick()).To(vm => vm.TireIdFieldTapped);

            // The clear icon is searched for inside the row rather than the root view, so it must
            // belong to the tire-id layout; only its left padding is set, to 16 converted by
            // DimensionHelper.
            ImageView clearTireIdImageView = container.FindViewById<ImageView>(Resource.Id.clearTireId_imageView);
            clearTireIdImageView.SetPadding(DimensionHelper.ConvertDevicePixelsToPixels(16), 0, 0, 0);
            bindingSet.Bind(clearTireIdImageView).For(c => c.Visibility).To(vm => vm.IsTireIdClearable).WithConversion<BoolToVisibilityConverter>();
            bindingSet.Bind(clearTireIdImageView).For(c => c.BindClick()).To(vm => vm.ClearTireIdCommand);

            ImageView qrcodeImageView = view.FindViewById<ImageView>(Resource.Id.qrcode_imageView);
            bindingSet.Bind(qrcodeImageView).For(c => c.Visibility).To(vm => vm.UseQRCode).WithConversion<BoolToVisibilityConverter>();
            bindingSet.Bind(qrcodeImageView).For(c => c.BindClick()).To(vm => vm.ScanCommand);
            bindingSet.Bind(qrcodeImageView).For(c => c.Alpha).To(vm => vm.IsCurrentTireUnknown).WithConversion<InverseBooleanToOpacityConverter>();
            // The property path goes through TrackedTireInspection, so the icon swaps between the
            // check and close drawables whenever IsScanValid changes.
            bindingSet.Bind(qrcodeImageView).For(c => c.BindDrawableId()).To(vm => vm.TrackedTireInspection.IsScanValid).WithDictionaryConversion(DictionaryConversionHelper.ForBool(Resource.Drawable.round_green_check_24, Resource.Drawable.round_red_close_24));
        }

        private void BindPhoto(View view, MvxFluentBindingDescriptionSet<TrackerInspectionFragment, TrackerInspectionViewModel> bindingSet)
        {
            // Swaps between the check and camera drawables according to HasInspectionPhotos, and
            // its opacity follows CanInputValues.
            ImageView photo = view.FindViewById<ImageView>(Resource.Id.photo_imageView);
            bindingSet.Bind(photo).For(c => c.BindClick()).To(vm => vm.LaunchCameraCommand);
            bindingSet.Bind(photo).For(c => c.BindDrawableId()).To(vm => vm.HasInspectionPhotos).WithDictionaryConversion(DictionaryConversionHelper.ForBool(Resource.Drawable.round_green_check_24, Resource.Drawable.ic_photo_camera));
            bindingSet.Bind(photo).For(c => c.Alpha).To(vm => vm.CanInputValues).WithConversion<BooleanToOpacityConverter>();
        }
    }
}
