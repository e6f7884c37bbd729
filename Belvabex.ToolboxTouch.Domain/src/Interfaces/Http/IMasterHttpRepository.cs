using System.Collections.Generic;
using System.Threading.Tasks;

using Belvabex.ToolboxTouch.Domain.Model;

namespace Belvabex.ToolboxTouch.Domain.Interfaces.Http
{
    /// <summary>
    /// Downloads of shared reference data. Many take a language code so that the returned names are
    /// already localised, and many take a last date so that only changed rows come back.
    /// </summary>
    public interface IMasterHttpRepository
    {
        /// <summary>
        /// Downloads the damages.
        /// </summary>
        /// <returns>List of <see cref="Damage"/>.</returns>
        Task<List<Damage>> DownloadDamagesAsync(string userLangaugeCode);

        /// <summary>
        /// Downloads the billing types.
        /// </summary>
        /// <returns>List of <see cref="BillingType"/>.</returns>
        Task<List<BillingType>> DownloadBillingTypesAsync(string languageCode);

        /// <summary>
        /// Downloads the operating segments.
        /// </summary>
        /// <returns>List of <see cref="OperatingSegment"/>.</returns>
        Task<List<OperatingSegment>> DownloadOperatingSegmentsAsync(string languageCode);

        /// <summary>
        /// Downloads the transport types.
        /// </summary>
        /// <returns>List of <see cref="TransportType"/>.</returns>
        Task<List<TransportType>> DownloadTransportTypesAsync(string languageCode);

        /// <summary>
        /// Downloads the purchasing routes.
        /// </summary>
        /// <returns>List of <see cref="PurchasingRoute"/>.</returns>
        Task<List<PurchasingRoute>> DownloadPurchasingRoutesAsync(string languageCode);

        /// <summary>
        /// Downloads the influence levels.
        /// </summary>
        /// <returns>List of <see cref="InfluenceLevel"/>.</returns>
        Task<List<InfluenceLevel>> DownloadInfluenceLevelsAsync(string languageCode);

        /// <summary>
        /// Downloads the vehicle types.
        /// </summary>
        /// <returns>List of <see cref="VehicleType"/>.</returns>
        Task<List<VehicleType>> DownloadVehicleTypesAsync(string languageCode);

        /// <summary>
        /// Downloads the new vehicle types.
        /// </summary>
        /// <returns>List of <see cref="VehicleTypeNew"/>.</returns>
        Task<List<VehicleTypeNew>> DownloadVehicleTypesNewAsync(string languageCode);

        /// <summary>
        /// The layout geometry comes from the mounting position and axle downloads further down,
        /// which take no language code.
        /// </summary>
        Task<List<VehicleLayout>> DownloadVehicleLayoutsAsync(string languageCode);

        /// <summary>
        /// The calls that take a company take both a last date and a company id.
        /// </summary>
        Task<List<Company>> DownloadCompanies(string lastDate, int companyId);

        Task<List<NewTirePatternGroup>> DownLoadNewTirePatternGroupsByCompany(string lastDate, int companyId);

        Task<List<NewTirePatternGroupPattern>> DownLoadNewTirePatternGroupPatternsByCompany(string lastDate, int companyId);

        Task<List<RetreadPatternGroup>> DownLoadRetreadPatternGroupsByCompany(string lastDate, int companyId);

        Task<List<RetreadPatternGroupPattern>> DownLoadRetreadPatternGroupPatternByCompany(string lastDate, int companyId);

        Task<List<CompanyUsers>> DownloadUsersByCompany(string lastDate, int companyId);

        /// <summary>
        /// Downloads the vehicle layout mounting positions.
        /// </summary>
        /// <returns>List of <see cref="VehicleLayoutMountingPosition"/>.</returns>
        Task<List<VehicleLayoutMountingPosition>> DownloadVehicleLayoutMountingPositionAsync();

        /// <summary>
        /// Downloads the sizes.
        /// </summary>
        /// <returns>List of <see cref="Size"/>.</returns>
        Task<List<Size>> DownloadSizesAsync();

        /// <summary>
        /// Downloads the new tire brands.
        /// </summary>
        /// <returns>List of <see cref="NewTireBrand"/>.</returns>
        Task<List<NewTireBrand>> DownloadNewTireBrandsAsync(string lastDate);

        /// <summary>
        /// Downloads the new tire patterns.
        /// </summary>
        /// <returns>List of <see cref="NewTirePattern"/>.</returns>
        Task<List<NewTirePattern>> DownloadNewTirePatternsAsync(string lastDate);

        /// <summary>
        /// Downloads the new tire products.
        /// </summary>
        /// <returns>List of <see cref="NewTireProduct"/>.</returns>
        Task<List<NewTireProduct>> DownloadNewTireProductsAsync(string lastDate);

