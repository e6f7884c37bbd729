/*
 * Shows a full-screen, non-cancelable dialog with a list of a view model's inspection photos, a
 * take-photo button and a toolbar done item. OnCreateView inflates the layout and wires the
 * toolbar. OnViewCreated then binds the list and button and colors the button. OnResume stretches
 * the window. Both the done item and the back path end in the view model's DoneCommand, so closing
 * is left to the view model and the dialog does not dismiss itself.
 */
namespace Belvabex.ToolboxTouch.Droid.App.Fragments.Tracker
{
	using System;
	using Android.Widget;
	using AndroidX.AppCompat.Widget;
	using AndroidX.Core.Content;
	using AndroidX.Core.Content.PM;
	using AndroidX.Core.View;
	using Belvabex.Common.App.Core.Colors;
	using Belvabex.ToolboxTouch.App.Core.ViewModels;
	using Belvabex.ToolboxTouch.Droid.App.Adapters.Tracker;
	using Belvabex.ToolboxTouch.Droid.App.ExtensionMethods;
	using Belvabex.ToolboxTouch.Droid.App.Helper;
	using Belvabex.ToolboxTouch.Droid.App.Interfaces;
	using MvvmCross.Binding.BindingContext;
	using MvvmCross.Platforms.Android.Presenters.Attributes;
	using MvvmCross.Platforms.Android.Views.Fragments;
	using Android.Content;
	using Android.Graphics;
	using Android.OS;
	using Android.Views;
	using MvvmCross.Commands;
	using MvvmCross.Platforms.Android.Binding;
	
	[MvxDialogFragmentPresentation]
	public class TrackerInspectionPhotoFragment : MvxDialogFragment<TrackerInspectionPhotoViewModel>, IHandleBackNavigation
	{
		/// <summary>
		/// Palette whose Active value colors the take-photo button text in StyleView.
		/// </summary>
		private readonly ToolboxColors ToolboxColors;

		public TrackerInspectionPhotoFragment()
		{
			ToolboxColors = new ToolboxColors();
		}

		/// <summary>
		/// Used when the Android runtime wraps an existing Java instance; it must also create
		/// ToolboxColors, because StyleView reads it.
		/// </summary>
		protected TrackerInspectionPhotoFragment(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
		{
			ToolboxColors = new ToolboxColors();
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			base.OnCreateView(inflater, container, savedInstanceState);
			var ignore = BindingInflate(Resource.Layout.fragment_tracker_inspection_photo, null);

			HasOptionsMenu = true;
			SetMenuVisibility(true);
			// The back key and outside touches do not dismiss the dialog; closing goes through
			// DoneCommand instead.
			Cancelable = false;

			// Runs before OnViewCreated and reads ViewModel.Title and DoneButtonText directly, so
			// the view model must already be attached; these texts are set once, not bound.
			BindToolbar(ignore);

			return ignore;
		}

		public override void OnViewCreated(View view, Bundle savedInstanceState)
		{
			base.OnViewCreated(view, savedInstanceState);

			SetupBindings(view);
			StyleView(view);
		}

		public override void OnResume()
		{
			base.OnResume();

			WindowManagerLayoutParams dialogWindow = Dialog.Window.Attributes;

			// -1 is MATCH_PARENT, so the dialog window fills the screen both ways; the change
			// applies only once the attributes are assigned back to the window.
			dialogWindow.Height = -1;
			dialogWindow.Width = -1;

			Dialog.Window.Attributes = dialogWindow;
		}

		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			// Only the done item is handled here; it can arrive from the options menu or from the
			// toolbar's MenuItemClick handler.
			if (item.ItemId == Resource.Id.ic_done)
			{
				ViewModel.DoneCommand.Execute();

				return true;
			}

			return base.OnOptionsItemSelected(item);
		}

		private void SetupBindings(View view)
		{
			var set = this.CreateBindingSet<TrackerInspectionPhotoFragment, TrackerInspectionPhotoViewModel>();

			SetupPhotoListView(view, set);
			BindTakeButton(view, set);

			set.Apply();
		}

		private void SetupPhotoListView(View view, MvxFluentBindingDescriptionSet<TrackerInspectionPhotoFragment, TrackerInspectionPhotoViewModel> bindingSet)
		{
			var newItemsListView = view.FindViewById<MvvmCross.Platforms.Android.Binding.Views.MvxListView>(Resource.Id.list_view);
			newItemsListView.ItemTemplateId = Resource.Layout.tire_inspection_photo_listview_item_layout;
			newItemsListView.Adapter = new TrackerInspectionPhotoListViewAdapter(Context, BindingContext);

			bindingSet.Bind(newItemsListView).For(control => control.ItemsSource).To(vm => vm.InspectionPhotoViewModels);
			bindingSet.Apply();
		}

		private void BindToolbar(View view)
		{
			// Setup Toolbar
			var toolbar = view.FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar);
			toolbar.InflateMenu(Resource.Menu.toolbar_placeholder_menu);

			// Clicks on this toolbar's own menu are forwarded by hand to OnOptionsItemSelected,
			// and the returned flag is dropped.
			toolbar.MenuItemClick += (s, e) =>
			{
				OnOptionsItemSelected(e.Item);
			};

			view.FindViewById<TextView>(Resource.Id.toolbar_title).Text = ViewModel.Title;

			var doneMenuItem = toolbar.Menu.FindItem(Resource.Id.ic_done);
			doneMenuItem.SetTitle(DimensionHelper.GetMenuItemTitle(ViewModel.DoneButtonText));
		}

		private void BindTakeButton(View view, MvxFluentBindingDescriptionSet<TrackerInspectionPhotoFragment, TrackerInspectionPhotoViewModel> bindingSet)
		{
			var takePictureButton = view.FindViewById<Button>(Resource.Id.add_new_item_button);

			// Bind Text
			bindingSet.Bind(takePictureButton).For(c => c.Text).To(vm => vm.TakePhotoButtonText);

			bindingSet.Bind(takePictureButton).For(c => c.BindClick()).To(vm => vm.TakePhotoCommand);
		}

		private void StyleView(View view)
		{
			var textColor = Color.ParseColor(ToolboxColors.Active);
			StyleButton(view, textColor, Resource.Id.add_new_item_button);
		}

		/// <summary>
		/// Gives every listed button id the same text color; StyleView passes only the take-photo
		/// button.
		/// </summary>
		private void StyleButton(View view, Color textColor, params int[] buttonIds)
		{
			foreach (var buttonId in buttonIds)
			{
				var button = view.FindViewById<Button>(buttonId);
				button.SetTextColor(textColor);
			}
		}

		/// <summary>
		/// Hides the keyboard, then awaits DoneCommand; being async void, the caller resumes at the
		/// first await and does not wait for the command.
		/// </summary>
		public async void HandleOnBackPressed()
		{
			Activity.HideKeyboard();

			await ViewModel.DoneCommand.ExecuteAsync();
		}
	}
}
