/*
 * Shows an Android form for sending a report on untracked inspection vehicles and wires every
 * field to the view model through MvvmCross bindings. OnViewCreated sets up the action bar and
 * then creates the bindings for the inflated view. OnCreateOptionsMenu adds the send item.
 * OnOptionsItemSelected sends taps on that item or on the home arrow to the matching view-model
 * commands. The device back button also goes through the view model's GoBackCommand.
 */
using Android.Views;
using Android.Widget;
using Belvabex.ToolboxTouch.App.Core.Converters;
using Belvabex.ToolboxTouch.App.Core.ViewModels.Report;
using Belvabex.ToolboxTouch.Droid.App.ExtensionMethods;
using Belvabex.ToolboxTouch.Droid.App.Interfaces;
using Belvabex.ToolboxTouch.Domain.Model;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace Belvabex.ToolboxTouch.Droid.App.Fragments.UntrackedInspection
{
    /// <summary>
    /// The presenter places this fragment in the main_content_layout container and adds it to the
    /// back stack.
    /// </summary>
    [MvxFragmentPresentation(AddToBackStack = true,
        FragmentContentId = Resource.Id.main_content_layout)]
    public class UntrackedInspectionVehiclesReportFragment : BaseFragment<UntrackedInspectionVehiclesReportViewModel>,
        IHandleBackNavigation
    {
        /// <summary>
        /// Both the To field and the Date field run the same SearchCommand, and these parameters
        /// tell the view model which field was tapped.
        /// </summary>
        private const string ToCommandParameter = "TO";
        private const string DateCommandParameter = "DATE";
        /// <summary>
        /// These are keys into the view model's Errors collection. Their values equal the names of
        /// the properties bound to the To field and to the inspection date.
        /// </summary>
        private const string TO_VALIDATION_TAG = "SelectedFleetContactWithEmail";
        private const string DATE_VALIDATION_TAG = "SelectedDate";

        protected override int FragmentId => Resource.Layout.fragment_untracked_inspection_vehicle_report;

        public override void OnViewCreated(View view, Android.OS.Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            // The home icon comes from the view model's BackArrowIcon glyph rather than a drawable
            // resource.
            this.RequestMenuCreationFromParent()
                .TrySetActionBarWithFontAwesomeHomeIcon(ViewModel.BackArrowIcon);

            // The bindings look up controls in the view passed in, so they are created only after
            // the base class has set up the view.
            SetBindings(view);
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            base.OnCreateOptionsMenu(menu, inflater);

            inflater.Inflate(Resource.Menu.report_actionbar_menu, menu);

            // Index 0 takes the first item of report_actionbar_menu, which the selection handler
            // expects to be menu_send_report.
            var action = menu.GetItem(0);

            action.SetIconDrawable(Context, ViewModel.SendEmailIcon, Resource.Color.fontAwesomeColors);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                // The keyboard is hidden before going back, so one opened for a text field is
                // closed when the screen leaves.
                case Android.Resource.Id.Home:
                    HideKeyboard();
                    ViewModel.GoBackCommand.Execute();
                    break;
                case Resource.Id.menu_send_report:
                    // The send task is started but not awaited, so this handler returns while the
                    // email is still being sent.
                    ViewModel.SendEmailCommand.ExecuteAsync();
                    break;
            }

            // Both handled cases fall through to the base call, and its result is what the menu
            // receives.
            return base.OnOptionsItemSelected(item);
        }

        public void HandleOnBackPressed()
        {
            // Unlike the home arrow, the back button goes back without hiding the keyboard first.
            ViewModel.GoBackCommand.Execute();
        }

        private void SetBindings(View view)
        {
            // No binding here takes effect until Apply is called at the end.
            var set = this.CreateBindingSet<UntrackedInspectionVehiclesReportFragment, UntrackedInspectionVehiclesReportViewModel>();
            set.Bind(view.FindViewById<TextView>(Resource.Id.untracked_inspection_report_title))
                .For(control => control.Text)
                .To(vm => vm.PageTitle);

            set.Bind(view.FindViewById<Google.Android.Material.TextField.TextInputLayout>(Resource.Id.tilTo))
                .For(control => control.Hint)
                .To(vm => vm.ToPlaceholder);

            // Tapping the To field runs SearchCommand instead of relying on typing, and the chosen
            // contact comes back through the Text binding below.
            set.Bind(view.FindViewById<Google.Android.Material.TextField.TextInputEditText>(Resource.Id.etTo))
                .For(control => control.BindClick())
                .To(vm => vm.SearchCommand)
                .CommandParameter(ToCommandParameter);

            set.Bind(view.FindViewById<Google.Android.Material.TextField.TextInputEditText>(Resource.Id.etTo))
                .For(control => control.Text)
                .To(vm => vm.SelectedFleetContactWithEmail);

            // The field shows the view model's validation message stored under its tag and shows
            // no error when that entry is empty.
            set.Bind(view.FindViewById<Google.Android.Material.TextField.TextInputEditText>(Resource.Id.etTo))
                .For(control => control.Error)
                .To(vm => vm.Errors[TO_VALIDATION_TAG]);

            set.Bind(view.FindViewById<Google.Android.Material.TextField.TextInputLayout>(Resource.Id.tilCommentPlaceholder))
                .For(control => control.Hint)
                .To(vm => vm.CommentPlaceholder);

            set.Bind(view.FindViewById<Google.Android.Material.TextField.TextInputEditText>(Resource.Id.etComment))
                .For(control => control.Text)
                .To(vm => vm.Comments);

            set.Bind(view.FindViewById<Google.Android.Material.TextField.TextInputLayout>(Resource.Id.tilLocationPlaceholder))
                .For(control => control.Hint)
                .To(vm => vm.LocationPlaceholder);

            set.Bind(view.FindViewById<Google.Android.Material.TextField.TextInputEditText>(Resource.Id.etLocation))
                .For(control => control.Text)
                .To(vm => vm.SelectedDepot);

            set.Bind(view.FindViewById<Google.Android.Material.TextField.TextInputLayout>(Resource.Id.tilDatePlaceholder))
                .For(control => control.Hint)
                .To(vm => vm.DatePlaceholder);

            set.Bind(view.FindViewById<Google.Android.Material.TextField.TextInputEditText>(Resource.Id.etDate))
                .For(control => control.BindClick())
                .To(vm => vm.SearchCommand)
                .CommandParameter(DateCommandParameter);

            // The date is read through the nested SelectedUntrackedInspection path and shown in
            // short date form by the converter.
            set.Bind(view.FindViewById<Google.Android.Material.TextField.TextInputEditText>(Resource.Id.etDate))
                .For(control => control.Text)
                .To(vm => vm.SelectedUntrackedInspection.InspectionDateTime)
                .WithConversion<ShortDateFormatConverter>();

            set.Bind(view.FindViewById<Google.Android.Material.TextField.TextInputEditText>(Resource.Id.etDate))
                .For(control => control.Error)
                .To(vm => vm.Errors[DATE_VALIDATION_TAG]);

            // Each switch gets two bindings: its label text and its checked state, which reads and
            // writes the view model's flag.
            set.Bind(view.FindViewById<Android.Widget.Switch>(Resource.Id.swSendGutsRating))
                .For(control => control.Text)
                .To(vm => vm.IsWarningCriticalText);

            set.Bind(view.FindViewById<Android.Widget.Switch>(Resource.Id.swSendGutsRating))
                .For(control => control.Checked)
                .To(vm => vm.IsWarningCritical);

            set.Bind(view.FindViewById<Android.Widget.Switch>(Resource.Id.swIncludePhotos))
                .For(control => control.Text)
                .To(vm => vm.IsIncludePhotoText);

            set.Bind(view.FindViewById<Android.Widget.Switch>(Resource.Id.swIncludePhotos))
                .For(control => control.Checked)
                .To(vm => vm.IsIncludePhoto);

            // Apply activates every binding in the set at once.
            set.Apply();
        }
    }
}
