/*
 * Lists yard checks that have not been sent, using a bound list view with its own adapter and row
 * template. A toolbar menu item starts a new entry. The menu item runs AddNewCommand. The toolbar
 * home arrow and the system back press both run GoBackCommand. The page title is the only value
 * bound directly in this fragment, and StyleView colours the header row.
 */
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using Belvabex.ToolboxTouch.App.Core.ViewModels;
using Belvabex.ToolboxTouch.Droid.App.ExtensionMethods;
using Belvabex.ToolboxTouch.Droid.App.Interfaces;
using MvvmCross.Platforms.Android.Binding.Views;
using Belvabex.ToolboxTouch.Droid.App.Adapters;

namespace Belvabex.ToolboxTouch.Droid.App.Fragments.YardCheck
{
    [MvxFragmentPresentation(AddToBackStack = true,
                             EnterAnimation = 2130771968)]
    public class UnsentYardCheckPageFragment : BaseFragment<UnsentYardCheckViewModel>, IHandleBackNavigation
    {
        protected override int FragmentId
        {
            get
            {
                return Resource.Layout.unsent_yardcheck_fragment;
            }
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            //TOOLBAR SETTINGS.
            this.RequestMenuCreationFromParent().TrySetAppCompatToolBar(view).TrySetSupportActionBarHomeBackArrow();

            // Each row uses unsentyardcheck_item, and the adapter is built from this fragment's
            // context and binding context; the cast throws if that binding context does not
            // implement IMvxAndroidBindingContext.
            var myListView = view.FindViewById<MvxListView>(Resource.Id.YardCheckList_ListView);
            myListView.ItemTemplateId = Resource.Layout.unsentyardcheck_item;
            myListView.Adapter = new UnsentYardCheckListViewAdapter(this.Context, (IMvxAndroidBindingContext)this.BindingContext);

            SetupBindings(view);
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            base.OnCreateOptionsMenu(menu, inflater);

            inflater.Inflate(Belvabex.ToolboxTouch.Droid.App.Resource.Menu.save_menu, menu);

            // The shared save_menu is reused, but its first item is retitled with NewButtonText,
            // so here it acts as an add button.
            var item = menu.GetItem(0);
            item.SetTitle(ViewModel.NewButtonText);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Resource.Id.save_MenuItem:
                    ViewModel.AddNewCommand.Execute();
                    break;
                // Taps on the toolbar home arrow arrive with Android.Resource.Id.Home and go back
                // the same way as the system back press.
                case Android.Resource.Id.Home:
                    ViewModel.GoBackCommand.Execute();
                    break;
            }

            // The base implementation is called for every item, including those already handled
            // above.
            return base.OnOptionsItemSelected(item);
        }

        protected override void StyleView(View view)
        {
            base.StyleView(view);

            // The header lookup has no null check, so the layout must contain
            // sentDateUntracked_TextView.
            TextView headerRowTextView = view.FindViewById<TextView>(Resource.Id.sentDateUntracked_TextView);
            headerRowTextView.SetTextColor(Android.Graphics.Color.ParseColor(ToolboxColors.TextField));
            headerRowTextView.SetBackgroundColor(Android.Graphics.Color.ParseColor(ToolboxColors.SectionBackground));
        }

        void IHandleBackNavigation.HandleOnBackPressed()
        {
            ViewModel.GoBackCommand.Execute();
        }

        void SetupBindings(View view)
        {
            // A single binding targets the title text view; no property is named with For, so the
            // view's default binding property receives PageTitle once Apply runs.
            var bindingSet = this.CreateBinding(view.FindViewById<TextView>(Resource.Id.PageTitleTextView));

            bindingSet.To((UnsentYardCheckViewModel vm) => vm.PageTitle);
            bindingSet.Apply();
        }
    }
}
