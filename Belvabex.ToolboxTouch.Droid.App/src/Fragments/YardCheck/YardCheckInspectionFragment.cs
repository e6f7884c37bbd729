/*
 * Runs the landscape screen for a yard check inspection, which moves through a vehicle one axle at
 * a time. OnViewCreated wires up the toolbar, the recycler adapter for inspection items, the next
 * and previous buttons, the MvvmCross bindings and the vehicle layout grid. Editable behaviour
 * depends on the view model being a YardCheckInspectionViewModel; only then are swipe gestures and
 * view-model events hooked to axle paging. Paging first clears input focus, then loads the next or
 * previous axle items and plays a slide-fade animation on the list. It may then apply a carried
 * reading or refocus an input while keeping the keyboard open. Handlers hooked in OnViewCreated
 * are unhooked in OnDestroyView under the same editable check.
 */
using System;
using Android.Views;
using Belvabex.ToolboxTouch.App.Core.ViewModels;
using Android.OS;
using Belvabex.ToolboxTouch.Droid.App.Gestures;
using AndroidX.AppCompat.Widget;
using Belvabex.ToolboxTouch.Droid.App.Views.VehicleLayout;
using Android.Widget;
using Belvabex.ToolboxTouch.Droid.App.Converters;
using MvvmCross.DroidX.RecyclerView;
using Belvabex.ToolboxTouch.Droid.App.Adapters;
using Belvabex.ToolboxTouch.Droid.App.Dialogs;
using AndroidX.Core.Widget;
using AndroidX.Fragment.App;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using AndroidX.Core.Content;
using MvvmCross.Platforms.Android.Views;
using Belvabex.ToolboxTouch.Droid.App.Interfaces;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using Color = Android.Graphics.Color;
using Task = System.Threading.Tasks.Task;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;
using Belvabex.ToolboxTouch.Droid.App.Views;
using Belvabex.Common.App.Core;
using Belvabex.ToolboxTouch.Droid.App.Helper;
using Android.Graphics;
using MvvmCross.Platforms.Android.Binding;
using Belvabex.ToolboxTouch.Droid.App.ExtensionMethods;
using Android.Graphics.Drawables;
using Android.Views.Animations;
using Android.Content;

namespace Belvabex.ToolboxTouch.Droid.App.Fragments.YardCheck
{
    /// <summary>
    /// Shown in the fragment_frame container with a slide-up entry and added to the back stack, so
    /// Back pops this screen.
    /// </summary>
    [MvxFragmentPresentation(AddToBackStack = true,
            EnterAnimation = Resource.Animation.slide_up_half, FragmentContentId = Resource.Id.fragment_frame)]
    public class YardCheckInspectionFragment : BaseFragment<BaseYardCheckInspectionViewModel>, IHandleBackNavigation
    {
        /// <summary>
        /// Milliseconds PersistKeyboardVisibility waits before moving focus, so the focus change
        /// lands after the page animation has started on the reloaded list.
        /// </summary>
        private const int INSPECTION_FOCUS_DELAY = 725;

        /// <summary>
        /// Created once in OnCreate and shared by the scroll view touch listener and
        /// HandleListViewTouch, so a swipe on either area pages the axles.
        /// </summary>
        private HorizontalSwipeGestureRecognizer swipeRecognizer;
        /// <summary>
        /// Set in CreateVehicleLayoutControl during OnViewCreated; OnResume, HookHandlers and
        /// UnhookHandlers all use it and so rely on the view existing.
        /// </summary>
        private VehicleLayoutGridView vehicleLayout;

        protected override int FragmentId => Resource.Layout.yard_check_inspection_landscape_fragment;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Built in OnCreate rather than with the view, so the same recognizer outlives view
            // recreation; its swipe events are attached and detached together with the view.
            swipeRecognizer = new HorizontalSwipeGestureRecognizer(Activity);
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            // Asks the host to build the options menu, then installs this layout's toolbar with a
            // back arrow; OnCreateOptionsMenu supplies the items.
            this.RequestMenuCreationFromParent()
                .TrySetAppCompatToolBar(view)
                .TrySetSupportActionBarHomeBackArrow();

            // The toolbar back arrow runs GoBackCommand, the same command the hardware back button
            // uses through IHandleBackNavigation.
            view.FindViewById<Toolbar>(Resource.Id.toolbar).NavigationClick += HandleNavigationClick;

            var adapter = new YardCheckRecyclerAdapter((IMvxAndroidBindingContext)BindingContext);
            var listView = view.FindViewById<MvxRecyclerView>(Resource.Id.recyclerview);

