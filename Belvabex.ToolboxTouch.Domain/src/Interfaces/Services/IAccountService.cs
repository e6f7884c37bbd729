/*
 * Declares the account contract. CurrentUser and CurrentUserCultureInfo are read-only synchronous
 * getters. LoginAsync and ChangePassword return a User, and the save methods report their outcome
 * as a bool. Several members pair a Download method that returns a bare Task with a Get method
 * that returns data, as DownloadUserPhoto does with GetUserPhoto. The interface sets no call
 * order; whether a Get needs its Download first is up to the implementation.
 */
using System;
using System.Collections.Generic;
using Belvabex.ToolboxTouch.Domain.Enums;
using Belvabex.ToolboxTouch.Domain.Model;
using System.Globalization;
using System.Threading.Tasks;

namespace Belvabex.ToolboxTouch.Domain.Interfaces.Services
{
    public interface IAccountService
    {
        /// <summary>
        /// The interface gives no setter, so callers can only read the current user, never assign
        /// one through this contract.
        /// </summary>
        User CurrentUser { get; }

        CultureInfo CurrentUserCultureInfo { get; }
        Task<User> LoginAsync(string userName, string password);

        Task<bool> SaveUserAsync(User user);

        Task<bool> SaveUserWhileAppUpdateAsync(User user);

        Task Logout();

        Task<User> GetUserAsync();

        Task<User> GetLocalDBUserAsync();

        Task<List<User>> GetUsersOnlineAsync();

        Task<string> GetUserFullNameOnlineAsync(string userName);

        /// <summary>
        /// Returns a bare Task rather than a User, so whatever it finds is not handed back through
        /// this signature.
        /// </summary>
        Task GetUserByUserNameAsync(string userName);

        Task<string> GetUserPhoto(string username);

        Task DownloadUserPhoto(string username);

        Task<List<UserProfileSizeCategoryModel>> GetUserProfileSizeCategoryModels(User user);
        Task DownloadUserProfileSizeCategoryModels();

        Task DownloadRoleFeaturesOnlineAsync();

        Task<List<UserRoleFeatures>> GetUserRoleFeatureByRoleIdAsync(Guid roleId);

        Task<string> GetPrivacyPolicyUrl();

        Task<string> GetTermsAndConditionsUrl();

        Task<string> GetVersionNumber(string platform, string application);

        Task<Country> GetUserCountryAsync();

        /// <summary>
        /// Has no result value, so the outcome of the check cannot be read from the return.
        /// </summary>
        Task ContainsUserCheckAsync();

        Task<string> GetForceUpdateInfo();

        /// <summary>
        /// Asynchronous even though it only yields a UserRole enum value for the given role Guid.
        /// </summary>
        Task<UserRole> GetRoleEnumFromRoleId(Guid roleId);

        Task DownloadUserPreferences();

        Task DownloadUsersAllTestIinstructionsAsync();

        Task DownloadUsersTestIinstructionFitmentsByInstructionIdAsync(int testInstructionId);

        Task<List<TestInstruction>> GetAllTestInstructionsAsync();

        Task<List<TestInstructionFitment>> GetTestInstructionFitmentsbyTestInstructionIdAsync(int testInstructionId);

        Task<TestInstruction> GetTestInstructionsByIdAsync(int testInstructionId);

        Task DownloadUsersAllTestIinstructionAssignedToAsync();

        Task<bool> UpdateUserCountryPreferredColorAsync(Country country);

        Task<bool> IsNewPhotoSync();

        Task<bool> IsNewSync();

        /// <summary>
        /// The result is a nullable int, so callers must handle the case where no location id comes
        /// back.
        /// </summary>
        Task<int?> RetrieveDefaultLocationIdForUser();

        Task<bool> CanAccessRoleFeature(string key);

        Task<bool> CheckUserMigrated(string username);

        Task<User> ChangePassword(ChangePassword password);
    }
}
