/*
 * Builds the Android screen for registering one or more tracked tires and binds every input row to
 * RegisterTrackedTireViewModel through MvvmCross fluent bindings. OnViewCreated sets up the
 * toolbar and then calls SetupBindings, which runs one Bind helper per row against a shared
 * binding set and applies it once at the end. OnCreateOptionsMenu builds its own binding set for
 * the save menu item. That set ties the item's enabled state and styled title to
 * CanSaveRegistrations, and tapping the item runs the save command. Back navigation from the
 * toolbar arrow or the IHandleBackNavigation hook hides the keyboard and runs GoBackCommand. When
 * several tires are being registered, the pending-tire list is shown, and its height is recomputed
 * by hand after each add.
 */
using System;
using System.Linq;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.Core.Widget;
using Belvabex.Common.App.Core;
using Belvabex.ToolboxTouch.App.Core.ViewModels;
using Belvabex.ToolboxTouch.Droid.App.Adapters.Tracker;
using Belvabex.ToolboxTouch.Droid.App.Bindings;
using Belvabex.ToolboxTouch.Droid.App.Converters;
using Belvabex.ToolboxTouch.Droid.App.ExtensionMethods;
using Belvabex.ToolboxTouch.Droid.App.Interfaces;
using Belvabex.ToolboxTouch.Droid.App.Views;
using MvvmCross;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Views;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

namespace Belvabex.ToolboxTouch.Droid.App.Fragments.Tracker
{
    /// <summary>
    /// Shown inside content_frame with no host view model type given, and added to the back stack.
    /// </summary>
    [MvxFragmentPresentation(null, Resource.Id.content_frame, true)]
    public class TrackerRegisterNewTireFragment : BaseFragment<RegisterTrackedTireViewModel>, IHandleBackNavigation
    {
        /// <summary>
        /// Set only in OnCreateOptionsMenu; stays null until the menu has been created.
        /// </summary>
        IMenuItem saveButton;

        /// <summary>
        /// Layout resource this fragment hands to its base class; the view ids looked up by the
        /// Bind helpers come from it.
        /// </summary>
        protected override int FragmentId => Resource.Layout.tracker_register_new_tire_fragment;

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            // The base call runs first, so the toolbar setup and bindings below work on the view
            // it has prepared.
            base.OnViewCreated(view, savedInstanceState);

            // Sets up the app bar from the inflated view before any bindings are made.
            this.RequestMenuCreationFromParent()
                .TrySetAppCompatToolBar(view)
                .TrySetSupportActionBarHomeBackArrow();

            SetupBindings(view);
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            // The menu must be inflated before btnSave can be found with FindItem below.
            inflater.Inflate(Resource.Menu.tracker_cell_edit_menu, menu);
            base.OnCreateOptionsMenu(menu, inflater);

            // To enable/disable the save menu button and change the color depedming on status
            saveButton = menu.FindItem(Resource.Id.btnSave);
            // A separate binding set is needed because the menu item only exists once this method
            // runs; it is applied on its own, apart from the set in SetupBindings.
            var set = this.CreateBindingSet<TrackerRegisterNewTireFragment, RegisterTrackedTireViewModel>();
            set.Bind(saveButton)
                .For(item => item.IsEnabled)
                .To(vm => vm.CanSaveRegistrations);
            // Both SpannableString titles are built once, here, from the current SaveLabel; the
            // converter then picks the first when CanSaveRegistrations is true and the second when
            // it is false. A later change to SaveLabel is not picked up by this binding.
            set.Bind(saveButton)
                .For(v => v.BindMenuTitle())
                .To(vm => vm.CanSaveRegistrations)
                .WithDictionaryConversion(
                    DictionaryConversionHelper.ForBool<SpannableString>(
                        Helper.DimensionHelper.GetMenuItemTitle(ViewModel.SaveLabel, true),
                        Helper.DimensionHelper.GetMenuItemTitle(ViewModel.SaveLabel, false)));

            // Without Apply, neither the enabled state nor the title would follow
            // CanSaveRegistrations.
            set.Apply();
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // Only btnSave is handled here; any other item goes straight to the base
            // implementation.
            switch (item.ItemId)
            {
                // Save button
                case Resource.Id.btnSave:
                    // Runs the view model's save with no parameter; the item's enabled binding
                    // reflects CanSaveRegistrations.
                    ViewModel.SaveNewTireCommand.Execute();
                    break;
            }

