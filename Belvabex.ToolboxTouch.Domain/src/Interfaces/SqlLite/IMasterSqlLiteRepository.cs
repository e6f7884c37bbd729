using Belvabex.ToolboxTouch.Domain.Helpers;
using Belvabex.ToolboxTouch.Domain.Model;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Belvabex.ToolboxTouch.Domain.Interfaces.SqlLite
{
    /// <summary>
    /// Contract for master data kept in the local database; most save methods fill tables during
    /// the initial download, and the get methods read them back for offline use.
    /// </summary>
    public interface IMasterSqlLiteRepository
    {

        /// <summary>
        /// get size entries by user
        /// </summary>
        /// <param name="userID">unique id of user</param>
        /// <returns></returns>
        Task<IEnumerable<Size>> GetSizesByUserID(Guid userID);

        /// <summary>
        /// Save Damages locally - initial download
        /// </summary>
        /// <param name="damages">The damages to save</param>
        /// <returns></returns>
        Task SaveDamagesAsync(List<Damage> damages);

        /// <summary>
        /// Save BillingTypes locally - initial download
        /// </summary>
        /// <param name="billingTypes">The Billing types to save</param>
        /// <returns></returns>
        Task SaveBillingTypesAsync(List<BillingType> billingTypes);

        /// <summary>
        /// Save OperatingSegments locally - initial download
        /// </summary>
        /// <param name="operatingSegments">The Operating segments to save</param>
        /// <returns></returns>
        Task SaveOperatingSegmentsAsync(List<OperatingSegment> operatingSegments);

        /// <summary>
        /// Save TransportTypes locally - initial download
        /// </summary>
        /// <param name="transportTypes">The Transport types to save</param>
        /// <returns></returns>
        Task SaveTransportTypesAsync(List<TransportType> transportTypes);

        /// <summary>
        /// Save PurchasingRoutes locally - initial download
        /// </summary>
        /// <param name="purchasingRoutes">The Purchasing Routes to save</param>
        /// <returns></returns>
        Task SavePurchasingRoutesAsync(List<PurchasingRoute> purchasingRoutes);

        /// <summary>
        /// Save Influence Levels locally - initial download
        /// </summary>
        /// <param name="influencelevels">The influence levels to save</param>
        /// <returns></returns>
        Task SaveInfluenceLevelsAsync(List<InfluenceLevel> influencelevels);

        /// <summary>
        /// Save VehicleTypes locally - initial download
        /// </summary>
        /// <param name="vehicleTypes">The VehicleTypes to save</param>
        /// <returns></returns>
        Task SaveVehicleTypesAsync(List<VehicleType> vehicleTypes);

        /// <summary>
        /// Saves the newer vehicle type model, which is kept apart from the list saved by
        /// SaveVehicleTypesAsync.
        /// </summary>
        Task SaveVehicleTypesNewAsync(List<VehicleTypeNew> vehicleTypesNew);

        /// <summary>
        /// Save VehicleLayout locally - initial download
        /// </summary>
        /// <param name="vehicleLayouts">The vehicleLayouts to save</param>
        /// <returns></returns>
        Task SaveVehicleLayoutsAsync(List<VehicleLayout> vehicleLayouts);

        /// <summary>
        /// Get the company name of a company
        /// </summary>
        /// <param name="companyId">company id</param>
        /// <returns></returns>
        Task<string> GetCompanyNameByCompanyId(int companyId);

        /// <summary>
        /// Vehicle type names come back in the given user language, so the language code picks
        /// which translation is read.
        /// </summary>
        Task<List<VehicleTypeNew>> GetAllVehicleTypeNews(string currentUserLanguage);
        /// <summary>
        /// Looks up one vehicle layout by id, with its text in the given language.
        /// </summary>
        Task<VehicleLayout> GetVehicleLayoutAsync(int vehicleLayoutId, string currentUserLanguage);
        /// <summary>
        /// Overload that returns every vehicle layout in the given language instead of a single
        /// one.
        /// </summary>
        Task<List<VehicleLayout>> GetVehicleLayoutAsync(string currentUserLanguage);
        /// <summary>
        /// Returns the mounting positions that belong to one vehicle layout.
        /// </summary>
        Task<List<VehicleLayoutMountingPosition>> GetVehicleLayoutMountingPositionsAsync(int vehicleLayoutId);

        /// <summary>
        /// Returns mounting positions for all layouts used at a depot, so a whole depot can be
        /// loaded in one call.
        /// </summary>
        Task<List<VehicleLayoutMountingPosition>> GetVehicleLayoutMountingPositionsByDepotAsync(int depotId);


        /// <summary>
        /// Same as GetVehicleLayoutMountingPositionsAsync but leaves out the positions marked SP.
        /// </summary>
        Task<List<VehicleLayoutMountingPosition>> GetVehicleLayoutMountingPositionsWithoutSPAsync(int vehicleLayoutId);

#region Damages
        /// <summary>
        /// Returns damages for the given user; GetDamageByUserPreferenceAsync applies the user's
        /// preferences as well.
        /// </summary>
        Task<List<Damage>> GetDamagesAsync(User CurrentUser);

        /// <summary>
        /// To get the Damage information of the local db saved during initial master data download
        /// by the user preference.
        /// </summary>
        /// <param name="currentUser">The current user information</param>
        /// <returns>List Of Damages</returns>
        Task<List<Damage>> GetDamageByUserPreferenceAsync(User currentUser, IEnumerable<int> includeGivenIds = null);
        /// <summary>
        /// Each of these lookups returns its entries translated into the given language code.
        /// </summary>
        Task<List<BillingType>> GetBillingTypesAsync(string userLanguageCode);
        Task<List<InfluenceLevel>> GetInfluenceLevelsAsync(string userLanguageCode);
        Task<List<OperatingSegment>> GetOperatingSegmentsAsync(string userLanguageCode);
        Task<List<PurchasingRoute>> GetPurchasingRoutesAsync(string userLanguageCode);
        Task<List<TransportType>> GetTransportTypesAsync(string userLanguageCode);
        /// <summary>
        /// Countries and companies are not language dependent, so these reads take no language
        /// code.
        /// </summary>
        Task<List<Country>> GetCountriesAsync();
        Task<Country> GetCountryAsync(int countryId);
        Task<List<Company>> GetCompaniesAsync();

        /// <summary>
        /// Single record lookups by id, each in the given language.
        /// </summary>
        Task<OperatingSegment> GetOperatingSegmentAsync(int operatingSegmentId, string userLanguageCode);
        Task<BillingType> GetBillingTypeAsync(int billingTypeId, string userLanguageCode);
        Task<PurchasingRoute> GetPurchasingRouteAsync(int purchasingRouteId, string userLanguageCode);

        /// <summary>
        /// Looks up one transport type by id, in the given language.
        /// </summary>
        Task<TransportType> GetTransportTypeAsync(int transportTypeId, string userLanguageCode);

        #region NewTire
        /// <summary>
        /// Single brand, retread brand and product lookups by their own id.
        /// </summary>
        Task<NewTireBrand> GetNewTireBrandAsync(int brandId);
        Task<RetreadBrand> GetRetreadBrandAsync(int brandId);
        Task<NewTireProduct> GetNewTireProductAsync(int newTireProductId);
         /// <summary>
        /// speed up the search by using id's directly rather than concat name
        /// </summary>
        /// <param name="sizeId"></param>
        /// <param name="brandId"></param>
        /// <param name="patternId"></param>
        /// <returns></returns>
        Task<NewTireProduct> GetNewTireProductByIdsAsync(int sizeId, int brandId, int patternId);
        /// <summary>
        /// Looks up one size by id.
        /// </summary>
        Task<Size> GetSizeAsync(int sizeId);
        /// <summary>
        /// Read-only collections of the full brand and pattern lists, with no filter.
        /// </summary>
        Task<IReadOnlyCollection<NewTireBrand>> GetNewTireBrandsAsync();
        Task<IReadOnlyCollection<NewTirePattern>> GetNewTirePatternsAsync();

        /// <summary>
        /// Returns the PSR patterns that belong to one brand.
        /// </summary>
        Task<List<NewTirePattern>> GetPSRNewTirePatternsByBrandIdAsync(int brandId);

        /// <summary>
        /// Returns only the sizes that occur in new tyre products, or in retread products for the
        /// second method, so size pickers list sizes with a product behind them.
        /// </summary>
        Task<IReadOnlyCollection<Size>> GetSizesForNewTireProductsAsync();
        Task<IReadOnlyCollection<Size>> GetSizesForRetreadProductsAsync();
        /// <summary>
        /// Returns the new tyre brands that have a product in the given size.
        /// </summary>
        Task<List<NewTireBrand>> GetNewTireBrandsBySizeAsync(int sizeId);   
        /// <summary>
        /// Looks up one new tyre pattern by id.
        /// </summary>
        Task<NewTirePattern> GetNewTirePatternAsync(int patternId);

        /// <summary>
        /// Looks up one retread pattern by id; an overload with size and brand returns a list
        /// instead.
        /// </summary>
        Task<RetreadPattern> GetRetreadPatternAsync(int patternId);

        /// <summary>
        /// for TTMS - get new tire patterns by size and brand
        /// </summary>
        /// <param name="sizeId"></param>
        /// <param name="brandId"></param>
        /// <returns></returns>
        Task<List<NewTirePattern>> GetNewTirePatternsByIdsAsync(int sizeId, int brandId);
        
        /// <summary>
        /// get all RetreadBrands that are associated to a given size.
        /// </summary>
        /// <param name="sizeId"></param>
        /// <returns></returns>
        Task<List<RetreadBrand>> GetRetreadBrandsBySizeAsync(int sizeId);
        /// <summary>
        /// Returns every retread brand, with no size filter.
        /// </summary>
        Task<IReadOnlyCollection<RetreadBrand>> GetRetreadBrandsAsync();
        /// <summary>
        /// Looks up one retread product by its own id.
        /// </summary>
        Task<RetreadProduct> GetRetreadProductByIdAsync(int retreadProductId);
        /// <summary>
        /// Returns all retread products, with no filter.
        /// </summary>
        Task<List<RetreadProduct>> GetAllRetreadProductAsync();
        /// <summary>
        /// Finds one retread product by the size, brand and pattern ids that together identify it.
        /// </summary>
        Task<RetreadProduct> GetRetreadProductByIdsAsync(int sizeId, int brandId, int patternId);
        /// <summary>
        /// Returns the retread patterns for a size and brand pair as a read-only collection.
        /// </summary>
        Task<IReadOnlyCollection<RetreadPattern>> GetRetreadPatternAsync(int sizeId, int brandId);
        /// <summary>
        /// Returns all retread patterns, with no filter.
        /// </summary>
        Task<IReadOnlyCollection<RetreadPattern>> GetRetreadPatternsAsync();
        /// <summary>
        /// get all RetreadPatterns that are associated to the given size + brand pair.
        /// </summary>
        /// <param name="sizeId"></param>
        /// <param name="brandId"></param>
        /// <returns></returns>
        Task<List<RetreadPattern>> GetRetreadPatternsByIdsAsync(int sizeId, int brandId);
       

        /// <summary>
        /// Returns the retread patterns of one brand, in any size.
        /// </summary>
        Task<List<RetreadPattern>> GetRetreadPatternsByBrandIdAsync(int brandId);
        #endregion
        
        /// <summary>
        /// Returns all vehicle makers.
        /// </summary>
        Task<IReadOnlyCollection<Maker>> GetMakersAsync();

        /// <summary>
        /// Reads one stored odometer reading by id.
        /// </summary>
        Task<OdometerReading> GetOdometerReadingByIdAsync(int odometerReadingId);
        /// <summary>
        /// Returns every stored odometer reading for one vehicle.
        /// </summary>
        Task<List<OdometerReading>> GetOdometerReadingByIndividualVehicleIdAsync(int individualVehicleId);
        #endregion
        #region InitialDownload

        /// <summary>
        /// Reads the locally saved company users; the flag chooses which kind of user is returned.
        /// </summary>
        Task<List<CompanyUsers>> GetUserLocallyAsync(bool bFEUser);

        /// <summary>
        /// save retread pattern groups for initial master data download with lastdate as parameter.
        /// </summary>
        /// <param name="retreadPatternGroups"></param>
        /// <param name="lastDate"></param>
        /// <returns></returns>
        Task SaveRetreadPatternGroupsByCompany(List<RetreadPatternGroup> retreadPatternGroups, string lastDate);

        /// <summary>
        /// save RTD group patterns locally for initial master data download
        /// with lastdate as parameter.
        /// </summary>
        /// <param name="retreadPatternGroupPatterns"></param>
        /// <param name="lastDate"></param>
        /// <returns></returns>
        Task SaveRetreadPatternGroupPatternByCompany(List<RetreadPatternGroupPattern> retreadPatternGroupPatterns, string lastDate);

        /// <summary>
        /// save users locally for initial master data download, with lastdate as parameter.
        /// </summary>
        /// <param name="compusers"></param>
        /// <param name="lastDate"></param>
        /// <returns></returns>
        Task SaveUsersByCompany(List<CompanyUsers> compusers, string lastDate);

        /// <summary>
        /// Saves the mounting positions of the vehicle layouts; the layout mounting position
        /// queries read this table.
        /// </summary>
        Task SaveVehicleLayoutMountingPositionAsync(List<VehicleLayoutMountingPosition> vehicleLayoutMountingPositions);

        /// <summary>
        /// save sizes locally for initial master data download
        /// </summary>
        /// <param name="sizes"></param>
        /// <returns></returns>
        Task SaveSizesAsync(List<Size> sizes);

        /// <summary>
        /// save new Tire brands locally for initial master data download, including lastdate as parameter.
        /// </summary>
        /// <param name="newTireBrands"></param>
        /// <param name="lastDate"></param>
        /// <returns></returns>
        Task SaveNewTireBrandsAsync(List<NewTireBrand> newTireBrands, string lastDate);


        /// <summary>
        /// save new tire pattens locally for initial master data download, including lastdate as parameter.
        /// </summary>
        /// <param name="newTirePatterns"></param>
        /// <param name="lastDate"></param>
        /// <returns></returns>
        Task SaveNewTirePatternsAsync(List<NewTirePattern> newTirePatterns, string lastDate);

        /// <summary>
        /// save new tire products locally for initial master data download, including lastdate as parameter.
        /// </summary>
        /// <param name="newTireProducts"></param>
        /// <param name="lastDate"></param>
        /// <returns></returns>
        Task SaveNewTireProductsAsync(List<NewTireProduct> newTireProducts, string lastDate);

        /// <summary>
        /// save NTD group locally for initial master data download
        /// including lastdate as parameter.
        /// </summary>
        /// <param name="newTirePatternGroups"></param>
        /// <param name="lastDate"></param>
        /// <returns></returns>
        Task SaveNewTirePatternGroupsByCompany(List<NewTirePatternGroup> newTirePatternGroups, string lastDate);

        /// <summary>
        /// save NTD group patterns locally for initial master data download
        /// including lastdate as parameter.
        /// </summary>
        /// <param name="NewTirePatternGroupPatterns"></param>
        /// <param name="lastDate"></param>
        /// <returns></returns>
        Task SaveNewTirePatternGroupPatternsByCompany(List<NewTirePatternGroupPattern> NewTirePatternGroupPatterns, string lastDate);

        /// <summary>
        /// save retread brands locally for initial master data download, incliding lastdate as parameter
        /// </summary>
        /// <param name="retreadBrands"></param>
        /// <param name="lastDate"></param>
        /// <returns></returns>
        Task SaveRetreadBrandsAsync(List<RetreadBrand> retreadBrands, string lastDate);

        /// <summary>
        /// save retread products locally for initial master data download, including lastdate asparameter.
        /// </summary>
        /// <param name="retreadProducts"></param>
        /// <param name="lastDate"></param>
        /// <returns></returns>
        Task SaveRetreadProductsAsync(List<RetreadProduct> retreadProducts, string lastDate);

        /// <summary>
        /// save retread patterns locally for initial master data download, including lastdate as parameter.
        /// </summary>
        /// <param name="retreadPatterns"></param>
        /// <param name="lastDate"></param>
        /// <returns></returns>
        Task SaveRetreadPatternsAsync(List<RetreadPattern> retreadPatterns, string lastDate);

        /// <summary>
        /// Save countries locally for initial master data download - no need for companies.
        /// </summary>
        /// <param name="countries"></param>
        /// <returns></returns>
        Task SaveCountries(List<Country> countries);

        #region

        /// <summary>
        /// get all brands
        /// </summary>
        /// <returns></returns>
        Task<List<NewTireBrand>> GetAllNewTireBrandAsync();

        /// <summary>
        /// get all patterns
        /// </summary>
        /// <returns></returns>
        Task<List<NewTirePattern>> GetAllNewTirePattern();

        /// <summary>
        /// get all products
        /// </summary>
        /// <returns></returns>
        Task<List<NewTireProduct>> GetAllNewTireProduct();

        /// <summary>
        /// delete all patterns
        /// </summary>
        /// <returns></returns>
        Task DeleteNewTirePattern();

        /// <summary>
        /// delete all products
        /// </summary>
        /// <returns></returns>
        Task DeleteNewTireProduct();
        
        /// <summary>
        /// delete all brands
        /// </summary>
        /// <returns></returns>
        Task DeleteNewTireBrand();

        /// <summary>
        /// delete all retread brands
        /// </summary>
        /// <returns></returns>
        Task DeleteRetreadBrand();

        /// <summary>
        /// delete all retread patterns
        /// </summary>
        /// <returns></returns>
        Task DeleteRetreadPattern();

        /// <summary>
        /// delete all retread products
        /// </summary>
        /// <returns></returns>
        Task DeleteRetreadProduct();

        /// <summary>
        /// delete all NewTireProductCompanyItems in the DB
        /// </summary>
        /// <returns></returns>
        Task DeleteNewTireProductCompanyItem();

        #endregion

        /// <summary>
        /// save currencies locally for initial master data download - no need for companies.
        /// </summary>
        /// <param name="currencies"></param>
        /// <returns></returns>
        Task SaveCurrencies(List<Currency> currencies);


        /// <summary>
        /// Saves vehicle makers; isInitialSave marks the first save after download, apart from
        /// later updates.
        /// </summary>
        Task SaveVehicleManufacturers(List<Maker> makers, bool isInitialSave);
        /// <summary>
        /// save vehicle models locally for initial master data download.
        /// </summary>
        /// <param name="models"></param>
        /// <returns></returns>
        Task SaveModels(List<Model.Model> models);


        /// <summary>
        /// save list of languages in application
        /// </summary>
        /// <param name="languagesList"></param>
        /// <returns></returns>
        Task SaveLanguagesAsync(List<Languages> languagesList);


        /// <summary>
        /// Save companies locally for initial master data download with lastdate
        /// </summary>
        /// <param name="companies"></param>
        /// <param name="lastDate"></param>
        /// <returns></returns>
        Task SaveCompanies(List<Company> companies, string lastDate);

        /// <summary>
        /// Get All Retread brand
        /// </summary>
        /// <returns></returns>
        Task<List<RetreadBrand>> GetAllRetreadBrandAsync();

        /// <summary>
        /// Get All Retread pattern
        /// </summary>
        /// <returns></returns>
        Task<List<RetreadPattern>> GetAllRetreadPatternAsync();

        /// <summary>
        /// Save new tire pattern categories locally for downloaded data with lastdate as parameter.
        /// </summary>
        /// <param name="newTirePatternsCategory"></param>
        /// <param name="lastDate"></param>
        /// <returns></returns>
        Task SaveNewTirePatternsCategoryAsync(List<NewTirePatternCategory> newTirePatternsCategory, string lastDate);

        /// <summary>
        /// Save rtd pattern categories locally for downloaded data with lastdate as parameter.
        /// </summary>
        /// <param name="retreadPatternsCategory"></param>
        /// <param name="lastDate"></param>
        /// <returns></returns>
        Task SaveRetreadPatternsCategoryAsync(List<RetreadPatternCategory> retreadPatternsCategory, string lastDate);


        /// <summary>
        /// get new tire patterns by IDs using user id for filtering.
        /// </summary>
        /// <param name="sizeId"></param>
        /// <param name="brandId"></param>
        /// <param name="userId"></param>
        /// <returns></returns>
        Task<List<NewTirePattern>> GetNewTirePatternsByIdsAsync(int sizeId, int brandId, Guid userId);

        /// <summary>
        /// get new tire brands by sizes using user id for filtering.
        /// </summary>
        /// <param name="sizeId"></param>
        /// <param name="userId"></param>
        /// <returns></returns>
        Task<List<NewTireBrand>> GetNewTireBrandsBySizeAsync(int sizeId, Guid userId);

        /// <summary>
        /// save size category details locally for downloaded data.
        /// </summary>
        /// <param name="sizeCategory"></param>
        /// <returns></returns>
        Task SaveSizeCategoryAsync(List<SizeCategory> sizeCategory);

        /// <summary>
        /// get retread brands by size using user id for filtering.
        /// </summary>
        /// <param name="sizeId"></param>
        /// <param name="userId"></param>
        /// <returns></returns>
        Task<List<RetreadBrand>> GetRetreadBrandsBySizeAsync(int sizeId, Guid userId);

        /// <summary>
        /// get retread patterns by size and brand, using user id for filtering.
        /// </summary>
        /// <param name="sizeId"></param>
        /// <param name="brandId"></param>
        /// <param name="userId"></param>
        /// <returns></returns>
        Task<List<RetreadPattern>> GetRetreadPatternsByIdsAsync(int sizeId, int brandId, Guid userId);


        /// <summary>
        /// Returns every size category, with no filter.
        /// </summary>
        Task<IReadOnlyCollection<SizeCategory>> GetAllSizeCatogoryAsync();
        /// <summary>
        /// Get all new tire pattern categories locally
        /// </summary>
        /// <returns>list of caetgories</returns>
        Task<List<NewTirePatternCategory>> GetAllNewTirePatternCategoryAsync();

        /// <summary>
        /// Get all retread pattern categories locally
        /// </summary>
        /// <returns>list of categories</returns>
        Task<List<RetreadPatternCategory>> GetAllRetreadPatternCategoryAsync();

        /// <summary>
        /// get sizes for filtering, with user id.
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        Task<IReadOnlyCollection<Size>> GetSizesForNewTireProductsAsync(Guid userId);

        /// <summary>
        /// get retread sizes for filtering, with user id.
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        Task<IReadOnlyCollection<Size>> GetSizesForRetreadProductsAsync(Guid userId);

        /// <summary>
        /// Get all the language from db
        /// </summary>
        /// <returns></returns>
        Task<List<Languages>> GetLanguagesAsync();

        /// <summary>
        /// returns Version entity from SqlLite database
        /// </summary>
        /// <returns></returns>
        Task<Model.Version> GetVersionAsync();

        /// <summary>
        /// Save version locally.
        /// </summary>
        /// <param name="version"></param>
        /// <returns></returns>
        Task SaveVersion(Model.Version version);

        /// <summary>
        /// get all new tire product company items entities from sqllite database
        /// </summary>
        /// <returns></returns>
        Task<List<NewTireProductCompanyItem>> GetAllNewTireProductCompanyItem();

        /// <summary>
        /// save NewTireProductCompanyItems locally for initial master data download, incliding lastdate as parameter
        /// </summary>
        /// <param name="newTireProductCompanyItems"></param>
        /// <param name="lastDate"></param>
        /// <returns></returns>
        Task SaveNewTireProductCompanyItemsAsync(List<NewTireProductCompanyItem> newTireProductCompanyItems, string lastDate);

        /// <summary>
        /// save vehicle layout axle
        /// </summary>
        /// <param name="vehicleLayoutAxles"></param>
        /// <returns></returns>
        Task SaveVehicleLayoutAxleAsync(List<VehicleLayoutAxle> vehicleLayoutAxles);
        /// <summary>
        /// Returns the axles of one vehicle layout.
        /// </summary>
        Task<List<VehicleLayoutAxle>> GetVehicleLayoutAxlesAsync(int vehicleLayoutId);
        /// <summary>
        /// Returns the axles of all layouts used at a depot, so a whole depot can be loaded in one
        /// call.
        /// </summary>
        Task<List<VehicleLayoutAxle>> GetVehicleLayoutAxlesByDepotAsync(int depotId);
        /// <summary>
        /// Save code namespaces locally for initial master data download
        /// </summary>
        /// <param name="codeNamespaces"></param>
        /// <returns></returns>
        Task SaveCodeNamespaces(List<CodeNamespace> codeNamespaces);

        /// <summary>
        /// Save all the code namespace values locally for initial master data download
        /// </summary>
        /// <param name="codeNamespaceValues"></param>
        /// <returns></returns>
        Task SaveCodeNamespaceValues(List<CodeNamespaceValue> codeNamespaceValues);

        /// <summary>
        /// get initial master data download entity from local db
        /// </summary>
        /// <returns></returns>
        Task<InitialMasterDownload> GetInitialMasterDataDownloadAsync();

        /// <summary>
        /// save Initial Master Data Download locally
        /// </summary>
        /// <param name="initialMasterDownload"></param>
        /// <returns></returns>
        Task SaveInitialMasterDataDownload(InitialMasterDownload initialMasterDownload);

        /// <summary>
        /// Save manufacturer categories locally for initial master data download, incliding lastdate as parameter
        /// </summary>
        /// <param name="manufacturerCategories"></param>
        /// <param name="lastDate"></param>
        /// <returns></returns>
        Task SaveVehicleManufacturerCategories(List<VehicleManufacturerCategory> manufacturerCategories, string lastDate);


        /// <summary>
        /// update versionsentity in sqllite
        /// </summary>
        /// <param name="version"></param>
        /// <param name="platform"></param>
        /// <param name="application"></param>
        /// <returns></returns>
        Task UpdateVersionsAsync(string version, ApplicationHelper.ApplicationPlatform platform, ApplicationHelper.Applications application);

        /// <summary>
        /// Save damage categories locally
        /// </summary>
        /// <param name="damageCategories"></param>
        /// <param name="isInitialSave"></param>
        /// <returns></returns>
        Task SaveDamageCategories(List<DamageCategory> damageCategories, bool isInitialSave);

        /// <summary>
        /// get only conveyors
        /// </summary>
        /// <param name="CurrentUser"></param>
        /// <returns></returns>
        Task<List<Damage>> GetDamagesForTTMSAsync(User CurrentUser);

        /// <summary>
        /// get conveyors and items
        /// </summary>
        /// <param name="CurrentUser"></param>
        /// <returns></returns>
        Task<List<Damage>> GetDamagesForTTMSFullAsync(User CurrentUser);

        /// <summary>
        /// to get damages including conveyors etc.
        /// </summary>
        /// <param name="CurrentUser"></param>
        /// <returns></returns>
        Task<List<Damage>> GetFullDamagesForTTMSAsync(User CurrentUser);

        /// <summary>
        /// Save tra codes locally for initial master data download after first time after login
        /// </summary>
        /// <param name="traCodes"></param>
        /// <returns></returns>
        Task SaveTRACodeAsync(List<TRACode> traCodes, bool isInitialSave);

        /// <summary>
        /// get new tire products using concat name for filtering
        /// </summary>
        /// <param name="sizeId"></param>
        /// <param name="brandId"></param>
        /// <param name="concatPatternName"></param>
        /// <returns></returns>
        Task<NewTireProduct> GetNewTireProductByConcatNameAsync(int sizeId, int brandId, string concatPatternName);

        /// <summary>
        /// get new tire products by matching list of ids, using .Contains() from IList<>
        /// </summary>
        /// <param name="ids"></param>
        /// <returns></returns>
        Task<IReadOnlyCollection<NewTireProduct>> GetNewTireProductsWithIds(IEnumerable<int> ids);

        /// <summary>
        /// Save all scanner codes for initial master data download
        /// </summary>
        /// <param name="scannerCodes"></param>
        /// <returns></returns>
        Task SaveAllScannerCodeAsync(List<ScannerCode> scannerCodes);

        /// <summary>
        /// Save newly added scanner codes locally for initial master data after first time login
        /// </summary>
        /// <param name="scannerCodes"></param>
        /// <returns></returns>
        Task SaveScannerCodeAsync(List<ScannerCode> scannerCodes);

        /// <summary>
        /// get NewTireProductCompanyItem using ItemCode and CompanyCode
        /// </summary>
        /// <param name="itemCode"></param>
        /// <param name="companyCode"></param>
        /// <returns></returns>
        Task<NewTireProductCompanyItem> GetNewTireProductByItemCodeandCompanyCodeAsync(string itemCode, string companyCode);

        /// <summary>
        /// get PSR Star rating with resorce key.
        /// </summary>
        /// <returns></returns>
        Task<List<CodeNamespaceValue>> GetNewTireProductStarRatingWithResourceKeyAsync();

        /// <summary>
        /// get all traCodes from sqlLite
        /// </summary>
        /// <returns></returns>
        Task<List<TRACode>> GetAllTraCodeAsync();

        /// <summary>
        /// get the vehicle layout mounting positions for a set of 
        /// vehicles
        /// </summary>
        /// <param name="vehicles"></param>
        /// <returns></returns>
        Task<List<VehicleLayoutMountingPosition>> GetVehicleLayoutMountingPositionsForVehicles(IEnumerable<Vehicle> vehicles);

        /// <summary>
        /// get the layout axles for a set of vehicles.
        /// </summary>
        /// <param name="vehicles"></param>
        /// <returns></returns>
        Task<List<VehicleLayoutAxle>> GetVehicleLayoutAxlesForVehicles(IEnumerable<Vehicle> vehicles);
        #endregion
    }
}
