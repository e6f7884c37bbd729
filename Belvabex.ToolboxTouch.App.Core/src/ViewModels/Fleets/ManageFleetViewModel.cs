/*
 * Screen model for one fleet that toggles whether the current user has it as a favourite. Prepare
 * takes the fleet and its favourite from ManageFleetArgs. Initialize then asks the fleet service
 * whether the user is the fleet's account manager and sets CanFavouriteItem, so Prepare must run
 * first because that check reads FleetModel.Id. FavouriteCommand removes an existing favourite or
 * creates a new one, publishes a messenger message either way, and then closes the screen.
 */
using System.Threading.Tasks;

using Belvabex.ToolboxTouch.App.Core.ViewModels.NavigationArgs;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Model;
using Belvabex.ToolboxTouch.App.Core.Messages;

using MvvmCross.ViewModels;
using MvvmCross.Navigation;
using MvvmCross.Commands;
using MvvmCross.Plugin.Messenger;
using Belvabex.Common.App.Core.ModelExtensionMethods;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels.Fleets
{
    public class ManageFleetViewModel : MvxViewModel<ManageFleetArgs>
    {
        protected readonly IMvxNavigationService navigationService;
        protected readonly IUserFavouriteService userFavouriteService;
        protected readonly IAccountService accountService;
        protected readonly IResourceLoader resourceLoader;
        protected readonly IMvxMessenger messenger;
        protected readonly IFleetService fleetService;

        private UserFavourite userFavourite;

        public ManageFleetViewModel(IMvxNavigationService navigationService,
            IUserFavouriteService userFavouriteService,
            IAccountService accountService,
            IResourceLoader resourceLoader,
            IMvxMessenger messenger,
            IFleetService fleetService)
        {
            this.navigationService = navigationService;
            this.userFavouriteService = userFavouriteService;
            this.accountService = accountService;
            this.resourceLoader = resourceLoader;
            this.messenger = messenger;
            this.fleetService = fleetService;

            GoBackCommand = new MvxCommand(GoBack);
            FavouriteCommand = new MvxAsyncCommand(ApplyFavourite);
        }

        public IMvxCommand GoBackCommand { get; private set; }
        public IMvxAsyncCommand FavouriteCommand { get; private set; }

        public FleetModel FleetModel { get; private set; }
        public string FleetDisplayName => FleetModel.GetDisplayName();
        /// <summary>
        /// Setting it also raises IsFavourite and FavouriteActionText, because both are derived
        /// from whether a favourite exists.
        /// </summary>
        public UserFavourite UserFavourite
        {
            get { return userFavourite; }
            set
            {
                SetProperty(ref userFavourite, value);
                RaisePropertyChanged(nameof(IsFavourite));
                RaisePropertyChanged(nameof(FavouriteActionText));
            }
        }

        public string FavouriteActionText
        {
            get
            {
                return IsFavourite ? resourceLoader.GetString("RemoveFromFavourites") : resourceLoader.GetString("AddToFavourites");
            }
        }

        public bool IsFavourite => UserFavourite != null;

        /// <summary>
        /// True only when the current user is not the fleet's account manager. It stays false until
        /// Initialize has finished the check.
        /// </summary>
        public virtual bool CanFavouriteItem { get; protected set; }

        public string CancelButtonText => resourceLoader.GetString("Cancel");

        public override void Prepare(ManageFleetArgs parameter)
        {
            base.Prepare();

            FleetModel = parameter.FleetModel;
            UserFavourite = parameter.UserFavourite;
        }

        public override async Task Initialize()
        {
            await base.Initialize();

            await SetCanFavouriteItem();
        }

        private void GoBack()
        {
            navigationService.Close(this);
        }

        /// <summary>
        /// The added message carries the favourite returned by the service, which AddUserFavourite
        /// has stored by the time it is read. The screen closes only after whichever branch ran has
        /// completed.
        /// </summary>
        private async Task ApplyFavourite()
        {
            if (UserFavourite != null)
            {
                await RemoveUserFavourite();
            }
            else
            {
                await AddUserFavourite();

                messenger.Publish(new UserFavouriteAddedMessage(this, UserFavourite));
            }

            GoBack();
        }

        private async Task RemoveUserFavourite()
        {
            // The service call is awaited before the message is published, so listeners are told
            // only after the removal finishes. The message carries the removed favourite, since
            // the property is not cleared.
            await userFavouriteService.RemoveUserFavourite(UserFavourite);             

            messenger.Publish(new UserFavouriteRemovedMessage(this, UserFavourite));
        }

        protected virtual async Task AddUserFavourite()
        {
            // Assigning through the setter refreshes IsFavourite and the action text. The method
            // is virtual so a derived screen can change how the favourite is created.
            UserFavourite = await userFavouriteService.SetFleetAsUserFavourite(accountService.CurrentUser, FleetModel.Id);
        }

        protected virtual async Task SetCanFavouriteItem()
        {
            bool isAccountManager = await fleetService.IsAccountManager(FleetModel.Id, accountService.CurrentUser.UserId);
            // For example, an account manager gets false here, which disallows the favourite
            // action. The explicit notification is needed because this property has no notifying
            // setter.
            CanFavouriteItem = isAccountManager == false;
            RaisePropertyChanged(nameof(CanFavouriteItem));
        }
    }
}
