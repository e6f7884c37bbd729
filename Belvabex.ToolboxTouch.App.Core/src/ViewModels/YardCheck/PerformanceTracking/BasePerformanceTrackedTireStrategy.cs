/*
 * Runs a cascading size, brand and pattern picker for a tire tracked in a fleet, opening a
 * single-selection screen for each step and keeping the choices in protected fields. Derived
 * classes supply the master-data products (ParentItems), the filters that narrow them to the
 * chosen size and brand, and the lookups from a product to its brand, pattern and owning product.
 * A new size clears brand and pattern, and a new brand clears pattern. Populate must fill
 * masterDataSizes before SelectSize or SetSelectedItemsFromProduct reads it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Belvabex.Common.App.Core.ViewModels.Selection;
using Belvabex.Common.App.Core.ViewModels.Selection.Models;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services.UnitConverter;
using Belvabex.ToolboxTouch.Domain.Model;
using Belvabex.ToolboxTouch.Domain.Model.Interfaces;
using Belvabex.ToolboxTouch.Domain.PerformanceTracking.Model;
using MvvmCross.Navigation;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels.YardCheck.PerformanceTracking
{
	public abstract class BasePerformanceTrackedTireStrategy<TMasterDataItem, TFleetItem> : IPerformanceTrackedTireCreationStrategy
	where TMasterDataItem : Product
	{
		protected readonly IFleetService fleetService;
		protected readonly ITreadDepthUnitConverterService treadDepthUnitConverterService;
		protected readonly IResourceLoader resourceLoader;
		protected readonly IMvxNavigationService navigationService;
		readonly IMasterService masterService;
		/// <summary>
		/// Taken from the nullable constructor argument with .Value, so a null fleet id throws
		/// InvalidOperationException at construction.
		/// </summary>
		protected readonly int fleetId;

		protected List<TFleetItem> fleetItems;
		protected Size selectedSize;
		protected IHasIdAndNameProperty selectedBrand;
		protected IHasIdAndNameProperty selectedPattern;
		protected List<Size> masterDataSizes;
		protected IEnumerable<IHasIdAndNameProperty> masterDataBrands;
		protected IEnumerable<IHasIdAndNameProperty> masterDataPatterns;

		/// <summary>
		/// SelectBrand narrows ParentItems with SizeFilter alone, and SelectPattern applies
		/// SizeFilter and then BrandFilter.
		/// </summary>
		protected abstract System.Func<TMasterDataItem, bool> SizeFilter { get; }
		protected abstract System.Func<TMasterDataItem, bool> BrandFilter { get; }
		protected abstract IEnumerable<TMasterDataItem> ParentItems { get; }

		protected BasePerformanceTrackedTireStrategy(
			IFleetService fleetService,
		    ITreadDepthUnitConverterService treadDepthUnitConverterService,
			IResourceLoader resourceLoader,
			IMvxNavigationService navigationService,
			IMasterService masterService,
			int? fleetId)
		{
			this.fleetService = fleetService;
			this.treadDepthUnitConverterService = treadDepthUnitConverterService;
			this.resourceLoader = resourceLoader;
			this.navigationService = navigationService;
			this.masterService = masterService;
			this.fleetId = fleetId.Value;
		}

		/// <summary>
		/// For fleet id 42 this yields "FleetId,42,NAVIGATE_TO_FLEET_AS_FLEET".
		/// </summary>
		protected string OldNavigationParameter => $"FleetId,{fleetId},NAVIGATE_TO_FLEET_AS_FLEET";

		public async Task SelectSize()
		{
			var selectableSizes = masterDataSizes.Select(s => new Selectable { Id = s.Id, DisplayText = s.Name });
			var selectedNode = selectableSizes.FirstOrDefault(t => t.Id == selectedSize?.Id);

			var selectionArgs = BaseSelectionArgs.Create(selectableSizes,
														 selectedNode,
														 resourceLoader.GetString("SelectTireSize"),
														 searchPlaceholder: resourceLoader.GetString("SearchTireSize"));

			selectionArgs.ShouldShowHeaderActionButton = true;
			selectionArgs.HeaderActionButtonText = resourceLoader.GetString("AddTireSizes");

			var selectedTireSize = await navigationService
											   .Navigate<SingleSelectionViewModel, BaseSelectionArgs, BaseSelectionResult>
												(selectionArgs);

			// The "AddTireSizes" header button hands off to the registration flow and leaves the
			// stored selections untouched here.
			if (selectedTireSize.DidSelectHeaderButtonAction)
			{
				await GetTireFromRegistrationPage();
			}
			else if (selectedTireSize.SelectedItem != null)
			{
				var tempSelectedSize = masterDataSizes.FirstOrDefault(size => size.Id == selectedTireSize.SelectedItem.Id);
				// Picking a different size entry invalidates the dependent brand and pattern,
				// because they were filtered by the old size.
				if (tempSelectedSize != selectedSize)
				{
					selectedBrand = null;
					selectedPattern = null;
				}
				selectedSize = tempSelectedSize;
			}
			else
			{
				// Closing the picker without a choice clears the whole chain.
				selectedSize = null;
				selectedBrand = null;
				selectedPattern = null;
			}
		}

		public async Task SelectBrand()
		{
			// Grouping by BrandId and keeping the first product means each brand is resolved once,
			// and WhenAll runs those lookups concurrently. For example, five products spread over
			// two brands trigger two lookups.
			var brands = await Task.WhenAll(FilteredProducts(SizeFilter)
														   .GroupBy(p => p.BrandId)
														   .Select(p => p.First())
                                                           .Select(GetBrandFromProduct));

			var items = brands.Select(s => new Selectable { Id = s.Id, DisplayText = s.Name });
			var selectedBrand = items.FirstOrDefault(t => t.Id == this.selectedBrand?.Id);

			var selectedTireBrand = await navigationService
											.Navigate<SingleSelectionViewModel, BaseSelectionArgs, BaseSelectionResult>
											(BaseSelectionArgs.Create(items,
																	  selectedBrand,
																	  resourceLoader.GetString("SelectBrand"),
																	  searchPlaceholder: resourceLoader.GetString("SearchForABrand")));
			if (selectedTireBrand.SelectedItem != null)
			{
				var tempBrand = brands.FirstOrDefault(size => size.Id == selectedTireBrand.SelectedItem.Id);
				// IHasIdAndNameProperty is an interface, so != compares references. The pattern
				// survives only if the lookup returned the same instance that was stored before.
				if (tempBrand != this.selectedBrand)
				{
					this.selectedPattern = null;
				}
				this.selectedBrand = tempBrand;
			}
			else
			{
				this.selectedBrand = null;
				this.selectedPattern = null;
			}
		}

		public async Task SelectPattern()
		{
			// Filters by both the chosen size and brand, then resolves one product per PatternId,
			// in the same way as SelectBrand.
			var patterns = await Task.WhenAll(
			  FilteredProducts(SizeFilter, BrandFilter)
				.GroupBy(p => p.PatternId)
				.Select(p => p.First())
				.Select(GetPatternFromProduct));

			var items = patterns.Select(s => new Selectable { Id = s.Id, DisplayText = s.Name });
			var selectedPattern = items.FirstOrDefault(t => t.Id == this.selectedPattern?.Id);

			var patternResult = await navigationService
											   .Navigate<SingleSelectionViewModel, BaseSelectionArgs, BaseSelectionResult>
											   (BaseSelectionArgs.Create(items,
                                                                         selectedPattern,
																		 resourceLoader.GetString("SelectPattern"),
																		 searchPlaceholder: resourceLoader.GetString("SearchForAPattern")));

			// Unlike size and brand, pattern is last in the chain, so there is nothing further to
			// reset.
			if (patternResult.SelectedItem != null)
			{
				this.selectedPattern = patterns.FirstOrDefault(size => size.Id == patternResult.SelectedItem.Id);
			}
			else
			{
				this.selectedPattern = null;
			}
		}

		/// <summary>
		/// A size with Id 0 is treated as no size and stored as null.
		/// </summary>
		public void SetPrepopulatedSize(Size size) => selectedSize = selectedSize = size.Id == 0 ? null : size;

		/// <summary>
		/// This is virtual so that derived strategies can also clear their own extra selections.
		/// </summary>
		public virtual void ResetSelections() { selectedSize = null; selectedBrand = selectedPattern = null; }

		public string GetSizeName() => selectedSize?.Name;

		public string GetBrandName() => selectedBrand?.Name;

		public string GetPatternName() => selectedPattern?.Name;

		public virtual string GetCasingName() => null;

		protected async Task<Size> GetSizeFromProduct(Product product) => await masterService.GetSizeAsync(product.SizeId);

		/// <summary>
		/// Each filter is chained with Where, and evaluation is deferred until ToList. When no
		/// filters are passed, every ParentItems entry is returned.
		/// </summary>
		private List<TMasterDataItem> FilteredProducts(params System.Func<TMasterDataItem, bool>[] filters)
		{
			var filtered = ParentItems;

			foreach (var filter in filters)
			{
				filtered = filtered.Where(filter);
			}

			return filtered.ToList();
		}

		protected abstract Task<IHasIdAndNameProperty> GetBrandFromProduct(Product product);
		protected abstract Task<IHasIdAndNameProperty> GetPatternFromProduct(Product product);
		protected abstract Task<Product> GetProductForTire(PerformanceTrackingTire tire);

		public abstract Task Populate();

		/// <summary>
		/// The size is fetched through masterService by the product's SizeId, rather than taken
		/// from masterDataSizes, so this works without Populate having run.
		/// </summary>
		public virtual async Task SetExistingSelections(PerformanceTrackingTire tire)
		{
			var product = await GetProductForTire(tire);

			selectedSize = await GetSizeFromProduct(product);
			selectedBrand = await GetBrandFromProduct(product);
			selectedPattern = await GetPatternFromProduct(product);
		}

		/// <summary>
		/// Populate runs first so that masterDataSizes is loaded. The size is then taken from that
		/// list, so SelectSize can later preselect it by Id.
		/// </summary>
		protected async Task SetSelectedItemsFromProduct(Product product)
		{
			await Populate();

			selectedSize = masterDataSizes.FirstOrDefault(size => size.Id == product.SizeId);
			selectedBrand = await GetBrandFromProduct(product);
			selectedPattern = await GetPatternFromProduct(product);
		}

		/// <summary>
		/// A missing depth returns null without querying the fleet. Otherwise the fleet's country
		/// unit is fetched on every call, and the millimetre value is converted into it.
		/// </summary>
		protected async Task<double?> GetFleetTreadUnitConvertedTreadDepth(double? originalTreadDepth)
		{
			if (!originalTreadDepth.HasValue)
				return (double?)null;

			var treadDepthUnit = await fleetService.GetCountryTreadDepthUnitByFleetIdAsync(fleetId);
			return treadDepthUnitConverterService.ConvertFromMilliMeter(originalTreadDepth.Value, treadDepthUnit);
		}

		public abstract Task<double?> GetOriginalTreadDepth();

		public abstract Task<PerformanceTrackingTire> GetTireFromSelections();

		public abstract Task SelectCasing();

		public abstract Task GetTireFromRegistrationPage();
	}
}
