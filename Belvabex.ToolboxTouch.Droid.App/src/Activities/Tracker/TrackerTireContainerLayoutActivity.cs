/*
 * Hosts tire registration in the shared tracker container layout, typed with
 * RegisterTrackedTireViewModel and its fragment.
 */
using Android.App;
using Android.Content.PM;

using Belvabex.ToolboxTouch.App.Core.ViewModels;
using Belvabex.ToolboxTouch.Droid.App.Fragments.Tracker;

namespace Belvabex.ToolboxTouch.Droid.App.Activities.Tracker
{
	/// <summary>
	/// Hosts the registration of tracked tires.
	/// </summary>
	[Activity(Label = "", Theme = "@style/Light", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
	public class TrackerTireContainerLayoutActivity : ContainerLayoutActivity<RegisterTrackedTireViewModel, TrackerRegisterNewTireFragment>
	{
		/// <summary>
		/// Shares TrackerContainerPage and content_frame with the tracker inspection container.
		/// </summary>
		protected override int LayoutId => Resource.Layout.TrackerContainerPage;

		protected override int ContentFrameId => Resource.Id.content_frame;
	}
}
