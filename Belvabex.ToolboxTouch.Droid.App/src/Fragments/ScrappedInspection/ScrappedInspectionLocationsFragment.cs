/*
 * Binds the depot list for the out-of-service tab to ScrappedInspectionLocationsViewModel. The
 * search text and the depot list come from the view model, and tapping a depot runs
 * ItemSelectedCommand. The empty message here has only its text bound.
 */
using Android.OS;
using Android.Views;
using Android.Widget;

using Belvabex.ToolboxTouch.App.Core.ViewModels;
using Belvabex.ToolboxTouch.Droid.App.Adapters;
using Belvabex.ToolboxTouch.Droid.App.Converters;

using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Views;

namespace Belvabex.ToolboxTouch.Droid.App.Fragments.ScrappedInspection
{
	/// <summary>
	/// The out-of-service tab: the fleet's depots; tapping one opens its scrapped inspections.
	/// </summary>
	public class ScrappedInspectionLocationsFragment : BaseFragment<ScrappedInspectionLocationsViewModel>
	{
		/// <summary>
		/// A public parameterless constructor is needed for Android to recreate the fragment.
		/// </summary>
		public ScrappedInspectionLocationsFragment()
		{
		}

		/// <summary>
		/// Used when the fragment is created in code with a view model that is already resolved.
		/// </summary>
		public ScrappedInspectionLocationsFragment(ScrappedInspectionLocationsViewModel viewModel)
		{
			ViewModel = viewModel;
		}

		protected override int FragmentId => Resource.Layout.ScrappedInspectionLocationsPageView;

		public override void OnViewCreated(View view, Bundle savedInstanceState)
		{
			base.OnViewCreated(view, savedInstanceState);

			var list = view.FindViewById<MvxListView>(Resource.Id.locations_list);
			// LocationsListViewAdapter is set before binding so that Depots fills this adapter.
			// DepotsPageView uses the same adapter.
			list.Adapter = new LocationsListViewAdapter(Context, BindingContext);

			var set = this.CreateBindingSet<ScrappedInspectionLocationsFragment, ScrappedInspectionLocationsViewModel>();
			set.Bind(view.FindViewById<TextView>(Resource.Id.TitleTextView)).For(v => v.Text).To(vm => vm.LocationTitle);
			set.Bind(view.FindViewById<EditText>(Resource.Id.locationInputTextView)).For(v => v.Text).To(vm => vm.DepotsSearchText);
			set.Bind(list).For(v => v.ItemsSource).To(vm => vm.Depots);
			// Tapping a depot passes the tapped item to ItemSelectedCommand.
			set.Bind(list).For(v => v.ItemClick).To(vm => vm.ItemSelectedCommand);
			set.Bind(view.FindViewById<TextView>(Resource.Id.EmptyMetricView)).For(v => v.Text).To(vm => vm.EmptyDepotsText);
			set.Apply();
		}
	}
}
