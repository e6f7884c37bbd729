/*
 * Shows a location's details on a screen with a transparent theme, wiring each widget to
 * ManageLocationViewModel through MvvmCross bindings. OnCreate runs the base setup and then asks
 * BackgroundBlurManager to show its blur image. OnViewModelSet inflates the layout and binds text,
 * visibility, click commands and the favourite star image to view model properties. None of these
 * bindings take effect until set.Apply runs at the end, so any new binding must be added before
 * that call.
 */
using Android.App;
using Android.OS;
using Android.Widget;
using Belvabex.ToolboxTouch.App.Core.ViewModels.Fleets.Locations;
using Belvabex.ToolboxTouch.Droid.App.Converters;
using Belvabex.ToolboxTouch.Droid.App.Helper;
using Belvabex.Common.App.Core;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding;

namespace Belvabex.ToolboxTouch.Droid.App.Activities.Fleets
{
    [Activity(Label = "ManageLocationActivity", Theme = "@style/Theme.Transparent")]
    public class ManageLocationActivity : BaseActivity<ManageLocationViewModel>
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            BackgroundBlurManager.ShowBlurImage(this);
        }

        /// <summary>
        /// The layout is inflated here, so every FindViewById below runs after SetContentView;
        /// moving these lookups before it would return null views.
        /// </summary>
        protected override void OnViewModelSet()
        {
            base.OnViewModelSet();
            SetContentView(Resource.Layout.ActivityManageLocationInfo);
           
            var set = this.CreateBindingSet<ManageLocationActivity, ManageLocationViewModel>();

            set.Bind(FindViewById<TextView>(Resource.Id.display_name)).For(c => c.Text).To(vm => vm.FleetDisplayName);
         
            set.Bind(FindViewById<TextView>(Resource.Id.select_location_offline_distance)).For(c => c.Text).To(
                vm => vm.LocationItemViewModel.DistanceFromUserText);
            // The same distance TextView is looked up again for a second binding, this time
            // driving its visibility from ShouldShowDistance through BoolToVisibilityConverter.
            set.Bind(FindViewById<TextView>(Resource.Id.select_location_offline_distance))
                    .For(text => text.Visibility)
                    .To(vm => vm.LocationItemViewModel.ShouldShowDistance)
                    .WithConversion<BoolToVisibilityConverter>();

            set.Bind(FindViewById<TextView>(Resource.Id.select_location_offline_depot_display_name)).For(c => c.Text).To(vm => vm.LocationDispalyName);

            set.Bind(FindViewById<TextView>(Resource.Id.select_location_offline_depot_address_addressline1)).For(c => c.Text).To(
                vm => vm.LocationItemViewModel.Depot.AddressLine1);
            set.Bind(FindViewById<TextView>(Resource.Id.select_location_offline_depot_address_addressline1))
                    .For(text => text.Visibility)
                    .To(vm => vm.LocationItemViewModel.IsAddressLineVisible)
                    .WithConversion<BoolToVisibilityConverter>();
            // The whole address-line container is shown or hidden by IsCityStateZipLineVisible,
            // independently of the visibility bindings on the text views around it.
            var depotLayout = FindViewById<LinearLayout>(Resource.Id.manage_location_address_line_layout);
            set.Bind(depotLayout).For(layout => layout.Visibility)
                .To(vm => vm.LocationItemViewModel.IsCityStateZipLineVisible)
                   .WithConversion<BoolToVisibilityConverter>();

            set.Bind(FindViewById<TextView>(Resource.Id.select_location_offline_depot_address_city)).For(c => c.Text).To(vm => vm.LocationItemViewModel.DepotAddress);
            // DepotAddress feeds both the city text and its visibility, so this view's visibility
            // follows whether the address string is empty rather than a separate flag.
            set
                .Bind(FindViewById<TextView>(Resource.Id.select_location_offline_depot_address_city))
                .For(text => text.Visibility)
                .To(vm => vm.LocationItemViewModel.DepotAddress)
                .WithConversion<IsStringNullOrEmptyInverseVisibilityConverter>();

            set.Bind(FindViewById<TextView>(Resource.Id.select_location_offline_depot_sap_account)).For(c => c.Text).To(vm => vm.LocationItemViewModel.Depot.SAPAccount);

            // BindClick lets a plain TextView act as a button, so a tap on the label runs
            // CopyAddressCommand.
            set.Bind(FindViewById<TextView>(Resource.Id.copy_address_label))
                .For(text => text.BindClick()).To(vm => vm.CopyAddressCommand);
            set
                .Bind(FindViewById<TextView>(Resource.Id.copy_address_label))
                .For(text => text.Visibility)
                .To(vm => vm.ShouldShowCopyAddressOption)
                .WithConversion<BoolToVisibilityConverter>();

            set.Bind(FindViewById<TextView>(Resource.Id.open_in_maps))
                .For(text => text.BindClick()).To(vm => vm.OpenInMapsCommand);
            set
                .Bind(FindViewById<TextView>(Resource.Id.open_in_maps))
                .For(text => text.Visibility)
                .To(vm => vm.ShouldShowOpenInMapsOption)
                .WithConversion<BoolToVisibilityConverter>();


            // One layout reference carries both the click and visibility bindings, so a tap
            // anywhere in the favourite row runs FavouriteCommand, and hiding it removes the whole
            // row.
            var favouriteLayout = FindViewById<LinearLayout>(Resource.Id.favourite_layout);
            set.Bind(favouriteLayout)
                .For(layout => layout.BindClick()).To(vm => vm.FavouriteCommand);
            set.Bind(favouriteLayout)
                .For(layout => layout.Visibility)
                .To(vm => vm.CanFavouriteItem)
                .WithConversion<BoolToVisibilityConverter>();

            // The image's drawable id is chosen from IsFavourite by a dictionary conversion over
            // the two star drawables, so toggling the favourite swaps the filled and outlined
            // star.
            set.Bind(FindViewById<ImageView>(Resource.Id.favourite_item_image))
                  .For(image => image.BindDrawableId())
                  .To(vm => vm.IsFavourite)
                  .WithDictionaryConversion(Belvabex.Common.App.Core.DictionaryConversionHelper.ForBool(Droid.App.Resource.Drawable.toolbox_edit_touch_star,
                                                                Droid.App.Resource.Drawable.toolbox_edit_touch_star_outline));

            set.Bind(FindViewById<TextView>(Resource.Id.favourite_action_text)).For(c => c.Text).To(vm => vm.FavouriteActionText);

            set.Bind(FindViewById<Button>(Resource.Id.cancel_button)).For(button => button.Text).To(vm => vm.CancelButtonText);
            // The cancel button's label and its click both come from the view model, and the click
            // runs GoBackCommand.
            set.Bind(FindViewById<Button>(Resource.Id.cancel_button)).For(c => c.BindClick()).To(vm => vm.GoBackCommand);

            // Apply activates every binding declared on the set above.
            set.Apply();
        }
    }
}
