/*
 * Presents a searchable list of the view model's CollectionList in which entries are picked one at
 * a time or toggled in multi-select mode. The list is refiltered by building a new
 * SearchListAdapter on each query change or submit, and whenever the view model raises
 * OnListLoaded. The adapter keeps entries whose Value contains the query, ignoring case. A tap
 * either passes one entry to DoSelectValue or toggles its IsSelected flag and background. The
 * search box is expanded as soon as the menu is created, and collapsing it closes the activity. In
 * multi-select mode with a non-empty list, collapsing also hands the whole collection back first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics.Drawables;
using Android.OS;
using AndroidX.Core.Content;
using Android.Views;
using Android.Widget;
using Belvabex.ToolboxTouch.App.Core.ViewModels;
using Belvabex.ToolboxTouch.Domain;
using Belvabex.ToolboxTouch.Domain.Helpers;
using Android.Views.InputMethods;
using Plugin.CurrentActivity;
using Belvabex.Common.App.Core.Utilities.Dialogs;
using Belvabex.Common.App.Core.Utilities;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.Platforms.Android.Binding.Views;
using SearchView = AndroidX.AppCompat.Widget.SearchView;

namespace Belvabex.ToolboxTouch.Droid.App.Activities
{
    public class SearchWithAddView : MvxActivity<SearchWithAddViewModel>,
                                     AndroidX.AppCompat.Widget.SearchView.IOnQueryTextListener,
                                     IMenuItemOnActionExpandListener
    {
        private const int Menu_FleetOption = 1;

        /// <summary>
        /// Stays null until OnCreateOptionsMenu runs, so the OnListLoaded handler falls back to an
        /// empty query before then.
        /// </summary>
        private AndroidX.AppCompat.Widget.SearchView searchActionView;
        private ListView list;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetAndroidThemeByAppSettings();
            SetContentView(Resource.Layout.view_search_with_add);
            SetupToolBar();
            SetupListView();
            // A reload rebuilds the adapter with the current query text, so the visible filter
            // survives it; the assignment is posted to the UI thread whichever thread raises the
            // event.
            ViewModel.OnListLoaded += delegate
            {
                list = (ListView)FindViewById(Resource.Id.searchResults);
                string searchString = searchActionView != null ? searchActionView.Query : string.Empty;
                RunOnUiThread(() => list.Adapter = GetListAdapter(searchString));
            };
        }

        /// <summary>
        /// Any scroll state other than idle, such as a touch scroll or a fling, hides the keyboard.
        /// </summary>
        private void ListViewScrollStateChanged(object sender, AbsListView.ScrollStateChangedEventArgs e)
        {
            if (e.ScrollState != ScrollState.Idle)
            {
                HideKeyBoard();
            }
        }

        protected override void OnPause()
        {
            base.OnPause();
            HideKeyBoard();
        }

        /// <summary>
        /// Empty on purpose in effect: the back key does nothing here, so the screen is left via
        /// the up arrow or by collapsing the search view.
        /// </summary>
        public override void OnBackPressed()
        {
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            // Whichever menu is chosen must contain an item with id search, since
            // SetupSearchActionView casts and dereferences its ActionView.
            MenuInflater.Inflate(GetSearchMenuResource(), menu);
            IMenuItem action = menu.FindItem(Resource.Id.search);
            SetupSearchActionView(action);
            return base.OnCreateOptionsMenu(menu);
        }

        /// <summary>
        /// The adapter filters once, in its constructor, so later changes to CollectionList appear
        /// only after the next adapter is built.
        /// </summary>
        private IListAdapter GetListAdapter(string searchText)
        {
            return new SearchListAdapter(this, ViewModel, searchText);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                // add_new is consumed here (returns true); any other item goes to the base
                // handler.
                case Resource.Id.add_new:
                    ViewModel.SetAddNewMessage();
                    break;

                default:
                    return base.OnOptionsItemSelected(item);
            }
            return true;
        }

        public override bool OnSupportNavigateUp()
        {
            Finish();
            return true;
        }

        /// <summary>
        /// With no focused view there is no window token, and nothing is hidden.
        /// </summary>
        private void HideKeyBoard()
        {
            if (CurrentFocus != null)
            {
                InputMethodManager m = (InputMethodManager)GetSystemService(InputMethodService);
                m.HideSoftInputFromWindow(CurrentFocus.WindowToken, HideSoftInputFlags.None);
            }
        }

        #region SearchView.IOnQueryTextListener

        /// <summary>
        /// Every keystroke stores the text in the view model and builds a fresh adapter; typing "a"
        /// then "ab" creates two adapters.
        /// </summary>
        public bool OnQueryTextChange(string newText)
        {
            ViewModel.Searchstring = newText;
            RunOnUiThread(() => this.list.Adapter = GetListAdapter(newText));
            return true;
        }

        /// <summary>
        /// Submitting hides the keyboard and refilters with the same text, without changing
        /// Searchstring.
        /// </summary>
        public bool OnQueryTextSubmit(string query)
        {
            HideKeyBoard();
            RunOnUiThread(() => this.list.Adapter = GetListAdapter(query));
            return true;
        }

        #endregion SearchView.IOnQueryTextListener

        #region IMenuItemOnActionExpandListener Methods

        private void ToggleMenuActionItem(bool show, IMenuItem menuItem)
        {
            menuItem.SetVisible(show);
        }

        /// <summary>
        /// In multi-select mode with a non-empty list, the whole CollectionList is passed on, and
        /// each entry's IsSelected flag shows what was chosen. The activity finishes in every case.
        /// </summary>
        public bool OnMenuItemActionCollapse(IMenuItem item)
        {
            if (ViewModel.CollectionList != null && ViewModel.CollectionList.Any() && ViewModel.MultiSelect)
            {
                ViewModel.DoSelectValue(ViewModel.CollectionList);
            }

            Finish();
            return true;
        }

        public bool OnMenuItemActionExpand(IMenuItem item)
        {
            return true;
        }

        #endregion IMenuItemOnActionExpandListener Methods

        #region Theme

        /// <summary>
        /// Called before SetContentView in OnCreate, so the inflated layout picks up the chosen
        /// theme.
        /// </summary>
        private void SetAndroidThemeByAppSettings()
        {
            if (ApplicationHelper.SelectedTheme == ApplicationHelper.ApplicationTheme.Light)
            {
                SetTheme(Resource.Style.MvxTheme_Light);
            }
            else
            {
                SetTheme(Resource.Style.MvxTheme_Dark);
            }
        }

        #endregion Theme

        private void SetupToolBar()
        {
            AndroidX.AppCompat.Widget.Toolbar toolbar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.view_search_with_add_toolbar);
            SetSupportActionBar(toolbar);
            // The up arrow ends in OnSupportNavigateUp, which finishes without passing any
            // selection to the view model.
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            SupportActionBar.SetDefaultDisplayHomeAsUpEnabled(true);
            SupportActionBar.Title = string.Empty;
        }

        private void SetupListView()
        {
            list = (ListView)FindViewById(Resource.Id.searchResults);
            list.ScrollStateChanged += this.ListViewScrollStateChanged;
            // An empty query shows the full CollectionList, or nothing while it is null.
            RunOnUiThread(() => list.Adapter = GetListAdapter(string.Empty));
        }

        private int GetSearchMenuResource()
        {
            // A false ShowAddButton selects menu_search_searchboxwithaddoption; a true one selects
            // menu_search_with_add.
            if (!ViewModel.ShowAddButton)
            {
                return Resource.Menu.menu_search_searchboxwithaddoption;
            }

            return Resource.Menu.menu_search_with_add;
        }

        private void SetupSearchActionView(IMenuItem searchMenuItem)
        {
            this.searchActionView = (AndroidX.AppCompat.Widget.SearchView)searchMenuItem.ActionView;
            this.searchActionView.SetOnQueryTextListener(this);
            // Int32.MaxValue lets the search box stretch across the whole toolbar.
            this.searchActionView.MaxWidth = Int32.MaxValue;

            //Add search box placeholder
            this.searchActionView.QueryHint = this.ViewModel.SearchText;
            // The close button is found by its id inside the SearchView's own layout, then given a
            // different icon and drawn at half size.
            var closeButton = searchActionView.FindViewById<ImageView>(Resource.Id.search_close_btn);
            Drawable drawable = ContextCompat.GetDrawable(this, Resource.Drawable.ic_close_circle_black_36dp);

            closeButton.SetImageDrawable(drawable);
            closeButton.ScaleX = 0.5f;
            closeButton.ScaleY = 0.5f;
            // The view is expanded before the expand listener is attached, so this first expansion
            // does not reach OnMenuItemActionExpand.
            searchMenuItem.ExpandActionView();
            searchMenuItem.SetOnActionExpandListener(this);
        }

        #region List Adapter

        /// <summary>
        /// Each instance snapshots the filtered entries for one query string and binds them to
        /// recycled row views.
        /// </summary>
        public class SearchListAdapter : BaseAdapter
        {
            /// <summary>
            /// Holds either the view model's CollectionList itself or a filtered copy; the entries
            /// are shared either way, so toggling IsSelected here changes the view model's entries.
            /// </summary>
            private List<SearchViewHelper> _list = new List<SearchViewHelper>();
            private MvxActivity _activity;
            private SearchWithAddViewModel vm;
            private string text;
            private ViewGroup ParentControl;

            public SearchListAdapter(MvxActivity activity, SearchWithAddViewModel _vm, string text)
            {
                _activity = activity;
                vm = _vm;
                this.text = text;

                FillList();
            }

            private void FillList()
            {
                // While CollectionList is null, _list stays empty and Count is 0.
                if (vm.CollectionList != null && string.IsNullOrEmpty(text))
                {
                    _list = vm.CollectionList;
                }
                else if (vm.CollectionList != null && !string.IsNullOrEmpty(text))
                {
                    // For example, the text "Ab" keeps an entry whose Value is "Cable", because
                    // both sides are lower-cased before Contains.
                    _list = vm.CollectionList.Where(x => x.Value.ToLower().Contains(text.ToLower())).ToList();
                }
            }

            public override int Count => _list.Count;

            /// <summary>
            /// Rows are read from _list by position, so callers get no item objects from here.
            /// </summary>
            public override Java.Lang.Object GetItem(int position)
            {
                return null;
            }

            public override long GetItemId(int position)
            {
                return position;
            }

            public override View GetView(int position, View convertView, ViewGroup parent)
            {
                // Remembers the parent list so that Result_Click can turn a clicked view back into
                // a position.
                ParentControl = parent;
                View view;

                if (convertView == null)
                {
                    view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.item_search_with_add, parent, false);
                }
                else
                {
                    view = convertView;
                }

                TextView text = view.FindViewById<TextView>(Resource.Id.search_list_item_text);

                // Backgrounds are set only in multi-select mode; in single-select mode a row keeps
                // whatever its layout or recycled view already had.
                if (vm.MultiSelect)
                {
                    if (_list[position].IsSelected)
                    {
                        if (ApplicationHelper.SelectedTheme == ApplicationHelper.ApplicationTheme.Light)
                        {
                            text.SetBackgroundResource(Resource.Color.recommended_parts_selected_background_color);
                        }
                        else
                        {
                            text.SetBackgroundResource(Resource.Color.recommended_parts_dark_selected_background_color);
                        }
                    }
                    else
                    {
                        text.SetBackgroundResource(Resource.Color.white);
                    }
                }

                text.Text = $"{_list[position].Value}";

                // Removing the handler before adding it keeps a recycled view from firing
                // Result_Click more than once per tap.
                text.Click -= Result_Click;
                text.Click += Result_Click;

                return view;
            }

            private async void Result_Click(object sender, System.EventArgs e)
            {
                // The position is looked up at click time because recycled views move between
                // rows; this requires the parent to be an MvxListView.
                int position = ((MvxListView)ParentControl).GetPositionForView((TextView)sender);

                if (vm.MultiSelect)
                {
                    SearchViewHelper selectedItem = _list[position];

                    #region Add Email Address
                    // Picking a "TO" entry that has no AdditionalKey asks the user whether to add
                    // an email address. On confirm, every CollectionList entry with the same Id is
                    // re-keyed "EDITCONTACT" and sent to RecordEditRequest. The selection is not
                    // toggled in either case.
                    if (selectedItem.Key.Equals("TO", System.StringComparison.OrdinalIgnoreCase) && string.IsNullOrWhiteSpace(selectedItem.AdditionalKey))
                    {
                        Dictionary<DialogResponse, string> buttonText = new Dictionary<DialogResponse, string>();
                        buttonText.Add(DialogResponse.Confirm, vm["AddEmailAddress"]);
                        buttonText.Add(DialogResponse.Cancel, vm["Cancel"]);

                        DialogResult result = await UserDialogs.ShowMessageAsync(vm["ContactDoesnotHaveEmailAddress"], string.Empty, DialogButton.ConfirmCancel, buttonText);

                        if (result.Response == DialogResponse.Confirm)
                        {
                            List<SearchViewHelper> listFound = vm
                                .CollectionList
                                .Where(x => x.Id == selectedItem.Id.GetValueOrDefault())
                                .ToList();

                            listFound.ForEach(y => y.Key = "EDITCONTACT");

                            await vm.RecordEditRequest(listFound);
                        }

                        return;
                    } 
                    #endregion

                    // The tapped row is recoloured directly because the adapter is not refreshed
                    // after a toggle.
                    _list[position].IsSelected = !_list[position].IsSelected;

                    if (_list[position].IsSelected)
                    {
                        if (ApplicationHelper.SelectedTheme == ApplicationHelper.ApplicationTheme.Light)
                        {
                            ((TextView)sender).SetBackgroundResource(Resource.Color.recommended_parts_selected_background_color);
                        }
                        else
                        {
                            ((TextView)sender).SetBackgroundResource(Resource.Color.recommended_parts_dark_selected_background_color);
                        }
                    }
                    else
                    {
                        ((TextView)sender).SetBackgroundResource(Resource.Color.white);
                    }
                }
                else
                {
                    // In single-select mode the tapped entry itself is handed to the view model.
                    vm.DoSelectValue(_list[position]);
                }
            }
        }

        #endregion List Adapter
    }
}
