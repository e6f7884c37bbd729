/*
 * Binds the photo page of one scrapped tire to ScrappedInspectionPhotoViewModel. The shown image,
 * the take, select, remove, previous and next buttons, the report checkbox and the associated
 * condition all bind to view-model members. The activity only wires them up. Leaving the page,
 * whether by the done button or by back, always goes through DoneCommand.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Widget;

using Belvabex.ToolboxTouch.App.Core.ViewModels;
using Belvabex.ToolboxTouch.Droid.App.Converters;

using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding;

namespace Belvabex.ToolboxTouch.Droid.App.Activities.ScrappedInspection
{
	/// <summary>
	/// The photos of a scrapped tire, one at a time: take, pick or remove a photo, page through
	/// them, choose whether it goes into the report.
	/// </summary>
	[Activity(Label = "", Theme = "@style/Light", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
	public class ScrappedInspectionPhotoActivity : BaseActivity<ScrappedInspectionPhotoViewModel>
	{
		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			SetContentView(Resource.Layout.ScrappedInspectionPhotoPage);

			var set = this.CreateBindingSet<ScrappedInspectionPhotoActivity, ScrappedInspectionPhotoViewModel>();
			// ImagePath is a path. PathToBitmapConverter turns it into the bitmap that the image
			// view shows, so a path change alone updates the picture.
			set.Bind(FindViewById<ImageView>(Resource.Id.inspection_photo_image)).For(v => v.BindBitmap()).To(vm => vm.ImagePath).WithConversion<PathToBitmapConverter>();
			set.Bind(FindViewById<Button>(Resource.Id.photo_take)).For(v => v.Text).To(vm => vm.TakePhotoButtonText);
			set.Bind(FindViewById<Button>(Resource.Id.photo_take)).For(v => v.BindClick()).To(vm => vm.TakePhotoCommand);
			set.Bind(FindViewById<Button>(Resource.Id.photo_select)).For(v => v.Text).To(vm => vm.SelectPhotoButtonText);
			set.Bind(FindViewById<Button>(Resource.Id.photo_select)).For(v => v.BindClick()).To(vm => vm.SelectPhotoCommand);
			set.Bind(FindViewById<Button>(Resource.Id.photo_remove)).For(v => v.Text).To(vm => vm.RemoveButtonText);
			set.Bind(FindViewById<Button>(Resource.Id.photo_remove)).For(v => v.BindClick()).To(vm => vm.RemovePhotoCommand);
			set.Bind(FindViewById<Button>(Resource.Id.photo_previous)).For(v => v.Text).To(vm => vm.PreviousPhotoButtonText);
			set.Bind(FindViewById<Button>(Resource.Id.photo_previous)).For(v => v.BindClick()).To(vm => vm.PreviousPhotoCommand);
			// Only the previous button has its Enabled state bound. The next button's enabled
			// state is left as the layout sets it.
			set.Bind(FindViewById<Button>(Resource.Id.photo_previous)).For(v => v.Enabled).To(vm => vm.IsPreviousPhotoButtonEnabled);
			set.Bind(FindViewById<Button>(Resource.Id.photo_next)).For(v => v.Text).To(vm => vm.NextPhotoButtonText);
			set.Bind(FindViewById<Button>(Resource.Id.photo_next)).For(v => v.BindClick()).To(vm => vm.NextPhotoCommand);
			set.Bind(FindViewById<TextView>(Resource.Id.photo_use_in_report_label)).For(v => v.Text).To(vm => vm.UseInReportLableText);
			// The checkbox is bound to UseOnReport, which decides whether the current photo is
			// used in the report.
			set.Bind(FindViewById<CheckBox>(Resource.Id.photo_use_in_report)).For(v => v.Checked).To(vm => vm.UseOnReport);
			// The condition text shows the selected associated condition, and tapping it opens the
			// selection command.
			set.Bind(FindViewById<TextView>(Resource.Id.photo_condition)).For(v => v.Text).To(vm => vm.SelectedAssociatedCondition);
			set.Bind(FindViewById<TextView>(Resource.Id.photo_condition)).For(v => v.BindClick()).To(vm => vm.SelectAssociatedConditionsCommand);
			set.Bind(FindViewById<Button>(Resource.Id.photo_done)).For(v => v.Text).To(vm => vm.DoneButtonText);
			set.Bind(FindViewById<Button>(Resource.Id.photo_done)).For(v => v.BindClick()).To(vm => vm.DoneCommand);
			set.Apply();
		}

		/// <summary>
		/// Back is redirected to DoneCommand and base is never called. The activity is therefore
		/// not finished here, and closing the page is left to the view model.
		/// </summary>
		public override void OnBackPressed()
		{
			ViewModel.DoneCommand.Execute(null);
		}
	}
}
