/*
 * Fetches master and reference data lists from the server's Master API, one method per entity
 * type. Each method builds a relative action path, with any query string, and hands it to the
 * inherited DownloadItems<T> helper, which yields a typed list. The photo method uses the
 * inherited DownloadPhoto instead and yields raw bytes. Incremental downloads are handled in two
 * ways. Some methods write lastDate into the query themselves and pass null as the helper's second
 * argument. Others leave it out of the query and pass lastDate to the helper.
 */
using Belvabex.ToolboxTouch.Domain.Interfaces.Http;
using Belvabex.ToolboxTouch.Infrastructure.Http.Client;
using Belvabex.ToolboxTouch.Domain.Utilities;
using System.Threading.Tasks;
using System.Collections.Generic;
using Belvabex.ToolboxTouch.Domain.Model;
using System;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using Belvabex.ToolboxTouch.Domain.Exceptions;
using Belvabex.ToolboxTouch.Domain.Helpers;
using System.Net.Http.Headers;
using System.Net;

using System.Globalization;

namespace Belvabex.ToolboxTouch.Infrastructure.Http.Repositories
{
    /// <summary>
    /// The base type supplies the HTTP client and the clientBaseUrl field. Every public method here
    /// is a thin wrapper whose only logic is choosing the action name and building the query, so
    /// the methods hold no state of their own beyond that base URL.
    /// </summary>
    public class MasterHttpRepository : HttpRepositoryBase, IMasterHttpRepository
    {
        public MasterHttpRepository(IHttpClient httpClient)
            : base(httpClient)
        {
            // The base URL ends with a slash, and every action path below starts without one.
            // InvariantCulture keeps the formatting independent of the device culture.
            clientBaseUrl = string.Format(CultureInfo.InvariantCulture, "{0}/api/Master/", ApplicationContext.ApiUrl);
        }

        public async Task<List<Company>> DownloadCompanies(string lastDate, int companyId)
        {
            // string.Format renders a null argument as empty text. A null or empty lastDate
            // therefore still sends the lastDownload key, just with no value. For companyId 5 and
            // lastDate null, the path is GetCompanies?companyId=5&lastDownload=.
            string queryByUrl = string.Format("GetCompanies?companyId={0}&lastDownload={1}", companyId, !string.IsNullOrEmpty(lastDate) ? lastDate : null);
            return await DownloadItems<Company>(queryByUrl, null);
        }

        public async Task<List<Languages>> DownloadLanguages()
        {
            string queryByUrl = "GetLanguages";
            return await DownloadItems<Languages>(queryByUrl, null);
        }

        public async Task<List<Damage>> DownloadDamagesAsync(string userLangaugeCode)
        {
            // C# string concatenation treats null as empty, so a null code yields
            // GetDamages?languageCode= rather than throwing.
            string queryByUrl = "GetDamages?languageCode=" + userLangaugeCode;
            return await DownloadItems<Damage>(queryByUrl, null);
        }

        public async Task<List<Damage>> DownloadDamagesForTTMSAsync()
        {
            // This action takes no language parameter, so the same request is sent for every user,
            // unlike DownloadDamagesAsync.
            string queryByUrl = "GetAllDamages";
            return await DownloadItems<Damage>(queryByUrl, null);
        }

        public async Task<List<DamageCategory>> DownloadAllActiveDamageCategories()
        {
            string queryByUrl = "GetActiveDamageCategories";
            return await DownloadItems<DamageCategory>(queryByUrl, null);
        }

        public async Task<List<DamageCategory>> DownloadAllDamageCategories(string lastDate)
        {
            // Here lastDate is placed in the query and null goes to the helper. This is the
            // opposite of the pattern, brand and product methods, which pass lastDate to the
            // helper. A null lastDate sends an empty lastDownload value.
            string queryByUrl = "GetDamageCategories?lastDownload=" + lastDate;
            return await DownloadItems<DamageCategory>(queryByUrl, null);
        }

        public async Task<List<BillingType>> DownloadBillingTypesAsync(string languageCode)
        {
            string queryByUrl = "GetBillingTypes?languageCode=" + languageCode;
            return await DownloadItems<BillingType>(queryByUrl, null);
        }

