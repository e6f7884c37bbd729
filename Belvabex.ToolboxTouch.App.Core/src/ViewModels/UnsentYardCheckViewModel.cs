/*
 * Shows the unsent yard checks of one depot and leads on to opening an existing one or creating a
 * new one. Prepare stores the depot id, Initialize loads the depot for the navigation arguments
 * and for analytics, and each time the view appears the list is rebuilt from the stored inspection
 * groups. Each group becomes a display item with its inspections, vehicle count, lock state and
 * upload date. Both adding and opening end in the same vehicles navigation, which differs only in
 * the isNew flag.
 */
using Belvabex.ToolboxTouch.App.Core.Command.YardCheck;
using Belvabex.ToolboxTouch.App.Core.Models.YardCheck;
using Belvabex.ToolboxTouch.App.Core.ViewModels.NavigationArgs;
using Belvabex.ToolboxTouch.App.Core.ViewModels.YardCheck.Vehicles;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Model;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels
{
	public class UnsentYardCheckViewModel : MvxViewModel<DepotNavigationArgs>
	{
		private readonly IFleetService fleetService;
		private readonly IMvxNavigationService navigationService;
		private readonly IUntrackedInspectionService untrackedInspectionService;
		private readonly IResourceLoader resourceLoader;
		private readonly IAnalyticsService analyticsService;
		private readonly IAccountService accountService;
		private Depot depot;
		private int depotId;

		public MvxObservableCollection<UnsentYardCheckItem> YardChecks { get; set; } = new MvxObservableCollection<UnsentYardCheckItem>();

		public UnsentYardCheckViewModel(IFleetService fleetService, IMvxNavigationService navigationService, IResourceLoader resourceLoader, IUntrackedInspectionService untrackedInspectionService, IAnalyticsService analyticsService,
			IAccountService accountService)
		{
			this.resourceLoader = resourceLoader;
			this.fleetService = fleetService;
			this.navigationService = navigationService;
			this.untrackedInspectionService = untrackedInspectionService;
			this.analyticsService = analyticsService;
			this.accountService = accountService;

			GoBackCommand = new YardCheckTrackedMvxCommand(GoBack);
			AddNewCommand = new YardCheckTrackedMvxAsyncCommand(DisplayAddNewModalAsync);
			NavigateToYardCheckCommand = new YardCheckTrackedMvxAsyncCommand<UnsentYardCheckItem>(NavigateToYardCheckVehicles);
		}

		public IMvxCommand GoBackCommand { get; set; }

		public IMvxCommand AddNewCommand { get; set; }

		public IMvxCommand<UnsentYardCheckItem> NavigateToYardCheckCommand { get; set; }

		public string PageTitle => resourceLoader.GetString("YardCheck");

		public string NewButtonText => resourceLoader.GetString("New");

		public string UnsentYardChecksText => resourceLoader.GetString("UnsentYardChecks");

		public string Status => resourceLoader.GetString("Status");

		public Depot Depot
		{
			get { return depot; }
			set { SetProperty(ref depot, value); }
		}

		public override void Prepare(DepotNavigationArgs parameter)
		{
			// DepotId is nullable, and reading Value throws InvalidOperationException if the
			// caller passed no id.
			depotId = parameter.DepotId.Value;
		}

		public override async Task Initialize()
		{
			await base.Initialize();

			Depot = await fleetService.GetDepotAsync(depotId);

			analyticsService.SetLastSelectedDepot(Depot);
		}

		public override async void ViewAppearing()
		{
			base.ViewAppearing();

			// Runs on every appearance, so the list also reflects yard checks that were added or
			// changed on pages opened from here.
			await PopulateYardChecks();
		}

		private async Task PopulateYardChecks()
		{
			// Groups are sorted newest first, and the items are converted concurrently, one
			// inspection query per group; Task.WhenAll keeps the input order, so the array stays
			// newest first.
			UnsentYardCheckItem[] data = await Task.WhenAll((await untrackedInspectionService.GetInspectionGroups(depotId)).OrderByDescending(group => group.Date).Select(ConvertToUnsentYardCheckAsync));

			// The collection is cleared only after every conversion has finished, so the old rows
			// stay visible while the new data loads.
			YardChecks.Clear();
			YardChecks.AddRange(data);
		}

		private async Task<UnsentYardCheckItem> ConvertToUnsentYardCheckAsync(UntrackedVehicleInspectionGroup group)
		{
			var inspections = await untrackedInspectionService.GetInspectionsByGroup(group);

			var isLocked = GetLockStatus(inspections);

			return new UnsentYardCheckItem
			{
				UntrackedVehicleInspectionGroup = group,
				Inspections = inspections,
				VehiclesLabel = resourceLoader.GetString("Vehicles") + ":",
				VehiclesCountValue = inspections.Count(),

				StatusLabel = Status + ": ",
				StatusValue = isLocked ? resourceLoader.GetString("Locked") : resourceLoader.GetString("Active"),
				IsLocked = isLocked,

				UploadDatePrompt = resourceLoader.GetString("UploadDate") + ":",
				UploadDateValue = GetFormattedUploadDate(inspections)
			};
		}

		/// <summary>
		/// Only the first inspection's upload date is used; a missing date or an empty collection
		/// gives "--", the current day gives the localized "Today", and any other day uses the
		/// short date pattern of the user's language.
		/// </summary>
		protected string GetFormattedUploadDate(IReadOnlyCollection<UntrackedInspection> inspections)
		{
			var uploadDate = inspections.FirstOrDefault()?.UploadDateTime;

			if (!uploadDate.HasValue || !uploadDate.HasValue)
			{
				return "--";
			}

			return uploadDate.GetValueOrDefault().Date == DateTime.Today
				? resourceLoader.GetString("Today")
				: uploadDate.GetValueOrDefault().ToString("d", new CultureInfo(accountService.CurrentUser.LanguageCode));
		}

		/// <summary>
		/// An empty group counts as active, because All alone would return true for no inspections;
		/// a group is locked only when every inspection in it is locked.
		/// </summary>
		protected bool GetLockStatus(IReadOnlyCollection<UntrackedInspection> inspections)
		{
			return inspections.Count > 0 && inspections.All(i => i.IsLocked);
		}

		private async Task DisplayAddNewModalAsync()
		{
			var navigationArgs = new AddYardCheckArgs
			{
				DepotId = depotId,
				ExistingYardChecks = YardChecks.Select(yardCheck => yardCheck.UntrackedVehicleInspectionGroup)
			};

			// Opens the add page with the existing groups and waits for its result; a null result
			// means no group was created, so nothing further happens.
			var result = await navigationService.Navigate<AddYardCheckPageViewModel, AddYardCheckArgs, UntrackedVehicleInspectionGroup>(navigationArgs);

			if (result != null)
			{
				await NavigateToYardCheckVehicles(result, isNew: true);
			}
		}

		/// <summary>
		/// Target of the list command, so tapped items always open as existing yard checks.
		/// </summary>
		private async Task NavigateToYardCheckVehicles(UnsentYardCheckItem unsentYardCheckItem)
		{
			await NavigateToYardCheckVehicles(unsentYardCheckItem.UntrackedVehicleInspectionGroup, isNew: false);
		}

		private async Task NavigateToYardCheckVehicles(UntrackedVehicleInspectionGroup inspectionGroup, bool isNew = false)
		{
			var vehiclesArgs = new YardCheckVehiclesArgs
			{
				Depot = Depot,
				InspectionGroup = inspectionGroup,
				IsNewYardCheck = isNew
			};

			await navigationService.Navigate<YardCheckVehiclesViewModel, YardCheckVehiclesArgs>(vehiclesArgs);
		}
		private void GoBack()
		{
			navigationService.Close(this);
		}
	}
}
