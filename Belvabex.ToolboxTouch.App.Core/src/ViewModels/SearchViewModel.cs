/*
 * Holds a list of SearchViewHelper options, filters it by the text the user types, and publishes
 * the user's choice over the messenger before closing. The list arrives through Prepare and
 * Initialize, through Initialize(List), or through Init with a session key. On Android, an empty
 * list passed in is ignored, and a list read from the session is removed after it is read.
 * Selecting publishes a SearchOptionSelectedMessage with one value or several, removes a fixed
 * session entry, and closes the view model.
 */
using Belvabex.Common.App.Core.Messages;
using Belvabex.Common.App.Core.ViewModels;
using Belvabex.ToolboxTouch.Domain;
using Belvabex.ToolboxTouch.Domain.Helpers;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels
{
    public class SearchViewModel : BaseViewModel, IMvxViewModel<List<SearchViewHelper>>
    {

        private readonly IMvxMessenger Messenger;
        private readonly ISessionService _sessionService;
        private readonly IMvxNavigationService mvxNavigationService;

        /// <summary>
        /// Raised by Init after it loads a list, with a null sender; the args are null on the
        /// empty-key path and EventArgs.Empty on the Android path.
        /// </summary>
        public event EventHandler onListLoaded;

        public SearchViewModel(IMvxMessenger messenger, ISessionService sessionService,
            IMvxNavigationService mvxNavigationService)
        {
            Messenger = messenger;
            _sessionService = sessionService;
            this.mvxNavigationService = mvxNavigationService;
        }

        public List<SearchViewHelper> FilteredCollectionList { get; set; }

        private List<SearchViewHelper> _collectionList;
        public List<SearchViewHelper> CollectionList
        {
            get
            {
                return _collectionList;
            }
            set
            {
                _collectionList = value;
                RaisePropertyChanged(() => CollectionList);
            }
        }

        private List<SearchViewHelper> searchViewHelpersArgs;
        public override async Task Initialize()
        {
            await base.Initialize();

            // On Android an empty list leaves CollectionList as it was; on other platforms it is
            // taken even when empty.
            if (searchViewHelpersArgs != null)
            {
                if (ApplicationHelper.SelectedPlatform != ApplicationHelper.ApplicationPlatform.Android)
                {
                    ManipulateList(searchViewHelpersArgs);
                }
                else
                {
                    if (searchViewHelpersArgs.Count > 0)
                    {
                        ManipulateList(searchViewHelpersArgs);
                    }
                }
            }
        }

        public void Initialize(List<SearchViewHelper> parameter)
        {
            if (ApplicationHelper.SelectedPlatform != ApplicationHelper.ApplicationPlatform.Android)
            {
                ManipulateList(parameter);
            }
            else
            {
                if (parameter.Count > 0)
                {
                    ManipulateList(parameter);
                }
            }
        }

        /// <summary>
        /// An empty key loads the empty SourceList on every platform. A non-empty key is handled
        /// only on Android; on other platforms nothing is loaded and no event is raised.
        /// </summary>
        public async void Init(string akkavacheKey)
        {
            if (string.IsNullOrEmpty(akkavacheKey))
            {
                ManipulateList(SourceList());
                onListLoaded?.Invoke(null, null);
            }
            else
            {
                if (ApplicationHelper.SelectedPlatform == ApplicationHelper.ApplicationPlatform.Android)
                {
                    if (_sessionService.ContainsKey<List<SearchViewHelper>>(akkavacheKey))
                    {
                        ManipulateList(await _sessionService.Get<List<SearchViewHelper>>(akkavacheKey));
                        // The entry is removed after it is read, so a stored list is used only
                        // once.
                        await _sessionService.Remove(akkavacheKey);
                    }
                    else
                    {
                        ManipulateList(SourceList());
                    }

                    onListLoaded?.Invoke(null, EventArgs.Empty);
                }
            }
        }

        #region Prvate Methods

        private List<SearchViewHelper> SourceList()
        {
            // Returns a new empty list on each call.
            var properties = new List<SearchViewHelper>();

            return properties;
        }

        private void ManipulateList(List<SearchViewHelper> list)
        {
            CollectionList = list;
        }

        #endregion Prvate Methods

        public void SetSelectedMessage(SearchViewHelper selectedvalue)
        {
            var message = new SearchOptionSelectedMessage(this, selectedvalue);
            this.Messenger.Publish(message);
        }

        public void SetSelectedMessage(List<SearchViewHelper> selectedvalues)
        {
            var message = new SearchOptionSelectedMessage(this, selectedvalues);
            this.Messenger.Publish(message);
        }

        private string _searchstring;
        public string Searchstring
        {
            get { return _searchstring; }
            set
            {
                _searchstring = value;
                // Case-insensitive substring match, done by lowering both sides; for example "ab"
                // matches the value "CAB". CollectionList, every Value and the search text must be
                // non-null for this line to succeed.
                FilteredCollectionList = CollectionList.Where(a => a.Value.ToLower().Contains(_searchstring.ToLower())).ToList();
                RaisePropertyChanged(() => Searchstring);
                // FilteredCollectionList has an auto-property setter that raises nothing, so its
                // change is announced here by hand.
                RaisePropertyChanged(() => FilteredCollectionList);
            }
        }

        public async Task DoSelectValue(SearchViewHelper val)
        {
            SetSelectedMessage(val);
            // The same fixed key is removed whatever key Init was given.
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
        /// Runs before the parameterless Initialize, which consumes the stored list.
        /// </summary>
        public void Prepare(List<SearchViewHelper> parameter)
        {
            this.searchViewHelpersArgs = parameter;
        }
    }
}