        public async Task<List<RetreadPatternGroup>> DownLoadRetreadPatternGroupsByCompany(string lastDate, int companyId)
        {
            // The company id goes in the query, while lastDate is handed to DownloadItems rather
            // than written into the path. How the date reaches the server is therefore decided by
            // the base class.
            string queryByUrl = string.Format("GetRetreadTirePatternGroupByCompany?companyId={0}", companyId);
            return await DownloadItems<RetreadPatternGroup>(queryByUrl, lastDate);
        }

        public async Task<List<CompanyUsers>> DownloadUsersByCompany(string lastDate, int companyId)
        {
            // Built the same way as DownloadCompanies: a null or empty lastDate becomes an empty
            // lastDownload value, not an omitted key.
            string queryByUrl = string.Format("GetUsersByCompany?companyId={0}&lastDownload={1}", companyId, !string.IsNullOrEmpty(lastDate) ? lastDate : null);
            return await DownloadItems<CompanyUsers>(queryByUrl, null);
        }

        public async Task<List<OperatingSegment>> DownloadOperatingSegmentsAsync(string languageCode)
        {
            string queryByUrl = "GetOperatingSegments?languageCode=" + languageCode;
            return await DownloadItems<OperatingSegment>(queryByUrl, null);
        }

        public async Task<List<TransportType>> DownloadTransportTypesAsync(string languageCode)
        {
            string queryByUrl = "GetTransportTypes?languageCode=" + languageCode;
            return await DownloadItems<TransportType>(queryByUrl, null);
        }

        public async Task<List<PurchasingRoute>> DownloadPurchasingRoutesAsync(string languageCode)
        {
            string queryByUrl = "GetPurchasingRoutes?languageCode=" + languageCode;
            return await DownloadItems<PurchasingRoute>(queryByUrl, null);
        }

        public async Task<List<InfluenceLevel>> DownloadInfluenceLevelsAsync(string languageCode)
        {
            string queryByUrl = "GetInfluenceLevels?languageCode=" + languageCode;
            return await DownloadItems<InfluenceLevel>(queryByUrl, null);
        }

        public async Task<List<VehicleType>> DownloadVehicleTypesAsync(string languageCode)
        {
            string queryByUrl = "GetVehicleTypes?languageCode=" + languageCode;
            return await DownloadItems<VehicleType>(queryByUrl, null);
        }

        //Api call for downloading new  vehicle type
        public async Task<List<VehicleTypeNew>> DownloadVehicleTypesNewAsync(string languageCode)
        {
            // This is a separate server action from GetVehicleTypes. Both take the language code
            // under the same query key.
            string queryByUrl = "GetVehicleTypeNews?languageCode=" + languageCode;
            return await DownloadItems<VehicleTypeNew>(queryByUrl, null);
        }

        public async Task<List<VehicleLayout>> DownloadVehicleLayoutsAsync(string languageCode)
        {
            string queryByUrl = "GetVehicleLayouts?languageCode=" + languageCode;
            return await DownloadItems<VehicleLayout>(queryByUrl, null);
        }

        //Api call for VehicleLayoutMountingPosition
        public async Task<List<VehicleLayoutMountingPosition>> DownloadVehicleLayoutMountingPositionAsync()
        {
            string queryByUrl = "GetVehicleLayoutMountingPositions";
            return await DownloadItems<VehicleLayoutMountingPosition>(queryByUrl, null);
        }

        public async Task<List<Size>> DownloadSizesAsync()
        {
            string queryByUrl = "GetSizes";
            return await DownloadItems<Size>(queryByUrl, null);
        }

        public async Task<List<SizeCategory>> DownloadSizeCategoryAsync()
        {
            string queryByUrl = "GetSizeCategory";
            return await DownloadItems<SizeCategory>(queryByUrl, null);
        }

        public async Task<List<NewTireBrand>> DownloadNewTireBrandsAsync(string lastDate)
        {
            string queryByUrl = "GetNewTireBrands";
            // The action name carries no query string, so any incremental filter comes only from
            // the lastDate argument passed to the helper. The other pattern, brand and product
            // methods below follow the same shape.
            return await DownloadItems<NewTireBrand>(queryByUrl, lastDate);
        }

        public async Task<List<NewTirePattern>> DownloadNewTirePatternsAsync(string lastDate)
        {
            string queryByUrl = "GetNewTirePatterns";
            return await DownloadItems<NewTirePattern>(queryByUrl, lastDate);
        }

        public async Task<List<NewTirePatternCategory>> DownloadNewTirePatternsCategoryAsync(string lastDate)
        {
            string queryByUrl = "GetNewTirePatternsCategory";
            return await DownloadItems<NewTirePatternCategory>(queryByUrl, lastDate);
        }

