/*
 * Drives a search-filter screen that receives the current sort and day settings as navigation
 * arguments and hands edited settings back when closed. Prepare copies the incoming arguments into
 * bindable properties. The user picks one of two sort orders through SortBySelectionCommand and
 * edits Days through binding. GoBackCommand packs the current values into a new arguments object
 * and closes the screen with it as the result.
 */
using Belvabex.Common.App.Core.ViewModels;
using Belvabex.ToolboxTouch.App.Core.Models.UntrackedInspection;
using Belvabex.ToolboxTouch.App.Core.ViewModels.NavigationArgs.UntrackedInspection;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using System.Threading.Tasks;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels.UntrackedInspections
{
    public class UntrackedInspectionVehicleSearchFilterViewModel : BaseViewModel, IMvxViewModel<UntrackedInspectionVehicleSearchFilterArgs, UntrackedInspectionVehicleSearchFilterArgs>
    {
        /// <summary>
        /// Only exposed through MaxDaysLength for the view to bind to; the Days setter applies no
        /// limit of its own.
        /// </summary>
        private const int MAX_DAYS_LENGTH = 4;

        private readonly IMvxNavigationService navigationService;

        public UntrackedInspectionVehicleSearchFilterViewModel(IResourceLoader resourceLoader,
            IMvxNavigationService navigationService)
        {
            ResourceLoader = resourceLoader;
            this.navigationService = navigationService;

            GoBackCommand = new MvxAsyncCommand(GoBack);
            SortBySelectionCommand = new MvxCommand<UntrackedInspectionVehicleSearchSortOrder>(SortByOptionSelected);
        }

        public IMvxAsyncCommand GoBackCommand { get; }

        public IMvxCommand<UntrackedInspectionVehicleSearchSortOrder> SortBySelectionCommand { get; }

        /// <summary>
        /// Each label is fetched from ResourceLoader on every get and raises no change
        /// notification, so a view sees only the text read when it binds.
        /// </summary>
        public string SortBy 
        { 
            get 
            {
                return ResourceLoader.GetString("SortBy");
            }
        }

        public string SeverityOfIssues
        {
            get
            {
                return ResourceLoader.GetString("SeverityOfIssues");
            }
        }

        public string LastInspection
        {
            get
            {
                return ResourceLoader.GetString("DaysSinceLastInspection");
            }
        }

        public string OnlyShow
        {
            get
            {
                return ResourceLoader.GetString("OnlyShow");
            }
        }

        public string VehicleLastSeenOver
        {
            get
            {
                return ResourceLoader.GetString("VehicleLastSeenOver");
            }
        }

        public string DaysAgo
        {
            get
            {
                return ResourceLoader.GetString("DaysAgo");
            }
        }

        public string BackArrowIcon
        {
            get
            {
                // Returned as-is for the view to render as the back-button glyph.
                return "\uF060";
            }
        }

        public int MaxDaysLength
        {
            get
            {
                return MAX_DAYS_LENGTH;
            }
        }

        private int days;
        /// <summary>
        /// SetProperty notifies bound views on change, so typed edits flow into the value GoBack
        /// returns.
        /// </summary>
        public int Days
        {
            get
            {
                return days;
            }
            set
            {
                SetProperty(ref days, value);
            }
        }

        private bool isSortBySeverity;
        public bool IsSortBySeverity
        {
            get
            {
                return isSortBySeverity;
            }
            set
            {
                SetProperty(ref isSortBySeverity, value);
            }
        }

        private bool isSortByDaysSeenLastInspection;
        public bool IsSortByDaysSeenLastInspection
        {
            get
            {
                return isSortByDaysSeenLastInspection;
            }
            set
            {
                SetProperty(ref isSortByDaysSeenLastInspection, value);
            }
        }

        /// <summary>
        /// Runs before Initialize with the caller's arguments; a null parameter throws here. Both
        /// sort flags are copied unchecked, so they can both be true or both be false until a sort
        /// option is selected.
        /// </summary>
        public void Prepare(UntrackedInspectionVehicleSearchFilterArgs parameter)
        {
            IsSortBySeverity = parameter.IsSortBySeverity;
            IsSortByDaysSeenLastInspection = parameter.IsSortByDaysSeenLastInspection;
            Days = parameter.VehicleLastSeenDays;
        }


        public override async Task Initialize()
        {
            await base.Initialize();
            // Set after base.Initialize so that base initialization does not overwrite the title.
            Title = ResourceLoader.GetString("SearchFilters");
        }

        private async Task GoBack()
        {
            // A new arguments object is built from the current state, so the caller receives the
            // edited values and not the object it passed to Prepare.
            UntrackedInspectionVehicleSearchFilterArgs result = new UntrackedInspectionVehicleSearchFilterArgs(IsSortBySeverity, IsSortByDaysSeenLastInspection, Days);
            await navigationService.Close<UntrackedInspectionVehicleSearchFilterArgs>(this, result);
        }

        private void SortByOptionSelected(UntrackedInspectionVehicleSearchSortOrder arg)
        {
            switch (arg)
            {
                // Each case sets the chosen flag first and derives the other from it, e.g.
                // Severity gives true and false, so after any selection exactly one flag is true.
                case UntrackedInspectionVehicleSearchSortOrder.Severity:
                    IsSortBySeverity = true;
                    IsSortByDaysSeenLastInspection = !IsSortBySeverity;
                    break;
                case UntrackedInspectionVehicleSearchSortOrder.DaysSeenLastInspection:
                    IsSortByDaysSeenLastInspection = true;
                    IsSortBySeverity = !IsSortByDaysSeenLastInspection;
                    break;
                // Any other enum value makes the command throw NotSupportedException.
                default:
                    throw new System.NotSupportedException();
            }
        }
    }
}