            // The base result is returned even after a save, so this method does not itself mark
            // the event as consumed.
            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// Shared entry point for the toolbar's navigation click and the back-navigation interface.
        /// The keyboard is hidden first, so it does not stay open over the screen that is shown
        /// next.
        /// </summary>
        public void HandleOnBackPressed()
        {
            HideKeyboard();
            // GoBackCommand is given a null parameter.
            ViewModel.GoBackCommand.Execute(null);
        }

        private void SetupBindings(View view)
        {
            // Every Bind helper below adds its descriptions to this one set; none of them takes
            // effect until Apply runs at the end of this method.
            var set = this.CreateBindingSet<TrackerRegisterNewTireFragment, RegisterTrackedTireViewModel>();

            BindToolbar(view, set);
            BindLocation(view, set);
            BindTireId(view, set);
            BindPurchaseType(view, set);
            BindCasing(view, set);
            BindDotAge(view, set);
            BindRtd1(view, set);
            BindRtd2(view, set);
            BindRetread(view, set);
            BindRetreadTimes(view, set);
            BindRetreadProduct(view, set);
            BindRetreadDot(view, set);
            BindAddRegistration(view, set);
            BindRegisteredItemList(view, set);

            // Whenever the view model raises OnTireEdit, the content scrolls back to the top and
            // focus moves off the last input box.
            ViewModel.OnTireEdit += (_, __) => ScrollToTopOfView();

            // Every binding added by the helpers above becomes live here.
            set.Apply(); // Set Binding
        }
        
        /// <summary>
        /// Each time the user opens the Edit Tire page, the screen will be scrolled to the top
        /// </summary>
        private void ScrollToTopOfView()
        {
            // Scroll to the top of the page
            View.FindViewById<ScrollView>(Resource.Id.svContent)?.SmoothScrollTo(0, 0);

            // Clear focus from the last input box
            View.FindViewById<LinearLayout>(Resource.Id.llResult)?.RequestFocus();
        }

        /// <summary>
        /// Sends the toolbar's navigation click through HandleOnBackPressed, so the arrow behaves
        /// the same as system back, and binds the title text.
        /// </summary>
        private void BindToolbar(View view, MvxFluentBindingDescriptionSet<TrackerRegisterNewTireFragment, RegisterTrackedTireViewModel> bindingSet)
        {
            var toolbar = view.FindViewById<Toolbar>(Resource.Id.toolbar);
            toolbar.NavigationClick += (s, e) => HandleOnBackPressed();

            var txtTitle = view.FindViewById<TextView>(Resource.Id.txtTitle);

            bindingSet.Bind(txtTitle).For(control => control.Text).To(vm => vm.RegisterTireLabel);
        }

        /// <summary>
        /// The add button's text, click command and visibility all come from the view model. The
        /// llTiresToRegister container follows the same IsRegisteringMultipleTires flag, so the
        /// button and the pending list appear or disappear together.
        /// </summary>
        private void BindAddRegistration(View view, MvxFluentBindingDescriptionSet<TrackerRegisterNewTireFragment, RegisterTrackedTireViewModel> bindingSet)
        {
            var addRegistrationLabel = view.FindViewById<Button>(Resource.Id.flAddRegistration);

            bindingSet.Bind(addRegistrationLabel).For(control => control.BindText()).To(vm => vm.AddToRegistrationButtonText);
            bindingSet.Bind(addRegistrationLabel).For(control => control.BindClick()).To(vm => vm.AddNewTireIDCommand);

            // A new BoolToVisibilityConverter instance is passed with a null converter parameter.
            bindingSet.Bind(addRegistrationLabel).For(control => control.Visibility).To(vm => vm.IsRegisteringMultipleTires).WithConversion(new BoolToVisibilityConverter(), null);

            bindingSet.Bind(view.FindViewById<View>(Resource.Id.llTiresToRegister)).For(control => control.Visibility).To(vm => vm.IsRegisteringMultipleTires).WithConversion(new BoolToVisibilityConverter(), null);

            // In order to resize the fheader list and let it show ALL the items
            addRegistrationLabel.Click += (s, e) =>
            {
                // This plain Click handler runs alongside the bound AddNewTireIDCommand. It
                // recomputes the list height from the adapter's items at the moment of the click,
                // then hides the keyboard.
                UpdateListHeight();
                HideKeyboard();
            };
        }

