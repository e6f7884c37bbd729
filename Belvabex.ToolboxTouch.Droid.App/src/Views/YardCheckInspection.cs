/*
 * Builds one inspection row from the InspectionDetailCell layout and connects its tread depth and
 * pressure fields, check boxes and toggles to an InspectionDetailCellViewModel. Each time the row
 * is given a model through SubscribeToNewViewModel, it drops the old subscriptions and hooks the
 * model's focus requests and the fields' focus changes. It then enables or disables the controls
 * and the wide tap areas according to IsReadonly. When the model asks for focus, the field gets
 * focus and the keyboard, and after a short delay ParentScrollView scrolls to this row's place in
 * RecyclerView. Position, RecyclerView and ParentScrollView must therefore be set first.
 */
using System;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Belvabex.ToolboxTouch.App.Core.ViewModels;
using AndroidX.Core.Widget;
using AndroidX.RecyclerView.Widget;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.Platforms.Android.WeakSubscription;

namespace Belvabex.ToolboxTouch.Droid.App.Views
{
    public class YardCheckInspection : LinearLayout
    {
        //In ms.  This value is set to approximate how long it takes for the soft keyboard to be displayed after a touch on the pressure or tread depth fields. 
        //The keyboard is not displayed immediately since there is a delay of 300ms to allow the double-tap gesture.
        private const int INPUT_METHOD_DISPLAY_DELAY_MILLIS = 175;

        private IDisposable treadDepthOnFocusSubscription;
        private IDisposable pressureOnFocusSubscription;
        /// <summary>
        /// Kept for the input method service lookup in FocusText.
        /// </summary>
        private Context context;

        public YardCheckInspection(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            this.context = context;
            Initialize(context);
        }

        public YardCheckInspection(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            this.context = context;
            Initialize(context);
        }

        public InspectionDetailCellViewModel ViewModel { get; set; }

        public int Position { set; get; }

        public MvxRecyclerView RecyclerView { get; set; }

        public NestedScrollView ParentScrollView { get; set; }

        public void SubscribeToNewViewModel(InspectionDetailCellViewModel viewModel)
        {
            // Old handlers are removed while ViewModel still points at the previous model;
            // swapping the order would detach from the new model and leave the old one calling
            // into this row.
            UnsubscribeFromViewModel();
            ViewModel = viewModel;
            SubscribeToViewModel();
            // Controls are disabled for read-only view models and enabled for editable ones.
            UserInteractionEnabled(!ViewModel.IsReadonly);
            ConfigureLargerTappableAreas();
        }

        private void UserInteractionEnabled(bool enabledValue)
        {
            FindViewById<CheckBox>(Resource.Id.cbxRetread).Enabled = enabledValue;
            FindViewById<CheckBox>(Resource.Id.cbxValve).Enabled = enabledValue;
            FindViewById<CheckBox>(Resource.Id.cbxValve).Clickable = enabledValue;
            FindViewById<ToggleButton>(Resource.Id.tglPassInPressure).Enabled = enabledValue;
            FindViewById<ToggleButton>(Resource.Id.tglPassInTreadDepth).Enabled = enabledValue;
            FindViewById<EditText>(Resource.Id.edtTreadDepth).Enabled = enabledValue;
            FindViewById<EditText>(Resource.Id.edtPressure).Enabled = enabledValue;
            FindViewById<LinearLayout>(Resource.Id.llValve).Clickable = enabledValue;
        }

        private void ConfigureLargerTappableAreas()
        {
            // Handlers are removed before being re-added, so binding the same row repeatedly
            // leaves one handler per layout, and read-only models end with none.
            FindViewById<LinearLayout>(Resource.Id.llTreadDepth).Click -= TreadDepthLayout_Clicked;
            FindViewById<LinearLayout>(Resource.Id.llPressure).Click -= PressureLayout_Clicked;
            FindViewById<LinearLayout>(Resource.Id.llRetread).Click -= OnRetreadLayoutClicked;
            FindViewById<LinearLayout>(Resource.Id.llValve).Click -= OnInaccessibleValveLayoutClicked;
            if (!ViewModel.IsReadonly)
            {
                FindViewById<LinearLayout>(Resource.Id.llTreadDepth).Click += TreadDepthLayout_Clicked;
                FindViewById<LinearLayout>(Resource.Id.llPressure).Click += PressureLayout_Clicked;
                // Retread Layout Click
                FindViewById<LinearLayout>(Resource.Id.llRetread).Click += OnRetreadLayoutClicked;
                // Valve Inaccessible Layout Click
                FindViewById<LinearLayout>(Resource.Id.llValve).Click += OnInaccessibleValveLayoutClicked;
            }
        }

        private void OnInaccessibleValveLayoutClicked(object sender, EventArgs e)
        {
            var cbxValveCheckBox = FindViewById<CheckBox>(Resource.Id.cbxValve);
            // A tap anywhere on the valve section flips its check box, so an unchecked box becomes
            // checked and a checked one becomes unchecked.
            cbxValveCheckBox.Checked = !cbxValveCheckBox.Checked;
        }

