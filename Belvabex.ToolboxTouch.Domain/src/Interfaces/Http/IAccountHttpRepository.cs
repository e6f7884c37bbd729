/*
 * Declares the asynchronous account operations: a login that exchanges a user name and password
 * for a User, user and feature lookups, photo bytes, privacy policy and terms addresses, version
 * and update information, and writes for users, a country's colour and passwords. Every member
 * returns a Task, so callers await each result.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

using Belvabex.ToolboxTouch.Domain.Model;

namespace Belvabex.ToolboxTouch.Domain.Interfaces.Http
{
    public interface IAccountHttpRepository
    {
        Task<User> DownloadLoginAsync(string userName, string password);

        /// <summary>
        /// Downloads users online.
        /// </summary>
        /// <returns>List of <see cref="User"/>.</returns>
        Task<List<User>> DownloadUsersOnlineAsync(User user);

        Task<List<UserRoleFeatures>> DownloadUsersFeatureOnlineAsync();

        Task<string> DownloadUserFullNameOnlineAsync(string userName);

        Task<User> DownloadUserByUserNameAsync(string userName);

        Task<byte[]> DownloadUserPhoto(string userName);

        Task<List<UserProfileSizeCategoryModel>> GetUserProfileSizeCategory(string userName);

        Task<string> GetPrivacyPolicyUrl(int companyId, string languageCode);
        Task<string> GetTermsAndConditionsUrl(int companyId, string languageCode);

        Task<string> GetVersionNumber(string platform, string application);

        Task<string> GetForceUpdateInfo();

        Task<Result> UpdateUser(User user);

        Task<Result> UpdateCountryPreferredColor(Country country);

        Task<bool> CheckUserMigrated(string username);

        /// <summary>
        /// Returns a User rather than a Result, so a password change hands back a user object
        /// instead of an outcome flag.
        /// </summary>
        Task<User> ChangePassword(ChangePassword password);
    }
}
