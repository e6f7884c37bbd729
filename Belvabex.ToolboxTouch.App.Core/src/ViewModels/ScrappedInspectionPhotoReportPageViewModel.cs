/*
 * Shows a read-only list of the photos from a scrapped inspection, each paired with a text naming
 * its damage conditions. Prepare takes the casing and photos from the navigation arguments.
 * Initialize then loads the damage master data, sets the title and builds the list, so the build
 * needs both steps to have run first. ViewAppearing shows a loading state until initialization
 * completes, and the back command closes this view model.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Belvabex.Common.App.Core.ViewModels;
using Belvabex.ToolboxTouch.App.Core.Models.ScrappedInspection;
using Belvabex.ToolboxTouch.App.Core.ViewModels.NavigationArgs;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Model;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using System.Collections.ObjectModel;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels
{
    public class ScrappedInspectionPhotoReportPageViewModel : BaseViewModel, IMvxViewModel<ScrappedInspectionPhotoReportPageArgs>
    {
        private readonly IMasterService masterService;
        private readonly IMvxNavigationService navigationService;

        private string selectedCasing;
        private List<ScrappedInspectionPhoto> selectedPhotos;
        private List<Damage> damages;

        public ScrappedInspectionPhotoReportPageViewModel(
            IMasterService masterService,
            IMvxNavigationService navigationService,
            IResourceLoader resourceLoader)
        {
            this.masterService = masterService;
            this.navigationService = navigationService;
            ResourceLoader = resourceLoader;

            ScrappedInspectionPhotos = new ObservableCollection<ScrappedInspectionPhotoReportItem>();
            GoBackCommand = new MvxAsyncCommand(GoBack);
        }

        public MvxAsyncCommand GoBackCommand { get; }

        public ObservableCollection<ScrappedInspectionPhotoReportItem> ScrappedInspectionPhotos { get; set; }

        public string BackArrowIcon => "\uF060";

        public void Prepare(ScrappedInspectionPhotoReportPageArgs parameter)
        {
            selectedCasing = parameter.Casing;
            // The List constructor copies the photos, so later changes to the caller's collection
            // do not change what is shown.
            selectedPhotos = new List<ScrappedInspectionPhoto>(parameter.Photos);
        }

        public override async Task Initialize()
        {
            await base.Initialize();

            damages = await masterService.GetDamagesAsync();
            // Uses the casing as the page title, falling back to a generic localized title when no
            // casing was passed.
            Title = selectedCasing ?? ResourceLoader.GetString("InspectionPhotos");

            PopulateScrappedInspectionPhotoList();
        }
        
        public override async void ViewAppearing()
        {
            base.ViewAppearing();

            // IsLoading stays true until Initialize has finished both the damage load and the list
            // build.
            IsLoading = true;

            await InitializeTask.TaskCompleted;

            IsLoading = false;
        }

        private void PopulateScrappedInspectionPhotoList()
        {
            List<ScrappedInspectionPhotoReportItem> scrappedInspectionPhotos = new List<ScrappedInspectionPhotoReportItem>();

            foreach (var selectedPhoto in selectedPhotos)
            {
                string condition = string.Empty;

                // A photo with no conditions list gives null here, so its condition text stays
                // empty.
                var selectedDamageIds = selectedPhoto.ScrappedInspectionPhotoConditions?.Select(x => x.DamageId);

                if (selectedDamageIds != null && selectedDamageIds.Any())
                {
                    // Example: condition ids 3 and 7, where damages holds 3 named Cut and 7 named
                    // Bulge, gives "Cut, Bulge". Names follow the order of the damages list, not
                    // the photo's conditions, and ids with no matching damage are left out.
                    condition = string.Join(", ", damages.Where(x => selectedDamageIds.Contains(x.Id)).Select(y => y.Name));
                }

                scrappedInspectionPhotos.Add(new ScrappedInspectionPhotoReportItem
                {
                    Condition = condition,
                    PhotoPath = selectedPhoto.PhotoPath
                });
            }

            // Items are added one at a time, so the observable collection raises one change per
            // photo.
            scrappedInspectionPhotos.ForEach(i => ScrappedInspectionPhotos.Add(i));
        }

        private async Task GoBack()
        {
            await navigationService.Close(this);
        }
    }
}
