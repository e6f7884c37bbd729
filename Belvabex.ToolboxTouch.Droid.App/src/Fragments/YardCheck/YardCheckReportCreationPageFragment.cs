/*
 * Shows the yard check report creation page, with a title, a selectable list of report types bound
 * to the view model, and a send action in the toolbar. Once the view exists, the toolbar is set up
 * and the bindings are applied. The options menu caches its send item, and the item's enabled
 * state then follows the view model's CanSendReport change notifications. Toolbar navigation and
 * the back press both run the view model's close command, while the send item runs its send
 * command.
 */
using Android.OS;
using Android.Views;
using AndroidX.AppCompat.Widget;
using Belvabex.ToolboxTouch.App.Core.ViewModels.Report;
using Belvabex.ToolboxTouch.Droid.App.Adapters;
using Belvabex.ToolboxTouch.Droid.App.ExtensionMethods;
using Belvabex.ToolboxTouch.Droid.App.Interfaces;
using Belvabex.ToolboxTouch.Droid.App.Views;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Views;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using System.ComponentModel;
using TextView = Android.Widget.TextView;

namespace Belvabex.ToolboxTouch.Droid.App.Fragments.YardCheck
{
    [MvxFragmentPresentation(AddToBackStack = true,
       FragmentContentId = Resource.Id.phBottomScreen,
       EnterAnimation = Resource.Animation.slide_in_from_right)]
    public class YardCheckReportCreationPageFragment : BaseFragment<YardCheckReportCreationViewModel>, IHandleBackNavigation
    {
        /// <summary>
        /// Set in OnCreateOptionsMenu and null until the menu is built.
        /// </summary>
        private IMenuItem sendMenuItem;

        protected override int FragmentId => Resource.Layout.page_yardcheck_report_creation;

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            this.RequestMenuCreationFromParent().TrySetAppCompatToolBar(view).TrySetSupportActionBarHomeBackArrow();

            var toolbar = view.FindViewById<Toolbar>(Resource.Id.toolbar);
            // Tapping the navigation icon closes the page the same way the back press does.
            toolbar.NavigationClick += HandleNavigationClick;
            SetupBindings(view);
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            base.OnCreateOptionsMenu(menu, inflater);
            inflater.Inflate(Resource.Menu.send_menu, menu);

            // Takes the first item of send_menu as the send action. Its title and enabled state
            // are seeded here because change notifications may have arrived before the menu
            // existed.
            sendMenuItem = menu.GetItem(0);
            sendMenuItem.SetTitle(ViewModel.SendButtonText);
            sendMenuItem.SetEnabled(ViewModel.CanSendReport);
        }

        public override void OnViewModelSet()
        {
            base.OnViewModelSet();

            // Only CanSendReport changes are acted on (see ViewModelPropertyChanged).
            ViewModel.PropertyChanged += ViewModelPropertyChanged;
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Resource.Id.action_send)
            {
                // The send command is started without being awaited, and the item is still passed
                // on to the base handler.
                ViewModel.SendCommand.ExecuteAsync();
            }

            return base.OnOptionsItemSelected(item);
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();
        }

        /// <summary>
        /// Back presses close the page through the view model, as the toolbar arrow does.
        /// </summary>
        void IHandleBackNavigation.HandleOnBackPressed() => ViewModel.CloseViewCommand.Execute();

        private void ViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(YardCheckReportCreationViewModel.CanSendReport):
                    // The null-conditional is needed because the view model can raise this before
                    // OnCreateOptionsMenu has cached the item.
                    sendMenuItem?.SetEnabled(ViewModel.CanSendReport);
                    break;
            }
        }

        private void SetupBindings(View view)
        {
            var bindingSet = this.CreateBindingSet<YardCheckReportCreationPageFragment, YardCheckReportCreationViewModel>();

            bindingSet.Bind(view.FindViewById<TextView>(Resource.Id.pageTitle)).To(vm => vm.PageTitle);

            // The report type bindings join the same set, so one Apply activates them all.
            BindReportTypeSection(view, bindingSet);

            bindingSet.Apply();
        }

        private void BindReportTypeSection(View view, MvxFluentBindingDescriptionSet<YardCheckReportCreationPageFragment, YardCheckReportCreationViewModel> bindingSet)
        {
            bindingSet.Bind(view.FindViewById<InputLineItem_Header>(Resource.Id.reportTypeHeader))
                .For(x => x.HeaderText)
                    .To(vm => vm.ReportTypeTitle);

            var reportTypeSelection = view.FindViewById<MvxListView>(Resource.Id.reportTypeList);
            // The row layout is set before binding, so each report type row uses the base
            // selection template.
            reportTypeSelection.ItemTemplateId = Resource.Layout.list_item_base_selection;

            bindingSet.Bind(reportTypeSelection)
                .For(x => x.ItemsSource)
                    .To(vm => vm.ReportTypes);

            bindingSet.Bind(reportTypeSelection)
                .For(x => x.ItemClick)
                    .To(vm => vm.ReportTypeSelectedCommand);

            // Replaces the list's adapter with one that shares this fragment's binding context.
            // Apply runs only after this method returns, so the bound report types reach this
            // adapter.
            reportTypeSelection.Adapter = new BaseSelectionListViewAdapter(Context, (MvvmCross.Platforms.Android.Binding.BindingContext.IMvxAndroidBindingContext)BindingContext);
        }

        private void HandleNavigationClick(object sender, Toolbar.NavigationClickEventArgs e)
        {
            ViewModel.CloseViewCommand.Execute();
        }
    }
}
