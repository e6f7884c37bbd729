/*
 * Wraps the server's Account API by building relative addresses and handing them to the base
 * class's download and upload helpers. The constructor sets the base URL that every address is
 * appended to. Several reads first ask the platform service whether the network is up. When it is
 * not, they skip the server and return an empty placeholder, such as a new User, an empty string
 * or an empty list. Login and password change go through a helper that carries the credentials,
 * and updates send an object and read back a Result.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Belvabex.ToolboxTouch.Domain.Interfaces.Http;
using Belvabex.ToolboxTouch.Domain.Interfaces.Platform;
using Belvabex.ToolboxTouch.Domain.Model;
using Belvabex.ToolboxTouch.Domain.Utilities;
using Belvabex.ToolboxTouch.Infrastructure.Http.Client;
using Newtonsoft.Json;

namespace Belvabex.ToolboxTouch.Infrastructure.Http.Repositories
{
    public class AccountHttpRepository : HttpRepositoryBase, IAccountHttpRepository
    {
        private readonly IPlatformService platformService;
        public AccountHttpRepository(IHttpClient httpClient, IPlatformService platformService)
            : base(httpClient)
        {
            // Sets the base class's base URL once, with invariant culture, so every method's
            // relative address is appended after the trailing slash. For example, an API URL of
            // "X" gives "X/api/Account/", and a user lookup then resolves under
            // "X/api/Account/GetUserByUserName?...".
            clientBaseUrl = string.Format(CultureInfo.InvariantCulture, "{0}/api/Account/", ApplicationContext.ApiUrl);
            this.platformService = platformService;
        }
        public async Task<User> DownloadUserByUserNameAsync(string userName)
        {
            if (await this.platformService.IsConnectedToNetwork())
            {
                // The user name is URL-encoded, so a name containing '+', '&', '#' or spaces
                // reaches the server as typed.
                var address = "GetUserByUserName?userName=" + WebUtility.UrlEncode(userName);
                return await DownloadItem<User>(address);
            }
            // Offline callers get an empty User object rather than null, so they must check its
            // contents instead of testing for null.
            return new User();
        }

        public async Task<string> DownloadUserFullNameOnlineAsync(string userName)
        {
            if (await this.platformService.IsConnectedToNetwork())
            {
                var address = "GetUserFullName?userName=" + WebUtility.UrlEncode(userName);
                return await DownloadItem<string>(address);
            }

            return string.Empty;
        }

        public async Task<List<UserProfileSizeCategoryModel>> GetUserProfileSizeCategory(string userName)
        {
            if (await this.platformService.IsConnectedToNetwork())
            {
                var address = "GetUserProfileSizeCategory?userName=" + WebUtility.UrlEncode(userName);
                return await DownloadItem<List<UserProfileSizeCategoryModel>>(address);
            }

            return new List<UserProfileSizeCategoryModel>();
        }

        /// <summary>
        /// Gets all users of specified company from server database.
        /// </summary>
        public async Task<List<User>> DownloadUsersOnlineAsync(User user)
        {
            // A null user is treated like being offline and yields an empty list, so the CompanyId
            // dereference below is never reached with null.
            if (await this.platformService.IsConnectedToNetwork() && user != null)
            {
                var address = string.Format("GetUsersByCompany?companyId={0}", user.CompanyId);
                // Uses the list helper with a null second argument, unlike the single-item reads
                // above.
                return await DownloadItems<User>(address, null);
            }
            return new List<User>();
        }
        public async Task<List<UserRoleFeatures>> DownloadUsersFeatureOnlineAsync()
        {
            if (await this.platformService.IsConnectedToNetwork())
            {
                var address = "GetAllUserRoleFeatures";
                return await DownloadItems<UserRoleFeatures>(address, null);
            }
            return new List<UserRoleFeatures>();
        }
        public async Task<User> DownloadLoginAsync(string userName, string password)
        {
            if (await this.platformService.IsConnectedToNetwork())
            {
                // The credentials go to the login helper rather than into the query string.
                // ChangePassword reaches the same helper with false instead of true.
                return await DownloadItemsWithLogin<User>("LoginUser", userName, password, true);
            }
            return new User();
        }
        /// <summary>
        /// Unlike the user reads above, this makes no connectivity check, so offline behaviour
        /// depends entirely on DownloadPhoto.
        /// </summary>
        public async Task<byte[]> DownloadUserPhoto(string userName)
        {
            var addresss = "GetUserPhotoByUserId?UserName=" + WebUtility.UrlEncode(userName);
            return await DownloadPhoto(addresss);
        }

        public async Task<string> GetPrivacyPolicyUrl(int companyId, string languageCode)
        {
            // This method, the terms and conditions lookup, and the version and force-update reads
            // also skip the connectivity check. Their result when offline therefore comes from
            // DownloadItem.
            var addresss = string.Format("GetPrivacyPolicyUrl?companyId={0}&languageCode={1}", companyId, languageCode);
            return await DownloadItem<string>(addresss);
        }

        public async Task<string> GetTermsAndConditionsUrl(int companyId, string languageCode)
        {
            var addresss = string.Format("GetTermsAndConditionsUrl?companyId={0}&languageCode={1}", companyId, languageCode);
            return await DownloadItem<string>(addresss);
        }

        public async Task<string> GetVersionNumber(string platform, string application)
        {
            // Both values are concatenated unencoded, unlike the user names above.
            var addresss = "GetVersionNumber?platform=" + platform + "&application=" + application;
            return await DownloadItem<string>(addresss);
        }
        public async Task<string> GetForceUpdateInfo()
        {
            var addresss = "GetForceUpdateInfo";
            return await DownloadItem<string>(addresss);
        }
        public async Task<Result> UpdateUser(User user)
        {
            var addresss = "UpdateUser";
            // Sends the user to the server and deserializes the reply as a Result. The same
            // pattern updates a country's preferred colour below.
            return await UploadItems<User, Result>(user, addresss);
        }
        public async Task<Result> UpdateCountryPreferredColor(Country country)
        {
            var addresss = "UpdateCountryPreferredColorIndication";
            return await UploadItems<Country, Result>(country, addresss);
        }
        public async Task<bool> CheckUserMigrated(String username)
        {
            var addresss = "CheckUserMaigrated?username="+ WebUtility.UrlEncode(username);
            // The reply body is deserialized straight into a bool.
            return await DownloadItem<bool>(addresss);
        }
        public async Task<User> ChangePassword(ChangePassword password)
        {
            if(password == null)
            {
                // A null request returns null without any network call. Offline login, by
                // contrast, returns an empty User.
                return null;
            }
            return await DownloadItemsWithLogin<User>("ChangePassword", password.UserName, password.Password, false);
        }
    }
}
