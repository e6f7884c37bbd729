/*
 * Manages the signed-in user by combining a server repository, a local SQLite repository and a
 * key-value session cache. Login downloads the user, strips quotes from its device token, adds a
 * checksum, keeps the device-side settings of the previously stored user, then writes the user to
 * the local database and several session keys before fetching size categories. Reads look in the
 * session first and fall back to the local database, refilling the session. Most server calls run
 * only when the platform reports a network connection; offline they are skipped or return null,
 * false or an empty list. Many members read CurrentUser without a null check, so a user must
 * already be in the session, for example after LoginAsync, GetUserAsync or ContainsUserCheckAsync.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using PCLStorage;
using Belvabex.ToolboxTouch.Domain.Helpers;
using Belvabex.ToolboxTouch.Domain.Enums;
using Belvabex.ToolboxTouch.Domain.Interfaces.Http;
using Belvabex.ToolboxTouch.Domain.Interfaces.Platform;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Interfaces.SqlLite;
using Belvabex.ToolboxTouch.Domain.Model;
using System.Globalization;

namespace Belvabex.ToolboxTouch.Services
{
    /// <summary>
    /// Server calls go through the HTTP repositories and local persistence through the SQLite
    /// repository. The session keys "AccountService_UserInfo" and "AuthenticationCookie" hold the
    /// current user and are rewritten together after most local saves.
    /// </summary>
    public class AccountService : IAccountService
    {
        private readonly IAccountHttpRepository accountRepository;
        private readonly IAccountSqlLiteRepository accountSqlLiteRepository;
        private readonly ISessionService sessionService;
        private readonly IPlatformService platformService;
        private readonly IAnalyticsService analyticsService;
        private readonly ITestInstructionHttpRepository testInstructionRepository;

        /// <summary>
        /// Initializes a new instance of the <see cref="AccountService"/> class.
        /// </summary>
        /// <param name="accountRepository">Account repository.</param>
        /// <param name="accountSqlLiteRepository">SQLLite Repository object.</param>
        /// <param name="sessionService">Session service.</param>
        /// <param name="platformService">Platform service.</param>
        public AccountService(
            IAccountHttpRepository accountRepository,
            IAccountSqlLiteRepository accountSqlLiteRepository,
            ISessionService sessionService,
            IPlatformService platformService,
            IAnalyticsService analyticsService,
            ITestInstructionHttpRepository _testInstructionRepository)
        {
            this.accountRepository = accountRepository;
            this.accountSqlLiteRepository = accountSqlLiteRepository;
            this.sessionService = sessionService;
            this.platformService = platformService;
            this.analyticsService = analyticsService;
            this.testInstructionRepository = _testInstructionRepository;
        }

        /// <summary>
        /// Gets the user information.
        /// </summary>
        /// <value>The current user.</value>
        public virtual User CurrentUser
        {
            get
            {
                // Only the session is read here, with no local-database fallback as in
                // GetUserAsync, so this is null until some call has stored the user under the
                // session key.
                if (sessionService.ContainsKey<User>("AccountService_UserInfo"))
                {
                    // Blocks on the asynchronous session read through Result, so the getter can
                    // stall the calling thread until the read completes.
                    return sessionService.Get<User>("AccountService_UserInfo").Result;
                }

                return null;
            }
        }

        /// <summary>
        /// Gets the culture information.
        /// </summary>
        /// <value>The culture information.</value>
        public CultureInfo CurrentUserCultureInfo
        {
            get
            {
                // With no user in the session the culture is en-US; otherwise it comes from the
                // user's LanguageCode, so "de-DE" gives the German culture for Germany.
                return this.CurrentUser == null ? CultureInfo.CreateSpecificCulture("en-US") : CultureInfo.CreateSpecificCulture(this.CurrentUser.LanguageCode);
            }
        }

        /// <summary>
        /// Logins the async.
        /// </summary>
        /// <returns>The async.</returns>
        /// <param name="userName">User name.</param>
        public async Task<User> LoginAsync(string userName, string password)
        {
            // Starts as null, so when offline or when the server download returns null this
            // method returns null.
            User user = null;
            if (await platformService.IsConnectedToNetwork())
            {
                user = await accountRepository.DownloadLoginAsync(userName, password);
            }

            if (user != null)
            {
                // Removes one pair of surrounding quotes from the token, so "\"abc\"" becomes
                // "abc".
                user.DeviceToken = UnquoteToken(user.DeviceToken);
                user.Checksum = GetChecksum(user.UserName);

                // The previously stored user, from the session or the local database, supplies the
                // device-side settings below, so a fresh login does not replace the language,
                // valve and scanning choices with the server's values.
                var originalUser = await GetUserAsync();
                if (originalUser != null)
                {
                    user.LanguageCode = originalUser.LanguageCode;
                    user.ValveCap = originalUser.ValveCap;
                    user.ExtensionValve = originalUser.ExtensionValve;
                    user.UseQRCode = originalUser.UseQRCode;
                    user.UseRFID = originalUser.UseRFID;
                    user.TPMSModule = originalUser.TPMSModule;
                }

                // Writes the user to the local database and the session keys, pushes it to the
                // server when online and then downloads size categories; see
                // UpdateUserAndResetTheSessions.
                await UpdateUserAndResetTheSessions(user);

                return user;
            }

            return null;
        }

        public async Task DownloadUserProfileSizeCategoryModels()
        {
            // Offline the list stays empty and that empty list is still passed to the local save
            // below; only a null result from the server skips the save.
            List<UserProfileSizeCategoryModel> UserProfileSizeCategoryModels = new List<UserProfileSizeCategoryModel>();
            if (await platformService.IsConnectedToNetwork())
            {
                // GetUserAsync must return a user here, since its UserName is read without a null
                // check.
                var currentUser = await GetUserAsync();
                UserProfileSizeCategoryModels = await accountRepository.GetUserProfileSizeCategory(currentUser.UserName);
            }

            if (UserProfileSizeCategoryModels != null)
            {
                await accountSqlLiteRepository.SaveUserProfileSizeCategoryModels(UserProfileSizeCategoryModels);
            }
        }

        /// <summary>
        /// Saves the user async.
        /// </summary>
        /// <returns>The user async.</returns>
        /// <param name="user">User model.</param>
        public async Task<bool> SaveUserWhileAppUpdateAsync(User user)
        {
            // Unlike SaveUserAsync, nothing is sent to the server and only the
            // "AccountService_UserInfo" session key is updated, with the given object rather than
            // one reread from the database.
            var saveStatus = await accountSqlLiteRepository.SaveUserWhileAppUpdateAsync(user);
            if (saveStatus)
            {
                try
                {
                    await this.sessionService.Set("AccountService_UserInfo", user);
                }
                catch (Exception ex)
                {
                    // A session failure is only logged; the caller still gets true because the
                    // local save succeeded.
                    analyticsService.TrackError(ex);
                }
            }

            return saveStatus;
        }
        /// <summary>
        /// Saves the user async.
        /// </summary>
        /// <returns>The user async.</returns>
        /// <param name="user">User model.</param>
        public async Task<bool> SaveUserAsync(User user)
        {
            if (await platformService.IsConnectedToNetwork())
            {
                // The server update's outcome is not checked, so the local save below runs whether
                // or not the upload worked.
                await accountRepository.UpdateUser(user);
            }
            
            var saveStatus = await accountSqlLiteRepository.SaveUserAsync(user);
            if (saveStatus)
            {
                try
                {
                    // The user is read back from the local database so both session keys hold the
                    // stored form rather than the object passed in.
                    var test = await accountSqlLiteRepository.GetUserAsync();
                    await this.sessionService.Set("AccountService_UserInfo", test);
                    await this.sessionService.Set("AuthenticationCookie", test);
                }
                catch (Exception ex)
                {
                    analyticsService.TrackError(ex);
                }
            }

            return saveStatus;
        }

        /// <summary>
        /// Logout the user
        /// </summary>
        /// <returns></returns>
        public async Task Logout()
        {
            try
            {
                // The local database is updated before the session is cleared; any exception from
                // either step is discarded, so Logout never throws.
                await this.platformService.UpdateLocalDatabase();
                await this.sessionService.RemoveAll();
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Gets the user information from DB.
        /// </summary>
        /// <returns>The local DB user async.</returns>
        public async Task<User> GetLocalDBUserAsync()
        {
            return await accountSqlLiteRepository.GetUserAsync();
        }
        /// <summary>
        /// Gets the user information.
        /// </summary>
        /// <returns>The user async.</returns>
        public async Task<User> GetUserAsync()
        {
            try
            {
                User user = await this.sessionService.Get<User>("AccountService_UserInfo");
                // A session user with an empty UserId is treated as absent.
                if (user != null && user.UserId != Guid.Empty)
                {
                    return user;
                }

                // Falls back to the local database and caches the result in the session, so the
                // next call is answered from the session.
                user = await accountSqlLiteRepository.GetUserAsync();
                if (user != null)
                {
                    await this.sessionService.Set("AccountService_UserInfo", user);
                }

                return user;
            }
            catch (Exception)
            {
                // Used when the session read throws; exceptions raised on this fallback path are
                // not caught and reach the caller.
                var user = await accountSqlLiteRepository.GetUserAsync();
                if (user != null)
                {
                    await this.sessionService.Set("AccountService_UserInfo", user);
                }

                return user;
            }
        }

        public async Task ContainsUserCheckAsync()
        {
            try
            {
                // Copies the local database user into both session keys so that CurrentUser and
                // authentication checks find it; nothing changes when there is no stored user.
                var user = await accountSqlLiteRepository.GetUserAsync();
                if (user != null)
                {
                    await this.sessionService.Set("AccountService_UserInfo", user);
                    await this.sessionService.Set("AuthenticationCookie", user);
                }
            }
            catch (Exception ex)
            {
                analyticsService.TrackError(ex);
            }
        }

        /// <summary>
        /// Gets the users online.
        /// </summary>
        /// <returns>The users online.</returns>
        public async Task<List<User>> GetUsersOnlineAsync()
        {
            if (await platformService.IsConnectedToNetwork())
            {
                // CurrentUser is passed as it stands, so it is null when no user is in the
                // session.
                return await accountRepository.DownloadUsersOnlineAsync(CurrentUser);
            }
            return new List<User>();
        }

        public async Task DownloadRoleFeaturesOnlineAsync()
        {
            if (await this.platformService.IsConnectedToNetwork())
            {
                // Whatever the server returns is saved locally without a null check; offline
                // nothing is downloaded or saved.
                var result = await this.accountRepository.DownloadUsersFeatureOnlineAsync();
                await this.accountSqlLiteRepository.SaveUserRoleFeaturesModel(result);
            }
        }

        public async Task<List<UserRoleFeatures>> GetUserRoleFeatureByRoleIdAsync(Guid roleId)
        {
            return await this.accountSqlLiteRepository.GetUserRoleFeatureByRoleIdAsync(roleId);
        }

        public async Task<string> GetUserFullNameOnlineAsync(string userName)
        {
            // No connectivity check is made here; a null name from the server becomes an empty
            // string.
            var userfullname = await accountRepository.DownloadUserFullNameOnlineAsync(userName);
            return userfullname ?? string.Empty;
        }

        public async Task GetUserByUserNameAsync(string userName)
        {
            // When offline, or when the server returns no user, nothing is changed.
            User user = null;
            if (await platformService.IsConnectedToNetwork())
            {
                user = await accountRepository.DownloadUserByUserNameAsync(userName);
            }

            if (user == null)
            {
                return;
            }

            // Language and track-by-hours flow from the server onto the object CurrentUser
            // returns, while the device-side settings below flow the other way, from CurrentUser
            // onto the downloaded user.
            CurrentUser.LanguageCode = user.LanguageCode;
            CurrentUser.IsTrackByHours = user.IsTrackByHours;

            user.ValveCap = CurrentUser.ValveCap;
            user.ExtensionValve = CurrentUser.ExtensionValve;
            user.StartingSide = CurrentUser.StartingSide;
            user.ReadDirection = CurrentUser.ReadDirection;
            user.TyreDirection = CurrentUser.TyreDirection;
            user.UseQRCode = CurrentUser.UseQRCode;
            user.TPMSModule = CurrentUser.TPMSModule;
            user.UseRFID = CurrentUser.UseRFID;
            // Pushes the merged user to the server when online, stores it locally and refreshes
            // both session keys.
            await SaveUserAsync(user);
        }

        private static string UnquoteToken(string token)
        {
            if (string.IsNullOrWhiteSpace(token))
            {
                return token;
            }

            // The Length check keeps a lone quote unchanged; "\"\"" becomes an empty string, and
            // only one pair of quotes is removed.
            if (token.StartsWith("\"", StringComparison.Ordinal) && token.EndsWith("\"", StringComparison.Ordinal) && token.Length > 1)
            {
                return token.Substring(1, token.Length - 2);
            }

            return token;
        }

        private string GetChecksum(string userName)
        {
            // The checksum is derived only from the user name, so the same name always gives the
            // same value.
            return Utility.ComputeMD5(userName);
        }

        public async Task<List<UserProfileSizeCategoryModel>> GetUserProfileSizeCategoryModels(User user)
        {
            return await accountSqlLiteRepository.GetUserProfileSizeCategoryModels(user);
        }

        public async Task<string> GetUserPhoto(string username)
        {
            // Photos live at images/User/<username>.JPG in local storage; the folders are created
            // when missing, even for a pure lookup.
            var rootFolder = await FileSystem.Current.LocalStorage.CreateFolderAsync("images", CreationCollisionOption.OpenIfExists);
            var UserFolder = await rootFolder.CreateFolderAsync("User", CreationCollisionOption.OpenIfExists);
            var filename = username + ".JPG";
            if (await UserFolder.CheckExistsAsync(filename) == ExistenceCheckResult.FileExists)
            {
                var localFile = await UserFolder.GetFileAsync(filename);
                return localFile.Path;
            }

            // An empty string, not null, means no photo is stored for that user name.
            return string.Empty;
        }

        public async Task DownloadUserPhoto(string username)
        {
            var rootFolder = await FileSystem.Current.LocalStorage.CreateFolderAsync("images", CreationCollisionOption.OpenIfExists);
            var UserFolder = await rootFolder.CreateFolderAsync("User", CreationCollisionOption.OpenIfExists);
            if (await platformService.IsConnectedToNetwork())
            {
                var filename = username + ".JPG";
                var photoBytes = await accountRepository.DownloadUserPhoto(username);
                // A non-empty download replaces the stored file; a null or empty one deletes any
                // existing file, so GetUserPhoto then returns an empty string. Offline the stored
                // photo is left as it is.
                if (photoBytes != null && photoBytes.Length > 0)
                {
                    IFile file = await UserFolder.CreateFileAsync(filename, CreationCollisionOption.ReplaceExisting);
                    using (var fileHandler = await file.OpenAsync(FileAccess.ReadAndWrite))
                    {
                        await fileHandler.WriteAsync(photoBytes, 0, photoBytes.Length);
                    }
                }
                else
                {
                    if (await UserFolder.CheckExistsAsync(filename) == ExistenceCheckResult.FileExists)
                    {
                        var file = await UserFolder.GetFileAsync(filename);
                        await file.DeleteAsync();
                    }
                }
            }
        }

        public async Task<string> GetPrivacyPolicyUrl()
        {
            // Both this and the next URL lookup need a user in the session for CompanyId and
            // LanguageCode.
            return await accountRepository.GetPrivacyPolicyUrl(CurrentUser.CompanyId, CurrentUser.LanguageCode);
        }

        public async Task<string> GetTermsAndConditionsUrl()
        {
            return await accountRepository.GetTermsAndConditionsUrl(CurrentUser.CompanyId, CurrentUser.LanguageCode);
        }

        public async Task<string> GetVersionNumber(string platform, string application)
        {
            return await accountRepository.GetVersionNumber(platform, application);
        }

        public async Task<Country> GetUserCountryAsync()
        {
            // The country is looked up locally by the current user's company.
            return await accountSqlLiteRepository.GetUserCountryAsync(CurrentUser.CompanyId);
        }

        public async Task<string> GetForceUpdateInfo()
        {
            return await accountRepository.GetForceUpdateInfo();
        }

        public async Task<UserRole> GetRoleEnumFromRoleId(Guid roleId)
        {
            var result = await GetUserRoleFeatureByRoleIdAsync(roleId);
            // Viewer is the default when the feature list is empty or the role name does not
            // parse.
            var role = UserRole.Viewer;
            // Parsing ignores case, so a lowered name such as "viewer" matches Viewer; a null
            // feature list, an empty list or a null name makes TryParse fail and leaves Viewer.
            if (!Enum.TryParse(result?.FirstOrDefault()?.LoweredRoleName, true, out role))
            {
                role = UserRole.Viewer;
            }
            return role;
        }

        public async Task DownloadUserPreferences()
        {
            try
            {
                var localDBUser = await GetLocalDBUserAsync();
                // Only runs when a user exists locally and the network is up; the server copy is
                // fetched by the stored user name.
                if (localDBUser != null && await platformService.IsConnectedToNetwork())
                {
                    var httpUser = await accountRepository.DownloadUserByUserNameAsync(localDBUser.UserName);
                    if (httpUser == null)
                    {
                        return;
                    }

                    // Only these four preferences are compared, and the user is saved only when at
                    // least one differs, so an unchanged profile causes no database write.
                    var saveUser = false;
                    if (localDBUser.PressureUnit != httpUser.PressureUnit)
                    {
                        localDBUser.PressureUnit = httpUser.PressureUnit;
                        saveUser= true;
                    }
                    // The tread-depth units are compared as nullable ints, so two null values
                    // count as equal.
                    if (((int?)localDBUser.UOMTreadDepth) != ((int?)httpUser.UOMTreadDepth))
                    {
                        localDBUser.UOMTreadDepth = httpUser.UOMTreadDepth;
                        saveUser = true;
                    }

                    if (localDBUser.IsTrackByHours != httpUser.IsTrackByHours)
                    {
                        localDBUser.IsTrackByHours = httpUser.IsTrackByHours;
                        saveUser = true;
                    }

                    if (localDBUser.DamageCategory != httpUser.DamageCategory)
                    {
                        localDBUser.DamageCategory = httpUser.DamageCategory;
                        saveUser = true;
                    }

                    if (saveUser)
                    {
                        if (await accountSqlLiteRepository.SaveUserAsync(localDBUser))
                        {
                            // After a successful save the user is reread and both session keys are
                            // refreshed with the stored form; nothing is sent to the server.
                            var savedUser = await GetLocalDBUserAsync();
                            await this.sessionService.Set("AccountService_UserInfo", savedUser);
                            await this.sessionService.Set("AuthenticationCookie", savedUser);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                analyticsService.TrackError(ex);
            }
        }

        public async Task DownloadUsersAllTestIinstructionsAsync()
        {
            if (await platformService.IsConnectedToNetwork())
            {
                // Whatever the server returns is stored locally; offline nothing happens.
                var result = await testInstructionRepository.DownloadUsersAllTestIinstructionsAsync();
                await accountSqlLiteRepository.SaveTestInstructionsModel(result);
            }
        }

        public async Task DownloadUsersTestIinstructionFitmentsByInstructionIdAsync(int testInstructionId)
        {
            if (await platformService.IsConnectedToNetwork())
            {
                // The company id is sent as a string and needs a user in the session.
                var result = await testInstructionRepository.DownloadUsersAllTestIinstructionFitmentsAsync(testInstructionId, CurrentUser.CompanyId.ToString());

                foreach (var record in result)
                {
                    // Each record gets a fresh GUID string as IdTemp on every download, so records
                    // from two downloads never share an IdTemp.
                    record.IdTemp = Guid.NewGuid().ToString();
                }

                await accountSqlLiteRepository.SaveTestInstructionFitmentsModel(result);
            }
        }

        public async Task<List<TestInstruction>> GetAllTestInstructionsAsync()
        {
            return await this.accountSqlLiteRepository.GetAllTestInstructionsAsync();
        }

        public async Task<List<TestInstructionFitment>> GetTestInstructionFitmentsbyTestInstructionIdAsync(int testInstructionId)
        {
            return await this.accountSqlLiteRepository.GetTestInstructionFitmentsbyTestInstructionIdAsync(testInstructionId);
        }

        public async Task<TestInstruction> GetTestInstructionsByIdAsync(int testInstructionId)
        {
            return await this.accountSqlLiteRepository.GetTestInstructionByIdAsync(testInstructionId);
        }

        public async Task DownloadUsersAllTestIinstructionAssignedToAsync()
        {
            if (await platformService.IsConnectedToNetwork())
            {
                var result = await testInstructionRepository.DownloadUsersAllTestIinstructionAssignedToAsync();
                await accountSqlLiteRepository.SaveTestInstructionAssignedToesModel(result);
            }
        }

        public async Task<bool> UpdateUserCountryPreferredColorAsync(Country country)
        {
            if (await platformService.IsConnectedToNetwork())
            {
                // The server update's outcome is ignored; the result returned is that of the local
                // save.
                await accountRepository.UpdateCountryPreferredColor(country);
            }
            return await accountSqlLiteRepository.SaveCountryPreferredColorAsync(country);
        }

        [Obsolete("This method will remove later release")]
        public async Task<bool> IsNewPhotoSync()
        {
            // Always returns true and does no work.
            return true;
        }

        public async Task<int?> RetrieveDefaultLocationIdForUser()
        {
            // A stored default depot wins even when its value is null, because only the key's
            // presence is checked.
            if (sessionService.ContainsKey<int?>("DEFAULT_DEPOT_ID"))
            {
                return await sessionService.Get<int?>("DEFAULT_DEPOT_ID");
            }
            // Falls back to the user's exclusive location, and returns null when neither source
            // has a value.
            if (CurrentUser.ExclusiveLocation.HasValue)
            {
                return CurrentUser.ExclusiveLocation.Value;
            }
            return null;
        }

        /// <summary>
        /// Checks whether the current user's role has access to the given feature.
        /// </summary>
        /// <param name="key">role feature key</param>
        /// <returns>True if the feature is allowed.</returns>
        public async Task<bool> CanAccessRoleFeature(string key)
        {
            // RoleId.Value throws when the current user has no role id, so a user with a role must
            // be in the session.
            return await accountSqlLiteRepository.IsAllowedRoleFeature(CurrentUser.RoleId.Value, key);
        }

        [Obsolete("This method will remove once new sync approach stable")]
        public async Task<bool> IsNewSync()
        {
            // Always returns true and does no work.
            return true;
        }

        public async Task<bool> CheckUserMigrated(string username)
        {
            // Offline the user is reported as not migrated rather than unknown.
            if (!await platformService.IsConnectedToNetwork())
                return false;

            return await this.accountRepository.CheckUserMigrated(username);
        }

        public async Task<User> ChangePassword(ToolboxTouch.Domain.Model.ChangePassword password)
        {
            if (password is null)
                return null;

            try
            {
                // The server returns the updated user; unlike LoginAsync, no token unquoting,
                // checksum or preference merge is applied before the session reset.
                var user = await accountRepository.ChangePassword(password);
                if (user is null)
                    return null;

                await UpdateUserAndResetTheSessions(user);
                return user;
            }
            catch (Exception ex)
            {
                // Failures are logged and reported to the caller as null, the same as a rejected
                // change.
                analyticsService.TrackError(ex);
            }
            return null;
        }

        private async Task UpdateUserAndResetTheSessions(User user)
        {
            // Writes the user locally first and seeds the session so SaveUserAsync has a current
            // user, then SaveUserAsync pushes it to the server when online and rewrites the
            // session keys from the local database.
            if (user is null)
                return;

            await this.accountSqlLiteRepository.LoginAsync(user);
            await this.sessionService.Set("ToolboxTouch", user);
            await this.sessionService.Set("AccountService_UserInfo", user);
            await SaveUserAsync(user);

            // The Viewer default is applied after SaveUserAsync, so the stored copy keeps its
            // blank role while the session keys below receive "Viewer".
            if (string.IsNullOrWhiteSpace(user.Role))
            {
                user.Role = "Viewer";
            }

            // These writes put the same object under every user-related key, replacing the reread
            // copy SaveUserAsync stored, and the size-category download that follows reads this
            // user's name from the session.
            await this.sessionService.Set("ToolboxTouchRole", user);
            await this.sessionService.Set("ToolboxTouchSalesManager", user);
            await this.sessionService.Set("AccountService_UserInfo", user);
            await this.sessionService.Set("AuthenticationCookie", user);
            await DownloadUserProfileSizeCategoryModels();
        }
    }
}