        /// <summary>
        /// Downloads the retread brands.
        /// </summary>
        /// <returns>List of <see cref="RetreadBrand"/>.</returns>
        Task<List<RetreadBrand>> DownloadRetreadBrandsAsync(string lastDate);

        /// <summary>
        /// Downloads the retread products.
        /// </summary>
        /// <returns>List of <see cref="RetreadProduct"/>.</returns>
        Task<List<RetreadProduct>> DownloadRetreadProductsAsync(string lastDate);

        /// <summary>
        /// Downloads the retread patterns.
        /// </summary>
        /// <returns>List of <see cref="RetreadPattern"/>.</returns>
        Task<List<RetreadPattern>> DownloadRetreadPatternsAsync(string lastDate);

        /// <summary>
        /// Downloads the countries.
        /// </summary>
        /// <returns>List of <see cref="Country"/>.</returns>
        Task<List<Country>> DownloadCountries();

        /// <summary>
        /// Downloads the resource datas.
        /// </summary>
        /// <returns>List of <see cref="ResourceData"/>.</returns>
        Task<List<ResourceData>> DownloadResourceDatas(string cultureCode, string lastDate);

        /// <summary>
        /// The calls with no parameters always fetch the full list.
        /// </summary>
        Task<List<Currency>> DownloadCurrencies();

        /// <summary>
        /// There are two forms: active manufacturers only, or all manufacturers changed since the
        /// last date. The damage categories, TRA codes and scanner codes below are split the same
        /// way.
        /// </summary>
        Task<List<Maker>> DownloadAllActiveVehicleManufacturers();

        Task<List<Maker>> DownloadAllVehicleManufacturers(string lastDate);

        /// <summary>
        /// Downloads the models.
        /// </summary>
        /// <returns>List of <see cref="Model.Model"/>.</returns>
        Task<List<Model.Model>> DownloadModels();

        /// <summary>
        /// Downloads the new tire pattern categories.
        /// </summary>
        /// <returns>List of <see cref="NewTirePatternCategory"/>.</returns>
        Task<List<NewTirePatternCategory>> DownloadNewTirePatternsCategoryAsync(string lastDate);

        /// <summary>
        /// Downloads the retread pattern categories.
        /// </summary>
        /// <returns>List of <see cref="RetreadPatternCategory"/>.</returns>
        Task<List<RetreadPatternCategory>> DownloadRetreadPatternsCategoryAsync(string lastDate);

        /// <summary>
        /// Fetches size categories with no last date, so the full list comes back each time.
        /// </summary>
        Task<List<SizeCategory>> DownloadSizeCategoryAsync();

        /// <summary>
        ///  Downloads the languages.
        /// </summary>
        /// <returns>List of <see cref="Languages"/>.</returns>
        Task<List<Languages>> DownloadLanguages();

        /// <summary>
        /// Takes a last date, for incremental fetches.
        /// </summary>
        Task<List<NewTireProductCompanyItem>> DownloadNewTireProductCompanyItemsAsync(string lastDate);

        Task<List<VehicleLayoutAxle>> DownloadVehicleLayoutAxleAsync();

        /// <summary>
        /// Takes the photo name stored on the layout and returns the image as raw bytes.
        /// </summary>
        Task<byte[]> DownloadVehicleLayoutPhoto(string vehicleLayoutPhoto);

        /// <summary>
        /// Code namespaces and their values are downloaded separately, so the two must be stored
        /// together to resolve codes.
        /// </summary>
        Task<List<CodeNamespace>> DownloadCodeNamespaces();

        Task<List<CodeNamespaceValue>> DownloadCodeNamespaceValues();

        Task<List<VehicleManufacturerCategory>> DownloadVehicleManufacturerCategories(string lastDate);

        /// <summary>
        /// A null last download, which is the default, asks for all the resource data.
        /// </summary>
        Task<List<ResourceData>> DownloadAllResourceDataByLastDownload(string lastDownload = null);

        Task<List<DamageCategory>> DownloadAllActiveDamageCategories();

        Task<List<DamageCategory>> DownloadAllDamageCategories(string lastDate);

        /// <summary>
        /// Takes no language code, unlike the other damage download.
        /// </summary>
        Task<List<Damage>> DownloadDamagesForTTMSAsync();

        Task<List<TRACode>> DownloadActiveTRACodesAsync();

        Task<List<TRACode>> DownloadTRACodesAsync(string lastDate);

        Task<List<ScannerCode>> DownloadAllScannerCodeAsync();

        Task<List<ScannerCode>> DownloadScannerCodeAsync(string lastDate);
    }
}
