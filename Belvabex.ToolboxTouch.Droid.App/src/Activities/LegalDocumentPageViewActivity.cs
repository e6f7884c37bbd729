/*
 * Shows a legal document in a web page inside a themed activity with a toolbar. OnCreate sets the
 * theme, layout and toolbar, then binds the toolbar text to the view model's Title. It then loads
 * the view model's SourceUrl into a WebView with JavaScript enabled. The page load waits until the
 * view model's InitializeTask has completed, so the activity is on screen before the URL is read.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Belvabex.Common.App.Core.ViewModels;
using Belvabex.ToolboxTouch.Droid.App.ExtensionMethods;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Views;
using System.Threading.Tasks;

namespace Belvabex.ToolboxTouch.Droid.App.Activities
{
    [Activity(
        Label = "",
        Theme = "@style/Light",
        LaunchMode = LaunchMode.SingleTop,
        ScreenOrientation = ScreenOrientation.Portrait,
        ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class LegalDocumentPageViewActivity : MvxActivity<LegalDocumentPageViewModel>
    {
        protected override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            this.TrySetThemeByAppSettings();
            SetContentView(Resource.Layout.view_legalDocumentPage);

            this.TrySetAppCompatToolBar(Resource.Id.view_toolbar);
            SetupBindings();
            // Because OnCreate is async void, Android regains control at this await and the page
            // loads once initialization completes.
            await LoadUrl();
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Android.Resource.Id.Home)
            {
                // The toolbar's up arrow runs GoBackCommand; the base handler is still called and
                // its result returned.
                ViewModel.GoBackCommand.Execute();
            }
            return base.OnOptionsItemSelected(item);
        }

        private void SetupBindings()
        {
            MvxFluentBindingDescriptionSet<LegalDocumentPageViewActivity, LegalDocumentPageViewModel> set = this.CreateBindingSet<LegalDocumentPageViewActivity, LegalDocumentPageViewModel>();
            set.Bind(FindViewById<TextView>(Resource.Id.view_toolbar)).To(vm => vm.Title);
            set.Apply();
        }
        private async Task LoadUrl()
        {
            // SourceUrl is read only after InitializeTask has completed, never straight from
            // OnCreate.
            await ViewModel.InitializeTask.TaskCompleted;

            WebView webView = FindViewById<WebView>(Resource.Id.legalDocumentPage_webView);
            webView.Settings.JavaScriptEnabled = true;
            webView.LoadUrl(ViewModel.SourceUrl);
        }
    }
}
