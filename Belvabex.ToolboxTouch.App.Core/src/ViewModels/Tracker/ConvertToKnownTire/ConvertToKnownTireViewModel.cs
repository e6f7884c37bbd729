/*
 * Turns an unknown tracked tire into a known one. The user enters a unique ID, either typed or
 * read from a QR scan, picks a casing from the fleet's new tires and a casing DOT, and can add
 * retread details. Prepare takes the fleet id and tire. Initialize then loads the retread and
 * casing lists, the user's QR setting and the fleet, whose RequireDOT flag decides whether DOT
 * entries are mandatory. The SetProperty override recomputes IsValidForSave after each tracked
 * edit. Saving rejects a unique ID that is already taken, updates and saves the tire, and may add
 * a retread history record before closing with the tire.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Belvabex.Common.App.Core.Utilities;
using Belvabex.Common.App.Core.ViewModels;
using Belvabex.Common.App.Core.ViewModels.Selection;
using Belvabex.ToolboxTouch.App.Core.Command;
using Belvabex.ToolboxTouch.App.Core.Helper;
using Belvabex.ToolboxTouch.Domain.Enums;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Model;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels.Tracker.ConvertToKnownTire
{
    /// <summary>
    /// Navigation hands this view model a ConvertToKnownTireArgs and gets back the updated
    /// TrackedTire on save, or null when the user goes back.
    /// </summary>
    public class ConvertToKnownTireViewModel
        : BaseViewModel,
            IMvxViewModel<ConvertToKnownTireArgs, TrackedTire>
    {
        private readonly IFleetService fleetService;
        private readonly IMvxNavigationService navigationService;
        private readonly ISelectableObjectFactory selectableObjectFactory;
        private readonly ITrackedTireService trackedTireService;
        private readonly IDialogManager dialogManager;
        private readonly IAccountService accountService;
        private readonly IDotHelper dotHelper;
        private readonly IMediaService mediaService;

        /// <summary>
        /// Stays null until Initialize has loaded it, and while it is null no DOT entry is treated
        /// as required.
        /// </summary>
        protected Fleet Fleet;
        private bool useQrCode;
        private string uniqueId;
        private FleetNewTire casing;
        private string dotAge;
        private string dotAgeError;

        private bool isRetread;
        private int? timesRetreaded;
        private FleetRetread retreadProduct;
        private string retreadDotAge;
        private string retreadDotAgeError;

        public IMvxAsyncCommand SelectCasingCommand { get; set; }
        public IMvxAsyncCommand SelectRetreadProductCommand { get; set; }
        public IMvxAsyncCommand GoBackCommand { get; set; }
        public IMvxAsyncCommand SaveCommand { get; set; }
        public IMvxAsyncCommand ScanCommand { get; set; }

        public ConvertToKnownTireViewModel(
            IFleetService fleetService,
            IMvxNavigationService navigationService,
            IResourceLoader resourceLoader,
            ISelectableObjectFactory selectableObjectFactory,
            ITrackedTireService trackedTireService,
            IDialogManager dialogManager,
            IAccountService accountService,
            IDotHelper dotHelper,
            IMediaService mediaService)
        {
            this.fleetService = fleetService;
            this.navigationService = navigationService;
            ResourceLoader = resourceLoader;
            this.selectableObjectFactory = selectableObjectFactory;
            this.trackedTireService = trackedTireService;
            this.dialogManager = dialogManager;
            this.accountService = accountService;
            this.dotHelper = dotHelper;
            this.mediaService = mediaService;

            SelectCasingCommand = new TrackerTrackedMvxAsyncCommand(HandleSelectCasing);
            // Only runs while IsRetread is true; the SetProperty override raises CanExecuteChanged
            // so the command follows the toggle.
            SelectRetreadProductCommand = new TrackerTrackedMvxAsyncCommand(HandleSelectRetreadProduct, () => IsRetread);
            GoBackCommand = new TrackerTrackedMvxAsyncCommand(HandleGoBackCommand);
            SaveCommand = new TrackerTrackedMvxAsyncCommand(HandleSaveCommand, () => IsValidForSave);
            ScanCommand = new TrackerTrackedMvxAsyncCommand(DoScanCommand);
        }

        public string UniqueIdLabel => ResourceLoader.GetString("UniqueId");
        public string CurrentIdLabel => ResourceLoader.GetString("CurrentId");
        public string CasingLabel => ResourceLoader.GetString("Casing");
        public string DotAgeLabel => ResourceLoader.GetString("DotAge");
        public string RetreadLabel => ResourceLoader.GetString("Retread");
        public string RetreadTimesLabel => ResourceLoader.GetString("Times");
        public string RetreadProductLabel => ResourceLoader.GetString("RetreadProduct");
        public string RetreadDotLabel => ResourceLoader.GetString("RetreadDot");
        public string SaveButtonLabel => ResourceLoader.GetString("Save");
        /// <summary>
        /// Reads through TrackedTire, so Prepare has to run before anything binds to this, or the
        /// access throws.
        /// </summary>
        public string CurrentId => TrackedTire.DisplayTireNumber;

        protected int FleetId { get; set; }
        protected TrackedTire TrackedTire { get; set; }
        protected List<FleetRetread> FleetRetreads { get; set; }
        protected List<FleetNewTire> FleetNewTires { get; set; }

        /// <summary>
        /// Parsed from the DOT text fields. The year part is kept as parsed and has 2000 added to
        /// it only when saving.
        /// </summary>
        protected int? CasingDotWeek { get; set; }
        protected int? CasingDotYear { get; set; }
        protected int? RetreadDotWeek { get; set; }
        protected int? RetreadDotYear { get; set; }

        public bool UseQrCode
        {
            get => useQrCode;
            set => SetProperty(ref useQrCode, value);
        }

        public string UniqueId
        {
            get => uniqueId;
            set => SetProperty(ref uniqueId, value);
        }

        public FleetNewTire Casing
        {
            get => casing;
            set => SetProperty(ref casing, value);
        }

        public string DotAge
        {
            get => dotAge;
            // Every edit re-parses the text. Whether a blank value counts as an error depends on
            // the fleet's DOT requirement, and the week, year and error are written together so
            // they always match the latest text.
            set
            {
                SetProperty(ref dotAge, value);

                var parsed = dotHelper.ParseDotStringAsDateParts(DotAge, IsCasingDotRequired);
                CasingDotWeek = parsed.WeekPart;
                CasingDotYear = parsed.YearPart;
                DotAgeError = parsed.ErrorMessage;

                // The retread DOT is checked against the casing DOT, so changing the casing side
                // has to check the retread side again.
                RevalidateRetreadDot();
            }
        }

        public string DotAgeError
        {
            get => dotAgeError;
            set => SetProperty(ref dotAgeError, value);
        }

        public bool IsRetread
        {
            get => isRetread;
            // Turning retread off clears all retread inputs. Setting RetreadDotAge to empty
            // re-parses it, which also resets its week, year and error.
            set
            {
                SetProperty(ref isRetread, value);

                if (!isRetread)
                {
                    RetreadProduct = null;
                    TimesRetreaded = null;
                    RetreadDotAge = string.Empty;
                    return;
                }

                // default first retread
                TimesRetreaded = 1;
            }
        }

        public int? TimesRetreaded
        {
            get => timesRetreaded;
            // The value goes through RetreadTimesHelper as a string, and a null result from the
            // helper stores null. This setter raises its own change notice instead of calling
            // SetProperty.
            set
            {
                if (value.HasValue)
                {
                    value = RetreadTimesHelper.GetFormattedRetreadTimes(value.ToString()) ?? null;
                }

                timesRetreaded = value;
                RaisePropertyChanged(nameof(TimesRetreaded));
            }
        }

        public FleetRetread RetreadProduct
        {
            get => retreadProduct;
            set => SetProperty(ref retreadProduct, value);
        }

        public string RetreadDotAge
        {
            get => retreadDotAge;
            set
            {
                SetProperty(ref retreadDotAge, value);

                // Uses IsRetreadDotRequired, which needs both the retread toggle and the fleet
                // flag to be on.
                var parsed = dotHelper.ParseDotStringAsDateParts(RetreadDotAge, IsRetreadDotRequired);
                RetreadDotWeek = parsed.WeekPart;
                RetreadDotYear = parsed.YearPart;
                RetreadDotAgeError = parsed.ErrorMessage;

                RevalidateRetreadDot();
            }
        }

        public string RetreadDotAgeError
        {
            get => retreadDotAgeError;
            set => SetProperty(ref retreadDotAgeError, value);
        }

        /// <summary>
        /// Retread mode needs every base field plus the retread fields. Otherwise only the base
        /// fields are checked.
        /// </summary>
        public bool IsValidForSave => IsRetread ? IsRetreadValidForSave : AreRequiredFieldsValid;

        /// <summary>
        /// Example: with RequireDOT true, valid DOT text yields a week and a year, so this passes.
        /// With RequireDOT false, a blank DOT passes as long as the parser gave no error.
        /// </summary>
        private bool AreRequiredFieldsValid =>
            CurrentId != null &&
            !string.IsNullOrWhiteSpace(UniqueId) &&
            Casing != null &&
            DotAgeError == null &&
            (!IsCasingDotRequired || (CasingDotWeek.HasValue && CasingDotYear.HasValue));

        /// <summary>
        /// With TimesRetreaded null, the lifted comparison null &gt; 0 is false, so saving stays
        /// blocked.
        /// </summary>
        private bool IsRetreadValidForSave =>
            AreRequiredFieldsValid &&
            TimesRetreaded > 0 &&
            RetreadProduct != null &&
            RetreadDotAgeError == null &&
            (!IsRetreadDotRequired || (RetreadDotWeek.HasValue && RetreadDotYear.HasValue));

        /// <summary>
        /// Before Fleet loads, this is false, so DOT parsing in that window treats a blank entry as
        /// allowed.
        /// </summary>
        private bool IsCasingDotRequired => Fleet?.RequireDOT ?? false;

        private bool IsRetreadDotRequired => IsRetread && IsCasingDotRequired;

        /// <summary>
        /// MvvmCross calls this before Initialize, which is why FleetId is set by the time the
        /// fleet data is loaded.
        /// </summary>
        public void Prepare(ConvertToKnownTireArgs parameter)
        {
            FleetId = parameter.FleetId;
            TrackedTire = parameter.Tire;
        }

        public override async Task Initialize()
        {
            await base.Initialize();

            Title = ResourceLoader.GetString("SetUniqueId");

            // Both lists are sorted by ProductName for the selection screens, and the selection
            // handlers use them, so those commands need Initialize to have finished.
            var retreads = await fleetService.GetFleetRetreadsAsync(FleetId);
            FleetRetreads = retreads.OrderBy(x => x.ProductName).ToList();

            var newTires = await fleetService.GetFleetNewTiresWithoutUnknownCasingAsync(FleetId);
            FleetNewTires = newTires.OrderBy(x => x.ProductName).ToList();

            UseQrCode = accountService.CurrentUser.UseQRCode;
            // The fleet loads last, so DOT requirements take effect only once Initialize
            // completes.
            Fleet = await fleetService.GetFleetByIdAsync(FleetId);
        }

        protected override bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            // Any property set through here refreshes validity, even when the value did not
            // change, because didSet is not checked before the switch.
            var didSet = base.SetProperty(ref storage, value, propertyName);
            switch (propertyName)
            {
                case nameof(UniqueId):
                case nameof(Casing):
                case nameof(DotAge):
                case nameof(DotAgeError):
                case nameof(IsRetread):
                case nameof(TimesRetreaded):
                case nameof(RetreadProduct):
                case nameof(RetreadDotAge):
                case nameof(RetreadDotAgeError):
                    RaisePropertyChanged(() => IsValidForSave);
                    SelectRetreadProductCommand.RaiseCanExecuteChanged();
                    break;
            }

            return didSet;
        }

        private async Task HandleSelectCasing()
        {
            // The preselected entry is the tire's stored FleetNewTireId, not the Casing property,
            // so a casing chosen earlier on this screen is not highlighted.
            var items = FleetNewTires.Select(casing => selectableObjectFactory.Build(casing));
            var args = BaseSelectionArgs.Create(
                availableItems: items,
                currentSelection: items.FirstOrDefault(item => item.Id == TrackedTire?.FleetNewTireId),
                title: ResourceLoader.GetString("Casing"),
                searchPlaceholder: ResourceLoader.GetString("SearchForACasing"));

            var selection = await navigationService.Navigate<SingleSelectionViewModel, BaseSelectionArgs, BaseSelectionResult>(args);

            if (selection?.SelectedItem != null)
            {
                // The chosen item is matched back to the domain object by Id. A cancelled
                // selection leaves Casing as it was.
                Casing = FleetNewTires.FirstOrDefault(csing => csing.Id == selection.SelectedItem.Id);
            }
        }

        private async Task HandleSelectRetreadProduct()
        {
            var items = FleetRetreads.Select(product => selectableObjectFactory.Build(product));
            var args = BaseSelectionArgs.Create(
                availableItems: items,
                currentSelection: items.FirstOrDefault(item => item.Id == RetreadProduct?.Id),
                title: ResourceLoader.GetString("RetreadProduct"),
                searchPlaceholder: ResourceLoader.GetString("SearchForARetread"));

            var selection = await navigationService.Navigate<SingleSelectionViewModel, BaseSelectionArgs, BaseSelectionResult>(args);

            if (selection?.SelectedItem != null)
            {
                // Same lookup by Id as for the casing; a null selection leaves the current product
                // in place.
                RetreadProduct = FleetRetreads.FirstOrDefault(r => r.Id == selection.SelectedItem.Id);
            }
        }

        private async Task HandleGoBackCommand()
        {
            // Closing with null tells the caller that nothing was converted.
            await navigationService.Close(this, (TrackedTire)null);
        }

        private async Task HandleSaveCommand()
        {
            // The uniqueness check runs before anything is written, so a taken ID leaves the tire
            // unchanged.
            if (await IsUniqueIdInUse())
            {
                await dialogManager.ShowMessageAsync(ResourceLoader.GetString("UniqueIdAlreadyInUse"), string.Empty);
                return;
            }

            TrackedTire.TireNumber = UniqueId;
            TrackedTire.FleetNewTireId = Casing.Id;
            TrackedTire.DOTWeek = CasingDotWeek;
            // Example: CasingDotYear 23 gives DOTYear 2023; a missing year stays null.
            TrackedTire.DOTYear = CasingDotYear == null ? (int?)null : 2000 + CasingDotYear.GetValueOrDefault();
            TrackedTire.IsUnknownTire = false;

            // The tire is saved before the history record is built, because the record uses
            // TrackedTire.Id.
            await trackedTireService.SaveTrackedTireAsync(TrackedTire);

            if (IsRetread)
            {
                var retreadHistory = new TrackedTireRetreadHistory
                                     {
                                         Id = await trackedTireService.GetNextNewTrackedTireRetreadHistoryIdAsync(),
                                         TrackedTireId = TrackedTire.Id,
                                         FleetRetreadId = RetreadProduct.Id,
                                         Life = TimesRetreaded == null ? (byte?)null : byte.Parse(TimesRetreaded.ToString()),
                                         DOTWeek = RetreadDotWeek,
                                         DOTYear = RetreadDotYear == null ? (int?)null : 2000 + RetreadDotYear.GetValueOrDefault()
                                     };

                await trackedTireService.SaveTrackedTireRetreadHistoryAsync(retreadHistory);
            }

            // Returns the same TrackedTire instance that came in through Prepare, now carrying the
            // new values.
            await navigationService.Close(this, TrackedTire);
        }

        private async Task<bool> IsUniqueIdInUse()
        {
            // Any existing tire with this number counts as in use.
            var match = await trackedTireService.GetTrackedTireByTireNumberAsync(UniqueId);
            return match != null;
        }

        private async Task DoScanCommand()
        {
            // A successful scan goes through the UniqueId setter, so validity refreshes just as it
            // does for typed input.
            var scanResult = await mediaService.ScanQRImage(QRScanRequestType.CreateTrackedTire);
            if (scanResult.IsScanSuccessful)
            {
                UniqueId = scanResult.ScanResult;
            }
            else
            {
                await dialogManager.ShowMessageAsync(ResourceLoader.GetString("InvalidUID"), string.Empty);
            }
        }

        /// <summary>
        /// A parse error already on the retread DOT takes priority, so it is kept and the
        /// comparison is skipped. This method can only add an error; clearing happens when
        /// RetreadDotAge is re-parsed.
        /// </summary>
        private void RevalidateRetreadDot()
        {
            if (!string.IsNullOrEmpty(RetreadDotAgeError))
            {
                return;
            }

            // The helper compares the raw casing and retread DOT strings using both required
            // flags. When it reports them invalid, the message under the
            // RetreadCannotBeNewerThanCasing key is shown.
            var isValid = dotHelper.IsRetreadDotValid(DotAge, RetreadDotAge, IsCasingDotRequired, IsRetreadDotRequired);
            if (!isValid)
            {
                RetreadDotAgeError = ResourceLoader.GetString("RetreadCannotBeNewerThanCasing");
            }
        }
    }
}
