/*
 * Shows the form for adding a yard check and sends each user action to the view model.
 * OnViewCreated sets up the toolbar with a back arrow, hooks up the date row and then binds the
 * labels, switches and share-survey row. The save menu item runs SaveCommand. The toolbar arrow
 * and the system back press both run CancelCommand. Picking a date writes it into the view model,
 * and the binding then shows it formatted. The date row's click handler is attached in
 * OnViewCreated and removed in OnDestroyView.
 */
using System;

using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using Belvabex.ToolboxTouch.App.Core.ViewModels;
using Belvabex.ToolboxTouch.Droid.App.Converters;
using Belvabex.ToolboxTouch.Droid.App.ExtensionMethods;
using Belvabex.ToolboxTouch.Droid.App.Interfaces;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.Platforms.Android.Binding;

namespace Belvabex.ToolboxTouch.Droid.App.Fragments.YardCheck
{
    [MvxFragmentPresentation(FragmentContentId = Resource.Id.contentFrame_FrameLayout,
                             AddToBackStack = true,
                             EnterAnimation = Resource.Animation.slide_in_left)]
    public class AddYardCheckPageFragment : BaseFragment<AddYardCheckPageViewModel>, IHandleBackNavigation
    {
        /// <summary>
        /// Kept as a field so OnDestroyView can remove the handler from the same layout instance
        /// that OnViewCreated attached it to.
        /// </summary>
        LinearLayout dateLayout;

        protected override int FragmentId
        {
            get
            {
                return Resource.Layout.add_yardcheck_page_fragment;
            }
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            // The base call runs first so the base fragment's setup is done before the toolbar and
            // handlers are added.
            base.OnViewCreated(view, savedInstanceState);

            // Asks for the options menu and installs this view's toolbar with a back arrow; taps
            // on that arrow reach HandleNavigationClick through the subscription on the next line.
            this.RequestMenuCreationFromParent().TrySetAppCompatToolBar(view).TrySetSupportActionBarHomeBackArrow();
            view.FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar).NavigationClick += HandleNavigationClick;

            dateLayout = view.FindViewById<LinearLayout>(Resource.Id.date_LinearLayout);
            dateLayout.Click += HandleDateSelection;

            // Bindings come last because SetupBindings finds every target view by id in the view
            // that was just created.
            SetupBindings(view);
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            base.OnCreateOptionsMenu(menu, inflater);

            inflater.Inflate(Belvabex.ToolboxTouch.Droid.App.Resource.Menu.save_menu, menu);

            // The first item of save_menu is retitled with the view model's SaveButtonText, so its
            // label comes from the view model rather than from the menu resource.
            var item = menu.GetItem(0);
            item.SetTitle(ViewModel.SaveButtonText);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // Only the save item is handled here; any other item goes straight to the base
            // implementation.
            if (item.ItemId == Resource.Id.save_MenuItem)
            {
                ViewModel.SaveCommand.Execute();
            }

            // The base result is returned even after a save, so this method never reports the item
            // as consumed on its own.
            return base.OnOptionsItemSelected(item);
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();

            // Matches the subscription in OnViewCreated, so a view created again later does not
            // leave the old handler attached to the old layout.
            dateLayout.Click -= HandleDateSelection;
        }

        void IHandleBackNavigation.HandleOnBackPressed()
        {
            // The system back press cancels in the same way as the toolbar arrow.
            ViewModel.CancelCommand.Execute();
        }

        protected override void StyleView(View view)
        {
            base.StyleView(view);

            // Label lookups use the null-conditional operator, so a label missing from the layout
            // is skipped; the value text views below have no such guard and must exist.
            view.FindViewById<TextView>(Resource.Id.houseNumber_Label_TextView)?.SetTextColor(Android.Graphics.Color.ParseColor(ToolboxColors.Label));
            view.FindViewById<TextView>(Resource.Id.postalCode_Label_TextView)?.SetTextColor(Android.Graphics.Color.ParseColor(ToolboxColors.Label));
            view.FindViewById<TextView>(Resource.Id.street_Label_TextView)?.SetTextColor(Android.Graphics.Color.ParseColor(ToolboxColors.Label));
            view.FindViewById<TextView>(Resource.Id.postalCode_Label_TextView)?.SetTextColor(Android.Graphics.Color.ParseColor(ToolboxColors.Label));
            view.FindViewById<TextView>(Resource.Id.activity_Label_TextView)?.SetTextColor(Android.Graphics.Color.ParseColor(ToolboxColors.Label));
            view.FindViewById<TextView>(Resource.Id.city_Label_TextView)?.SetTextColor(Android.Graphics.Color.ParseColor(ToolboxColors.Label));

            view.FindViewById<TextView>(Resource.Id.Date_Value_TextView).SetTextColor(Android.Graphics.Color.ParseColor(ToolboxColors.TextField));
            view.FindViewById<TextView>(Resource.Id.Participants_Value_TextView).SetTextColor(Android.Graphics.Color.ParseColor(ToolboxColors.TextField));
            view.FindViewById<TextView>(Resource.Id.ShareSurvey_Value_TextView).SetTextColor(Android.Graphics.Color.ParseColor(ToolboxColors.TextField));
        }

