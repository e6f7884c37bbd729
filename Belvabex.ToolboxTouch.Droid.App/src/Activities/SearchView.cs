using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using Belvabex.ToolboxTouch.App.Core.ViewModels;
using Belvabex.ToolboxTouch.Domain;
using Belvabex.ToolboxTouch.Domain.Helpers;
using Java.Lang;
using MvvmCross.Platforms.Android.Views;

namespace Belvabex.ToolboxTouch.Droid.App.Activities
{
    /// <summary>
    /// Search view.
    /// <seealso cref="Android.Views.IMenuItemOnActionExpandListener"/>
    /// </summary>
    [Activity(Label = "", Theme = "@style/Light", ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation, ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = LaunchMode.SingleTop)]
	public class SearchView : MvxActivity<SearchViewModel>,
        AndroidX.AppCompat.Widget.SearchView.IOnQueryTextListener,
		IMenuItemOnActionExpandListener
	{
		/// <summary>
		/// Item ID of a checkable menu entry; toggling it rebuilds the list with no filter.
		/// </summary>
		private const int Menu_FleetOption = 1;
		private AndroidX.AppCompat.Widget.SearchView searchActionView;
		private ListView list;
		/// <summary>
		///  Called when [create].
		/// </summary>
		/// <param name="bundle">Metadata.</param>
		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);

			// Select ApplicationTheme
			if (ApplicationHelper.SelectedTheme == ApplicationHelper.ApplicationTheme.Light)
				SetTheme(Resource.Style.Light);
			else
				SetTheme(Resource.Style.Dark);

			SetContentView(Resource.Layout.SearchLayout);

