/*
 * Shows a tire card as an expandable list of the view model's sub view models, placed in the
 * activity's content frame and added to the back stack. OnViewCreated makes the layout's toolbar
 * the action bar with a back arrow. It then waits for the view model's initialization before
 * binding the title and list and opening every group. The toolbar arrow and the back path both go
 * through HandleOnBackPressed, which hides the keyboard and runs GoBackCommand.
 */
namespace Belvabex.ToolboxTouch.Droid.App.Fragments.Tracker
{
	using System;
	using Android.Content;
	using Android.Graphics;
	using Android.OS;
	using Android.Views;
	using Android.Widget;
	using AndroidX.AppCompat.Widget;
	using AndroidX.Core.Content;
	using Belvabex.ToolboxTouch.App.Core.ViewModels;
	using Belvabex.ToolboxTouch.Droid.App.Adapters;
	using Belvabex.ToolboxTouch.Droid.App.ExtensionMethods;
	using Belvabex.ToolboxTouch.Droid.App.Interfaces;
	using MvvmCross.Binding.BindingContext;
	using MvvmCross.Platforms.Android.Binding.Views;
	using MvvmCross.Platforms.Android.Presenters.Attributes;
	using MvvmCross.WeakSubscription;

	[MvxFragmentPresentation(fragmentContentId: Resource.Id.activity_content_frame, addToBackStack: true)]
	public class TrackerTireCardFragment : BaseFragment<TrackerTireCardViewModel>, IHandleBackNavigation
    {
		/// <summary>
		/// Set only in BindListView, so it stays null until initialization finishes; ExpandAllTabs
		/// checks for that.
		/// </summary>
		MvxExpandableListView ExpandableListView;
		private TrackerTireCardListViewAdapter ExpandableListAdapter;

		protected override int FragmentId => Resource.Layout.fragment_tracker_tire_card;

		public override async void OnViewCreated(View view, Bundle savedInstanceState)
		{
			base.OnViewCreated(view, savedInstanceState);

			this.RequestMenuCreationFromParent()
					.TrySetAppCompatToolBar(view)
					.TrySetSupportActionBarHomeBackArrow();

			var toolbar = view.FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar);
			toolbar.NavigationClick += (s, e) =>
			{
				HandleOnBackPressed();
			};

			// Everything after this runs once initialization completes, possibly after
			// OnViewCreated has returned, so the list is unbound until then.
			await ViewModel.InitializeTask.TaskCompleted;
			SetupBindings(view);
			ExpandAllTabs();
		}

		public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
		{
			base.OnCreateOptionsMenu(menu, inflater);
			inflater.Inflate(Resource.Menu.toolbar_placeholder_menu, menu);

			// Only the first item of the placeholder menu is changed; its empty title shows no
			// text.
			var item = menu.GetItem(0);
			item.SetTitle(string.Empty);
		}

		private void SetupBindings(View view)
		{
			var set = this.CreateBindingSet<TrackerTireCardFragment, TrackerTireCardViewModel>();

			set.Bind(view.FindViewById<TextView>(Resource.Id.toolbar_title)).For(c => c.Text)
				.To(vm => vm.Title);

			BindListView(view, set);

			set.Apply();

		}

		private void BindListView(View view, MvxFluentBindingDescriptionSet<TrackerTireCardFragment, TrackerTireCardViewModel> bindingSet)
		{
			ExpandableListView = view.FindViewById<MvxExpandableListView>(Resource.Id.list_view);

			ExpandableListAdapter = new TrackerTireCardListViewAdapter(Context, BindingContext);

			ExpandableListView.GroupTemplateId = Resource.Layout.exmaple_tire_tab_item_container;
			ExpandableListView.SetAdapter(ExpandableListAdapter);

			bindingSet.Bind(ExpandableListView).For(control => control.ItemsSource).To(vm => vm.SubViewModels);

			// Any scroll state other than idle, such as a drag or fling, closes the keyboard.
			ExpandableListView.ScrollStateChanged += (o, e) =>
			{
				if (e.ScrollState != ScrollState.Idle)
				{
					Activity.HideKeyboard();
				}
			};
		}

		private void ExpandAllTabs()
		{
			if (ExpandableListView != null && ExpandableListAdapter != null)
			{

				//Explicitly expand the expandable list to expand them all
				for (int k = 0; k < ExpandableListAdapter.GroupCount; k++)
				{
					if (!ExpandableListView.IsGroupExpanded(k))
					{
						ExpandableListView.ExpandGroup(k);
					}
				}
			}
		}

		/// <summary>
		/// Keyboard is hidden before GoBackCommand runs, so it does not stay open after leaving
		/// this screen.
		/// </summary>
		public void HandleOnBackPressed()
		{
			Activity.HideKeyboard();
			ViewModel.GoBackCommand.Execute();
		}
	}
}