        /// <summary>
        /// The retread DOT row is editable only while IsRetread is true. It shows
        /// RetreadDotAgeError as its error, and its input is capped at 4 characters by a fixed
        /// length filter instead of a bound maximum.
        /// </summary>
        private void BindRetreadDot(View view, MvxFluentBindingDescriptionSet<TrackerRegisterNewTireFragment, RegisterTrackedTireViewModel> bindingSet)
        {
            var llRetreadDot = view.FindViewById<InputLineItem_EditText>(Resource.Id.llRetreadDot);
            bindingSet.Bind(llRetreadDot).For(lineItem => lineItem.Label).To(vm => vm.RetreadDotLabel);
            bindingSet.Bind(llRetreadDot).For(lineItem => lineItem.Value).To(vm => vm.RetreadDotAge);
            bindingSet.Bind(llRetreadDot).For(control => control.IsEnabled).To(vm => vm.IsRetread);
            bindingSet.Bind(llRetreadDot).For(control => control.Error).To(vm => vm.RetreadDotAgeError);
            bindingSet.Bind(llRetreadDot).For(lineItem => lineItem.Hint).To(vm => vm.DotAgePlaceholder);
            // length of DotAgePlaceholder/MaxDotAgeLength is hardcoded to 4, otherwise binding to MaxDotAgeLength wont work
            llRetreadDot.ValueSetFilters(new IInputFilter[] { new InputFilterLengthFilter(4) });
        }

        /// <summary>
        /// The row shows the selected retread product's name through a nested path, and tapping it
        /// runs SelectRetreadProductCommand. The label text is reused as the hint, and the row is
        /// enabled only when IsRetread is true.
        /// </summary>
        private void BindRetreadProduct(View view, MvxFluentBindingDescriptionSet<TrackerRegisterNewTireFragment, RegisterTrackedTireViewModel> bindingSet)
        {
            var llRetreadProduct = view.FindViewById<InputLineItem_TextView>(Resource.Id.llRetreadProduct);
            bindingSet.Bind(llRetreadProduct).For(lineItem => lineItem.Label).To(vm => vm.RetreadProductLabel);
            bindingSet.Bind(llRetreadProduct).For(lineItem => lineItem.Hint).To(vm => vm.RetreadProductLabel);
            bindingSet.Bind(llRetreadProduct).For(lineItem => lineItem.Value).To(vm => vm.SelectedFleetRetreadProduct.ProductName);
            bindingSet.Bind(llRetreadProduct).For(control => control.BindClick()).To(vm => vm.SelectRetreadProductCommand);
            bindingSet.Bind(llRetreadProduct).For(control => control.IsEnabled).To(vm => vm.IsRetread);
        }

        /// <summary>
        /// The times-retreaded value is bound to TimesRetreaded without a converter, and the row is
        /// enabled only when IsRetread is true.
        /// </summary>
        private void BindRetreadTimes(View view, MvxFluentBindingDescriptionSet<TrackerRegisterNewTireFragment, RegisterTrackedTireViewModel> bindingSet)
        {
            var llTimesRetreaded = view.FindViewById<InputLineItem_EditText>(Resource.Id.llTimesRetreaded);
            bindingSet.Bind(llTimesRetreaded).For(lineItem => lineItem.Label).To(vm => vm.RetreadTimesLabel);
            bindingSet.Bind(llTimesRetreaded).For(lineItem => lineItem.Value).To(vm => vm.TimesRetreaded);
            bindingSet.Bind(llTimesRetreaded).For(control => control.IsEnabled).To(vm => vm.IsRetread);
            bindingSet.Bind(llTimesRetreaded).For(lineItem => lineItem.Hint).To(vm => vm.RetreadTimesPlaceholder);
        }

        /// <summary>
        /// The Checked state drives IsRetread, which in turn enables or disables the times, product
        /// and retread DOT rows bound above.
        /// </summary>
        private void BindRetread(View view, MvxFluentBindingDescriptionSet<TrackerRegisterNewTireFragment, RegisterTrackedTireViewModel> bindingSet)
        {
            var llRetread = view.FindViewById<InputLineItem_CheckBox>(Resource.Id.llRetread);
            bindingSet.Bind(llRetread).For(lineItem => lineItem.Label).To(vm => vm.RetreadLabel);
            bindingSet.Bind(llRetread).For(lineItem => lineItem.Checked).To(vm => vm.IsRetread);
        }

