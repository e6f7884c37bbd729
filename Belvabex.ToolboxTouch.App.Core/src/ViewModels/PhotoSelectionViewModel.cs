/*
 * Lets a user view, capture, pick or clear a single photo, then returns its path to the view model
 * that navigated here. Prepare copies the navigation arguments into bindable properties. The
 * commands change ImagePath, either through the media service or directly, and Save closes this
 * view model with the current ImagePath as its string result. IsReadOnly gates the commands that
 * alter the image. IsExecutingTakePhotoCommand is raised around a camera capture, and the Save
 * predicate checks it.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Belvabex.ToolboxTouch.App.Core.ViewModels.NavigationArgs;
using Belvabex.ToolboxTouch.Domain.Helpers;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.Common.App.Core.Utilities;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels
{
    public class PhotoSelectionViewModel : MvxViewModel<PhotoSelectionArgs, string>
    {
        private readonly IMvxNavigationService navigationService;
        private readonly IResourceLoader resourceLoader;
        private readonly IMediaService mediaService;
        private readonly IDialogManager dialogManager;
        private string imagePath;
        private bool isReadOnly;
        private string titleText;
        private bool showSelectPhotoOption;

        public PhotoSelectionViewModel(IMvxNavigationService navigationService, IResourceLoader resourceLoader, IMediaService mediaService, IDialogManager dialogManager)
        {
            this.navigationService = navigationService;
            this.resourceLoader = resourceLoader;
            this.mediaService = mediaService;
            this.dialogManager = dialogManager;

            // Save is enabled only while no camera capture is in progress, as reported by
            // IsExecutingTakePhotoCommand.
            this.SaveCommand = new MvxAsyncCommand(this.HandleSaveCommand, () => !this.IsExecutingTakePhotoCommand);

            this.TakePhotoCommand = new MvxAsyncCommand(this.HandleTakePhotoCommand, this.CanExecuteNewImageCommands);

            this.SelectPhotoCommand = new MvxAsyncCommand(this.HandleSelectPhotoCommand, this.CanExecuteNewImageCommands);

            this.RemovePhotoCommand = new MvxCommand(this.HandleRemoveCommand, this.CanExecuteNewImageCommands);

            // Tapping the photo starts a camera capture like TakePhotoCommand, and it is also
            // allowed in read-only mode when there is no image yet. For example, IsReadOnly true
            // with ImagePath null or "" gives true, while IsReadOnly true with a path set gives
            // false.
            this.TapPhotoCommand = new MvxAsyncCommand(this.HandleTakePhotoCommand, () => this.CanExecuteNewImageCommands() || string.IsNullOrEmpty(this.ImagePath));
        }

        public IMvxAsyncCommand SaveCommand { get; set; }
        public IMvxAsyncCommand TakePhotoCommand { get; set; }
        public IMvxAsyncCommand SelectPhotoCommand { get; set; }
        public IMvxCommand RemovePhotoCommand { get; set; }
        public IMvxAsyncCommand TapPhotoCommand { get; set; }

        public bool IsExecutingTakePhotoCommand { get; set; }

        public string ImagePath
        {
            get
            {
                return this.imagePath;
            }
            set
            {
                this.SetProperty(ref this.imagePath, value);
            }
        }

        public bool IsReadOnly
        {
            get
            {
                return this.isReadOnly;
            }
            set
            {
                this.SetProperty(ref this.isReadOnly, value);
            }
        }

        public string TitleText
        {
            get
            {
                return this.titleText;
            }
            set
            {
                this.SetProperty(ref this.titleText, value);
            }
        }

        public bool ShowSelectPhotoOption
        {
            get
            {
                return this.showSelectPhotoOption;
            }
            set
            {
                this.SetProperty(ref this.showSelectPhotoOption, value);
            }
        }

        public bool IsAllowLandscapeMode { get; private set; }
        public string TakePhotoButtonText => this.resourceLoader.GetString("TakePhoto");
        public string SelectPhotoButtonText => this.resourceLoader.GetString("ChoosePhoto");
        public string CancelButtonText => this.resourceLoader.GetString("Cancel");
        public string DoneButtonText => this.resourceLoader.GetString("Done");
        public string RemoveButtonText => this.resourceLoader.GetString("RemoveCurrentPhoto");

        /// <summary>
        /// Runs with the caller's arguments before the view is shown, and it is the only place
        /// IsAllowLandscapeMode is assigned because its setter is private.
        /// </summary>
        public override void Prepare(PhotoSelectionArgs parameter)
        {
            this.ImagePath = parameter.ExistingImagePath;
            this.IsReadOnly = parameter.IsReadOnly;
            this.TitleText = parameter.Title;
            this.ShowSelectPhotoOption = parameter.ShowSelectPhotoOption;
            this.IsAllowLandscapeMode = parameter.IsAllowLandscapeMode;
        }

        private async Task HandleTakePhotoCommand()
        {
            // Stays true until the capture result has been handled, so SaveCommand's predicate
            // reports false meanwhile.
            this.IsExecutingTakePhotoCommand = true;

            // Each capture is stored under InspectionPhotos with a fresh GUID as its file name, so
            // repeated captures get distinct names.
            var result = await this.mediaService.TakePhoto("InspectionPhotos", Guid.NewGuid().ToString());

            if (result.IsFailure())
            {
                // Only the first error message is shown, under the localized Error title, and
                // ImagePath keeps its previous value.
                await this.dialogManager.ShowMessageAsync(result.ErrorMessages.FirstOrDefault(), this.resourceLoader.GetString("Error"));
            }
            else
            {
                this.ImagePath = result.Result;
            }

            this.IsExecutingTakePhotoCommand = false;
        }

        private async Task HandleSelectPhotoCommand()
        {
            // Result handling matches the camera path but sets no in-progress flag, so Save stays
            // enabled while a photo is being picked.
            var result = await this.mediaService.SelectImageFromDevice();

            if (result.IsFailure())
            {
                await this.dialogManager.ShowMessageAsync(result.ErrorMessages.FirstOrDefault(), this.resourceLoader.GetString("Error"));
            }
            else
            {
                this.ImagePath = result.Result;
            }
        }

        private async Task HandleSaveCommand()
        {
            // Returns ImagePath as this view model's result: after Remove that is an empty string,
            // and if nothing changed it is the path Prepare received.
            await this.navigationService.Close(this, this.ImagePath);
        }

        private void HandleRemoveCommand()
        {
            // Sets an empty string rather than null, and TapPhotoCommand's check treats both as no
            // image.
            this.ImagePath = string.Empty;
        }

        /// <summary>
        /// Shared predicate for take, select and remove, so all three are disabled in read-only
        /// mode.
        /// </summary>
        private bool CanExecuteNewImageCommands()
        {
            return !this.IsReadOnly;
        }
    }
}
