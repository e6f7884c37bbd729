/*
 * Shows and edits the details of an untracked inspection through an MvvmCross view model.
 * OnViewCreated records the orientation, finds the tread-depth and pressure fields, applies all
 * bindings in one set, subscribes to view model events and then adds two vehicle layout grids. The
 * options menu is built from view model state: the Bluetooth icon is tinted by connection status,
 * and the save and cancel items are shown according to orientation, edit mode and multi-position
 * selection. Focus and Bluetooth handlers are attached in OnResume and removed in OnPause. The
 * cancel item, the home arrow and the back button all run GoBackCommand.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using Belvabex.ToolboxTouch.App.Core.ViewModels.UntrackedInspections;
using Belvabex.ToolboxTouch.Droid.App.ExtensionMethods;
using Belvabex.ToolboxTouch.Droid.App.Interfaces;
using Belvabex.ToolboxTouch.Droid.App.Views.VehicleLayout;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace Belvabex.ToolboxTouch.Droid.App.Fragments.UntrackedInspection
{
    [MvxFragmentPresentation(AddToBackStack = true, FragmentContentId = Resource.Id.content_frame)]
    public partial class UntrackedInspectionDetailsFragment
        : BaseFragment<UntrackedInspectionDetailsViewModel>, IHandleBackNavigation
    {
        /// <summary>
        /// Portrait grid built from the large layout view model; its MountingPositionSelected event
        /// is the only grid event wired to this fragment. Assigned in BindVehicleLayoutControl at
        /// the end of OnViewCreated.
        /// </summary>
        private VehicleLayoutGridView mpVehicleLayout;
        /// <summary>
        /// Landscape grid built from the small layout view model; it is added to the view but
        /// raises no events to this fragment.
        /// </summary>
        private VehicleLayoutGridView detailVehicleLayout;
        /// <summary>
        /// The tread-depth and pressure fields are assigned in OnViewCreated before SetupInputType
        /// and SetBindings run.
        /// </summary>
        private EditText txtRtd1;
        private EditText txtRtd2;
        private EditText txtRtd3;
        private EditText txtRtd4;
        private EditText txtPressure;

        protected override int FragmentId => Resource.Layout.fragment_untracked_inspection_details;

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            // Set first so that later steps, including OnCreateOptionsMenu, which branches on
            // IsLandscape, see the current orientation.
            ViewModel.IsLandscape = Activity.Resources.Configuration.Orientation == Android.Content.Res.Orientation.Landscape;
            ViewModel.ShowInspectionDetailsEditIfEligible();
            this.RequestMenuCreationFromParent().TrySetActionBarWithFontAwesomeHomeIcon(ViewModel.BackArrowIcon);

            // These lookups must come before SetupInputType and SetBindings, which run right after
            // them.
            txtRtd1 =       view.FindViewById<EditText>(Resource.Id.edtRTD1);
            txtRtd2 =       view.FindViewById<EditText>(Resource.Id.edtRTD2);
            txtRtd3 =       view.FindViewById<EditText>(Resource.Id.edtRTD3);
            txtRtd4 =       view.FindViewById<EditText>(Resource.Id.edtRTD4);
            txtPressure =   view.FindViewById<EditText>(Resource.Id.edtPressure);

            SetupInputType();
            SetBindings(view);

            ViewModel.OnIsShowInspectionDetailsEditPropertyChanged += OnIsShowInspectionDetailsEditPropertyChanged;
            ViewModel.OnIsShowInspectionDetailsEditPropertyChanged += OnIsShowInspectionDetailsEditPropertyChanged;
            ViewModel.onNoDataSaveClicked += this.OnNoDataSaveClicked;
            // The lambda recomputes the vehicle minimum height each time the view model reports a
            // loaded layout, alongside the call made in OnResume.
            ViewModel.OnVehicleLayoutLoaded += (o, e) => { SetVehicleMinHeight(); };

            // Runs last, after the binding set has been applied.
            BindVehicleLayoutControl(view);
        }

        public override void OnResume()
        {
            base.OnResume();
            SetVehicleMinHeight();

            // Attached here and detached in OnPause, so these handlers run only while the fragment
            // is resumed.
            ViewModel.onRTDFocusGet += HandleRTDFocusGetEvent;
            ViewModel.BluetoothConnectionViewModel.ConnectionStatusChanged += HandleBluetoothConnectionStatusChanged;
            // Forces OnCreateOptionsMenu to run again, so the Bluetooth tint and item visibility
            // reflect the current state.
            this.Activity.InvalidateOptionsMenu();
        }

        public override void OnPause()
        {
            base.OnPause();
            ViewModel.onRTDFocusGet -= HandleRTDFocusGetEvent;
            ViewModel.BluetoothConnectionViewModel.ConnectionStatusChanged -= HandleBluetoothConnectionStatusChanged;
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            inflater.Inflate(Resource.Menu.menu_rp_summary_output, menu);

            // Items are read by position: 0 is Bluetooth, 1 is save and 2 is cancel, following the
            // order in the inflated menu resource. Reordering that resource changes which item
            // each variable holds.
            var bluetoothMenuItem = menu.GetItem(0);
            if (null != bluetoothMenuItem)
            {
                bluetoothMenuItem.SetIcon(Resource.Drawable.fa_bluetooth_b);
            }

            // Dark blue when connected and light grey otherwise. Mutate gives the icon its own
            // drawable state, so the tint does not spread to other users of the same drawable.
            int customTint = ViewModel.BluetoothConnectionViewModel.IsConnected ? ContextCompat.GetColor(Context, Resource.Color.bw_darker_blue) : ContextCompat.GetColor(Context, Resource.Color.grey_light);
            bluetoothMenuItem?.Icon.Mutate().SetTint(customTint);

            var saveMenuItem = menu.GetItem(1);
            saveMenuItem.SetIconDrawable(Context, ViewModel.SaveIcon, 2131296258);

            var cancelMenuItem = menu.GetItem(2);
            if (null != cancelMenuItem)
            {
                cancelMenuItem.SetTitle(ViewModel.CloseMenuText); 
            }
            // In portrait, Bluetooth is always visible, and save shows only in edit mode while
            // cancel shows only outside it, so exactly one of the two appears. In landscape,
            // Bluetooth and save both depend on multi-position selection, and cancel keeps its
            // inflated visibility.
            if (!ViewModel.IsLandscape)
            {
                if (null != bluetoothMenuItem)
                {
                    bluetoothMenuItem.SetVisible(true);
                }

                if (null != saveMenuItem)
                {
                    saveMenuItem.SetVisible(ViewModel.IsShowInspectionDetailsEdit);
                }
                if (null != cancelMenuItem)
                {
                    cancelMenuItem.SetVisible(!ViewModel.IsShowInspectionDetailsEdit);
                }
            }
            else
            {
                if (null != bluetoothMenuItem)
                {
                    bluetoothMenuItem.SetVisible(ViewModel.IsMultipleMountingPositionSelected);
                }

                if (null != saveMenuItem)
                {
                    saveMenuItem.SetVisible(ViewModel.IsMultipleMountingPositionSelected);
                }
            }
            base.OnCreateOptionsMenu(menu, inflater);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // Cancel and the home arrow both run GoBackCommand, the same as the back button. The
            // base implementation is still called for every item, and its result is returned.
            switch (item.ItemId)
            {
                case Resource.Id.menu_bluetooth:
                    ViewModel.BluetoothConnectionViewModel.ShowBluetoothDevicesForConnectionCommand.Execute();
                    break;
                case Resource.Id.action_save:
                    ViewModel.SaveInspectionCommand.Execute();
                    break;

                case Resource.Id.action_cancel:
                    ViewModel.GoBackCommand.Execute();
                    break;

                case Android.Resource.Id.Home:
                    ViewModel.GoBackCommand.Execute();
                    break;
            }
            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// Back presses are passed to GoBackCommand, so the view model decides the navigation.
        /// </summary>
        public void HandleOnBackPressed()
        {
            ViewModel.GoBackCommand.Execute();
        }

        private void SetBindings(View view)
        {
            // One binding set is passed through every Bind helper; none of its bindings take
            // effect until Apply is called at the end.
            var bindingInspectionNumberSet = this.CreateBindingSet<UntrackedInspectionDetailsFragment, UntrackedInspectionDetailsViewModel>();
            bindingInspectionNumberSet.Bind(view.FindViewById<TextView>(Resource.Id.tv_inspection_no))
               .To(vm => vm.SelectedVehicleNumber);

            BindChooseMpLayout(view, bindingInspectionNumberSet);
            BindVehicleInfo(view, bindingInspectionNumberSet);
            BindSmallVehicleLayout(view, bindingInspectionNumberSet);
            BindCasingHeaderInfo(view, bindingInspectionNumberSet);
            BindCasingDetailsInfo(view, bindingInspectionNumberSet);
            BindDepthInfo(view, bindingInspectionNumberSet);
            BindPressureInfo(view, bindingInspectionNumberSet);

            BindConditionAndSuggestServiceInfo(view, bindingInspectionNumberSet);
            BindTireNavigation(view, bindingInspectionNumberSet);

            bindingInspectionNumberSet.Apply();
        }

        private void BindChooseMpLayout(View view, MvvmCross.Binding.BindingContext.MvxFluentBindingDescriptionSet<UntrackedInspectionDetailsFragment, UntrackedInspectionDetailsViewModel> bindingSet)
        {
            // The group is visible only while ShowLargeVehicleLayout is true, converted through
            // BoolToVisibilityConverter and bound one way from the view model.
            var chooseSinglePositionGroup = view.FindViewById<AndroidX.ConstraintLayout.Widget.Group>(Resource.Id.group_choose_single_position);
            bindingSet.Bind(chooseSinglePositionGroup)
               .For(c => c.Visibility)
               .To(vm => vm.ShowLargeVehicleLayout)
               .WithConversion<Belvabex.ToolboxTouch.Droid.App.Converters.BoolToVisibilityConverter>()
               .OneWay();

            var toggleMultiplePostionBtn = view.FindViewById<ToggleButton>(Resource.Id.btn_toggle_option);
            // Text, TextOn and TextOff are all bound to the same view model text, so the toggle
            // label does not change with its checked state. Clicking the toggle runs
            // MultipleSelectionCommand.
            bindingSet.Bind(toggleMultiplePostionBtn)
                .For(btn => btn.Text)
                .To(vm => vm.ChooseMultiplePositionText);
            bindingSet.Bind(toggleMultiplePostionBtn)
                .For(btn => btn.TextOn)
                .To(vm => vm.ChooseMultiplePositionText);
            bindingSet.Bind(toggleMultiplePostionBtn)
                .For(btn => btn.TextOff)
                .To(vm => vm.ChooseMultiplePositionText);
            bindingSet.Bind(toggleMultiplePostionBtn)
                .For(c => c.BindClick())
                .To(vm => vm.MultipleSelectionCommand);

        }

        private void BindVehicleLayoutControl(View view)
        {
            var vehicleLayout = view.FindViewById<LinearLayout>(Resource.Id.mp_linear_layout);
            var detailVehicleLayour = view.FindViewById<LinearLayout>(Resource.Id.details_linear_layout);
            // Both layout view model properties are cast to VehicleLayoutUserControlViewModel for
            // the grid constructors. The portrait grid is built from the large layout and the
            // landscape grid from the small layout.
            mpVehicleLayout = new PortraitVehicleLayoutGridView((Belvabex.Common.App.Core.ViewModels.VehicleLayoutUserControlViewModel)ViewModel.LargeVehicleLayoutViewModel, Context);
            detailVehicleLayout = new LandscapeVehicleLayoutGridView((Belvabex.Common.App.Core.ViewModels.VehicleLayoutUserControlViewModel)ViewModel.SmallVehicleLayoutViewModel, Context);

            vehicleLayout.AddView(mpVehicleLayout);
            detailVehicleLayour.AddView(detailVehicleLayout);

            mpVehicleLayout.MountingPositionSelected += VehicleLayoutMountingPositionSelected;
        }
    }
}
