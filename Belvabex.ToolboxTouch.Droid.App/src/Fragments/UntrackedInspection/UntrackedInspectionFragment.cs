/*
 * Android fragment for an untracked inspection form with a title, an inspection date, hot and cold
 * temperature toggles and a comment. When the view is created, it sets up the action bar with the
 * view model's close icon and then binds the widgets to view model properties through one
 * MvvmCross binding set. The home button, the back press and the save menu item all go to view
 * model commands. Tapping the date field opens a date picker that writes the chosen date back to
 * the view model.
 */
using System;
using Android.OS;
using Android.Views;
using Android.Widget;
using Belvabex.Common.App.Core.ViewModels;
using Belvabex.ToolboxTouch.App.Core.Converters;
using Belvabex.ToolboxTouch.App.Core.ViewModels.UntrackedInspections;
using Belvabex.ToolboxTouch.Droid.App.ExtensionMethods;
using Belvabex.ToolboxTouch.Droid.App.Interfaces;
using Google.Android.Material.TextField;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace Belvabex.ToolboxTouch.Droid.App.Fragments.UntrackedInspection
{
    [MvxFragmentPresentation(FragmentContentId = Resource.Id.container, AddToBackStack = true)]
    public class UntrackedInspectionFragment : BaseFragment<UntrackedInspectionPageViewModel>,
        IHandleBackNavigation
    {
        protected override int FragmentId => Resource.Layout.fragment_untracked_inspections;

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            this.RequestMenuCreationFromParent()
                .TrySetActionBarWithFontAwesomeHomeIcon(ViewModel.CloseIcon);

            SetBindings(view);
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            inflater.Inflate(Resource.Menu.menu_save, menu);
            var item = menu.FindItem(Resource.Id.menu_save);
            // The save item's title comes from TiresText rather than a fixed label, and the
            // null-conditional call skips it if the inflated menu lacks that id.
            item?.SetTitle(ViewModel.TiresText);
            base.OnCreateOptionsMenu(menu, inflater);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Android.Resource.Id.Home:
                    ViewModel.GoBackCommand.Execute();
                    break;
                case Resource.Id.menu_save:
                    // The async command is started but not awaited, so the base call below runs
                    // without waiting for it.
                    ViewModel.MoveNextCommand.ExecuteAsync();
                    break;
            }

            // Both handled cases still fall through to the base result rather than returning true
            // themselves.
            return base.OnOptionsItemSelected(item);
        }

        public void HandleOnBackPressed()
        {
            // Back press uses the same GoBackCommand as the home button, so both exits behave
            // alike.
            ViewModel.GoBackCommand.Execute();
        }

        private void SetBindings(View view)
        {
            var set = this.CreateBindingSet<UntrackedInspectionFragment, UntrackedInspectionPageViewModel>();
            set.Bind(view.FindViewById<TextView>(Resource.Id.txt_number)).For(v => v.Text).To(vm => vm.Title);

            var dateField = view.FindViewById<TextInputLayout>(Resource.Id.date_text_input);
            // A plain click handler, not a binding, so tapping the field opens a picker that sets
            // the date.
            dateField.EditText.Click += HandleDateSelection;

            set.Bind(dateField).For(v => v.Hint).To(vm => vm.DateText);
            // The error text is looked up in the Errors collection under the key
            // "InspectionDateTime", taken from nameof.
            set.Bind(dateField).For(v => v.Error).To(vm => vm.Errors[nameof(vm.InspectionDateTime)]);
            
            // Shows the bound date as text through ShortDateFormatConverter.
            set.Bind(view.FindViewById<EditText>(Resource.Id.txt_date))
                .For(v => v.Text)
                .To(vm => vm.InspectionDateTime)
                .WithConversion<ShortDateFormatConverter>();

            set.Bind(view.FindViewById<TextView>(Resource.Id.txt_temperature)).For(txtView => txtView.Text).To(vm => vm.TemperatureText);
            set.Bind(view.FindViewById<ToggleButton>(Resource.Id.toggle_temperature)).For(btn => btn.Text).To(vm => vm.ColdText);
            // Text, TextOn and TextOff all get the same value, so the label stays the same whether
            // the toggle is checked or not.
            set.Bind(view.FindViewById<ToggleButton>(Resource.Id.toggle_temperature)).For(btn => btn.TextOn).To(vm => vm.ColdText);
            set.Bind(view.FindViewById<ToggleButton>(Resource.Id.toggle_temperature)).For(btn => btn.TextOff).To(vm => vm.ColdText);
            set.Bind(view.FindViewById<ToggleButton>(Resource.Id.toggle_temperature)).For(btn => btn.Checked).To(vm => vm.IsTemperatureCool);
            // Both toggles fire the same ToggleTemperatureCommand, and each one's checked state
            // follows its own property, IsTemperatureCool or IsTemperatureHot.
            set.Bind(view.FindViewById<ToggleButton>(Resource.Id.toggle_temperature)).For(control => control.BindClick()).To(vm => vm.ToggleTemperatureCommand);

            set.Bind(view.FindViewById<ToggleButton>(Resource.Id.toggle_temperature_hot)).For(btn => btn.Text).To(vm => vm.HotText);
            set.Bind(view.FindViewById<ToggleButton>(Resource.Id.toggle_temperature_hot)).For(btn => btn.TextOn).To(vm => vm.HotText);
            set.Bind(view.FindViewById<ToggleButton>(Resource.Id.toggle_temperature_hot)).For(btn => btn.TextOff).To(vm => vm.HotText);
            set.Bind(view.FindViewById<ToggleButton>(Resource.Id.toggle_temperature_hot)).For(btn => btn.Checked).To(vm => vm.IsTemperatureHot);
            set.Bind(view.FindViewById<ToggleButton>(Resource.Id.toggle_temperature_hot)).For(control => control.BindClick()).To(vm => vm.ToggleTemperatureCommand);

            set.Bind(view.FindViewById<TextInputLayout>(Resource.Id.comment_input)).For(control => control.Hint).To(vm => vm.CommentText);

            set.Bind(view.FindViewById<EditText>(Resource.Id.txt_comment)).For(control => control.Text)
                .To(vm => vm.Comment);
            
            // None of the bindings above take effect until Apply is called.
            set.Apply();
        }

        private void HandleDateSelection(object sender, EventArgs e)
        {
            // The picker starts from the current InspectionDateTime, and its callback assigns the
            // chosen date to that same property, which the bound field above then shows.
            var datePicker = DatePickerFragment.NewInstance(
                date => ViewModel.InspectionDateTime = date,
                ViewModel.InspectionDateTime,
                true);
            datePicker.Show(Activity.FragmentManager, DatePickerFragment.TAG);
        }
    }
}
