/*
 * Shows the sync screen, with a toolbar whose title is bound to the view model's Title. The
 * navigation icon becomes a close icon once the view model reports errors. That icon, not the
 * system back button, leads back through GoBackCommand.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using Belvabex.Common.App.Core.ViewModels;
using Belvabex.ToolboxTouch.App.Core.ViewModels;
using Belvabex.ToolboxTouch.Domain.Helpers;
using MvvmCross;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Views;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

namespace Belvabex.ToolboxTouch.Droid.App.Activities
{
    [Activity(Label = "", Theme = "@style/Light", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize, ScreenOrientation = ScreenOrientation.Portrait)]
    public class SyncPageView : MvxActivity<SyncPageViewModel>
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // The theme is set before the layout is inflated so the dark or light style applies to
            // it.
            if (ApplicationHelper.SelectedTheme == ApplicationHelper.ApplicationTheme.Dark)
                SetTheme(Resource.Style.Theme_App_NoActionBar);
            else
                SetTheme(Resource.Style.Theme_AppLight_NoActionBar);

            SetContentView(Resource.Layout.syncpage_layout);

            var toolbar = FindViewById<Toolbar>(Resource.Id.toolbar);
            SetSupportActionBar(toolbar);

            // The close icon is set only if HasErrors is true when the event fires. Nothing here
            // removes it again.
            ViewModel.onErrorListUpdated += (sender, e) =>
               {
                   if (ViewModel.HasErrors)
                       FindViewById<Toolbar>(Resource.Id.toolbar).SetNavigationIcon(Resource.Drawable.close_white);
               };

            SetupBindings();
        }

        /// <summary>
        /// Empty so the system back button is ignored on this screen.
        /// </summary>
        public override void OnBackPressed()
        {
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Android.Resource.Id.Home:
                    ViewModel.GoBackCommand.Execute();
                    break;
            }
            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// Title is bound rather than copied, so the toolbar text follows later changes to Title.
        /// Bindings take effect only after Apply.
        /// </summary>
        private void SetupBindings()
        {
            var set = this.CreateBindingSet<SyncPageView, SyncPageViewModel>();

            set.Bind(FindViewById<TextView>(Resource.Id.toolbarTitle)).To(vm => vm.Title);

            set.Apply();
        }
    }
}
