/*
 * Binds the depot list for the fleet. The search text filters the depots through the view model,
 * and tapping one runs DepotsNavigationCommand. MvxFragmentPresentation with AddToBackStack puts
 * the fragment on the back stack, so back returns to the previous fragment.
 */
using Android.OS;
using Android.Views;
using Android.Widget;

using Belvabex.ToolboxTouch.App.Core.ViewModels;
using Belvabex.ToolboxTouch.Droid.App.Adapters;
using Belvabex.ToolboxTouch.Droid.App.Converters;

using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Views;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace Belvabex.ToolboxTouch.Droid.App.Fragments
{
	/// <summary>
	/// The fleet's depots for the in-service tab (and the quick check / scrapped inspection entry
	/// from the fleet list): search the depots, tap one to open its vehicles.
	/// </summary>
	[MvxFragmentPresentation(AddToBackStack = true)]
	public class DepotsPageView : BaseFragment<DepotsPageViewModel>
	{
		/// <summary>
		/// Android needs a public parameterless constructor to recreate the fragment, for example
		/// after the process has been restored.
		/// </summary>
		public DepotsPageView()
		{
		}

		/// <summary>
		/// Sets the view model directly when the fragment is built in code, rather than leaving it
		/// to be resolved later.
		/// </summary>
		public DepotsPageView(DepotsPageViewModel viewModel)
		{
			ViewModel = viewModel;
		}

		/// <summary>
		/// FragmentId gives the layout resource for this fragment.
		/// </summary>
		protected override int FragmentId => Resource.Layout.DepotsPageView;

		public override void OnViewCreated(View view, Bundle savedInstanceState)
		{
			base.OnViewCreated(view, savedInstanceState);

			var list = view.FindViewById<MvxListView>(Resource.Id.locations_list);
			// The custom adapter is set before the bindings are applied, so the ItemsSource
			// binding fills this adapter. It shares the fragment's BindingContext.
			list.Adapter = new LocationsListViewAdapter(Context, BindingContext);

			var set = this.CreateBindingSet<DepotsPageView, DepotsPageViewModel>();
			set.Bind(view.FindViewById<TextView>(Resource.Id.TitleTextView)).For(v => v.Text).To(vm => vm.LocationTitle);
			set.Bind(view.FindViewById<EditText>(Resource.Id.locationInputTextView)).For(v => v.Text).To(vm => vm.DepotsSearchText);
			set.Bind(view.FindViewById<EditText>(Resource.Id.locationInputTextView)).For(v => v.Hint).To(vm => vm.SearchLocationsPlaceholder);
			set.Bind(list).For(v => v.ItemsSource).To(vm => vm.DepotsColl);
			// Tapping a depot runs DepotsNavigationCommand with the tapped item.
			set.Bind(list).For(v => v.ItemClick).To(vm => vm.DepotsNavigationCommand);
			set.Bind(view.FindViewById<TextView>(Resource.Id.EmptyMetricView)).For(v => v.Text).To(vm => vm.EmptyDepotsText);
			// HasDepots reaches the empty message only through BooleanInverseVisibilityConverter.
			set.Bind(view.FindViewById<TextView>(Resource.Id.EmptyMetricView)).For(v => v.Visibility).To(vm => vm.HasDepots).WithConversion<BooleanInverseVisibilityConverter>();
			set.Apply();
		}
	}
}
