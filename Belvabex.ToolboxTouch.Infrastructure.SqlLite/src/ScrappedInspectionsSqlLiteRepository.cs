/*
 * Keeps scrapped inspections, their groups, conditions, photos, photo conditions, local photo
 * paths and scanner codes in the local SQLite database through the inherited SqlConnection, and
 * reports what still has to be sent up. Rows created on the device get negative ids, each one
 * below the lowest negative id already in its table. Saving an inspection goes through
 * UpdateScrappedInspectionAsync, which writes the inspection row first, then its conditions, then
 * its photos and each photo's conditions, so every child can copy its parent's final id. New
 * photos are also queued for upload through the photo sync repository. IsSyncUpRequiredAsync and
 * the GetNewOrUpdated methods find pending rows by their negative ids or change flags.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;
using System;
using System.Runtime.ExceptionServices;
using Belvabex.ToolboxTouch.Domain.Helpers;
using Belvabex.ToolboxTouch.Domain.Interfaces.SqlLite;
using Belvabex.ToolboxTouch.Domain.Model;
using System.Text;
using Belvabex.ToolboxTouch.Domain.Enums;

namespace Belvabex.ToolboxTouch.Infrastructure.SqlLite
{
    public class ScrappedInspectionsSqlLiteRepository : BaseSqlLiteRepository, IScrappedInspectionsSqlLiteRepository
    {
        /// <summary>
        /// Records photo files waiting for upload, and removes them again when a photo that exists
        /// only on the device is deleted; used only while saving inspection photos.
        /// </summary>
        private readonly IPhotoSyncSqlLiteRepository photoSyncSqlLiteRepository;

        public ScrappedInspectionsSqlLiteRepository(IPhotoSyncSqlLiteRepository photoSyncSqlLiteRepository)
        {
            this.photoSyncSqlLiteRepository = photoSyncSqlLiteRepository;
        }

        /// <summary>
        /// Returns the fleet's inspections that are not soft-deleted; rows flagged IsDeleted stay
        /// in the table but are hidden here.
        /// </summary>
        public async Task<List<Domain.Model.ScrappedInspection>> GetScrappedInspectionsAsync(int fleetId)
        {
            return await SqlConnection.Table<Domain.Model.ScrappedInspection>().Where(x => x.FleetId == fleetId && x.IsDeleted == false).ToListAsync();
        }

        /// <summary>
        /// Same filter as GetScrappedInspectionsAsync, but by depot instead of fleet.
        /// </summary>
        public async Task<List<Domain.Model.ScrappedInspection>> GetScrappedInspectionByDepotAsync(int depotId)
        {
            return await SqlConnection.Table<Domain.Model.ScrappedInspection>().Where(x => x.FleetDepotId == depotId && x.IsDeleted == false).ToListAsync();
        }

        /// <summary>
        /// Unlike the fleet and depot queries, this does not skip soft-deleted rows, so the list
        /// can include a deleted inspection.
        /// </summary>
        public async Task<List<Domain.Model.ScrappedInspection>> GetScrappedInspectionsByInspectionIdAsync(int inspectionId)
        {
            return await SqlConnection.Table<Domain.Model.ScrappedInspection>().Where(x => x.Id == inspectionId).ToListAsync();
        }

        /// <summary>
        /// Returns null when no row has that Id; soft-deleted rows are searched too.
        /// </summary>
        public async Task<Domain.Model.ScrappedInspection> GetScrappedInspectionByInspectionIdAsync(int scrappedInspectionId)
        {
            return await SqlConnection.Table<Domain.Model.ScrappedInspection>().FirstOrDefaultAsync(x => x.Id == scrappedInspectionId);
        }

        public async Task<Domain.Model.ScrappedInspectionPhoto> GetScrappedInspectionphotoByIdAsync(int scrappedInspectionphotoId)
        {
            return await SqlConnection.Table<Domain.Model.ScrappedInspectionPhoto>().FirstOrDefaultAsync(x => x.Id == scrappedInspectionphotoId);
        }

        /// <summary>
        /// Id 0 means no tire and returns an empty string without a query. An unknown id also gives
        /// an empty string; otherwise the product name comes back with its surrounding spaces
        /// trimmed.
        /// </summary>
        public async Task<string> GetNewTireInfoAsync(int fleetNewTireId)
        {
            if (fleetNewTireId == 0)
            {
                return "";
            }
            var fleetNewTire = await SqlConnection.Table<FleetNewTire>().FirstOrDefaultAsync(x => x.Id == fleetNewTireId);
            return fleetNewTire?.ProductName.Trim() ?? "";
        }

        /// <summary>
        /// Checks the three kinds of pending change in order and stops at the first that reports
        /// work, so later queries run only when the earlier ones found nothing.
        /// </summary>
        public async Task<bool> IsSyncUpRequiredAsync()
        {
            var result = await ShouldSyncScrappedInspectionGroups();
            if (!result)
            {
                result = await ShouldSyncScrappedInspections();
            }
            if (!result)
            {
                result = await ShouldSyncScrappedInspectionPhotos();
            }
            return result;
        }

        /// <summary>
        /// A group counts only if it is new (negative id) or flagged as updated, and it also still
        /// has at least one non-deleted inspection. A pending group with no live inspections does
        /// not trigger a sync up by itself. The per-group inspection queries run together through
        /// Task.WhenAll.
        /// </summary>
        private async Task<bool> ShouldSyncScrappedInspectionGroups()
        {
            var inspectionGroups = await SqlConnection.Table<ScrappedInspectionGroup>().Where(group => group.Id < 0 || group.IsUpdated).ToListAsync();
            var inspections = await Task.WhenAll(inspectionGroups.Select(group => GetScrappedInspectionsByGroupAsync(group)));
            return inspections.Any(inspections => inspections.Any());
        }

        /// <summary>
        /// Unlike groups and photos, inspections are counted only by IsUpdated and a negative id
        /// alone does not count. Both insert paths in this class set that flag.
        /// </summary>
        private async Task<bool> ShouldSyncScrappedInspections()
        {
            int count = await SqlConnection.Table<Domain.Model.ScrappedInspection>().Where(x => x.IsUpdated).CountAsync();

            return count > 0;
        }

        /// <summary>
        /// A photo counts if it was created locally, its fields changed or its file path changed.
        /// Soft-deleted photos are not excluded, so a pending deletion also requires a sync.
        /// </summary>
        private async Task<bool> ShouldSyncScrappedInspectionPhotos()
        {
            int count = await SqlConnection.Table<Domain.Model.ScrappedInspectionPhoto>().Where(photo => photo.Id < 0 || photo.IsUpdated || photo.IsPhotoPathUpdated).CountAsync();

            return count > 0;
        }

        /// <summary>
        /// Builds the retread label by walking from FleetRetread to RetreadProduct, then to brand
        /// and pattern. A missing link leaves the next id at 0, which is then looked up like any
        /// other id. Example: brand code "AB " and pattern name " X1" give "AB X1". With only the
        /// pattern found, the result starts with a space; with neither found, it is empty.
        /// </summary>
        public async Task<string> GetRetreadTireInfoAsync(int fleetRetreadTireId)
        {
            if (fleetRetreadTireId == 0)
            {
                return "";
            }
            var fleetRetread = await SqlConnection.Table<FleetRetread>().FirstOrDefaultAsync(x => x.Id == fleetRetreadTireId);
            var retreadProductId = fleetRetread != null ? fleetRetread.RetreadProductId : 0;
            var retreadProduct = await SqlConnection.Table<RetreadProduct>().FirstOrDefaultAsync(x => x.Id == retreadProductId);
            var brandId = 0;
            var patternId = 0;
            if (retreadProduct != null)
            {
                brandId = retreadProduct.BrandId;
                patternId = retreadProduct.PatternId;
            }
            var productName = new StringBuilder();
            var brand = await SqlConnection.Table<RetreadBrand>().FirstOrDefaultAsync(x => x.Id == brandId);
            if (brand != null)
            {
                productName.Append(brand.Code.Trim());
            }
            var pattern = await SqlConnection.Table<RetreadPattern>().FirstOrDefaultAsync(x => x.Id == patternId);
            if (pattern != null)
            {
                // The separator is added only together with a pattern, so a brand alone yields no
                // trailing space.
                productName.Append(" ");
                productName.Append(pattern.Name.Trim());
            }

            return productName.ToString();
        }

        /// <summary>
        /// Stores a new inspection. The date is cut to year, month and day, or set to today's date
        /// when it is missing. The row is then flagged for sync and given the next free negative id
        /// before the shared save path inserts it with its conditions and photos.
        /// </summary>
        public async Task<bool> InserScrappedtInspectionAsync(Domain.Model.ScrappedInspection scrappedInspection)
        {
            if (scrappedInspection.InspectionDateTime.HasValue)
            {
                scrappedInspection.InspectionDate = scrappedInspection.InspectionDate;
                scrappedInspection.InspectionDateTime = scrappedInspection.InspectionDateTime.Value.TrimDateToYMD();
            }
            else
            {
                scrappedInspection.InspectionDateTime = DateTime.Now.TrimDateToYMD();
            }
            scrappedInspection.InspectionDate = scrappedInspection.InspectionDateTime.Value.ToDateString();
            scrappedInspection.LastUpdateString = scrappedInspection.LastUpdateDateTime.ToDateString();
            scrappedInspection.IsUpdated = true;
            // Finds the lowest negative id in the table by sorting in ascending order; the new id
            // is one below it. Example: with ids -1 and -4 present, the new id is -5; with no
            // negative id, it is -1.
            var newScrappedInspection = await SqlConnection.Table<Domain.Model.ScrappedInspection>().Where(x => x.Id < 0).OrderBy(x => x.Id).FirstOrDefaultAsync();
            scrappedInspection.Id = newScrappedInspection != null ? newScrappedInspection.Id - 1 : -1;
            var result = await UpdateScrappedInspectionAsync(scrappedInspection);
            return result != null && !result.HasError;
        }

        /// <summary>
        /// Same negative-id rule as for inspections. The count check only skips the second query on
        /// an empty table; both paths give -1 when no negative id exists.
        /// </summary>
        private async Task<int> GetNextNewScrappedInspectionConditionIdAsync()
        {
            if (await SqlConnection.Table<ScrappedInspectionCondition>().CountAsync() > 0)
            {
                var newScrappedInspectionCondition = await SqlConnection.Table<ScrappedInspectionCondition>().Where(x => x.Id < 0).OrderBy(x => x.Id).FirstOrDefaultAsync();
                if (newScrappedInspectionCondition != null)
                {
                    return newScrappedInspectionCondition.Id - 1;
                }
            }
            return -1;
        }

        /// <summary>
        /// Queried again for each new photo after the earlier inserts, so photos inserted in one
        /// save get ids that keep going down, such as -3 then -4 when -2 is the lowest so far.
        /// </summary>
        private async Task<int> GetNextNewScrappedInspectionPhotoIdAsync()
        {
            if (await SqlConnection.Table<ScrappedInspectionPhoto>().CountAsync() > 0)
            {
                var newScrappedInspectionPhoto = await SqlConnection.Table<ScrappedInspectionPhoto>().Where(x => x.Id < 0).OrderBy(x => x.Id).FirstOrDefaultAsync();
                if (newScrappedInspectionPhoto != null)
                {
                    return newScrappedInspectionPhoto.Id - 1;
                }
            }
            return -1;
        }

        /// <summary>
        /// Same rule for photo conditions. Each new condition is inserted before the next id is
        /// read, which keeps the ids distinct.
        /// </summary>
        private async Task<int> GetNextNewScrappedInspectionPhotoConditionIdAsync()
        {
            if (await SqlConnection.Table<ScrappedInspectionPhotoCondition>().CountAsync() > 0)
            {
                var newScrappedInspectionPhotoCondition = await SqlConnection.Table<ScrappedInspectionPhotoCondition>().Where(x => x.Id < 0).OrderBy(x => x.Id).FirstOrDefaultAsync();
                if (newScrappedInspectionPhotoCondition != null)
                {
                    return newScrappedInspectionPhotoCondition.Id - 1;
                }
            }
            return -1;
        }

        /// <summary>
        /// Marks the inspection for sync and saves it through the shared path, which inserts or
        /// updates the row and cascades to conditions and photos. The inspection keeps its current
        /// id, so a row not yet stored is inserted with whatever id it carries.
        /// </summary>
        public async Task<bool> SaveScrappedInspectionAsync(Domain.Model.ScrappedInspection scrappedInspection)
        {
            scrappedInspection.IsUpdated = true;
            var result = await UpdateScrappedInspectionAsync(scrappedInspection);

            return result != null && !result.HasError;
        }

        /// <summary>
        /// The table name argument is upper-cased before matching, so only rows whose stored
        /// TableName is already in upper case can be found.
        /// </summary>
        public async Task<LocalPhoto> GetPhoto(string tableName, int rowId)
        {
            return await SqlConnection.Table<LocalPhoto>().FirstOrDefaultAsync(x => x.TableName == tableName.ToUpper() && x.RowId == rowId);
        }

        /// <summary>
        /// Upserts on the upper-cased table name and the row id. An existing match only has its
        /// ImagePath replaced; otherwise the given object is inserted as it is, including the
        /// casing of its TableName.
        /// </summary>
        public async Task SaveLocalPhotoAsync(LocalPhoto localPhoto)
        {
            var localPhotoExists = await SqlConnection.Table<LocalPhoto>().FirstOrDefaultAsync(x => x.TableName == localPhoto.TableName.ToUpper() && x.RowId == localPhoto.RowId);
            if (localPhotoExists != null)
            {
                localPhotoExists.ImagePath = localPhoto.ImagePath;
                await SqlConnection.UpdateAsync(localPhotoExists);
            }
            else
            {
                await SqlConnection.InsertAsync(localPhoto);
            }
        }

        /// <summary>
        /// Does nothing when no photo matches the upper-cased table name and row id.
        /// </summary>
        public async Task DeleteLocalPhotoAsync(string tableName, int rowId)
        {
            var localPhoto = await SqlConnection.Table<LocalPhoto>().FirstOrDefaultAsync(x => x.TableName == tableName.ToUpper() && x.RowId == rowId);
            if (localPhoto != null)
            {
                await SqlConnection.DeleteAsync(localPhoto);
            }
        }

        /// <summary>
        /// Writes the inspection without setting IsUpdated and without touching its conditions or
        /// photos. For an existing row, the stored photo flag, image path and surrogate id
        /// overwrite the incoming values, so those stored values are kept. Returns true when SQLite
        /// reports at least one affected row.
        /// </summary>
        public async Task<bool> SaveScrappedInspectionLocallyAsync(Domain.Model.ScrappedInspection inspection)
        {
            if (inspection.InspectionDateTime.HasValue)
            {
                inspection.InspectionDateTime = inspection.InspectionDateTime.Value.TrimDateToYMD();
                inspection.InspectionDate = inspection.InspectionDateTime.Value.ToDateString();
                inspection.LastUpdateString = inspection.LastUpdateDateTime.ToDateString();
            }
            else
            {
                // With no inspection date, the stored text date is cleared, while
                // InspectionDateTime and LastUpdateString are left as they are.
                inspection.InspectionDate = string.Empty;
            }

            var existingInspection = await SqlConnection.Table<Domain.Model.ScrappedInspection>().FirstOrDefaultAsync(x => x.Id == inspection.Id);
            if (existingInspection != null)
            {
                inspection.IsPhotoAvailable = existingInspection.IsPhotoAvailable;
                inspection.ImagePath = existingInspection.ImagePath;
                inspection.SurrogateId = existingInspection.SurrogateId;
                return await SqlConnection.UpdateAsync(inspection) > 0;
            }
            else
            {
                // A new row keeps a supplied surrogate id and gets a generated one only when it
                // has none.
                inspection.SurrogateId = string.IsNullOrEmpty(inspection.SurrogateId) ? GenerateSurrogateId : inspection.SurrogateId;
                return await SqlConnection.InsertAsync(inspection) > 0;
            }
        }

        /// <summary>
        /// Hard-deletes the row and returns the affected count, or 0 when the id is unknown.
        /// Conditions and photos are left in their tables.
        /// </summary>
        public async Task<int> DeleteScrappedInspectionLocallyAsync(int scrappedInspectionId)
        {
            var inspectionToDelete = await SqlConnection.Table<Domain.Model.ScrappedInspection>().FirstOrDefaultAsync(x => x.Id == scrappedInspectionId);
            return inspectionToDelete != null ? await SqlConnection.DeleteAsync(inspectionToDelete) : 0;
        }

        /// <summary>
        /// Shared save path. A null inspection writes nothing but still returns a new Result. The
        /// inspection row is written before its children because the conditions and new photos copy
        /// inspection.Id as their parent id.
        /// </summary>
        private async Task<Result> UpdateScrappedInspectionAsync(Domain.Model.ScrappedInspection inspection)
        {
            if (inspection != null)
            {
                inspection.IsUpdated = true;
                if (inspection.InspectionDateTime.HasValue)
                {
                    inspection.InspectionDateTime = inspection.InspectionDateTime.Value.TrimDateToYMD();
                    inspection.InspectionDate = inspection.InspectionDateTime.Value.ToDateString();
                    inspection.LastUpdateString = inspection.LastUpdateDateTime.ToDateString();
                }
                else
                {
                    inspection.InspectionDate = string.Empty;
                }

                var existingInspection = await SqlConnection.Table<Domain.Model.ScrappedInspection>().FirstOrDefaultAsync(x => x.Id == inspection.Id);
                if (existingInspection != null)
                {
                    // An existing row keeps the surrogate id already stored, whatever the caller
                    // set.
                    inspection.SurrogateId = existingInspection.SurrogateId;
                    await SqlConnection.UpdateAsync(inspection);
                }
                else
                {
                    inspection.SurrogateId = string.IsNullOrEmpty(inspection.SurrogateId) ? GenerateSurrogateId : inspection.SurrogateId;
                    await SqlConnection.InsertAsync(inspection);
                }

                await InsertOrUpdateScrappedInsectionConditions(inspection);
                await InsertOrUpdateScrappedInspectionPhotos(inspection);
            }
            return new Result();
        }

        /// <summary>
        /// An Id of 0 marks a photo that was never stored. Any other id is an existing row, and it
        /// is negative when the row was created on the device.
        /// </summary>
        private async Task InsertOrUpdateScrappedInspectionPhotos(Domain.Model.ScrappedInspection inspection)
        {
            if (inspection?.ScrappedInspectionPhotos?.Any() == true)
            {
                foreach (var inspectionPhoto in inspection.ScrappedInspectionPhotos)
                {
                    // A new photo takes its parent id and creator, today's date for both audit
                    // stamps, a fresh negative id and a fresh surrogate id.
                    if (inspectionPhoto.Id == 0)
                    {
                        inspectionPhoto.ScrappedInspectionId = inspection.Id;
                        inspectionPhoto.CreatedBy = inspection.CreatedBy;
                        inspectionPhoto.CreatedDateTime = DateTime.Today;
                        inspectionPhoto.LastUpdateBy = inspection.CreatedBy;
                        inspectionPhoto.LastUpdateDateTime = DateTime.Today;
                        var newScrappedInspectionPhotoId = await GetNextNewScrappedInspectionPhotoIdAsync();
                        inspectionPhoto.Id = newScrappedInspectionPhotoId;
                        inspectionPhoto.SurrogateId = GenerateSurrogateId;
                        // A photo marked deleted before it was ever stored is not inserted, and
                        // neither are its conditions.
                        if (!inspectionPhoto.IsDeleted)
                        {
                            await SqlConnection.InsertAsync(inspectionPhoto);
                            await InsertOrUpdateScrappedInsectionPhotoConditions(inspectionPhoto);
                        }

                        // The upload log is tied to the photo through its surrogate id, which the
                        // delete branch below uses to remove it again.
                        var photoUploadLog = new PhotoUploadLog
                        {
                            TransactionSurrogateId = inspectionPhoto.SurrogateId,
                            Id = GenerateNewGuid,
                            FileName = inspectionPhoto.PhotoPath,
                            Module = Module.ScrapInspection.ToString(),
                            Status = PhotoUplodStatus.Initialize.ToString()
                        };
                        await photoSyncSqlLiteRepository.SaveUnSyncPhoto(photoUploadLog);
                    }
                    else
                    {
                        inspectionPhoto.LastUpdateBy = inspection.LastUpdateBy;
                        inspectionPhoto.LastUpdateDateTime = DateTime.Today;
                        // A negative-id photo marked deleted is removed outright, along with its
                        // queued upload. A deleted photo with a positive id is updated instead, so
                        // the row and its IsDeleted flag stay in the table.
                        if (inspectionPhoto.Id < 0 && inspectionPhoto.IsDeleted)
                        {
                            await SqlConnection.DeleteAsync(inspectionPhoto);
                            await photoSyncSqlLiteRepository.DeleteUnSyncPhotoByTransactionSurrogateIdAsync(inspectionPhoto.SurrogateId);
                        }
                        else
                        {
                            await SqlConnection.UpdateAsync(inspectionPhoto);
                        }

                        // Runs for deleted photos too, so their conditions follow the same insert,
                        // delete or update rules.
                        await InsertOrUpdateScrappedInsectionPhotoConditions(inspectionPhoto);
                    }
                }
            }
        }

        /// <summary>
        /// Mirrors the photo rules. An Id of 0 is inserted with the next negative id and the
        /// photo's id as its parent; a negative-id condition marked deleted is removed; anything
        /// else is updated with today's date.
        /// </summary>
        private async Task InsertOrUpdateScrappedInsectionPhotoConditions(ScrappedInspectionPhoto inspectionPhoto)
        {
            if (inspectionPhoto?.ScrappedInspectionPhotoConditions?.Any() == true)
            {
                foreach (var condition in inspectionPhoto.ScrappedInspectionPhotoConditions)
                {
                    if (condition.Id == 0)
                    {
                        condition.ScrappedInspectionPhotoId = inspectionPhoto.Id;
                        condition.CreatedBy = inspectionPhoto.CreatedBy;
                        condition.CreatedDateTime = DateTime.Today;
                        condition.LastUpdateBy = inspectionPhoto.CreatedBy;
                        condition.LastUpdateDateTime = DateTime.Today;
                        var newPhotoConditionId = await GetNextNewScrappedInspectionPhotoConditionIdAsync();
                        condition.Id = newPhotoConditionId;
                        await SqlConnection.InsertAsync(condition);
                    }
                    else
                    {
                        condition.LastUpdateBy = inspectionPhoto.LastUpdateBy;
                        condition.LastUpdateDateTime = DateTime.Today;
                        if (condition.Id < 0 && condition.IsDeleted)
                        {
                            await SqlConnection.DeleteAsync(condition);
                        }
                        else
                        {
                            await SqlConnection.UpdateAsync(condition);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same scheme for inspection-level conditions, with the inspection as the parent and as
        /// the source of the audit users.
        /// </summary>
        private async Task InsertOrUpdateScrappedInsectionConditions(Domain.Model.ScrappedInspection inspection)
        {
            if (inspection?.ScrappedInspectionConditions?.Any() == true)
            {
                foreach (var condidtion in inspection.ScrappedInspectionConditions)
                {
                    if (condidtion.Id == 0)
                    {
                        condidtion.ScrappedInspectionId = inspection.Id;
                        condidtion.CreatedBy = inspection.CreatedBy;
                        condidtion.CreatedDateTime = DateTime.Today;
                        condidtion.LastUpdateBy = inspection.CreatedBy;
                        condidtion.LastUpdateDateTime = DateTime.Today;
                        var newConditionId = await GetNextNewScrappedInspectionConditionIdAsync();
                        condidtion.Id = newConditionId;
                        await SqlConnection.InsertAsync(condidtion);
                    }
                    else
                    {
                        condidtion.LastUpdateBy = inspection.LastUpdateBy;
                        condidtion.LastUpdateDateTime = DateTime.Today;
                        if (condidtion.Id < 0 && condidtion.IsDeleted)
                        {
                            await SqlConnection.DeleteAsync(condidtion);
                        }
                        else
                        {
                            await SqlConnection.UpdateAsync(condidtion);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the row as stored, without loading conditions or photos here.
        /// </summary>
        public async Task<Domain.Model.ScrappedInspection> GetScrappedInspectionAsync(int inspectionId)
        {
            var inspection = await SqlConnection.Table<Domain.Model.ScrappedInspection>().FirstOrDefaultAsync(x => x.Id == inspectionId);
            return inspection;
        }

        /// <summary>
        /// Returns every inspection flagged for sync, soft-deleted ones included.
        /// </summary>
        public async Task<List<Domain.Model.ScrappedInspection>> GetUpdatedScrappedInspection()
        {
            var inspections = await SqlConnection.Table<Domain.Model.ScrappedInspection>().Where(x => x.IsUpdated == true).ToListAsync();
            return inspections;
        }

        public async Task<IReadOnlyCollection<ScrappedInspectionGroup>> GetScrappedInspectionGroupsAsync(int depotId)
        {
            return await SqlConnection.Table<ScrappedInspectionGroup>().Where(group => group.FleetDepotId == depotId && !group.IsDeleted).ToListAsync();
        }

        /// <summary>
        /// Only the group's Id is read. Soft-deleted inspections are left out, which is why
        /// ShouldSyncScrappedInspectionGroups ignores groups whose inspections are all deleted.
        /// </summary>
        public async Task<IReadOnlyCollection<Domain.Model.ScrappedInspection>> GetScrappedInspectionsByGroupAsync(ScrappedInspectionGroup inspectionGroup)
        {
            return await SqlConnection.Table<Domain.Model.ScrappedInspection>().Where(inspection => inspection.ScrappedInspectionGroupId == inspectionGroup.Id && !inspection.IsDeleted).ToListAsync();
        }

        /// <summary>
        /// Public form of the negative-id rule for groups. SaveScrappedInspectionGroupAsync assigns
        /// no id, so a group's Id has to be set before it is saved.
        /// </summary>
        public async Task<int> GetNextNewScrappedInspectionGroupIdAsync()
        {
            if (await SqlConnection.Table<ScrappedInspectionGroup>().CountAsync() > 0)
            {
                var newInspectionGroup = await SqlConnection.Table<ScrappedInspectionGroup>().Where(x => x.Id < 0).OrderBy(x => x.Id).FirstOrDefaultAsync();
                if (newInspectionGroup != null)
                {
                    return newInspectionGroup.Id - 1;
                }
            }
            return -1;
        }

        /// <summary>
        /// Upserts by Id. An existing group keeps its stored surrogate id; a new one gets a
        /// generated id only when it has none. Returns the same instance it was given, now carrying
        /// the surrogate id.
        /// </summary>
        public async Task<ScrappedInspectionGroup> SaveScrappedInspectionGroupAsync(ScrappedInspectionGroup scrappedInspectionGroup)
        {
            var groupInDatabase = await GetScrappedInspectionGroupByIdAsync(scrappedInspectionGroup.Id);
            if (groupInDatabase != null)
            {
                scrappedInspectionGroup.SurrogateId =groupInDatabase.SurrogateId;
                await SqlConnection.UpdateAsync(scrappedInspectionGroup);
            }
            else
            {
                scrappedInspectionGroup.SurrogateId = string.IsNullOrEmpty(scrappedInspectionGroup.SurrogateId) ? GenerateSurrogateId : scrappedInspectionGroup.SurrogateId;
                await SqlConnection.InsertAsync(scrappedInspectionGroup);
            }
            return scrappedInspectionGroup;
        }

        public async Task<ScrappedInspectionGroup> GetScrappedInspectionGroupByIdAsync(int id)
        {
            return await SqlConnection.Table<ScrappedInspectionGroup>().FirstOrDefaultAsync(group => group.Id == id);
        }

        /// <summary>
        /// Returns null for an unknown id. Conditions and photos are read without soft-deleted
        /// rows, and each photo gets its own non-deleted photo conditions.
        /// </summary>
        public async Task<Domain.Model.ScrappedInspection> GetScrappedInspectionWithConditionsAndPhotosAsync(int inspectionId)
        {
            var inspection = await GetScrappedInspectionAsync(inspectionId);
            if (inspection != null)
            {
                inspection.ScrappedInspectionConditions = await SqlConnection.Table<ScrappedInspectionCondition>().Where(condition => condition.ScrappedInspectionId == inspectionId && !condition.IsDeleted).ToListAsync();
                inspection.ScrappedInspectionPhotos = await GetScrappedInspectionPhotosWithConditions(inspection.Id);
            }
            return inspection;
        }

        public async Task<IEnumerable<ScrappedInspectionPhoto>> GetScrappedInspectionPhotosAsync(int inspectionId)
        {
            return await GetScrappedInspectionPhotosWithConditions(inspectionId);
        }

        /// <summary>
        /// Groups created on the device (negative id) or flagged as updated; soft-deleted groups
        /// are included.
        /// </summary>
        public async Task<IReadOnlyCollection<ScrappedInspectionGroup>> GetNewOrUpdatedScrappedInspectionGroups()
        {
            return await SqlConnection.Table<ScrappedInspectionGroup>().Where(group => group.Id < 0 || group.IsUpdated).ToListAsync();
        }

        /// <summary>
        /// The delete methods from here on remove rows outright, whatever their IsDeleted flag, and
        /// do not cascade to children.
        /// </summary>
        public async Task DeleteScrappedInspectionGroupAsync(ScrappedInspectionGroup scrappedInspectionGroup)
        {
            await SqlConnection.DeleteAsync(scrappedInspectionGroup);
        }

        public async Task DeleteScrappedInspectionAsync(Domain.Model.ScrappedInspection scrappedInspection)
        {
            await SqlConnection.DeleteAsync(scrappedInspection);
        }

        /// <summary>
        /// A null collection is ignored; otherwise each row is deleted in its own call, one after
        /// another.
        /// </summary>
        public async Task DeleteScrappedInspectionConditionsAsync(IEnumerable<ScrappedInspectionCondition> conditions)
        {
            if (conditions == null)
            {
                return;
            }

            foreach (var condition in conditions)
            {
                await SqlConnection.DeleteAsync(condition);
            }
        }

        public async Task DeleteScrappedInspectionPhotosAsync(IEnumerable<ScrappedInspectionPhoto> photos)
        {
            if (photos == null)
            {
                return;
            }

            foreach (var photo in photos)
            {
                await SqlConnection.DeleteAsync(photo);
            }
        }

        public async Task DeleteScrappedInspectionPhotoAsync(ScrappedInspectionPhoto photo)
        {
            if(photo != null)
            {
                await SqlConnection.DeleteAsync(photo);
            }
        }

        /// <summary>
        /// Includes soft-deleted conditions, unlike
        /// GetScrappedInspectionWithConditionsAndPhotosAsync.
        /// </summary>
        public async Task<IReadOnlyCollection<ScrappedInspectionCondition>> GetScrappedInspectionConditionsAsync(int inspectionId)
        {
            return await SqlConnection.Table<ScrappedInspectionCondition>().Where(condition => condition.ScrappedInspectionId == inspectionId).ToListAsync();
        }

        /// <summary>
        /// Plain insert: no id, parent or audit fields are set here, so the condition must arrive
        /// complete.
        /// </summary>
        public async Task SaveScrappedInspectionConditionAsync(ScrappedInspectionCondition condition)
        {
            await SqlConnection.InsertAsync(condition);
        }

        /// <summary>
        /// Loads the non-deleted photos, then fills in each photo's conditions with one query per
        /// photo, run together through Task.WhenAll on the shared connection. The assignments
        /// happen inside the lambdas, so the returned list is complete once WhenAll finishes.
        /// </summary>
        private async Task<IEnumerable<ScrappedInspectionPhoto>> GetScrappedInspectionPhotosWithConditions(int inspectionId)
        {
            var scrappedInspectionPhotos = await SqlConnection.Table<ScrappedInspectionPhoto>().Where(photo => photo.ScrappedInspectionId == inspectionId && photo.IsDeleted == false).ToListAsync();
            await Task.WhenAll(scrappedInspectionPhotos.Select(async inspectionPhoto => inspectionPhoto.ScrappedInspectionPhotoConditions = await GetScrappedInspectionPhotoConditions(inspectionPhoto.Id)));
            return scrappedInspectionPhotos;
        }

        private async Task<IReadOnlyCollection<ScrappedInspectionPhotoCondition>> GetScrappedInspectionPhotoConditions(int inspectionPhotoId)
        {
            return await SqlConnection.Table<ScrappedInspectionPhotoCondition>().Where(photo => photo.ScrappedInspectionPhotoId == inspectionPhotoId && photo.IsDeleted == false).ToListAsync();
        }

        /// <summary>
        /// Returns all photos of the inspection, soft-deleted ones included, without their
        /// conditions.
        /// </summary>
        public async Task<IReadOnlyCollection<ScrappedInspectionPhoto>> GetAllScrappedInspectionPhotosAsync(int inspectionId)
        {
            return await SqlConnection.Table<ScrappedInspectionPhoto>().Where(photo => photo.ScrappedInspectionId == inspectionId).ToListAsync();
        }

        public async Task SaveScrappedInspectionPhotoAsync(ScrappedInspectionPhoto inspectionPhoto)
        {
            await SqlConnection.InsertAsync(inspectionPhoto);
        }

        /// <summary>
        /// Same selection as ShouldSyncScrappedInspectionPhotos, with each photo's conditions
        /// attached. Soft-deleted conditions are left out of the attached lists.
        /// </summary>
        public async Task<IReadOnlyCollection<ScrappedInspectionPhoto>> GetNewOrUpdatedScrappedInspectionPhotosWithConditions()
        {
            var scrappedInspectionPhotos = await SqlConnection.Table<ScrappedInspectionPhoto>().Where(photo => photo.Id < 0 || photo.IsUpdated || photo.IsPhotoPathUpdated).ToListAsync();
            await Task.WhenAll(scrappedInspectionPhotos.Select(async inspectionPhoto => inspectionPhoto.ScrappedInspectionPhotoConditions = await GetScrappedInspectionPhotoConditions(inspectionPhoto.Id)));
            return scrappedInspectionPhotos;
        }

        public async Task DeleteScrappedInspectionPhotoConditionsAsync(IEnumerable<ScrappedInspectionPhotoCondition> photoConditions)
        {
            if (photoConditions == null)
            {
                return;
            }

            foreach (var photoCondition in photoConditions)
            {
                await SqlConnection.DeleteAsync(photoCondition);
            }
        }

        public async Task SaveScrappedInspectionPhotoConditionAsync(ScrappedInspectionPhotoCondition photoCondition)
        {
            await SqlConnection.InsertAsync(photoCondition);
        }


        /// <summary>
        /// Matches the hexadecimal code exactly as given, with no change of case; returns null when
        /// there is no match.
        /// </summary>
        public async Task<ScannerCode> GetScannerCodeAsync(string rfidHex)
        {
            return await SqlConnection.Table<ScannerCode>().FirstOrDefaultAsync(x => x.HexadecimalCode == rfidHex);
        }
        public async Task<ScannerCode> GetScannerCodeByIdAsync(int id)
        {
            return await SqlConnection.Table<ScannerCode>().FirstOrDefaultAsync(x => x.Id == id);
        }
        /// <summary>
        /// Finds a code by the decimal values of its item code, company code and serial number; all
        /// three must match.
        /// </summary>
        public async Task<ScannerCode> GetScannerCodeByItemCodeandCompanyCodeAsync(int itemCode, int CompanyCode, long serialNumber)
        {
            return await SqlConnection.Table<ScannerCode>().FirstOrDefaultAsync(x => x.ItemCodeDecimalCode == itemCode && x.CompanyCodeDecimalCode == CompanyCode && x.SerialNumberDecimalCode == serialNumber);
        }
        /// <summary>
        /// Uses the base class rule for the next id of a new scanner code.
        /// </summary>
        public async Task<int> GetNextNewScannerCodeIdAsync()
        {
            return await GetNextNewId<ScannerCode>();
        }

        /// <summary>
        /// Upserts by Id only. Unlike inspections and groups, no surrogate id or update flag is
        /// set.
        /// </summary>
        public async Task SaveScannerCodeAsync(ScannerCode scannerCode)
        {
            var existingScannerCode = await SqlConnection.Table<ScannerCode>().FirstOrDefaultAsync(x => x.Id == scannerCode.Id);
            if (existingScannerCode != null)
            {
                await SqlConnection.UpdateAsync(scannerCode);
            }
            else
            {
                await SqlConnection.InsertAsync(scannerCode);
            }
        }

        /// <summary>
        /// Scanner codes created on the device (negative id) or flagged as updated.
        /// </summary>
        public async Task<IReadOnlyCollection<ScannerCode>> GetNewOrUpdatedScannerCodes()
        {
            return await SqlConnection.Table<ScannerCode>().Where(group => group.Id < 0 || group.IsUpdated).ToListAsync();
        }
        /// <summary>
        /// Returns the deleted row count, or 0 when the id is unknown.
        /// </summary>
        public async Task<int> DeleteScannerCodeLocallyAsync(int scannerCodeId)
        {
            var scode = await SqlConnection.Table<ScannerCode>().FirstOrDefaultAsync(x => x.Id == scannerCodeId);
            return scode != null ? await SqlConnection.DeleteAsync(scode) : 0;
        }

        /// <summary>
        /// Plain upsert by Id. Unlike SaveScrappedInspectionAsync, it sets no sync flag, dates or
        /// surrogate id and writes no conditions or photos.
        /// </summary>
        public async Task SaveScrappedInspection(Domain.Model.ScrappedInspection scrappedInspection)
        {
            var existingInspection = await SqlConnection.Table<Domain.Model.ScrappedInspection>().FirstOrDefaultAsync(x => x.Id == scrappedInspection.Id);
            if (existingInspection != null)
            {
                await SqlConnection.UpdateAsync(scrappedInspection);
            }
            else
            {
                await SqlConnection.InsertAsync(scrappedInspection);
            }
        }

        /// <summary>
        /// Upserts a single photo by Id, without audit stamps, id assignment or an upload log
        /// entry.
        /// </summary>
        public async Task UpdateScrappedInspectionaPhoto(ScrappedInspectionPhoto scrappedInspectionPhoto)
        {
            var existingInspectionPhoto = await SqlConnection.Table<ScrappedInspectionPhoto>().FirstOrDefaultAsync(x => x.Id == scrappedInspectionPhoto.Id);
            if (existingInspectionPhoto != null)
            {
                await SqlConnection.UpdateAsync(scrappedInspectionPhoto);
            }
            else
            {
                await SqlConnection.InsertAsync(scrappedInspectionPhoto);
            }
        }
    }
}
