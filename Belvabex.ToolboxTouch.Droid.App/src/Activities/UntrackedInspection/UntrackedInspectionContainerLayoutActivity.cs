using Android.App;
using Android.Content.PM;

using Belvabex.ToolboxTouch.App.Core.ViewModels.UntrackedInspections;
using Belvabex.ToolboxTouch.Droid.App.Fragments.UntrackedInspection;

namespace Belvabex.ToolboxTouch.Droid.App.Activities.UntrackedInspection
{
	/// <summary>
	/// Hosts the in-service inspection flow: the depot's vehicles, a vehicle's summary and its
	/// inspection.
	/// </summary>
	[Activity(Label = "", Theme = "@style/Light", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
	public class UntrackedInspectionContainerLayoutActivity : ContainerLayoutActivity<UntrackedInspectionVehiclesViewModel, UntrackedInspectionVehiclesFragment>
	{
		protected override int LayoutId => Resource.Layout.UntrackedInspectionContainerPage;

		protected override int ContentFrameId => Resource.Id.content_frame_mydrawer;
	}
}
