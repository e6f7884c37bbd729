/*
 * Lists unsent scrapped inspections under a bound page title, with a toolbar from this fragment's
 * layout showing a back arrow and a menu item for creating a new entry. The home button and back
 * navigation run GoBackCommand, and the menu item runs AddNewCommand.
 */
using Android.OS;
using Android.Views;
using Belvabex.ToolboxTouch.App.Core.ViewModels;
using Belvabex.ToolboxTouch.Droid.App.ExtensionMethods;
using Belvabex.ToolboxTouch.Droid.App.Interfaces;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace Belvabex.ToolboxTouch.Droid.App.Fragments.ScrappedInspection
{
    /// <summary>
    /// Added to the back stack and slides in from the right.
    /// </summary>
    [MvxFragmentPresentation(AddToBackStack = true, EnterAnimation = Resource.Animation.slide_in_from_right_abit)]
    public class UnsentScrappedInspectionPageFragment : BaseFragment<UnsentScrappedInspectionViewModel>, IHandleBackNavigation
    {
        protected override int FragmentId { get; } = Resource.Layout.fragment_unsent_scrapped_inspection;

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            // Order matters: the toolbar must be installed before the back-arrow helper, which
            // throws when no action bar exists.
            this.RequestMenuCreationFromParent()
                .TrySetAppCompatToolBar(view)
                .TrySetSupportActionBarHomeBackArrow();

            SetupBindings(view);
        }

        /// <summary>
        /// The inflated menuSave item is relabelled with NewButtonText. If the menu has no such
        /// item, it is left unchanged.
        /// </summary>
        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            base.OnCreateOptionsMenu(menu, inflater);

            inflater.Inflate(Resource.Menu.new_save_menu, menu);
            var miNew = menu.FindItem(Resource.Id.menuSave);

            if (miNew == null)
            {
                return;
            }

            miNew.SetTitle(ViewModel.NewButtonText);
        }

        /// <summary>
        /// Two ids are handled: the literal id runs GoBackCommand and menuSave runs AddNewCommand.
        /// Every item, handled or not, still reaches the base handler.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case 16908332:
                    ViewModel.GoBackCommand.Execute();
                    break;
                case Resource.Id.menuSave:
                    ViewModel.AddNewCommand.Execute();
                    break;
            }

            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// Explicit interface implementation, callable only through an IHandleBackNavigation
        /// reference.
        /// </summary>
        void IHandleBackNavigation.HandleOnBackPressed()
        {
            ViewModel.GoBackCommand.Execute();
        }

        private void SetupBindings(View view)
        {
            // Binds the title view's default binding target to PageTitle and applies it at once.
            var set = this.CreateBinding(view.FindViewById<Android.Widget.TextView>(Resource.Id.txtTitle));
            set.To<UnsentScrappedInspectionViewModel>(vm => vm.PageTitle)
                .Apply();
        }
    }
}
