/*
 * Shows a page for adding a scrapped inspection group, pushed onto the back stack into the
 * scrapped-inspection sub-fragment container with an enter animation. When the view is created it
 * sets up the toolbar with a back arrow, opens a date picker when the date row is tapped, and
 * binds the title text. The date picked there is written straight to the view model. The options
 * menu adds a save item titled from the view model. The toolbar home arrow, the back button and
 * save each call a view model command, so cancelling behaves the same from the toolbar and from
 * back.
 */
using System;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Belvabex.ToolboxTouch.App.Core.ViewModels;
using Belvabex.ToolboxTouch.Droid.App.ExtensionMethods;
using Belvabex.ToolboxTouch.Droid.App.Interfaces;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace Belvabex.ToolboxTouch.Droid.App.Fragments.ScrappedInspection
{
    [MvxFragmentPresentation(
        AddToBackStack = true,
        FragmentContentId = Resource.Id.ScrappedInspectionSubFragmentContainer,
        EnterAnimation = Resource.Animation.scrapped_inspection_new_item_animation)]
    [Register("Belvabex.ToolboxTouch.Droid.App.Fragments.ScrappedInspection.AddScrappedInspectionGroupPageFragment")]
    public class AddScrappedInspectionGroupPageFragment
        : BaseFragment<AddScrappedInspectionGroupPageViewModel>, IHandleBackNavigation
    {
        /// <summary>
        /// Kept as a field so OnDestroy can detach the same click handler that OnViewCreated
        /// attached.
        /// </summary>
        private LinearLayout addScrappedInspectionGroupDateLayout; 
            
        protected override int FragmentId => Resource.Layout.F_AddScrappedInspectionGroup;

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            // Each call in the chain works on the result of the one before it, so the back arrow
            // is set on the toolbar that was just attached.
            this.RequestMenuCreationFromParent()
                .TrySetAppCompatToolBar(view)
                .TrySetSupportActionBarHomeBackArrow();

            addScrappedInspectionGroupDateLayout = view.FindViewById<LinearLayout>(Resource.Id.AddScrappedInspectionDateLayout);
            // A tap anywhere on the date row opens the picker, not just a tap on the text inside
            // it.
            addScrappedInspectionGroupDateLayout.Click += HandleDateSelection;
            
            SetupBindings(view);
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            base.OnCreateOptionsMenu(menu, inflater);              
            // The menu is inflated after the base call, so the save item is added to whatever the
            // base has already put in the menu.
            inflater.Inflate(Resource.Menu.AddScrappedInspectionGroupDetailsMenu, menu);

            var saveDetailsItem = menu.FindItem(Resource.Id.SaveButton);
            // If the inflated menu has no save item, its title is left as the menu resource
            // defines it.
            if (saveDetailsItem == null)
            {
                return;
            }

            saveDetailsItem.SetTitle(ViewModel.SaveButtonText);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Android.Resource.Id.Home:
                    ViewModel.CancelCommand.Execute();
                    break;

                case Resource.Id.SaveButton:
                    ViewModel.SaveCommand.Execute();
                    break;
            }

            // Base handling still runs after either command, and its result is what gets returned.
            return base.OnOptionsItemSelected(item);
        }

        public override void OnDestroy()
        {
            base.OnDestroy();

            // Detaches the handler that was attached in OnViewCreated, so the layout no longer
            // refers to this fragment.
            addScrappedInspectionGroupDateLayout.Click -= HandleDateSelection;
        }

        /// <summary>
        /// An explicit interface implementation, so it can only be called through
        /// IHandleBackNavigation. It cancels just as the toolbar home arrow does.
        /// </summary>
        void IHandleBackNavigation.HandleOnBackPressed()
        {
            ViewModel.CancelCommand.Execute();
        }
        
        private void SetupBindings(View view)
        {
            this.CreateBinding(view.FindViewById<TextView>(Resource.Id.TitleTextView))
                .To<AddScrappedInspectionGroupPageViewModel>(vm => vm.PageTitle)
                .Apply();
        }

        private void HandleDateSelection(object sender, EventArgs eventArgs)
        {
            DatePickerFragment
                .NewInstance(delegate(DateTime date)
                {
                    // Only sets the view model property. Any change to the page after a date is
                    // picked comes from the view model.
                    ViewModel.ScrappedInspectionGroupDate = date;
                },
                true)
                .Show(Activity.FragmentManager, DatePickerFragment.TAG);
        }
    }
}