			AndroidX.AppCompat.Widget.Toolbar toolBar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar);
			//show menu and insert toolbar instead of actionbar
			SetSupportActionBar(toolBar);

			//Set display icon. This is default arrow.
			SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            SupportActionBar.SetDefaultDisplayHomeAsUpEnabled(true);

			list = FindViewById<ListView>(Resource.Id.TypeAheadListView);
			// The list is shown at once from whatever CollectionList already holds, and rebuilt
			// when onListLoaded fires.
			list.Adapter = new SearchListAdapter(this, ViewModel, string.Empty);

            SupportActionBar.Title = string.Empty;

            ViewModel.onListLoaded += delegate
            {
                list = FindViewById<ListView>(Resource.Id.TypeAheadListView);
			    list.Adapter = new SearchListAdapter(this, ViewModel, string.Empty);
            };

		}

        /// <summary>
        /// Back is ignored; the page closes through collapsing the search item or navigating up.
        /// </summary>
        public override void OnBackPressed()
        {
            // prevent going back
        }

		/// <summary>
		/// Determines whether this instance on create options menu the specified menu.
		/// </summary>
		/// <param name="menu">Menu.</param>
		/// <returns><c>true</c> if this instance on create options menu the specified menu; otherwise, <c>false</c>.</returns>
		public override bool OnCreateOptionsMenu(IMenu menu)
		{
			MenuInflater.Inflate(Resource.Menu.DefaultMenu, menu);
			base.OnCreateOptionsMenu(menu);
			IMenuItem searchItem = menu.FindItem(Resource.Id.search);

			// Assumes the "search" item in DefaultMenu has an AppCompat SearchView as its action
			// view; otherwise this cast fails.
			searchActionView = (AndroidX.AppCompat.Widget.SearchView)searchItem.ActionView;

            searchActionView.RequestFocus();
			searchActionView.SetOnQueryTextListener(this);

			ActionBar.LayoutParams layoutParams = new ActionBar.LayoutParams(ActionBar.LayoutParams.MatchParent, ActionBar.LayoutParams.MatchParent);
			searchActionView.LayoutParameters = layoutParams;
			searchActionView.Focusable = true;

			// The search field starts expanded so the user can type at once; collapsing it later
			// closes the page.
			searchItem.ExpandActionView();
			searchItem.SetOnActionExpandListener(this);

			// Returns true whatever the base call returns, so the menu is always shown.
			return true;
		}

		/// <summary>
		/// Ons the options item selected.
		/// </summary>
		/// <returns><c>true</c>, if options item selected was oned, <c>false</c> otherwise.</returns>
		/// <param name="item">Item.</param>
		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			switch (item.ItemId)
			{
				case Menu_FleetOption:
					// The check state is only toggled here; the rebuilt adapter ignores it.
					item.SetChecked(!item.IsChecked);
					list.Adapter = new SearchListAdapter(this, ViewModel, "");
					return true;
				default:
					ShowHideKeyBoard(false);
					break;
			}

			return base.OnOptionsItemSelected(item);
		}

		/// <summary>
		/// Ons the support navigate up.
		/// </summary>
		/// <returns><c>true</c>, if support navigate up was oned, <c>false</c> otherwise.</returns>
		public override bool OnSupportNavigateUp()
		{
			Finish();
			return true;
		}

		/// <summary>
		/// Searchs the view stop called.
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="e">E.</param>
		void SearchView_StopCalled(object sender, EventArgs e)
		{
			ShowHideKeyBoard(false);
		}

		/// <summary>
		/// Shows the hide key board.
		/// </summary>
		/// <param name="flag">If set to <c>true</c> flag.</param>
		void ShowHideKeyBoard(bool flag)
		{
			if (!flag)
			{
				// Only hiding is supported; a true flag does nothing.
				Window.SetSoftInputMode(SoftInput.StateAlwaysHidden);
			}
		}

        /// <summary>
        /// Ons the query text change.
        /// </summary>
        /// <returns><c>true</c>, if query text change was oned, <c>false</c> otherwise.</returns>
        /// <param name="newText">New text.</param>
        public bool OnQueryTextChange(string newText)
        {
            var _vm = ViewModel;
            // Every keystroke builds a fresh adapter filtered by the current text.
            list.Adapter = new SearchListAdapter(this, _vm, newText);
            return true;
        }

        /// <summary>
        /// Ons the query text submit.
        /// </summary>
        /// <returns><c>true</c>, if query text submit was oned, <c>false</c> otherwise.</returns>
        /// <param name="query">Query.</param>
        public bool OnQueryTextSubmit(string query)
        {
            ShowHideKeyBoard(false);

            var _vm = ViewModel;
            list.Adapter = new SearchListAdapter(this, _vm, query);
            return true;
        }

		//  This method is called when event close is called.
		public bool OnMenuItemActionCollapse(IMenuItem item)
		{
            // Multiple-choice lists hand the whole collection, with each item's IsSelected flag,
            // to the view model on close; single-choice lists were already handled by the row tap.
            if (ViewModel.CollectionList != null && ViewModel.CollectionList.Any() && ViewModel.CollectionList[0].IsMultipleOption)
            {
                ViewModel.DoSelectValue(ViewModel.CollectionList);
            }

            Finish();
			return true;
		}

		// This method is called when event search is called.
		public bool OnMenuItemActionExpand(IMenuItem item)
		{
			return true;
		}

		/// <summary>
		/// Search list adapter.
		/// </summary>
		public class SearchListAdapter : BaseAdapter
		{
			private MvxActivity _activity;
			private List<SearchViewHelper> _list = new List<SearchViewHelper>();
			private SearchViewModel vm;
			private string text;

			/// <summary>
			/// Initializes a new instance of the
			/// <see cref="T:Belvabex.ToolboxTouch.Droid.App.Activities.SearchView.SearchListAdapter"/> class.
			/// </summary>
			/// <param name="activity">Activity.</param>
			/// <param name="_vm">SearchView view model.</param>
			/// <param name="text">Text.</param>
			public SearchListAdapter(MvxActivity activity, SearchViewModel _vm, string text)
			{
				_activity = activity;
				vm = _vm;
				this.text = text;
                FillList();
			}

			/// <summary>
			/// Fills the list.
			/// </summary>
			private void FillList()
			{
                // Empty text shows the whole collection; any other text keeps items whose Value
                // contains it, case-insensitively, e.g. "van" matches "Vans". A null
                // CollectionList leaves the list empty.
                if (vm.CollectionList != null && string.IsNullOrEmpty(text))
                {
                    _list = vm.CollectionList;
                }
                else
                {
                    if (vm.CollectionList != null && !string.IsNullOrEmpty(text))
                    {
                        _list = vm
                            .CollectionList
                            .Where(x =>
                                x.Value.ToLower()
                                      .Contains(text.ToLower())
                                    )
                            .ToList();

                    }
                }
			}

			/// <summary>
			/// Gets the count.
			/// </summary>
			/// <value>The count.</value>
			public override int Count
			{
				get { return _list.Count; }
			}

			/// <summary>
			/// Gets the item.
			/// </summary>
			/// <returns>The item.</returns>
			/// <param name="position">Position.</param>
			public override Java.Lang.Object GetItem(int position)
			{
				// Items are read directly from _list by position, so no Java object is returned.
				return null;
			}

			/// <summary>
			/// Gets the item identifier.
			/// </summary>
			/// <returns>The item identifier.</returns>
			/// <param name="position">Position.</param>
			public override long GetItemId(int position)
			{
				return position;
			}

			/// <summary>
			/// Gets the view.
			/// </summary>
			/// <returns>The view.</returns>
			/// <param name="position">Position.</param>
			/// <param name="convertView">Convert view.</param>
			/// <param name="parent">Parent.</param>
			public override View GetView(int position, View convertView, ViewGroup parent)
			{
				View view = convertView;

				if (view == null)
				{
					LayoutInflater inflater = (LayoutInflater)_activity.GetSystemService(Context.LayoutInflaterService);
					view = inflater.Inflate(Resource.Layout.TypeAheadRow, parent, false);

					context = new ViewHolder();
					context.result = view.FindViewById<TextView>(Resource.Id.TypeAheadTextView);
					// This plain Tag is overwritten by the ViewHolder below; the row's position is
					// stored instead under the TypeAheadTextView key.
					context.result.Tag = position;

					context.result.Click += delegate (object sender, EventArgs e)
					{
						// The position is read at click time from the keyed tag, which is
						// refreshed on every bind, so a recycled row acts on the item it currently
						// shows.
						var _position = (int)((TextView)sender).GetTag(Resource.Id.TypeAheadTextView);

                        // Multiple-option items toggle IsSelected and turn the row gray or white;
                        // other items are handed to the view model straight away.
                        if (_list[_position].IsMultipleOption)
                        {
                            if (_list[_position].IsSelected == false)
                            {
                                _list[_position].IsSelected = true;
                                ((TextView)sender).SetBackgroundColor(Android.Graphics.Color.Gray);
                            }
                            else
                            {
                                _list[_position].IsSelected = false;
                                ((TextView)sender).SetBackgroundColor(Android.Graphics.Color.White);

                            }
                        }
                        else
                        {
                            vm.DoSelectValue(_list[_position]);
                        }

					};

					view.Tag = context;
					context.result.SetTag(Resource.Id.TypeAheadTextView, position);
				}
				else
				{
					context = ((ViewHolder)view.Tag);
					// A recycled row keeps the click handler added when it was inflated; only the
					// stored position changes.
					context.result.SetTag(Resource.Id.TypeAheadTextView, position);
				}

				// Multiple-option rows take their background color from the IsSelected state
				// of the item now shown.
				if (_list[position].IsMultipleOption)
					context.result.SetBackgroundColor(_list[position].IsSelected ? Android.Graphics.Color.Gray : Android.Graphics.Color.White);
				context.result.Text = _list[position].Value?.ToString();

				return view;
			}

			private ViewHolder context;
		}


		/// <summary>
		/// View holder.
		/// <see cref="Java.Lang.Object"/>
		/// </summary>
		public class ViewHolder : Java.Lang.Object
		{
			public TextView result;
		} 

    }
}