        public async Task<List<RetreadPatternCategory>> DownloadRetreadPatternsCategoryAsync(string lastDate)
        {
            string queryByUrl = "GetRetreadPatternsCategory";
            return await DownloadItems<RetreadPatternCategory>(queryByUrl, lastDate);
        }
        public async Task<List<NewTirePatternGroup>> DownLoadNewTirePatternGroupsByCompany(string lastDate, int companyId)
        {
            string queryByUrl = string.Format("GetNewTirePatternGroupsByCompany?companyId={0}", companyId);
            // The company id goes in the query, and lastDate goes to the helper, as in
            // DownLoadRetreadPatternGroupsByCompany.
            return await DownloadItems<NewTirePatternGroup>(queryByUrl, lastDate);
        }

        public async Task<List<NewTireProduct>> DownloadNewTireProductsAsync(string lastDate)
        {
            string queryByUrl = "GetNewTireProductsTouch";
            return await DownloadItems<NewTireProduct>(queryByUrl, lastDate);
        }
        public async Task<List<NewTirePatternGroupPattern>> DownLoadNewTirePatternGroupPatternsByCompany(string lastDate, int companyId)
        {
            string queryByUrl = string.Format("GetNewTirePatternGroupsPatternByCompany?companyId={0}", companyId);
            return await DownloadItems<NewTirePatternGroupPattern>(queryByUrl, lastDate);
        }

        public async Task<List<RetreadBrand>> DownloadRetreadBrandsAsync(string lastDate)
        {
            string queryByUrl = "GetRetreadBrands";
            return await DownloadItems<RetreadBrand>(queryByUrl, lastDate);
        }

        public async Task<List<RetreadProduct>> DownloadRetreadProductsAsync(string lastDate)
        {
            string queryByUrl = "GetRetreadProducts";
            return await DownloadItems<RetreadProduct>(queryByUrl, lastDate);
        }

        public async Task<List<RetreadPattern>> DownloadRetreadPatternsAsync(string lastDate)
        {
            string queryByUrl = "GetRetreadPatterns";
            return await DownloadItems<RetreadPattern>(queryByUrl, lastDate);
        }

        public async Task<List<RetreadPatternGroupPattern>> DownLoadRetreadPatternGroupPatternByCompany(string lastDate, int companyId)
        {
            string queryByUrl = string.Format("GetRetreadTirePatternGroupsPatternByCompany?companyId={0}", companyId);
            return await DownloadItems<RetreadPatternGroupPattern>(queryByUrl, lastDate);
        }

        public async Task<List<Country>> DownloadCountries()
        {
            string queryByUrl = "GetCountries";
            return await DownloadItems<Country>(queryByUrl, null);
        }

        public async Task<List<ResourceData>> DownloadResourceDatas(string cultureCode, string lastDate)
        {
            // Chooses between two server actions. With a null or empty lastDate, only the culture
            // is sent to GetResourceDatas. Otherwise GetResourceDataByLastDownload receives both
            // values. Example: culture de-DE with an empty lastDate gives
            // GetResourceDatas?cultureCode=de-DE.
            if (string.IsNullOrEmpty(lastDate))
            {
                string queryByUrl = "GetResourceDatas?cultureCode=" + cultureCode;
                return await DownloadItems<ResourceData>(queryByUrl, null);
            }

            // Both values go into the query here, so the helper again receives null.
            string queryByUrl1 = "GetResourceDataByLastDownload?cultureCode=" + cultureCode + "&lastDownload=" + lastDate;
            return await DownloadItems<ResourceData>(queryByUrl1, null);
        }

        public async Task<List<Currency>> DownloadCurrencies()
        {
            string queryByUrl = "GetCurrencies";
            return await DownloadItems<Currency>(queryByUrl, null);
        }

        public async Task<List<Maker>> DownloadAllActiveVehicleManufacturers()
        {
            string queryByUrl = "GetAllActiveVehicleManufacturers";
            return await DownloadItems<Maker>(queryByUrl, null);
        }

        public async Task<List<Maker>> DownloadAllVehicleManufacturers(string lastDate)
        {
            // Like GetDamageCategories, the date is written into the query and the helper gets
            // null. The active-only variant above takes no date at all.
            string queryByUrl = "GetAllVehicleManufacturers?lastDownload=" + lastDate;
            return await DownloadItems<Maker>(queryByUrl, null);
        }

