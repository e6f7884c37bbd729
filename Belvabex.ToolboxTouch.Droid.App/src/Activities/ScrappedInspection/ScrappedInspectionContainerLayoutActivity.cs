/*
 * Supplies the layout and its content frame to the generic container, which is typed with the
 * unsent scrapped-inspection view model and fragment.
 */
using Android.App;
using Android.Content.PM;

using Belvabex.ToolboxTouch.App.Core.ViewModels;
using Belvabex.ToolboxTouch.Droid.App.Fragments.ScrappedInspection;

namespace Belvabex.ToolboxTouch.Droid.App.Activities.ScrappedInspection
{
	/// <summary>
	/// Hosts the out-of-service (scrapped tire) inspection flow, starting with the unsent groups.
	/// </summary>
	[Activity(Label = "", Theme = "@style/Light", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
	public class ScrappedInspectionContainerLayoutActivity : ContainerLayoutActivity<UnsentScrappedInspectionViewModel, UnsentScrappedInspectionPageFragment>
	{
		/// <summary>
		/// Both ids must exist in the same layout. ContentFrameId must name a view inside
		/// ScrappedInspectionContainerPage.
		/// </summary>
		protected override int LayoutId => Resource.Layout.ScrappedInspectionContainerPage;

		protected override int ContentFrameId => Resource.Id.content_frame;
	}
}
