/*
 * Shows the details of a maintenance policy. OnCreate picks the Light or Dark style from
 * ApplicationHelper, loads the layout, sends the toolbar back arrow to the view model's
 * GoBackCommand, adds one TextView per permitted tire size and sets the toolbar title. The
 * comments list height is recalculated each time the view model raises OnLoaded. That handler is
 * attached in OnCreate and detached in OnDestroy.
 */
using System;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using Belvabex.Common.App.Core.ViewModels;
using Belvabex.ToolboxTouch.Domain.Helpers;
using Belvabex.ToolboxTouch.Droid.App.Controls;
using Belvabex.ToolboxTouch.Droid.App.ExtensionMethods;
using MvvmCross.Platforms.Android.Views;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

namespace Belvabex.ToolboxTouch.Droid.App.Activities
{
    [global::Android.App.ActivityAttribute(Label = "", Theme = "@style/Light", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize, ScreenOrientation = ScreenOrientation.Portrait)]
    public class MaintenancePolicyDetailsPageActivity : BaseActivity<MaintenancePolicyDetailPageViewModel>
    {

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            if (ApplicationHelper.SelectedTheme == ApplicationHelper.ApplicationTheme.Light)
            {
                SetTheme(Resource.Style.Light);
            }
            else
            {
                SetTheme(Resource.Style.Dark);
            }
            // ResizeListViews looks up the comments list by id, so it relies on the layout set
            // just below being in place when OnLoaded fires.
            ViewModel.OnLoaded += ResizeListViews;

            SetContentView(Resource.Layout.Maintenance_policy_details_page);

            Toolbar toolbar = FindViewById<Toolbar>(Resource.Id.toolbar);
            this.SetSupportActionBar(toolbar);
            this.SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            this.SupportActionBar.SetHomeAsUpIndicator(Resource.Drawable.icon_menu_back_24);

            // The back arrow goes through the view model's GoBackCommand.
            toolbar.NavigationClick += BackIconPressed;
            
            InflateTireSizeList();
            StyleView();
        }


        private void BackIconPressed(object sender, Toolbar.NavigationClickEventArgs e)
        {
            ViewModel.GoBackCommand.Execute();
        }
        

        protected override void StyleView()
        {
            base.StyleView();
            var title = FindViewById<TextView>(Resource.Id.toolbar_title);
            title.SetMaxLines(1);
            title.Ellipsize = TextUtils.TruncateAt.End;
            title.Text = ViewModel.Title;
        }

        
        public void ResizeListViews(object sender, EventArgs e)
        {
            // Runs on every OnLoaded, so the height follows whatever the view model has loaded.
            // The two arguments are interpreted by the SizeHeightToFit extension.
            FindViewById<ListView>(Resource.Id.mpdP_comments_listview).SizeHeightToFit(0.75d, 1);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            ViewModel.OnLoaded -= ResizeListViews;
        }


        /// <summary>
        /// Rows are appended without clearing the layout, so each call adds a full set of rows. An
        /// empty PermittedTireSizes leaves the layout empty.
        /// </summary>
        private void InflateTireSizeList()
        {
            var mainLayout = FindViewById<LinearLayout>(Resource.Id.mpdP_tire_sizes);
            foreach (string tireSize in ViewModel.PermittedTireSizes)
            {
                mainLayout.AddView(CreateTireSizeItem(tireSize, mainLayout.Context));
            }
        }

        private View CreateTireSizeItem(string text, Context context)
        {
            var tireSizeItem = new TextView(context);
            tireSizeItem.Text = text;
            // SetPadding takes pixels and the text size is in sp, so only the text follows the
            // user's font scale.
            tireSizeItem.SetPadding(0, 5, 5, 5);
            tireSizeItem.SetTextSize(Android.Util.ComplexUnitType.Sp, 15);
            return tireSizeItem;
        }
    }
}
