/*
 * Shows one inspection photo with its title, mounting position and optional removal cause, in
 * portrait only. OnCreate applies the chosen theme, builds the toolbar and looks up the views,
 * then waits for the view model's onLoaded event before filling the texts and loading the photo.
 * Both the event handler and LoadPhoto read the selected index from the view model, so that index
 * picks which inspection detail is shown. Leaving the page goes only through the toolbar's up
 * arrow, because the hardware back button is swallowed.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;
using Belvabex.ToolboxTouch.App.Core.ViewModels;
using Belvabex.ToolboxTouch.Domain.Helpers;
using Java.IO;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.Platforms.Android.Views;

namespace Belvabex.ToolboxTouch.Droid.App.Activities
{
    /// <summary>
    /// Orientation and screen-size changes are declared handled, so the activity is not recreated
    /// and its onLoaded subscription stays in place.
    /// </summary>
    [Activity(Label = "", Theme = "@style/Light", ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class InspectionPhotoReportPageViewActivity : MvxActivity<InspectionPhotoReportPageViewModel>
    {
        Toolbar toolbar;

        TextView txtTitle;
        TextView txtSubtitle;
        TextView txtSubtitle2;

        ImageView photoView;

        /// <summary>
        /// Index into InspectionDetails, copied from the view model each time onLoaded fires.
        /// </summary>
        int currentView;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // The theme is set before SetContentView so the layout inflates with the chosen style.
            if (ApplicationHelper.SelectedTheme == ApplicationHelper.ApplicationTheme.Dark)
            {
                SetTheme(Resource.Style.Theme_Dark);
            }
            else
            {
                SetTheme(Resource.Style.Theme_Light);
            }

            SetContentView(Resource.Layout.photoreportview);

            toolbar = FindViewById<Toolbar>(Resource.Id.toolbar);
            SetSupportActionBar(toolbar);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            SupportActionBar.SetHomeAsUpIndicator(Resource.Drawable.icn_back_arrow_vector);

            photoView = FindViewById<ImageView>(Resource.Id.photoview);
            txtTitle = FindViewById<TextView>(Resource.Id.txttitle);
            txtSubtitle = FindViewById<TextView>(Resource.Id.txtsubtitle);
            txtSubtitle2 = FindViewById<TextView>(Resource.Id.txtsubtitle2);

            // The views are filled only once the view model raises onLoaded, so they stay empty
            // until its data exists.
            ViewModel.onLoaded += (sender, e) => {
                currentView = ViewModel.SelectedIndexValue;

                txtTitle.Text = ViewModel.Title;
                // The ?. lets a null detail entry leave only the label and a trailing space
                // instead of throwing.
                txtSubtitle.Text =
                    ViewModel["MountingPosition"] +
                    " " +
                    ViewModel.InspectionDetails[currentView]?.MountingPositionDescription;

                if (!string.IsNullOrWhiteSpace(ViewModel.RemovalCause))
                {
                    txtSubtitle2.Text = ViewModel.RemovalCause;
                    txtSubtitle2.Visibility = ViewStates.Visible;
                }
                else {
                    // Gone rather than Invisible, so the empty line takes no room in the layout.
                    txtSubtitle2.Visibility = ViewStates.Gone;
                }

                LoadPhoto();
            };
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Android.Resource.Id.Home)
            {
                ViewModel.GoBackCommand.Execute();
            }

            return base.OnOptionsItemSelected(item);
        }

        public void LoadPhoto()
        {
            // This uses the view model's index directly, not the currentView field.
            var imageDetails = ViewModel.InspectionDetails[ViewModel.SelectedIndexValue];

            // With no path, or no file at that path, the ImageView keeps whatever it showed
            // before.
            if (imageDetails.ImagePath == null)
            {
                return;
            }

            using (var image = new File(imageDetails.ImagePath))
            {
                if (image.Exists())
                {
                    using (var bitmap = Android.Graphics.BitmapFactory.DecodeFile(image.AbsolutePath))
                    {
                        photoView.SetImageBitmap(bitmap);
                    }
                }
            }
        }

        /// <summary>
        /// Leaving empty blocks the hardware back button; only the toolbar's up arrow runs
        /// GoBackCommand.
        /// </summary>
        public override void OnBackPressed()
        {
            // Disable back button
        }
    }
}
