/*
 * Contract for the local SQLite store of account data. It covers the user and login, size-category
 * and role-feature models, the user's country, and test instructions with their assignments and
 * fitments. Save methods take whole lists, while reads filter by user, role id, company id or test
 * instruction id.
 */
namespace Belvabex.ToolboxTouch.Domain.Interfaces.SqlLite;

using Model;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

public interface IAccountSqlLiteRepository
{
    Task<bool> SaveUserAsync(User user);

    /// <summary>
    /// Kept apart from SaveUserAsync for saving a user while the app updates; both report success
    /// as a bool.
    /// </summary>
    Task<bool> SaveUserWhileAppUpdateAsync(User user);

    Task<bool> LoginAsync(User user);

    Task<User> GetUserAsync();

    Task<bool> SaveUserProfileSizeCategoryModels(List<UserProfileSizeCategoryModel> models);

    Task SaveUserRoleFeaturesModel(List<UserRoleFeatures> models);

    Task<List<UserProfileSizeCategoryModel>> GetUserProfileSizeCategoryModels(User user);

    Task<List<UserRoleFeatures>> GetUserRoleFeatureByRoleIdAsync(Guid roleId);

    Task<bool> IsAllowedRoleFeature(Guid userRoleId, string key);

    Task<Country> GetUserCountryAsync(int companyId);

    Task SaveTestInstructionsModel(List<TestInstruction> models);

    Task SaveTestInstructionAssignedToesModel(List<TestInstructionAssignedTo> models);

    Task SaveTestInstructionFitmentsModel(List<TestInstructionFitment> models);

    Task<List<TestInstruction>> GetAllTestInstructionsAsync();

    Task<List<TestInstructionFitment>> GetTestInstructionFitmentsbyTestInstructionIdAsync(int testInstructionId);

    Task<TestInstruction> GetTestInstructionByIdAsync(int testInstructionId);

    Task<bool> SaveCountryPreferredColorAsync(Country country);
}