            adapter.ParentScrollView = view.FindViewById<NestedScrollView>(Resource.Id.yard_check_inspection_scrollview);

            listView.Adapter = adapter;

            // The buttons are wired for every inspection, but their handlers do nothing unless the
            // view model is editable.
            view.FindViewById<Button>(Resource.Id.next_button).Click += new EventHandler(HandleNextButtonClick);
            view.FindViewById<Button>(Resource.Id.previous_button).Click += new EventHandler(HandlePreviousButtonClick);

            SetupBindings(view);
            // Must run before HookHandlers, which subscribes to vehicleLayout.Click.
            CreateVehicleLayoutControl(view);
            HookHandlers(view);
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            base.OnCreateOptionsMenu(menu, inflater);

            // A read-only inspection gets no save or Bluetooth items at all.
            if (ViewModel.IsEditable)
            {
                inflater.Inflate(Resource.Menu.yard_check_inspection_menu, menu);

                // Items are taken by position, so index 1 as save and index 0 as Bluetooth depends
                // on the item order in yard_check_inspection_menu; titles are blanked so only
                // icons show.
                var saveMenuItem = menu.GetItem(1);
                saveMenuItem.SetTitle(string.Empty);
                saveMenuItem.SetIcon(SaveIcon());

                var bluetoothMenuItem = menu.GetItem(0);
                bluetoothMenuItem.SetTitle(string.Empty);
                bluetoothMenuItem.SetIcon(BluetoothIcon());

                var fluentBindingSet = this.CreateBindingSet<YardCheckInspectionFragment, YardCheckInspectionViewModel>();

                // Tints the save icon from IsValidForSave: a green SrcIn filter when true and
                // white when false, which replaces the white filter set in SaveIcon.
                fluentBindingSet
                    .Bind(saveMenuItem.Icon)
                    .For(x => x.ColorFilter)
                    .WithDictionaryConversion(DictionaryConversionHelper.ForBool(ValidSaveColorFilter(), InvalidSaveColorFilter()))
                    .To(vm => vm.IsValidForSave);

                // Tints the Bluetooth icon from the connection state through the shared colour
                // filter conversion table.
                fluentBindingSet
                    .Bind(bluetoothMenuItem.Icon)
                    .For(x => x.ColorFilter)
                    .WithDictionaryConversion(AndroidDictionaryConversionHelper.ColorFilter_BluetoothConnectionStatus)
                    .To(vm => vm.BluetoothConnectionViewModel.IsConnected);

                fluentBindingSet.Apply();
            }
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // Only the two known item ids run commands, and only when the view model is editable;
            // every item still reaches the base handler.
            IfIsEditableInspection(vm => {
                if (item.ItemId == Resource.Id.yard_check_inspection_save_button)
                    vm.SaveInspectionCommand.Execute();
                else if (item.ItemId == Resource.Id.yard_check_inspection_bluetooth_button)
                    vm.BluetoothConnectionViewModel.ShowBluetoothDevicesForConnectionCommand.Execute();
            });

            return base.OnOptionsItemSelected(item);
        }

        public override void OnResume()
        {
            base.OnResume();

            // Redraws the vehicle grid each time the fragment resumes.
            vehicleLayout.RenderLayout();
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();

            // Detaches what HookHandlers attached, so the view-model events and the longer-lived
            // swipe recognizer stop calling into a view that is gone.
            UnhookHandlers();
        }

        void IHandleBackNavigation.HandleOnBackPressed()
        {
            ViewModel.GoBackCommand.Execute();
        }

        private void CreateVehicleLayoutControl(View view)
        {
            var layout = view.FindViewById<LinearLayout>(Resource.Id.yardCheckVehicleLayoutContainer);

            // The explicit cast throws if VehicleLayoutViewModel is not a
            // VehicleLayoutUserControlViewModel.
            vehicleLayout = new LandscapeVehicleLayoutGridView((Belvabex.Common.App.Core.ViewModels.VehicleLayoutUserControlViewModel)ViewModel.VehicleLayoutViewModel, Context);

            layout.AddView(vehicleLayout);
        }

        private void HookHandlers(View view)
        {
            IfIsEditableInspection(vm =>
            {
                // Swipes over the scroll view go through its touch listener; touches on the list
                // are passed to the same recognizer by HandleListViewTouch.
                view.FindViewById<NonFocusedNestedScrollView>(Resource.Id.yard_check_inspection_scrollview).SetOnTouchListener(swipeRecognizer);

                view.FindViewById<MvxRecyclerView>(Resource.Id.recyclerview).Touch += HandleListViewTouch;
                swipeRecognizer.LeftSwipe += NavigateToNextAxle;
                swipeRecognizer.RightSwipe += NavigateToPreviousAxle;

                // Paging requested by the view model uses the same handlers as swipes, and the
                // event args it passes choose the follow-up step after the animation.
                vm.RequestAnimateAxleForward += NavigateToNextAxle;
                vm.RequestAnimateAxleBackward += NavigateToPreviousAxle;
                vm.RequestKeyboardDismissal += HideKeyboard;

                vehicleLayout.Click += ShowLargeVehicleLayoutDialog;
            });
        }