        public async Task<List<Model>> DownloadModels()
        {
            string queryByUrl = "GetModels";
            return await DownloadItems<Model>(queryByUrl, null);
        }


        public async Task<List<NewTireProductCompanyItem>> DownloadNewTireProductCompanyItemsAsync(string lastDate)
        {


            // The test runs the other way round from DownloadResourceDatas. A non-empty lastDate
            // selects the by-last-download action, whose query key is spelled LastDownload with a
            // capital L. A null or empty value falls through to the undated action.
            if (!string.IsNullOrEmpty(lastDate))
            {
                string queryByUrl1 = "GetNewTireProductCompanyItemByLastDownload?LastDownload=" + lastDate;
                return await DownloadItems<NewTireProductCompanyItem>(queryByUrl1, null);
            }
            string queryByUrl = "GetNewTireProductCompanyItem";
            return await DownloadItems<NewTireProductCompanyItem>(queryByUrl, null);
        }

        //Download vehicle layout axle 
        public async Task<List<VehicleLayoutAxle>> DownloadVehicleLayoutAxleAsync()
        {
            string queryByUrl = "GetVehicleLayoutAxles";
            return await DownloadItems<VehicleLayoutAxle>(queryByUrl, null);
        }

        //Download vehicleLayoutPhoto
        public async Task<byte[]> DownloadVehicleLayoutPhoto(string vehicleLayoutPhoto)
        {
            // The photo name is sent as a query value. The inherited DownloadPhoto returns the
            // response as a byte array rather than a deserialized list.
            string queryByUrl = "GetVehicleLayoutPhoto?vehicleLayoutPhoto=" + vehicleLayoutPhoto;
            return await DownloadPhoto(queryByUrl);
        }

        //Download code namespace
        public async Task<List<CodeNamespace>> DownloadCodeNamespaces()
        {
            string queryByUrl = "GetCodeNamespaces";
            return await DownloadItems<CodeNamespace>(queryByUrl, null);
        }

        //Download CodeNamespaceValues
        public async Task<List<CodeNamespaceValue>> DownloadCodeNamespaceValues()
        {
            string queryByUrl = "GetCodeNamespaceValues";
            return await DownloadItems<CodeNamespaceValue>(queryByUrl, null);
        }

        //Download VehicleManufacturerCategories
        public async Task<List<VehicleManufacturerCategory>> DownloadVehicleManufacturerCategories(string lastDate)
        {
            string queryByUrl = "GetVehicleManufacturerCategories";
            // There is no query string in the path; lastDate reaches the base helper as its second
            // argument.
            return await DownloadItems<VehicleManufacturerCategory>(queryByUrl, lastDate);
        }

        public async Task<List<ResourceData>> DownloadAllResourceDataByLastDownload(string lastDownload = null)
        {
            // With the default null, the path becomes
            // GetAllResourceDataByLastDownload?lastDownload= and the helper also gets null. A
            // non-null value is both written into the query and passed to the helper.
            string queryByUrl = "GetAllResourceDataByLastDownload?lastDownload=" + lastDownload;
            return await DownloadItems<ResourceData>(queryByUrl, lastDownload);
        }

        public async Task<List<TRACode>> DownloadActiveTRACodesAsync()
        {
            string queryByUrl = "GetActiveTRACodes";
            return await DownloadItems<TRACode>(queryByUrl, null);
        }

        public async Task<List<TRACode>> DownloadTRACodesAsync(string lastDate)
        {
            // The dated counterpart of DownloadActiveTRACodesAsync. A null lastDate sends an empty
            // lastDownload value.
            string queryByUrl = "GetTRACodes?lastDownload=" + lastDate;
            return await DownloadItems<TRACode>(queryByUrl, null);
        }

        public async Task<List<ScannerCode>> DownloadAllScannerCodeAsync()
        {
            string queryByUrl = "GetAllScannerCodes";
            return await DownloadItems<ScannerCode>(queryByUrl, null);
        }

        public async Task<List<ScannerCode>> DownloadScannerCodeAsync(string lastDate)
        {
            // The dated counterpart of DownloadAllScannerCodeAsync, built the same way as
            // DownloadTRACodesAsync.
            string queryByUrl = "GetScannerCodes?lastDownload=" + lastDate;
            return await DownloadItems<ScannerCode>(queryByUrl, null);
        }

    }
}
