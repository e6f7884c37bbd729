using Android.App;
using Android.Content.PM;

using Belvabex.ToolboxTouch.App.Core.ViewModels.UntrackedInspections;
using Belvabex.ToolboxTouch.Droid.App.Fragments.UntrackedInspection;

namespace Belvabex.ToolboxTouch.Droid.App.Activities.UntrackedInspection
{
	/// <summary>
	/// Hosts the inspection of one wheel position and the photo pages opened from it.
	/// </summary>
	[Activity(Label = "", Theme = "@style/Light", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
	public class UntrackedInspectionDetailsContainerLayoutActivity : ContainerLayoutActivity<UntrackedInspectionDetailsViewModel, UntrackedInspectionDetailsFragment>
	{
		protected override int LayoutId => Resource.Layout.UntrackedInspectionDetailsPage;

		protected override int ContentFrameId => Resource.Id.content_frame;
	}
}
