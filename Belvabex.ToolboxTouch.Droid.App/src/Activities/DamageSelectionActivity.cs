/*
 * Android screen for picking damage entries from a grouped, expandable list driven by
 * DamageSelectionViewModel. OnCreate applies the theme, sets up the toolbar, feeds the list from
 * the view model's AvailableItems, opens the group already marked selected, subscribes to the view
 * model's filter event and binds the title and search text. When OnFilterUpdate fires, every group
 * is expanded or collapsed at once. Leaving by the back button or the toolbar arrow runs
 * SaveCommand instead of closing the screen directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.OS;
using Android.Widget;
using Belvabex.ToolboxTouch.App.Core.ViewModels.Selection;
using Belvabex.ToolboxTouch.App.Core.ViewModels.Selection.Models;
using Belvabex.ToolboxTouch.Domain.Helpers;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Views;
using static Belvabex.ToolboxTouch.Droid.App.Resource;
using AToolbar = AndroidX.AppCompat.Widget.Toolbar;
using AView = Android.Views.View;
using Color = Android.Graphics.Color;

namespace Belvabex.ToolboxTouch.Droid.App.Activities
{
    [Activity(Label = "", Theme = "@style/Light")]
    public class DamageSelectionActivity : BaseActivity<DamageSelectionViewModel>
    {
        /// <summary>
        /// The base implementation is never called, so pressing back does not finish the activity
        /// by itself; what follows depends on SaveCommand.
        /// </summary>
        public override async void OnBackPressed()
        {
            await ViewModel.SaveCommand.ExecuteAsync(null);
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            // The theme is chosen before SetContentView so the layout is inflated with it.
            SetTheme(ApplicationHelper.SelectedTheme == ApplicationHelper.ApplicationTheme.Dark
                         ? Style.DarkTheme
                         : Style.LightTheme);

            SetContentView(Layout.DamageSelection);

            AToolbar toolbar = FindViewById<AToolbar>(Id.toolbarDamageSelection);
            SetSupportActionBar(toolbar);

            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            SupportActionBar.SetHomeAsUpIndicator(Drawable.ic_arrow_back);
            toolbar.NavigationClick += HandleNavigationClick;

            TextView textView = FindViewById<TextView>(Id.toolbarTitle);
            MvxExpandableListView listView = FindViewById<MvxExpandableListView>(Id.damageListView);

            listView.ItemsSource = ViewModel.AvailableItems;
            listView.ItemClick = ViewModel.ItemClick;

            // This must come after ItemsSource is assigned, because it uses group positions in
            // AvailableItems as list indices.
            SetInitialSelection(listView);

            ViewModel.OnFilterUpdate += FilterUpdate;

            SetupBindings();
            StyleView();
            InvalidateOptionsMenu();
        }

        protected override void StyleView()
        {
            AToolbar toolbar = FindViewById<AToolbar>(Id.toolbarDamageSelection);
            toolbar.SetBackgroundColor(color: Color.ParseColor(ToolboxColors.TopMenuBackground));
            toolbar.SetTitleTextColor(color: Color.ParseColor(ToolboxColors.TopMenuForeground));

            LinearLayout toolbarSearchWrapper = FindViewById<LinearLayout>(Id.searchToolbar);
            toolbarSearchWrapper.SetBackgroundColor(color: Color.ParseColor(ToolboxColors.TopMenuBackground));
            EditText toolbarSearchBar = FindViewById<EditText>(Id.toolbarSearchBar);

            toolbarSearchBar.SetTextColor(color: Color.ParseColor(ToolboxColors.SearchBarText));
        }

        /// <summary>
        /// If no group has IsSelected, FirstOrDefault gives null and IndexOf returns -1, so nothing
        /// is expanded. A null view model or item list leaves index null with the same result.
        /// Example: groups [A, B(selected), C] give index 1, so the second group is expanded and
        /// selected.
        /// </summary>
        private void SetInitialSelection(MvxExpandableListView listView)
        {
            List<SelectableDamageGroup> groups = ViewModel?.AvailableItems?.ToList();
            SelectableDamageGroup group = groups?.FirstOrDefault(d => d.IsSelected);
            int? index = groups?.IndexOf(group);

            if (index != null && index >= 0)
            {
                listView.ExpandGroup(index.Value);
                listView.SetSelectedGroup(index.Value);
            }
        }

        private void FilterUpdate(object sender, EventArgs e)
        {
            MvxExpandableListView listView = FindViewById<MvxExpandableListView>(Id.damageListView);

            List<SelectableDamageGroup> groups = ViewModel.AvailableItems?.ToList();

            foreach (SelectableDamageGroup group in groups)
            {
                // An empty search collapses every group. Any search text expands every group, so
                // matching children are visible without tapping.
                if (string.IsNullOrEmpty(ViewModel.SearchText))
                {
                    listView.CollapseGroup(groups.IndexOf(group));
                }
                else
                {
                    listView.ExpandGroup(groups.IndexOf(group));
                }
            }
        }

        private void SetupBindings()
        {
            var set = this.CreateBindingSet<DamageSelectionActivity, DamageSelectionViewModel>();

            set.Bind(FindViewById<TextView>(Id.toolbarTitle)).To(vm => vm.Title);
            set.Bind(FindViewById<EditText>(Id.toolbarSearchBar)).To(vm => vm.SearchText);

            set.Apply();
        }

        /// <summary>
        /// This runs the same save as the back button, but calls Execute without awaiting it.
        /// </summary>
        private void HandleNavigationClick(object sender, AToolbar.NavigationClickEventArgs e)
        {
            ViewModel.SaveCommand.Execute();
        }
    }
}
