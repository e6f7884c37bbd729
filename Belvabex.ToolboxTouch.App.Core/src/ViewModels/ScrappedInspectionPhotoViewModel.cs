/*
 * Edits the photos of one scrapped inspection and hands the edited list back when the screen
 * closes. Prepare copies the navigation arguments, and Initialize shows the first photo or creates
 * a blank one, fills the bound properties and checks the user's role feature. The commands
 * capture, pick or clear images, move between photos by currentIndex, set the report photo and
 * choose associated conditions on a multi-selection screen; most of them change
 * currentScrappedInspectionPhoto in place and set its change flags. The IsSelected flags on
 * associatedConditions hold the selection for the current photo only, so they are cleared and
 * rebuilt whenever the current photo changes. Done checks that a report photo exists, drops or
 * soft-deletes photos with no image, and closes with the list.
 */
using MvvmCross.Commands;
using MvvmCross.Plugin.Messenger;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Belvabex.ToolboxTouch.App.Core.Models.ScrappedInspection;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.Common.App.Core.Utilities;
using Belvabex.ToolboxTouch.App.Core.ViewModels.NavigationArgs;
using Belvabex.ToolboxTouch.App.Core.ViewModels.Selection;
using Belvabex.ToolboxTouch.Domain.Model;
using Belvabex.ToolboxTouch.Domain.Enums;
using Belvabex.ToolboxTouch.Domain.Helpers;
using Belvabex.Common.App.Core.ViewModels;
using Belvabex.Common.App.Core.ViewModels.Selection.Models;
using Belvabex.Common.App.Core.ViewModels.Selection;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels
{
    /// <summary>
    /// Takes ScrappedInspectionPhotoArgs in and returns the same photo objects, now edited, as the
    /// close result.
    /// </summary>
    public class ScrappedInspectionPhotoViewModel : MvxViewModel<NavigationArgs.ScrappedInspectionPhotoArgs,
       IEnumerable<ScrappedInspectionPhoto>>
    {
        private readonly IMvxNavigationService navigationService;
        private readonly IResourceLoader resourceLoader;
        private readonly IMediaService mediaService;
        private readonly IDialogManager dialogManager;
        private readonly IAccountService accountService;
        private readonly ISelectableObjectFactory selectableObjectFactory;
        protected static MvxSubscriptionToken searchToken;

        private int scrappedInspectionId;
        /// <summary>
        /// Null when the arguments carried 0; otherwise it is the condition preselected after a new
        /// image is captured or picked.
        /// </summary>
        private int? mainConditionId;
        private string imagePath;
        private bool useOnReport;
        private bool isHighPhotoResolution;
        private string selectedAssociatedCondition;
        /// <summary>
        /// Index into scrappedInspectionPhotos of the photo on screen; it is -1 only briefly in
        /// Initialize, because creating the first photo moves it to 0.
        /// </summary>
        private int currentIndex;
        private bool canViewHighResolutionPhotoOption;
        /// <summary>
        /// Always an element of scrappedInspectionPhotos, so edits through this field change the
        /// record that Done returns.
        /// </summary>
        private ScrappedInspectionPhoto currentScrappedInspectionPhoto;

        /// <summary>
        /// New records are added here as soon as they are created, so the list can hold empty
        /// records until Done removes them.
        /// </summary>
        private List<ScrappedInspectionPhoto> scrappedInspectionPhotos;

        /// <summary>
        /// The damages from the arguments cast to Condition; their IsSelected flags are the working
        /// selection for the current photo.
        /// </summary>
        private IEnumerable<Condition> associatedConditions;

        private IEnumerable<Damage> damages;

        public ScrappedInspectionPhotoViewModel(IMvxNavigationService navigationService,
            IResourceLoader resourceLoader,
            IMediaService mediaService,
            IDialogManager dialogManager,
            IAccountService accountService,
            ISelectableObjectFactory selectableObjectFactory)
        {
            this.navigationService = navigationService;
            this.resourceLoader = resourceLoader;
            this.mediaService = mediaService;
            this.dialogManager = dialogManager;
            this.accountService = accountService;
            this.selectableObjectFactory = selectableObjectFactory;
            TakePhotoCommand = new MvxAsyncCommand(HandleTakePhotoCommand);
            SelectPhotoCommand = new MvxAsyncCommand(HandleSelectPhotoCommand);
            RemovePhotoCommand = new MvxCommand(HandleRemovePhotoCommand);
            UseInReportCommand = new MvxCommand<bool>(HandleUseInReportCommand);
            PhotoResolutionCommand = new MvxCommand<bool>(HandlePhotoResolutionCommand);
            SelectAssociatedConditionsCommand = new MvxAsyncCommand(SelectAssociatedConditions);
            DoneCommand = new MvxAsyncCommand(HandleDoneCommand);
            PreviousPhotoCommand = new MvxCommand(HandlePreviousPhotoCommand);
            NextPhotoCommand = new MvxCommand(HandleNextPhotoCommand);
        }

        /// <summary>
        /// Raised with null sender and args after loading and on every reset or repopulate, so the
        /// view can refresh what it shows.
        /// </summary>
        public event EventHandler onLoaded;
        public IMvxCommand DoneCommand { get; private set; }

        public IMvxCommand TakePhotoCommand { get; private set; }

        public IMvxCommand SelectPhotoCommand { get; private set; }

        public IMvxCommand RemovePhotoCommand { get; private set; }

        public IMvxCommand NextPhotoCommand { get; private set; }

        public IMvxCommand PreviousPhotoCommand { get; private set; }

        public IMvxCommand<bool> UseInReportCommand { get; private set; }

        public IMvxCommand<bool> PhotoResolutionCommand { get; private set; }

        public IMvxAsyncCommand SelectAssociatedConditionsCommand { get; private set; }

        public string ImagePath
        {
            get
            {
                return imagePath;
            }
            set
            {
                SetProperty(ref imagePath, value);
            }
        }

        /// <summary>
        /// Unlike SetProperty, this raises a change notification even when the value is the same.
        /// </summary>
        public bool UseOnReport
        {
            get
            {
                return useOnReport;
            }
            set
            {
                useOnReport = value;
                RaisePropertyChanged(nameof(UseOnReport));
            }
        }

        public bool IsHighPhotoResolution
        {
            get
            {
                return isHighPhotoResolution;
            }
            set
            {
                isHighPhotoResolution = value;
                RaisePropertyChanged(nameof(IsHighPhotoResolution));
            }
        }

        public string SelectedAssociatedCondition
        {
            get
            {
                return selectedAssociatedCondition;
            }
            set
            {
                SetProperty(ref selectedAssociatedCondition, value);
            }
        }

        public bool CanViewHighResolutionPhotoOption
        {
            get
            {
                return canViewHighResolutionPhotoOption;
            }
            set
            {
                SetProperty(ref canViewHighResolutionPhotoOption, value);
            }
        }

        /// <summary>
        /// Counts every record, including new ones that have no image yet.
        /// </summary>
        public bool IsHaveMoreThanOnePhoto => scrappedInspectionPhotos.Count() > 1;

        public string DoneButtonText => resourceLoader.GetString("Done");

        public string TakePhotoButtonText => resourceLoader.GetString("TakePhoto");
        
        public string SelectPhotoButtonText => resourceLoader.GetString("ChoosePhoto");

        public string RemoveButtonText => resourceLoader.GetString("RemoveCurrentPhoto");

        public string UseInReportLableText => resourceLoader.GetString("UseOnReport");

        public string PhotoResolutionLableText => resourceLoader.GetString("PhotoResolution");

        public string AssociatedConditionLableText => resourceLoader.GetString("AssociatedConditions");

        public string YesButtonText => resourceLoader.GetString("Yes");

        public string NoButtonText => resourceLoader.GetString("No");

        public string NormalButtonText => resourceLoader.GetString("Normal");

        public string HighButtonText => resourceLoader.GetString("High");

        /// <summary>
        /// The arrow sits after the localized text here and before it in the previous-button label.
        /// </summary>
        public string NextPhotoButtonText => $"{ resourceLoader.GetString("NextPhoto")} >";

        public string PreviousPhotoButtonText => $"< { resourceLoader.GetString("PreviousPhoto")}";

        /// <summary>
        /// With three photos this is true only at index 0 or 1.
        /// </summary>
        public bool IsNextNextPhotoButtonEnabled => currentIndex < (scrappedInspectionPhotos.Count - 1);

        public bool IsPreviousPhotoButtonEnabled => currentIndex >= 1;

        /// <summary>
        /// Runs before Initialize, which relies on these fields.
        /// </summary>
        public override void Prepare(ScrappedInspectionPhotoArgs parameter)
        {
            scrappedInspectionId = parameter.ScrappedInspectionId;
            // ToList makes a new list holding the same photo objects; a null input stays null
            // until Initialize replaces it.
            scrappedInspectionPhotos = parameter.ScrappedInspectionPhotos?.ToList();
            // An id of 0 is treated as having no main condition.
            mainConditionId = parameter.SelectedMainConditionId != 0 ? parameter.SelectedMainConditionId : null;
            damages = parameter.SelectedOtherConditions;
        }

        public override async Task Initialize()
        {
            if (scrappedInspectionPhotos == null)
            {
                scrappedInspectionPhotos = new List<ScrappedInspectionPhoto>();
            }
            // The cast keeps the same objects, so selection flags set later are set on the damages
            // that were passed in.
            associatedConditions = damages.Select(damage => (Condition)damage).ToList();
            currentIndex = scrappedInspectionPhotos.Any() ? 0 : - 1;
            if ( scrappedInspectionPhotos.Any())
            {
                currentScrappedInspectionPhoto = GetCurrentScrappedInspectionPhoto();
            }
            else
            {
                // CreateNewScrappedInspectionPhoto appends the record and sets currentIndex to 0.
                currentScrappedInspectionPhoto = CreateNewScrappedInspectionPhoto();
                // The first photo of an empty set starts out as the report photo.
                currentScrappedInspectionPhoto.UseOnReport = true;
            }
            PopulateLocalProperties();
            // Awaited before base.Initialize, so the high-resolution option is known before the
            // screen counts as loaded.
            await CheckUserCanViewHighResolutionPhotoOption();
            await base.Initialize();
            onLoaded?.Invoke(null, null);
        }

        private async Task HandleTakePhotoCommand()
        {
            // If an image is already shown, the capture goes into a new record at the end of the
            // list, and the shown image is kept. A record with an empty path is reused.
            if (!string.IsNullOrWhiteSpace(ImagePath))
            {
                currentScrappedInspectionPhoto = CreateNewScrappedInspectionPhoto();
            }

            // Saves into the ScrappedInspectionPhotos folder under a random GUID name, at the
            // resolution chosen by the toggle.
            var result = await mediaService.TakePhoto("ScrappedInspectionPhotos",
                Guid.NewGuid().ToString(),
                GetPhotoResolution());

            // On failure a record made above stays with an empty path; Done drops it if it was
            // never saved.
            if (result.IsFailure())
            {
                await dialogManager.ShowMessageAsync(result.ErrorMessages.FirstOrDefault(),
                    resourceLoader.GetString("Error"));
                return;
            }

            ImagePath = result.Result;
            currentScrappedInspectionPhoto.PhotoPath = ImagePath;
            // Marks the path as changed so it is persisted apart from the other edits.
            currentScrappedInspectionPhoto.IsPhotoPathUpdated = true;
            // Runs after the path is set, so the main condition is preselected only for a photo
            // that now has an image.
            SetDefaultAssociatedCodition();
        }

        private async Task HandleSelectPhotoCommand()
        {
            // Same reuse rule as taking a photo: a new record is made only when an image is
            // already shown.
            if (!string.IsNullOrWhiteSpace(ImagePath))
            {
                currentScrappedInspectionPhoto = CreateNewScrappedInspectionPhoto();
            }
            var result = await mediaService.SelectImageFromDevice();

            if (result.IsFailure())
            {
                await dialogManager.ShowMessageAsync(result.ErrorMessages.FirstOrDefault(), resourceLoader.GetString("Error"));
                return;
            }

            ImagePath = result.Result;
            currentScrappedInspectionPhoto.PhotoPath = ImagePath;
            currentScrappedInspectionPhoto.IsPhotoPathUpdated = true;
            SetDefaultAssociatedCodition();
        }

        /// <summary>
        /// Only the image is cleared and the record stays; Done later removes it if Id is 0 or
        /// flags it deleted if it was saved.
        /// </summary>
        private void HandleRemovePhotoCommand()
        {
            ImagePath = string.Empty;

            currentScrappedInspectionPhoto.PhotoPath = string.Empty;
            currentScrappedInspectionPhoto.IsPhotoPathUpdated = true;
        }

        /// <summary>
        /// Keeps a single report photo: turning the flag on first clears it on the first photo that
        /// has it, which may be the current one and is then set again below.
        /// </summary>
        public void HandleUseInReportCommand(bool useOnReport)
        {
            if (useOnReport)
            {
                var photoToUpdate = scrappedInspectionPhotos.FirstOrDefault(photo => photo.UseOnReport);
                if (photoToUpdate != null)
                {
                    photoToUpdate.UseOnReport = false;
                    photoToUpdate.IsUpdated = true;
                }
            }

            UseOnReport = useOnReport;
            currentScrappedInspectionPhoto.UseOnReport = useOnReport;
            currentScrappedInspectionPhoto.IsUpdated = true;
        }

        public void HandlePhotoResolutionCommand(bool isHighPhotoResolution)
        {
            IsHighPhotoResolution = isHighPhotoResolution;
        }

        /// <summary>
        /// Each condition is wrapped as a selectable item, and the ones already flagged become the
        /// preselected items.
        /// </summary>
        private async Task SelectAssociatedConditions()
        {
            var items = associatedConditions?.Select(service => selectableObjectFactory.Build(service));

            var preSelectedItems = associatedConditions?.Where(s => s.IsSelected).Select(service => selectableObjectFactory.Build(service));

            var arg = BaseMultiSelectionArgs.CreateMultiSelect
                          (items,
                              preSelectedItems,
                              AssociatedConditionLableText);

            var result = await navigationService.Navigate<BaseMultiSelectionViewModel, BaseMultiSelectionArgs, BaseMultiSelectionResult>(arg);

            // If the selection is cancelled the flags stay as they were, but the photo's condition
            // rows are still synced and marked updated.
            if (result.MadeSelection)
            {
                SetAssociatedConditionsSelectedFlag(associatedConditions, result.SelectedItems);
            }

            UpdateCurrentScrappedInspectionPhotoAssociatedConditions();
            currentScrappedInspectionPhoto.IsUpdated = true;
        }

        /// <summary>
        /// Example: with two photos that have images and neither is on the report, the warning
        /// shows and the screen stays open. With no images at all it closes.
        /// </summary>
        private async Task HandleDoneCommand()
        {
            var hasPhoto = scrappedInspectionPhotos.Any(photo => !string.IsNullOrWhiteSpace(photo.PhotoPath));
            var hasSelectedPhotoToUseOnReport = scrappedInspectionPhotos.Any(photo => photo.UseOnReport && !string.IsNullOrWhiteSpace(photo.PhotoPath));

            if (hasPhoto && !hasSelectedPhotoToUseOnReport)
            {
                await dialogManager.ShowMessageAsync(resourceLoader.GetString("NoReportPhoto"),
                    resourceLoader.GetString("Warning"));
                return;
            }

            // Order matters: unsaved empty records are dropped first, so the next step flags only
            // saved records with no image. Those flagged records are still returned.
            RemoveUnSaveEmptyImagePhotoRecord();
            UpdateDeletedFlag();
            await navigationService.Close(this, scrappedInspectionPhotos);
        }

        private void ResetAssociatedConditionsSelectedFlag(IEnumerable<Condition> associatedConditions)
        {
            if (associatedConditions != null)
            {
                associatedConditions.ToList().ForEach(condition =>
                {
                    condition.IsSelected = false;
                });
            }
        }

        /// <summary>
        /// Clears every flag, then sets it on each condition whose Id matches a selected item;
        /// selected ids with no match are ignored.
        /// </summary>
        private void SetAssociatedConditionsSelectedFlag(IEnumerable<Condition> associatedConditions, IEnumerable<ISelectable> selectedList)
        {
            var conditionDisplayName = string.Empty;
            if (associatedConditions == null || !associatedConditions.Any())
            {
                return;
            }

            ResetAssociatedConditionsSelectedFlag(associatedConditions);

            foreach (var selectedItem in selectedList)
            {
                var condition = associatedConditions.FirstOrDefault(c => c.Id == selectedItem.Id);
                if (condition != null)
                {
                    condition.IsSelected = true;
                    conditionDisplayName = conditionDisplayName + ", " +  condition.DisplayName;
                }

            }

            // Example: selecting A and B builds ", A, B", and removing the first two characters
            // gives "A, B".
            SelectedAssociatedCondition = !string.IsNullOrEmpty(conditionDisplayName) ? conditionDisplayName.Remove(0, 2) : string.Empty;
        }

        /// <summary>
        /// Returns null when currentIndex is past the end of the list.
        /// </summary>
        private ScrappedInspectionPhoto GetCurrentScrappedInspectionPhoto()
        {
            if (scrappedInspectionPhotos.Count - 1 < currentIndex)
            {
                return null;
            }
             return scrappedInspectionPhotos[currentIndex];
        }

        /// <summary>
        /// Clears the bound properties and condition flags, appends the record and makes it the
        /// last index. The caller must store the returned record as the current photo.
        /// </summary>
        private ScrappedInspectionPhoto CreateNewScrappedInspectionPhoto()
        {
            var scrappedInspectionPhoto = new ScrappedInspectionPhoto()
            {
                ScrappedInspectionId = scrappedInspectionId,
                ScrappedInspectionPhotoConditions = new List<ScrappedInspectionPhotoCondition>()
            };

            ResetLocalProperties();

            scrappedInspectionPhotos.Add(scrappedInspectionPhoto);
            currentIndex = (scrappedInspectionPhotos.Count - 1);
            RaisePhotoNavigationPropertiesChanged();

            return scrappedInspectionPhoto;
        }

        private void UpdateCurrentScrappedInspectionPhotoAssociatedConditions()
        {
            var selectedAssociateconditions = GetSelectedAssociatedConditions();

            // An empty selection returns here only when the photo has no stored conditions;
            // otherwise the stored rows are all flagged deleted below.
            if (!selectedAssociateconditions.Any() && !currentScrappedInspectionPhoto.ScrappedInspectionPhotoConditions.Any())
            {
                return;
            }

            // The photo has no stored rows, so the new selection is used as it is.
            if (!currentScrappedInspectionPhoto.ScrappedInspectionPhotoConditions.Any())
            {
                currentScrappedInspectionPhoto.ScrappedInspectionPhotoConditions = selectedAssociateconditions.ToList();
                return;
            }

            // Soft merge by DamageId: every stored row is flagged deleted, matched rows are
            // revived and unmatched selections are added. Example: stored {5,7} and selected {7,9}
            // give 5 deleted, 7 kept and 9 added.
            var currentAssociateConditions = currentScrappedInspectionPhoto.ScrappedInspectionPhotoConditions.ToList();
            currentAssociateConditions.ForEach(condition =>
            {
                condition.IsDeleted = true;
            });

            var newAssociateConditions = new List<ScrappedInspectionPhotoCondition>();
            foreach (var selectedCondition in selectedAssociateconditions)
            {
                var currentAssociateCondition = currentAssociateConditions.FirstOrDefault(condition => condition.DamageId == selectedCondition.DamageId);

                if (currentAssociateCondition == null)
                {
                    newAssociateConditions.Add(selectedCondition);
                }
                else
                {
                    currentAssociateCondition.IsDeleted = false;
                }
            }

            currentAssociateConditions.AddRange(newAssociateConditions);
            currentScrappedInspectionPhoto.ScrappedInspectionPhotoConditions = currentAssociateConditions;
        }

        /// <summary>
        /// The query is lazy, so each enumeration builds new row objects; only DamageId is set on
        /// them.
        /// </summary>
        private IEnumerable<ScrappedInspectionPhotoCondition> GetSelectedAssociatedConditions()
        {
            return associatedConditions.Where(condition => condition.IsSelected).Select(condition =>
                 new ScrappedInspectionPhotoCondition()
                 {
                     DamageId = condition.Id
                 });
        }

        /// <summary>
        /// Changes the bound properties and shared flags only; the photo record is untouched.
        /// </summary>
        private void ResetLocalProperties()
        {
            ImagePath = string.Empty;
            SelectedAssociatedCondition = string.Empty;
            UseOnReport = false;
            onLoaded?.Invoke(null, null);
            ResetAssociatedConditionsSelectedFlag(associatedConditions);
        }

        /// <summary>
        /// Flags are rebuilt from the photo's non-deleted rows before the text is built from those
        /// flags.
        /// </summary>
        private void PopulateLocalProperties()
        {
            ImagePath = currentScrappedInspectionPhoto.PhotoPath;
            UseOnReport = currentScrappedInspectionPhoto.UseOnReport;
            onLoaded?.Invoke(null, null);
            PopulateScrappedInspectionPhotoAssociatedConditions(currentScrappedInspectionPhoto.ScrappedInspectionPhotoConditions);
            UpdateSelectedConditionText();
        }

        /// <summary>
        /// If the photo has no rows the flags are left as they are, so on Initialize any IsSelected
        /// already set on the passed-in damages stays.
        /// </summary>
        private void PopulateScrappedInspectionPhotoAssociatedConditions(
            IEnumerable<ScrappedInspectionPhotoCondition> selectedConditions)
        {
            if (associatedConditions == null || !associatedConditions.Any())
            {
                return;
            }
            if (selectedConditions == null || !selectedConditions.Any())
            {
                return;
            }

            // Clearing the flags first stops conditions from another photo from staying selected.
            ResetAssociatedConditionsSelectedFlag(associatedConditions);

            foreach (var selectedItem in selectedConditions)
            {
                var condition = associatedConditions.FirstOrDefault(c => c.Id == selectedItem.DamageId);
                if (condition != null && !selectedItem.IsDeleted)
                {
                    condition.IsSelected = true;

                }

            }
        }

        /// <summary>
        /// These properties are computed, so they do not raise changes on their own when
        /// currentIndex or the list changes.
        /// </summary>
        private void RaisePhotoNavigationPropertiesChanged()
        {
            RaisePropertyChanged(() => IsHaveMoreThanOnePhoto);
            RaisePropertyChanged(() => IsNextNextPhotoButtonEnabled);
            RaisePropertyChanged(() => IsPreviousPhotoButtonEnabled);
        }

        /// <summary>
        /// Does nothing at index 0; otherwise it steps back, clears the previous photo's values and
        /// flags, then loads the new photo.
        /// </summary>
        private void HandlePreviousPhotoCommand()
        {
            if (currentIndex >= 1)
            {
                currentIndex--;
                currentScrappedInspectionPhoto = GetCurrentScrappedInspectionPhoto();
                ResetLocalProperties();
                PopulateLocalProperties();
            }
            RaisePhotoNavigationPropertiesChanged();
        }

        /// <summary>
        /// Example: at index 1 of three photos it moves to 2, after which the next button turns
        /// off.
        /// </summary>
        private void HandleNextPhotoCommand()
        {
            if (currentIndex < (scrappedInspectionPhotos.Count - 1))
            {
                currentIndex++;
                currentScrappedInspectionPhoto = GetCurrentScrappedInspectionPhoto();
                ResetLocalProperties();
                PopulateLocalProperties();
            }
            RaisePhotoNavigationPropertiesChanged();
        }

        /// <summary>
        /// An Id of 0 marks a record that was never saved, so one with no image is simply dropped.
        /// </summary>
        private void RemoveUnSaveEmptyImagePhotoRecord()
        {
            if (scrappedInspectionPhotos.Any())
            {
                var unSavedEmptyPhotos = scrappedInspectionPhotos
                    .Where(photo => photo.Id == 0 && string.IsNullOrEmpty(photo.PhotoPath)).ToList();
                unSavedEmptyPhotos.ForEach(emptyPhoto => scrappedInspectionPhotos.Remove(emptyPhoto));
            }

        }

        /// <summary>
        /// Saved records whose image was removed stay in the list with IsDeleted set, so the caller
        /// can delete them.
        /// </summary>
        private void UpdateDeletedFlag()
        {           
            if (scrappedInspectionPhotos.Any())
            {
                var removedPhotos = scrappedInspectionPhotos
                    .Where(photo => photo.Id != 0 && string.IsNullOrEmpty(photo.PhotoPath)).ToList();
                removedPhotos.ForEach(emptyPhoto => emptyPhoto.IsDeleted = true);
            }

        }

        /// <summary>
        /// Only two values are produced: High when the toggle is on, Low otherwise.
        /// </summary>
        private PhotoResolution GetPhotoResolution()
        {
            return IsHighPhotoResolution ? PhotoResolution.High : PhotoResolution.Low;
        }

        /// <summary>
        /// A user with no role cannot see the option, and a missing feature list, a missing key or
        /// a denied feature also gives false.
        /// </summary>
        private async Task CheckUserCanViewHighResolutionPhotoOption()
        {
            if (!accountService.CurrentUser.RoleId.HasValue)
            {
                CanViewHighResolutionPhotoOption = false;
                return;
            }
            var roleFeatures = await accountService.GetUserRoleFeatureByRoleIdAsync(accountService.CurrentUser.RoleId.Value);

            // The feature key is matched case-insensitively.
            CanViewHighResolutionPhotoOption = roleFeatures?.FirstOrDefault(feature =>
            feature.Key.Equals("FleetAudit.OutSvcTire.HighResPhoto.View", StringComparison.OrdinalIgnoreCase))?.IsAllowed ?? false;

        }

        /// <summary>
        /// Only when a main condition exists and nothing is selected yet: for example, main id 12
        /// with no flags set selects condition 12, shows its name and writes its row to the photo.
        /// </summary>
        private void SetDefaultAssociatedCodition()
        {
            if (mainConditionId != null)
            {
                // This is nullable: null when associatedConditions is null, which passes the check
                // below, but the lookup then finds nothing.
                var noAssociatedConditionSelected = associatedConditions?.Where(damage => damage.IsSelected).Any() == false;
                if (noAssociatedConditionSelected != false)
                {
                    var conditionToSelect = associatedConditions?.FirstOrDefault(damage => damage.Id == mainConditionId);
                    if (conditionToSelect != null)
                    {
                        conditionToSelect.IsSelected = true;
                        SelectedAssociatedCondition = conditionToSelect.DisplayName;
                        UpdateCurrentScrappedInspectionPhotoAssociatedConditions();
                    }
                }
            }
        }
        /// <summary>
        /// Joins the names of the flagged conditions in list order, for example "A, B", or gives an
        /// empty string when none are flagged.
        /// </summary>
        private void UpdateSelectedConditionText()
        {
            var selectedConditions = associatedConditions?.Where(condition => condition.IsSelected).Select(condition =>
                 condition.DisplayName);

            SelectedAssociatedCondition = selectedConditions != null && selectedConditions.Any() ? string.Join(", ", selectedConditions) : string.Empty;
        }
    }
}