        private void UnhookHandlers()
        {
            IfIsEditableInspection(vm =>
            {
                // Looked up through the Activity and null-checked, because the list may no longer
                // be found when the view is being torn down.
                var listView = Activity.FindViewById<MvxRecyclerView>(Resource.Id.recyclerview);
                if (listView != null)
                {
                    listView.Touch -= HandleListViewTouch; 
                }

                swipeRecognizer.RightSwipe -= NavigateToPreviousAxle;
                swipeRecognizer.LeftSwipe -= NavigateToNextAxle;

                vm.RequestAnimateAxleForward -= NavigateToNextAxle;
                vm.RequestAnimateAxleBackward -= NavigateToPreviousAxle;
                vm.RequestKeyboardDismissal -= HideKeyboard;

                vehicleLayout.Click -= ShowLargeVehicleLayoutDialog;
            });
        }

        private void ShowLargeVehicleLayoutDialog(object sender, EventArgs e)
        {
            var fragmentManager = Activity.SupportFragmentManager;
            // Clears any fragment under the "dialog" tag before a new chooser is shown under that
            // same tag.
            ClearLargeVehicleDialog(fragmentManager);

            // Opens a portrait vehicle layout chooser for the current vehicle number, sharing this
            // screen's view model.
            var dialog = PortraitVehicleLayoutChooserDialog.NewInstance(ViewModel.Vehicle.Number, ViewModel);
            dialog.Show(Activity.FragmentManager, "dialog");
        }

        private void ClearLargeVehicleDialog(FragmentManager fragmentManager)
        {
            var prevFrag = fragmentManager.FindFragmentByTag("dialog");
            if (prevFrag != null)
                fragmentManager.BeginTransaction().Remove(prevFrag);
        }

        private void HideKeyboard(object sender, EventArgs e)
        {
            // Runs on the UI thread, so the focus and keyboard calls are safe even when the
            // view-model event is raised from another thread.
            Activity.RunOnUiThread(() => {
                //For some reason the linear layout is needed to be focused
                //not the scrollview, causing the keyboard to be dismissed as expected
                Activity.FindViewById<LinearLayout>(Resource.Id.yard_check_inspection_content).RequestFocus();
                Activity.HideKeyboard();
            });
        }

        private void HandlePreviousButtonClick(object sender, EventArgs e)
        {
            // The null-conditional invoke makes the button do nothing when the current detail has
            // no cursor-move delegate.
            IfIsEditableInspection(vm => vm.CurrentInspectionDetail.MoveCursorToPreviousInput?.Invoke(sender, e));
        }

        private void HandleNextButtonClick(object sender, EventArgs e)
        {
            IfIsEditableInspection(vm => vm.CurrentInspectionDetail.MoveCursorToNextInput?.Invoke(sender, e));
        }

        private void SetupBindings(View view)
        {
            // Every binding below is added to one set and takes effect only at the final Apply.
            var fluentBindingSet = this.CreateBindingSet<YardCheckInspectionFragment, YardCheckInspectionViewModel>();

            fluentBindingSet
                .Bind(view.FindViewById<TextView>(Resource.Id.yard_check_inspection_vehicle_number_textview))
                .To(vm => vm.Vehicle.Number);

            BindInspectionStandards(view, fluentBindingSet);

            fluentBindingSet
                .Bind(view.FindViewById<ImageButton>(Resource.Id.yard_check_inspection_notes_button))
                .For(imageButton => imageButton.BindClick())
                .To(vm => vm.ModifyNotesCommand);

            ImageView performanceButton = view.FindViewById<ImageView>(Resource.Id.yard_check_inspection_performance_button);

            fluentBindingSet
                .Bind(performanceButton)
                .For(imageButton => imageButton.BindClick())
                .To(vm => vm.PerformanceTrackingOdometerCommand);

            // The performance button shows the green mileage drawable once an odometer reading
            // exists, and the grey one otherwise.
            fluentBindingSet
                .Bind(performanceButton)
                .For(imageView => imageView.BindDrawableId())
                .WithDictionaryConversion(DictionaryConversionHelper.ForBool(Resource.Drawable.ic_yard_check_mileage_green, Resource.Drawable.ic_yard_check_mileage_grey))
                .To(vm => vm.HasPerformanceTrackingOdometerReading);

            fluentBindingSet
                .Bind(performanceButton)
                .For(img => img.Visibility)
                .WithConversion<BoolToVisibilityConverter>()
                .To(vm => vm.CanAccessPerformanceTracking);

            // Both state layouts are driven by IsEditable, each through its own converter.
            fluentBindingSet
                .Bind(view.FindViewById<LinearLayout>(Resource.Id.yard_check_inspection_landscape_readonly_state_layout))
                .For(layout => layout.Visibility)
                .WithConversion<BoolToVisibilityToInvisibilityConverter>()
                .To(vm => vm.IsEditable);

            fluentBindingSet
                .Bind(view.FindViewById<LinearLayout>(Resource.Id.yard_check_inspection_landscape_editable_state_layout))
                .For(layout => layout.Visibility)
                .WithConversion<BoolToVisibilityConverter>()
                .To(vm => vm.IsEditable);

            fluentBindingSet.Apply();
        }

