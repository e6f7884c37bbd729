/*
 * Binds the inspection screen's tire-position navigation to its view model, and handles back
 * navigation and the vehicle layout dialog. BindTireNavigation takes the inflated view and a
 * binding set. It binds the navigation strip, the current-position label and, through its two
 * helpers, the previous and next buttons. Tapping the label opens the layout chooser dialog. A
 * toolbar navigation click and a back press both end in the view model's go-back command.
 * StyleView applies theme colours to a separator and to the serial-number field's icon.
 */
using System;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using Belvabex.Common.App.Core.ViewModels;
using Belvabex.ToolboxTouch.App.Core.Converters;
using Belvabex.ToolboxTouch.App.Core.ViewModels;
using Belvabex.ToolboxTouch.Droid.App.Converters;
using Belvabex.ToolboxTouch.Droid.App.Dialogs;
using Belvabex.ToolboxTouch.Droid.App.ExtensionMethods;
using Belvabex.ToolboxTouch.Droid.App.Interfaces;
using Belvabex.ToolboxTouch.Droid.App.Views;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace Belvabex.ToolboxTouch.Droid.App.Fragments.Tracker
{
    public partial class TrackerInspectionFragment : BaseFragment<TrackerInspectionViewModel>, IHandleBackNavigation
    {
        private void OnToolbarNavigationClick(object s, AndroidX.AppCompat.Widget.Toolbar.NavigationClickEventArgs e)
        {
            HandleOnBackPressed();
        }

        private void BindPreviousButton(View view, MvxFluentBindingDescriptionSet<TrackerInspectionFragment, TrackerInspectionViewModel> bindingSet)
        {
            var buttonMovePrevious = view.FindViewById<Button>(Resource.Id.buttonMovePrevious);
            bindingSet.Bind(buttonMovePrevious).For(c => c.BindClick()).To(vm => vm.MovePreviousCommand);

            // The format string turns a previous position such as "3" into the button text "< 3".
            bindingSet.Bind(buttonMovePrevious).For(c => c.Text).To(vm => vm.PreviousPosition).WithConversion<StringFormatConverter>("< {0}");
        }

        private void BindTireNavigation(View view, MvxFluentBindingDescriptionSet<TrackerInspectionFragment, TrackerInspectionViewModel> bindingSet)
        {
            var linearLayoutTireNavigation = view.FindViewById<LinearLayout>(Resource.Id.linearLayoutTireNavigation);
            // The whole strip is shown only while every wheel position is being inspected, and it
            // is dimmed while navigation is not allowed.
            bindingSet.Bind(linearLayoutTireNavigation).For(c => c.Visibility).To(vm => vm.IsInspectingAllWheelPositions).WithConversion<BoolToVisibilityConverter>(null);
            bindingSet.Bind(linearLayoutTireNavigation).For(c => c.Alpha).To(vm => vm.IsNavigationAllowed).WithConversion<BooleanToOpacityConverter>(null);

            var textViewCurrentPosition = view.FindViewById<TextView>(Resource.Id.textViewCurrentPosition);
            bindingSet.Bind(textViewCurrentPosition).For(c => c.Text).To(vm => vm.CurrentPosition);

            // The handler is removed before it is added, so binding the same view again does not
            // attach it twice and open two dialogs per tap.
            textViewCurrentPosition.Click -= ShowLargeVehicleLayoutDialog;
            textViewCurrentPosition.Click += ShowLargeVehicleLayoutDialog;

            BindPreviousButton(view, bindingSet);
            BindNextButton(view, bindingSet);
        }

        private void BindNextButton(View view, MvxFluentBindingDescriptionSet<TrackerInspectionFragment, TrackerInspectionViewModel> bindingSet)
        {
            var buttonMoveNext = view.FindViewById<Button>(Resource.Id.buttonMoveNext);
            bindingSet.Bind(buttonMoveNext).For(c => c.BindClick()).To(vm => vm.MoveNextCommand);
            // This mirrors the previous button, so a next position "4" displays as "4 >".
            bindingSet.Bind(buttonMoveNext).For(c => c.Text).To(vm => vm.NextPosition).WithConversion<StringFormatConverter>("{0} >");
        }

        /// <summary>
        /// The soft keyboard is hidden first, then the view model's GoBackCommand is awaited.
        /// </summary>
        public async void HandleOnBackPressed()
        {
            Activity.HideKeyboard();
            await ViewModel.GoBackCommand.ExecuteAsync();
        }

        private void ShowLargeVehicleLayoutDialog(object sender, EventArgs e)
        {
            // A tap is ignored while navigation is not allowed, which matches the reduced opacity
            // bound on the strip.
            if (!ViewModel.IsNavigationAllowed)
            {
                return;
            }

            // Any fragment already registered under the "dialog" tag is dealt with before a new
            // chooser is created.
            ClearLargeVehicleDialog();

            // Create and show the dialog.
            var newFragment = PortraitVehicleLayoutChooserDialog.NewInstance(ViewModel.Title, ViewModel);
            // The "dialog" tag used here is the tag that ClearLargeVehicleDialog looks up.
            newFragment.Show(Activity.FragmentManager, "dialog");
        }

        private void ClearLargeVehicleDialog()
        {
            // DialogFragment.Show() will take care of adding the fragment
            // in a transaction.  We also want to remove any currently showing
            // dialog, so make our own transaction and take care of that here.
            var ft = Activity.SupportFragmentManager;

            // Close Previous Dialogs.
            var prev = ft.FindFragmentByTag("dialog");
            // If no fragment carries the tag, nothing happens. Otherwise a new transaction is
            // begun and the removal is queued on it.
            if (prev != null)
            {
                var m_ft = ft.BeginTransaction();
                m_ft.Remove(prev);
            }
        }

        protected override void StyleView(View view)
        {
            base.StyleView(view);

            var replaceTireButtonLineSeparator = view.FindViewById<View>(Resource.Id.replaceTireButtonLineSeparator);
            // The colour is resolved by reading the colour resource as a string and parsing it.
            // This assumes the resource yields a colour string that ParseColor accepts.
            replaceTireButtonLineSeparator.SetBackgroundColor(Color.ParseColor(Resources.GetString(Resource.Color.primary)));

            var inputLineItem_EditText = view.FindViewById<InputLineItem_EditText>(Resource.Id.editTextTireSerialNumber);
            inputLineItem_EditText.FontAwesomeLabelIcon.SetTextColor(Color.ParseColor(Resources.GetString(Resource.Color.tertiary)));
        }
    }
}
