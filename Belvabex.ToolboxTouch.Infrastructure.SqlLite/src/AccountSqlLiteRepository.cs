/*
 * Reads and writes the signed-in user, role feature flags, size-category profiles, countries and
 * test-instruction data in a local SQLite database, using the SqlConnection and insert helpers of
 * the base repository. SaveUserAsync only updates a row that already exists and never inserts one;
 * LoginAsync and SaveUserWhileAppUpdateAsync are the paths that insert a user. GetUserAsync
 * returns whichever User row comes first, so it relies on the table holding the current user. Test
 * instructions are stored together with their assignments and fitments, and the list query keeps
 * only instructions that have at least one assignment row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Belvabex.ToolboxTouch.Domain.Enums;
using Belvabex.ToolboxTouch.Domain.Interfaces.SqlLite;
using Belvabex.ToolboxTouch.Domain.Model;

namespace Belvabex.ToolboxTouch.Infrastructure.SqlLite
{
    public class AccountSqlLiteRepository : BaseSqlLiteRepository, IAccountSqlLiteRepository
    {
        /// <summary>
        /// Returns true only when a stored user with the same user name exists and the update
        /// reports at least one changed row. An unknown user name returns false and nothing is
        /// inserted.
        /// </summary>
        public async Task<bool> SaveUserAsync(User user)
        {
            var success = false;
            // Both sides are upper-cased, so "abc" matches a stored "ABC".
            var existingUser = await SqlConnection.Table<User>().FirstOrDefaultAsync(u => u.UserName.ToUpper() == user.UserName.ToUpper());
            if (existingUser != null)
            {
                // The fields are copied onto the stored entity rather than updating the passed
                // object, so its primary key and any column not listed here keep their stored
                // values.
                existingUser.FirstName = user.FirstName;
                existingUser.LastName = user.LastName;
                existingUser.CompanyId = user.CompanyId;
                existingUser.PhotoPath = user.PhotoPath;
                existingUser.LanguageCode = user.LanguageCode;
                existingUser.StartingSide = user.StartingSide;
                existingUser.TyreDirection = user.TyreDirection;
                existingUser.ReadDirection = user.ReadDirection;
                existingUser.ValveCap = user.ValveCap;
                existingUser.ExtensionValve = user.ExtensionValve;
                existingUser.UseQRCode = user.UseQRCode;
                existingUser.UseRFID = user.UseRFID;
                existingUser.TPMSModule = user.TPMSModule;
                existingUser.DefaultFleet = user.DefaultFleet;
                existingUser.ExclusiveLocation = user.ExclusiveLocation;
                existingUser.IsTrackByHours = user.IsTrackByHours;
                existingUser.PressureUnit = user.PressureUnit;
                existingUser.UOMTreadDepth = user.UOMTreadDepth;
                existingUser.UserInfo = user.UserInfo;
                existingUser.DamageCategory = user.DamageCategory;
                existingUser.AppTheme = user.AppTheme;
                var result = await SqlConnection.UpdateAsync(existingUser);
                if (result > 0)
                {
                    success = true;
                }
            }
            return success;
        }

        /// <summary>
        /// A direct single-row insert, unlike LoginAsync, which goes through the base
        /// InsertAllAsync helper.
        /// </summary>
        public async Task<bool> SaveUserWhileAppUpdateAsync(User user)
        {
            var result = await SqlConnection.InsertAsync(user);
            return result > 0;
        }
        public async Task<bool> LoginAsync(User user)
        {
            // The user is wrapped in a one-item list so it passes through InsertAllAsync, and
            // success means the helper reported a positive count.
            var result = await InsertAllAsync(new List<User>() { user });
            return result > 0;
        }

        public async Task<User> GetUserAsync()
        {
            // There is no filter, so this gives the first User row, or null when the table is
            // empty.
            return await SqlConnection.Table<User>().FirstOrDefaultAsync();
        }

        public async Task<bool> SaveUserProfileSizeCategoryModels(List<UserProfileSizeCategoryModel> models)
        {
            // Entries with a null or empty UserName are dropped before the insert, and the method
            // returns true only when the helper reports a positive count.
            var result = await InsertAllAsync(models.Where(m => !string.IsNullOrEmpty(m.UserName)));
            return result > 0;
        }

        public async Task SaveUserRoleFeaturesModel(List<UserRoleFeatures> models)
        {
            await InsertAllAsync(models);
        }

        public async Task<List<UserProfileSizeCategoryModel>> GetUserProfileSizeCategoryModels(User user)
        {
            // Both sides are lower-cased, so this match ignores case in the same way
            // SaveUserAsync's upper-case match does.
            return await SqlConnection.Table<UserProfileSizeCategoryModel>().Where(u => u.UserName.ToLower() == user.UserName.ToLower()).ToListAsync();
        }

        public async Task<bool> IsAllowedRoleFeature(Guid userRoleId, string key)
        {
            // A feature counts as allowed only when a row with this role, this exact key and
            // IsAllowed set exists. A missing row means the feature is denied.
            var roleFeature = await SqlConnection.Table<UserRoleFeatures>().FirstOrDefaultAsync(x => x.RoleId == userRoleId && x.Key == key && x.IsAllowed);
            return roleFeature != null;
        }
        public async Task<List<UserRoleFeatures>> GetUserRoleFeatureByRoleIdAsync(Guid roleId)
        {
            var userRoleFeature = await SqlConnection.Table<UserRoleFeatures>().Where(a => a.RoleId == roleId).ToListAsync();
            return userRoleFeature;
        }
        public async Task<Country> GetUserCountryAsync(int companyId)
        {
            // The ? placeholder is bound to companyId. The join follows the company's CountryId to
            // its country row.
            var sql = @"SELECT Country.*
                            FROM Country
                            INNER JOIN Company ON Country.Id = Company.CountryId
                            WHERE Company.Id = ?";
            var countries = await SqlConnection.QueryAsync<Country>(sql, companyId);
            // A null or empty result gives null rather than throwing.
            return countries?.FirstOrDefault();
        }

        public async Task SaveTestInstructionsModel(List<TestInstruction> models)
        {
            await InsertAllAsync(models);
        }

        public async Task SaveTestInstructionAssignedToesModel(List<TestInstructionAssignedTo> models)
        {
            await InsertAllAsync(models);
        }

        /// <summary>
        /// Replaces the fitments of one test instruction: the rows stored for the first model's
        /// TestInstructionId are deleted one by one, and then the whole list is inserted.
        /// </summary>
        public async Task SaveTestInstructionFitmentsModel(List<TestInstructionFitment> models)
        {
            try
            {
                // The id is taken only from models[0], so all models are expected to share it. An
                // empty list or a null TestInstructionId throws here, and the empty catch swallows
                // the error, so the insert below still runs with nothing deleted.
                var existingItems = await GetTestInstructionFitmentsbyTestInstructionIdAsync(models[0].TestInstructionId.Value);
                foreach (var item in existingItems)
                {
                    await SqlConnection.DeleteAsync(item);
                }
            }
            catch (Exception)
            {
            }
            // The no-delete insert is used because the old rows were already removed above.
            await InsertAllNoDeleteAsync(models);
        }

        public async Task<List<TestInstruction>> GetAllTestInstructionsAsync()
        {
            try
            {
                // The three TestInstruction branches together keep every TestInstruction row that
                // is not Rejected, including one with no Status (SQL's != skips nulls).
                var localTestInstructions = await SqlConnection.Table<TestInstruction>()
                                .Where(x => (x.Stage == (int)TestInstructionStage.TestInstruction && x.Status == (int)TestInstructionStatus.Approved)
                                            || (x.Stage == (int)TestInstructionStage.TestInstruction && x.Status == null) 
                                            || (x.Stage == (int)TestInstructionStage.TestInstruction && x.Status != (int)TestInstructionStatus.Rejected)
                                            || x.Stage == (int)TestInstructionStage.Mounting || x.Stage == (int)TestInstructionStage.Inspection
                                            || x.Stage == (int)TestInstructionStage.FinalInspection) //To get available test instructions
                                .OrderBy(a => a.Title).ToListAsync();
                // Every assignment row is loaded into memory so the join can run in LINQ.
                var testInstructionAssignedToes = await SqlConnection.Table<TestInstructionAssignedTo>().ToListAsync();
                // The inner join keeps only instructions that have an assignment and yields one
                // entry per match. If instruction 5 has two assignment rows, it appears twice. The
                // Title order of the outer list is kept.
                var testInstructions = localTestInstructions.Join(testInstructionAssignedToes,
                    a => a.TestInstructionId,
                    b => b.TestInstructionId,
                    (a, b) => a).ToList();
                return testInstructions;
            }
            catch (Exception)
            {
                // Any failure in either query yields an empty list instead of an exception.
                return new List<TestInstruction>();
            }
        }

        public async Task<TestInstruction> GetTestInstructionByIdAsync(int testInstructionId)
        {
            // Returns null when no row has this id.
            var testInstruction = await SqlConnection.Table<TestInstruction>().FirstOrDefaultAsync(a => a.TestInstructionId == testInstructionId);
            return testInstruction;
        }

        public async Task<List<TestInstructionFitment>> GetTestInstructionFitmentsbyTestInstructionIdAsync(int testInstructionId)
        {
            var testInstructionFitment = await SqlConnection.Table<TestInstructionFitment>().Where(a => a.TestInstructionId == testInstructionId).ToListAsync();
            return testInstructionFitment;
        }

        /// <summary>
        /// Only PreferredColorIndication is changed, on the stored country matched by Id. The
        /// method returns false when no such country exists or when the update changes no row.
        /// </summary>
        public async Task<bool> SaveCountryPreferredColorAsync(Country country)
        {
            var updateCount = 0;
            var existingCountry = await SqlConnection.Table<Country>().FirstOrDefaultAsync(c => c.Id == country.Id);
            if (existingCountry != null)
            {
                existingCountry.PreferredColorIndication = country.PreferredColorIndication;
                updateCount = await SqlConnection.UpdateAsync(existingCountry);
            }
            return updateCount > 0;
        }
    }
}