        /// <summary>
        /// Adds the pull point and pressure label and value bindings to the caller's set; they
        /// apply when SetupBindings calls Apply.
        /// </summary>
        private void BindInspectionStandards(View view, MvxFluentBindingDescriptionSet<YardCheckInspectionFragment, YardCheckInspectionViewModel> bindingSet) {
            var inspectionStandards = view.FindViewById<InspectionStandards>(Resource.Id.yard_check_inspection_landscape_readonly_state_layout);

            bindingSet.Bind(inspectionStandards).For(x => x.PullPointLabel).To(vm => vm.PullPointLabelText);
            bindingSet.Bind(inspectionStandards).For(x => x.PullPointValue).To(vm => vm.PullPointValue);

            bindingSet.Bind(inspectionStandards).For(x => x.PressureLabel).To(vm => vm.PressureLabelText);
            bindingSet.Bind(inspectionStandards).For(x => x.PressureValue).To(vm => vm.PressureValue);
        }

        private void NavigateToPreviousAxle(object sender, EventArgs args)
        {
            IfIsEditableInspection(vm =>
            {
                //We need to clear the focus before
                //doing any paging animations. If we do not
                //clear the focus animations will not work.
                ViewModel.ClearInputFocuses();

                Activity.RunOnUiThread(() =>
                {
                    // EventArgs.Empty asks only for a page change; any other args get a completion
                    // that checks their exact runtime type, and types with no match do nothing
                    // after paging.
                    if (args == EventArgs.Empty)
                    {
                        this.PageAnimate(vm.LoadPreviousAxlesItems, isForward: false);
                        return;
                    }
                    this.PageAnimate(vm.LoadPreviousAxlesItems, isForward: false, completion: async () =>
                    {
                        if (args.GetType() == typeof(SetFocusOnLastAvailableInputEventArgs))
                        {
                            await PersistKeyboardVisibility(vm.SetFocusOnLastAvailableInput);
                        }
                    });
                });
            });
        }

        private void HandleNavigationClick(object sender, Toolbar.NavigationClickEventArgs e)
        {
            ViewModel.GoBackCommand.Execute();
        }

        private void HandleListViewTouch(object sender, View.TouchEventArgs e)
        {
            // Feeds the touch to the swipe detector first, then to the list itself, so the list
            // still handles the same event.
            swipeRecognizer.GestureDetector.OnTouchEvent(e.Event);

            var listView = View.FindViewById<MvxRecyclerView>(Resource.Id.recyclerview);
            listView.OnTouchEvent(e.Event);
        }

        private void NavigateToNextAxle(object sender, EventArgs args)
        {
            IfIsEditableInspection(vm =>
            {
                //We need to clear the focus before
                //doing any paging animations. If we do not
                //clear the focus animations will not work.
                ViewModel.ClearInputFocuses();

                Activity.RunOnUiThread(() =>
                {
                    if (args == EventArgs.Empty)
                    {
                        this.PageAnimate(vm.LoadNextAxlesItems, isForward: true);
                        return;
                    }
                    this.PageAnimate(vm.LoadNextAxlesItems, isForward: true, completion: async () =>
                    {
                        // The exact type of the args decides the follow-up: apply a tread depth,
                        // apply a pressure, or focus the first available input.
                        if (args.GetType() == typeof(TreadDepthAppliedToNextAxleEventArgs))
                        {
                            //We need to play a delay here so it doesn't pop and distrupt
                            //other sound queues as there is a graphic here.
                            await PauseForOtherSound();

                            // The reading carried in the args is applied to the axle that was just
                            // loaded.
                            vm.ApplyTreadDepthReadingToAvailableWheelPositionOnAxle(((TreadDepthAppliedToNextAxleEventArgs)args).TreadDepth);
                        }
                        else if (args.GetType() == typeof(PressureAppliedToNextAxleEventArgs))
                        {
                            await PauseForOtherSound();

                            vm.ApplyPressureReadingToAvailableWheelPositionOnAxle(((PressureAppliedToNextAxleEventArgs)args).Pressure);
                        }
                        else if (args.GetType() == typeof(SetFocusOnFirstAvailableInputEventArgs))
                        {
                            await PersistKeyboardVisibility(vm.SetFocusOnFirstAvailableInput);
                        }
                    });
                });
            });
        }