        /// <summary>
        /// Gives the pending-tire list a fixed height large enough to show every row at once. It
        /// inflates and measures each row, sums their heights, and adds 500 px of slack. For
        /// example, 3 rows measuring 120 px each give 360 + 500 = 860 px. If the list has no
        /// adapter yet, nothing changes.
        /// </summary>
        private void UpdateListHeight()
        {
            // The list is looked up through the activity's view hierarchy rather than the
            // fragment's view.
            var lvTiresToRegister = Activity.FindViewById<MvxListView>(Resource.Id.lvTiresToRegister);
            var adapter = lvTiresToRegister.Adapter;
            if (adapter == null)
                return;

            int totalHeight = 0;
            // Rows are measured at most as wide as the list's current width; the list has a width
            // of 0 before it has been laid out.
            int widthSpec = Android.Views.View.MeasureSpec.MakeMeasureSpec(lvTiresToRegister.Width, MeasureSpecMode.AtMost);
            for (int i = 0; i < adapter.Count; i++)
            {
                // Passing null as the convert view makes the adapter build a new row view for each
                // position, just for measuring.
                var listItem = adapter.GetView(i, null, lvTiresToRegister);
                listItem.Measure(widthSpec, -1);
                totalHeight += listItem.MeasuredHeight;
            }

            var layoutParams = lvTiresToRegister.LayoutParameters;
            // The 500 px margin is added on top of the measured total.
            layoutParams.Height = totalHeight + 500;
            lvTiresToRegister.LayoutParameters = layoutParams;
            // Assigning the parameters back and requesting layout makes the new height take
            // effect.
            lvTiresToRegister.RequestLayout();
        }

        /// <summary>
        /// The first tread depth is a double shown as text through the user-culture converter. The
        /// keyboard type follows TreadDepthUnit, and the row also receives UserCultureInfo for its
        /// own number handling.
        /// </summary>
        private void BindRtd1(View view, MvxFluentBindingDescriptionSet<TrackerRegisterNewTireFragment, RegisterTrackedTireViewModel> bindingSet)
        {
            var llRTD1 = view.FindViewById<InputLineItem_EditText>(Resource.Id.llRTD1);
            bindingSet.Bind(llRTD1).For(lineItem => lineItem.Label).To(vm => vm.Rtd1Label);
            bindingSet.Bind(llRTD1).For(lineItem => lineItem.Value).To(vm => vm.CurrentStockRTD1).WithConversion<DoubleToStringUserCultureConverter>();
            bindingSet.Bind(llRTD1).For(lineItem => lineItem.Hint).To(vm => vm.RtdPlaceholder);
            bindingSet.Bind(llRTD1).For(lineItem => lineItem.InputTypeFlag).To(vm => vm.TreadDepthUnit).WithConversion<TreadDepthUnitKeyboardConverter>();
            bindingSet.Bind(llRTD1).For(lineItem => lineItem.CultureInfo).To(vm => vm.UserCultureInfo);
        }

        /// <summary>
        /// Mirrors BindRtd1 for the second tread depth, bound to CurrentStockRTD2; changes to one
        /// of these two helpers usually belong in both.
        /// </summary>
        private void BindRtd2(View view, MvxFluentBindingDescriptionSet<TrackerRegisterNewTireFragment, RegisterTrackedTireViewModel> bindingSet)
        {
            var llRTD2 = view.FindViewById<InputLineItem_EditText>(Resource.Id.llRTD2);
            bindingSet.Bind(llRTD2).For(lineItem => lineItem.Label).To(vm => vm.Rtd2Label);
            bindingSet.Bind(llRTD2).For(lineItem => lineItem.Value).To(vm => vm.CurrentStockRTD2).WithConversion<DoubleToStringUserCultureConverter>();
            bindingSet.Bind(llRTD2).For(lineItem => lineItem.Hint).To(vm => vm.RtdPlaceholder);
            bindingSet.Bind(llRTD2).For(lineItem => lineItem.InputTypeFlag).To(vm => vm.TreadDepthUnit).WithConversion<TreadDepthUnitKeyboardConverter>();
            bindingSet.Bind(llRTD2).For(lineItem => lineItem.CultureInfo).To(vm => vm.UserCultureInfo);
        }

