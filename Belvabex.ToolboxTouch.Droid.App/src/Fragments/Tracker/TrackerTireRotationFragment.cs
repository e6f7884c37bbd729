/*
 * Android screen for a tire rotation tracker that binds a toolbar title, a list of mounting
 * positions and a list of demounted tires to TrackerTireRotationViewModel through MvvmCross.
 * OnViewCreated sets up the toolbar and options menu first, then builds a single binding set that
 * three helper methods add to before it is applied once. The save menu item and both back routes
 * only forward to view model commands.
 */
using System;
using Android.OS;
using Android.Views;
using Android.Widget;
using Belvabex.ToolboxTouch.App.Core.ViewModels;
using Belvabex.ToolboxTouch.Droid.App.Adapters;
using Belvabex.ToolboxTouch.Droid.App.Converters;
using Belvabex.ToolboxTouch.Droid.App.ExtensionMethods;
using Belvabex.ToolboxTouch.Droid.App.Interfaces;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace Belvabex.ToolboxTouch.Droid.App.Fragments.Tracker
{
	/// <summary>
	/// Shown inside the host frame layout and added to the back stack, so back navigation can pop
	/// it.
	/// </summary>
	[MvxFragmentPresentation(
		fragmentContentId: Resource.Id.fragmentHostFrameLayout,
		addToBackStack: true,
		popBackStackImmediateFlag: MvxPopBackStack.Inclusive)]
	public class TrackerTireRotationFragment
		: BaseFragment<TrackerTireRotationViewModel>,
		IHandleBackNavigation
	{
		protected override int FragmentId => Resource.Layout.fragment_tracker_tire_rotation;

		public override void OnViewCreated(View view, Bundle savedInstanceState)
		{
			base.OnViewCreated(view, savedInstanceState);

			// Requests the options menu so the save item can be inflated, then sets up this view's
			// toolbar with a back arrow.
			this.RequestMenuCreationFromParent()
				.TrySetAppCompatToolBar(view)
				.TrySetSupportActionBarHomeBackArrow();

			// Bindings are built after the toolbar setup because they look up views inside the
			// created layout.
			SetupBindings(view);
		}

		public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
		{
			base.OnCreateOptionsMenu(menu, inflater);

			inflater.Inflate(Resource.Menu.toolbar_save, menu);
		}

		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			switch (item.ItemId)
			{
				case Resource.Id.menuSave:
					// The save command is started without being awaited, so this handler returns
					// at once.
					ViewModel.SaveCommand.ExecuteAsync();
					break;
			}

			// The base handler still runs for every item, including save.
			return base.OnOptionsItemSelected(item);
		}

		private void SetupBindings(View view)
		{
			// All three helpers add to this one set, and nothing is bound until Apply runs at the
			// end.
			var bindingSet = this.CreateBindingSet<TrackerTireRotationFragment, TrackerTireRotationViewModel>();

			/* Toolbar */
			BindToolBar(bindingSet, view);

			/* MountingPosition ListView */
			BindMountingPositionList(bindingSet, view);

			/* Unassigned ListView */
			BindUnassignedList(bindingSet, view);

			bindingSet.Apply();
		}

		private void BindToolBar(MvxFluentBindingDescriptionSet<TrackerTireRotationFragment, TrackerTireRotationViewModel> bindingSet, View view)
		{
			var tb = view.FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar);
			// The toolbar arrow uses the same handler as the back navigation interface, so both
			// paths run GoBackCommand.
			tb.NavigationClick += (s, e) => HandleOnBackPressed();

			bindingSet
				.Bind(view.FindViewById<TextView>(Resource.Id.toolbarTitle))
				.For(c => c.Text)
				.To(vm => vm.TitleText);
		}

		private void BindMountingPositionList(MvxFluentBindingDescriptionSet<TrackerTireRotationFragment, TrackerTireRotationViewModel> bindingSet, View view)
		{
			// Both lists reuse one included layout, so each header is looked up inside its own
			// include view.
			var includerMountingPositions = view.FindViewById<View>(Resource.Id.includeTireRotationMountingPositions);

			bindingSet
				.Bind(includerMountingPositions.FindViewById<TextView>(Resource.Id.includeTextViewListHeader))
				.For(c => c.Text)
				.To(vm => vm.MountingPositionHeaderText);

			var listViewMountingPositions = view.FindViewById<MvvmCross.Platforms.Android.Binding.Views.MvxListView>(Resource.Id.includeListViewItems);
			listViewMountingPositions.ItemTemplateId = Resource.Layout.layout_tire_rotation_mounting_positions_item;
			// The adapter gets this fragment's binding context so each row can bind to its item.
			listViewMountingPositions.Adapter = new TrackerTireRotationMountingPositionListViewAdapter(this.Context, BindingContext);

			bindingSet.Bind(listViewMountingPositions)
				.For(c => c.ItemsSource)
				.To(vm => vm.MountingPositions);

			// Tapping a row executes MountingPositionSelectionCommand with that row's item.
			bindingSet.Bind(listViewMountingPositions)
				.For(c => c.ItemClick)
				.To(vm => vm.MountingPositionSelectionCommand);
		}

		private void BindUnassignedList(MvxFluentBindingDescriptionSet<TrackerTireRotationFragment, TrackerTireRotationViewModel> bindingSet, View view)
		{
			var unassignedLayout = view.FindViewById<View>(Resource.Id.includeTireRotationUnassigned);

			bindingSet
				.Bind(unassignedLayout.FindViewById<TextView>(Resource.Id.includeTextViewListHeader))
				.For(c => c.Text)
				.To(vm => vm.UnassignedHeaderText);

			var listViewMountingPositions = unassignedLayout.FindViewById<MvvmCross.Platforms.Android.Binding.Views.MvxListView>(Resource.Id.includeListViewItems);
			listViewMountingPositions.ItemTemplateId = Resource.Layout.layout_tire_rotation_mounting_position_unassigned_item;
			listViewMountingPositions.Adapter = new TrackerTireRotationUnassignedListViewAdapter(this.Context, BindingContext);

			bindingSet.Bind(listViewMountingPositions)
				.For(c => c.ItemsSource)
				.To(vm => vm.DemountedTires);

			// The list and the footer instruction below share one flag with opposite converters:
			// when it is true the list shows and the instruction hides, and when it is false the
			// instruction shows instead.
			bindingSet.Bind(listViewMountingPositions)
				.For(c => c.Visibility)
				.To(vm => vm.IsDemountTableVisible)
				.WithConversion<BoolToVisibilityConverter>();

			var footerUnassignedInstruction = view.FindViewById<TextView>(Resource.Id.includeFooterInstruction);

			bindingSet
				.Bind(footerUnassignedInstruction)
				.For(c => c.Text)
				.To(vm => vm.RotateTireUnassignedInstructions);

			bindingSet
				.Bind(footerUnassignedInstruction)
				.For(c => c.Visibility)
				.To(vm => vm.IsDemountTableVisible)
				.WithConversion<BooleanInverseVisibilityConverter>();
		}

		/// <summary>
		/// Leaving the screen is left to GoBackCommand rather than done here.
		/// </summary>
		public async void HandleOnBackPressed()
		{
			await ViewModel.GoBackCommand.ExecuteAsync();
		}
	}
}
