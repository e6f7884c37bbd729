/*
 * Declares the activity that hosts the tracked-tire database view model with its fragment, giving
 * the generic container base its own page layout and content frame id.
 */
using Android.App;
using Android.Content.PM;

using Belvabex.ToolboxTouch.App.Core.ViewModels;
using Belvabex.ToolboxTouch.Droid.App.Fragments.Tracker;

namespace Belvabex.ToolboxTouch.Droid.App.Activities.Tracker
{
	/// <summary>
	/// Hosts the tracked-tire database and the tire cards opened from it.
	/// </summary>
	[Activity(Label = "", Theme = "@style/Light", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
	public class TrackerTireDatabaseContainerLayoutActivity : ContainerLayoutActivity<TrackedTireDatabaseViewModel, TrackerTireDatabaseFragment>
	{
		protected override int LayoutId => Resource.Layout.TrackerContainerPage;

		/// <summary>
		/// The same frame id as the yard check and wheel-position hosts use; the untracked
		/// inspection host uses its drawer frame instead.
		/// </summary>
		protected override int ContentFrameId => Resource.Id.content_frame;
	}
}