        void SetupBindings(View view)
        {
            // Each view is paired with a view-model property, and none of these bindings takes
            // effect until Apply runs at the end.
            var bindingSet = this.CreateBindingSet<AddYardCheckPageFragment, AddYardCheckPageViewModel>();

            bindingSet.Bind(view.FindViewById<TextView>(Resource.Id.PageTitleTextView)).To(vm => vm.PageTitle);
            bindingSet.Bind(view.FindViewById<TextView>(Resource.Id.activity_Label_TextView)).To(vm => vm.DateLabelText);
            // DateFormatConverter turns YardCheckDate into display text, with a null converter
            // parameter; HandleDateSelection sets this property when a date is picked.
            bindingSet.Bind(view.FindViewById<TextView>(Resource.Id.Date_Value_TextView)).To(vm => vm.YardCheckDate).WithConversion<Belvabex.ToolboxTouch.App.Core.Converters.DateFormatConverter>(null);
            bindingSet.Bind(view.FindViewById<TextView>(Resource.Id.street_Label_TextView)).To(vm => vm.PressureLabelText);

            // The switch states are bound through the nested UntrackedVehicleInspectionGroup path
            // and not to properties on the view model itself.
            bindingSet.Bind(view.FindViewById<Switch>(Resource.Id.OperationalPressureSwitch)).For(swtch => swtch.Checked).To(vm => vm.UntrackedVehicleInspectionGroup.PressureCheckNeeded);
            bindingSet.Bind(view.FindViewById<TextView>(Resource.Id.city_Label_TextView)).To(vm => vm.TreadDepthLabelText);
            bindingSet.Bind(view.FindViewById<Switch>(Resource.Id.OperationalTreadDepthSwitch)).For(swtch => swtch.Checked).To(vm => vm.UntrackedVehicleInspectionGroup.PullPointCheckNeeded);
            bindingSet.Bind(view.FindViewById<TextView>(Resource.Id.houseNumber_Label_TextView)).To(vm => vm.ParticipantsLabelText);
            bindingSet.Bind(view.FindViewById<TextView>(Resource.Id.Participants_Value_TextView)).To(vm => vm.UntrackedVehicleInspectionGroup.Participant);
            bindingSet.Bind(view.FindViewById<TextView>(Resource.Id.postalCode_Label_TextView)).To(vm => vm.ShareSurveyLabelText);
            bindingSet.Bind(view.FindViewById<TextView>(Resource.Id.ShareSurvey_Value_TextView)).To(vm => vm.SelectedCompanyToShareSurveyWith.Name);
            var linearLayout = view.FindViewById<LinearLayout>(Resource.Id.ShareSurvey_LinearLayout);
            // The share-survey row has two bindings: a click binding that runs ShareSurveyCommand,
            // and a visibility binding driven by IsAbleToShareSurvey through
            // BoolToVisibilityConverter.
            bindingSet.Bind(linearLayout).For(v => v.BindClick()).To(vm => vm.ShareSurveyCommand);
            bindingSet.Bind(linearLayout).For(v => v.Visibility).To(vm => vm.IsAbleToShareSurvey).WithConversion<BoolToVisibilityConverter>(null);

            bindingSet.Apply();
        }

        void HandleNavigationClick(object sender, AndroidX.AppCompat.Widget.Toolbar.NavigationClickEventArgs e)
        {
            // The toolbar arrow cancels just as the back press does.
            ViewModel.CancelCommand.Execute();
        }

        void HandleDateSelection(object sender, EventArgs e)
        {
            // The callback writes the picked date straight into the view model, and the
            // Date_Value_TextView binding then shows it; the second argument, true, is passed to
            // NewInstance unchanged.
            var datepicker = DatePickerFragment.NewInstance(date =>
            {
                ViewModel.YardCheckDate = date;
            }, true);

            // The picker is shown through the activity's FragmentManager under
            // DatePickerFragment.TAG.
            datepicker.Show(this.Activity.FragmentManager, DatePickerFragment.TAG);
        }
    }
}
