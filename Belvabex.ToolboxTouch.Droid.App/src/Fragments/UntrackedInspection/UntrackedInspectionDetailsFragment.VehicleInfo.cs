/*
 * Wires the vehicle-information part of the untracked inspection details screen to its view model
 * by adding bindings to a set the caller supplies. Visibility flags show or hide the scroll view
 * and the constraint-layout groups. Plain labels show pull-point, target-pressure and unit text.
 * The photo and comment icons each take their glyph, colour and typeface from one boolean, and a
 * tap on either runs a command.
 */
using Android.OS;
using Android.Runtime;
using Android.Views;
using Belvabex.ToolboxTouch.App.Core.ViewModels.UntrackedInspections;
using Belvabex.ToolboxTouch.Droid.App.Converters;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;

using Fragment = AndroidX.Fragment.App.Fragment;
using Android.Widget;
using Android.Graphics;
using AndroidX.Core.Content.Resources;
using Belvabex.ToolboxTouch.Droid.App.Interfaces;
using PCLStorage;
using Belvabex.Common.App.Core;
using MvvmCross.Plugin.Color.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Plugin.Visibility;
using AndroidX.ConstraintLayout.Widget;

namespace Belvabex.ToolboxTouch.Droid.App.Fragments.UntrackedInspection
{
    public partial class UntrackedInspectionDetailsFragment : BaseFragment<UntrackedInspectionDetailsViewModel>, IHandleBackNavigation
    {
        /// <summary>
        /// Bindings are only added to the given set here and nothing in this method applies it, so
        /// they take effect only once the caller applies the set.
        /// </summary>
        private void BindVehicleInfo(View view, MvxFluentBindingDescriptionSet<UntrackedInspectionDetailsFragment, UntrackedInspectionDetailsViewModel> bindingSet)
        {
            bindingSet.Bind(view.FindViewById<ScrollView>(Resource.Id.untrackedInspectionGroup))
            .For(c => c.Visibility)
            .To(vm => vm.IsShowInspectionDetailsEdit)
            .WithConversion<BoolToVisibilityConverter>();

            // The two constraint-layout groups use a different visibility converter from the
            // scroll view above.
            bindingSet.Bind(view.FindViewById<AndroidX.ConstraintLayout.Widget.Group>(Resource.Id.vehicleInfo))
            .For(c => c.Visibility)
            .To(vm => vm.ShowVehicleInfoGroup)
            .WithConversion<BoolToVisibilityToInvisibilityConverter>();

            // Bindings without a For clause target the view's default binding property, while the
            // two unit labels below name Text explicitly.
            bindingSet.Bind(view.FindViewById<TextView>(Resource.Id.penetrationPoint)).To(vm => vm.PullPointText);
            bindingSet.Bind(view.FindViewById<TextView>(Resource.Id.penetrationPointValue)).To(vm => vm.PullPointValue);
            bindingSet.Bind(view.FindViewById<TextView>(Resource.Id.minTreadField)).For(control => control.Text).To(vm => vm.CountryTreadDepthUnit);
            bindingSet.Bind(view.FindViewById<TextView>(Resource.Id.targetPressureLabel)).To(vm => vm.TargetText);
            bindingSet.Bind(view.FindViewById<TextView>(Resource.Id.targetPressureValue)).To(vm => vm.TargetValue);
            bindingSet.Bind(view.FindViewById<TextView>(Resource.Id.targetPressureUnit)).For(control => control.Text).To(vm => vm.CountryPressureUnit);

            bindingSet.Bind(view.FindViewById<AndroidX.ConstraintLayout.Widget.Group>(Resource.Id.positionSelectorGroup))
            .For(c => c.Visibility)
            .To(vm => vm.IsMultipleMountingPositionSelected)
            .WithConversion<BoolToVisibilityToInvisibilityConverter>();

            // Both colours are parsed once and shared, through the same dictionary, by the photo
            // and comment icons.
            Color photoActiveColor = Color.ParseColor(ToolboxColors.TextField);
            Color photoInactiveColor = Color.ParseColor(ToolboxColors.SecondaryText);

            var colorDictionary = DictionaryConversionHelper.ForBool(photoActiveColor, photoInactiveColor);
            // The fonts are loaded through the fragment's Context, so this method needs the
            // fragment to be attached when it runs.
            var typefaceDictionary = DictionaryConversionHelper.ForBool(ResourcesCompat.GetFont(Context, Resource.Font.roboto_medium), ResourcesCompat.GetFont(Context, Resource.Font.roboto_regular));

            // One HasPhoto flag drives three photo icon bindings: glyph, text colour and typeface.
            // All three follow the same flag, so the icon's look changes as a whole.
            var photoIcon = view.FindViewById<TextView>(Resource.Id.photoIcon);
            bindingSet.Bind(photoIcon)
                .For(c => c.Text)
                .To(vm => vm.HasPhoto)
                .WithDictionaryConversion(DictionaryConversionHelper.ForBool(ViewModel.ImagesIcon, ViewModel.CameraIcon));

            bindingSet.Bind(photoIcon)
                .For(c => c.BindTextColor())
                .To(vm => vm.HasPhoto)
                .WithDictionaryConversion(colorDictionary);

            bindingSet.Bind(photoIcon)
                .For(c => c.Typeface)
                .To(vm => vm.HasPhoto)
                .WithDictionaryConversion(typefaceDictionary);

            // The tap binding ignores HasPhoto, so TakePhotoCommand runs whether or not a photo
            // already exists.
            bindingSet.Bind(photoIcon).For(i => i.BindClick()).To(vm => vm.TakePhotoCommand);

            // The comment icon repeats the photo icon's pattern, driven by HasComment and reusing
            // the same colour and typeface dictionaries.
            var commentIcon = view.FindViewById<TextView>(Resource.Id.commentIcon);
            bindingSet.Bind(commentIcon)
                .For(c => c.Text)
                .To(vm => vm.HasComment)
                .WithDictionaryConversion(DictionaryConversionHelper.ForBool(ViewModel.CommentIcon, ViewModel.EmptyCommentIcon));

            bindingSet.Bind(commentIcon)
                .For(c => c.BindTextColor())
                .To(vm => vm.HasComment)
                .WithDictionaryConversion(colorDictionary);

            bindingSet.Bind(commentIcon)
                .For(c => c.Typeface)
                .To(vm => vm.HasComment)
                .WithDictionaryConversion(typefaceDictionary);

            // A tap on the comment icon runs ModifyNotesCommand whatever the state of HasComment.
            bindingSet.Bind(commentIcon).For(i => i.BindClick()).To(vm => vm.ModifyNotesCommand);
        }
    }
}