        /// <summary>
        /// The casing row shows the selected new tire's product name through a nested path, and
        /// tapping it runs SelectCasingCommand; the label text is reused as the hint.
        /// </summary>
        private void BindCasing(View view, MvxFluentBindingDescriptionSet<TrackerRegisterNewTireFragment, RegisterTrackedTireViewModel> bindingSet)
        {
            var casing = view.FindViewById<InputLineItem_TextView>(Resource.Id.llCasing);
            bindingSet.Bind(casing).For(item => item.Label).To(vm => vm.CasingLabel);
            bindingSet.Bind(casing).For(item => item.Hint).To(vm => vm.CasingLabel);
            bindingSet.Bind(casing).For(item => item.Value).To(vm => vm.SelectedFleetNewTire.ProductName);
            bindingSet.Bind(casing).For(control => control.BindClick()).To(vm => vm.SelectCasingCommand);
        }

        /// <summary>
        /// The DOT age row binds its value, error and hint, and uses the same fixed 4-character
        /// limit as the retread DOT row.
        /// </summary>
        private void BindDotAge(View view, MvxFluentBindingDescriptionSet<TrackerRegisterNewTireFragment, RegisterTrackedTireViewModel> bindingSet)
        {
            var inputLineItemDotAge = view.FindViewById<InputLineItem_EditText>(Resource.Id.llDotAge);
            bindingSet.Bind(inputLineItemDotAge).For(lineItem => lineItem.Label).To(vm => vm.DotAgeLabel);
            bindingSet.Bind(inputLineItemDotAge).For(lineItem => lineItem.Value).To(vm => vm.DotAge);
            bindingSet.Bind(inputLineItemDotAge).For(lineItem => lineItem.Error).To(vm => vm.DotAgeError);
            bindingSet.Bind(inputLineItemDotAge).For(lineItem => lineItem.Hint).To(vm => vm.DotAgePlaceholder);
            // length of DotAgePlaceholder/MaxDotAgeLength is hardcoded to 4, otherwise binding to MaxDotAgeLength wont work
            inputLineItemDotAge.ValueSetFilters(
                new IInputFilter[] { new InputFilterLengthFilter(4) }
            );
        }

        /// <summary>
        /// The purchase type spinner gets its items from PurchaseCategories. The existing mileage
        /// and hours rows are visible only while IsPurchaseCategoryUsed is true.
        /// </summary>
        private void BindPurchaseType(View view, MvxFluentBindingDescriptionSet<TrackerRegisterNewTireFragment, RegisterTrackedTireViewModel> bindingSet)
        {
            var inputLineItemPurchased = view.FindViewById<InputLineItem_MvxSpinner>(Resource.Id.llPurchased);
            bindingSet.Bind(inputLineItemPurchased).For(item => item.Label).To(vm => vm.PurchaseTypeLabel);
            bindingSet.Bind(inputLineItemPurchased).For(item => item.ItemsSource).To(vm => vm.PurchaseCategories);
            // The selected item is bound on the inner Spinner rather than on the wrapper row.
            bindingSet.Bind(inputLineItemPurchased.Spinner).For(control => control.BindSelectedItem()).To(vm => vm.SelectedPurchaseCategory);

            var inputLineItemExistingMilage = view.FindViewById<InputLineItem_EditText>(Resource.Id.llPurchasedKm);
            bindingSet.Bind(inputLineItemExistingMilage).For(item => item.Label).To(vm => vm.ExistingMileageLabel);
            bindingSet.Bind(inputLineItemExistingMilage).For(item => item.Hint).To(vm => vm.ExistingMileageLabel);
            bindingSet.Bind(inputLineItemExistingMilage).For(item => item.Value).To(vm => vm.ExistingMileage);
            bindingSet.Bind(inputLineItemExistingMilage).For(v => v.Visibility).To(vm => vm.IsPurchaseCategoryUsed).WithConversion<BoolToVisibilityConverter>();

            var inputLineItemExistingHours = view.FindViewById<InputLineItem_EditText>(Resource.Id.llPurchasedHrs);
            bindingSet.Bind(inputLineItemExistingHours).For(item => item.Label).To(vm => vm.ExistingHoursLabel);
            bindingSet.Bind(inputLineItemExistingHours).For(item => item.Hint).To(vm => vm.ExistingHoursLabel);
            bindingSet.Bind(inputLineItemExistingHours).For(item => item.Value).To(vm => vm.ExistingHours);
            bindingSet.Bind(inputLineItemExistingHours).For(v => v.Visibility).To(vm => vm.IsPurchaseCategoryUsed).WithConversion<BoolToVisibilityConverter>();
        }

