/*
 * Runs the Android screen that shows and edits one fleet vehicle, tying layout views to
 * FleetVehicleDetailsPageViewModel through a single MvvmCross binding set. OnCreate applies the
 * theme, inflates the layout, subscribes to view model events and builds the bindings. It then
 * waits for the view model's initialization before writing the title and unit count and sizing the
 * tire list. Policy status rows are rebuilt by hand whenever SizeGroupViewModels changes. The
 * vehicle layout graphic is created once and attached to or detached from its container on each
 * OnImageRequest. The unit count reaches the view model when its field loses focus, and any touch
 * clears focus.
 */
using System;
using System.Collections.Specialized;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using Belvabex.Common.App.Core;
using Belvabex.ToolboxTouch.Droid.App.Helper;
using Belvabex.Common.App.Core.ViewModels;
using Belvabex.ToolboxTouch.Droid.App.ExtensionMethods;
using Belvabex.ToolboxTouch.Droid.App.Views;
using Belvabex.ToolboxTouch.Droid.App.Views.VehicleLayout;
using Belvabex.ToolboxTouch.Domain.Helpers;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Views;
using MvvmCross.Platforms.Android.Binding;

namespace Belvabex.ToolboxTouch.Droid.App.Activities
{
    /// <summary>
    /// ConfigChanges lists orientation and screen size, so the activity handles those changes
    /// itself instead of being recreated and losing its hand-built views. SingleTop reuses an
    /// instance already at the top of the stack.
    /// </summary>
    [Activity(LaunchMode = LaunchMode.SingleTop, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize, Label = "", Theme = "@style/Light", ScreenOrientation = ScreenOrientation.Portrait)]
    public class FleetVehicleDetailsActivity : BaseActivity<FleetVehicleDetailsPageViewModel>
    {
        #region Constants
        /// <summary>
        /// Keys looked up in ViewModel.Errors by the error bindings for the vehicle layout and
        /// number-of-units fields. An error stored under any other key is not shown on these
        /// fields.
        /// </summary>
        private const string VEHICLELAYOUT_VALIDATION_TAG = "FleetVehicleType.VehicleTypeNewId";
        private const string NUMBEROFUNIT_VALIDATION_TAG = "FleetVehicleType.NoOfUnit";
        
        /// <summary>
        /// Converted to pixels by DimensionHelper.ConvertDevicePixelsToPixels before it is applied
        /// as the container's minimum height.
        /// </summary>
        private const int VehicleLayoutGraphicContainerHeight = 250; // Vehicle layout control's container height in dp
        #endregion

        #region Local Variables
        /// <summary>
        /// Assigned in OnCreate and read by the focus handler. BindNumberOfUnitsControl looks up
        /// the same resource id into a local of the same name.
        /// </summary>
        InputLineItem_EditText txtNumberOfUnits;
        /// <summary>
        /// Both fields are set once by CreateVehicleLayoutControl during SetupBindings, and
        /// SetVehicleLayoutControl depends on them.
        /// </summary>
        LinearLayout vehicleContainer;
        VehicleLayoutGridView vehicleLayout;
        #endregion

        #region Page Init
        /// <summary>
        /// Because OnCreate is async void, everything before the await runs during creation and the
        /// rest runs later, once InitializeTask completes.
        /// </summary>
        protected override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            if (ApplicationHelper.SelectedTheme == ApplicationHelper.ApplicationTheme.Light)
            {
                // The theme is set after base.OnCreate but before SetContentView, so the layout
                // inflates with the chosen style.
                SetTheme(Resource.Style.Light_LightGreen);
            }
            else
            {
                SetTheme(Resource.Style.Light_DarkTheme);
            }

            // Must run before any FindViewById call below and before SetupBindings, since they all
            // look up views in this layout.
            SetContentView(Resource.Layout.FleetVehicleDetailsView);

            // Setup toolbar
            var toolbar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar);
            var toolbarTitle = FindViewById<TextView>(Resource.Id.toolbar_title);
            txtNumberOfUnits = FindViewById<InputLineItem_EditText>(Resource.Id.txt_editFleetVehicle_numberOfUnits);

