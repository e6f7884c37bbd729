/*
 * Binds the sensor picker for a wheel position. An MvxRecyclerView shows FilteredItems, using a
 * template selector that picks each row's layout. The add and remove buttons appear only when
 * their view-model flags allow, and an empty message appears when no sensors are available. The
 * scan icon starts a sensor scan through ScanSensorCommand.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Widget;

using Belvabex.ToolboxTouch.App.Core.ViewModels.Selection;
using Belvabex.ToolboxTouch.Droid.App.Adapters;
using Belvabex.ToolboxTouch.Droid.App.Converters;

using MvvmCross.Binding.BindingContext;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.Platforms.Android.Binding;

namespace Belvabex.ToolboxTouch.Droid.App.Activities.Tirematics
{
	/// <summary>
	/// Picks the Tirematics sensor for a wheel position: the sensors found, and buttons to add,
	/// remove or scan a sensor.
	/// </summary>
	[Activity(Label = "", Theme = "@style/Light", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
	public class TirematicsSensorSelectionActivity : BaseActivity<TirematicsSensorSelectionViewModel>
	{
		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			SetContentView(Resource.Layout.TirematicsSensorSelectionPageView);

			// TirematicsSensorSelectionSelector is assigned before ItemsSource is bound, so every
			// row is created through it.
			var list = FindViewById<MvxRecyclerView>(Resource.Id.sensor_selection_list);
			list.ItemTemplateSelector = new TirematicsSensorSelectionSelector();

			var set = this.CreateBindingSet<TirematicsSensorSelectionActivity, TirematicsSensorSelectionViewModel>();
			// The list shows FilteredItems, so what appears is whatever filtering the view model
			// has applied.
			set.Bind(list).For(v => v.ItemsSource).To(vm => vm.FilteredItems);
			set.Bind(FindViewById<TextView>(Resource.Id.sensor_selection_empty)).For(v => v.Text).To(vm => vm.EmptySensorCollectionMessage);
			// The empty message is shown when IsSearchCollectionUnavailable is true, through
			// BoolToVisibilityConverter.
			set.Bind(FindViewById<TextView>(Resource.Id.sensor_selection_empty)).For(v => v.Visibility).To(vm => vm.IsSearchCollectionUnavailable).WithConversion<BoolToVisibilityConverter>();
			set.Bind(FindViewById<TextView>(Resource.Id.sensor_selection_footer)).For(v => v.Text).To(vm => vm.FooterLabelText);
			set.Bind(FindViewById<Button>(Resource.Id.sensor_selection_add)).For(v => v.Text).To(vm => vm.AddSensorSensorButtonText);
			// The add button's visibility follows ShowAddSensorButton, while its click is bound to
			// AddSensorCommand in any case.
			set.Bind(FindViewById<Button>(Resource.Id.sensor_selection_add)).For(v => v.Visibility).To(vm => vm.ShowAddSensorButton).WithConversion<BoolToVisibilityConverter>();
			set.Bind(FindViewById<Button>(Resource.Id.sensor_selection_add)).For(v => v.BindClick()).To(vm => vm.AddSensorCommand);
			set.Bind(FindViewById<Button>(Resource.Id.sensor_selection_remove)).For(v => v.Text).To(vm => vm.RemoveSensorSensorButtonText);
			// The remove button's visibility follows ShouldShowRemoveSensorButton.
			set.Bind(FindViewById<Button>(Resource.Id.sensor_selection_remove)).For(v => v.Visibility).To(vm => vm.ShouldShowRemoveSensorButton).WithConversion<BoolToVisibilityConverter>();
			set.Bind(FindViewById<Button>(Resource.Id.sensor_selection_remove)).For(v => v.BindClick()).To(vm => vm.RemoveSensorCommand);
			// The scan control is an ImageView, with only its click bound.
			set.Bind(FindViewById<ImageView>(Resource.Id.sensor_selection_scan)).For(v => v.BindClick()).To(vm => vm.ScanSensorCommand);
			set.Apply();
		}
	}
}
