/*
 * Lets a user capture, review and remove inspection photos for one tracked tire mount. Prepare
 * receives the mount GUID, any existing photos and the title. On first appearance the camera opens
 * at once if no photos exist, and each new photo is inserted at the top. Item view models are
 * rebuilt from the photo collection whenever it is read, and each carries a remove callback. Done
 * tidies up the records and closes the page, returning the collection to the caller.
 */
using Belvabex.Common.App.Core.Utilities;
using Belvabex.ToolboxTouch.App.Core.Command;
using Belvabex.ToolboxTouch.App.Core.ViewModels.NavigationArgs.Tracker;
using Belvabex.ToolboxTouch.App.Core.ViewModels.Tracker.Inspection;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Belvabex.ToolboxTouch.Domain.Helpers;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Model;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using Belvabex.ToolboxTouch.Domain.Enums;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels
{
    public class TrackerInspectionPhotoViewModel : MvxViewModel<TrackedTireInspectionPhotoArgs, IEnumerable<TrackedTireInspectionPhoto>>
    {
        private readonly IMvxNavigationService navigationService;
        private readonly IResourceLoader resourceLoader;
        private readonly IMediaService mediaService;
        private readonly IDialogManager dialogManager;
        /// <summary>
        /// Set in Prepare and stamped on every photo record created here.
        /// </summary>
        private string TrackedTireMountGuid;
        private string _title;
        /// <summary>
        /// Guards ViewAppeared so the automatic camera launch happens only on its first call.
        /// </summary>
        private bool _loaded;

        public IMvxAsyncCommand DoneCommand { get; private set; }

        public IMvxAsyncCommand TakePhotoCommand { get; private set; }

        public TrackerInspectionPhotoViewModel(IMvxNavigationService navigationService,
            IResourceLoader resourceLoader,
            IMediaService mediaService,
            IDialogManager dialogManager)
        {
            this.navigationService = navigationService;
            this.resourceLoader = resourceLoader;
            this.mediaService = mediaService;
            this.dialogManager = dialogManager;

            TakePhotoCommand = new TrackerTrackedMvxAsyncCommand(HandleTakePhotoCommand);
            DoneCommand = new TrackerTrackedMvxAsyncCommand(HandleDoneCommand);

            InspectionPhotos = new MvxObservableCollection<TrackedTireInspectionPhoto>();
            // The item list is computed from InspectionPhotos, so every add, insert or remove
            // raises a change for it and the bound list is rebuilt.
            InspectionPhotos.CollectionChanged += (s, e) =>
            {
                RaisePropertyChanged(nameof(InspectionPhotoViewModels));
            };
        }

        public string Title
        {
            get { return _title; }
            set { SetProperty(ref _title, value); }
        }

        public MvxObservableCollection<TrackedTireInspectionPhoto> InspectionPhotos { get; set; }
        /// <summary>
        /// Every read builds fresh item view models; each remove callback captures its own photo.
        /// </summary>
        public List<TrackerInspectionPhotoItemViewModel> InspectionPhotoViewModels
        {
            get
            {
                return InspectionPhotos.Select(x => new TrackerInspectionPhotoItemViewModel(resourceLoader, x, () =>
                {
                    HandleRemovePhotoCommand(x);
                })).ToList();
            }
        }

        public string DoneButtonText
        {
            get { return resourceLoader.GetString("Done"); }
        }

        public string TakePhotoButtonText
        {
            get { return resourceLoader.GetString("TakePhoto"); }
        }

        public override async void ViewAppeared()
        {
            base.ViewAppeared();

            //to loading photo only once
            if (_loaded)
                return;
            _loaded = true;

            //auto open camera when no photos 
            if (!InspectionPhotos.Any())
            {
                // When Prepare supplied photos, this is skipped and the camera is not opened.
                await TakePhotoCommand.ExecuteAsync();
            }
        }

        public override void Prepare(TrackedTireInspectionPhotoArgs parameter)
        {
            // MvvmCross calls Prepare before the view appears, so the photos loaded here decide
            // whether ViewAppeared opens the camera; a null list leaves the collection empty.
            TrackedTireMountGuid = parameter.TrackedTireMountGuid;
            if (parameter.TrackedTireInspectionPhotos != null)
                InspectionPhotos.AddRange(parameter.TrackedTireInspectionPhotos.ToList());
            Title = parameter.MountingPosition;
        }

        private async Task HandleTakePhotoCommand()
        {
            // Each shot gets a new GUID as its name in the fixed folder.
            ActionResult<string> result = await mediaService.TakePhoto("TrackerInspectionPhotos", Guid.NewGuid().ToString(), PhotoResolution.High);
            await ProcessImageResult(result);
        }

        private async Task ProcessImageResult(ActionResult<string> imageResult)
        {
            // A failure shows only the first error message; a success with a null or empty path
            // adds no record.
            if (imageResult.IsFailure())
            {
                await dialogManager.ShowMessageAsync(imageResult.ErrorMessages.FirstOrDefault(), resourceLoader.GetString("Error"));
            }
            else if (!string.IsNullOrEmpty(imageResult.Result))
            {
                CreateNewTrackedTireInspectionPhoto(imageResult.Result);
            }
        }

        private void HandleRemovePhotoCommand(TrackedTireInspectionPhoto inspectionPhoto)
        {
            // Matches by PhotoPath, so it removes the first photo with that path, which need not
            // be the same instance.
            var item = InspectionPhotos.FirstOrDefault(x => x.PhotoPath == inspectionPhoto.PhotoPath);
            InspectionPhotos.Remove(item);
        }

        private async Task HandleDoneCommand()
        {
            // Unsaved empty records (Id 0) are dropped before saved empty ones are flagged. For
            // example, with {Id 0, no path}, {Id 5, no path} and {Id 0, "a.jpg"}, the first is
            // removed, the second gets IsDeleted and stays in the result, and the third is
            // unchanged.
            RemoveUnSaveEmptyImagePhotoRecord();
            UpdateDeletedFlag();

            await navigationService.Close(this, InspectionPhotos);
        }

        private TrackedTireInspectionPhoto CreateNewTrackedTireInspectionPhoto(string photoPath)
        {
            // Id is left at its default of 0, which marks the record as unsaved; because it has a
            // path, the Done cleanup keeps it.
            var newTrackedTireInspectionPhoto = new TrackedTireInspectionPhoto()
            {
                MountGUID = TrackedTireMountGuid,
                InspectionCategory = 2,
                IsCurrent = true,
                IsUpdated = true,
                PhotoPath = photoPath,
                IsPhotoPathUpdated = true
            };
            // Inserting at index 0 keeps the newest photo first.
            InspectionPhotos.Insert(0, newTrackedTireInspectionPhoto);
            return newTrackedTireInspectionPhoto;
        }

        private void RemoveUnSaveEmptyImagePhotoRecord()
        {
            //remove unsaved photos when no photo data 
            if (InspectionPhotos.Any())
            {
                // ToList takes a snapshot first, because removing items while enumerating the live
                // collection would throw.
                InspectionPhotos.Where(photo => photo.Id == 0 && string.IsNullOrEmpty(photo.PhotoPath))
                                .ToList()
                                .ForEach(emptyPhoto =>
                                {
                                    InspectionPhotos.Remove(emptyPhoto);
                                });
            }
        }

        private void UpdateDeletedFlag()
        {
            if (InspectionPhotos.Any())
            {
                // Saved records are flagged rather than removed, so the caller receives them and
                // can act on the deletion.
                InspectionPhotos.Where(photo => photo.Id != 0 && string.IsNullOrEmpty(photo.PhotoPath))
                                .ToList()
                                .ForEach(emptyPhoto =>
                                {
                                    emptyPhoto.IsDeleted = true;
                                });
            }
        }
    }
}
