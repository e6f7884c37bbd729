/*
 * A searchable pick list screen that loads a list of SearchViewHelper entries, filters it as the
 * user types and publishes the chosen entry or entries over the messenger before closing.
 * Navigation arguments come in through one of four Prepare overloads, which only store the value;
 * the overridden Initialize then applies whichever were set. Every load path ends in
 * ManipulateList, which fills both the full list and the filtered list. PageType is set from those
 * arguments and decides whether the add button shows, and it travels with the add and multi-select
 * messages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Belvabex.Common.App.Core.Messages;
using Belvabex.Common.App.Core.ViewModels;
using Belvabex.ToolboxTouch.App.Core.Messages;
using Belvabex.ToolboxTouch.App.Core.ViewModels.NavigationArgs;
using Belvabex.ToolboxTouch.Domain;
using Belvabex.ToolboxTouch.Domain.Helpers;
using Belvabex.ToolboxTouch.Domain.Interfaces;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels
{
    /// <summary>
    /// Takes four kinds of navigation parameter, so one screen serves several callers.
    /// </summary>
    public class SearchWithAddViewModel : BaseViewModel,
        IMvxViewModel<SearchArgs>,
        IMvxViewModel<SearchViewWithPageTypeHelper>,
        IMvxViewModel<SearchViewForSensorHelper>,
        IMvxViewModel<string>
    {
        private readonly IMvxMessenger _messenger;
        private readonly ISessionService _sessionService;
        private readonly IMvxNavigationService mvxNavigationService;
        /// <summary>
        /// Each of these four fields is written only by its Prepare overload and is read once in
        /// Initialize().
        /// </summary>
        private SearchArgs searchArgs;
        private SearchViewWithPageTypeHelper searchViewWithPageTypeHelperArgs;
        private SearchViewForSensorHelper searchViewForSensorHelperArgs;
        private string akkavacheKeyArgs;
        private bool _showAddButton;
        private List<SearchViewHelper> _collectionList;
        private string _searchstring;
        private List<SearchViewHelper> _filteredCollectionList;

        /// <summary>
        /// Raised with a null sender once Init has filled the lists.
        /// </summary>
        public event EventHandler OnListLoaded;

        public bool MultiSelect { get; set; }

        public string PageType { get; set; } = string.Empty;

        public bool ShowAddButton
        {
            get { return _showAddButton; }
            set { SetProperty(ref _showAddButton, value); }
        }

        public List<SearchViewHelper> CollectionList
        {
            get { return _collectionList; }
            set { SetProperty(ref _collectionList, value); }

        }

        public string Searchstring
        {
            get { return _searchstring; }
            set
            {
                _searchstring = value;

                // Matching is case-insensitive and matches anywhere in Value, e.g. "ab" keeps
                // "Abc" and "xAB" but drops "cd". CollectionList must already be loaded, since it
                // is read here without a null check.
                FilteredCollectionList = CollectionList.Where(a => a.Value.ToLower().Contains(_searchstring.ToLower())).ToList();
                RaisePropertyChanged(() => Searchstring);
            }
        }

        public List<SearchViewHelper> FilteredCollectionList
        {
            get { return _filteredCollectionList; }
            set { SetProperty(ref _filteredCollectionList, value); }
        }

        /// <summary>
        /// Set from the page-type argument but not read elsewhere in this class.
        /// </summary>
        public IEnumerable<string> ExistingSearchControlValues { get; set; }

        public IMvxCommand AddValueCommand { get; set; }

        public string SearchText => ResourceLoader.GetString("Search");

        public SearchWithAddViewModel(IMvxMessenger messenger, ISessionService sessionService, IResourceLoader resourceLoader, IMvxNavigationService mvxNavigationService)
        {
            _messenger = messenger;
            _sessionService = sessionService;
            ResourceLoader = resourceLoader;
            this.mvxNavigationService = mvxNavigationService;

            InitializeCommands();
        }

        public void Initialize(SearchViewWithPageTypeHelper parameter)
        {
            ConfigureSearchProperties(parameter);
        }

        public void Initialize(SearchViewForSensorHelper parameter)
        {
            ConfigureSearchProperties(parameter);
        }

        /// <summary>
        /// With no key, or a key the session does not hold, the screen gets an empty list.
        /// Otherwise the stored arguments are applied and then removed from the session, so the
        /// same key cannot be read twice.
        /// </summary>
        public async void Init(string akkavacheKey)
        {
            if (string.IsNullOrEmpty(akkavacheKey) || !_sessionService.ContainsKey<SearchViewWithPageTypeHelper>(akkavacheKey))
            {
                ManipulateList(SourceList());
            }
            else
            {
                ConfigureSearchProperties(await _sessionService.Get<SearchViewWithPageTypeHelper>(akkavacheKey));
                await _sessionService.Remove(akkavacheKey);
            }

            // Fires on both branches, after loading has finished.
            OnListLoaded?.Invoke(null, EventArgs.Empty);
        }

        /// <summary>
        /// Tells listeners an add was asked for on this PageType, then closes the screen.
        /// </summary>
        public void SetAddNewMessage()
        {
            _messenger.Publish(new SearchMessage(PageType));
            DoGoBackCommand();
        }

        public void SetSelectedMessage(SearchViewHelper selectedvalue)
        {
            var msg = new SearchOptionSelectedMessage(this, selectedvalue);
            _messenger.Publish(msg);
        }

        /// <summary>
        /// The multi-select form also carries PageType, which the single-value message does not.
        /// </summary>
        public void SetSelectedMessage(List<SearchViewHelper> selectedvalues)
        {
            var msg = new SearchOptionSelectedMessage(this, PageType, selectedvalues);
            _messenger.Publish(msg);
        }

        /// <summary>
        /// The selection is published before the screen closes, and the "AndroidSearchItemskey"
        /// session entry is cleared each time.
        /// </summary>
        public async Task DoSelectValue(SearchViewHelper val)
        {
            SetSelectedMessage(val);
            await _sessionService.Remove("AndroidSearchItemskey");
            await mvxNavigationService.Close(this);
        }

        public async Task DoSelectValue(List<SearchViewHelper> vals)
        {
            SetSelectedMessage(vals);
            await _sessionService.Remove("AndroidSearchItemskey");
            await mvxNavigationService.Close(this);
        }

        /// <summary>
        /// Same steps as DoSelectValue, but here the message goes out only after the screen has
        /// closed.
        /// </summary>
        public async Task RecordEditRequest(List<SearchViewHelper> selectionList)
        {
            await _sessionService.Remove("AndroidSearchItemskey");
            await mvxNavigationService.Close(this);
            SetSelectedMessage(selectionList);
        }

        private void InitializeCommands()
        {
            GoBackCommand = new MvxAsyncCommand(DoGoBackCommand);
            AddValueCommand = new MvxCommand(DoAddValueCommand);
        }

        /// <summary>
        /// Uses the typed search text as a new value keyed by PageType, so it goes out as a normal
        /// single selection. The returned task is not awaited.
        /// </summary>
        private void DoAddValueCommand()
        {
            DoSelectValue(new SearchViewHelper() { Key = PageType, Value = Searchstring });
        }

        /// <summary>
        /// A null parameter leaves all properties unchanged. Both
        /// Initialize(SearchViewWithPageTypeHelper) and Initialize(SearchViewForSensorHelper) pass
        /// through here.
        /// </summary>
        private void ConfigureSearchProperties(SearchViewWithPageTypeHelper parameter)
        {
            if (parameter != null)
            {
                PageType = parameter.PageType;
                MultiSelect = parameter.MultiSelect;
                ExistingSearchControlValues = parameter.ExistingValues;
                ManipulateList(parameter.SearchViewHelperList);
                // Matching ignores case, e.g. "casing" becomes "CASING" and shows the add button.
                // Other page types leave ShowAddButton as it was, so it is never switched back off
                // here.
                switch (PageType.ToUpper())
                {
                    case "CASING":
                        ShowAddButton = true;
                        break;
                    case "RETREAD":
                        ShowAddButton = true;
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Gives the empty list used when no stored arguments are found.
        /// </summary>
        private List<SearchViewHelper> SourceList()
        {
            return new List<SearchViewHelper>();
        }

        /// <summary>
        /// Copies the list twice so the full and filtered lists are separate instances. Filtering
        /// then replaces only the filtered one.
        /// </summary>
        private void ManipulateList(List<SearchViewHelper> list)
        {
            CollectionList = list.ToList();
            FilteredCollectionList = list.ToList();
        }

        private async Task DoGoBackCommand()
        {
            await mvxNavigationService.Close(this);
        }

        /// <summary>
        /// Applies each stored argument in a fixed order, so a later one overwrites properties set
        /// by an earlier one. The string-key path runs Init without awaiting it, so its list may
        /// arrive after this method returns.
        /// </summary>
        public override Task Initialize()
        {
            if (searchArgs != null)
            {
                MultiSelect = searchArgs.EnableMultiSelect;
                ManipulateList(searchArgs.SearchViewHelperList.ToList());
                PageType = searchArgs.PageType;
                // In this path only the page type "TO", in any case, turns on the add button.
                if (PageType?.ToUpper() == "TO")
                {
                    ShowAddButton = true;
                }
            }

            if (searchViewWithPageTypeHelperArgs != null)
            {
                ConfigureSearchProperties(searchViewWithPageTypeHelperArgs);
            }

            if (searchViewForSensorHelperArgs != null)
            {
                ConfigureSearchProperties(searchViewForSensorHelperArgs);
            }

            if (!string.IsNullOrEmpty(akkavacheKeyArgs))
            {
                Init(akkavacheKeyArgs);
            }

            return base.Initialize();
        }

        /// <summary>
        /// The Prepare overloads only store their parameter, and Initialize() reads it later.
        /// </summary>
        public void Prepare(SearchArgs parameter)
        {
            searchArgs = parameter;
        }

        public void Prepare(SearchViewWithPageTypeHelper parameter)
        {
            searchViewWithPageTypeHelperArgs = parameter;
        }

        public void Prepare(SearchViewForSensorHelper parameter)
        {
            searchViewForSensorHelperArgs = parameter;
        }

        public void Prepare(string parameter)
        {
            akkavacheKeyArgs = parameter;
        }
    }
}
