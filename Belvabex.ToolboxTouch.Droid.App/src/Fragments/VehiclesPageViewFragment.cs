/*
 * Binds the vehicle list of the selected depot. The title shows the depot name, the search text
 * goes to VehicleSearchText, and tapping a vehicle runs VehicleNavigationCommand. The add view
 * runs AddVehicleCommand, and an empty message takes its visibility from HasVehicles.
 */
using Android.OS;
using Android.Views;
using Android.Widget;

using Belvabex.ToolboxTouch.App.Core.ViewModels;
using Belvabex.ToolboxTouch.Droid.App.Adapters;
using Belvabex.ToolboxTouch.Droid.App.Converters;

using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Binding.Views;

namespace Belvabex.ToolboxTouch.Droid.App.Fragments
{
	/// <summary>
	/// The vehicles of the selected depot for an in-service inspection: search, tap a vehicle to
	/// inspect it, add a new one.
	/// </summary>
	public class VehiclesPageViewFragment : BaseFragment<VehiclesPageViewModel>
	{
		/// <summary>
		/// Android needs this parameterless constructor to recreate the fragment.
		/// </summary>
		public VehiclesPageViewFragment()
		{
		}

		/// <summary>
		/// Sets the view model directly when the fragment is created in code.
		/// </summary>
		public VehiclesPageViewFragment(VehiclesPageViewModel viewModel)
		{
			ViewModel = viewModel;
		}

		protected override int FragmentId => Resource.Layout.VehiclesPageView;

		public override void OnViewCreated(View view, Bundle savedInstanceState)
		{
			base.OnViewCreated(view, savedInstanceState);

			var list = view.FindViewById<MvxListView>(Resource.Id.list_view);
			// VehiclePageListViewAdapter is set before binding, so DisplayedVehicles fills this
			// adapter within the fragment's BindingContext.
			list.Adapter = new VehiclePageListViewAdapter(Context, BindingContext);

			var set = this.CreateBindingSet<VehiclesPageViewFragment, VehiclesPageViewModel>();
			// The title shows the selected depot's name rather than a fixed page title.
			set.Bind(view.FindViewById<TextView>(Resource.Id.TitleTextView)).For(v => v.Text).To(vm => vm.SelectedDepotName);
			set.Bind(view.FindViewById<EditText>(Resource.Id.TypeAheadTextView)).For(v => v.Text).To(vm => vm.VehicleSearchText);
			set.Bind(list).For(v => v.ItemsSource).To(vm => vm.DisplayedVehicles);
			set.Bind(list).For(v => v.ItemClick).To(vm => vm.VehicleNavigationCommand);
			set.Bind(view.FindViewById<TextView>(Resource.Id.EmptyMetricView)).For(v => v.Text).To(vm => vm.EmptyVehiclesText);
			set.Bind(view.FindViewById<TextView>(Resource.Id.EmptyMetricView)).For(v => v.Visibility).To(vm => vm.HasVehicles).WithConversion<BooleanInverseVisibilityConverter>();
			// add_new is found as a plain View, so any view type in the layout can serve as the
			// add control. Only its click is bound.
			set.Bind(view.FindViewById<View>(Resource.Id.add_new)).For(v => v.BindClick()).To(vm => vm.AddVehicleCommand);
			set.Apply();
		}
	}
}