            SetSupportActionBar(toolbar);
            // Pressing this icon arrives in OnOptionsItemSelected as Android.Resource.Id.Home.
            toolbar.SetNavigationIcon(Resource.Drawable.ic_close);

            // Handle page title updates
            ViewModel.onTitleUpdated += (sender, e) =>
            {
                // Later title changes come from ViewModel.Title, while the first title after
                // initialization comes from PageTitle.
                toolbarTitle.Text = ViewModel.Title;
            };

            // Also creates the vehicle layout control and subscribes to OnImageRequest, so this
            // call comes before anything that could raise that event.
            SetupBindings();

            // View specific style override
            StyleView();

            // Listen for tire size error list size changes
            ViewModel.OnTableSizeChange += SizeTables;

            // Handle policy status making view taller
            ViewModel.SizeGroupViewModels.CollectionChanged += SizeGroupViewModels_CollectionChanged;

            // Code after this line can rely on PageTitle and NoOfUnits holding loaded values.
            await ViewModel.InitializeTask.TaskCompleted;

            toolbarTitle.Text = ViewModel.PageTitle;
            // The initial count is written directly here in addition to the Value binding.
            txtNumberOfUnits.Value = FormatterHelper.MaxValueFormatter(ViewModel.NoOfUnits.ToString(), int.MaxValue);
            // Subscribed only after the initial value is written.
            txtNumberOfUnits.FocusChange += TxtNumberOfUnits_FocusChange;

