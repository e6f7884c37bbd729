/*
 * Shows a non-cancelable dialog that edits the view model's tire data: a read-only current id, a
 * unique id with an optional scan icon, casing selection, DOT age, a retread checkbox and three
 * retread fields. OnCreateView inflates the layout, wires the toolbar and sets the initial save
 * state, and OnViewCreated then builds every data binding in one set and applies it. OnResume
 * subscribes to the view model's PropertyChanged so the toolbar save item follows IsValidForSave.
 * Saving and going back both run view model commands, and the toolbar's menu clicks are sent
 * through OnOptionsItemSelected.
 */
using System;
using System.ComponentModel;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using AndroidX.AppCompat.Widget;
using Belvabex.ToolboxTouch.App.Core.ViewModels.Tracker.ConvertToKnownTire;
using Belvabex.ToolboxTouch.Droid.App.Converters;
using Belvabex.ToolboxTouch.Droid.App.ExtensionMethods;
using Belvabex.ToolboxTouch.Droid.App.Helper;
using Belvabex.ToolboxTouch.Droid.App.Interfaces;
using Belvabex.ToolboxTouch.Droid.App.Views;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.Platforms.Android.Views.Fragments;

namespace Belvabex.ToolboxTouch.Droid.App.Fragments.Tracker
{
    /// <summary>
    /// Makes the MvvmCross presenter show this view model as a dialog fragment instead of a regular
    /// fragment.
    /// </summary>
    [MvxDialogFragmentPresentation]
    public class TrackerConvertToKnownTireFragment : MvxDialogFragment<ConvertToKnownTireViewModel>, IHandleBackNavigation
    {
        /// <summary>
        /// Toolbar save menu item, found in BindToolbar; it stays null until then, so
        /// UpdateSaveButton uses null-conditional calls.
        /// </summary>
        private IMenuItem saveButton;
        /// <summary>
        /// Created in SetupBindings; every Bind method below adds to it, so they may only run after
        /// it is created and before Apply.
        /// </summary>
        private MvxFluentBindingDescriptionSet<TrackerConvertToKnownTireFragment, ConvertToKnownTireViewModel> bindingSet;

        /// <summary>
        /// Parameterless constructor that Android needs to re-create the fragment.
        /// </summary>
        public TrackerConvertToKnownTireFragment()
        {
        }

        /// <summary>
        /// JNI constructor the Xamarin runtime uses to wrap an existing Java instance.
        /// </summary>
        protected TrackerConvertToKnownTireFragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            // Inflates the layout through MvvmCross so bindings can attach to its views later in
            // OnViewCreated.
            var view = this.BindingInflate(Resource.Layout.fragment_tracker_converttoknowntire, null);
            HasOptionsMenu = true;
            SetMenuVisibility(true);
            // With Cancelable off, system cancel gestures cannot dismiss the dialog, so leaving
            // goes through HandleOnBackPressed and GoBackCommand.
            Cancelable = false;
            BindToolbar(view);
            // Runs after BindToolbar has found saveButton, so the item starts with the view
            // model's current IsValidForSave state.
            UpdateSaveButton();

            return view;
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            SetupBindings(view);
        }

        /// <summary>
        /// Also called directly by the toolbar's MenuItemClick, because the menu is inflated into
        /// this fragment's own toolbar. Only the save item is handled and returns true; any other
        /// id returns false.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Resource.Id.nav_toolbar_item_save:
                    ViewModel.SaveCommand.ExecuteAsync();
                    return true;

