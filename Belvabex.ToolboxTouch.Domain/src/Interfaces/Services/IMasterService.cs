/*
 * Declares the master-data service: methods that download reference data such as tire brands,
 * patterns and products, retread data, vehicle layouts, companies, users, resources and codes, and
 * methods that read that data back by id, by size and brand, or for a user. Every member returns a
 * Task, and the interface also inherits ISyncableService. Download methods return a plain Task,
 * while getters return a single item, a List or an IReadOnlyCollection.
 */
using Belvabex.ToolboxTouch.Domain.Model;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Version = Belvabex.ToolboxTouch.Domain.Model.Version;

namespace Belvabex.ToolboxTouch.Domain.Interfaces.Services
{
    public interface IMasterService : ISyncableService
    {
        /// <summary>
        /// DownloadAll and ProcessVehicleLayouts both take a SemaphoreSlim from the caller, so the
        /// caller owns the throttler and can share one instance across both calls.
        /// </summary>
        Task DownloadAll(SemaphoreSlim throttler);
        Task ProcessVehicleLayouts(SemaphoreSlim throttler);
        Task<IEnumerable<Size>> GetSizesByCurrentUser();

        Task DownloadAllMastersAsync();
        Task DownloadAllMastersTTMSAsync();

        Task<List<VehicleTypeNew>> GetAllVehicleTypeNews();
        Task DownloadVehicleLayoutsAsync();
        Task DownloadNewTireBrandsAsync();
        Task<string> GetCompanyNameByCompanyId(int companyId);
        Task DownloadNewTirePatternsAsync();
        Task DownloadNewTireProductsAsync();
        Task DownloadRetreadBrandsAsync();
        Task DownloadRetreadProductsAsync();
        Task DownloadRetreadPatternsAsync();
        Task DownloadCurrencies();
        Task DownloadVehicleManufacturers();
        Task DownloadUsersByCompany();
        Task<VehicleLayout> GetVehicleLayoutAsync(int vehicleLayoutId);
        /// <summary>
        /// The parameterless overload returns the full list of layouts, while the int overload
        /// above returns one layout.
        /// </summary>
        Task<List<VehicleLayout>> GetVehicleLayoutAsync();
        Task<List<VehicleLayoutMountingPosition>> GetVehicleLayoutMountingPositionsAsync(int vehicleLayoutId);
        /// <summary>
        /// Mounting positions can be fetched by layout id, by depot id, or for a set of vehicles
        /// through GetVehicleLayoutMountingPositionsForVehicles; axles have the same three kinds of
        /// lookup.
        /// </summary>
        Task<List<VehicleLayoutMountingPosition>> GetVehicleLayoutMountingPositionsByDepotAsync(int depotId);
        Task<List<VehicleLayoutMountingPosition>> GetVehicleLayoutMountingPositionsWithoutSPAsync(int vehicleLayoutId);
        Task<List<Damage>> GetDamagesAsync();
        /// <summary>
        /// includeGivenIds defaults to null, so the argument can be omitted; GetDamageGroupsAsync
        /// takes the same optional parameter.
        /// </summary>
        Task<List<Damage>> GetDamageByUserPreferenceAsync(IEnumerable<int> includeGivenIds = null);
        Task<List<DamageGroup>> GetDamageGroupsAsync(IEnumerable<int> includeGivenIds = null);
        Task<List<Model.BillingType>> GetBillingTypesAsync();
        Task<List<InfluenceLevel>> GetInfluenceLevelsAsync();
        Task<List<Model.OperatingSegment>> GetOperatingSegmentsAsync();
        Task<List<Model.PurchasingRoute>> GetPurchasingRoutesAsync();
        Task<List<Model.TransportType>> GetTransportTypesAsync();
        Task DownloadCompanies();
        Task<List<Country>> GetCountriesAsync();
        Task<Country> GetCountryAsync(int countryId);
        Task<List<Company>> GetCompaniesAsync();
        Task<OperatingSegment> GetOperatingSegmentAsync(int operatingSegmentId);
        Task<Model.BillingType> GetBillingTypeAsync(int billingTypeId);
        Task<Model.PurchasingRoute> GetPurchasingRouteAsync(int purchasingRouteId);
        Task<Model.TransportType> GetTransportTypeAsync(int transportTypeId);
        Task<NewTireBrand> GetNewTireBrandAsync(int brandId);
        Task<RetreadBrand> GetRetreadBrandAsync(int brandId);
        /// <summary>
        /// Returns an IReadOnlyCollection, so callers cannot add or remove items through the
        /// returned reference, unlike the getters that return List.
        /// </summary>
        Task<IReadOnlyCollection<RetreadBrand>> GetRetreadBrandsAsync();
        Task<NewTireProduct> GetNewTireProductAsync(int newTireProductId);
        /// <summary>
        /// The lookup takes two string codes and returns a NewTireProductCompanyItem rather than a
        /// NewTireProduct.
        /// </summary>
        Task<NewTireProductCompanyItem> GetNewTireProductByItemCodeandCompanyCodeAsync(string itemCode, string companyCode);
        Task<NewTireProduct> GetNewTireProductByIdsAsync(int sizeId, int brandId, int patternId);
        /// <summary>
        /// Takes any sequence of ids and returns a read-only collection.
        /// </summary>
        Task<IReadOnlyCollection<NewTireProduct>> GetNewTireProductsWithIds(IEnumerable<int> ids);
        Task<Size> GetSizeAsync(int sizeId);
        Task<IReadOnlyCollection<Maker>> GetMakersAsync();
        Task<IReadOnlyCollection<NewTireBrand>> GetNewTireBrandsAsync();
        Task<IReadOnlyCollection<NewTirePattern>> GetNewTirePatternsAsync();
        Task<IReadOnlyCollection<RetreadPattern>> GetRetreadPatternsAsync();
        Task<List<RetreadPattern>> GetRetreadPatternsByBrandIdAsync(int brandId);
        /// <summary>
        /// This is the two-argument form; another overload adds a System.Guid userId as the third
        /// parameter.
        /// </summary>
        Task<List<RetreadPattern>> GetRetreadPatternsByIdsAsync(int sizeId, int brandId);
        Task<IReadOnlyCollection<Size>> GetSizesForNewTireProductsAsync();
        Task<IReadOnlyCollection<Size>> GetSizesForRetreadProductsAsync();
        Task<List<NewTireBrand>> GetNewTireBrandsBySizeAsync(int sizeId);
        Task<NewTirePattern> GetNewTirePatternAsync(int patternId);
        Task<RetreadPattern> GetRetreadPatternAsync(int patternId);
        Task<List<NewTirePattern>> GetNewTirePatternsByIdsAsync(int sizeId, int brandId);
        Task<List<NewTirePattern>> GetNewTirePatternsByIdsByCurrentUserAsync(int sizeId, int brandId);
        Task<List<RetreadPattern>> GetRetreadPatternsByIdsAsync(int sizeId, int brandId, System.Guid userId);
        Task<List<NewTirePattern>> GetPSRNewTirePatternsByBrandIdAsync(int brandId);
        Task<List<NewTireProduct>> GetAllNewTireProductsAsync();
        Task<List<RetreadBrand>> GetRetreadBrandsBySizeAsync(int sizeId);
        /// <summary>
        /// Shares its name with the single-pattern lookup by patternId, but this one takes size and
        /// brand ids and returns a read-only collection.
        /// </summary>
        Task<IReadOnlyCollection<RetreadPattern>> GetRetreadPatternAsync(int sizeId, int brandId);
        Task<RetreadProduct> GetRetreadProductByIdAsync(int retreadProductId);
        Task<List<RetreadProduct>> GetAllRetreadProductAsync();
        Task<RetreadProduct> GetRetreadProductByIdsAsync(int sizeId, int brandId, int patternId);
        Task<OdometerReading> GetOdometerReadingByIdAsync(int odometerReadingId);
        Task<List<OdometerReading>> GetOdometerReadingByIndividualVehicleIdAsync(int individualVehicleId);
        Task<List<CompanyUsers>> GetUserLocallyAsync(bool isFEUser);
        Task<List<NewTireBrand>> GetNewTireBrandsBySizeByCurrentUserAsync(int sizeId);
        /// <summary>
        /// This overload adds a System.Guid userId; the new-tire counterpart instead has
        /// ByCurrentUser in its name and takes no user parameter.
        /// </summary>
        Task<List<RetreadBrand>> GetRetreadBrandsBySizeAsync(int sizeId, System.Guid userId);
        Task<IReadOnlyCollection<SizeCategory>> GetAllSizeCatogoryAsync();
        Task<List<NewTirePatternCategory>> GetAllNewTirePatternCategoryAsync();
        Task<List<RetreadPatternCategory>> GetAllRetreadPatternCategoryAsync();
        /// <summary>
        /// These Guid overloads pair with the parameterless size lookups declared earlier.
        /// </summary>
        Task<IReadOnlyCollection<Size>> GetSizesForNewTireProductsAsync(System.Guid userId);
        Task<IReadOnlyCollection<Size>> GetSizesForRetreadProductsAsync(System.Guid userId);
        Task<List<Languages>> GetLanguagesAsync();
        Task<Version> GetVersionAsync();
        Task SaveVersion(Version version);
        Task<IReadOnlyCollection<NewTireProductCompanyItem>> GetAllNewTireProductCompanyItem();
        Task<List<VehicleLayoutAxle>> GetVehicleLayoutAxlesAsync(int vehicleLayoutId);
        /// <summary>
        /// IsLanguangeChanged is false when the caller omits it.
        /// </summary>
        Task DownloadResourceDataLanguageChanged(bool IsLanguangeChanged=false);
        Task<InitialMasterDownload> GetInitialMasterDataDownloadAsync();
        Task SaveInitialMasterDataDownload(Model.InitialMasterDownload initialMasterDownload);
        Task DownloadAllMastersForSettingsPageAsync();
        Task DownloadVehicleManufacturerCategories();
        Task<List<Damage>> GetDamagesForTTMSAsync();
        Task<List<Damage>> GetDamagesForTTMSFullAsync();
        Task DownloadAllResourceDataByLastDownload();
        /// <summary>
        /// The version arrives as a string, while platform and application use types nested in
        /// Domain.Helpers.ApplicationHelper.
        /// </summary>
        Task UpdateVersionsAsync(string version, Domain.Helpers.ApplicationHelper.ApplicationPlatform platform, Domain.Helpers.ApplicationHelper.Applications application);
        Task<List<Damage>> GetFullDamagesForTTMSAsync();
        Task DownloadTRACodeAsync();
        /// <summary>
        /// Takes the size and brand ids plus a pattern name string, where
        /// GetNewTireProductByIdsAsync takes a pattern id.
        /// </summary>
        Task<NewTireProduct> GetNewTireProductByConcatNameAsync(int sizeId, int brandId, string concatPatternName);
        Task DownloadScannerCodeAsync();
        Task<List<VehicleLayoutAxle>> GetVehicleLayoutAxlesByDepotAsync(int depotId);
        Task<List<CodeNamespaceValue>> GetNewTireProductStarRatingWithResourceKeyAsync();
        Task<List<TRACode>> GetAllTraCodeAsync();
        Task<List<VehicleLayoutMountingPosition>> GetVehicleLayoutMountingPositionsForVehicles(IEnumerable<Vehicle> vehicles);
        Task<List<VehicleLayoutAxle>> GetVehicleLayoutAxlesForVehicles(IEnumerable<Vehicle> vehicles);
    }
}
