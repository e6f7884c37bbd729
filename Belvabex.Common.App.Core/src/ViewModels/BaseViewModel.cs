/*
 * Base for screen view models that adds a title, busy-indicator control, a resource indexer, a
 * go-back command, a legacy JSON-based Init and localized dialogs. The loading setters call
 * UserDialogs directly, so assigning them shows or hides an indicator at once and also notifies
 * bindings. A derived class must set ResourceLoader before any loading, indexer or dialog member
 * that reads it is used.
 */
using Belvabex.Common.App.Core.Utilities;
using Belvabex.Common.App.Core.Utilities.Dialogs;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Model;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Belvabex.Common.App.Core.ViewModels.Interfaces;


namespace Belvabex.Common.App.Core.ViewModels
{
    public class BaseViewModel : BaseValidatableViewModel, IDialogPresenter
    {

        private string _title;
        private string _loadingText;
        private string _syncLoadingText;

        private bool isLoading;
        private bool isSyncLoading;

        private IMvxCommand goBackCommand;

        protected IResourceLoader ResourceLoader { get; set; }

        public string Title
        {
            get { return _title; }
            set
            {
                SetProperty(ref _title, value, nameof(Title));
            }
        }

        public string LoadingText
        {
            get { return _loadingText; }
            set
            {
                // Non-empty text sets the loading field and shows the indicator, but empty or null
                // text neither clears the flag nor hides it, so callers must set IsLoading to
                // false for that. No IsLoading change is raised because the field is written
                // directly.
                _loadingText = value;
                if (!String.IsNullOrEmpty(_loadingText))
                {
                    isLoading = true;
                    UserDialogs.ShowBusyIndicator(_loadingText);
                }
                RaisePropertyChanged(() => LoadingText);
            }
        }

        public string SyncLoadingText
        {
            get { return _syncLoadingText; }
            set
            {
                _syncLoadingText = value;
                if (!String.IsNullOrEmpty(_syncLoadingText))
                {
                    // Text split by '|' into three or more parts is passed as parts 0, 2 and 1 in
                    // that order, so "A|B|C" sends A, C, B. Fewer parts show the whole text under
                    // the localized "Syncing" heading.
                    var list = _syncLoadingText.Split('|');

                    if (list.Count() > 2)
                    {
                        UserDialogs.SetSyncBusyIndicatorContent(list[0], list[2], list[1]);
                    }
                    else
                    {
                        UserDialogs.SetSyncBusyIndicatorContent(ResourceLoader.GetString("Syncing"), _syncLoadingText);
                    }

                }
                RaisePropertyChanged(() => SyncLoadingText);
            }
        }

        public virtual bool IsLoading
        {
            get { return isLoading; }
            set
            {

                isLoading = value;
                // False always hides the indicator; true shows it with the localized "Loading"
                // text.
                if (!isLoading)
                {
                    UserDialogs.HideBusyIndicator();
                }
                else
                {
                    UserDialogs.ShowBusyIndicator(ResourceLoader.GetString("Loading"), string.Empty);
                }
                RaisePropertyChanged(() => IsLoading);
            }
        }

        public virtual bool IsSyncLoading
        {
            get { return isSyncLoading; }
            set
            {
                //Resets isLoading so they don't conflict
                IsLoading = false;
                // Assigning the IsLoading property first also hides the normal indicator and
                // raises its change before the sync indicator is shown or hidden.
                isSyncLoading = value;
                if (!isSyncLoading)
                {
                    UserDialogs.HideSyncBusyIndicator();
                }
                else
                {
                    UserDialogs.ShowSyncBusyIndicator("", "", ResourceLoader.GetString("Loading"));
                }
                RaisePropertyChanged(() => IsSyncLoading);
            }
        }


        public IMvxCommand GoBackCommand
        {
            get
            {
                // Lazily creates a command that does nothing, so bindings work until the setter
                // supplies a real one.
                return goBackCommand ?? (goBackCommand = new MvxCommand(() =>
                {
                }));
            }
            set
            {
                goBackCommand = value;
            }
        }

        public TaskCompletionSource<object> CloseCompletionSource { get; set; }

        /// <summary>
        /// Lets bindings look up localized strings by resource key through the view model.
        /// </summary>
        public string this[string resourceName]
        {
            get
            {
                return ResourceLoader.GetString(resourceName);
            }
        }

        [Obsolete("Not applicable in newer MVVMCross Frameworks")]
        public virtual void Init(string type, string value)
        {
            // Both arguments are required; if either is empty, initialization is skipped silently.
            if (String.IsNullOrEmpty(type) || String.IsNullOrEmpty(value))
            {
                return;
            }

            // The type must be an assembly-qualified name, since the match below compares it to
            // the parameter type's AssemblyQualifiedName; an unresolvable name gives null here.
            var t = System.Type.GetType(type);
            var obj = JsonConvert.DeserializeObject(value, t);

            // find Initialize m
            var m = GetType().GetTypeInfo().DeclaredMethods
                .FirstOrDefault(method => method.Name == "Initialize" &&
                                          method.GetParameters().Length == 1 &&
                                          method.GetParameters()[0].ParameterType
                                              .AssemblyQualifiedName.Equals(type));
            // Only methods declared on the concrete type are searched, so an Initialize inherited
            // from a base class is not found and the call returns quietly.
            if (m == null)
                return;

            // The deserialized object is passed as the single argument, and an exception thrown
            // inside Initialize surfaces wrapped in TargetInvocationException.
            m.Invoke(this, new[] { obj });
        }

        public async Task LocalizeAndPresentDialog(string titleKey, string messageKey)
        {
            // Both keys are localized before the dialog is shown, and the returned task completes
            // when the dialog's task does.
            await UserDialogs.ShowMessageAsync(ResourceLoader.GetString(messageKey), ResourceLoader.GetString(titleKey));
        }
    }
}
