/*
 * Presents a vehicle layout grid in a dialog so the user can pick a mounting position, and pushes
 * the choice into the view model. The view model's layout rotation is toggled when the view is
 * created and toggled back on each way out: picking a position, tapping the OK text or the
 * position label, or cancelling. OnCreateDialog wires click and selection handlers onto the
 * inflated views, and OnDismiss removes them and disposes the grid. The title and view model are
 * held only on the instance, not in fragment arguments.
 */
using Android.App;
using Android.OS;
using Android.Runtime;
using Belvabex.Common.App.Core.Colors;
using Belvabex.Common.App.Core.ViewModels;
using Belvabex.Common.App.Core.ViewModels.Interfaces;
using Belvabex.ToolboxTouch.Droid.App.ExtensionMethods;
using Belvabex.ToolboxTouch.Droid.App.Views.VehicleLayout;
using DialogFragment = Android.App.DialogFragment;
using EventArgs = System.EventArgs;
using Graphics = Android.Graphics;
using IDialogInterface = Android.Content.IDialogInterface;
using LinearLayout = Android.Widget.LinearLayout;
using TextView = Android.Widget.TextView;
using View = Android.Views.View;
using ViewGroup = Android.Views.ViewGroup;

namespace Belvabex.ToolboxTouch.Droid.App.Dialogs
{
    /// <summary>
    ///     Allows you to pick the mounting position for the vehicles.
    /// </summary>
    [Register("PortraitVehicleLayoutChooserDialog")]
    public class PortraitVehicleLayoutChooserDialog : DialogFragment
    {
        private TextView closeButton;
        private TextView wheelPositionLabel;
        private TextView titleTextView;
        private PortraitVehicleLayoutGridView vehicleLayout;

        private PortraitVehicleLayoutChooserDialog()
        {
        }

        public string Message { get; set; }
        public string Title { get; set; }
        public IVehicleLayoutChooserViewModel ViewModel { get; private set; }

        /// <summary>
        /// Applies the frameless app dialog style here, before the dialog is created, because
        /// OnCreateDialog builds its window from that style.
        /// </summary>
        public static PortraitVehicleLayoutChooserDialog
            NewInstance(string title, IVehicleLayoutChooserViewModel viewModel)
        {
            var dialog = new PortraitVehicleLayoutChooserDialog();
            dialog.Title = title;
            dialog.ViewModel = viewModel;
            dialog.SetStyle(Android.App.DialogFragmentStyle.NoFrame, Resource.Style.ToolboxTouchDialog);

            return dialog;
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            base.OnCreateDialog(savedInstanceState);

            var dialogBuilder = new AlertDialog.Builder(Activity);
            var inflater = Activity.LayoutInflater;
            var dialogView =
                inflater.Inflate(Resource.Layout.PortraitVehicleLayoutChooserDialog, null);
            dialogBuilder.SetView(dialogView);
            dialogBuilder.SetCancelable(true);

            var vehicleLayoutContainer = (LinearLayout) dialogView.FindViewById(Resource.Id.vehicle_layout_container);
            // The view model's layout view model must be a VehicleLayoutUserControlViewModel, or
            // this cast throws InvalidCastException.
            vehicleLayout = new PortraitVehicleLayoutGridView((VehicleLayoutUserControlViewModel) ViewModel.VehicleLayoutViewModel,
                vehicleLayoutContainer.Context);
            vehicleLayoutContainer.AddView(vehicleLayout);

            // Populate labels and buttons, clicking either button should perform the same action
            var titleLabel = dialogView.FindViewById<TextView>(Resource.Id.txtVehicleLayoutChooserTitle);
            titleLabel.Text = Title;
            // Looks up the same title view again and keeps it so that StyleTextControls can set
            // its font.
            titleTextView = dialogView.FindViewById<TextView>(Resource.Id.txtVehicleLayoutChooserTitle);

            closeButton = dialogView.FindViewById<TextView>(Resource.Id.txtVehicleLayoutChooserOk);
            closeButton.Click += OkayClicked;

            wheelPositionLabel =
                dialogView.FindViewById<TextView>(Resource.Id.txtVehicleLayoutChooserMountingPosition);
            // The label shows the current position, and making it clickable gives a second way to
            // close with the same effect as OK.
            wheelPositionLabel.Text = ViewModel.CurrentPosition;
            wheelPositionLabel.Click += OkayClicked;

            // Event subscription
            vehicleLayout.MountingPositionSelected += MountingPositionSelected;

            StyleTextControls();

            var processDialog = dialogBuilder.Create();
            return processDialog;
        }

        private void StyleTextControls()
        {
            var colors = new ToolboxColors();
            // Only the position label gets the active colour, while all three text views get the
            // app's base font in normal style.
            wheelPositionLabel.SetTextColor(Graphics.Color.ParseColor(colors.Active));

            wheelPositionLabel.SetAppBaseFont(Graphics.TypefaceStyle.Normal);
            closeButton.SetAppBaseFont(Graphics.TypefaceStyle.Normal);
            titleTextView.SetAppBaseFont(Graphics.TypefaceStyle.Normal);
        }

        public override View OnCreateView(Android.Views.LayoutInflater inflater, ViewGroup container,
            Bundle savedInstanceState)
        {
            var view = base.OnCreateView(inflater, container, savedInstanceState);
            Cancelable = true;
            // First of the paired rotation toggles; each exit handler below toggles once more to
            // undo it.
            ViewModel.ToggleVehicleLayoutRotation();
            return view;
        }

        public override void OnCancel(IDialogInterface dialog)
        {
            base.OnCancel(dialog);
            // A back press or outside tap arrives here rather than through OkayClicked, so the
            // rotation has to be restored here too.
            ViewModel.ToggleVehicleLayoutRotation();
        }

        public override void OnDismiss(IDialogInterface dialog)
        {
            // Handlers attached in OnCreateDialog are detached before the grid is disposed, so the
            // grid no longer holds references back to this dialog.
            base.OnDismiss(dialog);

            // Unsubscribe from each event
            closeButton.Click -= OkayClicked;
            wheelPositionLabel.Click -= OkayClicked;
            vehicleLayout.MountingPositionSelected -= MountingPositionSelected;

            // Tear down the vehicle layout control
            vehicleLayout.Dispose();
        }

        private void MountingPositionSelected(object sender, VehicleLayoutEventArgs args)
        {
            ViewModel.ToggleVehicleLayoutRotation();
            ViewModel.ClearInputFocuses();
            // Rotation is restored and input focus is cleared before the selected wheel position's
            // mounting code is stored and the dialog closes.
            ViewModel.SetSelectedMountingPosition(args.WheelPosition.MountingCode);
            Dismiss();
        }

        private void OkayClicked(object sender, EventArgs e)
        {
            ViewModel.ToggleVehicleLayoutRotation();
            Dismiss();
        }
    }
}
