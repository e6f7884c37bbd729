using Android.App;
using Android.Content.PM;

using Belvabex.ToolboxTouch.App.Core.ViewModels;
using Belvabex.ToolboxTouch.Droid.App.Fragments.YardCheck;

namespace Belvabex.ToolboxTouch.Droid.App.Activities.YardCheck
{
	/// <summary>
	/// Hosts the yard check flow: unsent yard checks, new yard check, vehicles and inspection.
	/// </summary>
	[Activity(Label = "", Theme = "@style/Light", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
	public class YardCheckContainerLayoutActivity : ContainerLayoutActivity<UnsentYardCheckViewModel, UnsentYardCheckPageFragment>
	{
		protected override int LayoutId => Resource.Layout.YardCheckContainerPage;

		protected override int ContentFrameId => Resource.Id.content_frame;
	}
}
