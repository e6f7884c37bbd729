using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Widget;

using Belvabex.ToolboxTouch.App.Core.ViewModels;
using Belvabex.ToolboxTouch.Droid.App.Converters;

using MvvmCross.Binding.BindingContext;

namespace Belvabex.ToolboxTouch.Droid.App.Activities
{
	/// <summary>
	/// The start screen shown while the home view model checks versions, data and downloads
	/// before it opens the fleet.
	/// </summary>
	[Activity(Label = "", Theme = "@style/Light", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize, ScreenOrientation = ScreenOrientation.Portrait)]
	public class HomePageActivity : BaseActivity<HomePageViewModel>
	{
		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			SetContentView(Resource.Layout.HomeView);

			var set = this.CreateBindingSet<HomePageActivity, HomePageViewModel>();
			set.Bind(FindViewById<TextView>(Resource.Id.home_user_name)).For(v => v.Text).To(vm => vm.HamburgerFullName);
			set.Bind(FindViewById<ProgressBar>(Resource.Id.home_progress)).For(v => v.Visibility).To(vm => vm.IsLoading).WithConversion<BoolToVisibilityConverter>();
			set.Apply();
		}

		/// <summary>Back is ignored while the start-up work runs.</summary>
		public override void OnBackPressed()
		{
		}
	}
}