        private void OnRetreadLayoutClicked(object sender, EventArgs e)
        {
            var cbxRetreadCheckBox = FindViewById<CheckBox>(Resource.Id.cbxRetread);
            cbxRetreadCheckBox.Checked = !cbxRetreadCheckBox.Checked;
        }

        private void PressureLayout_Clicked(object sender, EventArgs e)
        {
            FocusText(FindViewById<EditText>(Resource.Id.edtPressure));
        }

        private void TreadDepthLayout_Clicked(object sender, EventArgs e)
        {
            FocusText(FindViewById<EditText>(Resource.Id.edtTreadDepth));
        }

        public void UnsubscribeFromViewModel()
        {
            // With no model yet set, there is nothing to detach.
            if (ViewModel != null)
            {
                treadDepthOnFocusSubscription?.Dispose();
                pressureOnFocusSubscription?.Dispose();
                ViewModel.SetFocusOnPressure -= SetFocusOnPressure;
                ViewModel.SetFocusOnTreadDepth -= SetFocusOnTreadDepth;
            }
        }

        private void SubscribeToViewModel()
        {
            if (ViewModel != null)
            {
                ViewModel.SetFocusOnPressure += SetFocusOnPressure;
                ViewModel.SetFocusOnTreadDepth += SetFocusOnTreadDepth;
                // WeakSubscribe returns a disposable token and holds the handler target weakly, so
                // the fields' focus events do not keep this row alive; the tokens are released in
                // UnsubscribeFromViewModel.
                treadDepthOnFocusSubscription =
                    FindViewById<EditText>(Resource.Id.edtTreadDepth).WeakSubscribe<EditText, View.FocusChangeEventArgs>("FocusChange",
                        TreadDepthFocusChange);

                pressureOnFocusSubscription =
                    FindViewById<EditText>(Resource.Id.edtPressure).WeakSubscribe<EditText, View.FocusChangeEventArgs>("FocusChange",
                        PressureFocusChange);
            }
        }

        private void Initialize(Context context)
        {
            // Inflates the row layout with this view as the parent, so every FindViewById call
            // here searches these inflated children.
            var inflater = (LayoutInflater) context.GetSystemService(Context.LayoutInflaterService);
            inflater.Inflate(Resource.Layout.InspectionDetailCell, this);
        }

        private void TreadDepthFocusChange(object sender, View.FocusChangeEventArgs e)
        {
            // Mirrors the field's focus into the model: true when focus is gained and false when
            // it is lost.
            ViewModel.IsFocusedTreadDepth = e.HasFocus;
        }

        private void PressureFocusChange(object sender, View.FocusChangeEventArgs e)
        {
            ViewModel.IsFocusedPressure = e.HasFocus;
        }

        private void SetFocusOnPressure(object sender, EventArgs e)
        {
            RequestFocus(FindViewById<EditText>(Resource.Id.edtPressure));
        }

        private void SetFocusOnTreadDepth(object sender, EventArgs e)
        {
            RequestFocus(FindViewById<EditText>(Resource.Id.edtTreadDepth));
        }

        /// <summary>
        /// Used for focus requests from the view model; unlike a tap on the layout, this path also
        /// scrolls the row into view.
        /// </summary>
        private void RequestFocus(EditText editText)
        {
            FocusText(editText);
            ScrollToPositionAfterDelay();
        }

        private void FocusText(EditText editText)
        {
            editText.ShowSoftInputOnFocus = true;
            // The field is enabled before focusing because a disabled view will not take focus.
            editText.Enabled = true;
            editText.RequestFocus();
            editText.Text += string.Empty; // This will force the InputManager to show the keyboard if it isn't already showing
            var inputMethodManager = (InputMethodManager) context.GetSystemService(Context.InputMethodService);
            inputMethodManager.ShowSoftInput(editText, ShowFlags.Forced);
            // Puts the cursor after the last character, so text "32.5" gives index 4 and null text
            // gives 0.
            editText.SetSelection(editText.Text?.Length ?? 0);
        }

        private void ScrollToPositionAfterDelay()
        {
            // Scrolling waits INPUT_METHOD_DISPLAY_DELAY_MILLIS so it runs once the keyboard has
            // roughly taken its space; x stays 0 and only the vertical position changes.
            PostDelayed(() => ParentScrollView.SmoothScrollTo(0, CoordinateForPosition()),
                INPUT_METHOD_DISPLAY_DELAY_MILLIS);
        }

        private int CoordinateForPosition()
        {
            // Uses the top edge of this row's item view in RecyclerView as the scroll target, so a
            // row whose top is 480 px scrolls the parent to y 480.
            return RecyclerView.FindViewHolderForAdapterPosition(Position).ItemView.Top;
        }
    }
}
