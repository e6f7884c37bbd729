/*
 * Shows the fleet visit edit screen, with a toolbar title, a due date field and save and back
 * actions that run the view model's commands. On creation it picks a theme, inflates the layout,
 * and waits for the view model's onLoaded event to fill in the title. Tapping the due date opens a
 * date picker whose choice is written straight to the visit's Deadline. The hardware back button
 * is ignored, so the toolbar's home arrow is the way out. Any touch clears focus and hides the
 * soft keyboard.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using Belvabex.Common.App.Core.ViewModels;
using Belvabex.ToolboxTouch.App.Core.ViewModels;
using Belvabex.ToolboxTouch.Droid.App.Fragments;
using Belvabex.ToolboxTouch.Domain.Helpers;
using MvvmCross;
using MvvmCross.Platforms.Android.Views;
using View = Android.Views.View;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;
using Android.Views.InputMethods;
using Android.Text;
using Google.Android.Material.TextField;

namespace Belvabex.ToolboxTouch.Droid.App.Activities
{
    [Activity(Label = "", Theme = "@style/Light", LaunchMode = LaunchMode.SingleInstance, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize, ScreenOrientation = ScreenOrientation.Portrait)]
    public class FleetVisitDetailsActivity : MvxActivity<FleetVisitDetailsPageViewModel>
    {
        private TextInputLayout txtDueDate;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            
            // The theme is chosen before SetContentView, so the layout is inflated with the dark
            // or light style.
            if (ApplicationHelper.SelectedTheme == ApplicationHelper.ApplicationTheme.Dark)
                SetTheme(Resource.Style.Theme_App_NoActionBar);
            else
                SetTheme(Resource.Style.Theme_AppLight_NoActionBar);

            SetContentView(Resource.Layout.fleet_visit_details_layout);

            var toolbar = FindViewById<Toolbar>(Resource.Id.toolbar);
            var toolbarTitle = FindViewById<TextView>(Resource.Id.toolbarTitle);
            txtDueDate = FindViewById<TextInputLayout>(Resource.Id.txtDueDate);

            SetSupportActionBar(toolbar);

            toolbar.SetNavigationIcon(Resource.Drawable.right_arrow_white);
            toolbar.Title = ViewModel.Title;

            // The title is set only when onLoaded fires. A visit without a name, or no visit at
            // all, shows the view model's "AddNewActivity" text instead.
            ViewModel.onLoaded += (sender, e) =>
            {
                if (ViewModel.FleetVisit != null && ViewModel.FleetVisit.Name != null)
                    toolbarTitle.Text = ViewModel.FleetVisit.Name;
                else
                    toolbarTitle.Text = ViewModel["AddNewActivity"];
            };

            // The field's inner EditText gets the click handler, so tapping the date opens the
            // picker.
            txtDueDate.EditText.Click += DateSelect_OnClick;
        }

        private void DateSelect_OnClick(object sender, EventArgs eventArgs)
        {

            DatePickerFragment frag = DatePickerFragment.NewInstance(delegate (DateTime time)
            {
                // Only year, month and day are kept, so a pick carrying 14:30 is stored as
                // midnight of that day.
                var visitDate = new DateTime(time.Year, time.Month, time.Day);
                ViewModel.FleetVisit.Deadline = visitDate;
            }, false);

            frag.Show(FragmentManager, DatePickerFragment.TAG);
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.generic_edit_save_menu, menu);
            return base.OnCreateOptionsMenu(menu);
        }

        /// <summary>
        /// Left empty so the system back button does nothing; leaving goes through the home item
        /// and GoBackCommand.
        /// </summary>
        public override void OnBackPressed()
        {
        }

        /// <summary>
        /// Runs before every touch reaches its view. If something has focus, it drops that focus
        /// and closes the keyboard, then dispatches normally.
        /// </summary>
        public override bool DispatchTouchEvent(MotionEvent ev)
        {
            var v = CurrentFocus;

            if (v != null)
            {
                v.ClearFocus();
                var imm = (InputMethodManager)v.Context.GetSystemService(Activity.InputMethodService);
                imm.HideSoftInputFromWindow(v.WindowToken, HideSoftInputFlags.None);
            }

            return base.DispatchTouchEvent(ev);
        }

        /// <summary>
        /// Home runs GoBackCommand and actionSave runs SaveFleetVisitCommand. The base call still
        /// runs after either one.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                 case Android.Resource.Id.Home:
                     ViewModel.GoBackCommand.Execute();
                     break;

                case Resource.Id.actionSave:
                    ViewModel.SaveFleetVisitCommand.Execute();
                    break;
            }
            return base.OnOptionsItemSelected(item);
        }
    }
}
