/*
 * Wraps one fleet as a list row that can be filtered and can open the fleet's manage screen.
 * Setting FleetModel in the constructor fills SearchDictionary with cleaned search words, which
 * IsMatch and IsAdvancedMatch then test against user input through TextMatchHelper. The user and
 * the fleet type label live in static fields, so the first row built fixes them for every later
 * row. ShowMoreActionsCommand runs ShowMoreActions, which keeps IsLoading true during the
 * navigation and for one second after it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Belvabex.Common.App.Core.ModelExtensionMethods;
using Belvabex.ToolboxTouch.App.Core.Helper;
using Belvabex.ToolboxTouch.App.Core.ViewModels.NavigationArgs;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Model;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels.Fleets
{
    public class FleetItemViewModel : MvxNotifyPropertyChanged
    {
        /// <summary>
        /// Keys into SearchDictionary. Only the name key and the fleet SAP key are filled here, so
        /// the other keys stay absent unless a derived class adds them.
        /// </summary>
        protected const string SEARCH_NAME = "Name";
        protected const string SEARCH_SAP = "SAPAccount";
        protected const string SEARCH_ADDRESS = "Address";
        protected const string SEARCH_CITY = "City";
        protected const string SEARCH_STATE = "State";
        protected const string SEARCH_FLEET_SAP = "FleetSAPAccount";
        protected readonly IMvxNavigationService NavigationService;

        /// <summary>
        /// Maps each search key to its cleaned search text. Dictionary.Add throws on an existing
        /// key, so the entries must be built exactly once, when the constructor sets FleetModel.
        /// </summary>
        protected readonly Dictionary<string, string> SearchDictionary = new Dictionary<string, string>();
        private static User currentUser;
        private static string fleetType;
        private FleetModel fleetModel;
        private bool isLoading = false;

        public FleetItemViewModel(IMvxNavigationService navigationService,
            User user,
            FleetModel fleetModel,
            UserFavourite userFavourite,
            IResourceLoader resourceLoader)
        {
            NavigationService = navigationService;

            if (currentUser == null)
            {
                currentUser = user;
            }
            // Goes through the private setter so that the search words get built. A null fleet
            // fails in that step when SAPAccount is read.
            FleetModel = fleetModel;
            UserFavourite = userFavourite;

            if (string.IsNullOrEmpty(FleetType))
            {
                fleetType = resourceLoader.GetString("Local");
            }

            ShowMoreActionsCommand = new MvxAsyncCommand(ShowMoreActions);
        }

        public FleetModel FleetModel
        {
            get { return fleetModel; }
            private set
            {
                fleetModel = value;

                BuildFleetSearchWords();
            }
        }

        public string FleetType => fleetType;
        public UserFavourite UserFavourite { get; set; }

        public virtual string SecondaryName => string.Empty;

        public virtual string PrimaryName => FleetModel?.GetDisplayName();

        public IMvxCommand ShowMoreActionsCommand { get; private set; }

        public bool IsLoading
        {
            get { return isLoading; }
            set
            {
                SetProperty(ref isLoading, value);
                ShowMoreActionsCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Passes every stored search word together to TextMatchHelper, so whether a single hit is
        /// enough is decided there.
        /// </summary>
        public bool IsMatch(string text)
        {
            return TextMatchHelper.DoesTextMatch(SearchDictionary.Values.ToList(), text);
        }

        /// <summary>
        /// Each non-empty filter must match its own key, while an empty or null filter counts as a
        /// match and a null isContractedFleet skips that check. For example, name "north" with an
        /// empty address, city and state checks only the name. Any non-empty address fails on this
        /// class, because it stores no address key.
        /// </summary>
        public bool IsAdvancedMatch(string name, string address, string city, string state, bool? isContractedFleet = null)
        {
            bool isSearchMtachForName = IsSearchMatch(SEARCH_NAME, name);
            bool isSearchMtachForAddress = IsSearchMatch(SEARCH_ADDRESS, address);
            bool isSearchMtachForCity = IsSearchMatch(SEARCH_CITY, city);
            bool isSearchMtachForState = IsSearchMatch(SEARCH_STATE, state);
            bool isSearchMtachForIsContractedFleet = true;

            if (isContractedFleet != null)
            {
                isSearchMtachForIsContractedFleet = (this.FleetModel?.IsContractedFleet == isContractedFleet);
            }

            // The five results are already computed, so the non-short-circuit & just joins them.
            // The row matches only if each one is true.
            bool isMatch =
                isSearchMtachForName
                & isSearchMtachForIsContractedFleet
                & isSearchMtachForAddress
                & isSearchMtachForCity
                & isSearchMtachForState;

            return isMatch;
        }

        /// <summary>
        /// Returns at once while an earlier run is still in progress, so each run opens the manage
        /// screen only once.
        /// </summary>
        private async Task ShowMoreActions()
        {
            if (!IsLoading)
            {
                IsLoading = true;
                await NavigateToManage();
                // Keeps IsLoading set for one second after navigation returns, so taps in that
                // window are dropped.
                await Task.Delay(1000);
                IsLoading = false;
            }
        }

        /// <summary>
        /// Virtual so a derived row can open a different screen. It passes the fleet and its
        /// favourite, which is null when there is none.
        /// </summary>
        protected virtual async Task NavigateToManage()
        {
            await NavigationService.Navigate<ManageFleetViewModel, ManageFleetArgs>(new ManageFleetArgs(FleetModel, UserFavourite));
        }

        /// <summary>
        /// An empty filter always matches. A non-empty filter fails when its key was never stored;
        /// otherwise TextMatchHelper compares the stored word with the filter.
        /// </summary>
        private bool IsSearchMatch(string searchKey, string searchValue)
        {
            return string.IsNullOrEmpty(searchValue) ||
                (SearchDictionary.ContainsKey(searchKey) && TextMatchHelper.DoesTextMatch(SearchDictionary[searchKey], searchValue));
        }

        private void BuildFleetSearchWords()
        {
            SearchDictionary.Add(SEARCH_NAME, TextMatchHelper.CleanWord(FleetModel.GetDisplayName()));

            // Added only when the row's runtime type is exactly FleetItemViewModel and the fleet
            // has an account number. This lets IsMatch find the fleet by that number.
            if (fleetModel.SAPAccount.HasValue && this.GetType() == typeof(FleetItemViewModel))
            {
                SearchDictionary.Add(SEARCH_FLEET_SAP, FleetModel.SAPAccount.ToString());
            }
        }
    }
}
