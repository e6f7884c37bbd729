/*
 * Builds new-tire performance-tracking records for one fleet from the size, brand and pattern
 * selections held in the inherited strategy base. Populate must run first. It loads the fleet's
 * new tires, attaches each tire's master product and derives the distinct sizes offered for
 * selection, and the filters and ParentItems read that loaded state. The chosen size, brand and
 * pattern then resolve to one master product. GetOriginalTreadDepth turns that product into a
 * formatted original tread depth, and GetTireFromSelections turns it into an active, non-retread
 * tire tied to the matching fleet tire. The registration page offers another route, filling the
 * selections from a newly registered tire.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Belvabex.ToolboxTouch.App.Core.ViewModels.NavigationArgs;
using Belvabex.ToolboxTouch.App.Core.ViewModels.YardCheck.PerformanceTracking.Args;
using Belvabex.ToolboxTouch.Domain.Constants;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services.Formatting;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services.UnitConverter;
using Belvabex.ToolboxTouch.Domain.Model;
using Belvabex.ToolboxTouch.Domain.Model.Interfaces;
using Belvabex.ToolboxTouch.Domain.PerformanceTracking.Model;
using MvvmCross.Navigation;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels.YardCheck.PerformanceTracking
{
    public class PerformanceTrackedTireCreationStrategy : BasePerformanceTrackedTireStrategy<NewTireProduct, FleetNewTire>
    {
        /// <summary>
        /// Also handed to the base constructor, and kept here for the new-tire master lookups
        /// below.
        /// </summary>
        private readonly IMasterService _masterService;
        private readonly ITreadDepthFormatService _treadDepthFormatService;

        public PerformanceTrackedTireCreationStrategy(IFleetService fleetService, ITreadDepthUnitConverterService treadDepthUnitConverterService, IMasterService masterService, IResourceLoader resourceLoader, IMvxNavigationService navigationService, ITreadDepthFormatService treadDepthFormatService, int fleetId)
            : base(fleetService, treadDepthUnitConverterService, resourceLoader, navigationService, masterService, fleetId)
        {
            _masterService = masterService;
            _treadDepthFormatService = treadDepthFormatService;
        }

        protected override Func<NewTireProduct, bool> SizeFilter
        {
            get
            {
                // The lambda reads selectedSize when it is invoked, so one predicate follows later
                // selection changes. The null-conditional keeps it from throwing while no size is
                // selected.
                return r => r.SizeId == selectedSize?.Id;
            }
        }

        protected override Func<NewTireProduct, bool> BrandFilter
        {
            get
            {
                // Same pattern as SizeFilter, reading selectedBrand at call time.
                return r => r.BrandId == selectedBrand?.Id;
            }
        }

        /// <summary>
        /// Projects the loaded fleet tires to their master products, so it is only complete after
        /// Populate has set each NewTireProduct.
        /// </summary>
        protected override IEnumerable<NewTireProduct> ParentItems => fleetItems.Select(x => x.NewTireProduct).ToList();

        public override async Task Populate()
        {
            fleetItems = await fleetService.GetFleetNewTiresWithoutUnknownCasingAsync(fleetId);
            // Runs one master lookup per fleet tire concurrently, and Task.WhenAll returns the
            // results in the same order as fleetItems.
            var masterTireProductsFromFleetTires = await Task.WhenAll(fleetItems.Select(x => _masterService.GetNewTireProductAsync(x.NewTireProductId)));
            var masterTireProducts = masterTireProductsFromFleetTires.ToDictionary(p => p.Id, p => p);
            // Each fleet tire gets its product through the dictionary keyed by product Id.
            fleetItems.ForEach(x => x.NewTireProduct = masterTireProducts[x.NewTireProductId]);

            // Distinct here compares Task objects, so the real de-duplication happens on the next
            // line once the sizes resolve. For example, products with sizes 5, 5 and 7 give two
            // entries, ids 5 and 7.
            var masterTireSizes = await Task.WhenAll(ParentItems.Select(GetSizeFromProduct).Distinct());
            masterDataSizes = masterTireSizes.GroupBy(s => s.Id).Select(s => s.First()).ToList();
        }

        public override async Task<double?> GetOriginalTreadDepth()
        {
            // Returns null until all three selections exist, so the field can stay empty while the
            // user is still choosing.
            if (selectedSize == null || selectedBrand == null || selectedPattern == null)
            {
                return null;
            }

            var newTireProduct = await _masterService.GetNewTireProductByIdsAsync(selectedSize.Id, selectedBrand.Id, selectedPattern.Id);
            // The master OTD is converted to the fleet's tread unit before it is formatted.
            var converted = await GetFleetTreadUnitConvertedTreadDepth(newTireProduct.OTD);

            return _treadDepthFormatService.GetFormattedTreadDepth(converted);
        }

        public override async Task<PerformanceTrackingTire> GetTireFromSelections()
        {
            // This method does not check the selections, so size, brand and pattern must all be
            // set before it is called.
            var masterTireProduct = await _masterService.GetNewTireProductByIdsAsync(selectedSize.Id, selectedBrand.Id, selectedPattern.Id);
            // The first fleet tire carrying the resolved product links the new record to the
            // fleet.
            var fleetNewTire = fleetItems.FirstOrDefault(fnt => fnt.NewTireProductId == masterTireProduct.Id);

            // The currency id stays null when the fleet has no currency.
            var tire = new PerformanceTrackingTire
            {
                FleetNewTireId = fleetNewTire.Id,
                IsActive = true,
                IsRetread = false,
                PriceCurrencyId = (await fleetService.GetCurrencyByFleetIdAsync(fleetId))?.Id,
                FleetNewTire = fleetNewTire
            };
            return tire;
        }
        public override async Task GetTireFromRegistrationPage()
        {
            var args = new RegisterNewTirePageArgs { OldNavigationParameter = OldNavigationParameter };

            // Awaits the registration page's result. A null result means the page closed without a
            // tire, and the current selections are left unchanged.
            var fleetNewTire = await navigationService.Navigate<RegisterNewTirePageViewModel, RegisterNewTirePageArgs, FleetNewTire>(args);

            if (fleetNewTire != null)
            {
                var csm = await _masterService.GetNewTireProductAsync(fleetNewTire.NewTireProductId);
                await SetSelectedItemsFromProduct(csm);
            }
        }


        public override Task SelectCasing()
        {
            // New tires have no casing, so this strategy rejects the call outright.
            throw new NotImplementedException("Casing should only be selected for retreads");
        }

        protected override async Task<Product> GetProductForTire(PerformanceTrackingTire tire)
        {
            // Requires tire.FleetNewTire to be set, as GetTireFromSelections does.
            return await _masterService.GetNewTireProductAsync(tire.FleetNewTire.NewTireProductId);
        }

        /// <summary>
        /// Brand and pattern are looked up in the new-tire master data by the product's BrandId and
        /// PatternId.
        /// </summary>
        protected override async Task<IHasIdAndNameProperty> GetBrandFromProduct(Product product)
        {
            return await _masterService.GetNewTireBrandAsync(product.BrandId);
        }

        protected override async Task<IHasIdAndNameProperty> GetPatternFromProduct(Product product)
        {
            return await _masterService.GetNewTirePatternAsync(product.PatternId);
        }
    }
}