                default:
                    return false;
            }
        }

        public override void OnResume()
        {
            base.OnResume();

            // Removing before adding keeps at most one subscription of this handler, however many
            // times OnResume runs.
            ViewModel.PropertyChanged -= SaveCanExecuteChanged;
            ViewModel.PropertyChanged += SaveCanExecuteChanged;
        }

        private void SaveCanExecuteChanged(object sender, PropertyChangedEventArgs e)
        {
            // Ignores every other property change, so the menu item is only refreshed when save
            // validity may have changed.
            if (e.PropertyName == nameof(ConvertToKnownTireViewModel.IsValidForSave))
            {
                UpdateSaveButton();
            }
        }

        /// <summary>
        /// Enabled state and title both come from IsValidForSave. For example, when it turns false
        /// the item is disabled and the helper receives the label together with false to build the
        /// title.
        /// </summary>
        private void UpdateSaveButton()
        {
            saveButton?.SetEnabled(ViewModel.IsValidForSave);
            saveButton?.SetTitle(DimensionHelper.GetMenuItemTitle(ViewModel.SaveButtonLabel, ViewModel.IsValidForSave));
        }

        /// <summary>
        /// Reached from the toolbar navigation icon and from any caller using
        /// IHandleBackNavigation; the keyboard is hidden before the view model navigates away.
        /// </summary>
        public async void HandleOnBackPressed()
        {
            Activity.HideKeyboard();
            await ViewModel.GoBackCommand.ExecuteAsync();
        }

        private void SetupBindings(View view)
        {
            // Every Bind method adds its bindings to this set, and none take effect until Apply is
            // called at the end.
            bindingSet = this.CreateBindingSet<TrackerConvertToKnownTireFragment, ConvertToKnownTireViewModel>();

            BindCurrentId(view);
            BindUniqueId(view);
            BindCasing(view);
            BindDotAge(view);
            BindRetread(view);
            BindRetreadTimes(view);
            BindRetreadProduct(view);
            BindRetreadDot(view);

            bindingSet.Apply();
        }

        private void BindToolbar(View view)
        {
            var toolbar = view.FindViewById<Toolbar>(Resource.Id.trackerconverttoknowntire_toolbar);
            toolbar.InflateMenu(Resource.Menu.create_or_edit_menu);
            toolbar.SetNavigationIcon(Resource.Drawable.nav_ic_back);
            toolbar.NavigationClick += (s, e) => HandleOnBackPressed();
            // Forwards toolbar menu clicks to OnOptionsItemSelected; its boolean result is not
            // used here.
            toolbar.MenuItemClick += (s, e) => OnOptionsItemSelected(e.Item);

            saveButton = toolbar.Menu.FindItem(Resource.Id.nav_toolbar_item_save);
        }

        private void BindCurrentId(View view)
        {
            var lineItem = view.FindViewById<InputLineItem_TextView>(Resource.Id.trackerconverttoknowntire_current_id);

            bindingSet.Bind<InputLineItem_TextView>(lineItem)
                      .For(c => c.Label)
                      .To(vm => vm.CurrentIdLabel);

            bindingSet.Bind<InputLineItem_TextView>(lineItem)
                      .For(c => c.Value)
                      .To(vm => vm.CurrentId);
        }
        private void BindUniqueId(View view)
        {
            var lineItem = view.FindViewById<InputLineItem_EditText>(Resource.Id.trackerconverttoknowntire_unique_id);

            bindingSet.Bind<InputLineItem_EditText>(lineItem)
                      .For(c => c.Label)
                      .To(vm => vm.UniqueIdLabel);

            bindingSet.Bind<InputLineItem_EditText>(lineItem)
                      .For(c => c.Hint)
                      .To(vm => vm.UniqueIdLabel);

            bindingSet.Bind<InputLineItem_EditText>(lineItem)
                      .For(c => c.Value)
                      .To(vm => vm.UniqueId);

            // The scan icon is shown or hidden from UseQrCode through the converter, and tapping
            // it runs ScanCommand.
            bindingSet.Bind(lineItem.Icon)
                     .For(i => i.Visibility)
                     .To(vm => vm.UseQrCode)
                     .WithConversion<BoolToVisibilityConverter>();

            bindingSet.Bind(lineItem.Icon)
                     .For(i => i.BindClick())
                     .To(vm => vm.ScanCommand);
        }

        private void BindCasing(View view)
        {
            var lineItem = view.FindViewById<InputLineItem_TextView>(Resource.Id.trackerconverttoknowntire_casing_id);

            bindingSet.Bind<InputLineItem_TextView>(lineItem)
                      .For(c => c.Label)
                      .To(vm => vm.CasingLabel);

            bindingSet.Bind<InputLineItem_TextView>(lineItem)
                      .For(c => c.Hint)
                      .To(vm => vm.CasingLabel);

            // The row displays the selected casing's product name, and tapping the row runs
            // SelectCasingCommand to pick it, rather than accepting typed input.
            bindingSet.Bind<InputLineItem_TextView>(lineItem)
                      .For(c => c.Value)
                      .To(vm => vm.Casing.ProductName);

            bindingSet.Bind<InputLineItem_TextView>(lineItem)
                      .For(c => c.BindClick())
                      .To(vm => vm.SelectCasingCommand);
        }

        private void BindDotAge(View view)
        {
            var lineItem = view.FindViewById<InputLineItem_EditText>(Resource.Id.trackerconverttoknowntire_dot_age);

            bindingSet.Bind<InputLineItem_EditText>(lineItem)
                      .For(c => c.Label)
                      .To(vm => vm.DotAgeLabel);

            bindingSet.Bind<InputLineItem_EditText>(lineItem)
                      .For(c => c.Value)
                      .To(vm => vm.DotAge);

            // Shows the view model's validation message for the DOT age on this row.
            bindingSet.Bind<InputLineItem_EditText>(lineItem)
                      .For(c => c.Error)
                      .To(vm => vm.DotAgeError);

            // Limits typed input to 4 characters; a fifth typed character is rejected by the
            // filter.
            lineItem.ValueSetFilters(new IInputFilter[] { new InputFilterLengthFilter(4) });
        }

        private void BindRetread(View view)
        {
            var lineItem = view.FindViewById<InputLineItem_CheckBox>(Resource.Id.trackerconverttoknowntire_retread);

            bindingSet.Bind<InputLineItem_CheckBox>(lineItem)
                      .For(c => c.Label)
                      .To(vm => vm.RetreadLabel);

            // IsRetread also drives IsEnabled on the retread times, product and DOT rows, so
            // unchecking this box disables all three.
            bindingSet.Bind<InputLineItem_CheckBox>(lineItem)
                      .For(c => c.Checked)
                      .To(vm => vm.IsRetread);
        }

        private void BindRetreadTimes(View view)
        {
            var lineItem = view.FindViewById<InputLineItem_EditText>(Resource.Id.trackerconverttoknowntire_retread_times);

            bindingSet.Bind<InputLineItem_EditText>(lineItem)
                      .For(c => c.Label)
                      .To(vm => vm.RetreadTimesLabel);

            bindingSet.Bind<InputLineItem_EditText>(lineItem)
                      .For(c => c.Value)
                      .To(vm => vm.TimesRetreaded);

            // Disabled unless IsRetread is true.
            bindingSet.Bind<InputLineItem_EditText>(lineItem)
                      .For(c => c.IsEnabled)
                      .To(vm => vm.IsRetread);
        }

        private void BindRetreadProduct(View view)
        {
            var lineItem = view.FindViewById<InputLineItem_TextView>(Resource.Id.trackerconverttoknowntire_retread_product);

            bindingSet.Bind<InputLineItem_TextView>(lineItem)
                      .For(c => c.Label)
                      .To(vm => vm.RetreadProductLabel);

            bindingSet.Bind<InputLineItem_TextView>(lineItem)
                      .For(c => c.Hint)
                      .To(vm => vm.RetreadProductLabel);

            // As with casing, the value is the selected product's name, set through
            // SelectRetreadProductCommand.
            bindingSet.Bind<InputLineItem_TextView>(lineItem)
                      .For(c => c.Value)
                      .To(vm => vm.RetreadProduct.ProductName);

            bindingSet.Bind<InputLineItem_TextView>(lineItem)
                      .For(c => c.BindClick())
                      .To(vm => vm.SelectRetreadProductCommand);

            // The row cannot be tapped for selection while IsRetread is false.
            bindingSet.Bind<InputLineItem_TextView>(lineItem)
                      .For(c => c.IsEnabled)
                      .To(vm => vm.IsRetread);
        }

        private void BindRetreadDot(View view)
        {
            var lineItem = view.FindViewById<InputLineItem_EditText>(Resource.Id.trackerconverttoknowntire_retread_dot);

            bindingSet.Bind<InputLineItem_EditText>(lineItem)
                      .For(c => c.Label)
                      .To(vm => vm.RetreadDotLabel);

            bindingSet.Bind<InputLineItem_EditText>(lineItem)
                      .For(c => c.Value)
                      .To(vm => vm.RetreadDotAge);

            bindingSet.Bind<InputLineItem_EditText>(lineItem)
                      .For(c => c.Error)
                      .To(vm => vm.RetreadDotAgeError);

            // Disabled while IsRetread is false, like the other two retread rows.
            bindingSet.Bind<InputLineItem_EditText>(lineItem)
                      .For(c => c.IsEnabled)
                      .To(vm => vm.IsRetread);

            // Same 4-character limit as the DOT age field.
            lineItem.ValueSetFilters(new IInputFilter[] { new InputFilterLengthFilter(4) });
        }
    }
}
