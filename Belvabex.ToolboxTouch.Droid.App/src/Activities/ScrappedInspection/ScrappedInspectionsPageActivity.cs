/*
 * Lists the scrapped inspections of one group. Tapping a row edits that inspection, and the two
 * buttons start a new inspection or edit the group. An empty-list message takes its visibility
 * from HasScrappedInspections.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Widget;

using Belvabex.ToolboxTouch.App.Core.ViewModels;
using Belvabex.ToolboxTouch.Droid.App.Converters;

using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Binding.Views;

namespace Belvabex.ToolboxTouch.Droid.App.Activities.ScrappedInspection
{
	/// <summary>
	/// The scrapped tires of one inspection group: tapping one edits it, the buttons start a new
	/// inspection or edit the group.
	/// </summary>
	[Activity(Label = "", Theme = "@style/Light", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
	public class ScrappedInspectionsPageActivity : BaseActivity<ScrappedInspectionsPageViewModel>
	{
		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			SetContentView(Resource.Layout.ScrappedInspectionPageView);

			// The item template is set before the bindings are applied, so each row is inflated
			// from scrappedinspectionlistitem as ItemsSource fills the list.
			var list = FindViewById<MvxListView>(Resource.Id.list_view);
			list.ItemTemplateId = Resource.Layout.scrappedinspectionlistitem;

			var set = this.CreateBindingSet<ScrappedInspectionsPageActivity, ScrappedInspectionsPageViewModel>();
			set.Bind(FindViewById<TextView>(Resource.Id.toolbar_title)).For(v => v.Text).To(vm => vm.PageTitle);
			set.Bind(list).For(v => v.ItemsSource).To(vm => vm.ScrappedInspections);
			// The list's ItemClick runs EditScrappedInspectionCommand with the tapped item.
			set.Bind(list).For(v => v.ItemClick).To(vm => vm.EditScrappedInspectionCommand);
			set.Bind(FindViewById<TextView>(Resource.Id.scrapped_inspections_empty)).For(v => v.Text).To(vm => vm.EmptyScrappedInspectionsText);
			// HasScrappedInspections is passed through BooleanInverseVisibilityConverter before it
			// reaches the empty message, rather than being used as a plain visibility flag.
			set.Bind(FindViewById<TextView>(Resource.Id.scrapped_inspections_empty)).For(v => v.Visibility).To(vm => vm.HasScrappedInspections).WithConversion<BooleanInverseVisibilityConverter>();
			set.Bind(FindViewById<Button>(Resource.Id.add_new_item_button)).For(v => v.Text).To(vm => vm.StartInspectionLableText);
			// The add-new button's label comes from StartInspectionLableText. The name is kept as
			// spelled on the view model, because the binding must match it exactly.
			set.Bind(FindViewById<Button>(Resource.Id.add_new_item_button)).For(v => v.BindClick()).To(vm => vm.NewScrappedInspectionCommand);
			set.Bind(FindViewById<Button>(Resource.Id.scrapped_inspections_edit)).For(v => v.Text).To(vm => vm.EditButtonText);
			set.Bind(FindViewById<Button>(Resource.Id.scrapped_inspections_edit)).For(v => v.BindClick()).To(vm => vm.EditScrappedInspectionGroupCommand);
			set.Apply();
		}
	}
}