        /// <summary>
        /// The tire ID row reuses its label as the hint and shows TireIdError. Its icon is visible
        /// only when UseQRCode is true, and tapping the icon runs ScanCommand.
        /// </summary>
        private void BindTireId(View view, MvxFluentBindingDescriptionSet<TrackerRegisterNewTireFragment, RegisterTrackedTireViewModel> bindingSet)
        {
            var inputLineItemTireId = view.FindViewById<InputLineItem_EditText>(Resource.Id.llTireID);
            bindingSet.Bind(inputLineItemTireId).For(lineItem => lineItem.Label).To(vm => vm.TireIdLabel);
            bindingSet.Bind(inputLineItemTireId).For(lineItem => lineItem.Hint).To(vm => vm.TireIdLabel);
            bindingSet.Bind(inputLineItemTireId).For(lineItem => lineItem.Value).To(vm => vm.TireId);

            bindingSet.Bind(inputLineItemTireId.Icon).For(icon => icon.Visibility).To(vm => vm.UseQRCode).WithConversion<BoolToVisibilityConverter>();
            bindingSet.Bind(inputLineItemTireId.Icon).For(icon => icon.BindClick()).To(vm => vm.ScanCommand);

            bindingSet.Bind(inputLineItemTireId).For(lineItem => lineItem.Error).To(vm => vm.TireIdError);

            // Besides the two-way Value binding, every text change also passes the current text to
            // OnTireIdChanged. The sender is cast to EditText to read that text.
            inputLineItemTireId.ValueTextChanged += async (s, e) => await ViewModel.OnTireIdChanged(((EditText)s).Text);
        }

        /// <summary>
        /// The location row shows the selected depot's DisplayName, and tapping it runs
        /// SelectDepotCommand; the label text is reused as the hint.
        /// </summary>
        private void BindLocation(View view, MvxFluentBindingDescriptionSet<TrackerRegisterNewTireFragment, RegisterTrackedTireViewModel> bindingSet)
        {
            var inputLineItemLocation = view.FindViewById<InputLineItem_TextView>(Resource.Id.llLocation);
            bindingSet.Bind(inputLineItemLocation).For(item => item.Label).To(vm => vm.DepotLabel);
            bindingSet.Bind(inputLineItemLocation).For(item => item.Hint).To(vm => vm.DepotLabel);
            bindingSet.Bind(inputLineItemLocation).For(item => item.Value).To(vm => vm.SelectedDepot.DisplayName);
            bindingSet.Bind(inputLineItemLocation).For(control => control.BindClick()).To(vm => vm.SelectDepotCommand);
        }

        /// <summary>
        /// The header is shown only when HasNewTires is true. The list gets its row template and a
        /// TrackerRegistrationListViewAdapter built on this fragment's binding context.
        /// </summary>
        private void BindRegisteredItemList(View view, MvxFluentBindingDescriptionSet<TrackerRegisterNewTireFragment, RegisterTrackedTireViewModel> bindingSet)
        {
            var llTiresToRegisterHeaderText = view.FindViewById<TextView>(Resource.Id.tvTiresToRegister);
            bindingSet.Bind(llTiresToRegisterHeaderText).For(control => control.Visibility).To(vm => vm.HasNewTires).WithConversion<BoolToVisibilityConverter>();
            bindingSet.Bind(llTiresToRegisterHeaderText).For(control => control.Text).To(vm => vm.TiresToRegisterHeaderText);

            var lvTiresToRegister = view.FindViewById<MvxListView>(Resource.Id.lvTiresToRegister);
            lvTiresToRegister.ItemTemplateId = Resource.Layout.tracker_register_new_tire_registration_list_item;
            lvTiresToRegister.Adapter = new TrackerRegistrationListViewAdapter(Context, (IMvxAndroidBindingContext)BindingContext);
            // ItemsSource is assigned once instead of bound, so if the view model later replaces
            // the TiresToRegister instance, the list keeps the collection it was given here.
            lvTiresToRegister.ItemsSource = ViewModel.TiresToRegister;

            bindingSet.Bind(lvTiresToRegister).For(control => control.Visibility).To(vm => vm.IsRegisteringMultipleTires).WithConversion(new BoolToVisibilityConverter(), null);
            // Tapping a pending row runs TrackedTireSelectedCommand with that row's item.
            bindingSet.Bind(lvTiresToRegister).For(control => control.ItemClick).To(vm => vm.TrackedTireSelectedCommand);
        }
    }
}