        private async Task PauseForOtherSound()
        {
            // A fixed 400 ms wait before a reading is applied after paging.
            await Task.Delay(400);
        }

        private async Task PersistKeyboardVisibility(Action action)
        {
            // Records whether the keyboard was open. For example, if it was open and is closed
            // after the 725 ms wait and the focus move, ShowKeyboard reopens it; if it was closed,
            // it stays closed.
            var wasOpenKeyboardBeforeFocusChange = this.IsKeyboardVisible();

            await Task.Delay(INSPECTION_FOCUS_DELAY);

            action();

            if (wasOpenKeyboardBeforeFocusChange && !this.IsKeyboardVisible())
            {
                Activity.ShowKeyboard();
            }
        }

        /// <summary>
        /// Runs the load action first, so the list already holds the new axle, and then starts the
        /// animation on the UI thread. StartAnimation does not block, so completion runs right
        /// after the animation starts, not when it ends, which is why the follow-ups wait on their
        /// own delays.
        /// </summary>
        private void PageAnimate(Action action, bool isForward, Action completion = null)
        {
            // A null action skips loading but still plays the animation.
            if (action != null)
                action();

            Activity.RunOnUiThread(() =>
            {
                var current = Activity.FindViewById(Resource.Id.recyclerview);

                if (isForward)
                    current.StartAnimation(AnimationUtils.LoadAnimation(Context, Resource.Animation.yard_check_inspection_slide_fade_forward));
                else
                    current.StartAnimation(AnimationUtils.LoadAnimation(Context, Resource.Animation.yard_check_inspection_slide_fade_backward));

                completion?.Invoke();
            });
        }

        private void SetIsFocusedTreadDepthToTrue(object sender, EventArgs args)
        {
            // Sets the tread-depth focus flag on the current detail, only for an editable view
            // model.
            IfIsEditableInspection(vm => vm.CurrentInspectionDetail.IsFocusedTreadDepth = true);
        }

        private void SetIsFocusedPressureToTrue(object sender, EventArgs args)
        {
            IfIsEditableInspection(vm => vm.CurrentInspectionDetail.IsFocusedPressure = true);
        }

        private Drawable SaveIcon()
        {
            var saveDrawable = ContextCompat.GetDrawable(Context, Resource.Drawable.ic_yard_check_save);
            // The SrcIn filter recolours the whole icon white and keeps its alpha shape.
            saveDrawable.SetColorFilter(Color.White, PorterDuff.Mode.SrcIn);
            
            return saveDrawable;
        }

        private Drawable BluetoothIcon()
        {
            var bluetoothDrawable = ContextCompat.GetDrawable(Context, Resource.Drawable.ic_yard_check_bluetooth);
            bluetoothDrawable.SetColorFilter(Color.White, PorterDuff.Mode.SrcIn);
            
            return bluetoothDrawable;
        }

        private ColorFilter ValidSaveColorFilter()
        {
            // Green marks a save-ready state in the menu binding; the white filter below is used
            // when saving is not yet valid.
            return new PorterDuffColorFilter(Color.Green, PorterDuff.Mode.SrcIn);
        }

        private ColorFilter InvalidSaveColorFilter()
        {
            return new PorterDuffColorFilter(Color.White, PorterDuff.Mode.SrcIn);
        }

        /// <summary>
        /// Treats a view model that is not a YardCheckInspectionViewModel as not editable and skips
        /// the callback. This type check is separate from the IsEditable flag used by the menu and
        /// layout bindings.
        /// </summary>
        private void IfIsEditableInspection(Action<YardCheckInspectionViewModel> whenEditable)
        {
            var vm = ViewModel as YardCheckInspectionViewModel;
            if (vm != null)
            {
                whenEditable(vm);
            }
        }
    }
}