            // Runs the sizing once by hand with a null sender, because OnTableSizeChange may not
            // have fired yet. SizeTables ignores both arguments.
            SizeTables(null, EventArgs.Empty);
        }

        /// <summary>
        /// Ignores the change details, so every add, remove or reset rebuilds the whole list.
        /// </summary>
        private void SizeGroupViewModels_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RebuildPolicyStatusView();
        }

        /// <summary>
        /// Produces one horizontal row plus a one-pixel divider for each size group, in collection
        /// order. Each row is padded 12 dp top and bottom and 16 dp left and right, converted to
        /// pixels.
        /// </summary>
        private void RebuildPolicyStatusView()
        {
            var childContainer = FindViewById<LinearLayout>(Resource.Id.view_editFleetVehicle_policyStatusList);
            
            // Clears the old rows first, because every group is added again below and would
            // otherwise appear twice.
            childContainer.RemoveAllViews();

            foreach(FleetVehicleSizeGroupViewModel sizeGroupViewModel in ViewModel.SizeGroupViewModels)
            {
                var rowContainer = new LinearLayout(this);
                rowContainer.Orientation = Orientation.Horizontal;

                // Set padding depending on screen resolution.
                int vertPad = DimensionHelper.ConvertDevicePixelsToPixels(12);
                int horiPad = DimensionHelper.ConvertDevicePixelsToPixels(16);
                rowContainer.SetPadding(horiPad, vertPad, horiPad, vertPad);
                
                var sizeText = new TextView(new ContextThemeWrapper(this, Resource.Style.Toolbox_Input_Text), null, 0);
                sizeText.Text = sizeGroupViewModel.TireSizesText;
                // Width 0 with weight 8 (out of 8 + 2) gives the size text 80% of the row width,
                // leaving 20% for the status.
                sizeText.LayoutParameters = new LinearLayout.LayoutParams(0, LinearLayout.LayoutParams.WrapContent, 8f);
                rowContainer.AddView(sizeText);

                var policyStatus = new TextView(new ContextThemeWrapper(this, Resource.Style.Toolbox_Details_Status), null, 0);
                policyStatus.Text = sizeGroupViewModel.PolicyStatusText;
                policyStatus.Gravity = GravityFlags.Right | GravityFlags.CenterVertical;
                // MatchParent height with CenterVertical keeps the status vertically centred
                // beside size text that wraps onto several lines.
                policyStatus.LayoutParameters = new LinearLayout.LayoutParams(0, LinearLayout.LayoutParams.MatchParent, 2f);
                rowContainer.AddView(policyStatus);

                var divider = new Android.Views.View(this);
                divider.SetBackgroundColor(Color.ParseColor("#C8C7CC"));
                // Spans the full width and is 1 dp high after conversion to pixels.
                var marginParams = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, DimensionHelper.ConvertDevicePixelsToPixels(1));
                divider.LayoutParameters = marginParams;

                childContainer.AddView(rowContainer);
                childContainer.AddView(divider);
            }
        }
        #endregion

        #region Style
        protected override void StyleView()
        {
            base.StyleView();

            // Style Section Header/Banners
            TextView sectionHeader = FindViewById<TextView>(Resource.Id.txt_editFleetVehicle_tab3title);
            // Both section headers get the same background and text colours from ToolboxColors.
            sectionHeader.SetBackgroundColor(Color.ParseColor(ToolboxColors.SectionBackground));
            sectionHeader.SetTextColor(Color.ParseColor(ToolboxColors.TextField));

            TextView policyHeader = FindViewById<TextView>(Resource.Id.txt_editFleetVehicle_policyheader);
            policyHeader.SetBackgroundColor(Color.ParseColor(ToolboxColors.SectionBackground));
            policyHeader.SetTextColor(Color.ParseColor(ToolboxColors.TextField));
        }
        #endregion

        private void TxtNumberOfUnits_FocusChange(object sender, View.FocusChangeEventArgs e)
        {
            // The count is committed only when the field loses focus and the filtered text parses
            // as an int. Empty text or a number above 2147483647 fails TryParse, and NoOfUnits
            // keeps its previous value.
            if(!e.HasFocus && int.TryParse(FormatterHelper.RemoveNonDecimalFormatter(txtNumberOfUnits.Value), out int noOfUnits))
            {
                ViewModel.NoOfUnits = noOfUnits;
            }
        }

        /// <summary>
        /// Every binding is added to one set and only takes effect at set.Apply(), so any new
        /// binding has to be added before that call.
        /// </summary>
        private void SetupBindings()
        {
            var set = this.CreateBindingSet<FleetVehicleDetailsActivity, FleetVehicleDetailsPageViewModel>();

            // === Motorized Unit Control ===
            PartialBindingMotorizedUnitToggleButton(set);

            // === Trailer Control ===
            PartialBindingTrailerToggleButton(set);


            // ===========================Tire Size =====================
            set.Bind(FindViewById<Button>(Resource.Id.btn_editFleetVehicle_addPermittedTires_addSizes)).To(vm => vm.AddTireSizesCommand);
            // The same button gets both the command above and its label text.
            set.Bind(FindViewById<Button>(Resource.Id.btn_editFleetVehicle_addPermittedTires_addSizes))
                .For(txtView => txtView.Text)
                .To(vm => vm.AddPermittedTireSizeText);

            set.Bind(FindViewById<TextView>(Resource.Id.txt_editFleetVehicle_tab3title))
                .For(txtView => txtView.Text)
                .To(vm => vm.AddPermittedTireSizeText);

            set.Bind(FindViewById<TextView>(Resource.Id.txt_editFleetVehicle_policyheader))
                .For(txtView => txtView.Text)
                .To(vm => vm.TireSizeAndPolicyStatusText);

            var txtNoSize = FindViewById<TextView>(Resource.Id.txt_editFleetVehicle_noSizesAdded);
            set.Bind(txtNoSize)
                .For(txtView => txtView.Text)
                .To(vm => vm.NoPermittedTirePrompt);

            // BooleanReverseValueConverter shows the "no sizes" prompt only while
            // HasSizeGroupModels is false.
            set.Bind(txtNoSize)
                .For(txtView => txtView.BindVisible())
                .To(vm => vm.HasSizeGroupModels)
                .WithConversion(new BooleanReverseValueConverter());

            // ==========================Vehicle Layout=============================
            BindVehicleLayoutControl(set);

            // ====================== Number of Axles ================================
            BindNumberOfAxlesControl(set);

            // ====================== Number of Wheels  ==============================
            BindNumberOfWheelsControl(set);

            // ====================== Vehicle Structure ==============================
            BindVehicleStructureControl(set);

            // ====================== Number of Units ================================
            BindNumberOfUnitsControl(set);

            set.Apply();
        }

        // Tractor switch
        private void PartialBindingTrailerToggleButton(MvvmCross.Binding.BindingContext.MvxFluentBindingDescriptionSet<Belvabex.ToolboxTouch.Droid.App.Activities.FleetVehicleDetailsActivity, Belvabex.Common.App.Core.ViewModels.FleetVehicleDetailsPageViewModel> set)
        {
            var isTrailerPicker = FindViewById<ToggleButton>(Resource.Id.tbtnEditVehicleTrailerUnit);

            // Checked is the inverse of IsTractor, while the motorized toggle binds IsTractor
            // directly, so the two buttons always show opposite states.
            set.Bind(isTrailerPicker)
              .For(btn => btn.Checked)
              .To(vm => vm.IsTractor)
              .WithConversion(new BooleanReverseValueConverter());

            // The button is enabled only when IsEditMode is false.
            set.Bind(isTrailerPicker)
                .For(btn => btn.Enabled)
                .To(vm => vm.IsEditMode)
                .WithConversion(new BooleanReverseValueConverter());
        }

        private void PartialBindingMotorizedUnitToggleButton(MvvmCross.Binding.BindingContext.MvxFluentBindingDescriptionSet<Belvabex.ToolboxTouch.Droid.App.Activities.FleetVehicleDetailsActivity, Belvabex.Common.App.Core.ViewModels.FleetVehicleDetailsPageViewModel> set)
        {
            var isMotorizedUnitPicker = FindViewById<ToggleButton>(Resource.Id.tbtnEditVehicleMotorizedUnit);

            set.Bind(isMotorizedUnitPicker)
              .For(btn => btn.Checked)
              .To(vm => vm.IsTractor);

            // The button is enabled only when IsEditMode is false, the same as the trailer toggle.
            set.Bind(isMotorizedUnitPicker)
                .For(btn => btn.Enabled)
                .To(vm => vm.IsEditMode)
                .WithConversion(new BooleanReverseValueConverter());
        }
        private void BindNumberOfUnitsControl(MvvmCross.Binding.BindingContext.MvxFluentBindingDescriptionSet<Belvabex.ToolboxTouch.Droid.App.Activities.FleetVehicleDetailsActivity, Belvabex.Common.App.Core.ViewModels.FleetVehicleDetailsPageViewModel> set)
        {
            var txtNumberOfUnits = FindViewById<InputLineItem_EditText>(Resource.Id.txt_editFleetVehicle_numberOfUnits);
            set.Bind(txtNumberOfUnits)
                .For(c => c.Label)
                .To(vm => vm.NumberOfUnitsText);

            // The same NoOfUnits value is also written by hand in OnCreate and pushed back from
            // TxtNumberOfUnits_FocusChange.
            set.Bind(txtNumberOfUnits)
                .For(c => c.Value)
                .To(vm => vm.NoOfUnits);

            // Uses the constant key, not a nameof expression like the other fields.
            set.Bind(txtNumberOfUnits)
                .For(c => c.Error)
                .To(vm => vm.Errors[NUMBEROFUNIT_VALIDATION_TAG]);

            set.Bind(txtNumberOfUnits)
                .For(c => c.Hint)
                .To(vm => vm.Hint);
        }
        
        private void BindVehicleStructureControl(MvvmCross.Binding.BindingContext.MvxFluentBindingDescriptionSet<Belvabex.ToolboxTouch.Droid.App.Activities.FleetVehicleDetailsActivity, Belvabex.Common.App.Core.ViewModels.FleetVehicleDetailsPageViewModel> set)
        {
            var txtVehicleStructure = FindViewById<InputLineItem_TextView_Validation>(Resource.Id.txt_editFleetVehicle_vehicleStructure);
            set.Bind(txtVehicleStructure)
                .For(c => c.Label)
                .To(vm => vm.VehicleStructureText);

            set.Bind(txtVehicleStructure)
                .For(c => c.Value)
                .To(vm => vm.VehicleStructureName);

            // nameof gives the key "VehicleStructureName".
            set.Bind(txtVehicleStructure)
                .For(c => c.Error)
                .To(vm => vm.Errors[nameof(FleetVehicleDetailsPageViewModel.VehicleStructureName)]);

            // The hint comes from ConfigurationType, while the wheels, axles and units fields take
            // theirs from Hint.
            set.Bind(txtVehicleStructure)
                .For(c => c.Hint)
                .To(vm => vm.ConfigurationType);

            set.Bind(txtVehicleStructure)
                .For(txt => txt.BindClick())
                .To(vm => vm.GoVehicleStructureSelectionCommand);

            // Clickable only when IsEditMode is false, the same rule used for the wheels, axles
            // and layout fields.
            set.Bind(txtVehicleStructure)
                .For(c => c.Clickable)
                .To(vm => vm.IsEditMode)
                .WithConversion(new BooleanReverseValueConverter());
        }

        private void BindNumberOfWheelsControl(MvvmCross.Binding.BindingContext.MvxFluentBindingDescriptionSet<Belvabex.ToolboxTouch.Droid.App.Activities.FleetVehicleDetailsActivity, Belvabex.Common.App.Core.ViewModels.FleetVehicleDetailsPageViewModel> set)
        {
            var txtNumberOfWheels = FindViewById<InputLineItem_TextView_Validation>(Resource.Id.txt_editFleetVehicle_numbersOfWheels);
            set.Bind(txtNumberOfWheels)
                .For(c => c.Label)
                .To(vm => vm.NumberOfWheelsText);

            set.Bind(txtNumberOfWheels)
                .For(c => c.Value)
                .To(vm => vm.WheelCountName);

            set.Bind(txtNumberOfWheels)
                .For(c => c.Error)
                .To(vm => vm.Errors[nameof(FleetVehicleDetailsPageViewModel.WheelCountName)]);

            set.Bind(txtNumberOfWheels)
                .For(c => c.Hint)
                .To(vm => vm.Hint);

            set.Bind(txtNumberOfWheels)
                .For(txt => txt.BindClick())
                .To(vm => vm.GoNumberOfWheelsSelectionCommand);

            set.Bind(txtNumberOfWheels)
                .For(c => c.Clickable)
                .To(vm => vm.IsEditMode)
                .WithConversion(new BooleanReverseValueConverter());
        }

        private void BindNumberOfAxlesControl(MvvmCross.Binding.BindingContext.MvxFluentBindingDescriptionSet<Belvabex.ToolboxTouch.Droid.App.Activities.FleetVehicleDetailsActivity, Belvabex.Common.App.Core.ViewModels.FleetVehicleDetailsPageViewModel> set)
        {
            // The resource id says chassis type, but the field shows the number of axles through
            // ChassisName.
            var txtNumberOfAxles = FindViewById<InputLineItem_TextView_Validation>(Resource.Id.txt_editFleetVehicle_chassisType);
            set.Bind(txtNumberOfAxles)
                .For(c => c.Label)
                .To(vm => vm.NumberOfAxlesText);

            set.Bind(txtNumberOfAxles)
                .For(c => c.Value)
                .To(vm => vm.ChassisName);

            // nameof keeps only the last identifier, so this key is "ChassisTypeName", not the
            // full dotted path.
            set.Bind(txtNumberOfAxles)
                .For(c => c.Error)
                .To(vm => vm.Errors[nameof(FleetVehicleDetailsPageViewModel.FleetVehicleType.ChassisTypeName)]);

            set.Bind(txtNumberOfAxles)
                .For(c => c.Hint)
                .To(vm => vm.Hint);

            set.Bind(txtNumberOfAxles)
                .For(txt => txt.BindClick())
                .To(vm => vm.GoNumberOfAxlesSelectionCommand);

            set.Bind(txtNumberOfAxles)
                .For(c => c.Clickable)
                .To(vm => vm.IsEditMode)
                .WithConversion(new BooleanReverseValueConverter());
        }

        private void BindVehicleLayoutControl(MvvmCross.Binding.BindingContext.MvxFluentBindingDescriptionSet<Belvabex.ToolboxTouch.Droid.App.Activities.FleetVehicleDetailsActivity, Belvabex.Common.App.Core.ViewModels.FleetVehicleDetailsPageViewModel> set)
        {
            var txtVehicleLayout = FindViewById<InputLineItem_TextView_Validation>(Resource.Id.txt_editFleetVehicle_vehicleLayout);
            set.Bind(txtVehicleLayout)
                .For(c => c.Label)
                .To(vm => vm.VehicleTypeText);

            set.Bind(txtVehicleLayout)
                .For(c => c.Value)
                .To(vm => vm.VehicleTypeName);

            set.Bind(txtVehicleLayout)
                .For(c => c.Error)
                .To(vm => vm.Errors[VEHICLELAYOUT_VALIDATION_TAG]);

            // The hint reuses the label text VehicleTypeText.
            set.Bind(txtVehicleLayout)
                .For(c => c.Hint)
                .To(vm => vm.VehicleTypeText);

            set.Bind(txtVehicleLayout)
                .For(txtView => txtView.BindClick())
                .To(vm => vm.GoVehicleTypeSelectionCommand);

            set.Bind(txtVehicleLayout)
                .For(c => c.Clickable)
                .To(vm => vm.IsEditMode)
                .WithConversion(new BooleanReverseValueConverter());

            // The control is created before OnImageRequest is subscribed, so vehicleContainer and
            // vehicleLayout exist when the first request arrives.
            CreateVehicleLayoutControl();
            ViewModel.OnImageRequest += SetVehicleLayoutControl;
        }

        public override bool DispatchTouchEvent(MotionEvent ev)
        {
            // Each touch event first clears focus from whatever view holds it and hides the soft
            // keyboard, then dispatches as usual. Clearing focus from the units field raises its
            // FocusChange, which commits the typed count.
            View v = CurrentFocus;
            if (v != null)
            {
                v.ClearFocus();
                InputMethodManager imm = (InputMethodManager)v.Context.GetSystemService(Context.InputMethodService);
                imm.HideSoftInputFromWindow(v.WindowToken, 0);
                
            }

            return base.DispatchTouchEvent(ev);
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            // The done action in this menu is handled as action_doneEditVehicle below.
            MenuInflater.Inflate(Resource.Menu.menu_addfleetvehicle, menu);

            return base.OnCreateOptionsMenu(menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                // Home is the toolbar's close icon and sends the user back through GoBackCommand.
                case Android.Resource.Id.Home:
                    ViewModel.GoBackCommand.Execute();
                    break;


                case Resource.Id.action_doneEditVehicle:
                    // Saving goes through the view model command; the activity does no validation
                    // of its own.
                    ViewModel.SaveFleetVehicleCommand.Execute();
                    break;
            }

            // The base handler is called for every item, including the two handled above.
            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// Public with an event-handler signature so it can subscribe to OnTableSizeChange and also
        /// be called directly from OnCreate. The list height is fitted through SizeHeightToFit each
        /// time the error list size changes.
        /// </summary>
        public void SizeTables(object sender, EventArgs e)
        {
            var listView = FindViewById<ListView>(Resource.Id.lst_editFleetVehicle_fittingTires);
            listView.SizeHeightToFit(0.75, 1);
        }

        #region Vehicle Layout Control
        // Called only once on initial load
        private void CreateVehicleLayoutControl()
        {
            vehicleContainer = FindViewById<LinearLayout>(Resource.Id.txt_editFleetVehicle_vehicleLayout_canvas_container);
            // The grid view is built with ApplicationContext and not attached here. It is added to
            // the container only when SetVehicleLayoutControl receives ClearAndReloadGraphic.
            vehicleLayout = new PortraitVehicleLayoutGridView(ViewModel.VehicleLayoutViewModel, ApplicationContext);
        }

        private void SetVehicleLayoutControl(object sender, FleetVehicleDetailsPageViewModel.ImageRequestType e)
        {
            // The layout graphic is always detached first, so a request for any type other than
            // ClearAndReloadGraphic leaves the container empty; detaching before re-adding also prevents adding a
            // view that already has a parent.
            vehicleContainer.RemoveView(vehicleLayout);

            if(e == FleetVehicleDetailsPageViewModel.ImageRequestType.ClearAndReloadGraphic)
            {
                vehicleContainer.AddView(vehicleLayout);
                // The container's minimum height is reset each time the graphic is re-attached.
                vehicleContainer.SetMinimumHeight(DimensionHelper.ConvertDevicePixelsToPixels(VehicleLayoutGraphicContainerHeight));

                // Rendering happens only after the view is back in the container.
                vehicleLayout.RenderLayout();
            }
        }
        #endregion
    }
}
