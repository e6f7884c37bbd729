/*
 * Binds the tire-position navigation bar of the untracked inspection details screen to its view
 * model and handles the screen's events. BindTireNavigation adds its bindings to a binding set
 * that the caller supplies. The event handlers rebuild the options menu when edit mode or the
 * Bluetooth connection changes, and pass vehicle-layout taps and no-data saves on to the view
 * model.
 */
using Android.Bluetooth;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.RecyclerView.Widget;
using AndroidX.ViewPager2.Adapter;
using Belvabex.ToolboxTouch.App.Core.ViewModels.UntrackedInspections;
using Belvabex.ToolboxTouch.Droid.App.Converters;
using Belvabex.ToolboxTouch.Droid.App.Interfaces;
using Belvabex.ToolboxTouch.Droid.App.Views.VehicleLayout;
using MvvmCross.Converters;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Commands;
using MvvmCross.Plugin.Messenger;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Presenters;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.ViewModels;
using System;

namespace Belvabex.ToolboxTouch.Droid.App.Fragments.UntrackedInspection
{
    public partial class UntrackedInspectionDetailsFragment : BaseFragment<UntrackedInspectionDetailsViewModel>, IHandleBackNavigation
    {
        private void BindTireNavigation(View view, MvxFluentBindingDescriptionSet<UntrackedInspectionDetailsFragment, UntrackedInspectionDetailsViewModel> bindingSet)
        {
            // The whole navigation bar and the next-required-position row share
            // IsShowInspectionDetails, so they show and hide together; OneWay means visibility
            // only flows from the view model to the view.
            bindingSet.Bind(view.FindViewById<View>(Resource.Id.tireNavigationLayout))
                .For(v => v.Visibility)
                .To(vm => vm.IsShowInspectionDetails)
                .WithConversion<BoolToVisibilityConverter>()
                .OneWay();

            bindingSet.Bind(view.FindViewById<RelativeLayout>(Resource.Id.rlNextRequiredInspectionPosition))
                .For(v => v.Visibility)
                .To(vm => vm.IsShowInspectionDetails)
                .WithConversion<BoolToVisibilityConverter>()
                .OneWay();

            // Each navigation label is found once and given three bindings: a click command, its
            // text and its visibility.
            var txtPrevious = view.FindViewById<TextView>(Resource.Id.txtPrevious);
            bindingSet.Bind(txtPrevious)
                        .For(v => v.BindClick())
                        .To(vm => vm.MovePreviousCommand);

            // The converter receives "< {0}" as its parameter, so the previous label is formatted
            // with a leading arrow, while the next label uses "{0} >".
            bindingSet.Bind(txtPrevious)
                .For(v => v.Text)
                .To(vm => vm.PreviousPosition)
                .WithConversion<Belvabex.ToolboxTouch.Droid.App.Converters.StringFormatConverter>("< {0}");

            // Previous and next both read ShowPreviousNextPositionButton, so they are always shown
            // or hidden as a pair.
            bindingSet.Bind(txtPrevious)
                .For(v => v.Visibility)
                .To(vm => vm.ShowPreviousNextPositionButton)
                .WithConversion<BoolToVisibilityConverter>()
                .OneWay();


            var txtSelectedPosition = view.FindViewById<TextView>(Resource.Id.txtSelectedPosition);
            // Tapping the current position runs ShowDetailsCommand, the same command that
            // OnNoDataSaveClicked runs.
            bindingSet.Bind(txtSelectedPosition)
                        .For(v => v.BindClick())
                        .To(vm => vm.ShowDetailsCommand);

            bindingSet.Bind(txtSelectedPosition)
                .For(v => v.Text)
                .To(vm => vm.CurrentSelectedPosition);

            var txtNext = view.FindViewById<TextView>(Resource.Id.txtNext);
            bindingSet.Bind(txtNext)
                        .For(v => v.BindClick())
                        .To(vm => vm.MoveNextCommand);

            bindingSet.Bind(txtNext)
                .For(v => v.Text)
                .To(vm => vm.NextPosition)
                .WithConversion<Belvabex.ToolboxTouch.Droid.App.Converters.StringFormatConverter>("{0} >");

            bindingSet.Bind(txtNext)
                .For(v => v.Visibility)
                .To(vm => vm.ShowPreviousNextPositionButton)
                .WithConversion<BoolToVisibilityConverter>()
                .OneWay();

            var txtAdd = view.FindViewById<TextView>(Resource.Id.txtAdd);
            // The add button's caption comes from ConfirmText and its visibility from ShowConfirm,
            // so one view serves whatever confirm action the view model exposes.
            bindingSet.Bind(txtAdd)
                        .For(v => v.BindClick())
                        .To(vm => vm.AddCommand);

            bindingSet.Bind(txtAdd)
                .For(v => v.Text)
                .To(vm => vm.ConfirmText);

            bindingSet.Bind(txtAdd)
                    .For(v => v.Visibility)
                    .To(vm => vm.ShowConfirm)
                    .WithConversion<BoolToVisibilityConverter>()
                    .OneWay();
        }

        #region "Bluetooth"
        private void OnIsShowInspectionDetailsEditPropertyChanged(object sender, bool e)
        {
            // Rebuilds the options menu so its items match the new edit state. The handler ignores
            // its bool argument and reads ViewModel.IsShowInspectionDetailsEdit for the up arrow.
            // If Activity is not an MvxActivity, the as-cast yields null and the ?. chain skips
            // the call.
            Activity.InvalidateOptionsMenu();

            ((AppCompatActivity)(Activity as MvxActivity))?.SupportActionBar?.SetDisplayHomeAsUpEnabled(ViewModel.IsShowInspectionDetailsEdit);
        }

        private void HandleBluetoothConnectionStatusChanged(object sender, bool isConnected)
        {
            // The menu is rebuilt on both connect and disconnect; the isConnected value itself is
            // not read here.
            Activity.InvalidateOptionsMenu();
        }
        #endregion

        private void VehicleLayoutMountingPositionSelected(object sender, VehicleLayoutEventArgs e)
        {
            // Only the tapped wheel's mounting code reaches the view model; the rest of the event
            // args are not used.
            ViewModel.MountingPositionSelectedAsync(e.WheelPosition.MountingCode);
        }

        private void OnNoDataSaveClicked(object sender, EventArgs e)
        {
            // Execute is called with no parameter, so a no-data save simply opens the details,
            // just as tapping the position label does.
            ViewModel.ShowDetailsCommand.Execute();
        }
    }
}
