/*
 * Supplies the retread side of a performance-tracking tire picker that is built on a generic base
 * strategy. It loads the fleet's retreads with their master catalog products and filters them by
 * the chosen size and brand. It then turns the current size, brand, pattern and casing selections
 * into a PerformanceTrackingTire. Populate must run first, because it fills fleetItems and
 * masterDataSizes, which ParentItems and the size choices read. The casing is a fleet new tire
 * kept in selectedCasingForRetread; it is picked on a single-selection page limited to the
 * selected size, restored from an existing tire, and cleared with the other selections.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Belvabex.Common.App.Core.ViewModels.Selection;
using Belvabex.Common.App.Core.ViewModels.Selection.Models;
using Belvabex.ToolboxTouch.App.Core.ViewModels.NavigationArgs;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services.Formatting;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services.UnitConverter;
using Belvabex.ToolboxTouch.Domain.Model;
using Belvabex.ToolboxTouch.Domain.PerformanceTracking.Model;
using MvvmCross.Navigation;
using Belvabex.ToolboxTouch.Domain.Model.Interfaces;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels.YardCheck.PerformanceTracking
{
    public class PerformanceTrackedRetreadCreationStrategy : BasePerformanceTrackedTireStrategy<RetreadProduct, FleetRetread>
    {
        private readonly IMasterService masterService;
        private readonly ITreadDepthFormatService treadDepthFormatService;
        private readonly ISelectableObjectFactory selectableObjectFactory;
        /// <summary>
        /// Casing chosen for the retread, null until picked or restored; its Id becomes
        /// FleetNewTireId on the tire built by GetTireFromSelections.
        /// </summary>
        private FleetNewTire selectedCasingForRetread;

        public PerformanceTrackedRetreadCreationStrategy(IFleetService fleetService, 
                                                  ITreadDepthUnitConverterService treaddepthUnitConverterService,
                                                  IMasterService masterService,
                                                  IResourceLoader resourceLoader,
                                                  IMvxNavigationService navigationService,
                                                  ITreadDepthFormatService treadDepthFormatService,
                                                  int fleetId,
                                                  ISelectableObjectFactory selectableObjectFactory) : base(fleetService, treaddepthUnitConverterService, resourceLoader, navigationService, masterService, fleetId)
        {
            this.masterService = masterService;
            this.treadDepthFormatService = treadDepthFormatService;
            this.selectableObjectFactory = selectableObjectFactory;
        }

        /// <summary>
        /// A product passes only when its SizeId equals the Id of the selected size, and likewise
        /// for the brand on the next line.
        /// </summary>
        protected override Func<RetreadProduct, bool> SizeFilter => r => r.SizeId == selectedSize?.Id;
        protected override Func<RetreadProduct, bool> BrandFilter => r => r.BrandId == selectedBrand?.Id;
        /// <summary>
        /// Relies on Populate having attached RetreadProduct to each fleet item, and builds a new
        /// list every time it is read.
        /// </summary>
        protected override IEnumerable<RetreadProduct> ParentItems => fleetItems.Select(x => x.RetreadProduct).ToList();

        public override async Task Populate()
        {
            this.fleetItems = await fleetService.GetFleetRetreadsAsync(this.fleetId);
            // The catalog is keyed by product Id, so ToDictionary throws if two master products
            // share an Id, and the indexer on the next line throws if a fleet retread points to a
            // product that is not in the catalog.
            var masterRetreadProducts = (await masterService.GetAllRetreadProductAsync()).ToDictionary(x => x.Id);
            fleetItems.ForEach(x => x.RetreadProduct = masterRetreadProducts[x.RetreadProductId]);
            // Distinct acts on the Task objects rather than on the sizes, so duplicate sizes
            // survive this line; for example, three products sharing size 5 give three size
            // entries, which the next line reduces to one by keeping the first per Id.
            var sizes = await Task.WhenAll(ParentItems.Select(GetSizeFromProduct).Distinct());
            masterDataSizes = sizes.GroupBy(s => s.Id).Select(s => s.First()).ToList();
        }

        public override async Task<double?> GetOriginalTreadDepth()
        {
            // No depth can be shown until size, brand and pattern are all chosen.
            if (selectedSize is null || selectedBrand is null || selectedPattern is null)
                return null;

            var masterRetreadProduct = await masterService.GetRetreadProductByIdsAsync(selectedSize.Id, selectedBrand.Id, selectedPattern.Id);
            // The catalog OTD is converted to the fleet's tread depth unit before it is formatted
            // for display.
            double? originalTreadDepth = await GetFleetTreadUnitConvertedTreadDepth(masterRetreadProduct.OTD);
            return treadDepthFormatService.GetFormattedTreadDepth(originalTreadDepth);
        }

        public override async Task<PerformanceTrackingTire> GetTireFromSelections()
        {
            var masterRetreadProduct = await masterService.GetRetreadProductByIdsAsync(selectedSize.Id, selectedBrand.Id, selectedPattern.Id);
            // When the fleet has no retread with the matched product, both FleetRetreadId and
            // FleetRetread are left null on the returned tire.
            var fleetRetread = fleetItems.FirstOrDefault(fnt => fnt.RetreadProductId == masterRetreadProduct.Id);
            return new PerformanceTrackingTire
            {
                FleetNewTireId = selectedCasingForRetread?.Id,
                FleetRetreadId = fleetRetread?.Id,
                IsActive = true,
                IsRetread = true,
                PriceCurrencyId = (await fleetService.GetCurrencyByFleetIdAsync(this.fleetId))?.Id,
                FleetRetread = fleetRetread,
            };
        }

        public override async Task SelectCasing()
        {
            var unsortedFleetNewTires = await fleetService.GetFleetNewTiresWithoutUnknownCasingAsync(fleetId);
            // Sorted by product name so the casing list shows in alphabetical order.
            var fleetNewTires = unsortedFleetNewTires.OrderBy(x => x.ProductName).ToList();

            var newTireProducts = await masterService.GetNewTireProductsWithIds(fleetNewTires.Select(s => s.NewTireProductId));

            // The inner join drops fleet tires whose product was not returned and attaches the
            // product to the rest; the filter then keeps only casings whose size matches the
            // selected retread size.
            fleetNewTires = fleetNewTires
                .Join(newTireProducts, fleetNewTire => fleetNewTire.NewTireProductId, newTireProduct => newTireProduct.Id, (fnt, ntp) =>
                    {
                        fnt.NewTireProduct = ntp;
                        return fnt;
                    })
               .Where(x => x.NewTireProduct.SizeId == selectedSize?.Id).ToList();

            // Deferred query, so Build runs again each time the sequence is enumerated, once here
            // for the preselection and again on the selection page.
            IEnumerable<ISelectable> selectableCasings = fleetNewTires.Select(casing => selectableObjectFactory.Build(casing));

            // Passes the current casing as the preselected item so the page opens with it marked.
            var baseSelectionArgs = BaseSelectionArgs.Create(selectableCasings,
                                                             selectableCasings.FirstOrDefault(x => x.Id == selectedCasingForRetread?.Id),
                                                             resourceLoader.GetString("Casing"),
                                                             null,
                                                             resourceLoader.GetString("SearchForACasing"));

            var selection = await navigationService.Navigate<SingleSelectionViewModel, BaseSelectionArgs, BaseSelectionResult>(baseSelectionArgs);
            // A cancelled page or an empty choice keeps the previously selected casing.
            if (selection?.SelectedItem != null)
                selectedCasingForRetread = fleetNewTires.FirstOrDefault(fnt => selection.SelectedItem.Id == fnt.Id);
        }

        public override void ResetSelections()
        {
            base.ResetSelections();
            // The casing lives only in this strategy, so it is cleared here after the base reset.
            this.selectedCasingForRetread = null;
        }

        public override string GetCasingName()
        {
            return selectedCasingForRetread?.ProductName;
        }

        public override async Task SetExistingSelections(PerformanceTrackingTire tire)
        {
            await base.SetExistingSelections(tire);
            // A tire without a casing Id leaves the current casing as it is instead of clearing
            // it.
            if (tire.FleetNewTireId.HasValue)
            {
                var fleetNewTire = await fleetService.GetFleetNewTireByIdAsync(tire.FleetNewTireId.Value);
                selectedCasingForRetread = fleetNewTire;
            }
        }

        protected override async Task<Product> GetProductForTire(PerformanceTrackingTire tire)
        {
            // Requires tire.FleetRetread to be set, since its product Id drives the lookup.
            return await masterService.GetRetreadProductByIdAsync(tire.FleetRetread.RetreadProductId);
        }

        protected override async Task<IHasIdAndNameProperty> GetBrandFromProduct(Product product)
        {
            return await masterService.GetRetreadBrandAsync(product.BrandId);
        }

        protected override async Task<IHasIdAndNameProperty> GetPatternFromProduct(Product product)
        {
            return await masterService.GetRetreadPatternAsync(product.PatternId);
        }

        public override async Task GetTireFromRegistrationPage()
        {
            var navigationArgs = new RegisterRetreadPageArgs() { OldNavigationParameter = this.OldNavigationParameter };

            // The registration page returns the new fleet retread, or null if it was closed
            // without registering one, in which case the selections stay unchanged.
            var fleetRetread = await navigationService.Navigate<RegisterRetreadPageViewModel, RegisterRetreadPageArgs, FleetRetread>(navigationArgs);

            if (fleetRetread is null)
                return;

            var retreadProduct = await masterService.GetRetreadProductByIdAsync(fleetRetread.RetreadProductId);
            // The registered retread's catalog product then sets the size, brand and pattern
            // selections.
            await this.SetSelectedItemsFromProduct(retreadProduct);
        }
    }
}
